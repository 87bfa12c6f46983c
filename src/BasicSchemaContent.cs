/*
 * Base for schema items such as Column and CheckConstraints, which are read from a database or an
 * XML schema. It holds the shared name fields and the owning DatabaseModel, orders items
 * case-insensitively by their ToString text, and offers converters for raw row values that accept
 * null and DBNull. CompareDefinition decides whether two definition texts match. It unifies line
 * endings, uses SpacesLastLeadingIndex and SpacesFirstTrailingIndex to find where the significant
 * text starts and ends, and compares only that span.
 */
using System;

using System.Xml.Serialization;

namespace Zalvalin.Dbms
{
    public abstract class BasicSchemaContent : IComparable
    {
        /// <summary>
        /// Not serialized; the derived constructors that take a DatabaseModel fill it, while the
        /// parameterless ones that XmlSerializer needs leave it null.
        /// </summary>
        [XmlIgnore]
        public DatabaseModel Model = null;

        [XmlAttribute]
        public string Name { get; set; }

        [XmlIgnore]
        public string TableName { get; set; }

        [XmlAttribute]
        public string NameOld { get; set; }

        public abstract DbObjectType ObjectType { get; }
        /// <summary>
        /// Defaults to the runtime class name, so a derived type without an override reports, for
        /// example, CheckConstraints.
        /// </summary>
        public virtual string SourceName { get { return GetType().Name; } }

        #region Utilities
        // some helping functions

        public static bool Eq(string s1, string s2)
        {
            // Case-insensitive; String.Compare treats two nulls as equal and null as smaller than
            // any string, so Eq(null, null) is true and Eq(null, "a") is false.
            return String.Compare(s1, s2, true) == 0;
        }
        public static bool Ne(string s1, string s2)
        {
            return String.Compare(s1, s2, true) != 0;
        }
   
        public static byte NullByte(object o)
        {
            // Anything other than null or DBNull must be a boxed byte, because the unboxing cast
            // throws InvalidCastException for, say, a boxed int.
            if (o == null) return 0;
            else if (System.DBNull.Value.Equals(o)) return 0;
            else return (byte)o;
        }

        public static short ToShort(object o)
        {
            // Unlike NullByte, Convert.ToInt16 accepts any convertible value, such as a boxed int
            // 5 or the string "5"; values outside the short range throw OverflowException.
            if (o == null) return 0;
            else if (System.DBNull.Value.Equals(o)) return 0;
            else return Convert.ToInt16(o);
        }

        public static int ToInteger(object o)
        {
            if (o == null) return 0;
            else if (System.DBNull.Value.Equals(o)) return 0;
            else return Convert.ToInt32(o);
        }

        public static string ToString(object o)
        {
            // Returns null, not an empty string, for null and DBNull, so callers must expect null.
            if (o == null) return null;
            else if (System.DBNull.Value.Equals(o)) return null;
            else if (o is string) return (string)o;
            else return Convert.ToString(o);
        }

        public static bool ToBoolean(object o)
        {
            if (o == null) return false;
            else if (System.DBNull.Value.Equals(o)) return false;
            else if(ToString(o) == "NO") return false;
            else if(ToString(o) == "YES") return true;
            else return Convert.ToBoolean(o);
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Sorting therefore follows whatever a derived class returns from ToString (Column
            // returns its Name); obj must be non-null.
            return String.Compare(this.ToString(), obj.ToString(), true);
        }
        #endregion

        /// <summary>
        /// Vergleicht zwei Strings nach Inhalt, ignoriert Unterschiede bei Kommentaren und Leerzeichen am Anfang und Leerzeichen am Ende
        /// </summary>
        public static bool CompareDefinition(string b1, string b2)
        {
            // A null on either side counts as different, even when both are null.
            if (b1 == null || b2 == null) return false;

            // Zeilenumbrüche harmonisieren
            if (b1.IndexOf("\r\n") != -1) b1 = b1.Replace("\r\n", "\n");
            if (b2.IndexOf("\r\n") != -1) b2 = b2.Replace("\r\n", "\n");

            // start is the index of the first significant character; end becomes the last
            // significant index relative to start, i.e. the significant length minus one.
            int start1 = SpacesLastLeadingIndex(b1);
            int start2 = SpacesLastLeadingIndex(b2);
            // Example: "  -- x\nSELECT 1 \n" gives start 7 and last index 14, so end 7; "SELECT 1"
            // gives 0 and 7, so end 7; the eight characters from each start are equal, so the
            // result is true.
            int end1 = SpacesFirstTrailingIndex(b1) - start1;
            int end2 = SpacesFirstTrailingIndex(b2) - start2;

            if (end1 != end2) return false; // unterschiedliche Berechnung der Länge
            // This String.Compare overload is case-sensitive, so definitions that differ only in
            // letter case do not match.
            int compare = String.Compare(b1, start1, b2, start2, Math.Max(end1, end2) + 1); // exakter Längenvergleich, bis einschließlich des letzten Zeichens

            return (compare == 0);
        }

        /// <summary>
        /// Characters both scanners treat as blank; a lone \r still counts, even though CRLF pairs
        /// were already turned into \n.
        /// </summary>
        private static string spaces = "\r\n\t ";

        /// <summary>
        /// Position des letzten Nicht-Leerzeichenzeichens am Anfang von s berechnen, auch C#- / SQL-Kommentare werden übersprungen
        /// </summary>
        private static int SpacesLastLeadingIndex(string s)
        {
            bool bracketOpen = false; // C# / SQL bracket comment
            bool rowOpen = false; // ein Zeilenkommentar wurde geöffnet
            int loop;
            // The bound keeps s[loop + 1] in range; the last two characters are never examined, so
            // when nothing significant comes earlier the result is Length-2.
            for (loop = 0; loop < s.Length - 2; loop++)
            {
                char ch = s[loop];
                char ch2 = s[loop + 1];

                if (bracketOpen && !(ch == '*' && ch2 == '/')) { } // skip inside of multi-row comment
                else if (bracketOpen) { bracketOpen = false; loop++; } // end of multi-row comment
                else if(rowOpen && ch != '\n') { } // skip inside row comment
                else
                {
                    // The \n that ends a line comment is consumed without further checks.
                    if (rowOpen && ch == '\n')
                    {
                        rowOpen = false;
                        continue;
                    }

                    if (spaces.IndexOf(ch) == -1) // no space, new row or tab
                    {
                        if (ch == '/' && ch2 == '*')
                        {
                            bracketOpen = true;
                        }
                        else if (ch == '-' && ch2 == '-')
                        {
                            rowOpen = true;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return loop;
        }

        private static int SpacesFirstTrailingIndex(string s)
        {
            int i = s.Length - 1;
            // Stops at index 1 at the latest, so for two or more characters the result is at least
            // 1, even when all of them are blank.
            for (; i > 1; i--)
            {
                if (spaces.IndexOf(s[i]) == -1) // kein Space, keine neue Zeile, Tab
                {
                    break;
                }
            }
            return i;
        }
    }

}
