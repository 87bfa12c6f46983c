/*
 * Serializable holder for a single reserved word, exposed as the ReservedWord XML element and
 * backed by one private field.
 */
#pragma warning disable 1591

namespace Zalvalin.Dbms {
    
    /// <remarks/>
    [System.SerializableAttribute()]
    public partial class ReservedWords {
        
        private string reservedWordField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string ReservedWord {
            get {
                return this.reservedWordField;
            }
            set {
                this.reservedWordField = value;
            }
        }
    }
}
#pragma warning restore 1591
