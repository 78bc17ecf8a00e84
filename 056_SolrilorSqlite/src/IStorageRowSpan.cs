using System.Collections.Generic;

namespace Solrilor.Sqlite
{
    /// <summary>
    /// The rows read from one table of an IStorage.
    /// </summary>
    public interface IStorageRowSpan
    {
        string TableName { get; set; }

        List<IStorageRow> Rows { get; set; }
    }
}
