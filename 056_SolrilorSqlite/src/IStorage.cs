using System.Collections.Generic;

namespace Solrilor.Sqlite
{
    /// <summary>
    /// A table store: tables of named columns, rows written and read as SqlDataDictionary.
    /// </summary>
    public interface IStorage
    {
        /// <summary>
        /// Opens the storage; with create a missing file is created. Returns false when it cannot be opened.
        /// </summary>
        bool Open(bool create);

        void Close();

        bool TableExists(string tableName);

        void CreateTable(string tableName, SqlColumnDictionary columns);

        IStorageRowSpan Read(string tableName);

        IStorageRowSpan Read(string tableName, string columnName, object whereValue);

        void WriteOrUpdate(string tableName, string columnName, string whereValue, SqlDataDictionary data);

        void Remove(string tableName, string columnName, object whereValue);

        void BeginBulkWrite();

        void EndBulkWrite();
    }
}
