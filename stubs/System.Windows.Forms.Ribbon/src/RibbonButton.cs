// Stand-in for System.Windows.Forms.RibbonButton and the orb menu's items (RibbonOrbMenuItem,
// RibbonOrbRecentItem): a button that raises Click, may toggle Checked, and as a split button
// opens its DropDownItems from its arrow part.
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public class RibbonButton : RibbonItem
    {
        private bool _checked;

        public RibbonButton()
        {
            DropDownItems = new RibbonItemCollection(() => { });
        }

        public RibbonButton(string text) : this()
        {
            Text = text;
        }

        /// <summary>Raised when Checked changes (also lets a data binding read it back).</summary>
        public event EventHandler CheckedChanged;

        /// <summary>Raised before DropDownItems are shown.</summary>
        public event EventHandler DropDownShowing;

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                UpdateHostControl();
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Whether a click toggles Checked.</summary>
        public bool CheckOnClick { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RibbonItemCollection DropDownItems { get; private set; }

        public RibbonButtonStyle Style { get; set; }

        public RibbonArrowDirection DropDownArrowDirection { get; set; }

        /// <summary>The DPI the small image was drawn for.</summary>
        public float SmallImageDpi { get; set; } = 96f;

        internal override void PerformClick()
        {
            if (!Enabled)
                return;
            if (CheckOnClick)
                Checked = !Checked;
            OnClick(EventArgs.Empty);
        }

        /// <summary>Raises DropDownShowing and shows DropDownItems below control.</summary>
        internal void ShowDropDown(Control control)
        {
            DropDownShowing?.Invoke(this, EventArgs.Empty);
            var menu = new ContextMenuStrip();
            foreach (RibbonItem item in DropDownItems)
                menu.Items.Add(RibbonMenu.CreateMenuItem(item));
            menu.Closed += (s, e) => control.BeginInvoke((MethodInvoker)menu.Dispose);
            menu.Show(control, new Point(0, control.Height));
        }

        internal override Control CreateHostControl()
        {
            return new RibbonButtonControl(this);
        }
    }

    /// <summary>An entry of the orb menu's left column.</summary>
    public class RibbonOrbMenuItem : RibbonButton
    {
    }

    /// <summary>An entry of the orb menu's list of recent files.</summary>
    public class RibbonOrbRecentItem : RibbonButton
    {
        public RibbonOrbRecentItem(string text) : base(text)
        {
        }
    }

    /// <summary>Builds menu entries for ribbon items (orb menu, drop-down buttons).</summary>
    internal static class RibbonMenu
    {
        public static ToolStripItem CreateMenuItem(RibbonItem item)
        {
            if (item is RibbonSeparator)
                return new ToolStripSeparator();
            var button = item as RibbonButton;
            var menuItem = new ToolStripMenuItem(item.Text, item.SmallImage ?? item.Image)
            {
                Enabled = item.Enabled,
                Checked = button != null && button.Checked,
                ToolTipText = item.ToolTip,
            };
            menuItem.Click += (s, e) => item.PerformClick();
            return menuItem;
        }
    }

    /// <summary>
    /// Shows a RibbonButton: with an Image, a large button (image above the text) as high as the
    /// panel; else a small one (small image left of the text). Checked buttons are drawn pressed;
    /// a split button's arrow part opens its drop-down.
    /// </summary>
    internal class RibbonButtonControl : Control
    {
        private const int ArrowSize = 12;
        private readonly RibbonButton _button;
        private bool _hot;
        private bool _pressed;

        public RibbonButtonControl(RibbonButton button)
        {
            _button = button;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, false);
        }

        private bool IsLarge
        {
            get { return _button.Image != null; }
        }

        private bool IsSplit
        {
            get { return _button.Style == RibbonButtonStyle.SplitDropDown; }
        }

        /// <summary>The size the button needs; large buttons take rowHeight * 3.</summary>
        public Size GetPreferredSize(int rowHeight)
        {
            Size text = TextRenderer.MeasureText(_button.Text ?? string.Empty, Font);
            if (IsLarge)
                return new Size(Math.Max(_button.Image.Width + 8, text.Width + 8) + (IsSplit ? ArrowSize : 0), rowHeight * 3);
            int imageWidth = _button.SmallImage != null ? 20 : 0;
            return new Size(text.Width + imageWidth + 8 + (IsSplit ? ArrowSize : 0), rowHeight);
        }

        private Rectangle ArrowBounds
        {
            get { return IsSplit ? new Rectangle(Width - ArrowSize, 0, ArrowSize, Height) : Rectangle.Empty; }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            _hot = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            _hot = false;
            _pressed = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _pressed = true;
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            bool wasPressed = _pressed;
            _pressed = false;
            Invalidate();
            base.OnMouseUp(e);
            if (!wasPressed || e.Button != MouseButtons.Left || !ClientRectangle.Contains(e.Location))
                return;
            if (ArrowBounds.Contains(e.Location))
                _button.ShowDropDown(this);
            else
                _button.PerformClick();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle r = ClientRectangle;
            Color back = _button.Checked || _pressed ? Color.FromArgb(252, 216, 137)
                : _hot && Enabled ? Color.FromArgb(253, 236, 176) : Color.Transparent;
            if (back != Color.Transparent)
            {
                using (var brush = new SolidBrush(back))
                    g.FillRectangle(brush, r);
                using (var pen = new Pen(Color.FromArgb(194, 169, 120)))
                    g.DrawRectangle(pen, 0, 0, r.Width - 1, r.Height - 1);
            }

            Color fore = Enabled ? ForeColor : SystemColors.GrayText;
            Rectangle body = IsSplit ? new Rectangle(0, 0, r.Width - ArrowSize, r.Height) : r;
            if (IsLarge)
            {
                Image image = _button.Image;
                var imageBounds = new Rectangle(body.X + (body.Width - image.Width) / 2, 3, image.Width, image.Height);
                DrawImage(g, image, imageBounds);
                var textBounds = new Rectangle(body.X, imageBounds.Bottom + 2, body.Width, body.Height - imageBounds.Bottom - 2);
                TextRenderer.DrawText(g, _button.Text, Font, textBounds, fore, TextFormatFlags.HorizontalCenter | TextFormatFlags.Top | TextFormatFlags.WordBreak);
            }
            else
            {
                int x = body.X + 4;
                if (_button.SmallImage != null)
                {
                    DrawImage(g, _button.SmallImage, new Rectangle(x, (body.Height - 16) / 2, 16, 16));
                    x += 20;
                }
                TextRenderer.DrawText(g, _button.Text, Font, new Rectangle(x, 0, body.Right - x, body.Height), fore, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }

            if (IsSplit)
            {
                Rectangle a = ArrowBounds;
                int cx = a.X + a.Width / 2, cy = a.Y + a.Height / 2;
                using (var brush = new SolidBrush(fore))
                    g.FillPolygon(brush, new[] { new Point(cx - 3, cy - 1), new Point(cx + 4, cy - 1), new Point(cx, cy + 3) });
            }
        }

        private void DrawImage(Graphics g, Image image, Rectangle bounds)
        {
            if (Enabled)
                g.DrawImage(image, bounds);
            else
                ControlPaint.DrawImageDisabled(g, image, bounds.X, bounds.Y, Color.Transparent);
        }
    }
}
