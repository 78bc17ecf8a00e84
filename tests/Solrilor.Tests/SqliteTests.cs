using System.IO;
using System.Linq;
using Solrilor.Sqlite;
using Xunit;

namespace Solrilor.Tests
{
    public class SqliteTests
    {
        private static SqliteStorage NewStore(out string file)
        {
            file = Path.Combine(TestPaths.NewTempDirectory(), "store.sqlite3");
            var storage = new SqliteStorage(file);
            Assert.True(storage.Open(true));
            var columns = new SqlColumnDictionary();
            columns.Add(new SqlColumn("ID", true));
            columns.Add("Name", typeof(string));
            columns.Add("Text", typeof(string));
            storage.CreateTable("Docs", columns);
            return storage;
        }

        private static SqlDataDictionary Row(string name, string text)
        {
            var data = new SqlDataDictionary();
            data["Name"] = new StorageDataType(name);
            data["Text"] = new StorageDataType(text);
            return data;
        }

        [Fact]
        public void TableStore_RowsWritten_FullTextSearchFindsThem_AlsoAfterReopen()
        {
            var storage = NewStore(out string file);
            storage.Write("Docs", Row("RMS", "root mean square of a trace"));
            storage.Write("Docs", Row("Mean", "arithmetic average of a trace"));
            storage.BuildFullTextSearch("Docs", "DocsSearch", "Name", "Text");
            // A table whose autoincrement key is its last column takes rows too, also after reopening.
            var keyLast = new SqlColumnDictionary();
            keyLast.Add("Text", typeof(string));
            keyLast.Add(new SqlColumn("ID", true));
            storage.CreateTable("Log", keyLast);
            storage.Write("Log", new SqlDataDictionary { ["Text"] = new StorageDataType("first") });

            var found = storage.Search("DocsSearch", "square");
            Assert.Equal("RMS", found.Rows.Single().Data["Name"].StringValue);
            Assert.Equal(2, storage.Search("DocsSearch", "trace").Rows.Count);
            storage.Close();

            var reopened = new SqliteStorage(file);
            Assert.True(reopened.Open(false));
            Assert.Equal("Mean", reopened.Search("DocsSearch", "arithmetic").Rows.Single().Data["Name"].StringValue);
            reopened.Write("Log", new SqlDataDictionary { ["Text"] = new StorageDataType("second") });
            Assert.Equal(new[] { "first", "second" }, reopened.Read("Log").Rows.Select(r => r.Data["Text"].StringValue));
            // A search over some of the columns takes only those, also after reopening, when Read returns the key too.
            reopened.BuildFullTextSearch("Docs", "TextSearch", "Text");
            Assert.Equal("arithmetic average of a trace", reopened.Search("TextSearch", "average").Rows.Single().Data["Text"].StringValue);
            reopened.Close();
        }

        [Fact]
        public void Open_WithoutCreate_OnMissingPath_ReturnsFalse()
        {
            string file = Path.Combine(TestPaths.NewTempDirectory(), "missing", "store.sqlite3");
            Assert.False(new SqliteStorage(file).Open(false));
        }

        [Fact]
        public void WriteOrUpdate_ReplacesTheKeyedRow_RemoveDeletesIt_AutoincrementKeyHidden()
        {
            var storage = NewStore(out _);
            storage.WriteOrUpdate("Docs", "Name", "RMS", Row("RMS", "old"));
            storage.WriteOrUpdate("Docs", "Name", "Mean", Row("Mean", "average"));
            storage.WriteOrUpdate("Docs", "Name", "RMS", Row("RMS", "new"));

            var rows = storage.Read("Docs").Rows;
            Assert.Equal(2, rows.Count);
            Assert.False(rows[0].Data.ContainsKey("ID"));
            Assert.Equal("new", storage.Read("Docs", "Name", "RMS").Rows.Single().Data["Text"].StringValue);
            // The autoincrement table counts the last issued key, not the rows left.
            Assert.Equal(2, storage.GetRowNumbers("Docs", "Name"));

            storage.Remove("Docs", "Name", "RMS");
            Assert.Equal("Mean", storage.Read("Docs").Rows.Single().Data["Name"].StringValue);
            storage.Close();
        }

        [Fact]
        public void BulkWrite_RaisesRowsWrittenOnceOnCommit_ClearEmptiesTheTables()
        {
            var storage = NewStore(out string file);
            int raised = 0;
            storage.RowsWritten += (s, e) => raised++;
            storage.BeginBulkWrite();
            for (int i = 0; i < 3; i++)
                storage.Write("Docs", Row("F" + i, "text"));
            Assert.Equal(0, raised);
            storage.EndBulkWrite();
            Assert.Equal(1, raised);
            Assert.Equal(3, storage.Read("Docs").Rows.Count);

            storage.Clear();
            Assert.True(storage.TableExists("Docs"));
            Assert.Empty(storage.Read("Docs").Rows);
            storage.Close();
        }
    }
}
