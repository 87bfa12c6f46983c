/*
 * Each test builds UpgradeWrapper objects for one vendor at a time on a table named T, over the
 * sample's connection. Every script a wrapper reports through its Action event goes into one
 * shared list. Generated SQL is compared as exact strings, including \r\n breaks and spacing, so
 * any change in layout breaks these checks.
 */
using System;
using System.Collections.Generic;
using Xunit;
using Zalvalin.Basics;
using Zalvalin.Dbms;
using Index = Zalvalin.Dbms.Index;

namespace Dbms.Tests
{
    /// <summary>
    /// The rules under the upgrade: column compare, SQL per vendor, definition compare, and the
    /// ignore and filter patterns.
    /// </summary>
    public class SqlGenerationTests : IDisposable
    {
        private SampleDatabase db = new SampleDatabase();
        private List<string> scripts = new List<string>();

        public void Dispose()
        {
            db.Dispose();
        }

        /// <summary>
        /// The connection string stays the sample's while Vendor picks the dialect; scripts from
        /// all wrappers of a test go to the same list in call order.
        /// </summary>
        private UpgradeWrapper Wrapper(DatabaseVendor vendor)
        {
            DataConnection connection = new DataConnection(db.ConnectionString);
            connection.Vendor = vendor;
            UpgradeWrapper wrapper = new UpgradeWrapper();
            wrapper.Connection = new DbConnector(connection);
            wrapper.Table = new Table();
            wrapper.Table.Name = "T";
            wrapper.Action += (sender, e) => scripts.Add(e.Script);
            return wrapper;
        }

        private static Column NewColumn(string name, string type)
        {
            Column column = new Column();
            column.Name = name;
            column.DATA_TYPE = type;
            return column;
        }

        [Fact]
        public void ColumnCompareFollowsItsRules()
        {
            ColumnFactory f = Wrapper(DatabaseVendor.MSSQL).Factory.Column;
            // "text" matches "NTEXT", while "int" does not match "bigint".
            Assert.True(f.CompareTo(NewColumn("a", "text"), NewColumn("a", "NTEXT")));
            Assert.False(f.CompareTo(NewColumn("a", "int"), NewColumn("a", "bigint")));

            Column left = NewColumn("a", "int");
            Column right = NewColumn("a", "int");
            left.COLUMN_DEFAULT = "((0))";
            right.COLUMN_DEFAULT = "0";
            // "((0))" and "0" count as the same default, but a difference in IS_NULLABLE makes the
            // columns differ.
            Assert.True(f.CompareTo(left, right));
            right.IS_NULLABLE = false;
            Assert.False(f.CompareTo(left, right));

            Column big = NewColumn("a", "bigint");
            big.NUMERIC_PRECISION = 19;
            // A precision of 19 on bigint matches an unset one; the same on decimal does not.
            Assert.True(f.ComparePrecisions(big, NewColumn("a", "bigint")));
            Column money = NewColumn("a", "decimal");
            money.NUMERIC_PRECISION = 19;
            Assert.False(f.ComparePrecisions(money, NewColumn("a", "decimal")));
        }

        [Fact]
        public void ColumnSqlDependsOnTheVendor()
        {
            Column note = NewColumn("Note", "nvarchar");
            note.CHARACTER_MAXIMUM_LENGTH = -1;
            Column id = NewColumn("Id", "int");
            id.IS_IDENTITY = true;
            id.SEED_VALUE = 1;
            id.INCREMENT_VALUE = 2;
            Column amount = NewColumn("Amount", "decimal");
            amount.NUMERIC_PRECISION = 18;
            amount.NUMERIC_SCALE = 2;
            amount.COLUMN_DEFAULT = "((0))";
            amount.DEFAULT_CONSTRAINT_NAME = "DF_Amount";

            // SQL Server: length -1 prints as MAX, the identity becomes IDENTITY(1,2) from seed 1
            // and step 2, and a named default becomes CONSTRAINT [DF_Amount] DEFAULT. The ALTER
            // form ends in NULL.
            ColumnFactory sql = Wrapper(DatabaseVendor.MSSQL).Factory.Column;
            Assert.Equal("[Note] nvarchar(MAX) NULL", sql.GenCreateSql(note, false));
            Assert.Equal("[Id] int IDENTITY(1,2)", sql.GenCreateSql(id, true));
            Assert.Equal("[Amount] decimal(18, 2) CONSTRAINT [DF_Amount] DEFAULT ((0))", sql.GenCreateSql(amount, true));
            Assert.Equal("ALTER TABLE [T] ALTER COLUMN [Amount] decimal(18, 2) NULL", sql.GenAlterSql(amount));

            // Oracle: length -1 becomes 4000, the identity drops seed and step and starts with a
            // space, the default loses its name, and ALTER COLUMN becomes MODIFY.
            ColumnFactory oracle = Wrapper(DatabaseVendor.Oracle).Factory.Column;
            Assert.Equal("\"Note\" nvarchar(4000)", oracle.GenCreateSql(note, false));
            Assert.Equal(" \"Id\" NUMBER GENERATED AS IDENTITY", oracle.GenCreateSql(id, true));
            Assert.Equal("\"Amount\" decimal(18, 2) DEFAULT ((0))", oracle.GenCreateSql(amount, true));
            Assert.Equal("ALTER TABLE \"T\" MODIFY \"Amount\" decimal(18, 2)", oracle.GenAlterSql(amount));

            // Access drops the length of the text column and maps the identity to INTEGER PRIMARY
            // KEY AUTOINCREMENT.
            ColumnFactory access = Wrapper(DatabaseVendor.MSACCESS).Factory.Column;
            Assert.Equal("[Note] nvarchar", access.GenCreateSql(note, true));
            Assert.Equal(" [Id] INTEGER PRIMARY KEY AUTOINCREMENT", access.GenCreateSql(id, true));
        }

        [Fact]
        public void IndexForeignKeyAndRenameSqlDependOnTheVendor()
        {
            Index index = new Index();
            index.Name = "IX";
            index.Unique = true;
            index.Columns.Add(new ConstraintColumn { Name = "A" });
            index.FILTER_DEFINITION = "([A] IS NOT NULL)";
            UpgradeWrapper sql = Wrapper(DatabaseVendor.MSSQL);
            // One column per line, then FILTER_DEFINITION after WHERE.
            Assert.Equal("CREATE UNIQUE INDEX [IX] ON [T] (\r\n[A]\r\n)\r\n WHERE ([A] IS NOT NULL)", sql.Factory.Index.GenCreateSql(index));
            sql.Factory.Index.Drop(index);
            Wrapper(DatabaseVendor.SqlCe).Factory.Index.Drop(index);
            // SQL Server's DROP INDEX names the table and SQL CE's does not; both scripts arrive
            // through the Action event, in call order.
            Assert.Equal(new[] { "DROP INDEX [IX] ON [T]", "DROP INDEX [IX]" }, scripts);
            // Exists queries the live sample, which has IX_Customer_Name on Customer.
            Assert.True(sql.Factory.Index.Exists(sql.Connection, new Table { Name = "Customer" }, new Index { Name = "IX_Customer_Name" }));

            ForeignKey fk = new ForeignKey();
            fk.Name = "FK_T_Customer_With_A_Rather_Long_Name";
            fk.ForeignTable = "Customer";
            fk.DELETE_RULE = "CASCADE";
            fk.UPDATE_RULE = "NO ACTION";
            fk.Columns.Add(new ConstraintColumn { Name = "CustomerId" });
            // The foreign key lists no referenced column, so [Id] in the expected REFERENCES
            // clause has to come from this loaded model.
            sql.Model = DatabaseModel.ImportRdbms(SampleDatabase.SchemaFile);
            // SQL Server adds WITH NOCHECK and then turns the check back on; ON UPDATE is left out
            // for NO ACTION.
            Assert.Equal("ALTER TABLE [T] WITH NOCHECK ADD CONSTRAINT [FK_T_Customer_With_A_Rather_Long_Name] \r\nFOREIGN KEY ([CustomerId])\r\n"
                + "REFERENCES [Customer] ([Id])\r\nON DELETE CASCADE\r\n;\r\nALTER TABLE [T] CHECK CONSTRAINT [FK_T_Customer_With_A_Rather_Long_Name]",
                sql.Factory.ForeignKey.GenCreateSql(fk));
            UpgradeWrapper ce = Wrapper(DatabaseVendor.SqlCe);
            ce.Model = sql.Model;
            // SQL CE cuts the name to 30 characters ("FK_T_Customer_With_A_Rather_Lo") and has no
            // WITH NOCHECK.
            Assert.StartsWith("ALTER TABLE [T] ADD CONSTRAINT [FK_T_Customer_With_A_Rather_Lo] \r\n", ce.Factory.ForeignKey.GenCreateSql(fk));
            TableConstraint check = new TableConstraint("CK T Price", "T");
            check.CONSTRAINT_TYPE = "CHECK";
            check.CheckConstraints = new CheckConstraints { CHECK_CLAUSE = "([Price]>=(0))" };
            // A check constraint gets the same closing CHECK CONSTRAINT step, with the name
            // bracketed as given, spaces included.
            Assert.EndsWith(";\r\nALTER TABLE [T] CHECK CONSTRAINT [CK T Price]", sql.Factory.TableConstraint.GenCreateSql(check));

            scripts.Clear();
            TableConstraint pk = new TableConstraint("PK_Old", "T");
            // Oracle's Rename returns 0 and reports no script.
            Assert.Equal(0, Wrapper(DatabaseVendor.Oracle).Factory.TableConstraint.Rename(pk, "PK_New"));
            Assert.Empty(scripts);
            sql.Factory.TableConstraint.Rename(pk, "PK_New");
            // SQL Server renames through SP_RENAME and also updates the object's Name.
            Assert.Equal(new[] { "EXEC SP_RENAME 'PK_Old', 'PK_New'" }, scripts);
            Assert.Equal("PK_New", pk.Name);
        }

        [Fact]
        public void DefinitionsCompareWithoutLeadingCommentsAndOuterSpace()
        {
            string view = "CREATE VIEW V AS SELECT 1";
            Assert.True(BasicSchemaContent.CompareDefinition(view, "  -- generated\r\n/* v1 */\n\tCREATE VIEW V AS SELECT 1 \r\n"));
            Assert.False(BasicSchemaContent.CompareDefinition(view, "create view V AS SELECT 1"));
            Assert.False(BasicSchemaContent.CompareDefinition(view, "CREATE VIEW V AS SELECT 2"));
            Assert.False(BasicSchemaContent.CompareDefinition(view, null));
        }

        [Fact]
        public void IgnoreAndFilterPatternsMatchWholeNamesAndSchemas()
        {
            TableFactory f = Wrapper(DatabaseVendor.MSSQL).Factory.Table;
            Table table = new Table();
            table.Name = "TMP_A";
            table.TABLE_SCHEMA = "audit";
            Procedure procedure = new Procedure();
            procedure.Name = "mylog";

            // Patterns split on ';', ignore case and must cover the whole name, so "log" does not
            // ignore "mylog". A table whose schema equals the ignored namespace is ignored even
            // with an empty pattern.
            Assert.True(f.IsIgnored(table, "tmp.*;log", null));
            Assert.False(f.IsIgnored(procedure, "tmp.*;log", "audit"));
            Assert.True(f.IsIgnored(new Table { Name = "B", TABLE_SCHEMA = "AUDIT" }, "x", "audit"));
            Assert.True(f.IsIgnored(table, "", "audit"));

            // Empty filters match everything; otherwise both name and schema must match, so
            // "tmp_a" fails on schema "dbo".
            Assert.True(f.IsMatchingFilter(procedure, "", ""));
            Assert.False(f.IsMatchingFilter(procedure, "log", ""));
            Assert.False(f.IsMatchingFilter(table, "other", "aud.*"));
            Assert.False(f.IsMatchingFilter(table, "tmp_a", "dbo"));
        }
    }
}
