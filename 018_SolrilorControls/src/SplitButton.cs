using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Solrilor.Controls
{
    /// <summary>
    /// Button with a drop-down arrow part at its right edge. A click on the arrow part raises
    /// SplitButtonClicked instead of Click.
    /// </summary>
    public class SplitButton : Button
    {
        private const int SplitWidth = 16;
        private bool _clickOnSplit;

        public event EventHandler SplitButtonClicked;

        [Browsable(false)]
        public Rectangle SplitBounds
        {
            get { return new Rectangle(ClientSize.Width - SplitWidth, 0, SplitWidth, ClientSize.Height); }
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            _clickOnSplit = SplitBounds.Contains(mevent.Location);
            base.OnMouseDown(mevent);
        }

        protected override void OnClick(EventArgs e)
        {
            if (_clickOnSplit)
            {
                _clickOnSplit = false;
                if (SplitButtonClicked != null)
                    SplitButtonClicked(this, EventArgs.Empty);
                return;
            }
            base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            Rectangle split = SplitBounds;
            Graphics g = pevent.Graphics;
            g.DrawLine(SystemPens.ButtonShadow, split.Left, split.Top + 4, split.Left, split.Bottom - 5);
            int x = split.Left + split.Width / 2;
            int y = split.Top + split.Height / 2;
            g.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText, new[] { new Point(x - 3, y - 1), new Point(x + 4, y - 1), new Point(x, y + 3) });
        }
    }
}
