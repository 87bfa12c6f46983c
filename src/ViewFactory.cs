/*
 * Brings a view in the database in line with a desired View. Upgrade looks up the current view by
 * name and schema and returns 0 when CompareTo finds the name and definition equal. Otherwise it
 * drops the current view and runs the desired definition text as is as the creating SQL. Assign
 * builds View objects from catalog rows, and every action goes through Wrapper.FireAction.
 */
using System;
using System.IO;
using System.Text;
using Zalvalin.Dbms;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// Functionality for a view relation
    /// </summary>
    public class ViewFactory : BasicDbmsFactory
    {
        /// <summary>
        /// Initializes a new instance of the ViewFactory class
        /// </summary>
        /// <param name="factory"></param>
        public ViewFactory(DatabaseFactory factory) : base(factory)
        {
        }

        public string GenCreateSql(View item)
        {
            // The stored definition is returned unchanged, so it must already be a complete
            // statement that creates the view.
            string sql = item.VIEW_DEFINITION;

            return sql;
        }

        /// <summary>
        /// Drop a view definition
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int Drop(View item)
        {
            // The quoted name is used both in the OBJECT_ID check and in the DROP, so the
            // statement does nothing when no such object exists.
            string sql = string.Format("IF OBJECT_ID('{0}') IS NOT NULL DROP VIEW {0}"
            , Wrapper.Connection.GetSqlName(item.Name));
            RdbmsActionEventArgs a = Wrapper.FireAction(ActionMode.Delete, item, sql);
            return a.Changes;
        }

        public int Upgrade(View item, bool recreate = false)
        {
            int changes = 0;
            View currView = Wrapper.DbmsModel.GetView(item.Name, item.TABLE_SCHEMA);

            // Passing recreate as true skips the comparison, so an existing view is dropped and
            // recreated even when it is unchanged; a view that is missing is created either way.
            if (!recreate && currView != null)
            {
                if (CompareTo(item, currView)) return 0;
            }

            // Remove current 
            if (currView != null)
            {
                // The current view is dropped before the definition runs, because running a create
                // statement against an existing view would fail.
                changes += Drop(currView);
                currView = null;
            }

            string sql = GenCreateSql(item) + "\r\n";
            RdbmsActionEventArgs a = Wrapper.FireAction(currView != null ? ActionMode.Modify : ActionMode.Create, item, sql);
            changes += a.Changes;

            return changes;
        }

        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            Assign(basicItem, r);
            View item = (View)basicItem;
            // The base Assign runs first, so these values override anything it set.
            // MODULE_DEFINITION is trimmed of surrounding whitespace before it is stored.
            item.Name = (string)r["TABLE_NAME"];
            item.VIEW_DEFINITION = r.GetString("MODULE_DEFINITION").Trim();
            // Convert.ToBoolean accepts a bool or a number, where 0 gives false and any other
            // number gives true.
            item.SYSTEM_ROUTINE = Convert.ToBoolean(r["SYSTEM_ROUTINE"]);
            item.TABLE_SCHEMA = r.GetString("TABLE_SCHEMA");
        }

        public bool CompareTo(View left, View other)
        {
            bool result = true;

            // The name is checked first, and the definition is compared only when the names match.
            if (result) result = Zeichen.Eq(left.Name, other.Name);
            if (result) result = BasicSchemaContent.CompareDefinition(left.VIEW_DEFINITION, other.VIEW_DEFINITION);
            return result;
        }
    }
}
