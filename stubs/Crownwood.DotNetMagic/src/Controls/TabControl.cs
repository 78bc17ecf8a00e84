// Stand-in for Crownwood.DotNetMagic.Controls.TabControl: tabs drawn in a strip on top, the
// selected page's control shown below. Clicking a tab selects it; the strip may show a close
// button, a drop-down list of all pages and arrows that scroll tabs which do not fit.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Controls
{
    public class TabControl : Control
    {
        public delegate void DoubleClickTabHandler(TabControl sender, TabPage page);

        private const int HeaderHeight = 24;
        private const int ButtonWidth = 16;
        private const int TabCloseSize = 10;

        private readonly ToolTip _toolTip = new ToolTip();
        private int _selectedIndex = -1;
        private int _firstVisible;
        private string _toolTipText;
        private bool _showClose = true;
        private bool _showArrows = true;
        private bool _showDropSelect = true;
        private Font _boldFont;

        public TabControl()
        {
            TabPages = new TabPageCollection(this);
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>Raised when a tab is double clicked.</summary>
        public event DoubleClickTabHandler DoubleClickTab;

        public TabPageCollection TabPages { get; private set; }

        /// <summary>The leaf of tabbed groups this control shows, if any.</summary>
        internal TabGroupLeaf Leaf { get; set; }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value < -1 || value >= TabPages.Count || value == _selectedIndex)
                    return;
                TabPage old = SelectedTab;
                if (old != null)
                    old.DisplayControl.Visible = false;
                _selectedIndex = value;
                TabPage page = SelectedTab;
                if (page != null)
                {
                    Control display = page.DisplayControl;
                    display.Bounds = DisplayRectangle;
                    display.Visible = true;
                    display.BringToFront();
                    EnsureVisible(value);
                }
                Invalidate();
                Leaf?.TabbedGroups?.OnSelectionChanged(Leaf);
            }
        }

        public TabPage SelectedTab
        {
            get { return _selectedIndex >= 0 && _selectedIndex < TabPages.Count ? TabPages[_selectedIndex] : null; }
            set { SelectedIndex = TabPages.IndexOf(value); }
        }

        /// <summary>Whether a close button for the selected page is shown.</summary>
        public bool ShowClose
        {
            get { return _showClose; }
            set { _showClose = value; Invalidate(); }
        }

        /// <summary>Whether arrows scroll the tabs when they do not fit.</summary>
        public bool ShowArrows
        {
            get { return _showArrows; }
            set { _showArrows = value; Invalidate(); }
        }

        /// <summary>Whether a button lists all pages to pick one.</summary>
        public bool ShowDropSelect
        {
            get { return _showDropSelect; }
            set { _showDropSelect = value; Invalidate(); }
        }

        /// <summary>Whether a tab shows its page's ToolTip when the mouse rests on it.</summary>
        public bool ToolTips { get; set; } = true;

        /// <summary>Whether a tab shows its full title as tool tip when it has no ToolTip.</summary>
        public bool TextTips { get; set; }

        public Color TextInactiveColor { get; set; } = SystemColors.GrayText;

        public VisualAppearance Appearance { get; set; }

        public OfficeStyle OfficeStyle { get; set; }

        public bool OfficeDockSides { get; set; }

        public VisualStyle Style { get; set; }

        /// <summary>The area the selected page's control fills.</summary>
        public override Rectangle DisplayRectangle
        {
            get { return new Rectangle(1, HeaderHeight, Math.Max(0, Width - 2), Math.Max(0, Height - HeaderHeight - 1)); }
        }

        /// <summary>The page that shows control (or is it).</summary>
        public TabPage TabPageFromControl(Control control)
        {
            foreach (TabPage page in TabPages)
            {
                if (page.DisplayControl == control)
                    return page;
            }
            return null;
        }

        internal void OnPageAdded(TabPage page, int index)
        {
            if (page.Owner != null && page.Owner != this)
                page.Owner.TabPages.Remove(page);
            page.Owner = this;
            Control display = page.DisplayControl;
            display.Visible = false;
            display.Bounds = DisplayRectangle;
            Controls.Add(display);
            if (_selectedIndex >= index)
                _selectedIndex++;
            Leaf?.TabbedGroups?.OnPageAdded(page);
            if (_selectedIndex < 0 || page.SelectOnAdd)
                SelectedIndex = index;
            Invalidate();
        }

        internal void OnPageRemoved(TabPage page, int index)
        {
            Controls.Remove(page.DisplayControl);
            page.Owner = null;
            if (index < _selectedIndex)
            {
                _selectedIndex--;
            }
            else if (index == _selectedIndex)
            {
                // The page right of the removed one (or the new last page) becomes selected.
                _selectedIndex = -1;
                if (TabPages.Count > 0)
                    SelectedIndex = Math.Min(index, TabPages.Count - 1);
                else
                    Leaf?.TabbedGroups?.OnSelectionChanged(Leaf);
            }
            _firstVisible = Math.Max(0, Math.Min(_firstVisible, TabPages.Count - 1));
            Invalidate();
            Leaf?.TabbedGroups?.OnPageRemoved(Leaf);
        }

        /// <summary>Shows page.Control in place of old after the page's Control changed.</summary>
        internal void ReplaceDisplayControl(TabPage page, Control old)
        {
            bool selected = page == SelectedTab;
            Controls.Remove(old);
            Control display = page.DisplayControl;
            display.Bounds = DisplayRectangle;
            display.Visible = selected;
            Controls.Add(display);
            if (selected)
                display.BringToFront();
            Leaf?.TabbedGroups?.OnTabPageControlChanged(page);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // A strip scrolled while the control had no width yet shows all its tabs once they fit.
            if (!Overflows)
                _firstVisible = 0;
            TabPage page = SelectedTab;
            if (page != null)
                page.DisplayControl.Bounds = DisplayRectangle;
        }

        private Rectangle StripBounds
        {
            get
            {
                int buttons = (_showClose ? 1 : 0) + (_showDropSelect ? 1 : 0) + (_showArrows && Overflows ? 2 : 0);
                return new Rectangle(0, 0, Math.Max(0, Width - buttons * ButtonWidth - 2), HeaderHeight);
            }
        }

        private int TabWidth(TabPage page)
        {
            Font font = page.BoldSelectedPage && page == SelectedTab ? BoldFont : Font;
            int width = TextRenderer.MeasureText(page.Title, font).Width + 12 + (page.Image != null ? 18 : 0) + (page.CloseButton.Visible ? TabCloseSize + 4 : 0);
            return Math.Min(width, 250);
        }

        private Font BoldFont
        {
            get { return _boldFont ?? (_boldFont = new Font(Font, FontStyle.Bold)); }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            _boldFont = null;
            base.OnFontChanged(e);
        }

        private bool Overflows
        {
            get
            {
                int total = 0;
                foreach (TabPage page in TabPages)
                    total += TabWidth(page);
                return total > Width - 3 * ButtonWidth;
            }
        }

        /// <summary>The tabs that are shown, with their bounds.</summary>
        private List<KeyValuePair<TabPage, Rectangle>> VisibleTabs()
        {
            var tabs = new List<KeyValuePair<TabPage, Rectangle>>();
            Rectangle strip = StripBounds;
            int x = 2;
            for (int i = _firstVisible; i < TabPages.Count; i++)
            {
                int width = TabWidth(TabPages[i]);
                if (x >= strip.Right)
                    break;
                tabs.Add(new KeyValuePair<TabPage, Rectangle>(TabPages[i], new Rectangle(x, 2, Math.Min(width, strip.Right - x), HeaderHeight - 2)));
                x += width;
            }
            return tabs;
        }

        private void EnsureVisible(int index)
        {
            if (index < _firstVisible)
            {
                _firstVisible = index;
                return;
            }
            while (_firstVisible < index && !VisibleTabs().Exists(t => t.Key == TabPages[index] && t.Value.Right <= StripBounds.Right))
                _firstVisible++;
        }

        /// <summary>The strip buttons from the right: close, drop-down list, scroll right, scroll left.</summary>
        private Rectangle ButtonBounds(int slot)
        {
            return new Rectangle(Width - (slot + 1) * ButtonWidth - 2, 4, ButtonWidth, HeaderHeight - 8);
        }

        private enum StripButton { None, Close, DropSelect, ScrollRight, ScrollLeft }

        private StripButton ButtonAt(Point p)
        {
            int slot = 0;
            if (_showClose && ButtonBounds(slot++).Contains(p))
                return StripButton.Close;
            if (_showDropSelect && ButtonBounds(slot++).Contains(p))
                return StripButton.DropSelect;
            if (_showArrows && Overflows)
            {
                if (ButtonBounds(slot++).Contains(p))
                    return StripButton.ScrollRight;
                if (ButtonBounds(slot).Contains(p))
                    return StripButton.ScrollLeft;
            }
            return StripButton.None;
        }

        /// <summary>Where the close button of a tab with bounds r is drawn.</summary>
        private static Rectangle TabCloseBounds(Rectangle r)
        {
            return new Rectangle(r.Right - TabCloseSize - 5, r.Y + (r.Height - TabCloseSize) / 2, TabCloseSize, TabCloseSize);
        }

        private TabPage TabAt(Point p)
        {
            foreach (var tab in VisibleTabs())
            {
                if (tab.Value.Contains(p))
                    return tab.Key;
            }
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Y >= HeaderHeight)
                return;
            Leaf?.TabbedGroups?.OnLeafActivated(Leaf);
            TabPage page = TabAt(e.Location);
            if (page != null && e.Button == MouseButtons.Left && page.CloseButton.Visible
                && VisibleTabs().Exists(t => t.Key == page && TabCloseBounds(t.Value).Contains(e.Location)))
            {
                ClosePage(page);
                return;
            }
            if (page != null)
            {
                SelectedTab = page;
                if (e.Button == MouseButtons.Left)
                    Leaf?.TabbedGroups?.OnPageClicked(page);
                else if (e.Button == MouseButtons.Right)
                    Leaf?.TabbedGroups?.ShowPageContextMenu(this, page, e.Location);
                return;
            }
            if (e.Button != MouseButtons.Left)
                return;
            switch (ButtonAt(e.Location))
            {
                case StripButton.Close:
                    if (SelectedTab != null)
                        ClosePage(SelectedTab);
                    break;
                case StripButton.DropSelect:
                    var menu = new ContextMenuStrip();
                    foreach (TabPage p in TabPages)
                    {
                        TabPage target = p;
                        menu.Items.Add(new ToolStripMenuItem(p.Title, p.Image, (s, a) => SelectedTab = target) { Checked = p == SelectedTab });
                    }
                    menu.Closed += (s, a) => BeginInvoke((MethodInvoker)menu.Dispose);
                    menu.Show(this, ButtonBounds(_showClose ? 1 : 0).Left, HeaderHeight);
                    break;
                case StripButton.ScrollRight:
                    if (_firstVisible < TabPages.Count - 1)
                        _firstVisible++;
                    Invalidate();
                    break;
                case StripButton.ScrollLeft:
                    if (_firstVisible > 0)
                        _firstVisible--;
                    Invalidate();
                    break;
            }
        }

        /// <summary>The user pressed a close button of page: ClosePressed, and in tabbed groups their close request.</summary>
        private void ClosePage(TabPage page)
        {
            page.OnClosePressed();
            if (Leaf?.TabbedGroups != null && TabPages.Contains(page))
                Leaf.TabbedGroups.RequestClose(this, page, false);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            TabPage page = e.Y < HeaderHeight ? TabAt(e.Location) : null;
            if (page != null)
                DoubleClickTab?.Invoke(this, page);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            TabPage page = e.Y < HeaderHeight ? TabAt(e.Location) : null;
            string text = page == null ? null
                : ToolTips && !string.IsNullOrEmpty(page.ToolTip) ? page.ToolTip
                : TextTips ? page.Title : null;
            if (text != _toolTipText)
            {
                _toolTipText = text;
                _toolTip.SetToolTip(this, text);
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            Leaf?.TabbedGroups?.OnLeafActivated(Leaf);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            bool active = Leaf == null || Leaf.TabbedGroups == null || Leaf.TabbedGroups.ActiveLeaf == Leaf;
            using (var strip = new SolidBrush(SystemColors.Control))
                g.FillRectangle(strip, 0, 0, Width, HeaderHeight);
            using (var pen = new Pen(SystemColors.ControlDark))
            {
                g.DrawLine(pen, 0, HeaderHeight - 1, Width, HeaderHeight - 1);
                g.DrawRectangle(pen, 0, HeaderHeight - 1, Width - 1, Height - HeaderHeight);
            }

            foreach (var tab in VisibleTabs())
            {
                TabPage page = tab.Key;
                Rectangle r = tab.Value;
                bool selected = page == SelectedTab;
                Color back = selected
                    ? (page.SelectBackColor.IsEmpty ? (active ? SystemColors.Window : SystemColors.ControlLightLight) : page.SelectBackColor)
                    : (page.InactiveBackColor.IsEmpty ? SystemColors.Control : page.InactiveBackColor);
                Color fore = selected
                    ? (page.SelectTextColor.IsEmpty ? ForeColor : page.SelectTextColor)
                    : (page.InactiveTextColor.IsEmpty ? TextInactiveColor : page.InactiveTextColor);
                using (var brush = new SolidBrush(back))
                    g.FillRectangle(brush, r);
                if (selected)
                {
                    using (var pen = new Pen(SystemColors.ControlDark))
                        g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height);
                    using (var pen = new Pen(back))
                        g.DrawLine(pen, r.X + 1, r.Bottom - 1, r.Right - 2, r.Bottom - 1);
                }
                int textX = r.X + 6;
                if (page.Image != null)
                {
                    g.DrawImage(page.Image, new Rectangle(textX, r.Y + (r.Height - 16) / 2, 16, 16));
                    textX += 18;
                }
                Font font = page.BoldSelectedPage && selected ? BoldFont : Font;
                int textRight = r.Right - 2;
                if (page.CloseButton.Visible)
                {
                    Rectangle c = TabCloseBounds(r);
                    using (var pen = new Pen(fore))
                    {
                        g.DrawLine(pen, c.Left + 2, c.Top + 2, c.Right - 2, c.Bottom - 2);
                        g.DrawLine(pen, c.Left + 2, c.Bottom - 2, c.Right - 2, c.Top + 2);
                    }
                    textRight = c.Left - 2;
                }
                TextRenderer.DrawText(g, page.Title, font, new Rectangle(textX, r.Y, Math.Max(0, textRight - textX), r.Height), fore,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }

            int slot = 0;
            using (var pen = new Pen(ForeColor, 1.5f))
            using (var brush = new SolidBrush(ForeColor))
            {
                if (_showClose)
                {
                    Rectangle b = ButtonBounds(slot++);
                    int cx = b.X + b.Width / 2, cy = b.Y + b.Height / 2;
                    g.DrawLine(pen, cx - 4, cy - 4, cx + 4, cy + 4);
                    g.DrawLine(pen, cx - 4, cy + 4, cx + 4, cy - 4);
                }
                if (_showDropSelect)
                    DrawTriangle(g, brush, ButtonBounds(slot++), 0);
                if (_showArrows && Overflows)
                {
                    DrawTriangle(g, brush, ButtonBounds(slot++), 1);
                    DrawTriangle(g, brush, ButtonBounds(slot), -1);
                }
            }
        }

        /// <summary>A small triangle pointing down (0), right (1) or left (-1).</summary>
        private static void DrawTriangle(Graphics g, Brush brush, Rectangle b, int direction)
        {
            int cx = b.X + b.Width / 2, cy = b.Y + b.Height / 2;
            Point[] points = direction == 0
                ? new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) }
                : new[] { new Point(cx - 2 * direction, cy - 4), new Point(cx - 2 * direction, cy + 4), new Point(cx + 2 * direction, cy) };
            g.FillPolygon(brush, points);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
