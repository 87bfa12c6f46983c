using System;
using System.Collections.Generic;
using System.Linq;
using Zalvalin.Basics;
using System.Xml.Serialization;

namespace Zalvalin.Dbms
{
    /// <summary>
    /// Represents a table constraint such as primary keys, foreign 
    /// keys or check constraints
    /// </summary>
    [Serializable]
    public class TableConstraint : BasicSchemaContent
    {
        /// <summary>
        /// Initializes a new instance of the class
        /// </summary>
        /// <param name="model">The model.</param>
        public TableConstraint(DatabaseModel model)
            : this()
        {
            Model = model;
        }

        /// <summary>
        /// Initializes a new instance of the class
        /// </summary>
        public TableConstraint()
        {
            Columns = new List<ConstraintColumn>();
        }

        /// <summary>
        /// Initializes a new instance of the Constraint class
        /// </summary>
        /// <param name="name"></param>
        /// <param name="tableName"></param>
        public TableConstraint(string name, string tableName)
            : this()
        {
            this.Name = name;
            this.TableName = tableName;
        }



        /// <summary>
        /// Identifies the upgrade item source
        /// </summary>
        public override string SourceName
        {
            get { return "TableConstraints"; }
        }

        public override DbObjectType ObjectType
        {
            // The enum member name is used exactly as declared.
            get { return DbObjectType.Contraint; }
        }


        public string CONSTRAINT_TYPE { get; set; }

        /// <summary>
        /// Gets or sets the unique.
        /// </summary>
        /// <value>The unique.</value>
        public bool Unique { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [unique specified].
        /// </summary>
        /// <value><c>true</c> if [unique specified]; otherwise, <c>false</c>.</value>
        [XmlIgnore()]
        public bool UniqueSpecified
        {
            // Tells the XML serializer to write Unique only when it is true; the setter ignores
            // what is read back.
            get { return this.Unique; }
            set { /* do nothing, only for serialization */ }
        }


        /// <summary>
        /// The column order matters: constraint comparison is positional.
        /// </summary>
        public List<ConstraintColumn> Columns { get; set; }

        public CheckConstraints CheckConstraints { get; set; }

        #region functions
        public ConstraintColumn GetColumn(string name)
        {
            if (Columns == null) return null;
            // Returns null when the list is absent or no column matches by name.
            return Columns.FirstOrDefault(x => Zeichen.Eq(x.Name, name));
        }
        #endregion

        public override string ToString()
        {
            return Name;
        }
    }
}
