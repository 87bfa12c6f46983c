/*
 * Models a foreign key constraint and builds the SQL that creates it. GenCreateSql takes the key's
 * own columns, reads the referenced table's primary key for the target columns, adds ON UPDATE/ON
 * DELETE where a rule other than NO ACTION is set, and for vendors other than SqlCe adds a second
 * statement that re-enables checking. Upgrade passes the key to the shared constraint upgrade
 * through Wrapper, and CompareTo decides whether an existing key already matches the model.
 */
using System;
using System.Data;
using System.Linq;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class ForeignKey : TableConstraint
    {
        public ForeignKey()
        {
        }
        public override string SourceName
        {
            get { return "ForeignKeys"; }
        }

        /// <summary>
        /// Attaches the key to a model; the parameterless constructor leaves Model unset.
        /// </summary>
        public ForeignKey( DatabaseModel model )
        {
            Model = model;
        }

        public string ForeignTable { get; set; }
        public string ForeignTableSchema { get; set; }
        public string UPDATE_RULE { get; set; }
        public string DELETE_RULE { get; set; }
        public string MATCH_OPTION { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
    public class ForeignKeyFactory : TableConstraintFactory
    {
        public ForeignKeyFactory(DatabaseFactory factory) : base(factory)
        {
        }
        public override string GenCreateSql(TableConstraint basicItem)
        {
            ForeignKey fk = (ForeignKey)basicItem;
            string sql;
            // SqlCe gets the plain ADD CONSTRAINT form; the other vendors add the key WITH NOCHECK
            // so existing rows are not validated while it is created.
            if (Wrapper.Connection.Vendor == DatabaseVendor.SqlCe)
                sql = "ALTER TABLE {0} ADD CONSTRAINT {1} \r\nFOREIGN KEY (";
            else
                sql = "ALTER TABLE {0} WITH NOCHECK ADD CONSTRAINT {1} \r\nFOREIGN KEY (";

            string name = fk.Name;
            // For SqlCe the constraint name is cut to its first 30 characters, so a 35-character
            // name loses its last 5; two names that match in their first 30 characters then
            // produce the same SqlCe name.
            if (Wrapper.Connection.Vendor == DatabaseVendor.SqlCe && name.Length > 30)
                name = name.Substring (0, 30);
            sql = string.Format( sql, Wrapper.Connection.GetSqlName (Wrapper.Table.Name), Wrapper.Connection.GetSqlName (name));
            for( int n = 0; n < fk.Columns.Count; n ++)
            {
            // for each column in the foreign key
                ConstraintColumn col = fk.Columns[n];
                if( n > 0 ) sql += ", ";
                sql += Wrapper.Connection.GetSqlName (col.Name);
            }
            sql += ")\r\n";
            sql += "REFERENCES " + Wrapper.Connection.GetSqlName(fk.ForeignTable) + " (";
            // The referenced columns are not stored on the key; they are taken from the foreign
            // table's primary key, in its column order, so that table must be loaded and have a
            // primary key before this runs.
            Table fkt = Wrapper.Factory.GetTable(Wrapper.Model, fk.ForeignTable, null );
            TableConstraint fkPK = fkt.PrimaryKey;
            
            for( int n = 0; n < fkPK.Columns.Count; n ++)
            {
                ConstraintColumn col = fkPK.Columns[n];
                if( n > 0 ) sql += ", ";
                sql += Wrapper.Connection.GetSqlName (col.Name);
            }
            sql += ")\r\n";

            // NO ACTION is left out because it is the default; an empty or null rule adds nothing
            // either.
            if( !string.IsNullOrEmpty( fk.UPDATE_RULE ) && Zeichen.Ne(fk.UPDATE_RULE,"NO ACTION"))
                sql += "ON UPDATE " + fk.UPDATE_RULE + "\r\n";

            if( !string.IsNullOrEmpty( fk.DELETE_RULE ) && Zeichen.Ne( fk.DELETE_RULE, "NO ACTION"))
                sql += "ON DELETE " + fk.DELETE_RULE + "\r\n";

            // The CHECK CONSTRAINT statement uses the untruncated name, which is consistent
            // because truncation only happens for SqlCe and this branch skips SqlCe.
            if (Wrapper.Connection.Vendor != DatabaseVendor.SqlCe)
            {
                sql += ";\r\n";
                sql += string.Format ("ALTER TABLE {0} CHECK CONSTRAINT {1}", Wrapper.Connection.GetSqlName (Wrapper.Table.Name), Wrapper.Connection.GetSqlName (fk.Name));
            }

            return sql;
        }

        public override int Upgrade(TableConstraint basicItem)
        {
            ForeignKey fk = (ForeignKey)basicItem;
            int rc = 0;

            // The base upgrade reads the current constraint from Wrapper, so it must be set before
            // the call.
            Wrapper.Constraint = fk;
            rc += base.Upgrade(fk);
            return rc;
        }


        /// <summary>
        /// Checks the base constraint fields, then column count and column names in order, then
        /// foreign table and both rules; ForeignTableSchema and MATCH_OPTION take no part.
        /// </summary>
        public bool CompareTo( ForeignKey left, ForeignKey right )
        {
            bool rc = base.CompareTo(left, right);
            if (!rc) return rc;
            // Equal counts are checked before the loop so the indexing below cannot run past the
            // shorter list.
            if (right.Columns.Count != left.Columns.Count)
                return false;
            for( int n = 0; n < left.Columns.Count; n++ )
            {
                if( ! Zeichen.Eq( left.Columns[n].Name, right.Columns[n].Name ) )
                    return false;
            }

            if (rc)
                rc = Zeichen.Eq(left.ForeignTable, right.ForeignTable);
            if (rc)
                rc = Zeichen.Eq(left.UPDATE_RULE, right.UPDATE_RULE);
            if (rc)
                rc = Zeichen.Eq(left.DELETE_RULE, right.DELETE_RULE);


            return rc;

        }

        /// <summary>
        /// Both arguments must be ForeignKey objects or the casts throw.
        /// </summary>
        public override bool CompareTo(TableConstraint left, TableConstraint cn)
        {
            return CompareTo((ForeignKey)left, (ForeignKey)cn);
        }
    }
}
