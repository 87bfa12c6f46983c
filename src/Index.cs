/*
 * Models a table index and the SQL to create, find and drop it. IndexFactory.Assign fills an Index
 * from a row whose columns differ between SQL-CE and SQL Server, GenCreateSql writes CREATE
 * [UNIQUE] INDEX with each column rendered by the shared constraint-column factory and an optional
 * filter, Exists queries the SQL Server catalog views, and Drop fires a delete action whose SQL
 * depends on the vendor.
 */
using System;
using System.Data;
using System.Text;
using System.Xml.Serialization;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class Index : TableConstraint
    {
        public Index()
        {
        }
        public override string SourceName
        {
            get { return "Indexes"; }
        }
        public Index( DatabaseModel model )
        {
            Model = model;
        }

        [XmlElement]
        public string FILTER_DEFINITION { get; set; }
        /// <summary>
        /// Alias of Name kept out of XML so the index name is serialized only once.
        /// </summary>
        [XmlIgnore]
        public string INDEX_NAME { get { return Name;} set { Name = value; }  }
        /// <summary>
        /// Alias of CONSTRAINT_TYPE, likewise not serialized on its own.
        /// </summary>
        [XmlIgnore]
        public string TYPE_DESC { get { return CONSTRAINT_TYPE; } set { CONSTRAINT_TYPE = value; } }
        public override string ToString()
        {
            return INDEX_NAME ;
        }
    }
    public class IndexFactory : TableConstraintFactory
    {
        public IndexFactory(DatabaseFactory factory) : base(factory)
        {
        }

        public override string GenCreateSql(TableConstraint item)
        {
            return GenCreateSql((Index)item);
        }

        public string GenCreateSql(Index item)
        {
            // For a unique index IX_A on Orders this starts as CREATE UNIQUE INDEX IX_A ON Orders
            // ( with names passed through GetSqlName, each column then follows on its own line,
            // separated by commas.
            string sql = string.Format("CREATE {0}INDEX {1} ON {2} (\r\n", item.Unique ? "UNIQUE " : "", Wrapper.Connection.GetSqlName (item.Name), Wrapper.Connection.GetSqlName (Wrapper.Table.Name));

            for (int n = 0; n < item.Columns.Count; n++)
            {
                if (n > 0)
                    sql += ", ";
                sql += Factory.ConstraintColumn.GenCreateSql(item.Columns[n]) + "\r\n";
            }
            sql += ")\r\n";
            // A filter that is empty or only whitespace is ignored; otherwise its text is appended
            // unchanged after WHERE.
            if ( !string.IsNullOrWhiteSpace(item.FILTER_DEFINITION))
            {
                sql += " WHERE " + item.FILTER_DEFINITION;
            }
            return sql;
        }

        public bool Exists( DbConnector conn, Table table, Index item )
        {
        // Single quotes in both names are doubled so they stay inside the string literals.
        string sql = string.Format(@"
                SELECT COUNT(* )
                  FROM sys.indexes i
                 INNER JOIN sys.objects o ON o.object_id = i.object_id
                 WHERE i.name ='{0}'
                   AND o.name = '{1}'
                ", (item.INDEX_NAME ?? "").Replace("'", "''"), (table.Name ?? "").Replace("'", "''"));
        
            using (SqlCursor sqlc = conn.CreateCursor(sql))
            {
                int rc = (int)sqlc.ExecuteScalar();
                // Only a count of exactly one is treated as existing.
                return rc == 1;
            }
        }

        public int Drop(Index item)
        {
            // The default form names both index and table; SqlCe and Oracle use the form that
            // names only the index.
            string sql = string.Format("DROP INDEX {1} ON {0}", Wrapper.Connection.GetSqlName (Wrapper.Table.Name), Wrapper.Connection.GetSqlName (item.Name));
            if( (Wrapper.Connection.Vendor == DatabaseVendor.SqlCe) || (Wrapper.Connection.Vendor == DatabaseVendor.Oracle) )
                sql = string.Format ("DROP INDEX {0}", Wrapper.Connection.GetSqlName (item.Name));
            // The number of changes reported by the action handler is returned as the result.
            RdbmsActionEventArgs cEvent = Wrapper.FireAction(ActionMode.Delete, item, Wrapper.Table, sql);
            return cEvent.Changes;
        }

        public override void Assign(BasicSchemaContent basicItem,  SqlRow r, SqlRowReader dataTable)
        {
            // TYPE_DESC and FILTER_DEFINITION are read only when the row has them, while
            // INDEX_NAME and IS_UNIQUE are read from every row.
            this.Assign(basicItem, r);
            Index item = (Index)basicItem;

            // Different in SQL-CE and SQLServer
            if( r.ContainsKey( "TYPE_DESC" ))
                item.TYPE_DESC = r.GetString("TYPE_DESC");
            item.INDEX_NAME = (string)r["INDEX_NAME"];
            item.Unique = r.GetBoolean( "IS_UNIQUE" );
            if( r.ContainsKey( "FILTER_DEFINITION" ))
                item.FILTER_DEFINITION = r.GetString("FILTER_DEFINITION");
        }
    }
}
