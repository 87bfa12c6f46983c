/*
 * Copies one table's rows between the database and an XML file. Export reads the whole table
 * through ReadContents and writes it out with its schema. Import reads that file back and inserts
 * only the rows whose primary key is not yet in the table, leaving existing rows untouched. Both
 * methods work through the UpgradeWrapper's connection and factory.
 */
using System;
using System.Data;
using Zalvalin.Basics;
using System.Data.SqlClient;

namespace Zalvalin.Dbms
{
    public class TableExporter
    {
        public string TableName;
        public string FileName;

        public TableExporter(string tableName, string outputFile)
        {
            TableName = tableName;
            FileName = outputFile;
        }
        /// <summary>
        /// Returns the number of rows written. WriteSchema stores the column definitions in the
        /// file, so Import's ReadXml can rebuild the same columns.
        /// </summary>
        public int Export(UpgradeWrapper ctl)
        {
            int count = 0;
            DataTable dt = ReadContents(ctl);
            dt.WriteXml(FileName, XmlWriteMode.WriteSchema);
            count = dt.Rows.Count;
            return count;
        }
        public int Import(UpgradeWrapper wrapper)
        {
            int count = 0;
            DataTable dt = new DataTable(TableName);
            dt.ReadXml(FileName);
            Table tab = wrapper.Factory.GetTable(wrapper.DbmsModel, TableName, null);
            if (tab == null)
            {
                throw new Exception("Table '" + TableName + "' doesn't exist");
            }
            // The primary key drives the duplicate check below, so a table without one is refused
            // before anything is written.
            if (tab.PrimaryKey == null || tab.PrimaryKey.Columns.Count == 0)
            {
                throw new Exception("Only tables with primary keys can be imported");
            }

            DataTable dbTable = ReadContents(wrapper);
            using (SqlCursor curSelect = wrapper.Connection.CreateCursor(wrapper.Factory.Table.GenSelectPrimary(tab)))
            using (SqlCursor curInsert = wrapper.Connection.CreateCursor(wrapper.Factory.Table.GenInsertSql(tab)))
            {
                // Parameter für PrimaryKeys
                for (int i = 0; i < tab.PrimaryKey.Columns.Count; i++)
                {
                    string columnName = tab.PrimaryKey.Columns[i].Name;
                    // One select parameter is created per key column and reused for every row.
                    curSelect.Add("@" + columnName); // Parameter anlegen
                }
                // Feldparameter anlegen
                wrapper.Factory.Table.CreateSqlParameters(tab, curInsert);
                try
                {
                    // This lets rows carry their own values into an identity column; the bracketed
                    // name has any ] doubled for quoting. A SqlException, such as on a table
                    // without an identity column, is only printed, so the import continues.
                    using (SqlCursor cur_id_on = wrapper.Connection.CreateCursor("SET IDENTITY_INSERT [" + (TableName ?? "").Replace("]", "]]") + "] ON"))
                    {
                        cur_id_on.ExecuteNonQuery();
                    }
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ex.ToString());
                }
                foreach (DataRow row in dt.Rows)
                {
                    int exists;
                    for (int i = 0; i < tab.PrimaryKey.Columns.Count; i++)
                    {
                        string columnName = tab.PrimaryKey.Columns[i].Name;
                        curSelect.AddWithValue("@" + columnName, row[columnName]); // Parameterwert setzen
                    }
                    // The scalar is converted to an integer, and only a zero result leads to an
                    // insert, so a row whose key already exists is skipped rather than updated.
                    exists = Convert.ToInt32(curSelect.ExecuteScalar()); // existiert gleicher Key in der DB?
                    if (exists == 0)
                    {
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            string columnName = dt.Columns[i].ColumnName;
                            curInsert.AddWithValue("@" + columnName, row[columnName]);
                        }
                        // count adds up the rows each insert reports, so Import returns the number
                        // of newly inserted rows.
                        count += curInsert.ExecuteNonQuery();
                    }
                }
                // Only one table of a session may have IDENTITY_INSERT on, so it is switched off again.
                try
                {
                    using (SqlCursor cur_id_off = wrapper.Connection.CreateCursor("SET IDENTITY_INSERT [" + (TableName ?? "").Replace("]", "]]") + "] OFF"))
                    {
                        cur_id_off.ExecuteNonQuery();
                    }
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
            return count;
        }
        protected DataTable ReadContents(UpgradeWrapper wrapper)
        {
            // Selects every row and column of TableName and returns the first table of the data
            // set that SqlRowReader builds under that name.
            using (SqlCursor cur = wrapper.Connection.CreateCursor("SELECT * FROM " + TableName))
            using (SqlRowReader rdr = new SqlRowReader(cur))
            {
                return rdr.GetDataSet(TableName).Tables[0];
            }
        }

    }
}
