using System;
using System.Collections.Generic;


namespace Solrilor.Sqlite
{
    /// <summary>
    /// Represents a series of IStorageRows data transfer interface.
    /// </summary>
    [Serializable()]
    public class StorageRowSpan : IStorageRowSpan
    {
        /// <summary>
        /// Name of the channel this measurement was recorded for
        /// </summary>
        public string TableName { get; set; } = "";

        /// <summary>
        /// A list of IStorageRow
        /// </summary>
        public List<IStorageRow> Rows { get; set; } = new List<IStorageRow>();


        public StorageRowSpan(string channelName)
        {
            // The name given here is the table name read from.
            TableName = channelName;
        }
    }
}
