/*
 * Fills a ViewColumn from a catalog row by copying only COLUMN_NAME into its name; the base Assign
 * is not called and no other field is read.
 */
using Zalvalin.Dbms;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    public class ViewColumnFactory : BasicDbmsFactory
    {
        public ViewColumnFactory(DatabaseFactory f)
            : base(f)
        {
        }

        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            basicItem.Name = (string)r["COLUMN_NAME"];
        }
    }


}
