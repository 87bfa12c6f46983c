namespace Zalvalin.Dbms
{
    /// <summary>
    /// Kind of step or outcome reported in an RdbmsActionEventArgs; the statistics refresh uses
    /// Execute for every statement.
    /// </summary>
    public enum ActionMode
    {
        /// <summary>
        /// Kein Modus
        /// </summary>
        None,

        /// <summary>
        /// Initialisierung
        /// </summary>
        Init,

        /// <summary>
        /// Abschluss
        /// </summary>
        Finalize,

        /// <summary>
        /// Lege ein neues Datenbankobjekt an
        /// </summary>
        Create,

        /// <summary>
        /// Aendere ein existierendes Datenbankobjekt
        /// </summary>
        Modify,

        /// <summary>
        /// Loesche das Datenbankobjekt
        /// </summary>
        Delete,

        /// <summary>
        /// Wird verwendet, wenn ein Scriptschritt ausgeführt wird.
        /// </summary>
        Execute,

        /// <summary>
        /// Warnung
        /// </summary>
        Warning,

        /// <summary>
        /// Ignorieren
        /// </summary>
        Ignore,

        /// <summary>
        /// Fehler
        /// </summary>
        Error,

        /// <summary>
        /// Wiederholung der Aktion
        /// </summary>
        Retry,

        /// <summary>
        /// Abbruch
        /// </summary>
        Abort
    }

}
