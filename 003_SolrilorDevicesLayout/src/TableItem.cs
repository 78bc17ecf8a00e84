/*
 * Records one cell of a table layout, holding the placed control as its first child.
 */
namespace Solrilor.Devices.Layout
{
    public class TableItem : Control
    {
        public TableItem() {}

        public TableItem(Control control)
        {
            Controls.Add(control);
        }

        public int Column { get; set; }
        public int ColumnSpan { get; set; } = 1;

        public int Row { get; set; }
        public int RowSpan { get; set; } = 1;

        /// <summary>
        /// Throws when Controls is empty, as after the parameterless constructor without children.
        /// </summary>
        public Control InnerControl => Controls[0];
    }
}
