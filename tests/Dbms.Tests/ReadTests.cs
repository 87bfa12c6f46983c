/*
 * Reads the sample database through the tool and checks the result. SchemaExport writes XML and
 * its XSD, and ReadDbms and ReadTable fill the controller's model. Ignore and filter options
 * narrow what is read or upgraded, DatabaseModelList finds tables, and models load from a file, a
 * resource or several schema files in turn. Each test gets its own copy of the database, deleted
 * on Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zalvalin.Basics;
using Zalvalin.Dbms;

namespace Dbms.Tests
{
    /// <summary>
    /// Jobs 1, 5 and 12: export, reading the live database and loading schema models.
    /// </summary>
    public class ReadTests : IDisposable
    {
        private SampleDatabase db = new SampleDatabase();

        public void Dispose()
        {
            db.Dispose();
        }

        [Fact]
        public void SchemaExportWritesTablesColumnsAndXsd()
        {
            string file = db.PathOf("export.xml");
            // Goes through Main, so option parsing and export are both covered; the XSD is
            // expected beside the XML with the same base name.
            int rc = Program.Main(new string[] { "SchemaExport", "-cn", db.ConnectionString, "-schema", file });

            Assert.Equal(0, rc);
            Assert.True(File.Exists(db.PathOf("export.xsd")));
            Assert.Contains("xsi:schemaLocation=\"http://www.w3.org/2001/XMLSchema export.xsd\"", File.ReadAllText(file));
            DatabaseModel model = DatabaseModel.ImportRdbms(file);
            // Table and column sequences are compared exactly, so a change in read order breaks
            // these checks.
            Assert.Equal(new[] { "Customer", "Orders" }, model.Tables.Select(t => t.Name));
            Assert.Equal(new[] { "Id", "Name", "Created", "Rating" }, model.GetTable("Customer").Columns.Select(c => c.Name));
            Column id = model.GetColumn("Orders", "Id");
            Assert.True(id.IS_IDENTITY && id.SEED_VALUE == 1 && id.INCREMENT_VALUE == 1 && !id.IS_NULLABLE);
            Assert.Equal("DF_Customer_Created", model.GetColumn("Customer", "Created").DEFAULT_CONSTRAINT_NAME);
            Assert.Equal(2, model.GetColumn("Orders", "Amount").NUMERIC_SCALE);
        }

        [Fact]
        public void ReadDbmsReadsKeysIndexesChecksTriggersViewsProceduresAndDependencies()
        {
            using (RdbmsController controller = db.Controller())
            {
                // Runtime mode is expected to read everything AssertSampleStructure checks.
                controller.ReadDbms(ReadDbmsMode.Runtime);
                AssertSampleStructure(controller.Model);
            }
        }

        /// <summary>
        /// The sample's expected shape: one cascading foreign key from Orders to Customer, a
        /// single-column primary key and index, one trigger, a Rating check, a named default, a
        /// view, and a function whose only dependency is GetCustomer.
        /// </summary>
        private static void AssertSampleStructure(DatabaseModel model)
        {
            Table orders = model.GetTable("Orders", "dbo");
            ForeignKey fk = orders.ForeignKeys.Single();
            Assert.Equal("Customer", fk.ForeignTable);
            Assert.Equal("CASCADE", fk.DELETE_RULE);
            Assert.Equal("CustomerId", fk.Columns.Single().Name);
            Assert.Equal("Id", orders.PrimaryKey.Columns.Single().Name);
            Assert.Equal("CustomerId", orders.Indexes.Single().Columns.Single().Name);
            Assert.Equal("TR_Orders_Insert", orders.Triggers.Single().Name);
            Assert.Equal("([Rating]>=(0))", model.GetTable("Customer").Constraints.Single().CheckConstraints.CHECK_CLAUSE);
            Assert.Equal("DF_Customer_Created", model.GetConstraint("Customer", "DF_Customer_Created").Name);
            Assert.StartsWith("CREATE VIEW", model.GetView("V_CustomerOrders", null).VIEW_DEFINITION);
            Assert.Equal("FUNCTION", model.GetProcedure("CustomerTotal").ROUTINE_TYPE);
            Assert.Equal(new[] { "GetCustomer" }, model.Dependencies.GetDependencies("CustomerTotal").Select(d => d.Name));
        }

        [Fact]
        public void ReadTableReadsOnlyThatTable()
        {
            using (RdbmsController controller = db.Controller())
            {
                controller.ReadTable("Orders", ReadDbmsMode.Runtime);
                // ReadTable leaves only the named table in the model and reads no views.
                Assert.Equal("Orders", controller.Model.Tables.Single().Name);
                Assert.Empty(controller.Model.Views);
            }
        }

        [Fact]
        public void IgnoredAndUnfilteredObjectsAreLeftOut()
        {
            // "cust.*" removes Customer, so matching ignores case; GetCustomer survives, so a
            // pattern has to cover the whole name.
            using (RdbmsController controller = db.Controller("-ign", "cust.*;V_.*"))
            {
                controller.ReadDbms(ReadDbmsMode.Upgrade);
                Assert.Equal("Orders", controller.Model.Tables.Single().Name);
                Assert.Empty(controller.Model.Views);
                Assert.Equal("GetCustomer", controller.Model.Procedures.Single().Name);
            }
            // -ign "" clears the ignore list the previous controller left in the shared options;
            // -filter then keeps only the listed names.
            using (RdbmsController controller = db.Controller("-ign", "", "-filter", "Orders;GetCustomer"))
            {
                controller.ReadDbms(ReadDbmsMode.Upgrade);
                Assert.Equal("Orders", controller.Model.Tables.Single().Name);
                Assert.Equal("GetCustomer", controller.Model.Procedures.Single().Name);
            }
        }

        [Fact]
        public void IgnoredTablesAreNotCreatedByTheUpgrade()
        {
            // Ignores Product, Customer, every V_ name and every name containing Customer, leaving
            // Orders. The upgrade must then send no statement other than SELECT, INSERT, UPDATE or
            // DELETE, as any other would land in NotApplied.
            using (RdbmsController controller = db.Controller("-schema", SampleDatabase.SchemaFile, "-ign", "Product;Customer;V_.*;.*Customer.*"))
            {
                controller.Upgrade(UpgradeMode.Upgrade);
            }
            Assert.Empty(SqlServerStandIn.StandInCommand.NotApplied);
        }

        [Fact]
        public void ModelListFindsTablesInMemoryThenInTheDatabase()
        {
            DatabaseModelList list = new DatabaseModelList();
            using (RdbmsController controller = db.Controller())
            {
                DatabaseFactory factory = controller.ReadTable("Orders", ReadDbmsMode.Runtime);
                list.Add("1", controller.Model, factory, new DataConnection(db.ConnectionString));

                // An unknown key falls back to the standard model.
                Assert.Same(list.Standard, list.Get("unknown"));
                Assert.Same(list.Get("1").Tables[0], list.GetTable("Orders", null));
                // Customer is not in model "1" yet, so GetTable reads it from the database with
                // all four columns and adds it to that model, as the Same check shows.
                Table customer = list.GetTable("Customer", "dbo");
                Assert.Equal(4, customer.Columns.Count);
                Assert.Same(customer, list.Get("1").GetTable("Customer"));
                Assert.Null(list.GetTable("Missing", null));
                // Key "2" was never added, so Customer is not found there.
                Assert.Null(list.GetTable("Customer", null, "2"));
            }
        }

        [Fact]
        public void ModelLoadsFromAFileAndFromAResource()
        {
            DatabaseModel fromFile = DatabaseModel.ImportRdbms(SampleDatabase.SchemaFile);
            // After "resource:" comes a regular expression over resource names, hence the escaped
            // dot and the $ anchor.
            DatabaseModel fromResource = DatabaseModel.ImportRdbms(@"resource:sample-schema\.xml$");

            Assert.Equal(new[] { "Customer", "Orders", "Product" }, fromResource.Tables.Select(t => t.Name));
            Assert.Equal(fromFile.Tables.Count, fromResource.Tables.Count);
            Exception x = Assert.Throws<Exception>(() => DatabaseModel.ImportRdbms("resource:no-such-schema"));
            Assert.Contains("resource:no-such-schema", x.Message);
        }

        [Fact]
        public void SeveralSchemaFilesAreAppliedInTurn()
        {
            string live = db.PathOf("live.xml");
            // Exports the live database first; the second controller applies that file and then
            // the sample schema. Only the sample schema has Product, so the script must create it.
            using (RdbmsController controller = db.Controller("-schema", live)) controller.Export();
            using (RdbmsController controller = db.Controller("-schema", live + ";" + SampleDatabase.SchemaFile, "-o", db.PathOf("script.sql")))
            {
                controller.Upgrade(UpgradeMode.Scripts);
            }
            Assert.Contains("CREATE TABLE [dbo].[Product]", File.ReadAllText(db.PathOf("script.sql")));
        }
    }
}
