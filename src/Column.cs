/*
 * Column schema item whose metadata XmlSerializer writes to XML. Length and numeric properties use
 * the serializer's "…Specified" pattern: each setter marks a value present only when it is
 * non-zero (for IS_NULLABLE, only when false), so default values stay out of the XML. ColumnType
 * and ColumnTypeExtended are looked up lazily from DATA_TYPE and NUMERIC_SCALE through
 * ColumnTypeMappingList and then cached.
 */
using System;


using System.Xml.Serialization;

namespace Zalvalin.Dbms
{
    [Serializable()]
    public class Column : BasicSchemaContent
    {
        public Column() { }
        public Column(DatabaseModel model) { Model = model; }

        public override string SourceName { get { return "Columns"; } }

        public override DbObjectType ObjectType
        {
            get { return DbObjectType.Column; }
        }

        [XmlIgnore]
        public int ORDINAL_POSITION { get; set; }

        public string COLUMN_DEFAULT { get; set; }

        /// <summary>
        /// Backing field for NUMERIC_PRECISION_RADIX; 0 means not set and is left out of the XML.
        /// </summary>
        private short nUMERIC_PRECISION_RADIX = 0;

        private bool _IS_NULLABLE = true;
        private bool _IS_NULLABLESpecified = false;
        /// <summary>
        /// Only false is marked as specified. Setting false makes the getter return false and the
        /// value is serialized; setting true clears the flag, so the getter returns true and
        /// nothing is written. A missing value therefore reads back as nullable.
        /// </summary>
        public bool IS_NULLABLE
        {
            get { return _IS_NULLABLESpecified ? this._IS_NULLABLE : true; }
            set
            {
                this._IS_NULLABLE = value;
                this._IS_NULLABLESpecified = !value;
            }
        }
        [XmlIgnore]
        public bool IS_NULLABLESpecified
        {
            // Setting this to false by hand makes IS_NULLABLE read true regardless of the stored
            // value.
            get { return this._IS_NULLABLESpecified; }
            set { this._IS_NULLABLESpecified = value; }
        }

        public virtual string DATA_TYPE { get; set; }

        private int cHARACTER_MAXIMUM_LENGTH = 0;
        public int CHARACTER_MAXIMUM_LENGTH
        {
            get { return this.cHARACTER_MAXIMUM_LENGTH; }
            set
            {
                this.cHARACTER_MAXIMUM_LENGTH = value;
                // Example: 50 marks the length as specified, while 0 clears the flag so the
                // element is omitted; the numeric setters below follow the same rule.
                this.CHARACTER_MAXIMUM_LENGTHSpecified = value != 0;
            }
        }
        [XmlIgnore]
        public bool CHARACTER_MAXIMUM_LENGTHSpecified { get; set; }

        private byte nUMERIC_PRECISION = 0;
        public byte NUMERIC_PRECISION
        {
            get { return this.nUMERIC_PRECISION; }
            set
            {
                this.nUMERIC_PRECISION = value;
                this.NUMERIC_PRECISIONSpecified = value != 0;
            }
        }
        [XmlIgnore]
        public bool NUMERIC_PRECISIONSpecified { get; set; }

        public short NUMERIC_PRECISION_RADIX
        {
            get { return this.nUMERIC_PRECISION_RADIX; }
            set
            {
                this.nUMERIC_PRECISION_RADIX = value;
                this.NUMERIC_PRECISION_RADIXSpecified = value != 0;
            }
        }
        [XmlIgnore]
        public bool NUMERIC_PRECISION_RADIXSpecified { get; set; }

        private int nUMERIC_SCALE = 0;
        public int NUMERIC_SCALE
        {
            get { return this.nUMERIC_SCALE; }
            set
            {
                this.nUMERIC_SCALE = value;
                this.NUMERIC_SCALESpecified = value != 0;
            }
        }
        [XmlIgnore]
        public bool NUMERIC_SCALESpecified { get; set; }

        public bool IS_IDENTITY { get; set; }
        [XmlIgnore]
        public bool IS_IDENTITYSpecified
        {
            // Derived from IS_IDENTITY, so only true is serialized; the empty setter lets
            // XmlSerializer assign it without effect.
            get { return this.IS_IDENTITY; }
            set { }
        }

        public int SEED_VALUE { get; set; }
        [XmlIgnore]
        public bool SEED_VALUESpecified
        {
            // Seed and increment are written only when they are non-zero.
            get { return this.SEED_VALUE != 0; }
            set { }
        }
        public int INCREMENT_VALUE { get; set; }
        [XmlIgnore]
        public bool INCREMENT_VALUESpecified
        {
            get { return this.INCREMENT_VALUE != 0; }
            set { }
        }
        [XmlIgnore]
        public int LAST_VALUE { get; set; }
        [XmlIgnore]
        public bool LAST_VALUESpecified
        {
            get { return this.LAST_VALUE != 0; }
            set { } // neccessary for serialization
        }


        public string DEFAULT_CONSTRAINT_NAME { get; set; }

        [XmlIgnore]
        public bool IsVirtual = false; // value fields available from certain DBMS

        private ColumnType _columnType = ColumnType.Unspecified;
        [XmlIgnore]
        public ColumnType ColumnType
        {
            get
            {
                // The mapped type is cached on first read, so after changing DATA_TYPE or
                // NUMERIC_SCALE, ResetColumnType must be called or the old type is returned; if
                // the mapping yields Unspecified, the lookup repeats on every read.
                if (_columnType == ColumnType.Unspecified)
                {
                    _columnType = ColumnTypeMappingList.Instanz.GetColumnType(DATA_TYPE, NUMERIC_SCALE);
                }
                return _columnType;
            }
        }
        public ColumnType GetColumnType()
        {
            return ColumnType.String;
        }
        /// <summary>
        /// Clears only the ColumnType cache; ColumnTypeExtended stays cached.
        /// </summary>
        public void ResetColumnType() { _columnType = ColumnType.Unspecified; }

        private ColumnType _columnTypeExtended = ColumnType.Unspecified;
        [XmlIgnore]
        public ColumnType ColumnTypeExtended
        {
            get
            {
                if (_columnTypeExtended == ColumnType.Unspecified)
                {
                    _columnTypeExtended = ColumnTypeMappingList.Instanz.GetColumnTypeExtended(DATA_TYPE, NUMERIC_SCALE);
                }
                return _columnTypeExtended;
            }
        }
        public ColumnType GetColumnTypeExteded()
        {
            return ColumnType.String;
        }

        /// <summary>
        /// CompareTo also compares this text, so sorted column lists are ordered by name,
        /// case-insensitively.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }


    }
}
