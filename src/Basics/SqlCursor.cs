using System;
using System.Data.Common;

namespace Zalvalin.Basics
{
    /// <summary>
    /// One SQL command with its named parameters.
    /// </summary>
    public class SqlCursor : IDisposable
    {
        private DbCommand _command;

        public SqlCursor(DbCommand command)
        {
            _command = command;
        }

        public string CommandText
        {
            get { return _command.CommandText; }
            set { _command.CommandText = value; }
        }

        /// <summary>
        /// Seconds until the command is given up.
        /// </summary>
        public int CommandTimeout
        {
            get { return _command.CommandTimeout; }
            set { _command.CommandTimeout = value; }
        }

        public int ExecuteNonQuery()
        {
            return _command.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return _command.ExecuteScalar();
        }

        internal DbDataReader ExecuteReader()
        {
            return _command.ExecuteReader();
        }

        /// <summary>
        /// Adds a parameter without a value (NULL), to be set later by AddWithValue.
        /// </summary>
        public void Add(string name)
        {
            DbParameter parameter = _command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = DBNull.Value;
            _command.Parameters.Add(parameter);
        }

        /// <summary>
        /// Sets the value of the named parameter, adding the parameter when it is not there yet.
        /// </summary>
        public void AddWithValue(string name, object value)
        {
            if (!_command.Parameters.Contains(name)) Add(name);
            _command.Parameters[name].Value = value ?? DBNull.Value;
        }

        public void Dispose()
        {
            _command.Dispose();
        }
    }
}
