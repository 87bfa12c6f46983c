/*
 * Runs the CLR-integration and statistics jobs against a SampleDatabase, either through
 * Program.Main with a job name and a -cn connection string, or directly through
 * StaticticsController. Each test checks the return code and the statements collected in
 * StandInCommand.NotApplied, in the order they were sent. xUnit builds a new instance for each
 * test, so every test gets its own database, and Dispose releases it.
 */
using System;
using System.Linq;
using SqlServerStandIn;
using Xunit;
using Zalvalin.Basics;
using Zalvalin.Dbms;

namespace Dbms.Tests
{
    /// <summary>
    /// Jobs 10 and 11: CLR integration and the statistics.
    /// </summary>
    public class StatisticsTests : IDisposable
    {
        private SampleDatabase db = new SampleDatabase();

        public void Dispose()
        {
            db.Dispose();
        }

        [Fact]
        public void ClrIntegrationSendsTheConfiguration()
        {
            int rc = Program.Main(new string[] { "ClrIntegration", "-cn", db.ConnectionString });

            Assert.Equal(0, rc);
            // Single() also asserts that the job sends exactly one statement.
            Assert.Contains("exec sp_configure 'clr enabled', 1;", StandInCommand.NotApplied.Single());
        }

        [Fact]
        public void UpdateStatisticsCreatesThenRefreshes()
        {
            int rc = Program.Main(new string[] { "UpdateStatistics", "-cn", db.ConnectionString });

            Assert.Equal(0, rc);
            // The order matters: the statistics are created first (step 0) and refreshed second
            // (step 1).
            Assert.Equal(new[] { "exec sp_createstats", "exec sp_updatestats" }, StandInCommand.NotApplied);
        }

        [Fact]
        public void CancelStopsTheStatisticsBeforeTheStep()
        {
            StaticticsController controller = new StaticticsController();
            // Cancel is set only for step position 1, the refresh, so the create at step 0 still
            // goes out.
            controller.Action += (sender, e) => e.Cancel = e.StepPosition == 1;

            // A cancelled step does not make UpdateStatistics report failure; it still returns
            // true.
            Assert.True(controller.UpdateStatistics(db.ConnectionString));
            Assert.Equal(new[] { "exec sp_createstats" }, StandInCommand.NotApplied);
        }

        [Fact]
        public void GetStatisticsReadsATableOrOneColumn()
        {
            using (DbConnector connector = new DbConnector(new DataConnection(db.ConnectionString)))
            {
                // Giving a column narrows the result to the one statistic on Customer.Rating,
                // named in the form [table].[statistic].
                Statistics rating = StaticticsController.GetStatistics(connector, "Customer", "Rating").Single();
                Assert.Equal("[Customer].[ST_Customer_Rating]", rating.CombinedName);
                Assert.True(rating.USER_CREATED);
                Assert.Equal(3, rating.STATS_ID);
                // An empty column name returns every statistic of the table, three here.
                Assert.Equal(3, StaticticsController.GetStatistics(connector, "Customer", "").Count);
            }
        }
    }
}
