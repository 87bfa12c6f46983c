namespace Zalvalin.Basics
{
    /// <summary>
    /// A connection string together with the database system it points to.
    /// </summary>
    public class DataConnection
    {
        public string ConnectionString;
        public DatabaseVendor Vendor = DatabaseVendor.MSSQL;

        public DataConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }
    }
}
