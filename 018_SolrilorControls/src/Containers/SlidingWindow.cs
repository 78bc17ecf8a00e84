using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// Popup window that opens beside a control (or at a screen point) and can slide open. The
    /// AnimationType names the side of the anchor it opens on: Bottom opens below the anchor, Right
    /// to its right. The close button and the status bar are drawn in the form's padding, so
    /// Controls holds only what the caller adds.
    /// </summary>
    public class SlidingWindow : PopupHolder
    {
        private const int CloseBarHeight = 16;
        private const int StatusBarHeight = 12;
        private const int AnimationSteps = 8;

        private readonly Timer _animationTimer = new Timer();
        private Size _targetSize;
        private int _step;
        private bool _enableCloseButton;
        private bool _showStatusBar;
        private Point _resizeStart = Point.Empty;
        private Size _resizeStartSize;

        public SlidingWindow()
        {
            StartPosition = FormStartPosition.Manual;
            DoubleBuffered = true;
            _animationTimer.Interval = 15;
            _animationTimer.Tick += _animationTimer_Tick;
        }

        public bool EnableAnimation { get; set; }

        public AnimationType AnimationType { get; set; } = AnimationType.Bottom;

        public bool EnableCloseButton
        {
            get { return _enableCloseButton; }
            set
            {
                _enableCloseButton = value;
                UpdatePadding();
            }
        }

        public bool ShowStatusBar
        {
            get { return _showStatusBar; }
            set
            {
                _showStatusBar = value;
                UpdatePadding();
            }
        }

        /// <summary>
        /// The size of the content: callers size the window to what they add, and the close bar,
        /// the status bar and the border lie around it (the window's Bounds include them).
        /// </summary>
        public new Size Size
        {
            get { return base.Size - Padding.Size; }
            set { base.Size = value + Padding.Size; }
        }

        private Rectangle CloseButtonBounds
        {
            get { return new Rectangle(ClientSize.Width - CloseBarHeight, 0, CloseBarHeight, CloseBarHeight); }
        }

        private Rectangle StatusBarBounds
        {
            get { return new Rectangle(0, ClientSize.Height - StatusBarHeight, ClientSize.Width, StatusBarHeight); }
        }

        private void UpdatePadding()
        {
            Padding = new Padding(1, _enableCloseButton ? CloseBarHeight : 1, 1, _showStatusBar ? StatusBarHeight : 1);
            Invalidate();
        }

        /// <summary>
        /// Opens the window on the AnimationType side of the anchor, e.g. for Bottom its top-left
        /// corner is the anchor's bottom-left corner on screen.
        /// </summary>
        public void Show(Control anchor)
        {
            Rectangle bounds = anchor.RectangleToScreen(anchor.ClientRectangle);
            Point location;
            switch (AnimationType)
            {
                case AnimationType.Top:
                    location = new Point(bounds.Left, bounds.Top - Height);
                    break;
                case AnimationType.Left:
                    location = new Point(bounds.Left - Width, bounds.Top);
                    break;
                case AnimationType.Right:
                    location = new Point(bounds.Right, bounds.Top);
                    break;
                default:
                    location = new Point(bounds.Left, bounds.Bottom);
                    break;
            }
            Show(location);
        }

        /// <summary>
        /// Opens the window with its top-left corner at the given screen point.
        /// </summary>
        public void Show(Point location)
        {
            Location = location;
            _targetSize = Size;
            if (EnableAnimation)
            {
                _step = 0;
                Size = StepSize(0);
                _animationTimer.Start();
            }
            Show();
            Activate();
        }

        private Size StepSize(int step)
        {
            float factor = (step + 1) / (float)AnimationSteps;
            if (AnimationType == AnimationType.Left || AnimationType == AnimationType.Right)
                return new Size(Math.Max(1, (int)(_targetSize.Width * factor)), _targetSize.Height);
            return new Size(_targetSize.Width, Math.Max(1, (int)(_targetSize.Height * factor)));
        }

        private void _animationTimer_Tick(object sender, EventArgs e)
        {
            _step++;
            Size = StepSize(_step);
            if (_step >= AnimationSteps - 1)
            {
                _animationTimer.Stop();
                Size = _targetSize;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.DrawRectangle(SystemPens.ControlDark, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            if (_enableCloseButton)
            {
                Rectangle r = CloseButtonBounds;
                r.Inflate(-4, -4);
                g.DrawLine(SystemPens.ControlText, r.Left, r.Top, r.Right, r.Bottom);
                g.DrawLine(SystemPens.ControlText, r.Left, r.Bottom, r.Right, r.Top);
            }
            if (_showStatusBar)
            {
                Rectangle bar = StatusBarBounds;
                g.FillRectangle(SystemBrushes.Control, bar);
                for (int i = 3; i <= 9; i += 3)
                    g.DrawLine(SystemPens.ControlDark, bar.Right - i, bar.Bottom - 1, bar.Right - 1, bar.Bottom - i);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (_showStatusBar && StatusBarBounds.Contains(e.Location))
            {
                _resizeStart = PointToScreen(e.Location);
                _resizeStartSize = Size;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_resizeStart != Point.Empty && e.Button == MouseButtons.Left)
            {
                Point p = PointToScreen(e.Location);
                Size = new Size(_resizeStartSize.Width + p.X - _resizeStart.X, _resizeStartSize.Height + p.Y - _resizeStart.Y);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _resizeStart = Point.Empty;
            if (_enableCloseButton && CloseButtonBounds.Contains(e.Location))
            {
                RaisePopupHolderClosingEvent();
                Visible = false;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _animationTimer.Tick -= _animationTimer_Tick;
                _animationTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
