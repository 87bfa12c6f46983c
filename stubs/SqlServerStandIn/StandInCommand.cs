// Stand-in for SQL Server (not the real server, and no T-SQL engine): a command that maps the few
// T-SQL spellings SQLite lacks and runs SELECT, INSERT, UPDATE and DELETE on SQLite for real.
// Every other statement (CREATE, ALTER, DROP, EXEC, SET, IF ...) is accepted, recorded in
// NotApplied and not applied, and reports -1 rows as SQL Server does for DDL.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class StandInCommand : DbCommand
    {
        /// <summary>
        /// The statements that were accepted and not applied, in the order they came.
        /// </summary>
        public static readonly List<string> NotApplied = new List<string>();

        private SqliteCommand _inner;
        private string _commandText = "";

        public StandInCommand(SqliteCommand inner)
        {
            _inner = inner;
        }

        public override string CommandText
        {
            get { return _commandText; }
            set { _commandText = value ?? ""; }
        }

        public override int CommandTimeout
        {
            get { return _inner.CommandTimeout; }
            set { _inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return _inner.CommandType; }
            set { _inner.CommandType = value; }
        }

        public override bool DesignTimeVisible
        {
            get { return _inner.DesignTimeVisible; }
            set { _inner.DesignTimeVisible = value; }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return _inner.UpdatedRowSource; }
            set { _inner.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return _inner.Connection; }
            set { _inner.Connection = (SqliteConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _inner.Parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return _inner.Transaction; }
            set { _inner.Transaction = (SqliteTransaction)value; }
        }

        public override void Cancel()
        {
            _inner.Cancel();
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return _inner.CreateParameter();
        }

        /// <summary>
        /// SELECT, INSERT, UPDATE and DELETE (after leading comments) are applied; nothing else.
        /// </summary>
        private bool IsApplied
        {
            get { return Regex.IsMatch(_commandText, @"^\s*(--[^\n]*\n\s*)*(SELECT|INSERT|UPDATE|DELETE)\b", RegexOptions.IgnoreCase); }
        }

        /// <summary>
        /// INFORMATION_SCHEMA.X and sys.x become the tables INFORMATION_SCHEMA_X and sys_x, dbo
        /// qualifiers go, N'..' becomes '..' and + beside a string literal becomes ||.
        /// </summary>
        public static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.(\w+)", "INFORMATION_SCHEMA_$1", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bsys\.(\w+)", "sys_$1", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(\[dbo\]|\bdbo)\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bN'", "'");
            sql = Regex.Replace(sql, @"'\s*\+|\+\s*'", m => m.Value.Replace("+", "||"));
            return sql;
        }

        public override int ExecuteNonQuery()
        {
            if (!IsApplied)
            {
                NotApplied.Add(_commandText);
                return -1;
            }
            _inner.CommandText = Translate(_commandText);
            return _inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
            {
                return reader.Read() ? reader.GetValue(0) : null;
            }
        }

        /// <summary>
        /// Reads the whole result and hands it on with the .NET types that SQL Server gives for
        /// the declared column types; a computed column gets the type of its values, with
        /// integers as Int32.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            DataTable result = new DataTable();
            if (!IsApplied)
            {
                NotApplied.Add(_commandText);
                return result.CreateDataReader();
            }
            _inner.CommandText = Translate(_commandText);
            List<object[]> rows = new List<object[]>();
            using (SqliteDataReader reader = _inner.ExecuteReader())
            {
                Type[] types = new Type[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    types[i] = ServerType(reader.GetDataTypeName(i));
                }
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(values);
                }
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    if (types[i] == null) types[i] = ValueType(rows, i);
                    result.Columns.Add(reader.GetName(i), types[i]);
                }
            }
            foreach (object[] values in rows)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] != DBNull.Value) values[i] = Convert.ChangeType(values[i], result.Columns[i].DataType, CultureInfo.InvariantCulture);
                }
                result.Rows.Add(values);
            }
            return result.CreateDataReader();
        }

        /// <summary>
        /// The .NET type of a declared SQL Server column type; null for a type that SQL Server
        /// does not have, as SQLite reports for computed columns.
        /// </summary>
        private static Type ServerType(string declared)
        {
            switch (declared.Split('(')[0].Trim().ToLowerInvariant())
            {
                case "int": return typeof(int);
                case "bigint": return typeof(long);
                case "smallint": return typeof(short);
                case "tinyint": return typeof(byte);
                case "bit": return typeof(bool);
                case "decimal": case "numeric": case "money": return typeof(decimal);
                case "float": return typeof(double);
                case "datetime": case "datetime2": case "date": return typeof(DateTime);
                case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "sysname": return typeof(string);
                default: return null;
            }
        }

        private static Type ValueType(List<object[]> rows, int column)
        {
            foreach (object[] values in rows)
            {
                if (values[column] is long) return typeof(int);
                if (values[column] != DBNull.Value) return values[column].GetType();
            }
            return typeof(string);
        }
    }
}
