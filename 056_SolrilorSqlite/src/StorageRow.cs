using System;

namespace Solrilor.Sqlite
{
    /// <summary>
    /// Represents the Storage row data transfer interface.
    /// </summary>
    [Serializable()]
    public class StorageRow : IStorageRow
    {
        /// <summary>
        /// Name of the channel this measurement was recorded for
        /// </summary>
        public string TableName { get; set; } = "";

        /// <summary>
        /// Raw data of measured values, associated with data name in DataTypes del. in channel.
        /// </summary>
		public SqlDataDictionary Data { get; set; } = new SqlDataDictionary();

        public StorageRow(string tableName)
        {
            // A null name is stored as given, overriding the "" default.
            TableName = tableName;
        }

    }
}
