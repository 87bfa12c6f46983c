/*
 * Fills a ConstraintColumn from a metadata row and renders it for DDL as the connection's SQL form
 * of its name.
 */
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    public class ConstraintColumnFactory : BasicDbmsFactory
    {
        public ConstraintColumnFactory(DatabaseFactory factory)
            : base(factory)
        {
        }

        public string GenCreateSql(ConstraintColumn item)
        {
            string sql = Wrapper.Connection.GetSqlName(item.Name);
            return sql;
        }
        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            Assign(basicItem, r);
            ConstraintColumn item = (ConstraintColumn)basicItem;
            item.Name = (string)r["COLUMN_NAME"];
            // These three are assigned only when IsNullSilent reports false; otherwise they keep 0
            // or false, which leaves KEYTYPE and ORDINAL_POSITION unspecified.
            if (!r.IsNullSilent("KEYTYPE")) item.KEYTYPE = r.GetByte("KEYTYPE");
            if (!r.IsNullSilent("ORDINAL_POSITION")) item.ORDINAL_POSITION = r.GetInt32("ORDINAL_POSITION");
            if (!r.IsNullSilent("INCLUDED_COLUMN")) item.INCLUDED_COLUMN = r.GetBoolean("INCLUDED_COLUMN");
        }
    }
}
