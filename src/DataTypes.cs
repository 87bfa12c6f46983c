#pragma warning disable 1591

namespace Zalvalin.Dbms {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class DataTypes {
        
        private string typeNameField;
        
        private int providerDbTypeField;
        
        private bool providerDbTypeFieldSpecified;
        
        private long columnSizeField;
        
        private bool columnSizeFieldSpecified;
        
        private string createFormatField;
        
        private string createParametersField;
        
        private string dataTypeField;
        
        private bool isAutoIncrementableField;
        
        private bool isAutoIncrementableFieldSpecified;
        
        private bool isBestMatchField;
        
        private bool isBestMatchFieldSpecified;
        
        private bool isCaseSensitiveField;
        
        private bool isCaseSensitiveFieldSpecified;
        
        private bool isFixedLengthField;
        
        private bool isFixedLengthFieldSpecified;
        
        private bool isFixedPrecisionScaleField;
        
        private bool isFixedPrecisionScaleFieldSpecified;
        
        private bool isLongField;
        
        private bool isLongFieldSpecified;
        
        private bool isNullableField;
        
        private bool isNullableFieldSpecified;
        
        private bool isSearchableField;
        
        private bool isSearchableFieldSpecified;
        
        private bool isSearchableWithLikeField;
        
        private bool isSearchableWithLikeFieldSpecified;
        
        private bool isUnsignedField;
        
        private bool isUnsignedFieldSpecified;
        
        private short maximumScaleField;
        
        private bool maximumScaleFieldSpecified;
        
        private short minimumScaleField;
        
        private bool minimumScaleFieldSpecified;
        
        private bool isConcurrencyTypeField;
        
        private bool isConcurrencyTypeFieldSpecified;
        
        private bool isLiteralSupportedField;
        
        private bool isLiteralSupportedFieldSpecified;
        
        private string literalPrefixField;
        
        private string literalSuffixField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string TypeName {
            get {
                return this.typeNameField;
            }
            set {
                this.typeNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public int ProviderDbType {
            get {
                return this.providerDbTypeField;
            }
            set {
                this.providerDbTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProviderDbTypeSpecified {
            get {
                return this.providerDbTypeFieldSpecified;
            }
            set {
                this.providerDbTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public long ColumnSize {
            get {
                return this.columnSizeField;
            }
            set {
                this.columnSizeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ColumnSizeSpecified {
            get {
                return this.columnSizeFieldSpecified;
            }
            set {
                this.columnSizeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string CreateFormat {
            get {
                return this.createFormatField;
            }
            set {
                this.createFormatField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string CreateParameters {
            get {
                return this.createParametersField;
            }
            set {
                this.createParametersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string DataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsAutoIncrementable {
            get {
                return this.isAutoIncrementableField;
            }
            set {
                this.isAutoIncrementableField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsAutoIncrementableSpecified {
            get {
                return this.isAutoIncrementableFieldSpecified;
            }
            set {
                this.isAutoIncrementableFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsBestMatch {
            get {
                return this.isBestMatchField;
            }
            set {
                this.isBestMatchField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsBestMatchSpecified {
            get {
                return this.isBestMatchFieldSpecified;
            }
            set {
                this.isBestMatchFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsCaseSensitive {
            get {
                return this.isCaseSensitiveField;
            }
            set {
                this.isCaseSensitiveField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsCaseSensitiveSpecified {
            get {
                return this.isCaseSensitiveFieldSpecified;
            }
            set {
                this.isCaseSensitiveFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsFixedLength {
            get {
                return this.isFixedLengthField;
            }
            set {
                this.isFixedLengthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsFixedLengthSpecified {
            get {
                return this.isFixedLengthFieldSpecified;
            }
            set {
                this.isFixedLengthFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsFixedPrecisionScale {
            get {
                return this.isFixedPrecisionScaleField;
            }
            set {
                this.isFixedPrecisionScaleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsFixedPrecisionScaleSpecified {
            get {
                return this.isFixedPrecisionScaleFieldSpecified;
            }
            set {
                this.isFixedPrecisionScaleFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsLong {
            get {
                return this.isLongField;
            }
            set {
                this.isLongField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsLongSpecified {
            get {
                return this.isLongFieldSpecified;
            }
            set {
                this.isLongFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsNullable {
            get {
                return this.isNullableField;
            }
            set {
                this.isNullableField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsNullableSpecified {
            get {
                return this.isNullableFieldSpecified;
            }
            set {
                this.isNullableFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsSearchable {
            get {
                return this.isSearchableField;
            }
            set {
                this.isSearchableField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSearchableSpecified {
            get {
                return this.isSearchableFieldSpecified;
            }
            set {
                this.isSearchableFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsSearchableWithLike {
            get {
                return this.isSearchableWithLikeField;
            }
            set {
                this.isSearchableWithLikeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSearchableWithLikeSpecified {
            get {
                return this.isSearchableWithLikeFieldSpecified;
            }
            set {
                this.isSearchableWithLikeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsUnsigned {
            get {
                return this.isUnsignedField;
            }
            set {
                this.isUnsignedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsUnsignedSpecified {
            get {
                return this.isUnsignedFieldSpecified;
            }
            set {
                this.isUnsignedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public short MaximumScale {
            get {
                return this.maximumScaleField;
            }
            set {
                this.maximumScaleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumScaleSpecified {
            get {
                return this.maximumScaleFieldSpecified;
            }
            set {
                this.maximumScaleFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public short MinimumScale {
            get {
                return this.minimumScaleField;
            }
            set {
                this.minimumScaleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinimumScaleSpecified {
            get {
                return this.minimumScaleFieldSpecified;
            }
            set {
                this.minimumScaleFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsConcurrencyType {
            get {
                return this.isConcurrencyTypeField;
            }
            set {
                this.isConcurrencyTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsConcurrencyTypeSpecified {
            get {
                return this.isConcurrencyTypeFieldSpecified;
            }
            set {
                this.isConcurrencyTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public bool IsLiteralSupported {
            get {
                return this.isLiteralSupportedField;
            }
            set {
                this.isLiteralSupportedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsLiteralSupportedSpecified {
            get {
                return this.isLiteralSupportedFieldSpecified;
            }
            set {
                this.isLiteralSupportedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string LiteralPrefix {
            get {
                return this.literalPrefixField;
            }
            set {
                this.literalPrefixField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public string LiteralSuffix {
            get {
                return this.literalSuffixField;
            }
            set {
                this.literalSuffixField = value;
            }
        }
    }
}
#pragma warning restore 1591
