// Stand-in for System.Windows.Forms.RibbonPanel: a titled group of items on a ribbon tab. Its
// items are laid out in columns: a large button fills a column, smaller items stack three high.
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public class RibbonPanel : Component
    {
        private string _text;

        public RibbonPanel()
        {
            Items = new RibbonItemCollection(() => Owner?.Relayout());
        }

        internal Ribbon Owner { get; set; }

        internal RibbonPanelControl HostControl { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RibbonItemCollection Items { get; private set; }

        [Localizable(true)]
        public string Text
        {
            get { return _text; }
            set { _text = value; Owner?.Relayout(); }
        }

        /// <summary>The "more" button of the caption, which this panel does not show.</summary>
        public bool ButtonMoreEnabled { get; set; }

        public bool ButtonMoreVisible { get; set; }

        /// <summary>Where the panel stands in its tab's content area (empty while not shown).</summary>
        public Rectangle ContentBounds
        {
            get { return HostControl == null ? Rectangle.Empty : HostControl.Bounds; }
        }
    }

    /// <summary>Shows a RibbonPanel: its items above, its text centred at the bottom.</summary>
    internal class RibbonPanelControl : Control
    {
        public const int RowHeight = 22;
        private const int CaptionHeight = 16;
        private readonly RibbonPanel _panel;

        public RibbonPanelControl(RibbonPanel panel, Padding itemMargin, Font font)
        {
            _panel = panel;
            Font = font;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            int x = itemMargin.Left, row = 0, columnWidth = 0;
            int top = itemMargin.Top;
            foreach (RibbonItem item in panel.Items)
            {
                Control control = item.CreateHostControl();
                item.HostControl = control;
                if (control == null)
                    continue;
                control.Font = Font;
                Size size = control is RibbonButtonControl ? ((RibbonButtonControl)control).GetPreferredSize(RowHeight)
                    : item is RibbonSeparator ? new Size(2, RowHeight * 3)
                    : control.AutoSize ? control.GetPreferredSize(Size.Empty) : control.Size;
                size.Height = Math.Max(size.Height, RowHeight);
                int rows = Math.Min(3, (size.Height + RowHeight - 1) / RowHeight);
                if (row + rows > 3)
                {
                    x += columnWidth + itemMargin.Horizontal;
                    row = 0;
                    columnWidth = 0;
                }
                control.Bounds = new Rectangle(x, top + row * RowHeight, size.Width, rows == 3 ? RowHeight * 3 : size.Height);
                columnWidth = Math.Max(columnWidth, size.Width);
                row += rows;
                Controls.Add(control);
                item.UpdateHostControl();
            }
            int contentWidth = x + columnWidth + itemMargin.Right;
            Size captionSize = TextRenderer.MeasureText(panel.Text ?? string.Empty, Font);
            Size = new Size(Math.Max(contentWidth, captionSize.Width + 12), top + RowHeight * 3 + itemMargin.Bottom + CaptionHeight);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var caption = new Rectangle(0, Height - CaptionHeight, Width, CaptionHeight);
            using (var brush = new SolidBrush(Color.FromArgb(213, 225, 242)))
                e.Graphics.FillRectangle(brush, caption);
            TextRenderer.DrawText(e.Graphics, _panel.Text, Font, caption, Color.FromArgb(62, 106, 170), TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            using (var pen = new Pen(Color.FromArgb(176, 199, 230)))
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
        }
    }
}
