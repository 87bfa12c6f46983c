/*
 * Describes object dependencies read from the database and lets callers ask who references an
 * object and what an object references. DependencyFactory.Assign fills each Dependency from one
 * result row. DependentObjectType turns the row's referencing description into the DbObjectType
 * used elsewhere, and DependencyList filters the loaded rows by the referenced or the referencing
 * entity name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Zalvalin.Basics;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class Dependency : BasicSchemaContent
    {
        public Dependency()
        {
        }
        public override string SourceName
        {
            get
            {
                return "Dependencies";
            }
        }
        public override DbObjectType ObjectType
        {
            get
            {
                return DbObjectType.Dependencies;
            }
        }

        /// <summary>
        /// Each row links one referencing entity (and its parent) to one referenced entity and,
        /// where given, one of its columns.
        /// </summary>
        public string REFERENCING_ENTITY_NAME { get; set; }
        public string REFERENCING_PARENT_NAME { get; set; }
        public string REFERENCING_DESCIPTION { get; set; }
        public string REFERENCED_ENTITY_NAME { get; set; }
        public string REFERENCED_COLUMN_NAME { get; set; }
        /// <summary>
        /// Maps the referencing description to a model object type; any text not matched by one of
        /// the seven comparisons throws, so a new kind of referencing object has to be added here
        /// before it can be loaded safely.
        /// </summary>
        public DbObjectType DependentObjectType
        {
            get
            {
            if( Zeichen.Eq( REFERENCING_DESCIPTION, "VIEW" )) return DbObjectType.View;
            else
            if( Zeichen.Eq( REFERENCING_DESCIPTION, "SQL_STORED_PROCEDURE" )) return DbObjectType.Procedure;
            else
            if( Zeichen.Eq( REFERENCING_DESCIPTION, "SQL_SCALAR_FUNCTION" )) return DbObjectType.Procedure;
            else
            if( Zeichen.Eq( REFERENCING_DESCIPTION, "SQL_TABLE_VALUED_FUNCTION" )) return DbObjectType.Procedure;
            else
            if( Zeichen.Eq( REFERENCING_DESCIPTION, "SQL_INLINE_TABLE_VALUED_FUNCTION" )) return DbObjectType.Procedure;
            else
            if( Zeichen.Eq( REFERENCING_DESCIPTION, "CHECK_CONSTRAINT" )) return DbObjectType.Contraint;
            else
            if( Zeichen.Eq( REFERENCING_DESCIPTION, "SQL_TRIGGER" )) return DbObjectType.Trigger;
            else
            throw new Exception( "Unknown Dependenty type: "+REFERENCING_DESCIPTION );
            }
        }
        public override string ToString()
        {
            return Name;
        }
    }
    public class DependencyList : List<Dependency>
    {
        /// <summary>
        /// Returns the dependencies to the specified object.
        /// </summary>
        public DependencyList GetDependencies( string objectName )
        {
            // Builds a new list that holds the same Dependency instances, so changes to an item
            // are seen through both lists.
            DependencyList dl = new DependencyList();

            foreach( Dependency item in this )
            {
                // Matches on the referenced side, giving every object that depends on objectName,
                // which is what ProcedureFactory.Drop uses to drop the dependants first.
                if( Zeichen.Eq( item.REFERENCED_ENTITY_NAME, objectName ) )
                {
                    dl.Add( item );
                }
            }
            return dl;
        }
        /// <summary>
        /// Returns the dependent objects of the specified object.
        /// </summary>
        public DependencyList GetDependentObjects(string objectName)
        {
            DependencyList dl = new DependencyList();

            foreach (Dependency item in this)
            {
                // Matches on the referencing side, giving the entries for everything objectName
                // itself depends on.
                if (Zeichen.Eq( item.REFERENCING_ENTITY_NAME, objectName))
                {
                    dl.Add(item);
                }
            }
            return dl;
        }

        /// <summary>
        /// Shallow copy: the list is new but each Dependency object is shared with the source list.
        /// </summary>
        public DependencyList Clone()
        {
            DependencyList dl = new DependencyList();

            foreach (Dependency item in this)
            {
                dl.Add(item);
            }
            return dl;
        }
    }
    public class DependencyFactory : BasicDbmsFactory
    {
        public DependencyFactory(DatabaseFactory f) : base(f)
        {
        }

        public override void Assign(BasicSchemaContent basicItem, SqlRow r, SqlRowReader dataTable)
        {
            // The base Assign runs first so the fields set below override anything it set from the
            // same row.
            this.Assign(basicItem, r);
            Dependency item = (Dependency)basicItem;

            // Name is the referencing entity, so several rows for one dependant share a Name and
            // ToString shows the dependant, not the target.
            item.Name = r.GetString("REFERENCING_ENTITY_NAME");
            item.REFERENCING_ENTITY_NAME = r.GetString("REFERENCING_ENTITY_NAME");
            item.REFERENCING_PARENT_NAME = r.GetString("REFERENCING_PARENT_NAME");
            item.REFERENCING_DESCIPTION = r.GetString("REFERENCING_DESCIPTION");
            item.REFERENCED_ENTITY_NAME = r.GetString("REFERENCED_ENTITY_NAME");
            item.REFERENCED_COLUMN_NAME = r.GetString("REFERENCED_COLUMN_NAME");
        }

        /// <summary>
        /// Only Name is compared, so two dependencies of the same referencing object count as equal
        /// even if they point to different targets.
        /// </summary>
        public bool CompareTo(Dependency left, Dependency other)
        {
            bool rc = true;

            if (rc)
                rc = Zeichen.Eq(left.Name, other.Name);
            return rc;
        }
    }
}
