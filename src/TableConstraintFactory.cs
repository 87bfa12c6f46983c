using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// Functionality for table constraint upgrades
    /// </summary>
    public class TableConstraintFactory : BasicDbmsFactory
    {
        /// <summary>
        /// Initializes a new instance of the TableConstraintFactory class
        /// </summary>
        /// <param name="factory"></param>
        public TableConstraintFactory(DatabaseFactory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// Generate the creation sql script using the sql setup from the syntax class
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual string GenCreateSql(TableConstraint item)
        {
            return GenCreateSql(item, true);
        }

        /// <summary>
        /// Generate the creation sql script using the sql setup from the syntax class
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual string GenCreateSql(TableConstraint item, bool withAlterClause)
        {
            string sql = "";
            if (withAlterClause)
            {
                // Uses the wrapper's current table without a schema, so Wrapper.Table must be set.
                sql = "ALTER TABLE " + Wrapper.Connection.GetSqlName(Wrapper.Table.Name) + " ADD ";
            }

            // A null type counts as a primary key; Assign turns NONCLUSTERED and FOREIGN KEY types
            // into null, so those build primary-key SQL too.
            if (item.CONSTRAINT_TYPE == null || Zeichen.Eq(item.CONSTRAINT_TYPE, "PRIMARY KEY"))
            {
                sql = sql + "CONSTRAINT " + Wrapper.Connection.GetSqlName(item.Name) + " PRIMARY KEY (\r\n";
                for (int i = 0; i < item.Columns.Count; i++)
                {
                    if (i > 0) sql += ",\r\n";
                    ConstraintColumn col = item.Columns[i];
                    sql += Factory.ConstraintColumn.GenCreateSql(col);
                }
                sql += ")\r\n";
            }

            if (Zeichen.Eq(item.CONSTRAINT_TYPE, "CHECK"))
            {
                // The CHECK branch replaces any earlier text, including the ALTER prefix. The
                // constraint is added WITH NOCHECK so that existing rows are not validated, and is
                // then enabled for new rows.
                sql = string.Format("ALTER TABLE {0} WITH NOCHECK ADD CONSTRAINT {1} CHECK ({2});\r\n"
                    , Wrapper.Connection.GetSqlName(Wrapper.Table.Name)
                    , Wrapper.Connection.GetSqlName(item.Name)
                    , item.CheckConstraints.CHECK_CLAUSE);
                sql += string.Format("ALTER TABLE {0} CHECK CONSTRAINT {1}",
                    Wrapper.Connection.GetSqlName(Wrapper.Table.Name),
                    Wrapper.Connection.GetSqlName(item.Name));
            }
            // Any other constraint type, such as UNIQUE, produces no SQL and throws.
            if (string.IsNullOrEmpty(sql))
                throw new Exception("No Script for Constraint " + item.Name + " generated");
            return sql;
        }


        /// <summary>
        /// Determines if a constraint with a given name exists in the database
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Exists(DbConnector conn, TableConstraint item)
        {
            // Matches on the constraint name alone across all tables, so a count other than 1
            // gives false.
            string sql = string.Format(@"
                SELECT COUNT(*) 
                  FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS 
                 WHERE CONSTRAINT_NAME = '{0}'",
                (item.Name ?? "").Replace("'", "''"));
            using (SqlCursor cmd = conn.CreateCursor(sql))
            {
                int count = (int)cmd.ExecuteScalar();
                return (count == 1);
            }
        }



        /// <summary>
        /// Upgrade a table constraint
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual int Upgrade(TableConstraint item)
        {
            int changes = 0;
            Wrapper.Constraint = item;
            // Finds the live constraint by the current table name and the design constraint name;
            // a live constraint under another name is left alone here.
            TableConstraint currConstraint = Wrapper.DbmsModel.GetConstraint(Wrapper.Table.Name, item.Name);
            if (currConstraint != null && !CompareTo(item, currConstraint))
            {
                // Drops by the design item's name, which equals the live name because the lookup
                // used that name.
                changes += Drop(item);
                currConstraint = null;
            }

            if (currConstraint == null)
            {
                string sql = GenCreateSql(item);
                RdbmsActionEventArgs a = Wrapper.FireAction(ActionMode.Create, item, Wrapper.Table, sql);
                changes += a.Changes;
            }

            return changes;
        }

        /// <summary>
        /// Drops a constraint
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual int Drop(TableConstraint item)
        {

            string sql = string.Format(
                // This prevents the exception to happen if the constraint doesn't exist in master/model,
                // this could happen if there's an invalid FK in the db not reflected in the master table
                @"IF OBJECT_ID('{1}') IS NOT NULL"
                // End
                + @" ALTER TABLE {0} DROP CONSTRAINT {1}",
            Wrapper.Connection.GetSqlName(Wrapper.Table.Name),
            Wrapper.Connection.GetSqlName(item.Name));
            RdbmsActionEventArgs a = Wrapper.FireAction(ActionMode.Delete, item, Wrapper.Table, sql);
            // The live model is updated only when the action reports a change, so later lookups in
            // the same run do not see the dropped constraint.
            if (a.Changes > 0)
            {
                // Remove the constraint from the table
                Table theTable = Wrapper.Factory.GetTable(Wrapper.DbmsModel, Wrapper.Table.Name, null);
                if (theTable != null)
                    theTable.Constraints.Remove(item.Name);
            }
            return a.Changes;
        }

        /// <summary>
        /// Rename a table constraint
        /// </summary>
        /// <param name="item"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public virtual int Rename(TableConstraint item, string newName)
        {
            // Only SQL Server renames. On other vendors, including Oracle, nothing is run and the
            // model keeps the old name.
            if (Wrapper.Connection.Vendor == DatabaseVendor.MSSQL)
            {
                string sql = string.Format("EXEC SP_RENAME '{0}', '{1}'",
                    (item.Name ?? "").Replace("'", "''"), (newName ?? "").Replace("'", "''"));
                RdbmsActionEventArgs a = Wrapper.FireAction(ActionMode.Modify, item, Wrapper.Table, sql);
                // The in-memory name is updated whatever the action reports.
                item.Name = newName;
                return a.Changes;
            }
            if (Wrapper.Connection.Vendor == DatabaseVendor.Oracle)
            {
                return 0;
            }
            return 0;
        }


        #region Dataset assignment

        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            Assign(basicItem, r);
            TableConstraint item = (TableConstraint)basicItem;
            if (r.ContainsKey("CONSTRAINT_NAME"))
                item.Name = r.GetString("CONSTRAINT_NAME");

            if (r.ContainsKey("CONSTRAINT_TYPE"))
                item.CONSTRAINT_TYPE = (string)r["CONSTRAINT_TYPE"];

            // These types are folded to null and are later treated as a primary key by
            // GenCreateSql.
            if (Zeichen.Eq(item.CONSTRAINT_TYPE, "NONCLUSTERED") || Zeichen.Eq(item.CONSTRAINT_TYPE, "FOREIGN KEY"))
                item.CONSTRAINT_TYPE = null;
        }

        /// <summary>
        /// Compares two table constraints
        /// </summary>
        /// <returns></returns>
        public virtual bool CompareTo(TableConstraint left, TableConstraint cn)
        {
            bool result = true;
            if (cn == null) result = false;

            if (result)
                result = (left.Columns.Count == cn.Columns.Count);
            if (result)
            {
                for (int i = 0; i < left.Columns.Count; i++)
                {
                    if (result)
                        result = Zeichen.Eq(left.Columns[i].Name, cn.Columns[i].Name);
                }
            }
            return result;
        }

        #endregion
    }
}
