using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls.ToolBar
{
    /// <summary>
    /// Small borderless window that holds a floating ToolBarStrip. It draws a 2-pixel frame and a
    /// 13-pixel title bar with the strip's text (the strip sits at 2,15 and is 4 pixels narrower
    /// and 17 pixels lower than the form). Dragging the title moves the form, a double click on it
    /// docks the strip again.
    /// </summary>
    public class ToolBarFloatForm : Form
    {
        private const int TitleHeight = 13;
        private readonly ToolBarStrip _strip;
        private Point _dragStart = Point.Empty;

        public ToolBarFloatForm(ToolBarStrip strip)
        {
            _strip = strip;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            Text = strip.Text;
            DoubleBuffered = true;
        }

        private Rectangle TitleBounds
        {
            get { return new Rectangle(2, 1, ClientSize.Width - 4, TitleHeight); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.FillRectangle(SystemBrushes.ActiveCaption, TitleBounds);
            TextRenderer.DrawText(g, _strip.Text, SystemFonts.SmallCaptionFont, TitleBounds, SystemColors.ActiveCaptionText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            g.DrawRectangle(SystemPens.ControlDark, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && TitleBounds.Contains(e.Location))
                _dragStart = e.Location;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragStart != Point.Empty && e.Button == MouseButtons.Left)
                Location = new Point(Left + e.X - _dragStart.X, Top + e.Y - _dragStart.Y);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _dragStart = Point.Empty;
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (TitleBounds.Contains(e.Location))
                _strip.ToggleFloat();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_strip.IsFloating())
                _strip.UpdateLayout();
            Invalidate();
        }
    }
}
