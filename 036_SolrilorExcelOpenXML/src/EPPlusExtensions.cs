using System;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;

namespace Solrilor.ExcelOpenXML
{
    /// <summary>
    /// Members ExcelHelper uses on EPPlus objects that EPPlus 4.5 does not offer itself.
    /// </summary>
    public static class EPPlusExtensions
    {
        private const int EmuPerPixel = 9525;

        /// <summary>
        /// Widths in pixels of the columns fromCol to toCol (one-based), from their widths in
        /// characters and the width of the workbook's widest digit.
        /// </summary>
        public static int[] ColumnWidths(this ExcelWorksheet worksheet, float maxFontWidth, int fromCol, int toCol)
        {
            return Enumerable.Range(fromCol, toCol - fromCol + 1)
                .Select(col => (int)Math.Truncate(((worksheet.Column(col).Width * 256 + Math.Truncate(128 / maxFontWidth)) / 256) * maxFontWidth))
                .ToArray();
        }

        /// <summary>
        /// Anchors the drawing from one cell to another (zero-based rows and columns, offsets in
        /// pixels), as a two-cell anchor does.
        /// </summary>
        public static void SetPosition(this ExcelDrawing drawing, int fromRow, int fromRowOffset, int fromColumn, int fromColumnOffset,
            int toRow, int toRowOffset, int toColumn, int toColumnOffset)
        {
            drawing.SetPosition(fromRow, fromRowOffset, fromColumn, fromColumnOffset);
            drawing.To.Row = toRow;
            drawing.To.RowOff = toRowOffset * EmuPerPixel;
            drawing.To.Column = toColumn;
            drawing.To.ColumnOff = toColumnOffset * EmuPerPixel;
        }
    }
}
