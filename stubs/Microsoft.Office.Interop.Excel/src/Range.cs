// Stand-in for Excel's Range object (Excel is a host program reached over COM and is not to be had
// here): a block of cells of an in-memory sheet, addressed as Excel does ("A1", "B2:D9").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The Range[...] accessor of a worksheet.</summary>
    public class SheetRange
    {
        private readonly Worksheet _sheet;

        internal SheetRange(Worksheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>The cell or block Cell1 names, or the block spanning Cell1 and Cell2.</summary>
        public Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                var first = Resolve(Cell1);
                if (Cell2 == null || Cell2 == Type.Missing)
                    return first;
                var second = Resolve(Cell2);
                return new Range(_sheet, Math.Min(first.Row, second.Row), Math.Min(first.Column, second.Column),
                    Math.Max(first.LastRow, second.LastRow), Math.Max(first.LastColumn, second.LastColumn));
            }
        }

        private Range Resolve(object cell)
        {
            if (cell is Range range)
                return range;
            var parts = Convert.ToString(cell, CultureInfo.InvariantCulture).Split(':');
            var from = Parse(parts[0]);
            var to = parts.Length > 1 ? Parse(parts[1]) : from;
            return new Range(_sheet, Math.Min(from.Row, to.Row), Math.Min(from.Column, to.Column),
                Math.Max(from.Row, to.Row), Math.Max(from.Column, to.Column));
        }

        private static CellAddress Parse(string address)
        {
            var match = Regex.Match(address.Trim(), @"^\$?([A-Za-z]{1,3})\$?([0-9]{1,7})$");
            if (!match.Success)
                throw new COMException("Exception from HRESULT: 0x800A03EC ('" + address + "' is no cell reference).");
            int column = 0;
            foreach (char c in match.Groups[1].Value.ToUpperInvariant())
                column = column * 26 + (c - 'A' + 1);
            int row = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            if (row < 1 || row > Worksheet.MaxRows || column > Worksheet.MaxColumns)
                throw new COMException("Exception from HRESULT: 0x800A03EC ('" + address + "' is outside the sheet).");
            return new CellAddress(row, column);
        }
    }

    /// <summary>A block of cells.</summary>
    public class Range
    {
        private readonly Worksheet _sheet;
        private readonly bool _countRows;
        // Excel keeps the settings of the last Find for every later FindNext.
        private static Func<object, bool> _lastFind;
        private static bool _lastFindByColumns;

        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn, bool countRows = false)
        {
            _sheet = sheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
            _countRows = countRows;
        }

        /// <summary>First row, from 1.</summary>
        public int Row { get; }

        /// <summary>First column, from 1.</summary>
        public int Column { get; }

        internal int LastRow { get; }

        internal int LastColumn { get; }

        /// <summary>The rows of the block.</summary>
        public Range Rows => new Range(_sheet, Row, Column, LastRow, LastColumn, true);

        /// <summary>Number of cells, or of rows for Rows.</summary>
        public int Count => _countRows ? LastRow - Row + 1 : (LastRow - Row + 1) * (LastColumn - Column + 1);

        /// <summary>Width in points (default column widths).</summary>
        public double Width => (LastColumn - Column + 1) * Worksheet.ColumnWidthPoints;

        /// <summary>Height in points (default row heights).</summary>
        public double Height => (LastRow - Row + 1) * Worksheet.RowHeightPoints;

        /// <summary>
        /// A cell's value (double, string, bool, DateTime or null); a block's values as an
        /// object[,] indexed from 1. Setting a 2-D array fills the block from its top left, a 1-D
        /// array fills the first row, any other value fills every cell.
        /// </summary>
        public object Value
        {
            get
            {
                if (Row == LastRow && Column == LastColumn)
                    return _sheet.GetCell(Row, Column);
                var values = (object[,])Array.CreateInstance(typeof(object), new[] { LastRow - Row + 1, LastColumn - Column + 1 }, new[] { 1, 1 });
                for (int r = Row; r <= LastRow; r++)
                    for (int c = Column; c <= LastColumn; c++)
                        values[r - Row + 1, c - Column + 1] = _sheet.GetCell(r, c);
                return values;
            }
            set
            {
                if (value is Array array && array.Rank == 2)
                {
                    int rows = Math.Min(array.GetLength(0), LastRow - Row + 1), columns = Math.Min(array.GetLength(1), LastColumn - Column + 1);
                    for (int r = 0; r < rows; r++)
                        for (int c = 0; c < columns; c++)
                            _sheet.SetCell(Row + r, Column + c, array.GetValue(array.GetLowerBound(0) + r, array.GetLowerBound(1) + c));
                }
                else if (value is Array row && row.Rank == 1 && !(value is byte[]))
                {
                    for (int c = 0; c < Math.Min(row.Length, LastColumn - Column + 1); c++)
                        _sheet.SetCell(Row, Column + c, row.GetValue(row.GetLowerBound(0) + c));
                }
                else
                {
                    for (int r = Row; r <= LastRow; r++)
                        for (int c = Column; c <= LastColumn; c++)
                            _sheet.SetCell(r, c, value);
                }
            }
        }

        /// <summary>Selects the block (and its sheet).</summary>
        public object Select()
        {
            _sheet.Select(this);
            return true;
        }

        /// <summary>Copies the values to the block starting at Destination's top-left cell.</summary>
        public object Copy(object Destination = null)
        {
            if (!(Destination is Range target))
                throw new COMException("Copying to the clipboard is not supported by this stand-in.");
            var values = new List<KeyValuePair<CellAddress, object>>();
            for (int r = Row; r <= LastRow; r++)
                for (int c = Column; c <= LastColumn; c++)
                    values.Add(new KeyValuePair<CellAddress, object>(new CellAddress(r - Row, c - Column), _sheet.GetCell(r, c)));
            foreach (var value in values)
                target._sheet.SetCell(target.Row + value.Key.Row, target.Column + value.Key.Column, value.Value);
            return true;
        }

        /// <summary>
        /// The first cell after After (by default the top-left cell, which is then searched last)
        /// whose value as text equals (xlWhole) or contains (xlPart) What; null when none does.
        /// </summary>
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null, object SearchFormat = null)
        {
            var text = Convert.ToString(What, CultureInfo.CurrentCulture);
            var comparison = MatchCase is bool b && b ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            bool part = LookAt is XlLookAt look && look == XlLookAt.xlPart;
            _lastFind = value =>
            {
                var cellText = Convert.ToString(value, CultureInfo.CurrentCulture);
                return part ? cellText.IndexOf(text, comparison) >= 0 : string.Equals(cellText, text, comparison);
            };
            _lastFindByColumns = SearchOrder is XlSearchOrder order && order == XlSearchOrder.xlByColumns;
            return FindNext(After);
        }

        /// <summary>Goes on with the last Find after the given cell, wrapping around the block.</summary>
        public Range FindNext(object After = null)
        {
            if (_lastFind == null)
                return null;
            var start = After as Range ?? new Range(_sheet, Row, Column, Row, Column);
            int rows = LastRow - Row + 1, columns = LastColumn - Column + 1;
            long cells = (long)rows * columns;
            long startIndex = _lastFindByColumns
                ? (long)(start.Column - Column) * rows + (start.Row - Row)
                : (long)(start.Row - Row) * columns + (start.Column - Column);
            var hits = new List<CellAddress>();
            foreach (var cell in _sheet.Cells_)
            {
                var a = cell.Key;
                if (a.Row >= Row && a.Row <= LastRow && a.Column >= Column && a.Column <= LastColumn && _lastFind(cell.Value))
                    hits.Add(a);
            }
            CellAddress? best = null;
            long bestDistance = long.MaxValue;
            foreach (var a in hits)
            {
                long index = _lastFindByColumns ? (long)(a.Column - Column) * rows + (a.Row - Row) : (long)(a.Row - Row) * columns + (a.Column - Column);
                long distance = ((index - startIndex) % cells + cells) % cells;
                if (distance == 0)
                    distance = cells;
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = a;
                }
            }
            return best == null ? null : new Range(_sheet, best.Value.Row, best.Value.Column, best.Value.Row, best.Value.Column);
        }
    }
}
