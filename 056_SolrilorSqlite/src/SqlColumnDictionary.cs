/*
 * Holds column definitions keyed case-insensitively by name. The indexer only reads and throws on
 * a missing name, and either Add throws when the name is already present, so a table's columns are
 * unique regardless of case.
 */
using System.Collections.Generic;

namespace Solrilor.Sqlite
{
    public class SqlColumnDictionary
    {
        /// <summary>
        /// "Id" and "ID" are the same key here.
        /// </summary>
        private Dictionary<string, SqlColumn> _dictionary = new Dictionary<string, SqlColumn>(System.StringComparer.OrdinalIgnoreCase);

        public SqlColumn this[string name]
        {
            get { return this._dictionary[name]; }
        }

        public Dictionary<string, SqlColumn>.KeyCollection Keys
        {
            get { return this._dictionary.Keys; }
        }

        public int Count
        {
            get { return this._dictionary.Count; }
        }

        public void Add (string columnName, System.Type dataType)
        {
            this._dictionary.Add(columnName, new SqlColumn(columnName, dataType));
        }

        public void Add(SqlColumn column)
        {
            this._dictionary.Add(column.Name, column);
        }

        public bool ContainsKey(string name)
        {
            return this._dictionary.ContainsKey(name);
        }
    }
}
