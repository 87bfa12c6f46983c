namespace Zalvalin.Dbms
{
    /// <summary>
    /// Die Datentypen in einem Schema
    /// </summary>
    public enum ColumnType
    {
        /// <summary>
        /// Datentyp wurde nicht angegeben
        /// </summary>
        Unspecified,
        /// <summary>
        /// Zeichenkette
        /// </summary>
        String,
        /// <summary>
        /// Integer
        /// </summary>
        Integer,
        /// <summary>
        /// Double
        /// </summary>
        Double,
        /// <summary>
        /// Dezimalzahl
        /// </summary>
        Decimal,
        /// <summary>
        /// Datum und Uhrzeit
        /// </summary>
        DateTime,
        /// <summary>
        /// Boolischer Wert
        /// </summary>
        Boolean,
        /// <summary>
        /// Eindeutige ID des Datensatzes
        /// </summary>
        Guid,
        /// <summary>
        /// Binärer Datentyp
        /// </summary>
        Binary,
        /// <summary>
        /// Kurze Ganzzahl
        /// </summary>
        Short,
        /// <summary>
        /// Byte
        /// </summary>
        Byte,
        /// <summary>
        /// 64-Bit-Ganzzahl
        /// </summary>
        Integer64,
        /// <summary>
        /// 4-Byte Fliesskommazahl
        /// </summary>
        Float
    }
    
    

}
