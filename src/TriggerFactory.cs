using System.Collections.Generic;
using System.IO;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// Functionality for trigger upgrades
    /// </summary>
    public class TriggerFactory : BasicDbmsFactory
    {
        /// <summary>
        /// Initializes a new instance of the TriggerFactory class
        /// </summary>
        /// <param name="factory"></param>
        public TriggerFactory(DatabaseFactory factory)
            : base(factory)
        {
        }


        public int Upgrade(Trigger item)
        {
            int changes = 0;
            // Looks the trigger up on the wrapper's current table, so Wrapper.Table must be set.
            Trigger currTrigger = Wrapper.DbmsModel.GetTrigger(Wrapper.Table.Name, item.Name);

            if (currTrigger != null && !CompareTo(item, currTrigger))
            {
                changes += Drop(currTrigger);
                currTrigger = null;
            }

            if (currTrigger == null)
            {
                // The stored text is run as is, so it must be a complete CREATE TRIGGER statement.
                RdbmsActionEventArgs a = Wrapper.FireAction(ActionMode.Create, item, Wrapper.Table
                    , item.TRIGGER_TEXT);
                changes += a.Changes;
            }

            return changes;
        }

        public int Drop(Trigger item)
        {

            // The trigger name is used without the table or schema.
            string sql = "DROP TRIGGER " + Wrapper.Connection.GetSqlName(item.Name) + "";
            RdbmsActionEventArgs a = Wrapper.FireAction(ActionMode.Delete, item, Wrapper.Table, sql);
            if (a.Changes > 0)
            {
                // Remove the trigger from the table
                Table theTable = Wrapper.Factory.GetTable(Wrapper.DbmsModel, Wrapper.Table.Name, null);
                if (theTable != null)
                    theTable.Triggers.Remove(item.Name);
            }
            return a.Changes;
        }


        #region Dataset assignment

        /// <summary>
        /// Assign Result Set fields to object
        /// </summary>
        /// <param name="basicItem"></param>
        /// <param name="r"></param>
        /// <param name="dataTable"></param>
        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            Trigger t = (Trigger)basicItem;
            t.Name = (string)r["TRIGGER_NAME"];
            // The text is added to, not replaced, so a definition spread over several rows is
            // joined in row order; running Assign again on the same object would add it twice.
            if (t.TRIGGER_TEXT == null) t.TRIGGER_TEXT = "";
            t.TRIGGER_TEXT += (string)r["TRIGGER_TEXT"];
        }

        public bool CompareTo(Trigger left, Trigger t)
        {
            bool result = true;

            if (result) result = Zeichen.Eq(left.Name, t.Name);
            // Text is compared through CompareDefinition, not plain string equality.
            if (result) result = BasicSchemaContent.CompareDefinition(left.TRIGGER_TEXT, t.TRIGGER_TEXT);
            return result;
        }

        #endregion
    }
}
