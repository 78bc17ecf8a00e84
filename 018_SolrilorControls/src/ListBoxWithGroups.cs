/*
 * Owner-drawn list box whose group header rows expand or collapse in place: expanding inserts the
 * group's entries as rows right below its header, and collapsing removes the rows up to the next
 * header. Clicks, double-clicks and the Left key all go through one toggle method, and the
 * headers' IsExpanded flags are the only record of which groups are open. Expansion can be saved
 * and restored by group name, and an optional mode sizes the width to the widest row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Solrilor.Utils.GDI;
using System.Drawing.Text;

namespace Solrilor.Controls
{
    public class ListBoxWithGroups : ListBox
    {
        bool _autoOnlySizeHorizontally = false;
        
        [DllImport("User32.Dll")]
        static extern bool SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        const int WM_VSCROLL = 0x0115;
        const int SB_LINEDOWN = 0x0001;

        /// <summary>
        /// Indent of entry rows relative to headers, used both when drawing and when computing the
        /// preferred width.
        /// </summary>
        DIP _itemOffset = 13;
        public ListBoxWithGroups()
            : base()
        {
            // Variable owner drawing makes the list ask OnMeasureItem for each row's size and
            // leaves painting to OnDrawItem.
            this.DrawMode = DrawMode.OwnerDrawVariable;
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool AutoSizeOnlyHorizontally
        {
            get { return _autoOnlySizeHorizontally; }
            set
            {
                if (_autoOnlySizeHorizontally == value) return;
                _autoOnlySizeHorizontally = value;
                ResizeAutosize();
            }
        }

        internal void ResizeAutosize()
        {
            // Re-applies the current bounds so the SetBoundsCore override recomputes the width
            // from the rows.
            if (AutoSizeOnlyHorizontally)
                SetBoundsCore(this.Left, this.Top, this.Width, this.Height, BoundsSpecified.Size);
        }

        /// <summary>
        /// Returns false and changes nothing unless the index is a group header row; otherwise it
        /// toggles that group and clears the selection.
        /// </summary>
        public bool SwitchGroupExpandedState(int itemIndex)
        {
            ListBox.ObjectCollection items = this.Items;

            ListBoxGroup group = null;
            if (itemIndex >= 0 && itemIndex < Items.Count)
                group = items[itemIndex] as ListBoxGroup;

            if (group != null)
            {
                if (group.IsExpanded) // collapse
                {
                    int count = 0;
                    // Starting after the header, rows are removed until the next header or the
                    // end; the index stays put because each removal shifts the rest up.
                    itemIndex++;
                    while (itemIndex < items.Count && !(items[itemIndex] is ListBoxGroup))
                    {
                        items.RemoveAt(itemIndex);
                        count++;
                    }
                    group.IsExpanded = false;
                    this.SelectedIndex = -1;
                }
                else
                {
                    // Entries go in the group's own order right after the header, e.g. a header at
                    // row 2 with three entries puts them at rows 3, 4 and 5.
                    int pos = 1;
                    for (int i = 0; i < group.Items.Count; i++)
                    {
                        object obj = group.Items[i];
                        items.Insert(itemIndex + pos, obj);
                        pos++;
                    }
                    group.IsExpanded = true;
                    this.SelectedIndex = -1;

                    // here's the hack SendMessage stuff... ListBox has some problems estimating the positions
                    for (int i = 0; i < 4; i++)
                        SendMessage(this.Handle, WM_VSCROLL, SB_LINEDOWN, 0);

                }
                return true;
            }
            else
                return false;
        }

        public void ExpandAll()
        {
                // Items.Count is re-read on each pass, so rows inserted by an expansion are also
                // visited; they are not headers and are passed over.
                for (int i = 0; i < Items.Count; i++)
                {
                    ListBoxGroup group = Items[i] as ListBoxGroup;
                    if (group != null && !group.IsExpanded)
                        this.SwitchGroupExpandedState(i);
                }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            try
            {
                int itemIndex = this.IndexFromPoint(e.Location);
                // A point below the last row gives a negative index and is ignored.
                if (itemIndex < 0) return;

                ListBoxItem item = Items[itemIndex] as ListBoxItem;
                // Disabled entries swallow the click; headers are toggled, and only other rows
                // reach the base handler.
                if (item != null && !item.IsEnabled) return;

                if (!this.SwitchGroupExpandedState(itemIndex))
                    base.OnMouseClick(e);
            }
            catch (Exception)
            {
                // bad 'est fine
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            try
            {
                // Routed like a single click: disabled entries ignore it, headers toggle, other
                // rows go to the base handler, and any exception is discarded.
                int itemIndex = this.IndexFromPoint(e.Location);

                ListBoxItem item = Items[itemIndex] as ListBoxItem;
                if (item != null && !item.IsEnabled) return;

                if (!this.SwitchGroupExpandedState(itemIndex))
                    base.OnMouseDoubleClick(e);
            }
            catch (Exception)
            {
                // bad 'est fine
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Left:
                    // Walks up from the selection to the nearest header at or above it and
                    // collapses that group if open; with no selection the index is -1 and the loop
                    // does not run.
                    for (int i = this.SelectedIndex; i >= 0; i--)
                    {
                        if (Items[i] is ListBoxGroup)
                        {
                            if ((Items[i] as ListBoxGroup).IsExpanded)
                                this.SwitchGroupExpandedState(i);
                            break;
                        }
                    }
                    break;
                case Keys.Right:
                    break;
            }

            base.OnKeyUp(e);
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count) return;
            object item = Items[e.Index];
            int finalWidth = 0;
            if (item is ListBoxGroup)
            {
                ListBoxGroup group = (ListBoxGroup)item;
                using (Font font = new Font(this.Font, FontStyle.Bold))
                {
                    SizeF size = e.Graphics.MeasureString(group.Text, font);
                    finalWidth = (int)Math.Ceiling(size.Width);
                    // Height adds the font's cell descent scaled from design units to font size,
                    // e.g. size 9 with descent 434 and em height 2048 gives ceil(1.91) = 2 on top
                    // of the measured text height.
                    int height = font.FontFamily.GetCellDescent(font.Style);
                    int addHeight = (int)Math.Ceiling(font.Size * height / font.FontFamily.GetEmHeight(FontStyle.Regular));
                    e.ItemHeight = (int)Math.Ceiling(size.Height) + addHeight;
                }
            }
            else
            {
                // Entries are measured in the regular control font, with the same descent rule for
                // height.
                SizeF size = e.Graphics.MeasureString(item.ToString(), this.Font);
                finalWidth = (int)Math.Ceiling(size.Width);
                int height = this.Font.FontFamily.GetCellDescent(this.Font.Style);
                int addHeight = (int)Math.Ceiling(this.Font.Size * height / this.Font.FontFamily.GetEmHeight(FontStyle.Regular));
                e.ItemHeight = (int)Math.Ceiling(size.Height) + addHeight;

            }
            // In auto-width mode a row is as wide as its text plus the icon and a 5 gap, matching
            // where OnDrawItem places header text; otherwise every row spans the control.
            if (AutoSizeOnlyHorizontally)
            {
                Bitmap expand = ResControls.expand;
                Size size = expand.Size.ToPixels(96);
                e.ItemWidth = finalWidth + size.Width + 5.ToPixels();
            }
            else e.ItemWidth = this.Width;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count) return;

            ListBoxGroup group = Items[e.Index] as ListBoxGroup;
            // The whole row is cleared to white first, so headers and unselected entries never
            // show the selection colour.
            using (SolidBrush brush = new SolidBrush(Color.White))
                e.Graphics.FillRectangle(brush, e.Bounds);

            if (group != null)
            {
                Bitmap image = ResControls.expand;
                if (group.IsExpanded)
                    image = ResControls.collapse;
                Size size = image.Size.ToPixels(96);
                // The icon shows collapse while the group is open and expand while it is closed,
                // inset 2 from the row corner.
                e.Graphics.DrawImage(image, new Rectangle(e.Bounds.X + 2.ToPixels(), e.Bounds.Y + 2.ToPixels(), size.Width, size.Height));
                using (Font font = new Font(this.Font, FontStyle.Bold))
                    e.Graphics.DrawString(group.Text, font, Brushes.Black, new Rectangle(e.Bounds.X + size.Width + 5.ToPixels(), e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));

                // A 2-high underline sits 3 above the row bottom, starts under the text and fades
                // from dark grey to white over three quarters of the row width.
                Rectangle lineRect = new Rectangle(e.Bounds.X + size.Width + 5.ToPixels(), e.Bounds.Bottom - 3.ToPixels(), (int)(e.Bounds.Width * 0.75), 2.ToPixels());
                using (LinearGradientBrush brush = new LinearGradientBrush(lineRect, Color.DarkGray, Color.White, LinearGradientMode.Horizontal))
                    e.Graphics.FillRectangle(brush, lineRect);
            }
            else
            {
                ListBoxItem ListBoxItem = Items[e.Index] as ListBoxItem;
                // Entry rows are shifted right by the item offset and shrunk by one on each side;
                // the selection fill covers only this inner rectangle.
                Rectangle r = new Rectangle(e.Bounds.X + this._itemOffset.PixelValueInt, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                r.Inflate(-1.ToPixels(), -1.ToPixels());                
                using (SolidBrush background = new SolidBrush(e.BackColor))
                {
                    if ((e.State & DrawItemState.Selected) != 0)
                        e.Graphics.FillRectangle(background, r);
                    // The same brush is recoloured and reused for the text once any selection fill
                    // is done.
                    background.Color = this.ForeColor;
                    if (ListBoxItem != null)
                    {
                        // Disabled entries are drawn in ControlDark; rows that are not ListBoxItem
                        // objects draw as enabled.
                        if (ListBoxItem.IsEnabled)
                            e.Graphics.DrawString(Items[e.Index].ToString(), this.Font, background, r);
                        else
                            using (SolidBrush disableColor = new SolidBrush(SystemColors.ControlDark))
                                e.Graphics.DrawString(Items[e.Index].ToString(), this.Font, disableColor, r);
                    }
                    else
                        e.Graphics.DrawString(Items[e.Index].ToString(), this.Font, background, r);
                }
            }
        }

        /// <summary>
        /// Records one name and expanded flag per header, in display order; entry rows are not
        /// recorded.
        /// </summary>
        public List<NodeState> SaveState()
        {
            List<NodeState> nodesState = new List<NodeState>();
            foreach (object obj in Items)
            {
                if (obj is ListBoxGroup)
                {
                    ListBoxGroup group = (ListBoxGroup)obj;
                    NodeState ns = new NodeState();
                    ns.NodeName = group.Text;
                    ns.IsExpanded = group.IsExpanded;
                    nodesState.Add(ns);
                }
            }
            return nodesState;
        }

        public void LoadState(List<NodeState> StateList)
        {
            // Layout is suspended during the row changes and always resumed with a repaint, even
            // if a toggle throws.
            this.SuspendLayout();
            try
            {
                // Each saved entry is checked against every header by lower-cased name, and a
                // match whose saved flag is set is passed to the toggle.
                foreach (NodeState ns in StateList)
                {
                    for (int i = 0; i < Items.Count; i++)
                    {
                        object obj = Items[i];
                        if (obj is ListBoxGroup)
                        {
                            ListBoxGroup group = (ListBoxGroup)obj;
                            if (group.Text.ToLower().Equals(ns.NodeName.ToLower()) && ns.IsExpanded)
                            {
                                this.SwitchGroupExpandedState(i);
                            }
                        }
                    }
                }
            }
            finally
            {
                this.ResumeLayout();
                this.Refresh();
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // Only the width comes from the rows; the height stays at the control's current
            // height.
            if (AutoSizeOnlyHorizontally)
            {
                proposedSize = new Size(this.CalculatePreferredSize(proposedSize).Width
                    , this.Height);
                return proposedSize;
            }
            else return base.GetPreferredSize(proposedSize);
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (AutoSizeOnlyHorizontally)
            {
                // The requested width is replaced by the measured one, and Width is added to the
                // flags so the base applies it.
                width = CalculatePreferredSize(new System.Drawing.Size(width, height)).Width;
                specified = specified | BoundsSpecified.Width;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// Ignores the proposed size and adds a 2 margin to both the widest row and the sum of the
        /// row heights.
        /// </summary>
        private Size CalculatePreferredSize(Size proposedSize)
        {
            int bottom = 0, right = 0;
            CalculatePreferredSize(ref bottom, ref right);
            int ourMargin = 2.ToPixels();
            right += ourMargin;
            bottom += ourMargin;

            return new Size(right, bottom);

        }
        /// <summary>
        /// Runs OnMeasureItem on each row with a graphics from the control; each width gets the
        /// vertical scroll bar width and, for entry rows, the item offset, e.g. a 120 entry with a
        /// 17 bar and an offset of 13 counts as 150. right keeps the maximum and bottom the running
        /// total.
        /// </summary>
        private void CalculatePreferredSize(ref int bottom, ref int right)
        {
            using (Graphics g = this.CreateGraphics())
            {
                for (var i = 0; i < Items.Count; i++)
                {
                    object item = Items[i];
                    MeasureItemEventArgs e = new MeasureItemEventArgs(g, i);
                    OnMeasureItem(e);
                    int width = e.ItemWidth;
                    width += SystemInformation.VerticalScrollBarWidth;
                    if (item is ListBoxItem)
                        width += _itemOffset.PixelValueInt;

                    if (right < width)
                        right = width;

                    bottom = bottom + e.ItemHeight;
                }
            }
        }

    }
}
