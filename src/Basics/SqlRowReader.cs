/*
 * Runs a cursor's query once and copies the whole result into memory: the column names and types
 * first, then one SqlRow per result row. Callers then enumerate the cached rows or build a DataSet
 * from them, with no reader left open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Zalvalin.Basics
{
    /// <summary>
    /// All rows of a query, read at once when the reader is created.
    /// </summary>
    public class SqlRowReader : IEnumerable<SqlRow>, IDisposable
    {
        private List<SqlRow> _rows = new List<SqlRow>();
        /// <summary>
        /// _names and _types run in parallel, one entry per result column in reader order;
        /// GetDataSet pairs them by index.
        /// </summary>
        private List<string> _names = new List<string>();
        private List<Type> _types = new List<Type>();

        /// <summary>
        /// Has no columns and no rows, so enumerating yields nothing and GetDataSet builds a table
        /// without columns.
        /// </summary>
        public SqlRowReader()
        {
        }

        public SqlRowReader(SqlCursor cursor)
        {
            // The reader is closed before the constructor returns, which frees the connection for
            // the next command.
            using (DbDataReader reader = cursor.ExecuteReader())
            {
                // Names and types are taken even when the query returns no rows.
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    _names.Add(reader.GetName(i));
                    _types.Add(reader.GetFieldType(i));
                }
                while (reader.Read())
                {
                    SqlRow row = new SqlRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // SqlRow ignores case in keys, so of two columns whose names differ only
                        // in case, the later value wins.
                        row[_names[i]] = reader.GetValue(i);
                    }
                    _rows.Add(row);
                }
            }
        }

        /// <summary>
        /// The rows as a DataSet with one table of the given name; its columns keep the types of
        /// the query's columns.
        /// </summary>
        public DataSet GetDataSet(string name)
        {
            DataSet dataSet = new DataSet();
            DataTable table = dataSet.Tables.Add(name);
            for (int i = 0; i < _names.Count; i++)
            {
                table.Columns.Add(_names[i], _types[i]);
            }
            foreach (SqlRow row in _rows)
            {
                DataRow dataRow = table.NewRow();
                foreach (string column in _names)
                {
                    dataRow[column] = row[column];
                }
                table.Rows.Add(dataRow);
            }
            return dataSet;
        }

        public IEnumerator<SqlRow> GetEnumerator()
        {
            return _rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            // Only drops the cached rows.
            _rows.Clear();
        }
    }
}
