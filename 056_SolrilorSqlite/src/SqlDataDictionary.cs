/*
 * Holds one row's values keyed case-insensitively by column name, as used by Write, WriteOrUpdate
 * and the Read results. The getter throws on a missing name.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.Sqlite
{
    public class SqlDataDictionary
    {
        private Dictionary<string, StorageDataType> _dictionary = new Dictionary<string, StorageDataType>(StringComparer.OrdinalIgnoreCase);

        public StorageDataType this[string name]
        {
            get { return _dictionary[name]; }
            // The setter adds or replaces, unlike Add, which throws when the name is already
            // present.
            set { 
                if(_dictionary.ContainsKey(name))
                    _dictionary[name] = value;
                else
                    _dictionary.Add(name, value);
            }
        }      

        public Dictionary<string, StorageDataType>.KeyCollection Keys
        {
            get { return this._dictionary.Keys; }
        }

        public int Count
        {
            get { return this._dictionary.Count; }
        }

        public void Add(string columnName, StorageDataType dataType)
        {
            this._dictionary.Add(columnName, dataType);
        }

        public bool ContainsKey(string name)
        {
            return this._dictionary.ContainsKey(name);
        }
    }
}
