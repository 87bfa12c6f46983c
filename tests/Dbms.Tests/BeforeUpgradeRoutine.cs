/*
 * Marked for ExecutionTimePoint.BeforeDbmsUpdate; Validate follows UpgradeRoutineLog.Enabled, and
 * Execute logs "before:" plus StandInCommand's count of statements not applied so far and returns
 * 1.
 */
using SqlServerStandIn;
using Zalvalin.Dbms;

namespace Dbms.Tests
{
    [UpdateRoutine(ExecutionTimePoint.BeforeDbmsUpdate)]
    public class BeforeUpgradeRoutine : UpdateRoutine
    {
        public override bool Validate(RdbmsController controller)
        {
            return UpgradeRoutineLog.Enabled;
        }

        public override int Execute(UpgradeWrapper wrapper)
        {
            UpgradeRoutineLog.Calls.Add("before:" + StandInCommand.NotApplied.Count);
            return 1;
        }
    }
}
