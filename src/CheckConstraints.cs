/*
 * Check-constraint schema item that keeps the constraint's condition text in CHECK_CLAUSE,
 * serialized as an XML element, and reports itself as DbObjectType.Contraint.
 */
using System;
using System.Xml.Serialization;

namespace Zalvalin.Dbms
{
    [Serializable()]
    public class CheckConstraints : BasicSchemaContent
    {
        private string cHECK_CLAUSEField;
        public CheckConstraints() { }
        public CheckConstraints(DatabaseModel model) { Model = model; }

        [XmlElement()]
        public string CHECK_CLAUSE
        {
            get { return this.cHECK_CLAUSEField; }
            set { this.cHECK_CLAUSEField = value; }
        }
        public override DbObjectType ObjectType
        {
            get { return DbObjectType.Contraint; }
        }


    }
}
