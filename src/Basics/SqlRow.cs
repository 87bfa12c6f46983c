using System;
using System.Collections.Generic;

namespace Zalvalin.Basics
{
    /// <summary>
    /// One result row, its values by column name; names ignore case. The typed getters convert
    /// the value, and give null, 0 or false for null and DBNull.
    /// </summary>
    public class SqlRow : Dictionary<string, object>
    {
        public SqlRow()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// True when the column is missing or holds null.
        /// </summary>
        public bool IsNullSilent(string name)
        {
            object value;
            return !TryGetValue(name, out value) || IsNull(value);
        }

        private static bool IsNull(object value)
        {
            return value == null || DBNull.Value.Equals(value);
        }

        public string GetString(string name)
        {
            object value = this[name];
            return IsNull(value) ? null : Convert.ToString(value);
        }

        public int GetInt32(string name)
        {
            object value = this[name];
            return IsNull(value) ? 0 : Convert.ToInt32(value);
        }

        public short GetInt16(string name)
        {
            object value = this[name];
            return IsNull(value) ? (short)0 : Convert.ToInt16(value);
        }

        public byte GetByte(string name)
        {
            object value = this[name];
            return IsNull(value) ? (byte)0 : Convert.ToByte(value);
        }

        public bool GetBoolean(string name)
        {
            object value = this[name];
            return IsNull(value) ? false : Convert.ToBoolean(value);
        }
    }
}
