// Stand-in for the Jet OLE DB engine (Microsoft.Jet.OLEDB.4.0) reached through System.Data.OleDb,
// which Mono lacks: it declares the System.Data.OleDb types and members DataFilter.cs calls and hands
// the work to SQLite through Mono.Data.Sqlite. Compiled into the add-in, these types take precedence
// over System.Data's (warning CS0436). The SyncLog.mdb they open is an SQLite database (SyncLog.sql).
namespace System.Data.OleDb
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using Mono.Data.Sqlite;

    /// <summary>
    /// The OLE DB parameter types the add-in names (values as in System.Data).
    /// </summary>
    public enum OleDbType
    {
        SmallInt = 2,
        Char = 129
    }

    /// <summary>
    /// An error reported by the database; SQLite's errors reach the caller as this type.
    /// </summary>
    public sealed class OleDbException : DbException
    {
        internal OleDbException(SqliteException inner) : base(inner.Message, inner)
        {
        }
    }

    /// <summary>
    /// A connection to a SyncLog database. Of the connection string it takes the Data Source (the
    /// file path); Provider and Jet OLEDB settings are ignored.
    /// </summary>
    public sealed class OleDbConnection
    {
        private string m_connectionString = "";
        private SqliteConnection m_connection;

        public string ConnectionString
        {
            get { return m_connectionString; }
            set { m_connectionString = value ?? ""; }
        }

        public ConnectionState State
        {
            get { return m_connection == null ? ConnectionState.Closed : m_connection.State; }
        }

        internal SqliteConnection SqliteConnection
        {
            get { return m_connection; }
        }

        public void Open()
        {
            if (m_connection != null)
            {
                throw new InvalidOperationException("The connection is already open.");
            }

            // Jet opens an existing file only; SQLite would create an empty one
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = getDataSource();
            builder.FailIfMissing = true;

            SqliteConnection connection = new SqliteConnection(builder.ToString());
            try
            {
                connection.Open();
            }
            catch (SqliteException ex)
            {
                connection.Dispose();
                throw new OleDbException(ex);
            }
            m_connection = connection;
        }

        public OleDbTransaction BeginTransaction()
        {
            if (m_connection == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            try
            {
                return new OleDbTransaction(this, m_connection.BeginTransaction());
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex);
            }
        }

        /// <summary>
        /// Closes the connection; a transaction still pending is rolled back.
        /// </summary>
        public void Close()
        {
            if (m_connection != null)
            {
                m_connection.Dispose();
                m_connection = null;
            }
        }

        private string getDataSource()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = m_connectionString;
            object dataSource;
            if (!builder.TryGetValue("Data Source", out dataSource) || String.IsNullOrEmpty((string)dataSource))
            {
                throw new InvalidOperationException("The connection string names no Data Source.");
            }

            // The add-in builds Windows paths; SQLite opens the file itself, past Mono's path mapping
            string path = (string)dataSource;
            if (Path.DirectorySeparatorChar != '\\')
            {
                path = path.Replace('\\', Path.DirectorySeparatorChar);
            }
            return path;
        }
    }

    public sealed class OleDbTransaction
    {
        private OleDbConnection m_connection;
        private SqliteTransaction m_transaction;

        internal OleDbTransaction(OleDbConnection connection, SqliteTransaction transaction)
        {
            m_connection = connection;
            m_transaction = transaction;
        }

        /// <summary>
        /// The connection while the transaction is pending, null once it has ended.
        /// </summary>
        public OleDbConnection Connection
        {
            get { return m_transaction.Connection != null ? m_connection : null; }
        }

        internal SqliteTransaction SqliteTransaction
        {
            get { return m_transaction; }
        }

        public void Commit()
        {
            try
            {
                m_transaction.Commit();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex);
            }
        }

        public void Rollback()
        {
            try
            {
                m_transaction.Rollback();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex);
            }
        }
    }

    /// <summary>
    /// A command with positional ("?") parameters, run as given.
    /// </summary>
    public sealed class OleDbCommand
    {
        private SqliteCommand m_command;
        private OleDbConnection m_connection;
        private OleDbParameterCollection m_parameters;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            m_command = new SqliteCommand(cmdText);
            m_connection = connection;
            m_parameters = new OleDbParameterCollection(m_command);
        }

        public CommandType CommandType
        {
            get { return m_command.CommandType; }
            set { m_command.CommandType = value; }
        }

        public OleDbTransaction Transaction { get; set; }

        public OleDbParameterCollection Parameters
        {
            get { return m_parameters; }
        }

        public void Prepare()
        {
            try
            {
                bind();
                m_command.Prepare();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex);
            }
        }

        public int ExecuteNonQuery()
        {
            try
            {
                bind();
                return m_command.ExecuteNonQuery();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex);
            }
        }

        /// <summary>
        /// The first column of the first row, or null when there is no row.
        /// </summary>
        public object ExecuteScalar()
        {
            try
            {
                bind();
                return m_command.ExecuteScalar();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex);
            }
        }

        public OleDbDataReader ExecuteReader()
        {
            try
            {
                bind();
                return new OleDbDataReader(m_command.ExecuteReader());
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex);
            }
        }

        /// <summary>
        /// Hands connection, transaction and parameter values to the SQLite command.
        /// </summary>
        private void bind()
        {
            if (m_connection == null || m_connection.SqliteConnection == null)
            {
                throw new InvalidOperationException("The command's connection is not open.");
            }
            if (m_command.Connection != m_connection.SqliteConnection)
            {
                m_command.Connection = m_connection.SqliteConnection;
            }
            m_command.Transaction = Transaction != null ? Transaction.SqliteTransaction : null;
            m_parameters.bind();
        }
    }

    public sealed class OleDbParameterCollection
    {
        private SqliteCommand m_command;
        private List<OleDbParameter> m_parameters = new List<OleDbParameter>();

        internal OleDbParameterCollection(SqliteCommand command)
        {
            m_command = command;
        }

        public OleDbParameter this[int index]
        {
            get { return m_parameters[index]; }
        }

        public OleDbParameter Add(OleDbParameter value)
        {
            m_parameters.Add(value);
            m_command.Parameters.Add(value.SqliteParameter);
            return value;
        }

        internal void bind()
        {
            foreach (OleDbParameter parameter in m_parameters)
            {
                parameter.bind();
            }
        }
    }

    /// <summary>
    /// A positional parameter; its name is not used in the SQL.
    /// </summary>
    public sealed class OleDbParameter
    {
        private SqliteParameter m_parameter = new SqliteParameter();
        private int m_size;
        private object m_value;

        public OleDbParameter(string name, OleDbType dataType)
        {
            m_parameter.DbType = dataType == OleDbType.SmallInt ? DbType.Int16 : DbType.AnsiStringFixedLength;
        }

        /// <summary>
        /// The most characters of a string value sent to the database.
        /// </summary>
        public int Size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        public object Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        internal SqliteParameter SqliteParameter
        {
            get { return m_parameter; }
        }

        internal void bind()
        {
            string text = m_value as string;
            if (text != null && m_size > 0 && text.Length > m_size)
            {
                m_parameter.Value = text.Substring(0, m_size);
            }
            else
            {
                m_parameter.Value = m_value ?? DBNull.Value;
            }
        }
    }

    public sealed class OleDbDataReader
    {
        private SqliteDataReader m_reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            m_reader = reader;
        }

        public int GetOrdinal(string name)
        {
            return m_reader.GetOrdinal(name);
        }

        public bool Read()
        {
            try
            {
                return m_reader.Read();
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex);
            }
        }

        public short GetInt16(int ordinal)
        {
            return m_reader.GetInt16(ordinal);
        }

        public string GetString(int ordinal)
        {
            return m_reader.GetString(ordinal);
        }

        public void Close()
        {
            m_reader.Close();
        }
    }
}
