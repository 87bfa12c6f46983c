namespace Zalvalin.Dbms
{
    /// <summary>
    ///  Der Typ eines Datenbank-Objekts
    /// </summary>
    public enum DbObjectType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown,

        /// <summary>
        /// Schema: Table
        /// </summary>
        Table,

        /// <summary>
        /// Column
        /// </summary>
        Column,

        /// <summary>
        /// Stored Procedure
        /// </summary>
        Procedure,

        /// <summary>
        /// Index-Definition
        /// </summary>
        Index,

        /// <summary>
        /// View
        /// </summary>
        View,

        /// <summary>
        /// Constraint
        /// </summary>
        Contraint,

        /// <summary>
        /// Trigger
        /// </summary>
        Trigger,

        /// <summary>
        /// Datenmodell
        /// </summary>
        DataModel,

        /// <summary>
        /// Einzelnes SQL-Script
        /// </summary>
        DbmsCommand,

        /// <summary>
        /// Update-Routine
        /// </summary>
        UpdateRoutine,

        /// <summary>
        /// Statistik-Objekt
        /// </summary>
        Statistics,

        /// <summary>
        /// Abhängigkeiten von Objekten
        /// </summary>
        Dependencies


    }
}
