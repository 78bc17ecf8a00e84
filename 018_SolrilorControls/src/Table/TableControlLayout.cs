/*
 * Holds the table's layout as a list of column-set descriptions; the list starts empty and can be
 * replaced.
 */
using System.Collections.Generic;
namespace Solrilor.Controls.Table
{
    public class TableControlLayout
    {
        private List<AssociatedColumnsDescription> _associatedColumns = new List<AssociatedColumnsDescription>();

        public List<AssociatedColumnsDescription> AssociatedColumns
        {
            get { return _associatedColumns; }
            set { _associatedColumns = value; }
        }
    }
}
