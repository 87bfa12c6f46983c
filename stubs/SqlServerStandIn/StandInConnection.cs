// Stand-in for SQL Server (not the real server): a connection whose SQL Server connection string
// names in Database (Initial Catalog) the SQLite file that holds the stand-in's database.
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class StandInConnection : DbConnection
    {
        private SqliteConnection _inner = new SqliteConnection();
        private string _connectionString = "";

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value;
                SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
                // Data Source is ignored and Initial Catalog is opened as a SQLite file path,
                // unlike SqlConnection, which connects to the named server.
                sqlite.DataSource = new SqlConnectionStringBuilder(value).InitialCatalog;
                sqlite.Mode = SqliteOpenMode.ReadWrite; // a missing database is an error, as on the server
                sqlite.Pooling = false;
                _inner.ConnectionString = sqlite.ToString();
            }
        }

        public override string Database
        {
            get { return new SqlConnectionStringBuilder(_connectionString).InitialCatalog; }
        }

        public override string DataSource
        {
            get { return new SqlConnectionStringBuilder(_connectionString).DataSource; }
        }

        public override string ServerVersion
        {
            // Gives the SQLite version, unlike SqlConnection's SQL Server version.
            get { return _inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return _inner.State; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            _inner.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            _inner.Open();
        }

        public override void Close()
        {
            _inner.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return _inner.BeginTransaction(isolationLevel);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new StandInCommand(_inner.CreateCommand());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
