// Stand-in for SQL Server (not the real server): registers the stand-in provider as
// "System.Data.SqlClient" and runs the tool's start with the same arguments.
// "create-sample FILE" makes the sample database from catalog.sql and sample.sql.
using System;
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class StandInHost
    {
        public static int Main(string[] args)
        {
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", StandInFactory.Instance);
            if (args.Length == 2 && args[0] == "create-sample")
            {
                CreateSample(args[1]);
                Console.WriteLine("Sample database " + args[1] + " created");
                return 0;
            }
            return Zalvalin.Dbms.Program.Main(args);
        }

        /// <summary>
        /// Writes the sample database anew: the catalog tables, the user tables and their rows.
        /// </summary>
        public static void CreateSample(string file)
        {
            File.Delete(file);
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = file;
            builder.Pooling = false;
            using (SqliteConnection connection = new SqliteConnection(builder.ToString()))
            {
                connection.Open();
                foreach (string script in new string[] { "catalog.sql", "sample.sql" })
                {
                    using (SqliteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, script));
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
