/*
 * Typed, serializable list of Trigger items that holds a table's Triggers.
 */
using System;
using Zalvalin.Basics;
using System.Xml.Serialization;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class TriggerList : BasicSchemaContentList<Trigger>
    {
        public TriggerList()
        {

        }
    }
}
