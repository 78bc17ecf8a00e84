/*
 * Describes a table layout: column and row counts plus one size style per column and per row,
 * where Width or Height is read according to its SizeType.
 */
using System.Collections.Generic;

namespace Solrilor.Devices.Layout
{
    /// <summary>
    /// The numbers match WinForms SizeType, so the helper casts between the two directly.
    /// </summary>
    public enum SizeType
    {
        AutoSize = 0,
        Absolute = 1,
        Percent = 2
    }

    public class ColumnStyle
    {
        public float Width { get; set; }
        public SizeType SizeType { get; set; }
    }

    public class RowStyle
    {
        public float Height { get; set; }
        public SizeType SizeType { get; set; }
    }

    public class TableLayoutPanel : Control
    {
        public List<ColumnStyle> ColumnStyles { get; set; } = new List<ColumnStyle>();
        public List<RowStyle> RowStyles { get; set; } = new List<RowStyle>();
        
        public TableLayoutPanel() {}
        
        public int ColumnCount { get; set; }
        public int RowCount { get; set; }
    }
}
