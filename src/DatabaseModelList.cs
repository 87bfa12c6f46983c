/*
 * Maps database identifiers to entries that bundle a model with its factory and connection. The
 * first model added becomes Standard, the fallback for unknown identifiers. GetTable first
 * searches the loaded models through each entry's factory, and only if none has the table asks the
 * factories to read it over their connections.
 */
using System.Collections.Generic;

using Zalvalin.Basics;

namespace Zalvalin.Dbms {

    /**
     * \ingroup Dbms
     * Datenbankmodell für eine bestimmte Datanbank
     */
    public class DatabaseModelEntry {
        public DatabaseModel Model;
        public DatabaseFactory Factory;
        public DataConnection DataConnection;
    }

    /**
     * \ingroup DbmsLibrary
     * \brief Liste aller Datenbank-Modelle. Pro Datenbank ein Modell.
     */
    public class DatabaseModelList : Dictionary<string, DatabaseModelEntry> {

        /// <summary>
        /// Taken from the first Add made while the list is empty, even if that Add is then skipped
        /// as a duplicate.
        /// </summary>
        public DatabaseModel Standard = null;

        public void Add(string number, DatabaseModel model, DatabaseFactory factory, DataConnection dataConnection) {
            if( Count == 0 )
                Standard = model;

            // A duplicate identifier is ignored; the first entry stays.
            if (this.ContainsKey(number)) return;

            DatabaseModelEntry e = new DatabaseModelEntry {
                Model = model,
                Factory = factory,
                DataConnection = dataConnection
            };
            base.Add(number, e);
        }

        /// <summary>
        /// An unknown identifier returns Standard, which is null if nothing was added.
        /// </summary>
        public DatabaseModel Get(string number) {
            if (ContainsKey(number))
                return base[number].Model;
            else
                return Standard;
        }

        /// <summary>
        /// When databaseId is given, both passes skip entries whose key Zeichen.Ne reports as
        /// different. The second pass, which reads from the connection, runs only if the first pass
        /// found nothing.
        /// </summary>
        public Table GetTable(string name, string schemaName, string databaseId = null) {
            Table ret = null;
            foreach (KeyValuePair<string, DatabaseModelEntry> pair in this) {
                if (databaseId != null && Zeichen.Ne(pair.Key, databaseId))
                    continue;

                ret = pair.Value.Factory.GetTable(pair.Value.Model, name, schemaName);
                if (ret != null) {
                    break;
                }
            }
            if (ret == null) {
                foreach (KeyValuePair<string, DatabaseModelEntry> pair in this) {
                    if (databaseId != null && Zeichen.Ne(pair.Key, databaseId))
                        continue;
                    ret = pair.Value.Factory.ReadTable( pair.Value.DataConnection, pair.Value.Model, name, schemaName);
                    if (ret != null) {
                        break;
                    }
                }
            }
            return ret;
        }
    }
}
