namespace Zalvalin.Dbms
{
    /// <summary>
    /// Der Handler, der bei der Ausführung eines Scripts aufgerufen wird
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void DbmsCommandEventHandler(DbmsCommand sender, RdbmsActionEventArgs e);

    /// <summary>
    /// Der Handler, der für die Validierung eines Scripts aufgerufen wird
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void DbmsCommandValidateEventHandler(DbmsCommand sender, DbmsCommandValidateArgs e);
}
