using System;

namespace Zalvalin.Basics
{
    /// <summary>
    /// String helpers used throughout the library; every compare ignores case.
    /// </summary>
    public static class Zeichen
    {
        public static bool Eq(string s1, string s2)
        {
            return String.Compare(s1, s2, true) == 0;
        }

        public static bool Ne(string s1, string s2)
        {
            return !Eq(s1, s2);
        }

        /// <summary>
        /// Like Eq, but null and the empty string count as the same value.
        /// </summary>
        public static bool EqNull(string s1, string s2)
        {
            return Eq(s1 ?? "", s2 ?? "");
        }

        /// <summary>
        /// True when value is one of the comma-separated entries of list, e.g. "int" in
        /// "tinyint,int,bigint".
        /// </summary>
        public static bool IsEntry(string value, string list)
        {
            if (value == null || list == null) return false;
            foreach (string entry in list.Split(','))
            {
                if (Eq(value, entry.Trim())) return true;
            }
            return false;
        }

        /// <summary>
        /// Position of part in s, ignoring case; -1 when not found or s is null.
        /// </summary>
        public static int IndexOf(string s, string part)
        {
            if (s == null) return -1;
            return s.IndexOf(part, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads an option value: "true", "1", "yes", "ja" and "on" are true, anything else false.
        /// </summary>
        public static bool ToBoolean(string value)
        {
            return IsEntry(value, "true,1,yes,ja,on");
        }
    }
}
