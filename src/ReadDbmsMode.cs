namespace Zalvalin.Dbms
{
    /// <summary>
    /// Modus, wie die Datenmodell-Datei gelesen werden soll
    /// </summary>
    public enum ReadDbmsMode
    {
        /// <summary>
        /// Normales lesen zur Ausführung.
        /// </summary>
        Runtime,
        /// <summary>
        /// Lesen für das Upgrade
        /// </summary>
        Upgrade
    }

}
