/*
 * Turns column metadata rows into Column objects, renders column DDL and brings a database column
 * in line with a model column. Assign normalises vendor-reported sizes so that CompareTo can match
 * them against the model. GenCreateSql builds the column fragment, which GenAlterSql and the add
 * path of Upgrade wrap in ALTER TABLE statements. DDL isn't run here: each statement goes to
 * Wrapper.FireAction, and the Changes it reports are summed into the returned count.
 * Wrapper.Connection picks the vendor syntax and Wrapper.Table names the target table, so both
 * must be set before the generating and upgrading methods are called.
 */
using System.Text;
using System;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    public class ColumnFactory : BasicDbmsFactory
    {
        public ColumnFactory(DatabaseFactory factory)
            : base(factory)
        {

        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' literal, e.g. a'b becomes
        /// a''b; null yields an empty string.
        /// </summary>
        private static string SqlLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            // IS_NULLABLE is replaced in the row by its boolean form before the generic Assign
            // call below sees the row; it is only touched when the result set has that column.
            if (r.ContainsKey("IS_NULLABLE")) {
                r["IS_NULLABLE"] = BasicSchemaContent.ToBoolean(r["IS_NULLABLE"]);
            }
            Assign(basicItem, r);
            Column item = (Column)basicItem;
            item.CHARACTER_MAXIMUM_LENGTH = r.GetInt32("CHARACTER_MAXIMUM_LENGTH");
            item.Name = (string)r["COLUMN_NAME"];
            item.COLUMN_DEFAULT = r.GetString("COLUMN_DEFAULT");
            item.DATA_TYPE = r.GetString("DATA_TYPE");
            item.IS_NULLABLE = BasicSchemaContent.ToBoolean(r["IS_NULLABLE"]);
            item.NUMERIC_PRECISION = r.GetByte("NUMERIC_PRECISION");
            // Radix is read only when the result set carries that column; otherwise the property
            // keeps its previous value.
            if(r.ContainsKey("NUMERIC_PRECISION_RADIX")) 
                item.NUMERIC_PRECISION_RADIX = r.GetInt16("NUMERIC_PRECISION_RADIX");
            item.NUMERIC_SCALE = r.GetInt32("NUMERIC_SCALE");
            item.ORDINAL_POSITION = r.GetInt32("ORDINAL_POSITION");

            // Sizes that the source reports for these fixed types are cleared to 0, so
            // ComparePrecisions sees 0 for them whatever the source returned. Example: money read
            // as precision 19, scale 4 ends as 0 and 0; int at precision 10 and float at 53 also
            // end at 0.
            if (item.NUMERIC_SCALE == 4 && Zeichen.Eq("money", item.DATA_TYPE)) item.NUMERIC_SCALE = 0;
            if (item.NUMERIC_PRECISION == 10 && Zeichen.Eq("int", item.DATA_TYPE)) item.NUMERIC_PRECISION = 0;
            if (item.NUMERIC_PRECISION == 53 && Zeichen.Eq("float", item.DATA_TYPE)) item.NUMERIC_PRECISION = 0;
            if (item.NUMERIC_PRECISION == 19 && Zeichen.Eq("money", item.DATA_TYPE)) item.NUMERIC_PRECISION = 0;
            
            // Radix is cleared the same way, but only for these exact type and radix pairs; a
            // float at radix 10 would keep its value.
            if (item.NUMERIC_PRECISION_RADIX == 10 && Zeichen.Eq("money", item.DATA_TYPE)) item.NUMERIC_PRECISION_RADIX = 0;
            if (item.NUMERIC_PRECISION_RADIX == 10 && Zeichen.Eq("int", item.DATA_TYPE)) item.NUMERIC_PRECISION_RADIX = 0;
            if (item.NUMERIC_PRECISION_RADIX == 2 && Zeichen.Eq("float", item.DATA_TYPE)) item.NUMERIC_PRECISION_RADIX = 0;
            if (item.NUMERIC_PRECISION_RADIX == 10 && Zeichen.Eq("decimal", item.DATA_TYPE)) item.NUMERIC_PRECISION_RADIX = 0;

            // text and ntext never keep a length. Beyond that, any length over 1,000,000 is
            // dropped unless the type is varchar, nvarchar, char or varchar2: image reported at
            // 2147483647 becomes 0, while a varchar at that length keeps it.
            if (item.CHARACTER_MAXIMUM_LENGTH != 0 && Zeichen.Eq("ntext", item.DATA_TYPE)) item.CHARACTER_MAXIMUM_LENGTH = 0;
            if (item.CHARACTER_MAXIMUM_LENGTH != 0 && Zeichen.Eq("text", item.DATA_TYPE)) item.CHARACTER_MAXIMUM_LENGTH = 0;
            if (item.CHARACTER_MAXIMUM_LENGTH > 1000000 && ! Zeichen.IsEntry(item.DATA_TYPE, "varchar,nvarchar,char,varchar2")) item.CHARACTER_MAXIMUM_LENGTH = 0;
        }

        /// <summary>
        /// Renders the column as name and type, then size, identity, nullability, constraint name
        /// and default. With forCreation true it adds IDENTITY and DEFAULT but no NULL/NOT NULL;
        /// with false it gives the alter form, with nullability (except on Oracle) and no identity
        /// or default. Example: decimal with precision 18, scale 2, nullable, forCreation false on
        /// MSSQL gives the quoted name plus ' decimal(18, 2) NULL'.
        /// </summary>
        public virtual string GenCreateSql(Column item, bool forCreation)
        {
            string dataTypeSave = null;
            try {
                string sql = Wrapper.Connection.GetSqlName(item.Name);
                sql += " " + item.DATA_TYPE;
                // Any positive length is appended regardless of type. A length of -1 on a type
                // containing 'char' becomes (MAX), or (4000) on Oracle; MSACCESS gets no size in
                // that case.
                if (item.CHARACTER_MAXIMUM_LENGTH > 0) {
                    sql += "(" + item.CHARACTER_MAXIMUM_LENGTH + ")";
                } else if (Wrapper.Connection.Vendor != DatabaseVendor.MSACCESS) {
                    if (item.CHARACTER_MAXIMUM_LENGTH == -1 && Zeichen.IndexOf(item.DATA_TYPE, "char") >= 0) {
                        if (Wrapper.Connection.Vendor == DatabaseVendor.Oracle) sql += "(4000)"; else sql += "(MAX)";
                    }
                }
                // Precision and scale apply only to these three types: scale 2 with precision 18
                // gives (18, 2), scale 0 with precision 10 gives (10), and both 0 give nothing.
                if (Zeichen.IsEntry(item.DATA_TYPE, "numeric,decimal,number")) {
                    if (item.NUMERIC_SCALE > 0) {
                        sql += string.Format("({0}, {1})", item.NUMERIC_PRECISION, item.NUMERIC_SCALE);
                    } else if (item.NUMERIC_PRECISION > 0) {
                        sql += string.Format("({0})", item.NUMERIC_PRECISION);
                    }
                }
                if (forCreation && item.IS_IDENTITY) {
                    sql += " IDENTITY(" + item.SEED_VALUE + "," + item.INCREMENT_VALUE + ")";
                }
                if (!forCreation && Wrapper.Connection.Vendor != DatabaseVendor.Oracle) {
                    if (!item.IS_NULLABLE) sql += " NOT NULL"; else sql += " NULL";
                }
                //Column default wird zuerst gemacht und für identity überschrieben
                if (forCreation && !string.IsNullOrEmpty(item.COLUMN_DEFAULT)) {
                    if (Wrapper.Connection.Vendor != DatabaseVendor.Oracle && !string.IsNullOrEmpty(item.DEFAULT_CONSTRAINT_NAME))
                        sql += " CONSTRAINT " + Wrapper.Connection.GetSqlName(item.DEFAULT_CONSTRAINT_NAME);
                    sql += " DEFAULT " + item.COLUMN_DEFAULT;
                }
                // On MSACCESS and Oracle, an identity column discards everything built above,
                // including type, size, nullability and default, and becomes a fixed identity
                // definition with a leading space.
                if (Wrapper.Connection.Vendor == DatabaseVendor.MSACCESS && item.IS_IDENTITY)
                    sql = " " + Wrapper.Connection.GetSqlName(item.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT";
                if (Wrapper.Connection.Vendor == DatabaseVendor.Oracle && item.IS_IDENTITY)
                    sql = " " + Wrapper.Connection.GetSqlName(item.Name) + " NUMBER GENERATED AS IDENTITY";
                return sql;
            } finally {
                if (dataTypeSave != null)
                    item.DATA_TYPE = dataTypeSave;
            }
        }

        /// <summary>
        /// Wraps the alter form of the fragment, so the statement carries no default or identity;
        /// Upgrade drops and recreates the default around it. The table name comes from
        /// Wrapper.Table, not from the column.
        /// </summary>
        public string GenAlterSql(Column item)
        {
            String sql = GenCreateSql(item, false);
            string statement;
            if (Wrapper.Connection.Vendor == DatabaseVendor.Oracle)
                statement = "ALTER TABLE {0} MODIFY {1}";
            else
                statement = "ALTER TABLE {0} ALTER COLUMN {1}";
            sql = string.Format(statement, Wrapper.Connection.GetSqlName(Wrapper.Table.Name), sql);
            return sql;
        }

        public string GenRenameSql(Table table, Column item, string newName)
        {
            // Uses sp_rename whatever the vendor. Names become quoted literals, so table T, column
            // a and new name b give EXEC sp_rename 'T.a', 'b', 'COLUMN'.
            string sql = string.Format("EXEC sp_rename '{0}.{1}', '{2}', 'COLUMN'", SqlLiteral(table.Name), SqlLiteral(item.Name), SqlLiteral(newName));
            return sql;
        }

        public string GenDrop(Column item)
        {
            string ddl = string.Format("ALTER TABLE {0} DROP COLUMN {1}", Wrapper.Connection.GetSqlName(Wrapper.Table.Name), Wrapper.Connection.GetSqlName(item.Name));
            return ddl;
        }

        public bool Exists(DbConnector conn, Table table, Column item)
        {
            // Filters by column and table name only. The result is true only when exactly one row
            // matches, so a count of 0 or of 2 gives false.
            string sql = @"
                SELECT COUNT(*)
                  FROM INFORMATION_SCHEMA.COLUMNS
                 WHERE COLUMN_NAME = '{0}' 
                   AND TABLE_NAME = '{1}'";
            sql = string.Format(sql, SqlLiteral(item.Name), SqlLiteral(table.Name));
            using (SqlCursor cu = conn.CreateCursor(sql)) {
                int count = (int)cu.ExecuteScalar();
                return count == 1;
            }
        }
        /// <summary>
        /// Statistics and the default constraint are removed from the column as the database model
        /// knows it, using that column's constraint name, before DROP COLUMN is fired; all three
        /// change counts are summed.
        /// </summary>
        public int Drop(Column item)
        {
            int action = 0;
            string ddl = GenDrop(item);
            Column dbmsItem = Wrapper.DbmsModel.GetColumn(Wrapper.Table.Name, item.Name);
            action += DropStatistics(dbmsItem);
            action += DropDefaultConstraint(dbmsItem);
            RdbmsActionEventArgs e = Wrapper.FireAction(ActionMode.Delete, item, Wrapper.Table, ddl);
            action += e.Changes;
            return action;
        }


        /// <summary>
        /// Looks the column up by name in the given database table; a null result sends Upgrade
        /// down the add path.
        /// </summary>
        public int Upgrade(Column item, Table dbmsTable)
        {
            Column dbmsCol = dbmsTable.GetColumn(item.Name);
            return Upgrade(item, dbmsCol);
        }

        /// <summary>
        /// Records the column in Wrapper.Column, then compares it against the database model's copy
        /// of the column in the current table.
        /// </summary>
        int Upgrade(Column item)
        {
            int action = 0;
            Wrapper.Column = item;
            Column dbmsItem = Wrapper.DbmsModel.GetColumn(Wrapper.Table.Name, item.Name);
            action += Upgrade(item, dbmsItem);
            return action;
        }
        public int Upgrade(Column item, Column dbmsCol)
        {
            int action = 0;

            string ddl;
            RdbmsActionEventArgs e;

            // With no database column, this emits ALTER TABLE ADD with the creation form, so
            // identity and default are included.
            if (dbmsCol == null) {
                ddl = string.Format("ALTER TABLE {0} ADD {1} ", Wrapper.Connection.GetSqlName(Wrapper.Table.Name), GenCreateSql(item, true));
                e = Wrapper.FireAction(ActionMode.Create, item, Wrapper.Table, ddl);
                action += e.Changes;
            } else {
                // Differences are never altered on MSACCESS. Elsewhere the database column is the
                // left side of CompareTo, which decides the bigint rule in ComparePrecisions. The
                // old default constraint must be gone before the alter, and it is recreated from
                // the model column afterwards.
                if (Wrapper.Connection.Vendor == DatabaseVendor.MSACCESS) {
                    // do nothing
                } else if (! CompareTo(dbmsCol, item)) {
                    // Statistics vor dem Alter löschen
                    action += DropStatistics(dbmsCol);
                    // Default vor dem Alter löschen
                    action += DropDefaultConstraint(dbmsCol);
                    // dann das Alter
                    ddl = GenAlterSql(item);
                    e = Wrapper.FireAction(ActionMode.Modify, item, Wrapper.Table, ddl);
                    action += e.Changes;
                    // dann das Default wieder anlegen
                    action += CreateDefaultConstraint(item);
                }
            }
            // Identity differences aren't applied. They only fire a Warning whose Changes aren't
            // counted, and this check also runs on MSACCESS and after an alter.
            if (dbmsCol != null && !CompareIdentityTo(item, dbmsCol)) {
                e = Wrapper.FireAction(ActionMode.Warning, item, Wrapper.Table, "--WARNING: Identity configuration of Field changed, not supported!");
            }
            return action;
        }

        public int DropDefaultConstraint(Column item)
        {
            // Only the constraint name is set on a new TableConstraint before the drop is
            // delegated; an empty name drops nothing and returns 0.
            int action = 0;
            if (!string.IsNullOrEmpty(item.DEFAULT_CONSTRAINT_NAME)) {
                TableConstraint obj = new TableConstraint();
                obj.Name = item.DEFAULT_CONSTRAINT_NAME;
                action += Factory.TableConstraint.Drop(obj);
            }
            return action;
        }
        public int DropStatistics(Column item)
        {
            int action = 0;
            // Runs on MSSQL only, and drops just the user-created statistics on the column; all
            // others are left in place.
            if (Wrapper.Connection.Vendor == DatabaseVendor.MSSQL) {
                StatisticsList list = StaticticsController.GetStatistics(Wrapper.Connection, Wrapper.Table.Name, item.Name);
                foreach (Statistics statistics in list) {
                    if (statistics.USER_CREATED) {
                        action += Factory.Statistics.Drop(statistics, Wrapper);
                    }
                }
            }
            return action;
        }
        public int CreateDefaultConstraint(Column item)
        {
            // Default nochmals anlegen
            int action = 0;
            // Nothing is created when there is no default or the vendor isn't MSSQL. Otherwise the
            // constraint takes the model column's DEFAULT_CONSTRAINT_NAME and its default
            // expression as written.
            if (String.IsNullOrEmpty(item.COLUMN_DEFAULT)) {
                return 0;
            } else if (Wrapper.Connection.Vendor != DatabaseVendor.MSSQL) {
                return 0;
            } else {
                string ddl = String.Format("ALTER TABLE {0} ADD CONSTRAINT {1} DEFAULT {2} FOR {3}",
                            new Object[] { Wrapper.Connection.GetSqlName(Wrapper.Table.Name), 
                                Wrapper.Connection.GetSqlName (item.DEFAULT_CONSTRAINT_NAME), 
                                item.COLUMN_DEFAULT, 
                                Wrapper.Connection.GetSqlName(item.Name) });
                RdbmsActionEventArgs e = Wrapper.FireAction(ActionMode.Create, item, Wrapper.Table, ddl);
                action += e.Changes;
                return action;
            }
        }
        /// <summary>
        /// Checks type, sizes, default and nullability in that order and stops at the first
        /// mismatch; identity is left to CompareIdentityTo.
        /// </summary>
        public virtual bool CompareTo(Column left, Column right)
        {
            bool isEqual = true;
            if (isEqual) isEqual = CompareDataTypes(left, right);
            if (isEqual) isEqual = ComparePrecisions(left, right);
            if (isEqual) isEqual = CompareDefault(left.COLUMN_DEFAULT, right.COLUMN_DEFAULT);
            if (isEqual) isEqual = left.IS_NULLABLE == right.IS_NULLABLE;
            return isEqual;
        }

        public virtual bool CompareDataTypes(Column left, Column right)
        {
            // text and ntext count as the same type, so a change between them alone never triggers
            // an alter.
            if (Zeichen.IsEntry(left.DATA_TYPE, "text,ntext") && Zeichen.IsEntry(right.DATA_TYPE, "text,ntext")) return true;
            return Zeichen.Eq(left.DATA_TYPE, right.DATA_TYPE);
        }

        public virtual bool ComparePrecisions(Column left, Column right)
        {
            bool isEqual = true;
            if (isEqual) isEqual = left.CHARACTER_MAXIMUM_LENGTH == right.CHARACTER_MAXIMUM_LENGTH;
            // When the left type is bigint, precision differences are ignored; length and scale
            // must still match.
            if (isEqual) isEqual = Zeichen.Eq(left.DATA_TYPE, "bigint") || left.NUMERIC_PRECISION == right.NUMERIC_PRECISION;
            if (isEqual) isEqual = left.NUMERIC_SCALE == right.NUMERIC_SCALE;
            return isEqual;
        }
        public virtual bool CompareDefault(String d1, String d2)
        {
            if (d1 == null && d2 == null) return true;
            if (d1 == null || d2 == null) return false;
            // Parentheses are stripped from both ends before comparing, so ((0)) equals 0 and
            // (getdate()) equals getdate(). A null against any non-null value, even an empty one,
            // counts as unequal.
            bool isEqual = Zeichen.Eq(d1.Trim("()".ToCharArray()), d2.Trim("()".ToCharArray()));
            return isEqual;
        }

        //Identity-Code
        public virtual bool CompareIdentityTo(Column left, Column right)
        {
            // Identity flag, increment and seed must all match; Upgrade reports any difference
            // only as a warning.
            bool isEqual = true;
            if (isEqual) isEqual = left.IS_IDENTITY == right.IS_IDENTITY;
            if (isEqual) isEqual = left.INCREMENT_VALUE == right.INCREMENT_VALUE;
            if (isEqual) isEqual = left.SEED_VALUE == right.SEED_VALUE;
            return isEqual;
        }
    }
}
