/*
 * Copies a row's VIEW_DEFINITION value into a ViewDefinition with leading and trailing whitespace
 * trimmed. The cast throws InvalidCastException when the item is of any other type.
 */
using System;
using System.Text;
using Zalvalin.Dbms;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    public class ViewDefinitionFactory : BasicDbmsFactory
    {
        public ViewDefinitionFactory(DatabaseFactory f)
            : base(f)
        {
        }

        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            ViewDefinition item = (ViewDefinition)basicItem;
            item.VIEW_DEFINITION = r.GetString("VIEW_DEFINITION").Trim();
        }
    }

}
