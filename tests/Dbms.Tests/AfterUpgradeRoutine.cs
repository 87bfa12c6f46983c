/*
 * Validate follows UpgradeRoutineLog.Enabled; Execute logs "after:" plus the count of statements
 * StandInCommand has not applied so far, and returns 1.
 */
using SqlServerStandIn;
using Zalvalin.Dbms;

namespace Dbms.Tests
{
    [UpdateRoutine]
    public class AfterUpgradeRoutine : UpdateRoutine
    {
        public override bool Validate(RdbmsController controller)
        {
            return UpgradeRoutineLog.Enabled;
        }

        public override int Execute(UpgradeWrapper wrapper)
        {
            UpgradeRoutineLog.Calls.Add("after:" + StandInCommand.NotApplied.Count);
            return 1;
        }
    }
}
