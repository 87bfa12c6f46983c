/*
 * Parses a command-line argument array into the settings for a database command. The first element
 * is the command name, and the remaining elements are read as option/value pairs. The constructor
 * runs Evaluate at once, so the fields are filled as soon as an instance exists. The server,
 * database and credential properties are derived on demand from ConnectionString, while the four
 * filter strings are static and so are shared by every instance.
 */
using Zalvalin.Basics;
using System.Data.SqlClient;

namespace Zalvalin.Dbms
{
    public class CommandArgs
    {
        /// <summary>
        /// These are static, so an Evaluate call that meets one of the filter options overwrites
        /// the value for every CommandArgs instance. They start empty and stay that way when the
        /// option is absent.
        /// </summary>
        public static string IgnoreNamespaces = "";
        public static string IgnoreObjects = "";
        public static string FilterNamespaces = "";
        public static string FilterObjects = "";

        public string TableName;
        public string Command = null;
        public string OutputFile = null;
        public string SchemaFile = null;
        public string ConnectionString = null;
        public DataConnection DataConnection = null;
        /// <summary>
        /// Stays true unless a -foreignindexes or -fi option supplies a value that
        /// Zeichen.ToBoolean turns false.
        /// </summary>
        public bool ForeignIndexes = true;
        public CommandArgs(string[] args)
        {
            Evaluate(args);
        }
        /// <summary>
        /// Each of these properties builds a new SqlConnectionStringBuilder from ConnectionString
        /// on every read and ignores DataConnection. A malformed connection string makes the
        /// builder throw on each access.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                if (ConnectionString == null) return null;
                SqlConnectionStringBuilder cnStringBuilder = new SqlConnectionStringBuilder(ConnectionString);
                return cnStringBuilder.InitialCatalog;
            }
        }
        public string ServerName
        {
            get
            {
                if (ConnectionString == null) return null;
                SqlConnectionStringBuilder cnStringBuilder = new SqlConnectionStringBuilder(ConnectionString);
                return cnStringBuilder.DataSource;
            }
        }
        public string UserId
        {
            get
            {
                if (ConnectionString == null) return null;
                SqlConnectionStringBuilder cnStringBuilder = new SqlConnectionStringBuilder(ConnectionString);
                return cnStringBuilder.UserID;
            }
        }
        public string Password
        {
            get
            {
                if (ConnectionString == null) return null;
                SqlConnectionStringBuilder cnStringBuilder = new SqlConnectionStringBuilder(ConnectionString);
                return cnStringBuilder.Password;
            }
        }
        /// <summary>
        /// Returns false rather than null when no connection string was given.
        /// </summary>
        public bool IntegratedSecurity
        {
            get
            {
                if (ConnectionString == null) return false;
                SqlConnectionStringBuilder cnStringBuilder = new SqlConnectionStringBuilder(ConnectionString);
                return cnStringBuilder.IntegratedSecurity;
            }
        }
        public void Evaluate(string[] args)
        {
            if (args != null && args.Length > 0)
                Command = args[0];
            // Starts after the command and stops one short of the end, so args[i+1] always exists.
            // For example, with args {"export", "-o", "out.xml"}, i is only 1 and OutputFile
            // becomes "out.xml". An option given as the last element has no value and is ignored.
            for (int i = 1; i < args.Length - 1; i++)
            {
                string recentParam = args[i];
                string param = args[i + 1];

                if (Zeichen.Eq(args[i], "-output-file") ||
                     Zeichen.Eq(args[i], "-output") ||
                     Zeichen.Eq(args[i], "-o"))
                {
                    OutputFile = args[i + 1];
                }

                if (Zeichen.Eq(args[i], "-schema"))
                {
                    SchemaFile = args[i + 1];
                }

                if (Zeichen.Eq(args[i], "-connection") || Zeichen.Eq(args[i], "-cn"))
                {
                    ConnectionString = args[i + 1];
                }

                if (Zeichen.IsEntry(args[i], "-connectionumber,-cnnum"))
                {
                    DataConnection = Config.Instanz.GetConnection(args[i + 1]);
                }
                if (Zeichen.IsEntry(recentParam, "-table,-tablename"))
                {
                    TableName = param;
                }
                if (Zeichen.IsEntry(recentParam, "-ignns,-ignorenamespaces"))
                    IgnoreNamespaces = param;
                if (Zeichen.IsEntry(recentParam, "-foreignindexes,-fi"))
                    ForeignIndexes = Zeichen.ToBoolean(param);
                if (Zeichen.IsEntry(recentParam, "-ign,-ignore"))
                    IgnoreObjects = param;
                if (Zeichen.IsEntry(recentParam, "-filterns,-filternamespaces"))
                    FilterNamespaces = param;
                if (Zeichen.IsEntry(recentParam, "-filter"))
                    FilterObjects = param;
            }
        }

    }
}
