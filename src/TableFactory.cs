/*
 * Turns a desired Table model into SQL changes against the database described by
 * Wrapper.DbmsModel. Upgrade puts the table in Wrapper.Table, which the constraint and trigger
 * factories it calls read as their target table. It then either creates the table or, when the
 * table exists, reconciles the primary key, constraints, indexes, foreign keys and columns.
 * Indexes, other constraints and triggers are upgraded in both cases, while foreign keys are left
 * to UpgradeForeignKeys. Each action goes through Wrapper.FireAction and the Changes it reports
 * are summed; the other methods build CREATE, INSERT and primary-key SELECT text and the matching
 * command parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// A database element that represents a table
    /// </summary>
    public class TableFactory : BasicDbmsFactory
    {
        #region constructor
        public TableFactory(DatabaseFactory factory)
            : base(factory)
        {
        }
        #endregion

        #region Functions
        /// <summary>
        /// Upgrade a table definition
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int Upgrade(Table item)
        {
            // The returned count adds up the changes reported by all create, drop and upgrade actions.
            int changes = 0;
            // Set only when the table had to be created, so the whole comparison block is skipped;
            // the index, constraint and trigger loops at the end still run for a new table.
            bool newTable = false;

            // Must be set before any other factory is called, because TableConstraintFactory and
            // TriggerFactory build their ALTER and DROP statements from Wrapper.Table.Name.
            Wrapper.Table = item;

            // Create the table
            Table currTable = Wrapper.Factory.GetTable(Wrapper.DbmsModel, item.Name, item.TABLE_SCHEMA);
            // A null result means the current model has no table with this name and schema, so no
            // comparison is possible and the full CREATE TABLE is issued.
            if (currTable == null)
            {
                // Currently, we only support upgrading tables structurally, not content
                // therefore, we always go for (re-)create.
                string sql = GenCreateSql(item);
                newTable = true;
                // The table-less FireAction overload is used because the item itself is the table;
                // its Changes value is what this method adds up.
                RdbmsActionEventArgs a = Wrapper.FireAction(ActionMode.Create, item, sql);
                changes += a.Changes;
            }
            // Otherwise - check all column definitions
            if (!newTable)
            {

                #region Drop or create primary key

                // There is a little hassle with the primary key
                // As we cant identify PKs by name (theres no guarantee and in SQL Express
                // its "PK_<somehash>"

                // Primary key was renamed?
                if (
                    currTable.PrimaryKey != null
                    && item.PrimaryKey != null
                    && Zeichen.Ne(item.PrimaryKey.Name, currTable.PrimaryKey.Name))
                {
                    // On MSSQL, Rename runs sp_rename and then sets currTable.PrimaryKey.Name to
                    // the new name, so the later primary-key upgrade finds it under that name; on
                    // other vendors it returns 0 and changes nothing.
                    changes += Factory.TableConstraint.Rename(currTable.PrimaryKey, item.PrimaryKey.Name);
                }



                // Primary key changed?
                if (
                    currTable.PrimaryKey != null
                    && !Factory.TableConstraint.CompareTo(currTable.PrimaryKey, item.PrimaryKey))
                {
                    // For SQL Server the primary key is dropped and recreated.
                    // For Oracle, the PK keeps unchanged, otherwise all FK references
                    // would have to be dropped.
                    if (Wrapper.Connection.Vendor != DatabaseVendor.Oracle)
                    {
                        // CompareTo returns false when item.PrimaryKey is null, when the column
                        // counts differ, or when any column name differs at the same position. For
                        // example, a current key (Id) against a desired key (Id, Version) gives 1
                        // vs 2 columns, so the key is dropped here and rebuilt by the Upgrade call
                        // further down.
                        changes += Factory.TableConstraint.Drop(currTable.PrimaryKey);
                    }
                }
                #endregion

                // drop all suspected constraints
                int i = currTable.Constraints.Count - 1;
                // The loop runs from the last index down because Drop removes a dropped constraint
                // from the model table's Constraints list; walking backwards keeps the entries not
                // yet visited at valid positions if that list is currTable's.
                for(; i>=0; i--)
                {
                    // GetConstraint searches the desired table's constraints, foreign keys,
                    // indexes, column default-constraint names and primary key by name; a null
                    // result makes CompareTo false, so a constraint missing from the desired model
                    // is dropped.
                    TableConstraint cons = item.GetConstraint(currTable.Constraints[i].Name);
                    // A default constraint found through a column comes back as a new
                    // TableConstraint with no columns, so it matches only a current constraint
                    // that also has zero columns.
                    if (!Factory.TableConstraint.CompareTo(currTable.Constraints[i], cons))
                    {
                        changes += Factory.TableConstraint.Drop(currTable.Constraints[i]);
                    }
                }
                // drop all suspected indices
                i = currTable.Indexes.Count - 1;
                for(; i>=0; i--)
                {
                    // Indexes are matched by INDEX_NAME through the same GetConstraint search, so
                    // an index whose name is not in the desired table is passed to CompareTo with
                    // null.
                    TableConstraint cons = item.GetConstraint(currTable.Indexes[i].INDEX_NAME);
                    if (!Factory.Index.CompareTo(currTable.Indexes[i], cons))
                    {
                        changes += Factory.Index.Drop(currTable.Indexes[i]);
                    }
                }
                // drop all suspected foreigh key constraints
                i = currTable.ForeignKeys.Count - 1;
                for (; i >= 0; i--)
                {
                    // Foreign keys are only dropped here; recreating them is left to
                    // UpgradeForeignKeys.
                    TableConstraint cons = item.GetConstraint(currTable.ForeignKeys[i].Name);
                    if (!Factory.ForeignKey.CompareTo(currTable.ForeignKeys[i], cons))
                    {
                        changes += Factory.ForeignKey.Drop(currTable.ForeignKeys[i]);
                    }
                }

                // Check all columns, first drop, then alter, then create
                i = currTable.Columns.Count - 1;
                for (; i >= 0; i--)
                {
                    // Columns are matched by name only; a current column with no desired
                    // counterpart is dropped before any column is altered or added.
                    Column col = item.GetColumn(currTable.Columns[i].Name);
                    // Column doesnt exist? Then drop
                    if (col == null)
                    {
                        // Drop regardless of mode, if there is something to drop, then its dangerous anyway.
                        changes += Factory.Column.Drop(currTable.Columns[i]);
                    }
                }
                // now compare for differences
                foreach (Column col in item.Columns)
                {
                    // Every desired column is handed over together with the current table, after
                    // the drops above have run.
                    changes += Factory.Column.Upgrade(col, currTable);
                }

                // Table column changes may affect the constraints. Drop only the primary key and recreate
                // other constraints anyway...
                if (item.PrimaryKey != null)
                {
                    // The primary key is upgraded again after the column changes.
                    // TableConstraintFactory.Upgrade drops it if its columns differ from the
                    // model's current key and creates it when none is found, which also restores a
                    // key dropped earlier in this method.
                    if (Wrapper.Connection.Vendor != DatabaseVendor.Oracle)
                        changes += Factory.TableConstraint.Upgrade(item.PrimaryKey);
                }
            }

            // This runs for new and existing tables alike, after the table and its columns are in
            // place.
            foreach (Index i in item.Indexes)
            {
                changes += Factory.Index.Upgrade(i);
            }

            foreach (TableConstraint tblConstraint in item.Constraints)
            {
                // Each constraint upgrade sets Wrapper.Constraint and works against Wrapper.Table,
                // which still points at item here.
                changes += Factory.TableConstraint.Upgrade(tblConstraint);
            }

            foreach (Trigger trigger in item.Triggers)
            {
                // A trigger whose text differs from the current one is dropped and its stored text
                // is run again.
                changes += Factory.Trigger.Upgrade(trigger);
            }

            return changes;
        }

        /// <summary>
        /// Sums ForeignKey.Upgrade over the table's foreign keys, returning 0 when there are none;
        /// Upgrade above never creates foreign keys.
        /// </summary>
        public int UpgradeForeignKeys(Table item)
        {
            int changes = 0;
            foreach(ForeignKey fk in item.ForeignKeys)
            {
                changes += Factory.ForeignKey.Upgrade(fk);
            }
            return changes;
        }

        public virtual bool Exists(DbConnector conn, Table theTable)
        {
            // Only the table name is matched, with single quotes doubled; the schema is not part
            // of the filter.
            string sql = string.Format(@"
                SELECT COUNT(*) 
                  FROM INFORMATION_SCHEMA.TABLES 
                 WHERE TABLE_NAME = '{0}' AND TABLE_TYPE = 'BASE TABLE'",
                (theTable.Name ?? "").Replace("'", "''"));
            using (SqlCursor cmd = conn.CreateCursor(sql))
            {
                int count = (int)cmd.ExecuteScalar();
                // True only for exactly one matching base table, so a name that exists in two
                // schemas gives a count of 2 and false.
                return (count == 1);
            }
        }

        protected virtual string GetSqlName(Table theTable)
        {
            string result = Wrapper.Connection.GetSqlName(theTable.Name);
            // With TABLE_SCHEMA "dbo" and name "Orders", the result is GetSqlName("dbo") + "." +
            // GetSqlName("Orders"); with no schema, only the quoted name is used.
            if (!string.IsNullOrEmpty(theTable.TABLE_SCHEMA))
                result = Wrapper.Connection.GetSqlName(theTable.TABLE_SCHEMA) + "." + result;
            return result;
        }

        /// <summary>
        /// Generate a new CREATE TABLE statement
        /// </summary>
        /// <param name="theTable"></param>
        /// <returns></returns>
        public string GenCreateSql(Table theTable)
        {
            // For columns A and B the text becomes "CREATE TABLE T \r\n(\r\n" + defA + "\r\n, " +
            // defB + "\r\n" and then the closing parenthesis, with the comma leading each
            // following column.
            string sql = "CREATE TABLE " + GetSqlName(theTable) + " \r\n";
            sql += "(\r\n";
            for (int i = 0; i < theTable.Columns.Count; i++)
            {
                Column c = theTable.Columns[i];
                if (i > 0) sql += ", ";
                sql = sql + Factory.Column.GenCreateSql(c,true) + "\r\n";
            }
            
            // For Oracle, the primary key must be named inline, because name is randomly generated
            if (Wrapper.Connection.Vendor == DatabaseVendor.Oracle && Zeichen.IndexOf(sql, "PRIMARY KEY") != -1)
            {
                // primary key has been set up on the table.
            }
            else if(theTable.PrimaryKey != null)
            {
                // This is reached for non-Oracle vendors, or on Oracle when the column SQL
                // contains no "PRIMARY KEY" text. The key is added inline without the ALTER TABLE
                // prefix, as ", CONSTRAINT name PRIMARY KEY (cols)".
                sql = sql + ", " + Factory.TableConstraint.GenCreateSql(theTable.PrimaryKey, false) + "\r\n";
            }
            sql += ")";
            return sql;
        }

        /// <summary>
        /// Generate an INSERT statement - columns and parameters sorted by create table order
        /// </summary>
        /// <param name="theTable"></param>
        /// <returns></returns>
        public string GenInsertSql(Table theTable)
        {
            // For columns A and B this yields "INSERT INTO T (A\r\n, B\r\n) VALUES (@A\r\n,
            // @B\r\n)", in column order, and the parameter names match those added by
            // CreateSqlParameters.
            string sql = "INSERT INTO " + GetSqlName(theTable) + " ";
            string c = "(";
            string v = "(";
            for (int i = 0; i < theTable.Columns.Count; i++)
            {
                string colName = theTable.Columns[i].Name;
                if (i > 0)
                {
                    c += ", ";
                    v += ", ";
                }
                c = c + colName + "\r\n";

                v = v + "@" + colName + "\r\n";
            }
            c += ")";
            v += ")";
            sql += c + " VALUES " + v;
            return sql;
        }

        /// <summary>
        /// Shared by all instances and compared case-insensitively, so "int" and "INT" both match
        /// "Int"; it is filled on the first CreateSqlParameters call.
        /// </summary>
        static private SortedList<string, SqlDbType> typeTable =
            new SortedList<string, SqlDbType>(StringComparer.CurrentCultureIgnoreCase);


        public int CreateSqlParameters(Table theTable, SqlCursor cmd)
        {
            // The map is filled only while empty; both "Decimal" and "Number" map to
            // SqlDbType.Decimal.
            if (typeTable.Count == 0)
            {
                var prm = new[]{
                    new {Name="BigInt", Type=SqlDbType.BigInt},
                    new {Name="Binary", Type=SqlDbType.Binary},
                    new {Name="Bit", Type=SqlDbType.Bit},
                    new {Name="Char", Type=SqlDbType.Char},
                    new {Name="Date", Type=SqlDbType.Date},
                    new {Name="DateTime", Type=SqlDbType.DateTime},
                    new {Name="DateTime2", Type=SqlDbType.DateTime2},
                    new {Name="Decimal", Type=SqlDbType.Decimal},
                    new {Name="Number", Type=SqlDbType.Decimal},
                    new {Name="Float", Type=SqlDbType.Float},
                    new {Name="Image", Type=SqlDbType.Image},
                    new {Name="Int", Type=SqlDbType.Int},
                    new {Name="Money", Type=SqlDbType.Money},
                    new {Name="NChar", Type=SqlDbType.NChar},
                    new {Name="NText", Type=SqlDbType.NText},
                    new {Name="NVarChar", Type=SqlDbType.NVarChar},
                    new {Name="Real", Type=SqlDbType.Real},
                    new {Name="SmallDateTime", Type=SqlDbType.SmallDateTime},
                    new {Name="SmallInt", Type=SqlDbType.SmallInt},
                    new {Name="SmallMoney", Type=SqlDbType.SmallMoney},
                    new {Name="Text", Type=SqlDbType.Text},
                    new {Name="Time", Type=SqlDbType.Time},
                    new {Name="Timestamp", Type=SqlDbType.Timestamp},
                    new {Name="TinyInt", Type=SqlDbType.TinyInt},
                    new {Name="UniqueIdentifier", Type=SqlDbType.UniqueIdentifier},
                    new {Name="VarBinary", Type=SqlDbType.VarBinary},
                    new {Name="VarChar", Type=SqlDbType.VarChar}};
                foreach (var p in prm)
                    typeTable.Add(p.Name, p.Type);
            }

            for (int i = 0; i < theTable.Columns.Count; i++)
            {
                string colName = theTable.Columns[i].Name;
                // A DATA_TYPE that is not a key throws here, after the parameters for earlier
                // columns have already been added to cmd.
                if (!typeTable.ContainsKey(theTable.Columns[i].DATA_TYPE))
                {
                    throw new Exception("Unknown data type: [" + theTable.Columns[i].DATA_TYPE + "]");
                }
                // The parameter is named "@" plus the column name, matching the placeholders in
                // GenInsertSql and GenSelectPrimary.
                cmd.Add("@" + colName);
            }
            // Equals the number of parameters added, since the method returns only when every
            // column's type was found.
            return theTable.Columns.Count;
        }

        public string GenSelectPrimary(Table theTable)
        {
            // This needs a non-null PrimaryKey. For key columns A and B it builds "SELECT COUNT(*)
            // FROM T WHERE A = @A AND B = @B".
            string where = "SELECT COUNT(*) FROM " + theTable.Name + " WHERE ";
            for (int i = 0; i < theTable.PrimaryKey.Columns.Count; i++)
            {
                string colName = theTable.PrimaryKey.Columns[i].Name;
                if (i > 0)
                    where += " AND ";
                where = where + colName + " = @" + colName;
            }
            return where;
        }

        #endregion

        #region overridable assignment for the datatable

        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            // The base Assign runs first, so the TABLE_NAME value set next overrides any name it
            // assigned.
            Assign(basicItem, r);
            basicItem.Name = (string)r["TABLE_NAME"];
        }

        #endregion
    }
}
