/*
 * Resolves a database type name, in any letter case, to a ColumnType category. The parameterless
 * list holds a coarse table in which every integer type maps to Integer and real maps to Double.
 * It also builds a second list through the bool constructor, which maps tinyint, smallint, bigint
 * and real to Byte, Short, Integer64 and Float and keeps all other entries the same. GetColumnType
 * reads the coarse table and GetColumnTypeExtended forwards to the second list. Instanz hands out
 * one lazily created shared list.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using System;

namespace Zalvalin.Dbms
{
    class ColumnTypeMapping
    {

        /// <summary>
        /// The type name the mapping was registered under, equal to its key in the list.
        /// </summary>
        public string Types;
        public ColumnType Type;

        public ColumnTypeMapping(string types, ColumnType type) { Types = types; Type = type; }
    }

	class ColumnTypeMappingList: SortedList<string, ColumnTypeMapping> 
	{
           static ColumnTypeMappingList _Instanz;

        ColumnTypeMappingList extended = null;

		/// <summary>
		/// Keys compare ordinally, ignoring case, so INT and int hit the same entry. SortedList.Add
		/// throws on a repeated key, so each name may appear only once per constructor.
		/// </summary>
		public ColumnTypeMappingList(): base(StringComparer.OrdinalIgnoreCase) 
		{
            Add("image", ColumnType.Binary);
            Add("text", ColumnType.String);
            Add("ntext", ColumnType.String);
            Add("xml", ColumnType.Binary);
            Add("uniqueidentifier", ColumnType.Guid);

            Add("datetime", ColumnType.DateTime);
            Add("date", ColumnType.DateTime);
            Add("time", ColumnType.DateTime);
            Add("datetime2", ColumnType.DateTime);
            Add("datetimeoffset", ColumnType.DateTime);
            Add("smalldatetime", ColumnType.DateTime);
            Add("timestamp", ColumnType.Binary);

            Add("tinyint", ColumnType.Integer);
            Add("int", ColumnType.Integer);
            Add("smallint", ColumnType.Integer);
            Add("bigint", ColumnType.Integer);

            Add("real", ColumnType.Double);
            Add("float", ColumnType.Double);

            Add("money", ColumnType.Decimal);
            Add("sql_variant", ColumnType.String);

            Add("bit", ColumnType.Boolean);
            Add("decimal", ColumnType.Decimal);
            Add("numeric", ColumnType.Decimal);
            Add("number", ColumnType.Decimal);
            Add("smallmoney", ColumnType.Decimal);
            Add("hierarchyid", ColumnType.Binary);
            Add("geometry", ColumnType.Binary);
            Add("geography", ColumnType.Binary);

            Add("varbinary", ColumnType.String);
            Add("varchar", ColumnType.String);
            Add("varchar2", ColumnType.String);
                        Add("binary", ColumnType.String);
            Add("char", ColumnType.String);
            Add("nvarchar", ColumnType.String);
            Add("nchar", ColumnType.String);
            Add("sysname", ColumnType.String);
            // Only this constructor fills extended; lists made with the bool constructor leave it
            // null.
            extended = new ColumnTypeMappingList(true);
		}

        public ColumnTypeMappingList(bool extended) : base(StringComparer.OrdinalIgnoreCase)
        {
            Add("image", ColumnType.Binary);
            Add("text", ColumnType.String);
            Add("ntext", ColumnType.String);
            Add("xml", ColumnType.Binary);
            Add("uniqueidentifier", ColumnType.Guid);

            Add("datetime", ColumnType.DateTime);
            Add("date", ColumnType.DateTime);
            Add("time", ColumnType.DateTime);
            Add("datetime2", ColumnType.DateTime);
            Add("datetimeoffset", ColumnType.DateTime);
            Add("smalldatetime", ColumnType.DateTime);
            Add("timestamp", ColumnType.Binary);

            Add("tinyint", ColumnType.Byte);
            Add("int", ColumnType.Integer);
            Add("smallint", ColumnType.Short);
            Add("bigint", ColumnType.Integer64);

            Add("real", ColumnType.Float);
            Add("float", ColumnType.Double);

            Add("money", ColumnType.Decimal);
            Add("sql_variant", ColumnType.String);

            Add("bit", ColumnType.Boolean);
            Add("decimal", ColumnType.Decimal);
            Add("numeric", ColumnType.Decimal);
            Add("number", ColumnType.Decimal);
            Add("smallmoney", ColumnType.Decimal);
            Add("hierarchyid", ColumnType.Binary);
            Add("geometry", ColumnType.Binary);
            Add("geography", ColumnType.Binary);

            Add("varbinary", ColumnType.String);
            Add("varchar", ColumnType.String);
            Add("varchar2", ColumnType.String);
            Add("binary", ColumnType.String);
            Add("char", ColumnType.String);
            Add("nvarchar", ColumnType.String);
            Add("nchar", ColumnType.String);
            Add("sysname", ColumnType.String);
         }

        public ColumnType GetColumnType(string type, int numScale)
        {
            // numeric and number with a positive scale return Decimal before any lookup. Otherwise
            // the key decides: VARCHAR gives String, and a name missing from the table throws.
            if (Zalvalin.Basics.Zeichen.IsEntry(type, "numeric,number") && numScale > 0) return ColumnType.Decimal;
            if (ContainsKey(type)) return this[type].Type;
            throw new Exception("Unknown data type: '" + type + "'");
        }
        public ColumnType GetColumnTypeExtended(string type, int numScale)
        {
            return extended.GetColumnType(type,numScale);
        }
		/// <summary>
		/// Wraps the type in a mapping keyed by the same name; both constructors fill the list
		/// through this overload.
		/// </summary>
		public void Add(string types, ColumnType type) 
		{ 
			Add(types, new ColumnTypeMapping(types, type)); 
		}

        public static ColumnTypeMappingList Instanz
        {
            get
            {
                // The list is created on first access, and later reads return the same instance
                // along with its extended table.
                if (_Instanz == null)
                {
                    _Instanz = new ColumnTypeMappingList();
                }
                return _Instanz;
            }
        }

    }
}
