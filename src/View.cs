/*
 * Holds a desired or current view: its name, schema, definition text, column list and
 * system-routine flag. ViewFactory fills it from catalog rows and compares it by name and
 * definition.
 */
using System;
using System.Collections.Generic;
using Zalvalin.Basics;
using System.Xml.Serialization;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class View : BasicSchemaContent
    {
        public View()
        {
            // The column list is always created, so code reading Columns gets an empty list rather
            // than null.
            Columns = new List<ViewColumn>();
        }

        /// <summary>
        /// Initializes a new instance of the class
        /// </summary>
        /// <param name="model">The model.</param>
        public View(DatabaseModel model)
            : this()
        {
            Model = model;
        }


        /// <summary>
        /// Written as an XML attribute; ViewFactory.Upgrade uses it together with the name to look
        /// up the current view.
        /// </summary>
        [XmlAttribute()]
        public virtual string TABLE_SCHEMA { get; set; }



        public override string SourceName
        {
            get { return "Views"; }
        }

        public override DbObjectType ObjectType
        {
            get { return DbObjectType.View; }
        }


        /// <summary>
        /// Not serialized, so a view read back from XML has only the empty list made by the
        /// constructor.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public List<ViewColumn> Columns { get; set; }

        [System.Xml.Serialization.XmlElement()]
        public string VIEW_DEFINITION { get; set; }

        /// <summary>
        /// Not serialized; ViewFactory.Assign fills it from the SYSTEM_ROUTINE column.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool SYSTEM_ROUTINE { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

}
