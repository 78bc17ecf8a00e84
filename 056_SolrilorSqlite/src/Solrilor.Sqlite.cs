/*
 * Provides table storage on a single SQLite file, with one connection guarded by a lock object.
 * Open connects, creating the file on request, and rebuilds a prepared INSERT command for each
 * existing table. InitializeStorage and CreateTable create tables from column definitions and
 * store each table's INSERT command by name. Write fills that command's named parameters and runs
 * it, and the Read overloads return StorageRowSpan objects whose values are wrapped in
 * StorageDataType. BeginBulkWrite and EndBulkWrite bracket writes in one transaction. RowsWritten
 * fires after every RowsWrittenBuffer writes and after a commit, in both cases once the lock is
 * released.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using System.ComponentModel;
using Solrilor.Utils.Collections;
using System.IO;
using System.Data;
using Solrilor.Utils;

namespace Solrilor.Sqlite
{
    /// <summary>
    /// Simple storage access via Sqlite
    /// </summary>
    public class SqliteStorage : IStorage
    {
        /// <summary>
        /// Held around connection use by most members. C# lock is reentrant, so a member that holds
        /// it can still call Read or Write on the same thread without blocking.
        /// </summary>
        private readonly object _lockObj = new object();
        private SQLiteConnection _db;
        /// <summary>
        /// Set only between BeginBulkWrite and EndBulkWrite; null otherwise.
        /// </summary>
        private SQLiteTransaction _transaction;
        /// <summary>
        /// Holds one prepared INSERT per table name, with parameters named "@" plus the column
        /// name. CreateTable, ReadTableStructure and BuildFullTextSearch fill it. Write fails for a
        /// table that has no entry here. The commands belong to this instance and are disposed in
        /// Close and InitializeStorage.
        /// </summary>
        private Dictionary<string, SQLiteCommand> _insertDict = new Dictionary<string, SQLiteCommand>();
        private string _dataBaseFilename;
        /// <summary>
        /// Holds the definitions given to InitializeStorage or CreateTable, which Clear uses to
        /// rebuild tables and reads use to hide autoincrement columns. ReadTableStructure does not
        /// fill it, so after opening an existing file it stays null until one of those methods
        /// runs.
        /// </summary>
        private Dictionary<string, SqlColumnDictionary> _cachedStorageColumnDefinitions;
        /// <summary>
        /// Maps a table name to its autoincrement key column, or to null when the table has none.
        /// GetRowNumbers uses a non-null entry to pick sqlite_sequence over COUNT.
        /// </summary>
        private Dictionary<string, SqlColumn> _cachedPrimaryKeyColumn = new Dictionary<string, SqlColumn>();

        /// <summary>
        /// Creates the storage. The storage is not yet open, use IStorage.Open.
        /// </summary>
        public SqliteStorage(string dataBaseFilename)
        {
            _dataBaseFilename = dataBaseFilename;
        }

        /// <summary>
        /// Number of rows written after which the RowsWritten event is raised
        /// </summary>
        public int RowsWrittenBuffer { get; set; } = 10;


        /// <summary>
        /// Gets whether the storage is open, or remained closed due to error
        /// </summary>
        public bool IsOpen
        {
            get
            {
                lock(_lockObj)
                    return _db != null;
            }
        }


        public event EventHandler<StorageRowSpanEventArgs> RowsWritten;
        /// <summary>
        /// Raised with empty arguments; callers invoke it only after releasing the lock.
        /// </summary>
        protected void RaiseRowsWrittenEvent()
        {
            if (RowsWritten != null)
                RowsWritten(this, new StorageRowSpanEventArgs());
        }

        /// <summary>
        /// Get all created tables
        /// </summary>
        public List<string> Tables
        {
            get
            {
                // Returns the name of every sqlite_master entry. Once an AUTOINCREMENT table
                // exists this includes sqlite_sequence, which ReadTableStructure skips.
                var span = Read("sqlite_master");
                List<string> names = new List<string>();
                foreach (var row in span.Rows)
                    names.Add(row.Data["name"].StringValue);
                return names;
            }
        }

        /// <summary>
        /// Gets whether the table with the given name exists
        /// </summary>
        public bool TableExists(string tableName)
        {
            lock (_lockObj)
            {
                // Looks up sqlite_master by name; the name is bound as a text parameter by the
                // Read overload.
                var span = Read("sqlite_master", "name", tableName);
                return span != null && span.Rows.Count > 0;
            }
        }
    
        /// <summary>
        /// Begins bulk write. In that mode, data is not written directly to disk, but after endBulkWrite is called.
        /// </summary>
        public void BeginBulkWrite()
        {
            lock (_lockObj)
            {
                _cachedWritten = 0;
                // Needs an open connection. The counter is reset so that the next event comes
                // after RowsWrittenBuffer writes inside this transaction.
                _transaction = _db.BeginTransaction();
            }
        }

        /// <summary>
        /// Deletes the DB file, reopens it and recreates the known tables
        /// </summary>
        public void Clear()
        {
            // The order matters. Close commits and disposes the commands before the file is
            // deleted, Open(true) makes a fresh file, and InitializeStorage then recreates the
            // tables from the cached definitions. _insertDict is empty after Close, so no DROP
            // runs. If no definitions were ever cached, InitializeStorage returns at once and the
            // new file stays empty.
            lock (_lockObj)
            {
                // try to delete the file
                this.Close();
                FileHelper.TryToDelete(_dataBaseFilename);

                Open(true);
                InitializeStorage(_cachedStorageColumnDefinitions);
            }
        }

        /// <summary>
        /// A pending bulk transaction is committed before the connection closes. The RowsWritten
        /// raised by EndBulkWrite runs while this lock is still held. When _db is already null, the
        /// connection step is skipped.
        /// </summary>
        public void Close()
        {
            lock (_lockObj)
            {              
                // This will commit if open

                EndBulkWrite();

                foreach(string key in _insertDict.Keys)
                    _insertDict[key].Dispose();
                _insertDict.Clear();

                if(_db != null)
                {
                    _db.Close();
                    _db.Dispose();
                    _db = null;
                }
            }
        }

        private int _cachedWritten = 0; // Number of rows written since call to RaiseRowsWrittenEvent
        /// <summary>
        /// Writes buffered bulk write message to disk, Commits writes if in bulk mode
        /// </summary>
        public void EndBulkWrite()
        {
            // The flag is set under the lock and the event is raised after it is released, so
            // handlers can call back into the storage. The event fires only when a transaction was
            // committed, even one with no rows.
            bool hasDataWritten = false;
            lock (_lockObj)
            {
                _cachedWritten = 0;                
                if(_transaction != null)
                {
                    _transaction.Commit();
                    _transaction.Dispose();
                    _transaction = null;
                    hasDataWritten = true;
                }
            }
            if(hasDataWritten)
                RaiseRowsWrittenEvent();
        }

        /// <summary>
        /// Gets all column names of the table
        /// </summary>
        public List<string> GetColumnNames(string tableName)
        {
            List<string> names = new List<string>();
            lock (_lockObj)
            {
                using (var cmd = new SQLiteCommand("PRAGMA table_info(" + tableName + ")", _db))
                {
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        object id = reader.GetValue(1);
                        names.Add(id.ToString());
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// Gets the number of rows of the table
        /// </summary>
        public int GetRowNumbers(string tableName, string columnName)
        {
            // For a table with an autoincrement key, columnName is ignored and the result is
            // sqlite_sequence's seq, the highest key ever issued. For example, insert five rows
            // and delete two, and this returns 5, not 3; before the first insert it returns 0.
            // Other tables return COUNT(columnName), which counts non-null values of that column,
            // and any failure returns -1.
            lock (_lockObj)
            {
                SqlColumn primaryKeyColum = null;
                if (_cachedPrimaryKeyColumn.ContainsKey(tableName))
                    primaryKeyColum = _cachedPrimaryKeyColumn[tableName];

                if (primaryKeyColum != null)
                {
                    var span = Read("sqlite_sequence", "name", tableName);
                    return (span.Rows.Count > 0 ? span.Rows[0].Data["seq"].IntegerValue : 0);
                }

                // use count to determine the number of rows
                try
                {
                    string sql = "SELECT COUNT(" + columnName + ") FROM '" + tableName + "'";
                    SQLiteCommand cmd = new SQLiteCommand(sql, _db); //ReSharper disable once AssignNullToNotNullAttribute
                    object count = cmd.ExecuteScalar();
                    int n = Convert.ToInt32(count);
                    cmd.Dispose();
                    return n;
                }
                catch (Exception)
                {
                }
                return -1;
            }
        }

        /// <summary>
        /// A null or empty argument changes nothing. The argument itself becomes the cache, so
        /// later CreateTable calls add entries to the caller's dictionary. Every table with a
        /// prepared INSERT is dropped, including full-text tables and tables read from an existing
        /// file, and then each defined table is created. With no open connection the definitions
        /// are only cached, and Open does not create them later.
        /// </summary>
        public void InitializeStorage(Dictionary<string, SqlColumnDictionary> storageColumnDefinitions)
        {
            lock (_lockObj)
            {
                if (storageColumnDefinitions == null)
                    return;
                if (storageColumnDefinitions.Keys.Count == 0)
                    return;

                _cachedStorageColumnDefinitions = storageColumnDefinitions;
                _cachedPrimaryKeyColumn.Clear();

                if (_insertDict.Count > 0 && _db != null)
                {
                    // Delete all created tables
                    foreach (string tableName in _insertDict.Keys)
                    {
                        string command = "DROP TABLE \"" + tableName + "\"";
                        SQLiteCommand cmd = new SQLiteCommand(command, _db);
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                    }
                }
                
                foreach(string key in _insertDict.Keys)
                    _insertDict[key].Dispose();
                _insertDict.Clear();

                if(_db != null)
                {
                    //  Create new tables
                    foreach (string key in storageColumnDefinitions.Keys)
                        CreateTable(key, storageColumnDefinitions[key]);
                }
            }
        }

        /// <summary>
        /// Does nothing without an open connection. The column loop builds three strings: the
        /// CREATE TABLE column list, the INSERT column list and the INSERT parameter list. A column
        /// type other than double, long, string or byte[] throws before CREATE TABLE runs, after
        /// the definitions have already been cached. An existing table name, or a name already in
        /// _insertDict, also throws.
        /// </summary>
        public void CreateTable(string tableName, SqlColumnDictionary columns)
        {
            lock (_lockObj)
            {       
                if(_db != null)
                {                    
                    if (_cachedStorageColumnDefinitions == null)
                        _cachedStorageColumnDefinitions = new Dictionary<string, SqlColumnDictionary>();

                    if(!_cachedStorageColumnDefinitions.ContainsKey(tableName))
                        _cachedStorageColumnDefinitions.Add(tableName, columns);

                    StringBuilder sb_creation = new StringBuilder();
                    StringBuilder sb_columns = new StringBuilder();
                    StringBuilder sb_vars = new StringBuilder();

                    Dictionary<string, object> varDict = new Dictionary<string, object>();

                    // Resets the entry so a table recreated without a key does not keep a stale
                    // key column.
                    CollectionHelper.CreateOrUpdate(_cachedPrimaryKeyColumn, tableName, null);

                    int i = 0;
                    foreach (string columnName in columns.Keys)
                    {
                        SqlColumn col = columns[columnName];

                        Type type = col.DataType;

                        if(!col.UseAutoincrementPrimaryKey)
                            sb_columns.AppendFormat(sb_columns.Length > 0 ? ", {0}" : "{0}", col.Name);

                        if (type == typeof(double))
                        {
                            sb_creation.AppendFormat("{0} DOUBLE", col.Name);
                            // Each parameter starts with a placeholder value of its type, the same
                            // one SqlColumn.DefaultValue gives.
                            varDict.Add(col.Name, (double)0);
                        }
                        else if (type == typeof(long))
                        {
                            if (col.UseAutoincrementPrimaryKey)
                            {
                                // Only a long column can carry the autoincrement flag. It appears
                                // in CREATE TABLE but gets no INSERT parameter, so SQLite assigns
                                // its value.
                                sb_creation.Append(col.Name + " INTEGER PRIMARY KEY AUTOINCREMENT");
                                CollectionHelper.CreateOrUpdate(_cachedPrimaryKeyColumn, tableName, col);
                            }
                            else
                            {
                                sb_creation.AppendFormat("{0} INTEGER", col.Name);
                                varDict.Add(col.Name, 0);
                            }
                        }
                        else if (type == typeof(String))
                        {
                            sb_creation.AppendFormat("{0} TEXT", col.Name);
                            varDict.Add(col.Name, "-");
                        }
                        else if (type == typeof(byte[]))
                        {
                            sb_creation.AppendFormat("{0} BLOB", col.Name);
                            varDict.Add(col.Name, new byte[0]);
                        }
                        else
                            throw new NotImplementedException("This type is not supported at the moment: " + type.ToString());

                        // The INSERT lists take a separator before every column but their first,
                        // so the autoincrement column, left out of them, leaves none behind. For
                        // columns a, b, id(autoincrement) the column list becomes "a, b".
                        if (!col.UseAutoincrementPrimaryKey)
                            sb_vars.AppendFormat(sb_vars.Length > 0 ? ", @{0}" : "@{0}", col.Name);

                        // Every column appears in CREATE TABLE, so here the separator goes between
                        // all of them. For a double column a and an autoincrement id, this gives
                        // "a DOUBLE, id INTEGER PRIMARY KEY AUTOINCREMENT".
                        if (i < columns.Count - 1)
                            sb_creation.Append(", ");
                        i++;
                    }

                    // create the command
                    string creationString = "CREATE TABLE \"" + tableName + "\" (" + sb_creation.ToString() + ")";
                    SQLiteCommand cmd = new SQLiteCommand(creationString, _db);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    // prepare the insert command once, then used that in Write
                    string insertCMDString = "INSERT INTO \"" + tableName + "\" (" + sb_columns.ToString() + ") values(" + sb_vars.ToString() + ")";
                    // The command is prepared once per table and binds one parameter per entry in
                    // varDict, which leaves out the autoincrement column.
                    SQLiteCommand insertCMD = new SQLiteCommand(insertCMDString, _db);
                    // but bind all needed parameters          
                    foreach (string columnName in varDict.Keys)
                    {
                        string varName = "@" + columnName;
                        insertCMD.Parameters.AddWithValue(varName, varDict[columnName]);
                    }
                    // and save to dict         
                    _insertDict.Add(tableName, insertCMD);
                }
            }
        }

        /// <summary>
        /// The file is created only when it is missing and create is true. Both operands of &amp;
        /// are always evaluated, but the result matches &amp;&amp;. Any exception, including one
        /// from ReadTableStructure, is swallowed and reported as false.
        /// </summary>
        public bool Open(bool create)
        {
            lock (_lockObj)
            {
                try
                {
                    if (!File.Exists(_dataBaseFilename) & create)
                    {
                        SQLiteConnection.CreateFile(_dataBaseFilename);
                    }
                    // With Journal Mode=Off, SQLite keeps no rollback journal for this connection,
                    // and that includes bulk-write transactions.
                    _db = new SQLiteConnection("Data Source=" + _dataBaseFilename + ";Version=3;Cache Size=32768;Journal Mode=Off;Synchronous=NORMAL;");
                    _db.Open();

                    // Restores the INSERT commands for tables already in the file; a new file has
                    // none.
                    ReadTableStructure();
                    
                    return true;
                }
                catch (Exception)
                {
                }

                return false;
            }           
        }

        /// <summary>
        /// Rebuilds ColumnDefinitions when the instance is based on an existing DB file.
        /// </summary>
        private void ReadTableStructure()
        {
            // Runs under the lock that Open holds. It rebuilds only the INSERT commands and key
            // entries, not _cachedStorageColumnDefinitions.
            _insertDict.Clear();
            _cachedPrimaryKeyColumn.Clear();

            // Read the table names
            foreach (string tableName in Tables)
            {
                if (tableName.Equals("sqlite_sequence", StringComparison.OrdinalIgnoreCase))
                    continue;

                CollectionHelper.CreateOrUpdate(_cachedPrimaryKeyColumn, tableName, null);
                
                StringBuilder sb_columns = new StringBuilder();
                StringBuilder sb_vars = new StringBuilder();
                List<SqlColumn> columns = ReadColumnDefinitions(tableName);

                // Collect the column and variable names for the insert command.
                Dictionary<string, object> varDict = new Dictionary<string, object>();
                for (int i = 0; i < columns.Count; i++)
                {
                    SqlColumn col = columns[i];
                    if (col.UseAutoincrementPrimaryKey)
                    {
                        CollectionHelper.CreateOrUpdate(_cachedPrimaryKeyColumn, tableName, col);
                        continue;
                    }

                    // A separator goes before every listed column but the first, so a skipped
                    // autoincrement key, wherever it stands, leaves none behind.
                    sb_columns.AppendFormat(sb_columns.Length > 0 ? ", {0}" : "{0}", col.Name);
                    sb_vars.AppendFormat(sb_vars.Length > 0 ? ", @{0}" : "@{0}", col.Name);
                    // DefaultValue throws for a reported type other than string, long, double or
                    // byte[]. Open catches that and returns false.
                    varDict.Add(col.Name, col.DefaultValue);
                }

                // Create the command and bind it to this connection
                string insertCMDString = "INSERT INTO '" + tableName + "' (" + sb_columns.ToString() + ") values(" + sb_vars.ToString() + ")";
                SQLiteCommand insertCMD = new SQLiteCommand(insertCMDString, _db);

                // But bind all needed paramters  
                foreach (string columnName in varDict.Keys)
                {
                    string varName = "@" + columnName;
                    insertCMD.Parameters.AddWithValue(varName, varDict[columnName]);
                }
                _insertDict.Add(tableName, insertCMD);
            }
        }

        /// <summary>
        /// Retrieves the column definitions (name and type) of a table.
        /// </summary>
        private List<SqlColumn> ReadColumnDefinitions(string tableName)
        {
            List<SqlColumn> cols = new List<SqlColumn>();
            string cmd = "SELECT * FROM '" + tableName + "' LIMIT 1";
            using (SQLiteCommand command = new SQLiteCommand(cmd, _db)) //ReSharper disable once AssignNullToNotNullAttribute
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    var tblInfo = reader.GetSchemaTable();
                    foreach (DataRow row in tblInfo.Rows)
                    {
                        string name = row["ColumnName"].ToString();
                        bool autoIncrement = (bool)row["IsAutoIncrement"];
                        Type type = (Type)row["DataType"];
                        // The autoincrement constructor fixes the type to long, whatever DataType
                        // reported.
                        if (autoIncrement)
                            cols.Add(new SqlColumn(name, autoIncrement));
                        else
                            cols.Add(new SqlColumn(name, type));
                    }
                }

            }
            return cols;
        }

        // -- Read ------------------------------
        
        public IStorageRowSpan Read(string tableName)
        {
            lock (_lockObj)
            {
                string sql = "SELECT * FROM '" + tableName + "'";
                return Read(tableName, sql);
            }
        }

        /// <summary>
        /// Selects by column value, not by position. BETWEEN includes both ends, so 3 and 5 return
        /// the rows whose column value is 3, 4 or 5.
        /// </summary>
        public IStorageRowSpan Read(string tableName, string columnName, int startRow, int endRow)
        {
            lock (_lockObj)
            {
                string sql = string.Format("SELECT * FROM '{0}' WHERE {1} BETWEEN {2} AND {3}", tableName, columnName, startRow, endRow);
                return Read(tableName, sql);
            }
        }

        public IStorageRowSpan Read(string tableName, string columnName, object whereValue)
        {
            lock (_lockObj)
            {
                string sql = "SELECT * FROM '" + tableName + "' WHERE " + columnName + "=@whereValue";
                // whereValue is turned into text, and a null whereValue throws. Numeric columns
                // still match, because SQLite applies the column's numeric affinity to the text
                // parameter before comparing.
                return ReadWithParameters(tableName, sql, new SQLiteParameter("@whereValue", whereValue.ToString()));
            }
        }

        public IStorageRowSpan Read(string tableName, string sql)
        {
            // The caller supplies the full SQL. tableName only labels the span and chooses which
            // cached definitions hide autoincrement columns.
            return ReadWithParameters(tableName, sql);
        }

        /// <summary>
        /// No matching rows gives a span with zero rows, not null. SQL NULL arrives as DBNull
        /// inside StorageDataType. Autoincrement columns are hidden only when definitions for this
        /// table are cached; after opening an existing file without InitializeStorage, they are
        /// returned like any other column.
        /// </summary>
        private IStorageRowSpan ReadWithParameters(string tableName, string sql, params SQLiteParameter[] parameters)
        {
            lock (_lockObj)
            {
                StorageRowSpan span = new StorageRowSpan(tableName);

                // Read the rows
                using (SQLiteCommand cmd = new SQLiteCommand(sql, _db)) //ReSharper disable once AssignNullToNotNullAttribute
                {
                    cmd.Parameters.AddRange(parameters);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            StorageRow row = new StorageRow(tableName);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                // Check whether the column is autoincrement
                                string columnName = reader.GetName(i);
                                SqlColumn col = null;
                                if (_cachedStorageColumnDefinitions != null)
                                {
                                    if (_cachedStorageColumnDefinitions.ContainsKey(tableName))
                                    {
                                        SqlColumnDictionary columns = _cachedStorageColumnDefinitions[tableName];
                                        if (columns.ContainsKey(columnName))
                                            col = columns[columnName];
                                    }
                                }

                                // only add values that are not autoincrement, this will be read to run the cmd, but not returned to not
                                // confuse the user.
                                if (col != null && col.UseAutoincrementPrimaryKey)
                                    continue;

                                object val = reader[i];
                                // SqlDataDictionary.Add throws on a duplicate name, and names are
                                // compared case-insensitively. A result with two columns named a
                                // and A therefore fails.
                                row.Data.Add(columnName, new StorageDataType(val));
                            }
                            span.Rows.Add(row);
                        }
                    }
                }
                return span;
            }

        }
     
        /// <summary>
        /// rowIdx is a position in SQLite's unordered SELECT output, and colIdx counts every
        /// column, including autoincrement ones that Read would hide. (T)val is an unboxing cast,
        /// so T must be the exact stored type: an INTEGER column read as int throws
        /// InvalidCastException because the value is a long. A rowIdx past the end returns
        /// default(T).
        /// </summary>
        public T ReadValue<T> (string tableName, int rowIdx, int colIdx)
        {
            T retValue = default(T);
            lock (_lockObj)
            {
                string sql = String.Format("SELECT * FROM '{0}' LIMIT 1 OFFSET {1}", tableName, rowIdx);

                // Read the rows
                using (SQLiteCommand cmd = new SQLiteCommand(sql, _db)) //ReSharper disable once AssignNullToNotNullAttribute
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            object val = reader[colIdx];
                            retValue = (T)val;
                        }
                    }
                }
                return retValue;
            }
        }

        /// <summary>
        /// Same as the index overload, but the column is looked up by name; the same exact-type
        /// cast rule applies.
        /// </summary>
        public T ReadValue<T>(string tableName, int rowIdx, string columnName)
        {
            T retValue = default(T);
            lock (_lockObj)
            {
                string sql = String.Format("SELECT * FROM '{0}' LIMIT 1 OFFSET {1}", tableName, rowIdx);

                // Read the rows
                using (SQLiteCommand cmd = new SQLiteCommand(sql, _db)) //ReSharper disable once AssignNullToNotNullAttribute
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {                              
                        if (reader.Read())
                        {                            
                            object val = reader[columnName];
                            retValue = (T)val;
                        }
                    }
                }
                return retValue;
            }
        }
        
        // -- Write ------------------------------
        public void Write(string tableName, SqlDataDictionary data)
        {   
            // Only parameters named in data are changed. Any column left out keeps the value from
            // the previous Write to this table, starting from the placeholder defaults. A table
            // without a prepared INSERT makes the dictionary lookup throw.
            bool hasDataWritten = false;
            lock(_lockObj){        
                                       
                SQLiteCommand insert = _insertDict[tableName];

                foreach(string columnName in data.Keys)
                {
                    StorageDataType val = data[columnName];

                    // Find the variable that should be updated
                    string valName = "@" + columnName;
                    insert.Parameters[valName].Value = val.Value;
                }

                // Check whether to notify listeners
                _cachedWritten++;
                if (_cachedWritten >= RowsWrittenBuffer)
                {
                    hasDataWritten = true;
                    _cachedWritten = 0;
                }

                // If a bulk transaction is open, this runs inside it, because the command uses the
                // same connection.
                insert.ExecuteNonQuery();
            }

            // Let event handlers know that data was written
            if(hasDataWritten)
                RaiseRowsWrittenEvent();
        }

        /// <summary>
        /// The existence check, the UPDATE and the insert are separate steps, not one locked unit.
        /// The UPDATE changes every row matching whereValue and only the columns in data. Only the
        /// insert branch counts toward RowsWritten.
        /// </summary>
        public void WriteOrUpdate(string tableName, string columnName, string whereValue, SqlDataDictionary data) 
        {
            var span = Read(tableName, columnName, whereValue);
            if(span != null && span.Rows.Count > 0)
            {
                // Update
                using(SQLiteCommand cmd = new SQLiteCommand(_db))
                {
                    StringBuilder sb_columns = new StringBuilder();
                    int i = 0;
                    foreach(string key in data.Keys)
                    {                        
                        sb_columns.Append(key + "=@" + key);
                        // For keys a and b, the SET clause becomes "a=@a,b=@b".
                        if(i < data.Keys.Count -1)
                            sb_columns.Append(",");
                        i++;
                    }
                    cmd.CommandText = "UPDATE '" + tableName + "' SET " + sb_columns.ToString() + " WHERE " + columnName + "=@whereValueParam";

                    // But bind all needed paramters  
                    foreach (string key in data.Keys)
                    {
                        string varName = "@" + key;
                        cmd.Parameters.AddWithValue(varName, data[key].Value);
                    }
                    cmd.Parameters.AddWithValue("@whereValueParam", whereValue);

                    cmd.ExecuteNonQuery();
                }
            }
            else
            {
                // Insert
                Write(tableName, data);
            }
        }

        /// <summary>
        /// Convert.ToString turns a null whereValue into an empty string, where Read would throw.
        /// The number of deleted rows is discarded, and deletions do not count toward RowsWritten.
        /// </summary>
        public void Remove(string tableName, string columnName, object whereValue)
        {
            using(SQLiteCommand cmd = new SQLiteCommand(_db))
            {
                cmd.CommandText = string.Format("DELETE FROM '{0}' WHERE {1}=@whereValue", tableName, columnName);
                cmd.Parameters.AddWithValue("@whereValue", Convert.ToString(whereValue));
                int count = cmd.ExecuteNonQuery();
            }
        }

        // -- FTS --------------------
        public void BuildFullTextSearch(string tableName, string searchTableName, params string[] columns)
        {
            // Creates an FTS5 virtual table over the given columns and registers its INSERT under
            // searchTableName. It then copies the source rows through Write, so the copies count
            // toward RowsWritten. An existing searchTableName makes CREATE throw.
            List<IStorageRow> writeData;
            using (SQLiteCommand cmd = new SQLiteCommand(_db))
            {         
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < columns.Length; i++)
                {
                    var col = columns[i];
                    sb.Append(col);
                    if (i < columns.Length - 1)
                        sb.Append(",");
                }

                // Create Search Table
                cmd.CommandText = "CREATE VIRTUAL TABLE " + searchTableName + " USING FTS5(" + sb.ToString() + ")";
                int count = cmd.ExecuteNonQuery();

                // Prepare the insert of the search table, Write looks it up by name
                SQLiteCommand insertCMD = new SQLiteCommand("INSERT INTO " + searchTableName + " (" + sb.ToString() + ") values(@" + string.Join(", @", columns) + ")", _db);
                foreach (var col in columns)
                    insertCMD.Parameters.AddWithValue("@" + col, "-");
                // Once registered, the search table is treated like the others: Close disposes its
                // command, and InitializeStorage drops it.
                _insertDict.Add(searchTableName, insertCMD);

                // Insert data from source table.               
                var source = Read(tableName);

                // Rows from Read lack the autoincrement column only when the source table's
                // definitions are cached; otherwise the key is read too and left out below.
                writeData = source.Rows;

            }

            // Only the columns of the search table are copied, since Write sets parameters by
            // name and throws on any other column.
            foreach(var row in writeData)
            {
                var data = new SqlDataDictionary();
                // A column missing from a source row keeps the value from the previous copied row,
                // or "-" for the first row.
                foreach (var col in columns)
                    if (row.Data.ContainsKey(col))
                        data[col] = row.Data[col];
                Write(searchTableName, data);
            }
        }

        public IStorageRowSpan Search(string searchTableName, string text)
        {
            // In FTS5, using the table name as the left operand of MATCH searches every column.
            // text is parsed as an FTS5 query expression.
            string sql = "SELECT * FROM '" + searchTableName + "' WHERE \"" + searchTableName + "\" MATCH @text";
            return ReadWithParameters(searchTableName, sql, new SQLiteParameter("@text", text));
        }

    }
}
