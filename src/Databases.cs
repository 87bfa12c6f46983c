/*
 * Serializable record of one database, with its name, id and creation date as XML elements.
 * XmlSerializer writes dbid and create_date only when dbidSpecified and create_dateSpecified are
 * true. Nothing in this class sets those flags, so a caller must set them or both values are left
 * out.
 */
using System;
using System.Xml.Serialization;

namespace Zalvalin.Dbms
{
    [Serializable]
    public class Databases
	{
		private string database_nameField;
		private short dbidField;
		private bool dbidFieldSpecified;
		private System.DateTime create_dateField;
		private bool create_dateFieldSpecified;
		[XmlElement]
		public string database_name 
		{
			get {
				return this.database_nameField;
			}
			set {
				this.database_nameField = value;
			}
		}
		[XmlElement]
		public short dbid 
		{
			get {
				return this.dbidField;
			}
			set {
				this.dbidField = value;
			}
		}
		[XmlIgnore]
		public bool dbidSpecified 
		{
			get {
				return this.dbidFieldSpecified;
			}
			set {
				this.dbidFieldSpecified = value;
			}
		}
		[XmlElement]
		public System.DateTime create_date 
		{
			get {
				return this.create_dateField;
			}
			set {
				this.create_dateField = value;
			}
		}
		[XmlIgnore]
		public bool create_dateSpecified 
		{
			get {
				return this.create_dateFieldSpecified;
			}
			set {
				this.create_dateFieldSpecified = value;
			}
		}
		
	}
}
