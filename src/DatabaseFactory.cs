/*
 * Holds one factory per kind of schema element and uses them to read a SQL Server catalog into a
 * DatabaseModel and to bring the database to a designed model. ReadRdbms runs every catalog query
 * into memory first. It then builds the tables, attaches columns, constraints, foreign keys,
 * indexes and triggers by table name and schema, and sorts member columns by ordinal. A full read
 * also adds views, procedures and dependencies. Upgrade reads the live model into the wrapper,
 * then walks tables, foreign keys, views and procedures, summing the counts the element factories
 * return.
 */
using System;
using System.Collections.Generic;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// Reads the structure of a live SQL Server database into a DatabaseModel and upgrades the
    /// database to a designed model; the factories of the single schema elements hang off it.
    /// </summary>
    public class DatabaseFactory
    {
        #region constructor
        /// <summary>
        /// Each element factory is handed this instance as its owner.
        /// </summary>
        public DatabaseFactory(UpgradeWrapper wrapper)
        {
            Wrapper = wrapper;
            Table = new TableFactory(this);
            Column = new ColumnFactory(this);
            TableConstraint = new TableConstraintFactory(this);
            ConstraintColumn = new ConstraintColumnFactory(this);
            Index = new IndexFactory(this);
            ForeignKey = new ForeignKeyFactory(this);
            Trigger = new TriggerFactory(this);
            View = new ViewFactory(this);
            Procedure = new ProcedureFactory(this);
            Statistics = new StatisticsFactory(this);
        }

        /// <summary>
        /// The factory for the wrapper's connection.
        /// </summary>
        public static DatabaseFactory CreateFactory(UpgradeWrapper wrapper)
        {
            // Returns a new factory on every call; nothing is cached.
            return new DatabaseFactory(wrapper);
        }
        #endregion

        #region properties
        /// <summary>
        /// The designed model that Upgrade brings the database to.
        /// </summary>
        public DatabaseModel Model { get; set; }

        public UpgradeWrapper Wrapper { get; private set; }

        public TableFactory Table { get; private set; }
        public ColumnFactory Column { get; private set; }
        public TableConstraintFactory TableConstraint { get; private set; }
        public ConstraintColumnFactory ConstraintColumn { get; private set; }
        public IndexFactory Index { get; private set; }
        public ForeignKeyFactory ForeignKey { get; private set; }
        public TriggerFactory Trigger { get; private set; }
        public ViewFactory View { get; private set; }
        public ProcedureFactory Procedure { get; private set; }
        public StatisticsFactory Statistics { get; private set; }
        #endregion

        #region catalog queries
        // One query per source; the source names are the SourceName values of the schema items.
        private static readonly SortedList<string, string> sourceSql = new SortedList<string, string>
        {
            { "Tables", @"
SELECT t.TABLE_CATALOG, t.TABLE_SCHEMA, t.TABLE_NAME
  FROM INFORMATION_SCHEMA.TABLES t
 WHERE t.TABLE_TYPE = 'BASE TABLE' AND (@table IS NULL OR t.TABLE_NAME = @table)
 ORDER BY t.TABLE_SCHEMA, t.TABLE_NAME" },
            { "Columns", @"
SELECT c.TABLE_SCHEMA, c.TABLE_NAME, c.COLUMN_NAME, c.ORDINAL_POSITION, c.COLUMN_DEFAULT, c.IS_NULLABLE,
       c.DATA_TYPE, c.CHARACTER_MAXIMUM_LENGTH, c.NUMERIC_PRECISION, c.NUMERIC_PRECISION_RADIX, c.NUMERIC_SCALE,
       sc.is_identity AS IS_IDENTITY, CAST(ic.seed_value AS int) AS SEED_VALUE,
       CAST(ic.increment_value AS int) AS INCREMENT_VALUE, d.name AS DEFAULT_CONSTRAINT_NAME
  FROM INFORMATION_SCHEMA.COLUMNS c
 INNER JOIN sys.schemas s ON s.name = c.TABLE_SCHEMA
 INNER JOIN sys.objects o ON o.schema_id = s.schema_id AND o.name = c.TABLE_NAME
 INNER JOIN sys.columns sc ON sc.object_id = o.object_id AND sc.name = c.COLUMN_NAME
  LEFT JOIN sys.identity_columns ic ON ic.object_id = sc.object_id AND ic.column_id = sc.column_id
  LEFT JOIN sys.objects d ON d.object_id = sc.default_object_id" },
            { "TableConstraints", @"
SELECT tc.TABLE_SCHEMA, tc.TABLE_NAME, tc.CONSTRAINT_NAME, tc.CONSTRAINT_TYPE, cc.CHECK_CLAUSE
  FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc
  LEFT JOIN INFORMATION_SCHEMA.CHECK_CONSTRAINTS cc
    ON cc.CONSTRAINT_SCHEMA = tc.CONSTRAINT_SCHEMA AND cc.CONSTRAINT_NAME = tc.CONSTRAINT_NAME
 WHERE tc.CONSTRAINT_TYPE IN ('PRIMARY KEY', 'CHECK')" },
            { "ForeignKeys", @"
SELECT fk.TABLE_SCHEMA, fk.TABLE_NAME, rc.CONSTRAINT_NAME, pk.TABLE_NAME AS ForeignTable,
       pk.TABLE_SCHEMA AS ForeignTableSchema, rc.UPDATE_RULE, rc.DELETE_RULE, rc.MATCH_OPTION
  FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS rc
 INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS fk
    ON fk.CONSTRAINT_SCHEMA = rc.CONSTRAINT_SCHEMA AND fk.CONSTRAINT_NAME = rc.CONSTRAINT_NAME
 INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS pk
    ON pk.CONSTRAINT_SCHEMA = rc.UNIQUE_CONSTRAINT_SCHEMA AND pk.CONSTRAINT_NAME = rc.UNIQUE_CONSTRAINT_NAME" },
            { "ConstraintColumns", @"
SELECT k.TABLE_SCHEMA, k.TABLE_NAME, k.CONSTRAINT_NAME, k.COLUMN_NAME, k.ORDINAL_POSITION
  FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE k" },
            { "Indexes", @"
SELECT s.name AS TABLE_SCHEMA, o.name AS TABLE_NAME, i.name AS INDEX_NAME, i.type_desc AS TYPE_DESC,
       i.is_unique AS IS_UNIQUE, i.filter_definition AS FILTER_DEFINITION
  FROM sys.indexes i
 INNER JOIN sys.objects o ON o.object_id = i.object_id
 INNER JOIN sys.schemas s ON s.schema_id = o.schema_id
 WHERE o.type = 'U' AND i.is_primary_key = 0 AND i.name IS NOT NULL" },
            { "IndexColumns", @"
SELECT s.name AS TABLE_SCHEMA, o.name AS TABLE_NAME, i.name AS INDEX_NAME, c.name AS COLUMN_NAME,
       CAST(ic.index_column_id AS int) AS ORDINAL_POSITION, ic.is_included_column AS INCLUDED_COLUMN,
       ic.is_descending_key AS IS_DESCENDING
  FROM sys.index_columns ic
 INNER JOIN sys.indexes i ON i.object_id = ic.object_id AND i.index_id = ic.index_id
 INNER JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id
 INNER JOIN sys.objects o ON o.object_id = ic.object_id
 INNER JOIN sys.schemas s ON s.schema_id = o.schema_id" },
            { "Triggers", @"
SELECT s.name AS TABLE_SCHEMA, p.name AS TABLE_NAME, o.name AS TRIGGER_NAME, m.definition AS TRIGGER_TEXT
  FROM sys.objects o
 INNER JOIN sys.objects p ON p.object_id = o.parent_object_id
 INNER JOIN sys.schemas s ON s.schema_id = p.schema_id
 INNER JOIN sys.sql_modules m ON m.object_id = o.object_id
 WHERE o.type = 'TR'" },
            { "Views", @"
SELECT s.name AS TABLE_SCHEMA, o.name AS TABLE_NAME, m.definition AS MODULE_DEFINITION, o.is_ms_shipped AS SYSTEM_ROUTINE
  FROM sys.objects o
 INNER JOIN sys.schemas s ON s.schema_id = o.schema_id
 INNER JOIN sys.sql_modules m ON m.object_id = o.object_id
 WHERE o.type = 'V'
 ORDER BY s.name, o.name" },
            { "Procedures", @"
SELECT s.name AS ROUTINE_SCHEMA, o.name AS ROUTINE_NAME,
       CASE WHEN o.type = 'P' THEN 'PROCEDURE' ELSE 'FUNCTION' END AS ROUTINE_TYPE, 'SQL' AS ROUTINE_BODY,
       o.is_ms_shipped AS SYSTEM_ROUTINE, m.definition AS MODULE_DEFINITION
  FROM sys.objects o
 INNER JOIN sys.schemas s ON s.schema_id = o.schema_id
 INNER JOIN sys.sql_modules m ON m.object_id = o.object_id
 WHERE o.type IN ('P', 'FN', 'IF', 'TF')
 ORDER BY s.name, o.name" },
            { "Dependencies", @"
SELECT o.name AS REFERENCING_ENTITY_NAME, p.name AS REFERENCING_PARENT_NAME, o.type_desc AS REFERENCING_DESCIPTION,
       d.referenced_entity_name AS REFERENCED_ENTITY_NAME, c.name AS REFERENCED_COLUMN_NAME
  FROM sys.sql_expression_dependencies d
 INNER JOIN sys.objects o ON o.object_id = d.referencing_id
  LEFT JOIN sys.objects p ON p.object_id = o.parent_object_id
  LEFT JOIN sys.columns c ON c.object_id = d.referenced_id AND c.column_id = d.referenced_minor_id
 WHERE o.type IN ('V', 'P', 'FN', 'IF', 'TF', 'C', 'TR')" }
        };
        #endregion

        #region reading
        /// <summary>
        /// Reads the live structure through wrapper.Connection into a new model: only the table
        /// wrapper.TableName when that is set, else all tables, views and procedures. Objects that
        /// CommandArgs ignores, or that its filters do not match, are left out.
        /// </summary>
        public static DatabaseModel ReadRdbms(UpgradeWrapper wrapper)
        {
            // The wrapper's factory supplies the skip checks below, so wrapper.Factory must be set
            // before a read.
            DatabaseFactory f = wrapper.Factory;
            DatabaseModel model = new DatabaseModel();
            SchemaContents contents = new SchemaContents();
            // All sources run and are cached before any object is built, so the build steps can
            // read them in any order. Only the Tables query is narrowed by @table; the other
            // sources return rows for all tables, and rows whose table is not in the model are
            // dropped later.
            foreach (KeyValuePair<string, string> source in sourceSql)
            {
                using (SqlCursor cursor = wrapper.Connection.CreateCursor(source.Value))
                {
                    // A null TableName is bound as DBNull, which the query's "@table IS NULL" test
                    // turns into all base tables.
                    if (source.Key == "Tables") cursor.AddWithValue("@table", wrapper.TableName);
                    // The reader is filled completely here, so disposing the cursor afterwards
                    // loses no rows.
                    contents.Add(source.Key, new SqlRowReader(cursor));
                }
            }

            foreach (SqlRow r in contents["Tables"])
            {
                Table table = new Table(model);
                f.Table.Assign(table, r, contents["Tables"]);
                // A skipped table is never added, so FindTable returns null for its rows in every
                // later source and all its members are dropped as well.
                if (!f.IsSkipped(table)) model.Tables.Add(table);
            }
            ReadItems(model, contents, f.Column, t => t.Columns);
            CheckConstraintsFactory checkFactory = new CheckConstraintsFactory(f);
            // The query returns only PRIMARY KEY and CHECK rows, so every constraint that is not
            // the primary key is treated as a check constraint.
            foreach (SqlRow r in contents["TableConstraints"])
            {
                Table table = FindTable(model, r);
                if (table == null) continue;
                TableConstraint constraint = new TableConstraint(model);
                f.TableConstraint.Assign(constraint, r, contents["TableConstraints"]);
                if (Zeichen.Eq(constraint.CONSTRAINT_TYPE, "PRIMARY KEY"))
                {
                    // A table keeps a single primary key; a second PRIMARY KEY row for the same
                    // table would replace the first.
                    table.PrimaryKey = constraint;
                }
                else
                {
                    constraint.CheckConstraints = new CheckConstraints(model);
                    // The check part is filled from the same catalog row as the constraint.
                    checkFactory.Assign(constraint.CheckConstraints, r, contents["TableConstraints"]);
                    table.Constraints.Add(constraint);
                }
            }
            ReadItems(model, contents, f.ForeignKey, t => t.ForeignKeys);
            // read before the indexes, so the columns of unique constraints come from IndexColumns only
            foreach (SqlRow r in contents["ConstraintColumns"])
            {
                Table table = FindTable(model, r);
                // Rows whose constraint the table does not return from GetConstraint are dropped.
                TableConstraint constraint = table == null ? null : table.GetConstraint(r.GetString("CONSTRAINT_NAME"));
                if (constraint == null) continue;
                ConstraintColumn column = new ConstraintColumn();
                f.ConstraintColumn.Assign(column, r, contents["ConstraintColumns"]);
                constraint.Columns.Add(column);
            }
            ReadItems(model, contents, f.Index, t => t.Indexes);
            foreach (SqlRow r in contents["IndexColumns"])
            {
                Table table = FindTable(model, r);
                // Index names match ignoring case. Rows of primary-key indexes and of unnamed
                // indexes find nothing here, because the Indexes query leaves those out.
                Index index = table == null ? null : table.Indexes.Find(i => Zeichen.Eq(i.Name, r.GetString("INDEX_NAME")));
                if (index == null) continue;
                // Built with the IndexColumns source name, unlike the key columns above, which use
                // the parameterless constructor.
                ConstraintColumn column = new ConstraintColumn("IndexColumns");
                f.ConstraintColumn.Assign(column, r, contents["IndexColumns"]);
                index.Columns.Add(column);
            }
            ReadItems(model, contents, f.Trigger, t => t.Triggers);
            // The Columns, ConstraintColumns and IndexColumns queries have no ORDER BY, so
            // columns, key columns and index columns are put in ordinal order here. Check
            // constraint columns are left as read.
            foreach (Table table in model.Tables)
            {
                table.Columns.Sort(new ColumnOrdinalNumberComparer());
                if (table.PrimaryKey != null) table.PrimaryKey.Columns.Sort(new ConstraintColumnOrdinalNumberComparer());
                foreach (ForeignKey fk in table.ForeignKeys) fk.Columns.Sort(new ConstraintColumnOrdinalNumberComparer());
                foreach (Index index in table.Indexes) index.Columns.Sort(new ConstraintColumnOrdinalNumberComparer());
            }

            // a single table is read without the views, procedures and dependencies
            if (!string.IsNullOrEmpty(wrapper.TableName)) return model;

            // Views and procedures go through the same skip checks as tables.
            foreach (SqlRow r in contents["Views"])
            {
                View view = new View(model);
                f.View.Assign(view, r, contents["Views"]);
                if (!f.IsSkipped(view)) model.Views.Add(view);
            }
            foreach (SqlRow r in contents["Procedures"])
            {
                Procedure procedure = new Procedure(model);
                f.Procedure.Assign(procedure, r, contents["Procedures"]);
                if (!f.IsSkipped(procedure)) model.Procedures.Add(procedure);
            }
            DependencyFactory dependencyFactory = new DependencyFactory(f);
            // Dependencies are all kept, with no skip check and no matching to the objects read
            // here.
            foreach (SqlRow r in contents["Dependencies"])
            {
                Dependency dependency = new Dependency();
                dependencyFactory.Assign(dependency, r, contents["Dependencies"]);
                model.Dependencies.Add(dependency);
            }
            return model;
        }

        /// <summary>
        /// Each source used with it must return TABLE_NAME and TABLE_SCHEMA; the SqlRow indexer
        /// throws when a column is missing.
        /// </summary>
        private static Table FindTable(DatabaseModel model, SqlRow r)
        {
            return model.GetTable(r.GetString("TABLE_NAME"), r.GetString("TABLE_SCHEMA"));
        }

        /// <summary>
        /// Builds the items of the source T.SourceName and adds each to the list of its table.
        /// </summary>
        private static void ReadItems<T>(DatabaseModel model, SchemaContents contents, BasicDbmsFactory factory, Func<Table, List<T>> items)
            where T : BasicSchemaContent, new()
        {
            // A throwaway instance of T supplies the source name, which is why T needs a
            // parameterless constructor.
            SqlRowReader rows = contents[new T().SourceName];
            foreach (SqlRow r in rows)
            {
                Table table = FindTable(model, r);
                if (table == null) continue;
                T item = new T();
                item.Model = model;
                factory.Assign(item, r, rows);
                // The selector chooses the table's list that receives the item, for example t =>
                // t.Columns for columns.
                items(table).Add(item);
            }
        }

        /// <summary>
        /// True for an object that CommandArgs ignores or that its filters do not match.
        /// </summary>
        private bool IsSkipped(BasicSchemaContent item)
        {
            // The TableFactory checks serve every kind of item, views and procedures included.
            // CommandArgs supplies the ignore lists and filters through static members.
            return Table.IsIgnored(item, CommandArgs.IgnoreObjects, CommandArgs.IgnoreNamespaces)
                || !Table.IsMatchingFilter(item, CommandArgs.FilterObjects, CommandArgs.FilterNamespaces);
        }

        public Table GetTable(DatabaseModel model, string name, string schema)
        {
            return model.GetTable(name, schema);
        }

        /// <summary>
        /// Reads one table through the given connection and adds it to model; null when the
        /// database has no such table.
        /// </summary>
        public Table ReadTable(DataConnection connection, DatabaseModel model, string name, string schema)
        {
            // Reads into a separate, temporary model through its own wrapper and connection. The
            // table is then moved to the caller's model by resetting its Model.
            using (UpgradeWrapper wrapper = new UpgradeWrapper())
            {
                wrapper.Connection = new DbConnector(connection);
                wrapper.TableName = name;
                // The Tables query filters by name only, so same-named tables in other schemas are
                // read too, and GetTable picks among them by schema. A table the skip checks leave
                // out is not found, which gives null.
                Table table = GetTable(ReadRdbms(wrapper), name, schema);
                if (table != null)
                {
                    table.Model = model;
                    model.Tables.Add(table);
                }
                return table;
            }
        }
        #endregion

        #region upgrade
        /// <summary>
        /// Brings the live database to Model: first every table, then the foreign keys, the views
        /// and the procedures. Returns the summed changes.
        /// </summary>
        public int Upgrade(UpgradeWrapper wrapper)
        {
            int changes = 0;
            wrapper.Model = Model;
            // The live structure is read once, before any change, and kept on the wrapper as
            // DbmsModel, which DropDependencies later edits.
            wrapper.DbmsModel = ReadRdbms(wrapper);
            foreach (Table table in Model.Tables)
            {
                if (!IsSkipped(table)) changes += Table.Upgrade(table);
            }
            // Foreign keys get a pass of their own after every table is upgraded, so a key can
            // refer to a table that comes later in Model.Tables.
            if (wrapper.UpgradeForeignKeys)
            {
                foreach (Table table in Model.Tables)
                {
                    if (IsSkipped(table)) continue;
                    // Points wrapper.Table at the table whose keys are being upgraded.
                    wrapper.Table = table;
                    changes += Table.UpgradeForeignKeys(table);
                }
            }
            // Views and procedures come after the tables and keys they may read from.
            foreach (View view in Model.Views)
            {
                if (!IsSkipped(view)) changes += View.Upgrade(view);
            }
            foreach (Procedure procedure in Model.Procedures)
            {
                if (!IsSkipped(procedure)) changes += Procedure.Upgrade(procedure);
            }
            // The sum of the counts returned by each element upgrade.
            return changes;
        }

        /// <summary>
        /// Upgrades one table of wrapper.Model and its foreign keys; wrapper.DbmsModel must hold
        /// the live structure.
        /// </summary>
        public int UpgradeTable(UpgradeWrapper wrapper, string tableName)
        {
            // Looks the name up without a schema. Unlike Upgrade, this neither rereads the live
            // structure nor applies the skip checks.
            Table table = GetTable(wrapper.Model, tableName, null);
            if (table == null) throw new Exception("Table '" + tableName + "' is not in the schema");
            int changes = Table.Upgrade(table);
            if (wrapper.UpgradeForeignKeys) changes += Table.UpgradeForeignKeys(table);
            return changes;
        }

        /// <summary>
        /// Drops the views, procedures, triggers and check constraints of the list, which depend
        /// on an object about to be dropped, and takes them out of DbmsModel so that the later
        /// passes create them again. Each one is dropped once per wrapper.
        /// </summary>
        public void DropDependencies(UpgradeWrapper wrapper, DependencyList list)
        {
            // Trigger and constraint drops point wrapper.Table at the parent table, so the
            // caller's table is saved here and restored after each dependency.
            Table current = wrapper.Table;
            foreach (Dependency dependency in list)
            {
                // A dependency is skipped when DroppedDependencies already yields objects for its
                // name. It is recorded before the drop, so a name whose object is missing from
                // DbmsModel still counts as handled.
                if (wrapper.DroppedDependencies.GetDependentObjects(dependency.Name).Count > 0) continue;
                wrapper.DroppedDependencies.Add(dependency);

                DatabaseModel dbms = wrapper.DbmsModel;
                // The parent is looked up by name with no schema. A dependency without a parent
                // name leaves triggers and constraints with nothing to drop.
                Table parent = dependency.REFERENCING_PARENT_NAME == null ? null : GetTable(dbms, dependency.REFERENCING_PARENT_NAME, null);
                // Any other dependent type passes through unchanged, though it stays recorded
                // above.
                switch (dependency.DependentObjectType)
                {
                    case DbObjectType.View:
                        View view = dbms.GetView(dependency.Name, null);
                        if (view == null) break;
                        View.Drop(view);
                        // Views are removed from DbmsModel by object; procedures, triggers and
                        // constraints are removed by name.
                        dbms.Views.Remove(view);
                        break;
                    case DbObjectType.Procedure:
                        Procedure procedure = dbms.GetProcedure(dependency.Name);
                        if (procedure == null) break;
                        Procedure.Drop(procedure);
                        dbms.Procedures.Remove(dependency.Name);
                        break;
                    case DbObjectType.Trigger:
                        Trigger trigger = parent == null ? null : parent.GetTrigger(dependency.Name);
                        if (trigger == null) break;
                        wrapper.Table = parent;
                        Trigger.Drop(trigger);
                        parent.Triggers.Remove(dependency.Name);
                        break;
                    case DbObjectType.Contraint:
                        TableConstraint constraint = parent == null ? null : parent.Constraints.Find(c => Zeichen.Eq(c.Name, dependency.Name));
                        if (constraint == null) break;
                        wrapper.Table = parent;
                        TableConstraint.Drop(constraint);
                        parent.Constraints.Remove(dependency.Name);
                        break;
                }
                wrapper.Table = current;
            }
        }
        #endregion
    }
}
