/*
 * Models stored routines and upgrades them in the database. Assign fills a Procedure from a
 * catalog row, CompareTo decides whether a database routine already matches the model, and Upgrade
 * either returns early, or drops the existing routine, together with the objects that depend on
 * it, and fires the routine's full definition as the create statement.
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
    public class Procedure : BasicSchemaContent
    {
        /// <summary>
        /// Parameters starts as an empty list so callers can add to it without a null check.
        /// </summary>
        public Procedure ()
        {
            Parameters = new List<ProcedureParameter> ();
        }

        public Procedure (DatabaseModel model) : this()
        {
            Model = model;
        }

        public override string SourceName
        {
            get
            {
                return "Procedures";
            }
        }

        public override DbObjectType ObjectType
        {
            get
            {
                return DbObjectType.Procedure;
            }
        }

        public string ROUTINE_SCHEMA { get; set; }
        public string ROUTINE_TYPE { get; set; }
        public string ROUTINE_BODY { get; set; }
        public string ROUTINE_DEFINITION { get; set; }
        /// <summary>
        /// SYSTEM_ROUTINE and Parameters are left out of XML, so they are empty or false after
        /// deserialization.
        /// </summary>
        [XmlIgnore]
        public bool SYSTEM_ROUTINE { get; set; }
        [XmlIgnore]
        public List<ProcedureParameter> Parameters { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    [Serializable]
    public class ProcedureList : BasicSchemaContentList<Procedure>
    {
    }

    public class ProcedureFactory : BasicDbmsFactory
    {
        public ProcedureFactory(DatabaseFactory factory) : base(factory)
        {
        }

        /// <summary>
        /// Dependants are dropped first, then the routine itself with DROP followed by its routine
        /// type and bracketed name; the model entry is removed only when the action reports at
        /// least one change.
        /// </summary>
        public int Drop(Procedure item)
        {
            DependencyList dList = Wrapper.DbmsModel.Dependencies.GetDependencies(item.Name);
            Factory.DropDependencies(Wrapper, dList);

            string sql = string.Format("DROP {0} [{1}]", item.ROUTINE_TYPE, item.Name);
            RdbmsActionEventArgs cEvent = Wrapper.FireAction(ActionMode.Delete, item, sql);
            if (cEvent.Changes > 0)
            {
                Wrapper.DbmsModel.Procedures.Remove (item.Name);
            }
            return cEvent.Changes;
        }

        public int Upgrade(Procedure item, bool recreate = false)
        {
            int rc = 0;

            // A routine without a definition has nothing to create, so nothing is done and 0 is
            // returned.
            if (item.ROUTINE_DEFINITION == null)
                return rc;

            Procedure o = Wrapper.DbmsModel.GetProcedure (item.Name);
            // Unless recreate is set, an existing routine that compares equal is left alone and 0
            // is returned.
            if (!recreate && o != null )
            {
                if (CompareTo( item, o ))
                    return 0;
            }
            
            // Any existing routine is dropped before the definition runs, and the drop's change
            // count is added to the result.
            if ( o != null )
            {
                rc += Drop(o);
                o = null;
            }

            ActionMode mode = ( o == null ) ? ActionMode.Create : ActionMode.Modify;
            // The stored definition is executed as it stands, so it must be a complete create
            // statement.
            RdbmsActionEventArgs cEvent = Wrapper.FireAction(mode, item, item.ROUTINE_DEFINITION);
            rc += cEvent.Changes;

            return rc;
        }

        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            this.Assign(basicItem, r);
            Procedure p = (Procedure)basicItem;

            p.Name = (string)r["ROUTINE_NAME"];
            p.ROUTINE_SCHEMA = (string)r["ROUTINE_SCHEMA"];
            p.ROUTINE_TYPE = (string)r["ROUTINE_TYPE"];
            p.ROUTINE_BODY = (string)r["ROUTINE_BODY"];
            // Convert.ToBoolean accepts both a bit and a number, so 1 gives true and 0 gives
            // false.
            p.SYSTEM_ROUTINE = Convert.ToBoolean(r["SYSTEM_ROUTINE"]);
            p.ROUTINE_DEFINITION = r.GetString("MODULE_DEFINITION").Trim();
        }

        /// <summary>
        /// Name and body are compared with Zeichen.Eq; the definition text goes through
        /// CompareDefinition.
        /// </summary>
        public bool CompareTo(Procedure left, Procedure other)
        {
            bool rc = true;

            if (rc)
                rc = Zeichen.Eq(left.Name, other.Name);
            if (rc)
                rc = Zeichen.Eq( left.ROUTINE_BODY, other.ROUTINE_BODY);
            if (rc)
                rc = BasicSchemaContent.CompareDefinition(left.ROUTINE_DEFINITION, other.ROUTINE_DEFINITION);

            return rc;
        }

    }
}
