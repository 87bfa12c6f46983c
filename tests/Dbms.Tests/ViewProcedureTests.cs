/*
 * Brings the views, procedures and functions of a SampleDatabase up to the schema, either through
 * the ViewsUpgrade and ProceduresUpgrade jobs or through RdbmsController.UpdateViews and
 * UpdateProcedures. The Recreate tests upgrade against a freshly exported live schema, so only the
 * recreate flag produces statements. The assertions check the exact statements and their order in
 * StandInCommand.NotApplied.
 */
using System;
using SqlServerStandIn;
using Xunit;
using Zalvalin.Dbms;

namespace Dbms.Tests
{
    /// <summary>
    /// Jobs 8 and 9: views, procedures and functions brought up to the schema.
    /// </summary>
    public class ViewProcedureTests : IDisposable
    {
        private SampleDatabase db = new SampleDatabase();

        public void Dispose()
        {
            db.Dispose();
        }

        /// <summary>
        /// Writes the database's current schema to live.xml and returns its path, giving a schema
        /// with nothing to change.
        /// </summary>
        private string ExportLive()
        {
            string live = db.PathOf("live.xml");
            using (RdbmsController controller = db.Controller("-schema", live)) controller.Export();
            return live;
        }

        [Fact]
        public void ViewsUpgradeRecreatesTheChangedView()
        {
            int rc = Program.Main(new string[] { "ViewsUpgrade", "-cn", db.ConnectionString, "-schema", SampleDatabase.SchemaFile });

            Assert.Equal(0, rc);
            Assert.Equal(2, StandInCommand.NotApplied.Count);
            // The drop is guarded by OBJECT_ID, so it is sent whether or not the view exists.
            Assert.Equal("IF OBJECT_ID('[V_CustomerOrders]') IS NOT NULL DROP VIEW [V_CustomerOrders]", StandInCommand.NotApplied[0]);
            Assert.StartsWith("CREATE VIEW [dbo].[V_CustomerOrders] AS\nSELECT c.Id, c.Name", StandInCommand.NotApplied[1]);
        }

        [Fact]
        public void RecreateRenewsEqualViews()
        {
            using (RdbmsController controller = db.Controller("-schema", ExportLive()))
            {
                // With nothing changed, UpdateViews does nothing and returns 0.
                Assert.Equal(0, controller.UpdateViews());
                Assert.Empty(StandInCommand.NotApplied);
                // With recreate set, the unchanged view is dropped and created again, which counts
                // as 2.
                Assert.Equal(2, controller.UpdateViews(true));
            }
        }

        [Fact]
        public void ProceduresUpgradeDropsTheDependentProcedureAndCreatesItAgain()
        {
            int rc = Program.Main(new string[] { "ProceduresUpgrade", "-cn", db.ConnectionString, "-schema", SampleDatabase.SchemaFile });

            Assert.Equal(0, rc);
            Assert.Equal(4, StandInCommand.NotApplied.Count);
            // The procedure that depends on the function is dropped first, then the function; they
            // are created again in the reverse order: function at index 2, procedure at 3.
            Assert.Equal("DROP PROCEDURE [GetCustomer]", StandInCommand.NotApplied[0]);
            Assert.Equal("DROP FUNCTION [CustomerTotal]", StandInCommand.NotApplied[1]);
            Assert.Contains("COALESCE(SUM(Amount), 0)", StandInCommand.NotApplied[2]);
            Assert.StartsWith("CREATE PROCEDURE [dbo].[GetCustomer]", StandInCommand.NotApplied[3]);
        }

        [Fact]
        public void RecreateDropsEachProcedureOnce()
        {
            using (RdbmsController controller = db.Controller("-schema", ExportLive()))
            {
                Assert.Equal(0, controller.UpdateProcedures());
                controller.UpdateProcedures(true);
            }
            // Even with recreate, the dependent procedure is dropped only once, although it is
            // dropped for the function as well as on its own account.
            Assert.Equal(new[] { "DROP PROCEDURE [GetCustomer]", "DROP FUNCTION [CustomerTotal]" },
                StandInCommand.NotApplied.FindAll(s => s.StartsWith("DROP")));
            Assert.Equal(2, StandInCommand.NotApplied.FindAll(s => s.StartsWith("CREATE")).Count);
        }
    }
}
