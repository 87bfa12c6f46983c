using System.Collections.Generic;

namespace Dbms.Tests
{
    /// <summary>
    /// What the test update routines saw: on, and their time point with the number of statements
    /// the database had received by then.
    /// </summary>
    public static class UpgradeRoutineLog
    {
        public static bool Enabled = false;
        public static readonly List<string> Calls = new List<string>();
    }
}
