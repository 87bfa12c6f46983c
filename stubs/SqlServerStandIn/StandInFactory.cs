// Stand-in for SQL Server (not the real server): the ADO.NET provider factory that the host
// registers as "System.Data.SqlClient". Its connections hand every statement on to SQLite.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new StandInCommand(new SqliteCommand());
        }

        public override DbParameter CreateParameter()
        {
            return new SqliteParameter();
        }
    }
}
