/*
 * Typed, serializable list of TableConstraint items that holds a table's Constraints.
 */
using System;
using System.Xml.Serialization;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class TableConstraintList : BasicSchemaContentList<TableConstraint>
    {
        public TableConstraintList()
        {

        }
    }
}
