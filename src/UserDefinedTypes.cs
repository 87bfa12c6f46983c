/*
 * Plain XML-serializable record for a user-defined type, holding its assembly and type names, the
 * version parts, culture, public key, fixed-length flag, maximum length, creation date and
 * permission set. Each public property reads and writes one private backing field, and there is no
 * other logic.
 */
using System;
using System.Xml.Serialization;

namespace Zalvalin.Dbms
{


    [Serializable]
    public class UserDefinedTypes
    {
        private string assembly_nameField;

        private string udt_nameField;

        /// <summary>
        /// The version parts, culture and public key are typed as object, so any value can be
        /// stored; no conversion or validation is done here.
        /// </summary>
        private object version_majorField;

        private object version_minorField;

        private object version_buildField;

        private object version_revisionField;

        private object culture_infoField;

        private object public_keyField;

        private bool is_fixed_lengthField;

        /// <summary>
        /// Each bool ending in "Specified" pairs with one value-type property, following the
        /// XmlSerializer convention. When it is false, the matching element is not written, and it
        /// is set to true when that element is read back.
        /// </summary>
        private bool is_fixed_lengthFieldSpecified;

        private short max_lengthField;

        private bool max_lengthFieldSpecified;

        private System.DateTime create_DateField;

        private bool create_DateFieldSpecified;

        private string permission_set_descField;

        [XmlElement()]
        public string assembly_name
        {
            get { return this.assembly_nameField; }
            set { this.assembly_nameField = value; }
        }

        [XmlElement()]
        public string udt_name
        {
            get { return this.udt_nameField; }
            set { this.udt_nameField = value; }
        }

        [XmlElement()]
        public object version_major
        {
            get { return this.version_majorField; }
            set { this.version_majorField = value; }
        }

        [XmlElement()]
        public object version_minor
        {
            get { return this.version_minorField; }
            set { this.version_minorField = value; }
        }

        [XmlElement()]
        public object version_build
        {
            get { return this.version_buildField; }
            set { this.version_buildField = value; }
        }

        [XmlElement()]
        public object version_revision
        {
            get { return this.version_revisionField; }
            set { this.version_revisionField = value; }
        }

        [XmlElement()]
        public object culture_info
        {
            get { return this.culture_infoField; }
            set { this.culture_infoField = value; }
        }

        [XmlElement()]
        public object public_key
        {
            get { return this.public_keyField; }
            set { this.public_keyField = value; }
        }

        /// <summary>
        /// With is_fixed_lengthSpecified left false, this flag is omitted from the XML even when it
        /// is true.
        /// </summary>
        [XmlElement()]
        public bool is_fixed_length
        {
            get { return this.is_fixed_lengthField; }
            set { this.is_fixed_lengthField = value; }
        }

        [XmlIgnore()]
        public bool is_fixed_lengthSpecified
        {
            get { return this.is_fixed_lengthFieldSpecified; }
            set { this.is_fixed_lengthFieldSpecified = value; }
        }

        /// <summary>
        /// A max_length of 0 is not written unless max_lengthSpecified is set.
        /// </summary>
        [XmlElement()]
        public short max_length
        {
            get { return this.max_lengthField; }
            set { this.max_lengthField = value; }
        }

        [XmlIgnore()]
        public bool max_lengthSpecified
        {
            get { return this.max_lengthFieldSpecified; }
            set { this.max_lengthFieldSpecified = value; }
        }

        /// <summary>
        /// Like the other value-type members, the date is written only when Create_DateSpecified is
        /// true.
        /// </summary>
        [XmlElement()]
        public System.DateTime Create_Date
        {
            get { return this.create_DateField; }
            set { this.create_DateField = value; }
        }

        [XmlIgnore()]
        public bool Create_DateSpecified
        {
            get { return this.create_DateFieldSpecified; }
            set { this.create_DateFieldSpecified = value; }
        }

        [XmlElement()]
        public string Permission_set_desc
        {
            get { return this.permission_set_descField; }
            set { this.permission_set_descField = value; }
        }
    }


}
