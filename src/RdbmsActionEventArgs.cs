/*
 * Carries one check or upgrade step from an UpgradeWrapper to RdbmsController listeners: the
 * object, its parent, the SQL text, the action and progress. Listeners answer through Cancel and
 * Action, and the controller fills Comments and Changes.
 */
using System;

using System.Xml.Serialization;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// Argument für die Ereignisse beim Checken / Upgrade der Datenbank (RdbmsController)
    /// </summary>
    public class RdbmsActionEventArgs : EventArgs
    {
        public UpgradeWrapper Wrapper; // parent wrapper

        public BasicSchemaContent Object;
        public BasicSchemaContent ParentObject;

        public Zalvalin.Basics.DbConnector Connection;
        public string Script;
        public ActionMode Action = ActionMode.None;
        public DbObjectType ObjectType = DbObjectType.Unknown;
        public int StepPosition;
        public int StepCount;
        public string Comments = "";
        public int Changes = 0;
        public bool Cancel = false;

        /// <summary>
        /// Shallow copy: Object, ParentObject, Wrapper and Connection stay shared, so the
        /// controller can report an error without altering the original's Action or Comments.
        /// </summary>
        public RdbmsActionEventArgs Clone()
        {
            RdbmsActionEventArgs ctx = new RdbmsActionEventArgs();
            ctx.Action = Action;
            ctx.Cancel = Cancel;
            ctx.Changes = Changes;
            ctx.Comments = Comments;
            ctx.Connection = Connection;
            ctx.Object = Object;
            ctx.ObjectType = ObjectType;
            ctx.ParentObject = ParentObject;
            ctx.Script = Script;
            ctx.StepCount = StepCount;
            ctx.StepPosition = StepPosition;
            ctx.Wrapper = Wrapper;

            return ctx;
        }
    }
}
