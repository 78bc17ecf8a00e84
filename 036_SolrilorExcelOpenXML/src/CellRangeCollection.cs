using DocumentFormat.OpenXml.Spreadsheet;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.ExcelOpenXML
{
    /// <summary>
    /// Keeps cells sorted by ExcelReference.CompareTo, column first and then row, and tracks
    /// the rectangle spanned by the first and last of them.
    /// </summary>
    public class CellRangeCollection
    {
        private readonly List<Cell> _cells = new List<Cell>();
        private       int           _ColumnWidth;
        private       int           _RowWidth;
        private       ExcelRange    _range;

        public CellRangeCollection()
        {
            _range = new ExcelRange();
        }


        public void AddCell(Cell cell)
        {
            _cells.Add(cell);
            // Sorting must run before CalculateColumnWidth, because that method takes the range
            // corners from the first and last list entries.
            SortCells();
            CalculateColumnWidth();
        }

        public void AddCellRange(Cell[] cells)
        {
            // Adding an empty array to an empty collection makes First() throw
            // InvalidOperationException.
            _cells.AddRange(cells);
            SortCells();
            CalculateColumnWidth();
        }

        private void CalculateColumnWidth()
        {
            Cell         first     = _cells.First();
            Cell         last      = _cells.Last();
            ExcelReference fromRef = new ExcelReference(first.CellReference);
            ExcelReference toRef = new ExcelReference(last.CellReference);
            _range = new ExcelRange(fromRef, toRef);

            // Both counts are inclusive, so corners B2 and D5 give ColumnWidth 3 and RowWidth 4.
            _ColumnWidth = toRef.ColumnIndex - fromRef.ColumnIndex + 1;
            _RowWidth    = toRef.Row         - fromRef.Row         + 1;
        }

        private void SortCells()
        {
            _cells.Sort((cell1, cell2) =>
                        {
                            ExcelReference cell1Ref = new ExcelReference(cell1.CellReference);
                            ExcelReference cell2Ref = new ExcelReference(cell2.CellReference);
                            return cell1Ref.CompareTo(cell2Ref);
                        });
        }

        public int ColumnWidth
        {
            get { return _ColumnWidth; }
        }

        public int RowWidth
        {
            get { return _RowWidth; }
        }

        /// <summary>
        ///     Returns a Cell Object depending on relative row and column index.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public Cell this[int row, int column]
        {
            get { return GetCell(row, column); }
        }

        /// <summary>
        ///     Returns a Cell Object depending on relative row index and column.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public Cell this[int row, string column]
        {
            get
            {
                int idxCol = ExcelUtils.GetColumnIndex(column);
                return GetCell(row, idxCol);
            }
        }

        /// <summary>
        ///     Returns a Cell Object depending on relative Row and Column index
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public Cell GetCell(int row, int column)
        {
            // With RowWidth 4, row 1 and column 2 give index 9. Any index outside the list
            // returns null instead of throwing.
            int idx = column * RowWidth + row;
            if (idx < 0 || idx >= _cells.Count)
            {
                return null;
            }

            return _cells[idx];
        }
    }
}
