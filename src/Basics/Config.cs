using System;
using System.Configuration;

namespace Zalvalin.Basics
{
    /// <summary>
    /// Settings of the library, read from its settings file (App.config, shipped as Dbms.dll.config).
    /// </summary>
    public class Config
    {
        private static Config _Instanz = null;

        public static Config Instanz
        {
            get
            {
                if (_Instanz == null) _Instanz = new Config();
                return _Instanz;
            }
        }

        /// <summary>
        /// The connection stored under the given number in the connectionStrings section.
        /// </summary>
        public DataConnection GetConnection(string number)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(Config).Assembly.Location);
            ConnectionStringSettings settings = config.ConnectionStrings.ConnectionStrings[number];
            if (settings == null)
            {
                throw new Exception("Connection number '" + number + "' is not defined in " + config.FilePath);
            }
            return new DataConnection(settings.ConnectionString);
        }
    }
}
