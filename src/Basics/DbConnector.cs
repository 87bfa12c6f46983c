using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace Zalvalin.Basics
{
    /// <summary>
    /// An open database connection with an optional transaction. The ADO.NET provider is the one
    /// registered in DbProviderFactories as "System.Data.SqlClient", else SqlClient itself.
    /// </summary>
    public class DbConnector : IDisposable
    {
        private DataConnection _dataConnection;
        private DbConnection _connection;
        private DbTransaction _transaction = null;

        public DbConnector(DataConnection dataConnection)
            : this(dataConnection, TransactionLevel.NoTransaction)
        {
        }

        public DbConnector(DataConnection dataConnection, TransactionLevel level)
        {
            _dataConnection = dataConnection;
            DbProviderFactory factory;
            if (!DbProviderFactories.TryGetFactory("System.Data.SqlClient", out factory))
                factory = SqlClientFactory.Instance;
            _connection = factory.CreateConnection();
            _connection.ConnectionString = dataConnection.ConnectionString;
            _connection.Open();
        }

        public DatabaseVendor Vendor
        {
            get { return _dataConnection.Vendor; }
        }

        /// <summary>
        /// Quotes a name for the vendor: [name] for SQL Server, SQL CE and Access, "name" for Oracle.
        /// </summary>
        public string GetSqlName(string name)
        {
            if (Vendor == DatabaseVendor.Oracle) return "\"" + name.Replace("\"", "\"\"") + "\"";
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// A command on this connection, inside the open transaction if there is one.
        /// </summary>
        public SqlCursor CreateCursor(string sql)
        {
            DbCommand command = _connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = _transaction;
            return new SqlCursor(command);
        }

        public void BeginTransaction()
        {
            _transaction = _connection.BeginTransaction();
        }

        /// <summary>
        /// A transaction that is still open here was never committed, so it is rolled back.
        /// </summary>
        public void Dispose()
        {
            if (_transaction != null)
            {
                _transaction.Rollback();
                _transaction.Dispose();
                _transaction = null;
            }
            _connection.Dispose();
        }
    }
}
