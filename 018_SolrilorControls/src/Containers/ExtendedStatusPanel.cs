/*
 * Draws a resize grip in the bottom-right corner of a CloseContainer's bottom strip, and turns a
 * left-button drag on the grip into size changes of that container. MouseMove marks the grip as
 * hovered and sets the cursor. MouseDown starts a drag only when that mark is set, recording the
 * start point in screen coordinates and the container's size. Later moves apply the offset at most
 * once per 20 ms, and MouseUp ends the drag. The mouse handlers dereference the owner without a
 * check, so it must be assigned before input arrives.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using System.Windows.Forms;

namespace Solrilor.Controls.Containers
{
    internal class ExtendedStatusPanel : Panel
    {
        private bool _mouseOverResizer = false;
        /// <summary>
        /// Snapshot of the pointer and container size taken at the press; every drag step is
        /// measured from these, not from the previous step.
        /// </summary>
        private bool _resizeContainer = false;
        private CloseContainer _closeContainer = null;
        private Size _resizeSize = Size.Empty;
        private Point _currentResizePt = Point.Empty;

        /// <summary>
        /// Throttles drag updates.
        /// </summary>
        private Stopwatch _delayWatch = new Stopwatch();

        public ExtendedStatusPanel()
        {
            Paint += new PaintEventHandler(statusPanel_Paint);
        }
        public ExtendedStatusPanel(CloseContainer container)
            : this()
        {
            CloseContainer = container;
        }

        /// <summary>
        /// A square whose side equals the strip's height, flush right. A 262×15 strip gives (247,
        /// 0, 15, 15).
        /// </summary>
        private Rectangle ResizeRect
        {
            get
            {
                Rectangle resizeRect = ClientRectangle;
                int side = resizeRect.Height;
                return new Rectangle(resizeRect.Right - side, resizeRect.Top, side, side);
            }
        }
        public CloseContainer CloseContainer
        {
            get
            {
                return _closeContainer;
            }

            set
            {
                _closeContainer = value;
            }
        }

        #region Ereignishandler

        private void statusPanel_Paint(object sender, PaintEventArgs e)
        {
            Graphics gfx = e.Graphics;
            Rectangle resizeRect = ResizeRect;
            gfx.InterpolationMode = InterpolationMode.High;

            if (CloseContainer != null && CloseContainer.EnableResizing)
            {
                using (Pen resizePen = new Pen(Color.LightGray, 1.5f))
                {
                    gfx.DrawLine(resizePen, resizeRect.Left, resizeRect.Bottom, resizeRect.Right, resizeRect.Top);

                    // Draws the main diagonal plus two parallel lines at thirds. With a side of
                    // 15, oneThird is 5, so the extra lines run from bottom x = left+5 and left+10
                    // to right-edge y = top+5 and top+10.
                    float oneThird = resizeRect.Width / 3f;
                    for (int i = 1; i < 3; i++)
                    {
                        gfx.DrawLine(
                            resizePen,
                            resizeRect.Left + i * oneThird,
                            resizeRect.Bottom,
                            resizeRect.Right,
                            resizeRect.Top + i * oneThird);
                    }
                }
            }
        }

        #endregion

        #region Overrides
        /// <summary>
        /// A press outside the grip goes to the base, which raises MouseDown and so activates the
        /// container; a press on the grip starts a drag and does not activate it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && _mouseOverResizer && CloseContainer.EnableResizing)
            {
                _resizeContainer = true;
                // Screen coordinates are used because the strip moves with the container's bottom
                // edge during the drag, which would shift client coordinates.
                _currentResizePt = PointToScreen(e.Location);
                _resizeSize = new Size(CloseContainer.Width, CloseContainer.Height);
            }
            else
            {
                base.OnMouseDown(e);
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            SuspendLayout();

            // The hover mark is cleared on every move and set again only when the pointer is over
            // the grip outside a drag.
            _mouseOverResizer = false;
            if (!_delayWatch.IsRunning)
            {
                _delayWatch.Start();
            }

            // Moves arriving within 20 ms of the last applied step are ignored. Reset stops and
            // zeroes the watch, and the next move restarts it.
            if (_resizeContainer && _delayWatch.ElapsedMilliseconds >= 20)
            {
                _delayWatch.Reset();
                Point currentPoint = PointToScreen(e.Location);
                int width = CloseContainer.Width;
                if (!CloseContainer.ResizeOnlyVertically)
                {
                    // Example: pressing at (500, 300) on a 262×127 container, then moving to (540,
                    // 320), gives 302×147. The width never goes below 50.
                    width = _resizeSize.Width + (currentPoint.X - _currentResizePt.X);
                    if (width < 50)
                    {
                        width = 50;
                    }
                }
                int height = CloseContainer.Height;
                if (!CloseContainer.ResizeOnlyHorizontally)
                {
                    height = _resizeSize.Height + (currentPoint.Y - _currentResizePt.Y);
                    // The height is clamped so the title and status strips always fit.
                    if (height < CloseContainer.StatusPanel.Height + CloseContainer.ClosePanel.Height)
                    {
                        height = CloseContainer.StatusPanel.Height + CloseContainer.ClosePanel.Height;
                    }
                }
                CloseContainer.Size = new Size(width, height);
            }
            else
            {
                if (CloseContainer.EnableResizing && ResizeRect.Contains(e.Location))
                {
                    _mouseOverResizer = true;
                    if (CloseContainer.ResizeOnlyHorizontally)
                    {
                        Cursor.Current = Cursors.SizeWE;
                    }
                    else if (CloseContainer.ResizeOnlyVertically)
                    {
                        Cursor.Current = Cursors.SizeNS;
                    }
                    else
                    {
                        Cursor.Current = Cursors.SizeNWSE;
                    }
                }
            }

            // While dragging, MouseMove subscribers are not notified.
            if (!_resizeContainer)
            {
                base.OnMouseMove(e);
            }

            ResumeLayout();
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _resizeContainer = false;
            }
            base.OnMouseUp(e);
        }
        /// <summary>
        /// Resets the cursor that OnMouseMove set over the grip.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            _mouseOverResizer = false;
            Cursor.Current = Cursors.Default;
            base.OnMouseLeave(e);
        }
        #endregion

    }
}
