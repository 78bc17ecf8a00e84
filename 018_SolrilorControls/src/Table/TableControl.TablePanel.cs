using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solrilor.Controls.Table.Nodes;
using Solrilor.Utils;

namespace Solrilor.Controls.Table
{
    public partial class TableControl
    {
        /// <summary>
        /// The scrolling surface of a TableControl. Each paint lays the visible rows out again
        /// (setting every node's Bounds, CellBounds and ExpanderBounds in content coordinates: the
        /// header and TopOffset above the first row, one indent per level), then draws rows,
        /// expanders, tree lines and the header. Mouse, key and drag input is handled here and then
        /// raised on the TableControl.
        /// </summary>
        public class TablePanel : Panel, ISuspendDrawing
        {
            private const string DragFormat = "Solrilor.Controls.Table.Nodes";
            private const int ResizeGrip = 3;

            private readonly TableControl _owner;
            private readonly List<Node> _rows = new List<Node>();
            private readonly List<KeyValuePair<Column, RectangleF>> _headerCells = new List<KeyValuePair<Column, RectangleF>>();
            private int _suspendDrawingCount;
            private Node _anchorNode;
            private Node _mouseDownNode;
            private Node _mouseOverNode;
            private Point _mouseDownLocation;
            private bool _mouseSelecting;
            private Column _resizingColumn;
            private float _resizeStartX;
            private float _resizeStartWidth;
            private Control _editor;
            private RowEventArgs _editArgs;

            internal TablePanel(TableControl owner)
            {
                _owner = owner;
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
                AutoScroll = true;
                TabStop = true;
                BackColor = SystemColors.Window;
            }

            /// <summary>
            /// The rows of the last layout, top to bottom.
            /// </summary>
            internal IList<Node> Rows
            {
                get { return _rows; }
            }

            internal int ContentWidth { get; private set; }

            internal int ContentHeight { get; private set; }

            private float HeaderHeight
            {
                get { return _owner.EnableMainColumnHeader && _owner.MainAssociatedColumns != null ? _owner.NodeHeight : 0f; }
            }

            #region ISuspendDrawing

            public bool DrawingSuspended
            {
                get { return _suspendDrawingCount > 0; }
            }

            public void SuspendDrawing()
            {
                _suspendDrawingCount++;
            }

            public void ResumeDrawing()
            {
                ResumeDrawing(true);
            }

            public void ResumeDrawing(bool refresh)
            {
                if (_suspendDrawingCount > 0)
                    _suspendDrawingCount--;
                if (refresh && _suspendDrawingCount == 0)
                    Refresh();
            }

            /// <summary>
            /// Only invalidates, so nodes and columns may ask for a repaint while they are painted.
            /// </summary>
            public override void Refresh()
            {
                if (!DrawingSuspended)
                    Invalidate();
            }

            #endregion

            #region Layout

            private void LayoutRows(Graphics g)
            {
                _rows.Clear();
                float y = HeaderHeight + _owner.TopOffset.PixelValue;
                float width = 0f;
                LayoutRows(g, _owner.GetFilteredNodesOrAllNodes(), ref y, ref width);
                FitAutoSizeColumns(g);
                int contentWidth = (int)Math.Ceiling(Math.Max(width, LayoutHeader(g)));
                int contentHeight = (int)Math.Ceiling(y);
                if (contentWidth != ContentWidth || contentHeight != ContentHeight)
                {
                    ContentWidth = contentWidth;
                    ContentHeight = contentHeight;
                    AutoScrollMinSize = new Size(contentWidth, contentHeight);
                    _owner.ContentSizeChanged();
                }
            }

            private void LayoutRows(Graphics g, IList<Node> nodes, ref float y, ref float width)
            {
                foreach (Node node in _owner.SortForDisplay(nodes))
                {
                    if (!node.Visible)
                        continue;
                    width = Math.Max(width, LayoutNode(g, node, y));
                    y += node.Bounds.Height;
                    _rows.Add(node);
                    LayoutRows(g, node.Children, ref y, ref width);
                }
            }

            /// <summary>
            /// Places one row at y and returns its right edge. The row is as high as its tallest
            /// measured cell, at least the node's Height.
            /// </summary>
            private float LayoutNode(Graphics g, Node node, float y)
            {
                float indent = _owner.Indent;
                float x = (node.Level + 1) * indent;
                TableGraphicContext ctx = CreateContext(g, node);
                List<object> values = _owner.GetCellValues(node);
                // Collapsing a group clears the Bounds, and with them the Height, of its
                // descendants; such a row starts again from its hosted control or the table's
                // row height.
                float baseHeight = node.Height > 0f ? node.Height : (node.UserControl != null ? node.UserControl.Height : _owner.NodeHeight);
                float height = baseHeight;
                node.CellBounds.Clear();
                if (node.AssociatedColumns == null || node.AssociatedColumns.Columns.Count == 0)
                {
                    float textWidth = g.MeasureString(node.Text ?? "", _owner.Font).Width + 2 * CellPadding;
                    node.CellBounds.Add(new RectangleF(x, y, textWidth, height));
                    x += textWidth;
                }
                else
                {
                    IList<Column> columns = node.AssociatedColumns.Columns;
                    for (int i = 0; i < columns.Count; i++)
                        node.CellBounds.Add(RectangleF.Empty);
                    foreach (Column column in _owner.GetDisplayColumns(node.AssociatedColumns))
                    {
                        if (!column.Visible)
                            continue;
                        int index = columns.IndexOf(column);
                        object value = index < values.Count ? values[index] : null;
                        RectangleF cell = new RectangleF(x, y, column.Width.PixelValue, baseHeight);
                        float cellHeight = node.MeasureCellSize(ctx, cell, column, index, value).Height;
                        if (column.AdaptHeightToContent && value != null)
                            cellHeight = Math.Max(cellHeight, g.MeasureString(value.ToString(), _owner.Font, (int)Math.Max(1f, cell.Width - 2 * CellPadding)).Height);
                        height = Math.Max(height, cellHeight);
                        node.CellBounds[index] = cell;
                        x += cell.Width;
                    }
                }
                for (int i = 0; i < node.CellBounds.Count; i++)
                    if (!node.CellBounds[i].IsEmpty)
                        node.CellBounds[i] = new RectangleF(node.CellBounds[i].X, y, node.CellBounds[i].Width, height);
                float start = (node.Level + 1) * indent;
                node.Bounds = new RectangleF(start, y, x - start, height);
                Group group = node as Group;
                if (group != null)
                    group.ExpanderBounds = group.HasChildren ? group.CalculateExpanderBounds(new RectangleF(node.Level * indent, y, indent, height)) : RectangleF.Empty;
                return x;
            }

            /// <summary>
            /// AutoSize columns take the width of their widest cell text among the rows.
            /// </summary>
            private void FitAutoSizeColumns(Graphics g)
            {
                foreach (AssociatedColumns columns in _owner.UsedColumnSets())
                    for (int i = 0; i < columns.Columns.Count; i++)
                        if (columns.Columns[i].AutoSize)
                            _owner.FitColumn(g, columns, i);
            }

            /// <summary>
            /// Places the header cells of the main set in line with its rows and returns the right
            /// edge.
            /// </summary>
            private float LayoutHeader(Graphics g)
            {
                _headerCells.Clear();
                AssociatedColumns main = _owner.MainAssociatedColumns;
                if (HeaderHeight <= 0f)
                    return 0f;
                Node firstRow = _rows.Find(row => row.AssociatedColumns == main);
                float x = firstRow != null ? firstRow.Bounds.X : (Math.Max(main.Level, 0) + 1) * _owner.Indent;
                foreach (Column column in _owner.GetDisplayColumns(main))
                {
                    if (!column.Visible)
                        continue;
                    _headerCells.Add(new KeyValuePair<Column, RectangleF>(column, new RectangleF(x, 0, column.Width.PixelValue, HeaderHeight)));
                    x += column.Width.PixelValue;
                }
                return x;
            }

            private TableGraphicContext CreateContext(Graphics g, Node node)
            {
                if (_editArgs != null && _editArgs.EditingNode == node)
                    return new TableGraphicContext(g, _editArgs);
                return new TableGraphicContext(g);
            }

            #endregion

            #region Painting

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Graphics g = e.Graphics;
                LayoutRows(g);
                g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
                RectangleF visible = new RectangleF(-AutoScrollPosition.X, -AutoScrollPosition.Y, ClientSize.Width, ClientSize.Height);
                for (int i = 0; i < _rows.Count; i++)
                {
                    Node row = _rows[i];
                    if (row.Bounds.Bottom >= visible.Top && row.Bounds.Top <= visible.Bottom)
                        PaintRow(g, row, i);
                }
                if (_owner.ShowCollapseLines)
                    PaintCollapseLines(g);
                g.ResetTransform();
                g.TranslateTransform(AutoScrollPosition.X, 0);
                PaintHeader(g);
                g.ResetTransform();
                if (_rows.Count == 0 && !string.IsNullOrEmpty(_owner.TextForNoData))
                    DrawingHelper.RenderText(g, _owner.TextForNoData, _owner.Font, SystemBrushes.GrayText, ClientRectangle, ContentAlignment.MiddleCenter);
            }

            private void PaintRow(Graphics g, Node node, int rowIndex)
            {
                TableGraphicContext ctx = CreateContext(g, node);
                bool selected = _owner.SelectedNodes.Contains(node);
                if (node.BackColor != Color.Transparent && node.BackColor.A > 0)
                    using (SolidBrush brush = new SolidBrush(node.BackColor))
                        g.FillRectangle(brush, node.Bounds);
                else if (node.AssociatedColumns != null && node.AssociatedColumns.EnableAlternatingBackColor && rowIndex % 2 == 1)
                    g.FillRectangle(SystemBrushes.Control, node.Bounds);
                List<object> values = _owner.GetCellValues(node);
                IList<Column> columns = node.AssociatedColumns == null ? null : node.AssociatedColumns.Columns;
                for (int index = 0; index < node.CellBounds.Count; index++)
                {
                    RectangleF cell = node.CellBounds[index];
                    if (cell.IsEmpty)
                        continue;
                    Column column = columns != null && index < columns.Count ? columns[index] : null;
                    object value = column == null ? node.Text : (index < values.Count ? values[index] : null);
                    node.PaintBackground(ctx, cell, index);
                    if (selected)
                        using (SolidBrush brush = new SolidBrush(Color.FromArgb(90, SystemColors.Highlight)))
                            g.FillRectangle(brush, cell);
                    if (node.PaintCell(ctx, cell, column, index, value) && value != null)
                    {
                        RectangleF textBounds = RectangleF.Inflate(cell, -CellPadding, 0);
                        ContentAlignment alignment = column == null ? node.ContentAlignment : column.TextAlignment;
                        DrawingHelper.RenderText(g, value.ToString(), _owner.Font, SystemBrushes.WindowText, textBounds, alignment, true, true);
                    }
                    g.DrawRectangle(SystemPens.ControlLight, cell.X, cell.Y, cell.Width - 1, cell.Height - 1);
                }
                Group group = node as Group;
                if (group != null && !group.ExpanderBounds.IsEmpty && node.PaintExpander(ctx, group.ExpanderBounds))
                    PaintExpanderBox(g, group);
            }

            /// <summary>
            /// A 9-pixel box with a minus, or a plus while collapsed.
            /// </summary>
            private static void PaintExpanderBox(Graphics g, Group group)
            {
                PointF center = DrawingHelper.GetCenterPoint(group.ExpanderBounds);
                RectangleF box = new RectangleF((int)center.X - 4, (int)center.Y - 4, 8, 8);
                g.FillRectangle(SystemBrushes.Window, box);
                g.DrawRectangle(SystemPens.ControlDark, box.X, box.Y, box.Width, box.Height);
                g.DrawLine(SystemPens.ControlText, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
                if (!group.IsExpanded)
                    g.DrawLine(SystemPens.ControlText, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
            }

            /// <summary>
            /// Dotted lines from each shown parent's expander down to its children.
            /// </summary>
            private void PaintCollapseLines(Graphics g)
            {
                float indent = _owner.Indent;
                using (Pen pen = new Pen(Color.Gray))
                {
                    pen.DashStyle = DashStyle.Dot;
                    foreach (Node row in _rows)
                    {
                        if (row.Parent == null || !_rows.Contains(row.Parent))
                            continue;
                        float x = row.Parent.Level * indent + indent / 2f;
                        float y = row.Bounds.Top + row.Bounds.Height / 2f;
                        g.DrawLine(pen, x, row.Parent.Bounds.Bottom, x, y);
                        g.DrawLine(pen, x, y, row.Bounds.X, y);
                    }
                }
            }

            private void PaintHeader(Graphics g)
            {
                if (_headerCells.Count == 0)
                    return;
                float height = HeaderHeight;
                g.FillRectangle(SystemBrushes.Control, -AutoScrollPosition.X, 0, ClientSize.Width, height);
                foreach (KeyValuePair<Column, RectangleF> cell in _headerCells)
                {
                    RectangleF bounds = cell.Value;
                    g.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                    if (cell.Key.DrawHeader)
                        DrawingHelper.RenderText(g, cell.Key.Name, _owner.Font, SystemBrushes.ControlText, RectangleF.Inflate(bounds, -CellPadding, 0), cell.Key.TextAlignment, true, true);
                    if (cell.Key.SortType != SortType.None)
                    {
                        float cx = bounds.Right - 8, cy = bounds.Top + bounds.Height / 2f;
                        PointF[] triangle = cell.Key.SortType == SortType.Ascending
                            ? new[] { new PointF(cx - 3, cy + 2), new PointF(cx + 3, cy + 2), new PointF(cx, cy - 2) }
                            : new[] { new PointF(cx - 3, cy - 2), new PointF(cx + 3, cy - 2), new PointF(cx, cy + 2) };
                        g.FillPolygon(SystemBrushes.ControlDark, triangle);
                    }
                }
            }

            protected override void OnScroll(ScrollEventArgs se)
            {
                base.OnScroll(se);
                Invalidate();
            }

            #endregion

            #region Hit testing

            private Point ToContent(Point client)
            {
                return new Point(client.X - AutoScrollPosition.X, client.Y - AutoScrollPosition.Y);
            }

            /// <summary>
            /// The row at a content point, over the whole width, TouchNodeOffset included.
            /// </summary>
            private Node RowAt(Point content)
            {
                foreach (Node row in _rows)
                    if (content.Y >= row.Bounds.Top - _owner.TouchNodeOffset && content.Y < row.Bounds.Bottom + _owner.TouchNodeOffset)
                        return row;
                return null;
            }

            private Column HeaderColumnAt(Point client, out bool onRightEdge)
            {
                onRightEdge = false;
                if (client.Y >= HeaderHeight)
                    return null;
                float x = client.X - AutoScrollPosition.X;
                foreach (KeyValuePair<Column, RectangleF> cell in _headerCells)
                {
                    if (x >= cell.Value.Left && x < cell.Value.Right + ResizeGrip)
                    {
                        onRightEdge = x >= cell.Value.Right - ResizeGrip;
                        return cell.Key;
                    }
                }
                return null;
            }

            private MouseEventArgs ToContentArgs(MouseEventArgs e)
            {
                Point content = ToContent(e.Location);
                return new MouseEventArgs(e.Button, e.Clicks, content.X, content.Y, e.Delta);
            }

            #endregion

            #region Mouse

            protected override void OnMouseDown(MouseEventArgs e)
            {
                Focus();
                EndEdit();
                bool onEdge;
                Column headerColumn = HeaderColumnAt(e.Location, out onEdge);
                if (headerColumn != null || e.Y < HeaderHeight)
                {
                    if (headerColumn != null && onEdge && !headerColumn.FixedSize && e.Button == MouseButtons.Left)
                    {
                        _resizingColumn = headerColumn;
                        _resizeStartX = e.X;
                        _resizeStartWidth = headerColumn.Width.PixelValue;
                    }
                    base.OnMouseDown(e);
                    _owner.RaiseMouseEvent(e, _owner.OnMouseDown);
                    return;
                }
                Point content = ToContent(e.Location);
                Node node = RowAt(content);
                _mouseDownNode = node;
                _mouseDownLocation = e.Location;
                _mouseSelecting = false;
                Group group = node as Group;
                if (group != null && group.ExpanderBounds.Contains(content) && e.Button == MouseButtons.Left)
                {
                    group.IsExpanded = !group.IsExpanded;
                    _mouseDownNode = null;
                }
                else if (node == null)
                {
                    if (!_owner.AlwaysSelectOneNode && e.Button == MouseButtons.Left)
                        _owner.SelectOnly(null);
                }
                else
                {
                    if (e.Button == MouseButtons.Left)
                        ClickSelect(node);
                    else if (!_owner.SelectedNodes.Contains(node) && node.GetSelectionMode() != TableSelectionMode.None)
                        _owner.SelectOnly(node);
                    int cellIndex = node.CellIndex(content.X, content.Y);
                    _mouseSelecting = _owner.EnableMouseSelection && e.Button == MouseButtons.Left && cellIndex >= 0
                        && node.AssociatedColumns != null && cellIndex >= node.AssociatedColumns.MouseSelectionStartsFrom;
                    node.OnMouseDown(ToContentArgs(e));
                }
                base.OnMouseDown(e);
                _owner.RaiseMouseEvent(e, _owner.OnMouseDown);
            }

            /// <summary>
            /// Plain click: only this row. Ctrl: toggles the row. Shift: the rows from the last
            /// clicked one to this one. A node whose GetSelectionMode is None is not selected, One
            /// ignores Ctrl and Shift.
            /// </summary>
            private void ClickSelect(Node node)
            {
                TableSelectionMode mode = node.GetSelectionMode() ?? TableSelectionMode.Multiple;
                if (mode == TableSelectionMode.None)
                    return;
                Keys modifiers = ModifierKeys;
                if (mode == TableSelectionMode.Multiple && (modifiers & Keys.Shift) == Keys.Shift && _anchorNode != null && _rows.Contains(_anchorNode))
                {
                    _owner.SelectRange(RowsBetween(_anchorNode, node), (modifiers & Keys.Control) == Keys.Control);
                    return;
                }
                _anchorNode = node;
                if (mode == TableSelectionMode.Multiple && (modifiers & Keys.Control) == Keys.Control)
                {
                    if (_owner.SelectedNodes.Contains(node))
                    {
                        if (!_owner.AlwaysSelectOneNode || _owner.SelectedNodes.Count > 1)
                            _owner.SelectedNodes.Remove(node);
                    }
                    else if (_owner.IsSelectableInMultiSelection(node))
                        _owner.SelectedNodes.Add(node);
                    return;
                }
                if (_owner.SelectedNodes.Count != 1 || _owner.SelectedNodes[0] != node)
                    _owner.SelectOnly(node);
            }

            private List<Node> RowsBetween(Node from, Node to)
            {
                int a = _rows.IndexOf(from), b = _rows.IndexOf(to);
                if (a > b)
                {
                    int swap = a;
                    a = b;
                    b = swap;
                }
                return _rows.GetRange(a, b - a + 1);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                if (_resizingColumn != null)
                {
                    _resizingColumn.Width = Solrilor.Utils.GDI.DIP.FromPixels(Math.Max(1f, _resizeStartWidth + e.X - _resizeStartX));
                    base.OnMouseMove(e);
                    return;
                }
                bool onEdge;
                Column headerColumn = HeaderColumnAt(e.Location, out onEdge);
                Cursor = headerColumn != null && onEdge && !headerColumn.FixedSize ? Cursors.VSplit : Cursors.Default;
                Point content = ToContent(e.Location);
                Node node = e.Y < HeaderHeight ? null : RowAt(content);
                if (node != _mouseOverNode)
                {
                    if (_mouseOverNode != null)
                        _mouseOverNode.OnMouseLeave(ToContentArgs(e));
                    _mouseOverNode = node;
                }
                if (node != null)
                    node.OnMouseMove(ToContentArgs(e));
                if (e.Button == MouseButtons.Left && _mouseDownNode != null)
                {
                    if (_mouseSelecting)
                    {
                        if (node != null && _anchorNode != null && _rows.Contains(_anchorNode))
                            _owner.SelectRange(RowsBetween(_anchorNode, node), false);
                    }
                    else if (_owner.EnableDragDrop && DragDistanceReached(e.Location) && _owner.SelectedNodes.Contains(_mouseDownNode))
                    {
                        _mouseDownNode = null;
                        StartDrag();
                    }
                }
                base.OnMouseMove(e);
                _owner.RaiseMouseEvent(e, _owner.OnMouseMove);
            }

            private bool DragDistanceReached(Point location)
            {
                Size drag = SystemInformation.DragSize;
                return Math.Abs(location.X - _mouseDownLocation.X) > drag.Width / 2 || Math.Abs(location.Y - _mouseDownLocation.Y) > drag.Height / 2;
            }

            /// <summary>
            /// Drags the data a CollectDragDropData handler gave (with its effects), else the
            /// selected nodes; the nodes always travel along for reordering inside the table.
            /// </summary>
            private void StartDrag()
            {
                DragDropDataEventArgs args = _owner.RaiseCollectDragDropData();
                // A handler's DataObject is dragged itself: Mono's DataObject(object) keeps a data object as one item.
                DataObject data = args.Data as DataObject ?? (args.Handled ? new DataObject(args.Data) : new DataObject());
                data.SetData(DragFormat, new List<Node>(args.SelectedNodes));
                DragDropEffects effects = args.Effects != DragDropEffects.None ? args.Effects : DragDropEffects.Copy | DragDropEffects.Move;
                DoDragDrop(data, effects);
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                if (_resizingColumn != null)
                {
                    _resizingColumn = null;
                    base.OnMouseUp(e);
                    _owner.RaiseMouseEvent(e, _owner.OnMouseUp);
                    return;
                }
                bool onEdge;
                Column headerColumn = HeaderColumnAt(e.Location, out onEdge);
                if (e.Y < HeaderHeight)
                {
                    if (headerColumn != null && !onEdge && e.Button == MouseButtons.Left)
                        headerColumn.ToggleSort();
                    else if (e.Button == MouseButtons.Right && _owner.EnableContextMenu)
                        _owner.ShowReorderColumnDialog();
                }
                else
                {
                    Node node = RowAt(ToContent(e.Location));
                    if (node != null)
                        node.OnMouseUp(ToContentArgs(e));
                    if (e.Button == MouseButtons.Right && _owner.EnableContextMenu)
                        ShowContextMenu(node, e.Location);
                }
                _mouseDownNode = null;
                _mouseSelecting = false;
                base.OnMouseUp(e);
                _owner.RaiseMouseEvent(e, _owner.OnMouseUp);
            }

            private void ShowContextMenu(Node node, Point location)
            {
                MenuOpeningEventArgs args = _owner.RaiseContextMenuOpening(node);
                if (args.AbortOpening || args.MenuItems == null || args.MenuItems.Count == 0)
                    return;
                ContextMenuStrip menu = new ContextMenuStrip();
                menu.Items.AddRange(args.MenuItems.ToArray());
                menu.Closed += (sender, e) => BeginInvoke(new Action(menu.Dispose));
                menu.Show(this, location);
            }

            protected override void OnMouseClick(MouseEventArgs e)
            {
                Node node = e.Y < HeaderHeight ? null : RowAt(ToContent(e.Location));
                if (node != null)
                    node.OnMouseClick(ToContentArgs(e));
                base.OnMouseClick(e);
                _owner.RaiseMouseEvent(e, _owner.OnMouseClick);
            }

            /// <summary>
            /// Raises CellDoubleClick for the cell under the mouse; a control the handler puts into
            /// the arguments edits the cell when the node, the column and the table allow editing.
            /// </summary>
            protected override void OnMouseDoubleClick(MouseEventArgs e)
            {
                Point content = ToContent(e.Location);
                Node node = e.Y < HeaderHeight ? null : RowAt(content);
                Group group = node as Group;
                if (node != null && (group == null || !group.ExpanderBounds.Contains(content)))
                {
                    int index = node.CellIndex(content.X, content.Y);
                    if (index >= 0)
                    {
                        CellEventArgs args = new CellEventArgs(node, index);
                        _owner.RaiseCellDoubleClick(args);
                        Column column = node.AssociatedColumns != null && index < node.AssociatedColumns.Columns.Count ? node.AssociatedColumns.Columns[index] : null;
                        if (args.Control != null && !_owner.ReadOnly && node.RowEdit && (column == null || column.RowEdit))
                            BeginEdit(node, index, args.Control);
                    }
                }
                base.OnMouseDoubleClick(e);
                _owner.RaiseMouseEvent(e, _owner.OnMouseDoubleClick);
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                if (_mouseOverNode != null)
                {
                    _mouseOverNode.OnMouseLeave(new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0));
                    _mouseOverNode = null;
                }
                Cursor = Cursors.Default;
                base.OnMouseLeave(e);
                _owner.OnMouseLeave(e);
            }

            #endregion

            #region Cell editing

            private void BeginEdit(Node node, int index, Control editor)
            {
                EndEdit();
                RectangleF cell = node.CellBounds[index];
                _editArgs = new RowEventArgs(node, index, _owner.SelectedNodes);
                _editArgs.Control = editor;
                _editor = editor;
                editor.Bounds = new Rectangle((int)cell.X + AutoScrollPosition.X, (int)cell.Y + AutoScrollPosition.Y, (int)cell.Width, Math.Max(editor.Height, (int)cell.Height));
                Controls.Add(editor);
                editor.Leave += Editor_Leave;
                editor.KeyDown += Editor_KeyDown;
                editor.Focus();
                Invalidate();
            }

            /// <summary>
            /// Takes the editing control off the table; Enter, Escape and leaving it end editing.
            /// </summary>
            private void EndEdit()
            {
                Control editor = _editor;
                if (editor == null)
                    return;
                _editor = null;
                _editArgs = null;
                editor.Leave -= Editor_Leave;
                editor.KeyDown -= Editor_KeyDown;
                Controls.Remove(editor);
                Invalidate();
            }

            private void Editor_Leave(object sender, EventArgs e)
            {
                EndEdit();
            }

            private void Editor_KeyDown(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                {
                    e.Handled = true;
                    EndEdit();
                    Focus();
                }
            }

            #endregion

            #region Keys

            protected override bool IsInputKey(Keys keyData)
            {
                switch (keyData & Keys.KeyCode)
                {
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Home:
                    case Keys.End:
                        return true;
                }
                return base.IsInputKey(keyData);
            }

            /// <summary>
            /// Up and Down (Shift: extend), Home and End move the selection; Left collapses and
            /// Right expands the selected group; Ctrl+A selects all rows.
            /// </summary>
            protected override void OnKeyDown(KeyEventArgs e)
            {
                Node current = _owner.SelectedNode;
                int index = current == null ? -1 : _rows.IndexOf(current);
                Node target = null;
                switch (e.KeyCode)
                {
                    case Keys.Up:
                        target = index > 0 ? _rows[index - 1] : (_rows.Count > 0 && index < 0 ? _rows[0] : null);
                        break;
                    case Keys.Down:
                        target = index + 1 < _rows.Count ? _rows[index + 1] : null;
                        break;
                    case Keys.Home:
                        target = _rows.Count > 0 ? _rows[0] : null;
                        break;
                    case Keys.End:
                        target = _rows.Count > 0 ? _rows[_rows.Count - 1] : null;
                        break;
                    case Keys.Left:
                    case Keys.Right:
                        Group group = current as Group;
                        if (group != null)
                            group.IsExpanded = e.KeyCode == Keys.Right;
                        break;
                    case Keys.A:
                        if (e.Control)
                            _owner.SelectRange(_rows, false);
                        break;
                }
                if (target != null)
                {
                    if (e.Shift && _anchorNode != null && _rows.Contains(_anchorNode))
                        _owner.SelectRange(RowsBetween(_anchorNode, target), false);
                    else
                    {
                        _anchorNode = target;
                        _owner.SelectOnly(target);
                    }
                    ScrollToRow(target);
                }
                base.OnKeyDown(e);
                _owner.RaiseKeyDown(e);
            }

            protected override void OnKeyUp(KeyEventArgs e)
            {
                base.OnKeyUp(e);
                _owner.RaiseKeyUp(e);
            }

            private void ScrollToRow(Node row)
            {
                float top = row.Bounds.Top - HeaderHeight;
                float bottom = row.Bounds.Bottom;
                int y = -AutoScrollPosition.Y;
                if (top < y)
                    y = (int)top;
                else if (bottom > y + ClientSize.Height)
                    y = (int)bottom - ClientSize.Height;
                AutoScrollPosition = new Point(-AutoScrollPosition.X, Math.Max(0, y));
            }

            #endregion

            #region Drag and drop

            protected override void OnDragEnter(DragEventArgs drgevent)
            {
                base.OnDragEnter(drgevent);
                _owner.RaiseDragEnter(drgevent);
            }

            /// <summary>
            /// Nodes of this table may be dropped on a row with the same parent (Move); a
            /// StartReordering handler can forbid it. Other data is left to the DragOver handlers.
            /// </summary>
            protected override void OnDragOver(DragEventArgs drgevent)
            {
                base.OnDragOver(drgevent);
                _owner.RaiseDragOver(drgevent);
                Node target = RowAt(ToContent(PointToClient(new Point(drgevent.X, drgevent.Y))));
                if (_mouseOverNode != target)
                {
                    if (_mouseOverNode != null)
                        _mouseOverNode.OnDragLeave();
                    _mouseOverNode = target;
                }
                if (target != null)
                    target.OnDragOver(drgevent);
                List<Node> sources = drgevent.Data.GetData(DragFormat) as List<Node>;
                if (sources == null || sources.Count == 0 || !_owner.EnableDragDrop)
                    return;
                drgevent.Effect = CanMove(sources, target) ? DragDropEffects.Move : DragDropEffects.None;
                _owner.RaiseStartReordering(drgevent, sources, target);
            }

            protected override void OnDragDrop(DragEventArgs drgevent)
            {
                base.OnDragDrop(drgevent);
                Node target = RowAt(ToContent(PointToClient(new Point(drgevent.X, drgevent.Y))));
                if (target != null)
                    target.OnDragDrop(drgevent);
                _mouseOverNode = null;
                List<Node> sources = drgevent.Data.GetData(DragFormat) as List<Node>;
                if (sources != null && _owner.EnableDragDrop && CanMove(sources, target))
                {
                    drgevent.Effect = DragDropEffects.Move;
                    ReorderingEventArgs args = _owner.RaiseStartReordering(drgevent, sources, target);
                    if (!args.Handled && drgevent.Effect != DragDropEffects.None)
                        Move(sources, target);
                }
                _owner.RaiseDragDrop(drgevent);
            }

            protected override void OnDragLeave(EventArgs e)
            {
                base.OnDragLeave(e);
                if (_mouseOverNode != null)
                    _mouseOverNode.OnDragLeave();
                _mouseOverNode = null;
                _owner.RaiseDragLeave(e);
            }

            private IList<Node> SiblingsOf(Node node)
            {
                return node.Parent != null ? node.Parent.Children : _owner.Nodes;
            }

            private bool CanMove(List<Node> sources, Node target)
            {
                if (target == null || sources.Contains(target))
                    return false;
                foreach (Node source in sources)
                    if (source.Parent != target.Parent || source.Control != _owner)
                        return false;
                return true;
            }

            /// <summary>
            /// Puts the nodes in front of the target, in their order, within the same list.
            /// </summary>
            private void Move(List<Node> sources, Node target)
            {
                IList<Node> siblings = SiblingsOf(target);
                Utils.Collections.ListWithEvents<Node> list = (Utils.Collections.ListWithEvents<Node>)siblings;
                int targetIndex = list.IndexOf(target);
                List<Node> moving = new List<Node>(sources);
                moving.Sort((a, b) => list.IndexOf(a).CompareTo(list.IndexOf(b)));
                foreach (Node node in moving)
                {
                    int from = list.IndexOf(node);
                    if (from < targetIndex)
                        list.MoveToRight(from, targetIndex - 1 - from);
                    else
                        list.MoveToLeft(from, from - targetIndex);
                    targetIndex = list.IndexOf(target);
                }
                Refresh();
            }

            #endregion
        }
    }
}
