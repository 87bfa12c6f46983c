using System;
using System.Collections.Generic;
using Zalvalin.Basics;
using System.Xml.Serialization;
using System.Linq;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// A table definition
    /// </summary>
    [Serializable]
    public class Table : BasicSchemaContent
    {
        #region constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public Table()
        {
            // Make sure some elements are initilaized
            Columns = new List<Column>();
            // Every list starts empty so lookups and the upgrade loops can iterate without null
            // checks; PrimaryKey alone stays null until one is assigned.
            Indexes = new List<Index>();
            ForeignKeys = new List<ForeignKey>();
            Constraints = new TableConstraintList();
            Triggers = new TriggerList();
            PrimaryKey = null;
        }


        /// <summary>
        /// Initializes a new instance of the class
        /// </summary>
        /// <param name="model">The model.</param>
        public Table(DatabaseModel model)
            : this()
        {
            Model = model;
        }
        #endregion

        /// <summary>
        /// The catalog is kept out of the XML design model, while the schema is written as an
        /// attribute and is used to find the live table.
        /// </summary>
        [XmlIgnore]
        public virtual string TABLE_CATALOG { get; set; }

        [XmlAttribute()]
        public virtual string TABLE_SCHEMA { get; set; }


        #region properties

        /// <summary>
        /// Identifies the upgrade item source
        /// </summary>
        public override string SourceName
        {
            get { return "Tables"; }
        }

        public override DbObjectType ObjectType
        {
            get { return DbObjectType.Table; }
        }

        public List<Column> Columns { get; set; }

        public TableConstraint PrimaryKey { get; set; }

        public List<Index> Indexes { get; set; }

        public List<ForeignKey> ForeignKeys { get; set; }

        public TableConstraintList Constraints { get; set; }

        public TriggerList Triggers {get;set;}

        #endregion

        #region functions
        /// <summary>
        /// Name matching goes through Eq; returns null when no column matches, and the caller
        /// treats that as a column to drop.
        /// </summary>
        public Column GetColumn(string colName)
        {
            foreach (Column c in Columns)
            {
                if (Eq(c.Name, colName)) return c;
            }
            return null;
        }

        public Trigger GetTrigger(string name)
        {
            foreach (Trigger c in Triggers)
            {
                if (Eq(c.Name, name)) return c;
            }
            return null;
        }

        /// <summary>
        /// Looks through check/unique constraints, then foreign keys, then indexes, so a name
        /// shared by two kinds resolves to the first kind found.
        /// </summary>
        public TableConstraint GetConstraint(string consName)
        {
            foreach (TableConstraint c in Constraints)
            {
                if (Eq(c.Name, consName)) return c;
            }
            foreach (ForeignKey c in ForeignKeys)
            {
                if (Eq(c.Name, consName)) return c;
            }
            foreach (Index c in Indexes)
            {
                if (Eq(c.Name, consName)) return c;
            }

            // If not found, check if its a default constraint
            foreach (Column col in Columns)
            {
                if (Eq(col.DEFAULT_CONSTRAINT_NAME, consName))
                {
                    TableConstraint def = new TableConstraint();
                    def.TableName = this.Name;
                    def.Name = col.DEFAULT_CONSTRAINT_NAME;
                    return def;
                }
            }

            // Is it the primary key?
            if (PrimaryKey != null && Eq(PrimaryKey.Name, consName)) return PrimaryKey;
            return null;
        }

        /// <summary>
        /// Ist die ColumnName im PrimaryKey enhalten?
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public bool IsPrimaryColumn(string columnName)
        {
            // A table with no primary key has no primary columns.
            if (PrimaryKey == null)
                return false;
            else
            {
                foreach (ConstraintColumn kc in PrimaryKey.Columns)
                {
                    if (Eq(kc.Name, columnName))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Determines if the given index is already present in the table,
        /// even if it has a different name
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool ContainsIndex(Index index)
        {
            // Matches on column names by position, ignoring the index name.
            if (Indexes == null) return false;

            foreach (Index tableIndex in Indexes)
            {
                int i = 0;
                for (; i < tableIndex.Columns.Count; i++)
                {
                    // Only positions present in both indexes are compared; positions past the end
                    // of the given index are never compared.
                    if (i < index.Columns.Count && Zeichen.Ne(tableIndex.Columns[i].Name, index.Columns[i].Name))
                    {
                        break;
                    }
                }

                // If the inner loop covered all index columns, its a match
                if (i >= index.Columns.Count)
                    return true;
            }
            return false;
        }


        public override string ToString()
        {
            return Name;
        }
        #endregion
    }
}
