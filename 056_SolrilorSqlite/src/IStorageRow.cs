namespace Solrilor.Sqlite
{
    /// <summary>
    /// One row read from or written to a table of an IStorage.
    /// </summary>
    public interface IStorageRow
    {
        string TableName { get; set; }

        SqlDataDictionary Data { get; set; }
    }
}
