/*
 * Pairs a table name with a DataTable, and ToString returns the name so controls that display
 * items through ToString show it.
 */
using System.Data;

namespace Solrilor.Sqlite.UserInterface
{
    public class DataTableItem
    {
        public DataTableItem(string tableName, DataTable table)
        {
            this.TableName = tableName;
            this.Table = table;
        }

        public string TableName { get; private set; }

        public DataTable Table { get; private set; }

        public override string ToString()
        {
            return TableName;
        }
    }
}
