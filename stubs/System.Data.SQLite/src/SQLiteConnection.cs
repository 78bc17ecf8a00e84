// Stand-in for System.Data.SQLite's SQLiteConnection and SQLiteTransaction (the served package has
// no Linux engine for net48 and no FTS5): hands on to Mono.Data.Sqlite, which uses the system's
// libsqlite3.
using System;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    /// <summary>A connection to one SQLite database file.</summary>
    public class SQLiteConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public SQLiteConnection(string connectionString)
        {
            Inner = new SqliteConnection(connectionString);
        }

        /// <summary>Creates (or empties) a database file.</summary>
        public static void CreateFile(string databaseFileName)
        {
            SqliteConnection.CreateFile(databaseFileName);
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public SQLiteTransaction BeginTransaction()
        {
            return new SQLiteTransaction(Inner.BeginTransaction());
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    /// <summary>A transaction on a connection.</summary>
    public class SQLiteTransaction : IDisposable
    {
        private readonly SqliteTransaction _inner;

        internal SQLiteTransaction(SqliteTransaction inner)
        {
            _inner = inner;
        }

        public void Commit()
        {
            _inner.Commit();
        }

        public void Dispose()
        {
            _inner.Dispose();
        }
    }
}
