using Solrilor.Utils.Collections;

namespace Solrilor.Controls.Table.Collections
{
    /// <summary>
    /// The columns of an AssociatedColumns set, in display order. Its ListChanged event lets the
    /// set hook each added column to the table.
    /// </summary>
    public class ColumnCollection : ListWithEvents<Column>
    {
    }
}
