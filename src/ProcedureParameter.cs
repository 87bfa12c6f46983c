/*
 * Describes one routine parameter read from the ProcedureParameters source.
 * ProcedureParameterFactory.Assign copies the parameter's name, position, mode, result flag, data
 * type and maximum length from one row, without calling the base Assign.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class ProcedureParameter : BasicSchemaContent
    {
        public override string SourceName
        {
            get
            {
                    return "ProcedureParameters";
            }
        }
        /// <summary>
        /// Parameters report the Procedure object type, the same as the routine they belong to.
        /// </summary>
        public override DbObjectType ObjectType
        {
            get
            {
                return DbObjectType.Procedure;
            }
        }

        [XmlElement]
        public int ORDINAL_POSITION { get; set; }
        [XmlElement]
        public string PARAMETER_MODE { get; set; }
        [XmlElement]
        public string IS_RESULT { get; set; }
        [XmlElement]
        public string DATA_TYPE { get; set; }
        [XmlElement]
        public int CHARACTER_MAXIMUM_LENGTH { get; set; }
    }

    public class ProcedureParameterFactory : BasicDbmsFactory
    {
        public ProcedureParameterFactory(DatabaseFactory factory) : base(factory)
        {
        }

        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            ProcedureParameter item = (ProcedureParameter)basicItem;
            // The length is read through GetInt32 while the ordinal is cast straight from the row
            // value, so the row's ORDINAL_POSITION must already hold an int.
            item.CHARACTER_MAXIMUM_LENGTH= r.GetInt32( "CHARACTER_MAXIMUM_LENGTH");
            item.DATA_TYPE = (string)r ["DATA_TYPE"];
            item.IS_RESULT= (string)r ["IS_RESULT"];
            item.ORDINAL_POSITION= (int)r ["ORDINAL_POSITION"];
            item.PARAMETER_MODE = (string)r ["PARAMETER_MODE"];
            item.Name = (string)r["PARAMETER_NAME"];
        }
    }
}
