/*
 * Carries the definition text of a view, set trimmed by ViewDefinitionFactory. It reports the View
 * object type, and its ToString returns the definition text rather than a name.
 */
using System;
using Zalvalin.Dbms;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class ViewDefinition : BasicSchemaContent
    {
        [System.Xml.Serialization.XmlElement()]
        public string VIEW_DEFINITION { get; set; }

        public override DbObjectType ObjectType
        {
            get { return DbObjectType.View; }
        }

        public override string ToString()
        {
            return VIEW_DEFINITION;
        }
    }

}
