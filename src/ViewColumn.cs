/*
 * Holds one view column, of which only the name is set, by ViewColumnFactory. It reports the View
 * object type and returns its name as text.
 */
using System;
using Zalvalin.Dbms;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class ViewColumn : BasicSchemaContent
    {
        public override string SourceName
        {
            get { return "ViewColumns"; }
        }

        public override DbObjectType ObjectType
        {
            get { return DbObjectType.View; }
        }

        public override string ToString()
        {
            return Name;
        }
    }

}
