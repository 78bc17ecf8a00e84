// Stand-in for BrightIdeasSoftware.TreeListView: an ObjectListView whose rows form a tree. The
// caller says through CanExpandGetter and ChildrenGetter which models have children; a click on
// the +/- box (or the Right/Left key) expands or collapses a row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class TreeListView : ObjectListView
    {
        public delegate bool CanExpandGetterDelegate(object model);

        public delegate IEnumerable ChildrenGetterDelegate(object model);

        private const int IndentWidth = 16;

        private sealed class Row
        {
            public object Model;
            public int Depth;
        }

        private readonly List<Row> _rows = new List<Row>();
        private readonly HashSet<object> _expanded = new HashSet<object>();
        private IEnumerable _roots;

        public TreeListView()
        {
            VirtualMode = true;
            OwnerDraw = true;
        }

        public CanExpandGetterDelegate CanExpandGetter { get; set; }

        public ChildrenGetterDelegate ChildrenGetter { get; set; }

        public override IEnumerable Objects
        {
            get { return _roots; }
            set
            {
                _roots = value;
                _expanded.Clear();
                Rebuild();
            }
        }

        /// <summary>Shows the children of model, when it is shown and can have children.</summary>
        public void Expand(object model)
        {
            if (model == null || !CanExpand(model) || !_expanded.Add(model))
                return;
            Rebuild();
        }

        private void Collapse(object model)
        {
            if (_expanded.Remove(model))
                Rebuild();
        }

        protected override object GetModelObject(int index)
        {
            return index >= 0 && index < _rows.Count ? _rows[index].Model : null;
        }

        private bool CanExpand(object model)
        {
            return CanExpandGetter != null && CanExpandGetter(model);
        }

        /// <summary>Lays out the visible rows again: the roots and the children of expanded rows.</summary>
        private void Rebuild()
        {
            object selected = SelectedObject;
            SelectedIndices.Clear();
            _rows.Clear();
            if (_roots != null)
                AddRows(_roots, 0);
            VirtualListSize = _rows.Count;
            int index = _rows.FindIndex(r => r.Model == selected);
            if (selected != null && index >= 0)
                SelectedIndices.Add(index);
            Invalidate();
        }

        private void AddRows(IEnumerable models, int depth)
        {
            foreach (object model in models)
            {
                _rows.Add(new Row { Model = model, Depth = depth });
                if (_expanded.Contains(model) && ChildrenGetter != null)
                {
                    IEnumerable children = ChildrenGetter(model);
                    if (children != null)
                        AddRows(children, depth + 1);
                }
            }
        }

        protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
        {
            Row row = _rows[e.ItemIndex];
            var item = new ListViewItem(ColumnText(0, row.Model)) { Tag = row.Model };
            for (int i = 1; i < Columns.Count; i++)
                item.SubItems.Add(ColumnText(i, row.Model));
            e.Item = item;
            base.OnRetrieveVirtualItem(e);
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            base.OnDrawSubItem(e);
            bool selected = SelectedIndices.Contains(e.ItemIndex);
            Color back = selected ? SystemColors.Highlight : BackColor;
            Color fore = selected ? SystemColors.HighlightText : ForeColor;
            using (var brush = new SolidBrush(back))
                e.Graphics.FillRectangle(brush, e.Bounds);

            Rectangle textBounds = e.Bounds;
            if (e.ColumnIndex == 0 && e.ItemIndex < _rows.Count)
            {
                Row row = _rows[e.ItemIndex];
                int x = e.Bounds.X + row.Depth * IndentWidth;
                if (CanExpand(row.Model))
                {
                    var box = new Rectangle(x + 3, e.Bounds.Y + (e.Bounds.Height - 9) / 2, 8, 8);
                    using (var pen = new Pen(fore))
                    {
                        e.Graphics.DrawRectangle(pen, box);
                        int midY = box.Y + box.Height / 2, midX = box.X + box.Width / 2;
                        e.Graphics.DrawLine(pen, box.X + 2, midY, box.Right - 2, midY);
                        if (!_expanded.Contains(row.Model))
                            e.Graphics.DrawLine(pen, midX, box.Y + 2, midX, box.Bottom - 2);
                    }
                }
                int indent = (row.Depth + 1) * IndentWidth;
                textBounds = new Rectangle(e.Bounds.X + indent, e.Bounds.Y, Math.Max(0, e.Bounds.Width - indent), e.Bounds.Height);
            }
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, Font, textBounds, fore,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            ListViewHitTestInfo hit = HitTest(e.Location);
            if (hit.Item != null && e.Button == MouseButtons.Left)
            {
                Row row = _rows[hit.Item.Index];
                int glyphLeft = hit.Item.Bounds.X + row.Depth * IndentWidth;
                if (e.X >= glyphLeft && e.X < glyphLeft + IndentWidth && CanExpand(row.Model))
                {
                    Toggle(row.Model);
                    return;
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            object model = SelectedObject;
            if (model != null && e.KeyCode == Keys.Right && !_expanded.Contains(model))
            {
                Expand(model);
                e.Handled = true;
            }
            else if (model != null && e.KeyCode == Keys.Left && _expanded.Contains(model))
            {
                Collapse(model);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        private void Toggle(object model)
        {
            if (_expanded.Contains(model))
                Collapse(model);
            else
                Expand(model);
        }
    }
}
