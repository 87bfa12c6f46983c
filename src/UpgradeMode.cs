namespace Zalvalin.Dbms
{
    /// <summary>
    /// Aktion des Upgrade-Wrappers
    /// </summary>
    public enum UpgradeMode
    {
        /// <summary>
        /// Skriptmodus
        /// </summary>
        Scripts,
        /// <summary>
        /// Direkter Update-Modus
        /// </summary>
        Upgrade
    }

}
