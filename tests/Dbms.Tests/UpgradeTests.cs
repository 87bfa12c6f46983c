/*
 * Covers the schema upgrade: writing an upgrade script, the direct upgrade with its events and
 * routines, and upgrading a single table. Each test compares the live SampleDatabase with a schema
 * file, either SampleDatabase.SchemaFile or a live.xml the database has just exported, and then
 * inspects the statements in StandInCommand.NotApplied. The tests hook into RdbmsController's
 * Action, Executed and Ignored events to cancel, rewrite or abort steps. UpgradeRoutineLog is
 * static and shared between tests, so Dispose resets it for the next one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SqlServerStandIn;
using Xunit;
using Zalvalin.Dbms;

namespace Dbms.Tests
{
    /// <summary>
    /// Jobs 2 to 4: the upgrade script, the direct upgrade with its events and routines, one table.
    /// </summary>
    public class UpgradeTests : IDisposable
    {
        private SampleDatabase db = new SampleDatabase();

        public void Dispose()
        {
            // Reset before the database is released; otherwise the next test would start with
            // routines enabled and the old calls still in the list.
            UpgradeRoutineLog.Enabled = false;
            UpgradeRoutineLog.Calls.Clear();
            db.Dispose();
        }

        [Fact]
        public void ScriptHoldsTheNewColumnTheChangedTypeAndTheNewTable()
        {
            string script = db.PathOf("script.sql");
            int rc = Program.Main(new string[] { "DatabaseUpgradeScript", "-cn", db.ConnectionString, "-schema", SampleDatabase.SchemaFile, "-o", script });

            string text = File.ReadAllText(script);
            Assert.Equal(0, rc);
            Assert.Contains("ALTER TABLE [Customer] ADD [Email] nvarchar(100)", text);
            Assert.Contains("ALTER TABLE [Customer] ALTER COLUMN [Rating] bigint NULL", text);
            Assert.Contains("DROP STATISTICS [Customer].[ST_Customer_Rating]", text);
            Assert.Contains("CREATE TABLE [dbo].[Product]", text);
            Assert.DoesNotContain("ALTER TABLE [Orders]", text);
            // Script mode writes the statements to the file only; the database receives none.
            Assert.Empty(StandInCommand.NotApplied);
        }

        [Fact]
        public void UnchangedSchemaGivesAnEmptyScript()
        {
            string live = db.PathOf("live.xml");
            // Exporting the live schema and upgrading against it gives a schema with no
            // differences.
            using (RdbmsController controller = db.Controller("-schema", live)) controller.Export();
            using (RdbmsController controller = db.Controller("-schema", live, "-o", db.PathOf("script.sql")))
            {
                Assert.Equal(0, controller.Upgrade(UpgradeMode.Scripts));
            }
            // With nothing to change, the upgrade returns 0 and no script file is created at all.
            Assert.False(File.Exists(db.PathOf("script.sql")));
        }

        [Fact]
        public void SchemaAndOutputFileMayNotBeTheSame()
        {
            using (RdbmsController controller = db.Controller("-schema", SampleDatabase.SchemaFile, "-o", SampleDatabase.SchemaFile))
            {
                Assert.Throws<Exception>(() => controller.Upgrade(UpgradeMode.Scripts));
            }
            // The throw comes before any writing, so the schema file named as output is not
            // overwritten.
            Assert.True(File.Exists(SampleDatabase.SchemaFile));
        }

        [Fact]
        public void DirectUpgradeRunsEachStepAndTheRoutinesAround()
        {
            UpgradeRoutineLog.Enabled = true;
            List<RdbmsActionEventArgs> executed = new List<RdbmsActionEventArgs>();
            int changes;
            using (RdbmsController controller = db.Controller("-schema", SampleDatabase.SchemaFile))
            {
                controller.Executed += (sender, e) => executed.Add(e);
                changes = controller.Upgrade(UpgradeMode.Upgrade);
            }

            int sent = StandInCommand.NotApplied.Count;
            // "before:0" shows that the before-routine runs ahead of the first statement, and
            // "after:" with the full count shows that the after-routine runs once every statement
            // has been sent.
            Assert.Equal(new[] { "before:0", "after:" + sent }, UpgradeRoutineLog.Calls);
            // Executed fires once for each statement sent.
            Assert.Equal(sent, executed.Count);
            Assert.Contains(StandInCommand.NotApplied, s => s.StartsWith("CREATE TABLE [dbo].[Product]"));
            Assert.Contains("ALTER TABLE [Customer] ALTER COLUMN [Rating] bigint NULL", StandInCommand.NotApplied);
            // the routines' 2 and every statement sent but the dependent procedure's drop: the
            // statistics, the changed and the new column, the new table, the view dropped and created,
            // the function dropped and created, the procedure created again
            Assert.Equal(2 + 3 + 1 + 2 + 2 + 1, changes);
        }

        [Fact]
        public void DroppedColumnAndChangedTriggerAreCounted()
        {
            string live = db.PathOf("live.xml");
            using (RdbmsController controller = db.Controller("-schema", live)) controller.Export();
            // Renaming Created to CreatedOn in the target schema makes the live Created column one
            // to drop, and adding UPDATE to the trigger makes the trigger one to replace.
            File.WriteAllText(live, File.ReadAllText(live).Replace("AFTER INSERT AS", "AFTER INSERT, UPDATE AS").Replace("Column Name=\"Created\"", "Column Name=\"CreatedOn\""));
            using (RdbmsController controller = db.Controller("-schema", live))
            {
                // Five statements are sent, and every one of them counts as a change.
                Assert.Equal(5, controller.Upgrade(UpgradeMode.Upgrade));
            }
            Assert.Contains("ALTER TABLE [Customer] DROP COLUMN [Created]", StandInCommand.NotApplied);
            Assert.Contains("DROP TRIGGER [TR_Orders_Insert]", StandInCommand.NotApplied);
            Assert.Equal(5, StandInCommand.NotApplied.Count);
        }

        [Fact]
        public void RefusedDatabaseUpgradeSendsNothing()
        {
            DatabaseUpgrade command = new DatabaseUpgrade();
            // Cancelling validation stops the whole command before any step.
            command.ValidateAction += (sender, e) => e.Cancel = true;
            using (RdbmsController controller = db.Controller("-schema", SampleDatabase.SchemaFile))
            {
                // A refused upgrade reports 0 changes.
                Assert.Equal(0, command.Execute(controller));
            }
            Assert.Empty(StandInCommand.NotApplied);
        }

        [Fact]
        public void CancelledStepIsOnlyReportedAsIgnored()
        {
            List<string> ignored = new List<string>();
            using (RdbmsController controller = db.Controller("-schema", SampleDatabase.SchemaFile))
            {
                // Only the step whose object is Product is cancelled.
                controller.Action += (sender, e) => e.Cancel = e.Object.Name == "Product";
                controller.Ignored += (sender, e) => ignored.Add(e.Object.Name);
                controller.Upgrade(UpgradeMode.Upgrade);
            }
            // A cancelled step raises Ignored and nothing else; the remaining steps, such as the
            // new Email column, still run.
            Assert.Equal(new[] { "Product" }, ignored);
            Assert.DoesNotContain(StandInCommand.NotApplied, s => s.Contains("Product"));
            Assert.Contains(StandInCommand.NotApplied, s => s.Contains("[Email]"));
        }

        [Fact]
        public void FailingStepIsTriedThreeTimesThenLeftOut()
        {
            List<string> errors = new List<string>();
            int changes;
            using (RdbmsController controller = db.Controller("-schema", SampleDatabase.SchemaFile))
            {
                controller.Action += (sender, e) =>
                {
                    // Error events carry the message in Comments; every other action on Product
                    // gets a script that cannot run.
                    if (e.Action == ActionMode.Error) errors.Add(e.Comments);
                    else if (e.Object.Name == "Product") e.Script = "SELECT * FROM Missing";
                };
                changes = controller.Upgrade(UpgradeMode.Upgrade);
            }
            // Three errors mean the step was tried three times; the last message reports the
            // attempt count.
            Assert.Equal(3, errors.Count);
            Assert.StartsWith("Fehler beim", errors[0]);
            Assert.StartsWith("2/3 Versuche: ", errors[2]);
            // 8 changes, three fewer than the direct-upgrade count of 11; the Product table whose
            // step failed is among those left out.
            Assert.Equal(3 + 2 + 2 + 1, changes);
        }

        [Fact]
        public void AbortOnAFailingStepStopsTheUpgrade()
        {
            using (RdbmsController controller = db.Controller("-schema", SampleDatabase.SchemaFile))
            {
                controller.Action += (sender, e) =>
                {
                    // Turning the error action into Abort makes Upgrade throw, rather than retry
                    // the step or skip it.
                    if (e.Action == ActionMode.Error) e.Action = ActionMode.Abort;
                    else if (e.Object.Name == "Product") e.Script = "SELECT * FROM Missing";
                };
                Exception x = Assert.Throws<Exception>(() => controller.Upgrade(UpgradeMode.Upgrade));
                Assert.Equal("Vorgang vom Benutzer manuell abgebrochen", x.Message);
            }
            // Steps after the aborted one are not run, so the view is never created.
            Assert.DoesNotContain(StandInCommand.NotApplied, s => s.StartsWith("CREATE VIEW"));
        }

        [Fact]
        public void UpgradeTableCreatesOnlyThatTable()
        {
            string live = db.PathOf("live.xml");
            using (RdbmsController controller = db.Controller("-schema", live)) controller.Export();
            // -schema takes two files joined by a semicolon, and -table limits the upgrade to
            // Product.
            int rc = Program.Main(new string[] { "UpgradeTable", "-table", "Product", "-cn", db.ConnectionString, "-schema", live + ";" + SampleDatabase.SchemaFile });

            Assert.Equal(0, rc);
            // Only the Product table is created, even though the schema also differs in Customer.
            Assert.Single(StandInCommand.NotApplied);
            Assert.StartsWith("CREATE TABLE [dbo].[Product]", StandInCommand.NotApplied[0]);
        }

        [Fact]
        public void UpgradeTableOfATableNotInTheSchemaFails()
        {
            using (RdbmsController controller = db.Controller("-schema", SampleDatabase.SchemaFile))
            {
                // A table name missing from the schema throws before anything is sent.
                Assert.Throws<Exception>(() => controller.UpgradeTable("Missing"));
            }
        }
    }
}
