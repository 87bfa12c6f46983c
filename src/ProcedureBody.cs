/*
 * Holds the body text of a routine; ProcedureBodyFactory.Assign fills it from one row.
 */
using System;
using System.Data;
using System.Text;
using System.Xml.Serialization;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class ProcedureBody : BasicSchemaContent
    {
        [XmlElement]
        public string ROUTINE_BODY { get; set; }
        public override DbObjectType ObjectType
        {
            get
            {
                return DbObjectType.Procedure;
            }
        }
    }

    public class ProcedureBodyFactory : BasicDbmsFactory
    {
        public ProcedureBodyFactory(DatabaseFactory f) : base(f)
        {
        }

        /// <summary>
        /// Unlike the other factories this does not call the base Assign, so only these two fields
        /// are set; Name comes from the definition text with surrounding whitespace removed.
        /// </summary>
        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            ProcedureBody item = (ProcedureBody)basicItem;
            item.ROUTINE_BODY = (string)r["ROUTINE_BODY"];
            item.Name = r.GetString("ROUTINE_DEFINITION").Trim();
        }
    }
}
