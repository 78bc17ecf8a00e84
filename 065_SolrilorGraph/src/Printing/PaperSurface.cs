/*
 * Forms the printable area inside APaperDrawingElement, docked to fill it and holding the actual
 * drawing content. When drawing to a printer it zeroes its margin, and hit tests report children
 * before itself. On a right-button release it shows the owner's context menu at the cursor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;

namespace Solrilor.Graph.Printing
{
    public class PaperSurface : PanelDrawing
    {
        /// <summary>
        /// Kept only to reach the owner's context menu on mouse release.
        /// </summary>
        private APaperDrawingElement _element;

        public PaperSurface(APaperDrawingElement element)
        {
            _element = element;
            DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
        }

        /// <summary>
        /// On a printer the area passed in is already the margin-bounded page region built by
        /// PrintHelper. Zeroing the margin keeps it from being inset a second time.
        /// </summary>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            if (c.IsPrinter)
                SetMargin(0);

            base.SetDrawingBounds(bounds, c);
        }

        public override void DrawOn(DrawingContext c, RectangleF rect, CoordinateSpace coordinateSpace)
        {
            base.DrawOn(c, rect, coordinateSpace);

        }

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            // Check children
            foreach (PointTestResult r in base.PointTest(ctx))
                yield return r;

            // Check if the mouse is over the inner bounds of me or my children by now
            if (InnerBounds.Contains(ctx.X, ctx.Y))
                yield return new PointTestResult(this, 0, 1);

        }

        public override bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            // The press is claimed so that the matching release reaches MouseUp and opens the
            // menu.
            if (e.Button == MouseButtons.Right)     // Meny
                return true;
            else
                return base.MouseDown(e, mousePosMm, IsSender, mouseState);
        }


        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if(e.Button == MouseButtons.Right)
            {
                // Mouse coordinates are relative to the drawing control, but
                // ContextMenuStrip.Show(Point) expects screen coordinates, so they are converted
                // first.
                Point p = this.DrawingSurface.DrawingControl.PointToScreen(new Point(e.X, e.Y));
                _element.ReadoutMenuStrip.Show(p);
            }
             
            base.MouseUp(e, mousePosMm, IsSender, mouseState);
        }

    }
}
