/*
 * Lays out drawing elements in a table of rows and columns and, in resize mode, lets the user drag
 * inner row and column boundaries to resize them. Each row and column has a size mode (absolute,
 * auto-size or percent), a configured size and computed values; SetDrawingBounds turns these into
 * computed heights, widths and positions, then RecalculateLayout places each element over its
 * anchor cell and spans. Every element's grid position is read back from its ContainerData as a
 * GridLayoutElement. Resizing runs through PointTest, which marks the boundary near the pointer,
 * and then MouseDown, MouseMove and MouseUp, which share the selection and drag fields.
 */
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Graph.Drawing;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Graph.Layout
{
    /// <summary>
    /// The computed sizes live on the RowType and ColumnType objects themselves, so any code
    /// holding a row, a column or a Cell sees the results of the most recent layout pass.
    /// </summary>
    public class GridLayoutDrawing : LayoutDrawing
    {
        /// <summary>
        /// When true, OnDraw outlines each cell and the inner bounds, and PadAllElements gives
        /// every element padding of twice the border thickness.
        /// </summary>
        private bool _ShowGrid;

        /// <summary>
        /// When true, new rows and columns are created with absolute sizes and PointTest looks for
        /// boundaries to drag; changing it leaves existing rows and columns as they are.
        /// </summary>
        public bool EnableResizeMode
        {
            get { return _EnableResizeMode; }
            set { _EnableResizeMode = value; }
        }
        private bool _EnableResizeMode;
        /// <summary>
        /// The row list's change event is hooked in the constructor to request a redraw; column
        /// changes redraw through the ColumnType setters or explicit NeedsRedraw calls.
        /// </summary>
        private ListWithEvents<ColumnType> _columns;
        private ListWithEvents<RowType> _rows;
        private bool _EnableAutomaticCellAdding;
        private bool _init;

        /// <summary>
        /// A negative limit means unlimited; only Add checks these, and only with automatic cell
        /// adding on, so NrRows, NrColumns and the append methods ignore them.
        /// </summary>
        private int _MaxColumns = -1;
        private int _MaxRows = -1;

        /// <summary>
        /// Index of the boundary picked by PointTest, -1 when none; boundary i lies between row or
        /// column i - 1 and i, and dragging it resizes the one before it.
        /// </summary>
        private int _SelectedColumnIndex = -1;
        private int _SelectedRowIndex = -1;

        private bool _IsColumnSelected;
        private bool _IsRowSelected;
        /// <summary>
        /// Set by a left-button MouseDown and cleared by MouseUp; while set, MouseMove resizes
        /// instead of passing the event on.
        /// </summary>
        private bool _IsGridPressed;

        /// <summary>
        /// Far edge of the row or column being resized, taken at drag start; NaN means no anchor is
        /// recorded yet, and MouseUp resets it to NaN.
        /// </summary>
        private float _CurrentPos = float.NaN;

        /// <summary>
        /// Pointer distance from _CurrentPos; MouseMove adds it back to _CurrentPos, so the new
        /// edge ends up at the pointer coordinate.
        /// </summary>
        private float _DragOffset;

        /// <summary>
        /// The handler is wired while the row list is still empty and answers each change the list
        /// reports with NeedsRedraw. Setting ShowGrid here also calls PadAllElements, which does
        /// nothing while ShowGrid is false.
        /// </summary>
        public GridLayoutDrawing()
        {
            DockStyle = DockStyle.Fill;
            _columns = new ListWithEvents<ColumnType>();
            _rows = new ListWithEvents<RowType>();
            _rows.SuspendableListChanged += _rows_ListChanged;
            ShowGrid = false;
            EnableResizeMode = false;
        }

        private void _rows_ListChanged(object sender, ListChangedEventArgs<RowType> e)
        {
            NeedsRedraw();
        }

        /// <summary>
        /// Every row and column starts at 50 percent; with more than two, the shares sum past one
        /// and the first layout pass replaces them by equal shares, e.g. three columns become a
        /// third each, while a single column at 0.5 is raised to the whole width.
        /// </summary>
        public GridLayoutDrawing(int row, int column): this()
        {
            for (int i = 0; i < row; i++)
                _rows.Add(new RowType(this, SizeType.Percent, 50, i));
            for (int i = 0; i < column; i++)
                _columns.Add(new ColumnType(this, SizeType.Percent, 50, i));
        }

        /// <summary>
        /// Zero or negative values are ignored, so the grid can't be emptied through this property;
        /// otherwise rows are appended or removed one at a time at the end, each removal also
        /// taking out elements anchored in that row as RemoveRow describes.
        /// </summary>
        public int NrRows
        {
            get { return _rows.Count; }
            set
            {
                if (value == _rows.Count || value <= 0) return;
                if (value > _rows.Count)
                {
                    while (_rows.Count < value)
                        AppendRow();
                }
                else
                {
                    while (_rows.Count > value)
                        RemoveRow();
                }
            }
        }

        /// <summary>
        /// Same rules as NrRows for columns: no change for zero or less, and growth and shrinkage
        /// happen only at the last column.
        /// </summary>
        public int NrColumns
        {
            get { return _columns.Count; }
            set
            {
                if (value == _columns.Count || value <= 0) return;
                if (value > _columns.Count)
                {
                    while (_columns.Count < value)
                        AppendColumn();
                }
                else
                {
                    while (_columns.Count > value)
                        RemoveColumn();
                }
            }
        }

        /// <summary>
        /// The new row is sized 50: absolute units in resize mode, otherwise 50 percent, which the
        /// next CorrectPercentRows rescales if the percent rows no longer sum to one. Its index is
        /// the count before the add, which matches its list position as long as rows are removed
        /// only from the end.
        /// </summary>
        public RowType AppendRow()
        {
            RowType rowType = new RowType(this, EnableResizeMode ? SizeType.Absolute : SizeType.Percent, 50, _rows.Count);
            _rows.Add(rowType);
            NeedsRedraw();
            return rowType;
        }

        /// <summary>
        /// Removes the last row after taking out, for each column, the first element anchored in
        /// that cell; further elements in the same cell and elements anchored elsewhere that span
        /// into the row stay in Elements. Nothing happens on an empty grid.
        /// </summary>
        public void RemoveRow()
        {
            if (_rows.Count == 0) return;
            int index = _rows.Count - 1;
            for (int j = 0; j < NrColumns; j++)
            {
                Remove(index, j);
            }
            _rows.RemoveAt(index);
            NeedsRedraw();
        }

        /// <summary>
        /// No explicit NeedsRedraw is needed here: this ColumnType constructor sets Type and Width,
        /// and both setters call InvalidateLayout on this layout, which redraws.
        /// </summary>
        public void AppendColumn()
        {
            _columns.Add(new ColumnType(this, EnableResizeMode ? SizeType.Absolute : SizeType.Percent, 50, _columns.Count));
        }

        /// <summary>
        /// Mirror of RemoveRow for the last column: anchored elements in each row of that column go
        /// first, then the column itself.
        /// </summary>
        public void RemoveColumn()
        {
            if (_columns.Count == 0) return;
            int index = _columns.Count - 1;
            for (int j = 0; j < NrRows; j++)
            {
                Remove(j, index);
            }
            _columns.RemoveAt(index);
            NeedsRedraw();
        }

        public bool ShowGrid
        {
            get { return _ShowGrid; }
            set
            {
                _ShowGrid = value;
                // Padding is reapplied only while the grid is shown; switching it off leaves
                // element padding as already set.
                PadAllElements();
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Setting the thickness re-pads the elements so, while the grid is shown, their padding
        /// stays at twice the new value.
        /// </summary>
        public override float BorderThickness
        {
            get
            {
                return base.BorderThickness;
            }
            set
            {
                base.BorderThickness = value;
                PadAllElements();
            }
        }

        /// <summary>
        /// Padding is twice the border thickness, e.g. a thickness of 1.5 gives 3. Add calls this
        /// after each insertion, so new elements are padded as well.
        /// </summary>
        private void PadAllElements()
        {
            if (ShowGrid)
            {
                foreach (DrawingElement el in Elements)
                {
                    el.SetPadding(BorderThickness * 2);
                }
            }
        }

        /// <summary>
        /// Unhooks the row list handler before base disposal so later list changes no longer call
        /// NeedsRedraw on this layout.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _rows.SuspendableListChanged -= _rows_ListChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Define the height of the rows.
        /// </summary>
        /// <param name="height">The values of the height in percentages.</param>
        public void SetPercentOfRows(params float[] height)
        {
            // Same pairing and normalizing rules as SetPercentOfColumns, applied to row heights.
            for (int i = 0; i < Rows.Count; i++)
            {
                if (i < height.Length)
                {
                    Rows[i].Type = SizeType.Percent;
                    Rows[i].Height = height[i];
                }
            }
        }

        /// <summary>
        /// Define the width of the columns.
        /// </summary>
        /// <param name="width">The values of the width in percentages.</param>
        public void SetPercentOfColumns(params float[] width)
        {
            // Values pair with columns by index; extra values are ignored and columns without one
            // keep their settings. CorrectPercentColumns runs on each layout pass, so shares that
            // don't sum to one are replaced, e.g. (30, 30) becomes 50 and 50 while (50, 50) is
            // kept.
            for (int i = 0; i < Columns.Count; i++)
            {
                if (i < width.Length)
                {
                    Columns[i].Type = SizeType.Percent;
                    Columns[i].Width = width[i];
                }
            }
        }

        /// <summary>
        /// Private function to confirm that the sum of the height of all rows with the height property set to percent
        /// don't overpass the one.
        /// </summary>
        private void CorrectPercentRows()
        {
            // Sums the heights of percent rows as fractions of one and, when the total is above or
            // below one, writes 100 / n to each percent row so they share equally. Only a total of
            // exactly one keeps the given values. With no percent rows the total is zero, but the
            // rewrite loop matches no row, so 100 / 0 is never evaluated.
            float height = 0;
            bool exceedOne = false;
            int nRows = 0;
            for (int i = 0; i < Rows.Count; i++)
            {
                if (Rows[i].Type == SizeType.Percent)
                {
                    height += Rows[i].Height;
                    if (height > 1)
                        exceedOne = true;
                    nRows++;
                }
            }
            if (exceedOne || height < 1)
            {
                for (int i = 0; i < Rows.Count; i++)
                {
                    if (Rows[i].Type == SizeType.Percent)
                        Rows[i].Height = 100f / nRows;
                }
            }
        }

        /// <summary>
        /// Private function to confirm that the sum of the width of all columns with the width property set to percent
        /// don't overpass the one.
        /// </summary>
        private void CorrectPercentColumns()
        {
            // Column counterpart of CorrectPercentRows. Example: percent columns at 0.25 and 0.5
            // sum to 0.75, so both get 100 / 2 = 50, which Width reads back as 0.5. Absolute and
            // auto-size columns are neither counted nor changed.
            float width = 0;
            bool exceedOne = false;
            int nColumns = 0;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (Columns[i].Type == SizeType.Percent)
                {
                    width += Columns[i].Width;
                    if (width > 1)
                        exceedOne = true;
                    nColumns++;
                }
            }
            if (exceedOne || width < 1)
            {
                for (int i = 0; i < Columns.Count; i++)
                {
                    if (Columns[i].Type == SizeType.Percent)
                        Columns[i].Width = 100f / nColumns;
                }
            }
        }

        /// <summary>
        /// Gets an objects for all rows.
        /// </summary>
        public ListWithEvents<RowType> Rows
        {
            // Returns the live list, not a copy; its row objects also carry the computed sizes of
            // the last pass.
            get { return _rows; }
        }

        /// <summary>
        /// Gets an objects for all columns.
        /// </summary>
        public ListWithEvents<ColumnType> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// When true, Add appends at most one row and one column for a position past the grid's
        /// end, within MaxRows and MaxColumns.
        /// </summary>
        public bool EnableAutomaticCellAdding
        {
            get { return _EnableAutomaticCellAdding; }
            set { _EnableAutomaticCellAdding = value; }
        }

        public int MaxColumns
        {
            get { return _MaxColumns; }
            set { _MaxColumns = value; }
        }

        public int MaxRows
        {
            get { return _MaxRows; }
            set { _MaxRows = value; }
        }

        /// <summary>
        /// Anchors the element at the first cell and spans all current rows and columns, so it
        /// covers the whole grid; rows or columns added later are not part of the span.
        /// </summary>
        public void Add(DrawingElement element)
        {
            this.Add(element, 0, Rows.Count, 0, Columns.Count);
        }

        /// <summary>
        /// Single-cell placement with both spans set to one.
        /// </summary>
        public void Add(DrawingElement element, int row, int column)
        {            
            this.Add(element, row, 1, column, 1);
        }

        public void Add(DrawingElement element, int row, int RowSpan, int column, int ColumnSpan)
        {
            this.Add(element, new GridLayoutElement(row, RowSpan, column, ColumnSpan));
        }

        /// <summary>
        /// Example: with 2 rows, MaxRows 3 and a position in row 5, a single row is appended,
        /// giving 3, and the anchor still lies past the last row; with 3 rows and MaxRows 3 nothing
        /// is appended, since 4 exceeds the limit. A negative limit never blocks.
        /// </summary>
        public void Add(DrawingElement element, GridLayoutElement position)
        {
            if (EnableAutomaticCellAdding)
            {
                if (position.Row > Rows.Count - 1)
                {
                    if ((Rows.Count + 1 <= MaxRows) || (MaxRows < 0))
                        AppendRow();
                }
                if (position.Column > Columns.Count - 1)
                {
                    if ((Columns.Count + 1 <= MaxColumns) || (MaxColumns < 0))
                        AppendColumn();
                }
            }

            // The layout is assigned before base.Add, and padding is reapplied afterwards so the
            // new element also gets the grid padding.
            element.Layout = this;
            base.Add(element, position);
            PadAllElements();

            GridItem item = new GridItem(element, position);
        }

        /// <summary>
        /// True only when the position lies strictly before the last row and the last column; with
        /// 3 rows, row index 2 gives false.
        /// </summary>
        private bool CheckRowColumn(GridLayoutElement position)
        {
            if (position.Row < Rows.Count - 1 && position.Column < Columns.Count - 1)
                return true;
            return false;
        }

        /// <summary>
        /// Removes only the first element anchored at the cell; elements covering it through a span
        /// from another anchor are not matched. Each element's ContainerData is cast here, so all
        /// elements are expected to carry a GridLayoutElement.
        /// </summary>
        public void Remove(int row, int column)
        {
            for (int i = 0; i < Elements.Count; i++)
            {
                GridLayoutElement el = (GridLayoutElement)Elements[i].ContainerData;
                if (el.Row == row && el.Column == column)
                {
                    Remove(Elements[i]);
                    break;
                }
            }
        }

        /// <summary>
        /// Gets the total width of the columns before the defined column.
        /// </summary>
        private float GetTotalActualWidthColumnsBefore(int colIdx, SizeType type)
        {
            // Zero for indexes past the column count and for index 0, where no columns come
            // before.
            if (colIdx > Columns.Count) return 0f;
            if (colIdx - 1 < 0) return 0f;

            // Per row, adds up columns 0 to colIdx - 1 by the rule for the requested type and
            // keeps the widest row. Absolute counts only absolute columns' computed widths;
            // AutoSize counts auto-size columns (computed width if positive, else the first
            // element's width in that cell or the minimum) plus absolute columns' configured
            // widths; Percent counts every column's computed width.
            float width = 0;

            for (int i = 0; i < Rows.Count; i++)
            {
                float widthRow = 0f;

                for (int j = 0; j < colIdx; j++)
                {
                    var eleList = GetElements(i, j);
                    DrawingElement ele = null;
                    if (eleList.Count != 0)
                    {
                        ele = eleList[0];
                    }

                    switch (type)
                    {
                        case SizeType.Absolute:
                            // continue leaves the switch and moves to the next column, so
                            // non-absolute columns add nothing.
                            if (Columns[j].Type != type) continue;
                            widthRow += Columns[j].ActualWidth;
                            break;
                        case SizeType.AutoSize:
                            if (Columns[j].Type == type)
                            {
                                // Computed widths are zeroed at the start of each pass, so until
                                // the pass reaches a column, its element's width or its minimum
                                // stands in.
                                float width2 = (float)(ele != null ? ele.Width : Columns[j].MinimumWidth);
                                widthRow += Columns[j].ActualWidth > 0 ? Columns[j].ActualWidth : width2;
                            }
                            else if (Columns[j].Type == SizeType.Absolute)
                                widthRow += Columns[j].Width;
                            break;
                        case SizeType.Percent:
                            widthRow += Columns[j].ActualWidth;
                            break;
                    }
                }

                // Rows differ only through auto-size cells holding elements of different widths,
                // so the maximum keeps the widest of those rows.
                if (width < widthRow)
                    width = widthRow;
            }

            return width;
        }

        /// <summary>
        /// Gets the total height of the rows before the defined row.
        /// </summary>
        private float GetTotalActualHeightRowsBefore(int rowIdx, SizeType type)
        {
            if (rowIdx > Rows.Count) return 0f;
            if (rowIdx - 1 < 0) return 0f;

            // Row counterpart of GetTotalActualWidthColumnsBefore: per column, sums the rows
            // before rowIdx with the same type rules on heights and returns the tallest column.
            float height = 0;

            for (int i = 0; i < Columns.Count; i++)
            {
                float heightColumn = 0f;

                for (int j = 0; j < rowIdx; j++)
                {
                    var eleList = GetElements(j, i);
                    DrawingElement ele = null;
                    if (eleList.Count != 0)
                    {
                        ele = eleList[0];
                    }

                    switch (type)
                    {
                        case SizeType.Absolute:
                            if (Rows[j].Type != type) continue;
                            heightColumn += Rows[j].ActualHeight;
                            break;
                        case SizeType.AutoSize:
                            if (Rows[j].Type == type)
                            {
                                float width2 = (float)(ele != null ? ele.Height : Rows[j].MinimumHeight);
                                heightColumn += Rows[j].ActualHeight > 0 ? Rows[j].ActualHeight : width2;
                            }
                            else if (Rows[j].Type == SizeType.Absolute)
                                heightColumn += Rows[j].Height;
                            break;
                        case SizeType.Percent:
                            heightColumn += Rows[j].ActualHeight;
                            break;
                    }
                }

                if (height < heightColumn)
                    height = heightColumn;
            }

            return height;
        }

        /// <summary>
        /// Zeroes computed sizes and positions so each pass starts fresh; the positive-size checks
        /// for auto-size rows and columns then only see values set earlier in the same pass.
        /// </summary>
        private void InvalidateCells()
        {
            foreach (RowType type in Rows)
            {
                type.ActualHeight = 0;
                type.ActualYPos = 0;
            }

            foreach (ColumnType type in Columns)
            {
                type.ActualWidth = 0;
                type.ActualXPos = 0;
            }
        }

        /// <summary>
        /// Runs one layout pass: applies new bounds to this container if they changed, normalizes
        /// percent shares, clears computed values, visits each cell row by row to set its row's
        /// height and column's width, accumulates positions from the inner bounds origin, gives
        /// leftover space to the last row and column, and places each element. An exception inside
        /// the pass is caught and ends it.
        /// </summary>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            try
            {
                // The container is reset and resized only when the bounds differ from the stored
                // cell bounds; a repeat call with the same bounds goes straight to the grid pass.
                if (cellBounds != bounds)
                { // First case no cellBounds is defined and the bounds are received.
                    ResetDrawing();
                    ApplyDrawingBounds(bounds);
                    ApplyDrawingBoundsToControls(c);
                    ApplyLocationAndSize();
                }

                // Marks the layout as initializing for the rest of the pass; EndInit clears the
                // flag once the elements are placed.
                BeginInit();

                // Check that the row heights defined in percentages does not exceede one.
                CorrectPercentColumns();
                CorrectPercentRows();

                InvalidateCells();

                for (int i = 0; i < Rows.Count; i++)
                {
                    RowType row = Rows[i];

                    for (int j = 0; j < Columns.Count; j++)
                    {
                        ColumnType column = Columns[j];

                        DrawingElement element = null;
                        var elementList = GetElements(i, j);   // We take only the first element into account.
                        if (elementList.Count > 0)
                            element = elementList[0];

                        RowType previousRow = i - 1 >= 0 ? Rows[i - 1] : null;
                        ColumnType previousColum = j - 1 >= 0 ? Columns[j - 1] : null;
                        // Earlier sizes are measured with the current row's and column's own type,
                        // so a percent row counts every earlier row while an absolute row counts
                        // only earlier absolute rows.
                        float heightPrevious = GetTotalActualHeightRowsBefore(i, row.Type);
                        float widthPrevious = GetTotalActualWidthColumnsBefore(j, column.Type);
                        // Space left for percent rows. Example: inner height 300, an absolute row
                        // of 60 and an empty auto-size row with minimum 20 leave 220, so a percent
                        // row at 0.5 is offered 110.
                        float totalHeightAbsolute = InnerBounds.Height - GetTotalActualHeightRowsBefore(Rows.Count, SizeType.AutoSize);
                        float totalWidthAbsolute = InnerBounds.Width - GetTotalActualWidthColumnsBefore(Columns.Count, SizeType.AutoSize);

                        // Define the actual height of the row. It will be defined by the bigger object. (Absolute, auto or percent).
                        if (row.Type == SizeType.Absolute)
                        {
                            // Absolute rows take their configured height unless that runs past the
                            // inner bounds, where they are cut to what remains: inner height 100,
                            // 80 used before and height 30 give 20.
                            if (heightPrevious + row.Height <= InnerBounds.Height)
                                row.ActualHeight = row.Height;
                            else
                                row.ActualHeight = InnerBounds.Height - heightPrevious;
                        }
                        else if (row.Type == SizeType.AutoSize)
                        {
                            // This runs again for every column of the row, so for an auto-size row
                            // the last cell holding an element sets the height; a row without
                            // elements keeps a value from this pass or falls back to its minimum.
                            if (element != null)
                            {
                                if (heightPrevious + element.Height <= InnerBounds.Height)
                                    row.ActualHeight = element.Height;
                                else
                                    row.ActualHeight = InnerBounds.Height - heightPrevious;
                            }
                            else
                                row.ActualHeight = row.ActualHeight > 0 ? row.ActualHeight : row.MinimumHeight;
                        }
                        else if (row.Type == SizeType.Percent)
                        {
                            // Percent rows get their fraction of the space left by absolute and
                            // auto-size rows, cut at the inner bounds like the other modes.
                            if (heightPrevious + totalHeightAbsolute * row.Height <= InnerBounds.Height)
                                row.ActualHeight = totalHeightAbsolute * row.Height;
                            else
                                row.ActualHeight = InnerBounds.Height - heightPrevious;
                        }
                        

                        // Define the actual width of the column. It will be defined by the width of the biggest object.
                        if (column.Type == SizeType.Absolute)
                        {
                            if (widthPrevious + column.Width <= InnerBounds.Width)
                                column.ActualWidth = column.Width;
                            else
                                column.ActualWidth = InnerBounds.Width - widthPrevious;
                        }
                        else if (column.Type == SizeType.AutoSize)
                        {
                            // An auto-size width below the column minimum is raised to it, e.g.
                            // minimum 5 and element width 3 give 5; on overflow the column gets
                            // what remains, even below the minimum. Each row repeats this, so the
                            // last row with an element in the column decides.
                            if (element != null)
                            {
                                // An element without a width of its own (one filling its cell)
                                // takes the column's width.
                                float elementWidth = element.Width > 0 ? element.Width : column.Width;
                                if (widthPrevious + elementWidth <= InnerBounds.Width)
                                    column.ActualWidth = elementWidth < column.MinimumWidth ? column.MinimumWidth : elementWidth;
                                else
                                    column.ActualWidth = InnerBounds.Width - widthPrevious;
                            }
                            else
                                column.ActualWidth = column.ActualWidth > 0 ? column.ActualWidth : column.MinimumWidth;
                        }
                        else if (column.Type == SizeType.Percent)
                        {
                            // Example: inner width 200, an absolute column of 40 and an auto-size
                            // column with a 30-wide element leave 130; a percent column at 1.0
                            // gets 130 if that plus the widths before it fit in 200.
                            if (widthPrevious + totalWidthAbsolute * column.Width <= InnerBounds.Width)
                                column.ActualWidth = totalWidthAbsolute * column.Width;
                            else
                                column.ActualWidth = InnerBounds.Width - widthPrevious;
                        }
                    }
                }

                // Count the height.
                float yPos = InnerBounds.Y;
                // X positions accumulate from the inner left edge and are recomputed for each row
                // with the same result; Y positions accumulate downward from the inner top.
                for (int i = 0; i < Rows.Count; i++)
                {
                    RowType type = Rows[i];

                    float xPos = InnerBounds.X;
                    for (int j = 0; j < Columns.Count; j++)
                    {
                        ColumnType columnType = Columns[j];
                        columnType.ActualXPos = xPos;
                        xPos += columnType.ActualWidth;
                    }

                    type.ActualYPos = yPos;
                    yPos += type.ActualHeight;
                }

                //To avoid that the bounds are wrongly referenced due to rounding-up error, we increase the height and with of the last row and column.
                float actualHeight = 0;
                for (int i = 0; i < Rows.Count; i++)
                {
                    RowType type = Rows[i];
                    actualHeight += type.ActualHeight;
                }
                // Example: inner height 100 and rows summing to 99.5 give the last row another
                // 0.5; a total above the inner height is left unchanged.
                if (actualHeight < InnerBounds.Height)
                    Rows[Rows.Count - 1].ActualHeight += InnerBounds.Height - actualHeight;

                float actualWidth = 0;
                for (int i = 0; i < Columns.Count; i++)
                {
                    ColumnType type = Columns[i];
                    actualWidth += type.ActualWidth;
                }
                if (actualWidth < InnerBounds.Width)
                    Columns[Columns.Count - 1].ActualWidth += InnerBounds.Width - actualWidth;


                // With no elements the pass ends once the grid sizes are stored.
                if (Elements.Count == 0) return;

                // Each cell's elements are placed from the computed sizes; GetWidthOfPanel and
                // GetHeightOfPanel sum the spans.
                for (int i = 0; i < Rows.Count; i++)
                {
                    for (int j = 0; j < Columns.Count; j++)
                    {
                        var elementList = GetElements(i, j);
                        foreach (var element in elementList)
                        {
                            RecalculateLayout(c, element);
                        }
                    }
                }

                EndInit();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets all the <see cref="DrawingElement"/> in a row and column.
        /// </summary>
        public List<DrawingElement> GetElements(int row, int column)
        {
            // Collects elements whose anchor row and column match, in Elements order, into a new
            // list each call; an element spanning into the cell from another anchor is not
            // returned.
            List<DrawingElement> elements = new List<DrawingElement>();

            foreach (DrawingElement element in Elements)
            {
                var pos = element.ContainerData as GridLayoutElement;
                if (pos.Row == row && pos.Column == column) elements.Add(element);
            }
            return elements;

        }

        /// <summary>
        /// Tests cells row by row and returns {row, column} of the first whose rectangle contains
        /// the point, or null. With a visible area set, cells are shifted by its origin, so the
        /// point is in visible coordinates. Containment includes left and top edges but not right
        /// and bottom, so a point on a shared edge belongs to the following cell.
        /// </summary>
        public int[] GetRowColumnIndex(float x, float y)
        {
            for (int i = 0; i < Rows.Count; i++)
            {
                RowType row = Rows[i];

                for (int j = 0; j < Columns.Count; j++)
                {
                    ColumnType column = Columns[j];

                    RectangleF rec = new RectangleF(column.ActualXPos, row.ActualYPos, column.ActualWidth, row.ActualHeight);
                    if (VisibleArea != null)
                        rec = new RectangleF(rec.X - VisibleArea.Value.X, rec.Y - VisibleArea.Value.Y, rec.Width, rec.Height);

                    if (rec.Contains(x, y))
                        return new int[2] { i, j };
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the element by Equals and returns its anchor row and column, not its span; null
        /// when it isn't among Elements.
        /// </summary>
        public int[] GetRowColumnIndex(DrawingElement element)
        {

            foreach (var ele in Elements)
            {
                if (element.Equals(ele))
                {
                    var pos = ele.ContainerData as GridLayoutElement;
                    return new int[2] { pos.Row, pos.Column };
                }
            }

            return null;
        }

        /// <summary>
        /// Requires the anchor inside the grid and each span between one and the count; spans are
        /// not measured from the anchor, so column 2 with span 3 in a three-column grid passes.
        /// </summary>
        private bool CheckIfElementInsideGrid(GridLayoutElement gridLayoutElement)
        {
            if (gridLayoutElement.Column < 0 || gridLayoutElement.Column >= Columns.Count)
                return false;

            if (gridLayoutElement.ColumnSpan < 1 || gridLayoutElement.ColumnSpan > Columns.Count)
                return false;

            if (gridLayoutElement.Row < 0 || gridLayoutElement.Row >= Rows.Count)
                return false;

            if (gridLayoutElement.RowSpan < 1 || gridLayoutElement.RowSpan > Rows.Count)
                return false;

            return true;
        }

        /// <summary>
        /// Reports the flag that BeginInit sets and EndInit clears.
        /// </summary>
        public override bool Init
        {
            get { return _init; }
        }

        public override void BeginInit()
        {
            _init = true;
        }

        public override void EndInit()
        {
            _init = false;
        }

        /// <summary>
        /// Forced redraw of the layout.
        /// </summary>
        public override void InvalidateLayout(DrawingElement SourceElement)
        {
            // The source element is ignored and the whole layout is redrawn, which is why the
            // ColumnType setters can pass null.
            NeedsRedraw();
        }

        /// <summary>
        /// Recalculates the layout of all <see cref="DrawingElement"/> in the layout.
        /// </summary>
        /// <param name="ctx">The <see cref="DrawingContext"/> that belongs to the current drawing.</param>
        /// <param name="element">The element to set correctly.</param>
        public override void RecalculateLayout(DrawingContext ctx, DrawingElement element)
        {
            // Starts at the anchor cell's computed position, takes the summed size of the spanned
            // rows and columns, subtracts margins and clamps at zero. Example: anchor column at x
            // 10 spanning widths 40 and 60, with margins 5 and 5, gives x 15 and width 90.
            var pos = element.ContainerData as GridLayoutElement;

            float startX = Columns[pos.Column].ActualXPos;
            float width = GetWidthOfPanel(element);

            float startY = Rows[pos.Row].ActualYPos;
            float height = GetHeightOfPanel(element);

            startX += element.MarginLeft;
            startY += element.MarginTop;
            width = width - element.MarginLeft - element.MarginRight;
            height = height - element.MarginTop - element.MarginBottom;

            if (width < 0) width = 0;
            if (height < 0) height = 0;

            element.SetDrawingBounds(new RectangleF(startX, startY, width, height), ctx);
        }

        /// <summary>
        /// Cell rectangle from the last pass, or RectangleF.Empty for an index outside the grid.
        /// </summary>
        public RectangleF GetPanelCoordinates(int row, int column)
        {
            if (row < 0 || row > Rows.Count - 1) return RectangleF.Empty;
            if (column < 0 || column > Columns.Count - 1) return RectangleF.Empty;

            return new RectangleF(Columns[column].ActualXPos, Rows[row].ActualYPos, Columns[column].ActualWidth, Rows[row].ActualHeight);
        }

        /// <summary>
        /// One Cell per row and column pair, row by row: rows r0, r1 and columns c0, c1 give
        /// (r0,c0), (r0,c1), (r1,c0), (r1,c1).
        /// </summary>
        public List<GridLayoutDrawing.Cell> GetPanels()
        {
            var _cells = new List<GridLayoutDrawing.Cell>();
            foreach (var row in Rows)
            {
                foreach (var column in Columns)
                {
                    _cells.Add(new Cell(row, column));
                }
            }
            return _cells;
        }

        /// <summary>
        /// Pairs a row with a column; PanelSize reads their values when asked, so it reflects the
        /// latest pass, not the time the Cell was made.
        /// </summary>
        public class Cell
        {
            private RowType _row;
            private ColumnType _column;

            public RowType Row
            {
                get { return _row; }
            }

            public ColumnType Column
            {
                get { return _column; }
            }

            public Cell(RowType row, ColumnType column)
            {
                _row = row;
                _column = column;
            }

            public RectangleF PanelSize
            {
                get { return new RectangleF(Column.ActualXPos, Row.ActualYPos, Column.ActualWidth, Row.ActualHeight); }
            }
        }

        /// <summary>
        /// Summed computed height of the spanned rows, or NaN when the element has no grid
        /// position.
        /// </summary>
        public override float GetHeightOfPanel(DrawingElement element)
        {
            var gridElement = element.ContainerData as GridLayoutElement;

            if (gridElement != null)
            {
                float height = 0f;
                // Like RecalculateLayout, this cuts off spans at the grid edge, so a span past
                // the last row is ignored.
                for (int i = gridElement.Row; i < gridElement.Row + gridElement.RowSpan; i++)
                {
                    if (i < Rows.Count) height += Rows[i].ActualHeight;
                }
                return height;
            }
            else
                return float.NaN;
        }

        /// <summary>
        /// Column counterpart of GetHeightOfPanel: columns past the last add nothing, and an
        /// element without a grid position gives NaN.
        /// </summary>
        public override float GetWidthOfPanel(DrawingElement element)
        {
            var gridElement = element.ContainerData as GridLayoutElement;
            if (gridElement!= null)
            {
                float width = 0f;
                for (int i = gridElement.Column; i < gridElement.Column + gridElement.ColumnSpan; i++)
                {
                    if (i < Columns.Count) width += Columns[i].ActualWidth;
                }
                return width;
            }
            else
                return float.NaN;
        }

        public override bool UseDockStyle
        {
            get { return true; }
        }

        /// <summary>
        /// Finds the cell under the point and asks each element anchored there whether its position
        /// contains the given column and row. A point outside every cell gives true, an empty cell
        /// gives false.
        /// </summary>
        public bool IsInCell(float x, float y, int columnIdx, int rowIdx)
        {
            int[] rowColumn = this.GetRowColumnIndex(x, y);
            
            if (rowColumn == null) return true;

            List<DrawingElement> elementList = this.GetElements(rowColumn[0], rowColumn[1]);

            if (elementList.Count == 0) return false;

            foreach (var element in elementList)
            {
                GridLayoutElement gridEle = (GridLayoutElement)element.ContainerData;
                if (gridEle.Contains(columnIdx,rowIdx))
                    return true;
            }

            return false;
        }

        public override DrawingElementContainer DrawingElement
        {
            get { return this; }
        }

        /// <summary>
        /// Draw all components existing in the layout.
        /// </summary>
        protected override void OnDraw(DrawingContext c)
        {
            // Draws only when the grid is shown and the thickness is a number: each cell's
            // computed rectangle, then the inner bounds shrunk by the pen width on every side,
            // e.g. thickness 2 on 100 by 50 gives 96 by 46.
            if (ShowGrid && !Single.IsNaN(BorderThickness))
            {
                using (Pen pen = new Pen(BorderColor, BorderThickness))
                {

                    for (int i = 0; i < Rows.Count; i++)
                    {
                        RowType row = Rows[i];

                        for (int j = 0; j < Columns.Count; j++)
                        {
                            ColumnType column = Columns[j];

                            RectangleF rec = new RectangleF(column.ActualXPos, row.ActualYPos, column.ActualWidth, row.ActualHeight);

                            DrawingHelper.DrawRectangle(c.graphics, pen, rec);
                        }
                    }

                    var rect = this.InnerBounds;
                    rect.Inflate(-pen.Width, -pen.Width);
                    DrawingHelper.DrawRectangle(c.graphics, pen, rect);
                }
            }
        }

        /// <summary>
        /// Clears both selections; called at the start of each resize-mode PointTest and on
        /// MouseUp.
        /// </summary>
        private void ResetSelection()
        {
            _IsColumnSelected = false;
            _SelectedColumnIndex = -1;

            _IsRowSelected = false;
            _SelectedRowIndex = -1;
        }

        /// <summary>
        /// As an iterator, this changes the selection fields only while the caller enumerates. The
        /// point is shifted by the visible area origin into layout coordinates. In resize mode,
        /// each inner boundary within 4 units yields a hit for this layout; indexes start at 1, so
        /// the top and left outer edges are never picked. Elements are then tested last to first,
        /// and each drawn, visible one containing the point passes on its own results.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            float xCoor = ctx.X;
            float yCoor = ctx.Y;

            if (VisibleArea != null)
            {
                xCoor += VisibleArea.Value.X;
                yCoor += VisibleArea.Value.Y;
            }

            if (EnableResizeMode)
            {
                ResetSelection();
                for (int i = 1; i < Rows.Count; i++)
                {
                    RowType row = Rows[i];
                    double dist = AuxMath.DistancePointToLine(new PointF(0, row.ActualYPos), new PointF(InnerBounds.Right, row.ActualYPos), new PointF(xCoor, yCoor));
                    // If several boundaries are near, each yields a hit and the last one checked
                    // keeps the selection.
                    if (dist < 4)
                    {
                        _IsRowSelected = true;
                        _SelectedRowIndex = i;
                        yield return new PointTestResult(this, 0, 1);
                    }
                }

                // A row and a column can both be selected near a crossing; MouseDown and MouseMove
                // then act on the column.
                for (int i = 1; i < Columns.Count; i++)
                {
                    ColumnType type = Columns[i];
                    double dist = AuxMath.DistancePointToLine(new PointF(type.ActualXPos, 0), new PointF(type.ActualXPos, InnerBounds.Bottom), new PointF(xCoor, yCoor));
                    if (dist < 4)
                    {
                        _IsColumnSelected = true;
                        _SelectedColumnIndex = i;
                        yield return new PointTestResult(this, 0, 1);
                    }
                }
            }

            for (int i = Elements.Count - 1; i >= 0; i--)
            {
                DrawingElement element = Elements[i];
                if (element.IsDrawn && !element.IsInvisible() && element.CellBounds.Contains(xCoor, yCoor))
                {
                    foreach (PointTestResult res in element.PointTest(ctx))
                        yield return res;
                }
            }

        }

        /// <summary>
        /// Any left press is taken here and returns true, boundary selected or not. For boundary i
        /// the resized item is i - 1, whose far edge is the boundary; _CurrentPos records that edge
        /// once, staying set until MouseUp.
        /// </summary>
        public override bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                _IsGridPressed = true;

                if (_IsColumnSelected)
                {
                    ColumnType column = Columns[_SelectedColumnIndex - 1];
                    if (Single.IsNaN(_CurrentPos))
                        _CurrentPos = column.ActualXPos + column.ActualWidth;
                    _DragOffset = mousePosMm.X - _CurrentPos;
                }
                else if (_IsRowSelected)
                {
                    RowType row = Rows[_SelectedRowIndex - 1];
                    if (float.IsNaN(_CurrentPos))
                        _CurrentPos = row.ActualYPos + row.ActualHeight;
                    _DragOffset = mousePosMm.Y - _CurrentPos;
                }

                return true;
            }
            return base.MouseDown(e, mousePosMm, IsSender, mouseState);
        }

        /// <summary>
        /// _DragOffset is recomputed from _CurrentPos, so the new size equals the pointer
        /// coordinate minus the item's start: a column starting at 20 with the pointer at 95
        /// becomes 75 wide if that meets its minimum. The Width setter stores the value as given. A
        /// redraw is requested even when the size is rejected.
        /// </summary>
        public override bool MouseMove(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState, CartesianAxis axis)
        {
            if (_IsGridPressed)
            {

                if (_IsColumnSelected)
                {
                    ColumnType column = Columns[_SelectedColumnIndex - 1];
                    _DragOffset = mousePosMm.X - _CurrentPos;                    
                    float newwidth = _CurrentPos + _DragOffset - column.ActualXPos;
                    if (newwidth >= column.MinimumWidth)
                        column.Width = newwidth;
                    NeedsRedraw();
                }
                else if (_IsRowSelected)
                {
                    RowType row = Rows[_SelectedRowIndex - 1];                    
                    _DragOffset = mousePosMm.Y - _CurrentPos;
                    float newHeight = _CurrentPos + _DragOffset - row.ActualYPos;
                    if (newHeight >= row.MinimumHeight)
                        row.Height = newHeight;
                    NeedsRedraw();
                }

                return true;
            }

            return base.MouseMove(e, mousePosMm, IsSender, mouseState, axis);
        }

        /// <summary>
        /// Ends any drag by clearing selections, the pressed flag and the anchor, then passes the
        /// event on.
        /// </summary>
        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            ResetSelection();
            _IsGridPressed = false;
            _CurrentPos = float.NaN;
            base.MouseUp(e, mousePosMm, IsSender, mouseState);
        }

    }

    /// <summary>
    /// Holds a column's mode and configured size, set by users of the grid, and its computed width
    /// and left edge, which SetDrawingBounds writes. Type, MinimumWidth and Width setters call the
    /// layout's InvalidateLayout.
    /// </summary>
    public class ColumnType
    {
        private SizeType _type;
        private float _width;
        private float _ActualWidth;
        private float _ActualXPos;
        private GridLayoutDrawing _layout;
        private float _MinimumWidth;
        private int _index;

        public GridLayoutDrawing Layout
        {
            get { return _layout; }
            set { _layout = value; }
        }

        /// <summary>
        /// Assigns fields without the setters, so no redraw is requested: percent mode at 50,
        /// minimum 5, and a computed width of NaN until a pass sets it.
        /// </summary>
        public ColumnType(GridLayoutDrawing layout, int index)
        {
            _layout = layout;
            _MinimumWidth = 5f;
            _type = SizeType.Percent;
            _width = 50;
            _ActualWidth = float.NaN;
            this.Index = index;
        }

        /// <summary>
        /// Goes through the setters, so the layout is redrawn on creation and a null layout would
        /// throw a NullReferenceException.
        /// </summary>
        public ColumnType(GridLayoutDrawing layout, SizeType type, float width, int index)
            : this(layout, index)
        {
            this.Type = type;
            this.Width = width;
        }

        public SizeType Type
        {
            get { return _type; }
            set { _type = value; _layout.InvalidateLayout(null); }
        }

        public float MinimumWidth
        {
            get { return _MinimumWidth; }
            set { _MinimumWidth = value; _layout.InvalidateLayout(null); }
        }

        public float Width
        {
            // Percent widths are stored as percentages and read as fractions: a stored 50 reads as
            // 0.5, while absolute 50 reads as 50. The getter uses the current Type, so switching
            // the mode reinterprets the stored number.
            get { return Type == SizeType.Percent ? _width / 100 : _width; }
            set { _width = value; _layout.InvalidateLayout(null); }
        }

        /// <summary>
        /// Written by each layout pass without a redraw; InvalidateCells zeroes it at the start of
        /// each pass.
        /// </summary>
        public float ActualWidth
        {
            get { return _ActualWidth; }
            set { _ActualWidth = value; }
        }

        public float ActualXPos
        {
            get { return _ActualXPos; }
            set { _ActualXPos = value; }
        }

        /// <summary>
        /// Taken from the count when the column is appended; RemoveColumn removes only from the
        /// end, so it stays equal to the list position there.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }
    }
}
