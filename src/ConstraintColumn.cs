/*
 * Holds one column of a constraint or index: its name, ordinal position, key type and whether it
 * is included or descending. ORDINAL_POSITION and KEYTYPE mark themselves as specified when set to
 * a non-zero value, though both are kept out of XML. XmlSerializer writes INCLUDED_COLUMN and
 * IS_DESCENDING only when they are true, because their Specified properties return the value
 * itself and ignore assignments.
 */
using System;
using System.Xml.Serialization;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class ConstraintColumn : BasicSchemaContent
	{
		private int oRDINAL_POSITION;
        private byte kEYTYPE;
        /// <summary>
        /// SourceName reports this value unless the string constructor supplies another.
        /// </summary>
        private string _sourceName = "ConstraintColumns";
        private bool oRDINAL_POSITIONSpecified = false;
        private bool iNCLUDED_COLUMN = false;
        private bool iS_DESCENDING = false;
        public ConstraintColumn(){
        }

        public ConstraintColumn(string source)
        {
            _sourceName = source;
        }

        public override string SourceName { get { return _sourceName; } }

        public override DbObjectType ObjectType { get { return DbObjectType.Contraint; } }

        [XmlIgnore]
        public int ORDINAL_POSITION
        {
            get
            {
                return this.oRDINAL_POSITION;
            }
            set
            {
                this.oRDINAL_POSITION = value;
                // Setting 0 clears the flag, so a position of 0 counts as no position.
                ORDINAL_POSITIONSpecified = value != 0;
            }

        }
        [XmlIgnore]
        public bool ORDINAL_POSITIONSpecified
        {
            get { return oRDINAL_POSITIONSpecified; }
            set { oRDINAL_POSITIONSpecified = value; }
        }
        public bool INCLUDED_COLUMN
        {
            get { return iNCLUDED_COLUMN; }
            set { iNCLUDED_COLUMN = value; }
        }
        [XmlIgnore]
        public bool INCLUDED_COLUMNSpecified
        {
            get { return iNCLUDED_COLUMN; }
            set { }
        }
        public bool IS_DESCENDING
        {
            get { return iS_DESCENDING; }
            set { iS_DESCENDING = value; }
        }
        [XmlIgnore]
        public bool IS_DESCENDINGSpecified
        {
            get { return iS_DESCENDING; }
            set { }
        }

        [XmlIgnore]
        public byte KEYTYPE
        {
            get
            {
                return this.kEYTYPE;
            }
            set
            {
                this.kEYTYPE = value;
                KEYTYPESpecified = value != 0;
            }
        }
        [XmlIgnore]
        public bool KEYTYPESpecified { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
