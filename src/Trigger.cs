using System;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// A trigger's full definition text is kept as one string and compared as a whole.
    /// </summary>
    [Serializable]
    public class Trigger : BasicSchemaContent
    {
        /// <summary>
        /// Initializes a new instance of Trigger
        /// </summary>
        public Trigger()
        {
        }

        /// <summary>
        /// Initializes a new instance of Trigger
        /// </summary>
        public Trigger(DatabaseModel model)
        {
            Model = model;
        }


        public override string SourceName
        {
            get { return "Triggers"; }
        }

        public override DbObjectType ObjectType
        {
            get { return DbObjectType.Trigger; }
        }

        public string TRIGGER_TEXT { get; set; }
    }

}
