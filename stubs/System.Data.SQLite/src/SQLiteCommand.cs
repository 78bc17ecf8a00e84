// Stand-in for System.Data.SQLite's SQLiteCommand, its parameters and SQLiteDataReader (the served
// package has no Linux engine for net48 and no FTS5): hands on to Mono.Data.Sqlite.
using System;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    /// <summary>An SQL statement on a connection.</summary>
    public class SQLiteCommand : IDisposable
    {
        private readonly SqliteCommand _inner;

        public SQLiteCommand(SQLiteConnection connection)
            : this(null, connection)
        {
        }

        public SQLiteCommand(string commandText, SQLiteConnection connection)
        {
            _inner = new SqliteCommand(commandText, connection.Inner);
            Parameters = new SQLiteParameterCollection(_inner.Parameters);
        }

        public string CommandText
        {
            get { return _inner.CommandText; }
            set { _inner.CommandText = value; }
        }

        public SQLiteParameterCollection Parameters { get; }

        public SQLiteDataReader ExecuteReader()
        {
            return new SQLiteDataReader(_inner.ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            return _inner.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return _inner.ExecuteScalar();
        }

        public void Dispose()
        {
            _inner.Dispose();
        }
    }

    /// <summary>A named parameter of a command.</summary>
    public class SQLiteParameter
    {
        internal readonly SqliteParameter Inner;

        public SQLiteParameter(string parameterName, object value)
            : this(new SqliteParameter(parameterName, value))
        {
        }

        internal SQLiteParameter(SqliteParameter inner)
        {
            Inner = inner;
        }

        public object Value
        {
            get { return Inner.Value; }
            set { Inner.Value = value; }
        }
    }

    /// <summary>The parameters of a command.</summary>
    public class SQLiteParameterCollection
    {
        private readonly SqliteParameterCollection _inner;

        internal SQLiteParameterCollection(SqliteParameterCollection inner)
        {
            _inner = inner;
        }

        public SQLiteParameter this[string parameterName] => new SQLiteParameter(_inner[parameterName]);

        public SQLiteParameter AddWithValue(string parameterName, object value)
        {
            return new SQLiteParameter(_inner.AddWithValue(parameterName, value));
        }

        public void AddRange(SQLiteParameter[] values)
        {
            foreach (var value in values)
                _inner.Add(value.Inner);
        }
    }

    /// <summary>Reads the rows a command returns.</summary>
    public class SQLiteDataReader : IDisposable
    {
        private readonly SqliteDataReader _inner;

        internal SQLiteDataReader(SqliteDataReader inner)
        {
            _inner = inner;
        }

        public int FieldCount => _inner.FieldCount;

        public object this[int i] => _inner[i];

        public object this[string name] => _inner[name];

        public bool Read()
        {
            return _inner.Read();
        }

        public object GetValue(int i)
        {
            return _inner.GetValue(i);
        }

        public string GetName(int i)
        {
            return _inner.GetName(i);
        }

        public DataTable GetSchemaTable()
        {
            return _inner.GetSchemaTable();
        }

        public void Dispose()
        {
            _inner.Dispose();
        }
    }
}
