using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    public class SqlServer
    {
        /// <summary>
        /// Name des Servers
        /// </summary>
        public string Name;

        /// <summary>
        /// Legt fest, ob die aktuellen Windows-Anmeldeinformationen für die Verbindung verwendet werden. 
        /// Bei false muss UserName gesetzt werden.
        /// </summary>
        public bool IntegratedSecurity;

        /// <summary>
        /// Benutzer
        /// </summary>
        public string UserName;

        /// <summary>
        /// Passwort
        /// </summary>
        public string Password;

        /// <summary>
        /// Liste der Datenbanken des Servers
        /// </summary>
        public DatabaseList Databases = new DatabaseList();

        /// <summary>
        /// Liefert alle Datenbanken eines SQL-Servers zurück
        /// </summary>
        public DatabaseList GetDatabases()
        {
            // The list is filled only once per instance; later calls return the cached entries
            // without contacting the server, so databases created afterwards stay invisible until
            // Databases is cleared.
            if (Databases.Count > 0)
            {
                return Databases;
            }

            // The connection string has no initial catalog, so the server's default database for
            // the login is opened; only the server name and credentials matter for listing
            // databases.
            SqlConnectionStringBuilder source = new SqlConnectionStringBuilder();
            source.DataSource = Name;
            source.IntegratedSecurity = IntegratedSecurity;
            // With integrated security the stored user name and password are ignored, so they are
            // not written into the connection string.
            if (!source.IntegratedSecurity)
            {
                source.UserID = UserName;
                source.Password = Password;
            }

            using (SqlConnection conn = new SqlConnection(source.ConnectionString))
            {
                conn.Open();
                DataTable databases = conn.GetSchema("Databases");

                foreach (DataRow row in databases.Rows)
                {
                    Database db = new Database();
                    db.Name = row["DATABASE_NAME"] as string;
                    // The dictionary throws on duplicate keys, so a name that appears twice in the
                    // schema table is added only once.
                    if (!Databases.ContainsKey(db.Name))
                    {
                        Databases.Add(db.Name, db);
                    }
                }

            }
            return Databases;
        }

        /// <summary>
        /// Liefert zu der übergebenen Connection die Darstellung für den Benutzer zurück
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static string GetDisplayConnectionString(string connectionString)
        {
            SqlConnectionStringBuilder source = new SqlConnectionStringBuilder(connectionString);
            return GetDisplayConnectionString(source);
        }

        /// <summary>
        /// Liefert zu der übergebenen Connection die Darstellung für den Benutzer zurück
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static string GetDisplayConnectionString(SqlConnectionStringBuilder sql)
        {
            // Example: user "sa" on server "DB1" with catalog "Sales" gives "sa@DB1/Sales"; with
            // integrated security it gives "DB1/Sales".
            string dest = "";
            if (!sql.IntegratedSecurity)
            {
                dest = dest + sql.UserID + "@";
            }

            dest = dest + sql.DataSource + "/" + sql.InitialCatalog;
            return dest;
        }

        /// <summary>
        /// Liefert true, wenn die angegebenen Connection-Strings (auszugsweise: Datenbankserver und Datenbankname) identisch sind.
        /// </summary>
        /// <param name="conn1"></param>
        /// <param name="conn2"></param>
        /// <returns></returns>
        public static bool CompareConnectionString(string conn1, string conn2)
        {
            // Only data source and initial catalog are compared; credentials, timeouts and other
            // keywords may differ and the strings still count as equal.
            SqlConnectionStringBuilder source1 = new SqlConnectionStringBuilder(conn1);
            SqlConnectionStringBuilder source2 = new SqlConnectionStringBuilder(conn2);
            return Zeichen.Eq(source1.DataSource, source2.DataSource) && Zeichen.Eq(source1.InitialCatalog, source2.InitialCatalog);
        }


        public override string ToString()
        {
            return this.Name;
        }

    }
}
