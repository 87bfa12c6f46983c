/*
 * Exports the Customer table's rows to an XML file and imports them back, through Program.Main and
 * through RdbmsController from SampleDatabase.Controller. The import tests delete row 2 after the
 * export, so the file holds a key that the table lacks. They then check the return value, the
 * statements in StandInCommand.NotApplied and the live row count read with the Execute helper.
 */
using System;
using System.Data;
using SqlServerStandIn;
using Xunit;
using Zalvalin.Basics;
using Zalvalin.Dbms;

namespace Dbms.Tests
{
    /// <summary>
    /// Jobs 6 and 7: a table's rows to an XML file and back.
    /// </summary>
    public class TableDataTests : IDisposable
    {
        private SampleDatabase db = new SampleDatabase();

        public void Dispose()
        {
            db.Dispose();
        }

        /// <summary>
        /// Opens its own connector for each query and returns the scalar result as an int, so a
        /// count read after a controller is disposed sees what that controller left behind.
        /// </summary>
        private int Execute(string sql)
        {
            using (DbConnector connector = new DbConnector(new DataConnection(db.ConnectionString)))
            using (SqlCursor cursor = connector.CreateCursor(sql))
            {
                return Convert.ToInt32(cursor.ExecuteScalar());
            }
        }

        [Fact]
        public void ExportTableWritesTheRowsWithTheirTypes()
        {
            string file = db.PathOf("customer.xml");
            int rc = Program.Main(new string[] { "ExportTable", "-table", "Customer", "-cn", db.ConnectionString, "-o", file });

            DataTable table = new DataTable("Customer");
            // ReadXml can restore the int and DateTime column types only if the exported file
            // carries the column types along with the rows.
            table.ReadXml(file);
            Assert.Equal(0, rc);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(typeof(int), table.Columns["Id"].DataType);
            Assert.Equal(typeof(DateTime), table.Columns["Created"].DataType);
            Assert.Equal("Bernd", table.Rows[1]["Name"]);
        }

        [Fact]
        public void ImportTableInsertsOnlyMissingKeys()
        {
            string file = db.PathOf("customer.xml");
            using (RdbmsController controller = db.Controller()) controller.ExportTable("Customer", file);
            // Makes row 2 the only key in the file that is missing from the table, so the import
            // has exactly one row to insert.
            Execute("DELETE FROM Customer WHERE Id = 2");

            // For ImportTable, -o names the file that is read.
            int rc = Program.Main(new string[] { "ImportTable", "-table", "Customer", "-cn", db.ConnectionString, "-o", file });

            Assert.Equal(0, rc);
            // Only the IDENTITY_INSERT switches appear here; they bracket the insert so that row 2
            // gets its old Id back.
            Assert.Equal(new[] { "SET IDENTITY_INSERT [Customer] ON", "SET IDENTITY_INSERT [Customer] OFF" }, StandInCommand.NotApplied);
            Assert.Equal(2, Execute("SELECT COUNT(*) FROM Customer"));
            Assert.Equal(3, Execute("SELECT Rating FROM Customer WHERE Id = 2"));
            // A second import finds no missing keys and returns 0, so rows already present are
            // never inserted twice.
            using (RdbmsController controller = db.Controller()) Assert.Equal(0, controller.ImportTable("Customer", file));
        }

        [Fact]
        public void UnitTestModeRollsTheImportBack()
        {
            string file = db.PathOf("customer.xml");
            using (RdbmsController controller = db.Controller()) controller.ExportTable("Customer", file);
            Execute("DELETE FROM Customer WHERE Id = 2");

            using (RdbmsController controller = db.Controller())
            {
                // With IsUnitTest set, ImportTable still reports 1 inserted row, yet the count
                // read afterwards stays at 1, so the insert is not kept.
                controller.IsUnitTest = true;
                Assert.Equal(1, controller.ImportTable("Customer", file));
            }
            Assert.Equal(1, Execute("SELECT COUNT(*) FROM Customer"));
        }
    }
}
