namespace Zalvalin.Basics
{
    /// <summary>
    /// How a DbConnector handles transactions; with NoTransaction every statement commits on its
    /// own until BeginTransaction is called.
    /// </summary>
    public enum TransactionLevel
    {
        NoTransaction
    }
}
