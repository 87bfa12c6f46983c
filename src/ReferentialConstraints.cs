/*
 * Holds a referential constraint's target unique constraint, match option and update and delete
 * rules. Its factory copies these four values from one row; Name and Columns are not set by it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml.Serialization;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class ReferentialConstraints : BasicSchemaContent
    {
        public override string SourceName
        {
            get
            {
                    return "ReferentialConstraints";
            }
        }

        public override DbObjectType ObjectType
        {
            get
            {
                return DbObjectType.Contraint;
            }
        }

        [XmlElement]
        public string UNIQUE_CONSTRAINT_NAME { get; set; }
        [XmlElement]
        public string MATCH_OPTION { get; set; }
        [XmlElement]
        public string UPDATE_RULE { get; set; }
        [XmlElement]
        public string DELETE_RULE { get; set; }

        /// <summary>
        /// Public field created empty for every instance; Assign never adds to it.
        /// </summary>
        public List<ConstraintColumn> Columns = new List<ConstraintColumn>();
    }

    public class ReferentialConstraintsFactory : BasicDbmsFactory
    {
        public ReferentialConstraintsFactory(DatabaseFactory f) : base(f)
        {
        }

        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            // No base Assign call, so fields the base would fill stay unset.
            ReferentialConstraints rc = (ReferentialConstraints)basicItem;

            rc.DELETE_RULE = r.GetString("DELETE_RULE");
            rc.MATCH_OPTION = r.GetString("MATCH_OPTION");
            rc.UNIQUE_CONSTRAINT_NAME = (string)r["UNIQUE_CONSTRAINT_NAME"];
            rc.UPDATE_RULE = r.GetString("UPDATE_RULE");

        }

    }

}
