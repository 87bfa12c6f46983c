namespace Zalvalin.Basics
{
    /// <summary>
    /// The database systems whose SQL dialect the library knows.
    /// </summary>
    public enum DatabaseVendor
    {
        MSSQL,
        Oracle,
        SqlCe,
        MSACCESS
    }
}
