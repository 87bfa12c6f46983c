/*
 * Fills a CheckConstraints item from a database row: the two-argument base Assign sets the shared
 * fields first, then the CHECK_CLAUSE column is copied.
 */
using System.Xml.Serialization;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{ 
    public class CheckConstraintsFactory : BasicDbmsFactory
    {
        public CheckConstraintsFactory(DatabaseFactory factory) : base(factory) { }



        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            Assign(basicItem, r);
            // basicItem must be a CheckConstraints, otherwise this cast throws
            // InvalidCastException.
            CheckConstraints item = (CheckConstraints)basicItem;

            item.CHECK_CLAUSE = (string)r["CHECK_CLAUSE"];
        }

    }
}
