namespace Zalvalin.Dbms
{

    /// <summary>
    /// Zeitpunkt der Ausfuehrung der Routine innerhalb der Upgrade-Prozedur
    /// </summary>
    /// <remarks>
    /// Die Updateroutines beinhalten Code, 
    /// die vor dem DBMS-Update oder nach dem DBMS-Update
    /// sinnvollerweise auszuführen sind
    /// </remarks>
    public enum ExecutionTimePoint
    {
        /// <summary>
        /// Fuehre die Routine vor dem DBMS-Update aus
        /// </summary>
        BeforeDbmsUpdate = 0,

        /// <summary>
        /// Fuehre die Routine nach dem DBMS-Update aus
        /// </summary>
        AfterDbmsUpdate = 1,
    }

}
