/*
 * Provides the base for factories that fill schema objects from SQL result rows and decide whether
 * a schema item passes name and namespace filters. The protected Assign copies each column of a
 * row into the property of the same name, and the field list of each type is cached in a static
 * list shared by every factory. IsIgnored and IsMatchingFilter both go through IsMatching, which
 * treats its expression as semicolon-separated regular expressions that must match the whole
 * string, ignoring case.
 */
using System.Collections.Generic;
using System.Reflection;
using Zalvalin.Basics;


namespace Zalvalin.Dbms {

    /**
     * \ingroup DbmsLibrary
     * \brief Hilfs-Klasse beim Lesen des Dbms-Schemas:
     * Erstellen von Instanzen der Schema-Elemente
     */
    public abstract class BasicDbmsFactory {

        // Speicher: alle Feld-Namen der Typen einer Schemastruktur speichern
        static SortedList<string, FieldList> entityFields = new SortedList<string, FieldList>();

        /// <summary>
        /// Set by the constructor; Wrapper reads through it on every access, so a factory built
        /// with null fails as soon as Wrapper is used.
        /// </summary>
        protected DatabaseFactory Factory = null;
        protected UpgradeWrapper Wrapper { get { return Factory.Wrapper; } }

        public abstract void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable);

        public BasicDbmsFactory(DatabaseFactory factory) {
            Factory = factory;
        }

        /**
         * Datenfelder aus einem Datensatz laden (SELECT- Ergebnis)
         */
        protected void Assign(BasicSchemaContent basicItem, SqlRow r) {
            FieldList lFields;
            // The field list is computed once per simple Type.Name and then read from the static
            // cache.
            System.Type ty = basicItem.GetType();
            if (!entityFields.ContainsKey(ty.Name)) {
                lFields = TypeUtil.GetFields(ty, true);
                entityFields.Add(ty.Name, lFields);
            }
            else
                lFields = entityFields[ty.Name];

            // Only row keys that appear in the field list are written; other columns are skipped.
            // DBNull becomes null before the value is set through the property found by
            // reflection.
            foreach (string key in r.Keys) {
                object v = r[key];
                if (System.DBNull.Value.Equals(v)) {
                    v = null;
                }
                if( lFields.Contains(key) ) {
                    ty.GetProperty(key).SetValue(basicItem, v, null);
                }
            }
        }

        /// <summary>
        /// An item is ignored if its Name matches a name pattern. Otherwise, when its type has a
        /// TABLE_SCHEMA field, the schema is tested against the namespace patterns. Example: names
        /// "tmp_.*" ignores "TMP_Orders" but not "tmp".
        /// </summary>
        public virtual bool IsIgnored(BasicSchemaContent item, string names, string namespaces) {
            // With neither name nor namespace patterns nothing is ignored.
            if (string.IsNullOrEmpty(names) && string.IsNullOrEmpty(namespaces)) return false;

            bool ignore = IsMatching(item.Name, names);
            if (!ignore) {
                if (TypeUtil.GetFields(item.GetType()).Contains("TABLE_SCHEMA")) {
                    string tbSchema = (string)TypeUtil.GetValue(item, "TABLE_SCHEMA");
                    ignore = IsMatching(tbSchema, namespaces);
                }
            }
            return ignore;
        }
        /// <summary>
        /// Each pattern is wrapped in ^ and $, so "ab" does not match "xabx". An empty expression
        /// matches nothing. A trailing ";" adds an empty pattern that matches only an empty name. A
        /// null name makes Regex.IsMatch throw.
        /// </summary>
        private bool IsMatching(string name, string expression) {
            if (string.IsNullOrEmpty(expression)) return false;
            string[] patterns = expression.Split(';');
            foreach (string p in patterns) {
                bool match = System.Text.RegularExpressions.Regex.IsMatch(
                        name, @"^" + p + "$",
                        System.Text.RegularExpressions.RegexOptions.CultureInvariant | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                if (match) return true;
            }
            return false;
        }
        /// <summary>
        /// An empty filter matches everything. When both filters are set and the item has a schema,
        /// it must match both.
        /// </summary>
        public virtual bool IsMatchingFilter(BasicSchemaContent item, string names, string namespaces) {
            bool result = true;
            if (!string.IsNullOrEmpty(names)) 
                result = IsMatching(item.Name, names);
            // A null or empty schema skips the namespace test, so such an item passes on its name
            // alone.
            if (!string.IsNullOrEmpty(namespaces)) {
            if (TypeUtil.GetFields(item.GetType()).Contains("TABLE_SCHEMA")) {
                    string tbSchema = (string)TypeUtil.GetValue(item, "TABLE_SCHEMA");
                    if (!string.IsNullOrEmpty(tbSchema)) {
                        result = result && IsMatching(tbSchema, namespaces);
                    }
                }
            }
            return result;
        }
    }
}
