/*
 * Models an axis-aligned rectangle as four corner UnitPoints. After any drag that leaves it with
 * nonzero width and height, the corners are kept in row order: top-left, top-right, bottom-left,
 * bottom-right. OnDraw outlines the rectangle from corners 0 and 3 and, unless printing, adds a
 * handle on each corner. ManipulatePoint receives the dragged corner's index and the mouse
 * position, snaps the position to the unit grid, and moves that corner and the two corners sharing
 * a side with it. It then re-sorts the list and hands the dragged corner's new index back through
 * ref. ShapeHitTest passes the corners on in perimeter order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solrilor.Documentation.Design;
using Solrilor.Documentation.GdiGraphics;
using Solrilor.Interfaces.Gdi;
using Solrilor.Utils;
using Solrilor.Utils.GDI;

namespace Solrilor.Documentation.GdiGraphics
{
    /// <summary>
    /// Represents a rectangle that contains two point.
    /// </summary>
    public class RectangleShape : AbstractShape
    {
        #region Constructors

        /// <summary>
        /// Creates an object of Rectangle.
        /// </summary>
        /// <param name="panel">DesignPanel for sending parameters like MouseEventArgs.</param>
        /// <param name="lineThickness">Thickness of Line to draw.</param>
        /// <param name="snapping">Snapping object to findout the GlobalUnit</param>
        public RectangleShape(DesignPanel panel, float lineThickness, Snapping snapping) : base(panel, lineThickness, snapping)
        {
            // Seeds four corners at the origin in the global unit, so indexes 0 to 3 exist before
            // Points or ManipulatePoint are used.
            pointList.Add(new UnitPoint(0f, 0f, Snapping.GlobalUnit));
            pointList.Add(new UnitPoint(0f, 0f, Snapping.GlobalUnit));
            pointList.Add(new UnitPoint(0f, 0f, Snapping.GlobalUnit));
            pointList.Add(new UnitPoint(0f, 0f, Snapping.GlobalUnit));
        }


        /// <summary>
        /// Creates an object of Rectangle.
        /// </summary>
        /// <param name="panel">DesignPanel for sending parameters like MouseEventArgs.</param>
        /// <param name="lineThickness">Thickness of Line to draw.</param>
        /// <param name="start">Start point of Rectangle.</param>
        /// <param name="snapping">Snapping object to findout the GlobalUnit</param>
        public RectangleShape(DesignPanel panel, float lineThickness, UnitPoint start, Snapping snapping) : base(panel, lineThickness, snapping)
        {
            // The start is snapped once, and that one value fills all four corners, giving a
            // zero-size rectangle at the click.
            start = new UnitPoint(this.Snapping.FitUnitToUnitGrid(start.X), this.Snapping.FitUnitToUnitGrid(start.Y), start.Unit);
            pointList.Add(start);
            pointList.Add(start);
            pointList.Add(start);
            pointList.Add(start);

            // Begins dragging with corner 3 as the moved corner; branch 3 of ManipulatePoint keeps
            // corner 0 fixed, so the rectangle grows out from the click point.
            isDragging = true;
            pointIndex = 3;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Draws a rectangler with specified points on DrawingPanel.
        /// </summary>
        /// <param name="context">GDI Drawing context</param>        
        /// <param name="bounds">Rectangle</param>
        public override void OnDraw(GdiDrawingContext context, RectangleF bounds)
        {
            Graphics grfx = context.Graphics;
            GraphicsState state = grfx.Save();

            Unit pageUnit = grfx.PageUnit == GraphicsUnit.Pixel ? Unit.Pixel : Unit.Mmilimeter;
            // Millimetre page units use the device DPI of the Graphics, and pixel units use the
            // grid DPI from Snapping; the corners and the thickness all convert at that same
            // scale.
            float dpi = pageUnit == Unit.Mmilimeter ? grfx.DpiX : Snapping.GridDPI;       

            float lineThickness = this.LineThickness.Convert(dpi, pageUnit);
            PointF p1 = this.Points[0].Convert(dpi, pageUnit);
            PointF p2 = this.Points[1].Convert(dpi, pageUnit);
            PointF p3 = this.Points[2].Convert(dpi, pageUnit);
            PointF p4 = this.Points[3].Convert(dpi, pageUnit);            

            using (Pen pen = new Pen(Color, lineThickness))
            {
                // Only corners 0 and 3 define the outline; after the row-order sort they are
                // top-left and bottom-right, so width and height come out positive. Corners 1 and
                // 2 only position handles.
                grfx.DrawRectangle(pen, p1.X, p1.Y, (p4.X - p1.X), (p4.Y - p1.Y));
            }
            // Handles are left out of printed output and off shapes that can't be selected; each
            // handle is centred on a corner and uses SelectedBrush when selected,
            // DefaultSizeableBrush otherwise.
            if (IsSelectable && !context.IsPrinting)
            {
                // Draw small rectangles representing selection points
                RenderElements.DrawSizableRectangle(
                    grfx,
                    RenderElements.GetSizeableRect(p1, DIP.ToPixels(6)),
                    this.IsSelected ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush
                    );
                RenderElements.DrawSizableRectangle(
                    grfx,
                    RenderElements.GetSizeableRect(p2, DIP.ToPixels(6)),
                    this.IsSelected ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush
                    );
                RenderElements.DrawSizableRectangle(
                   grfx,
                   RenderElements.GetSizeableRect(p3, DIP.ToPixels(6)),
                   this.IsSelected ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush
                   );
                RenderElements.DrawSizableRectangle(
                    grfx,
                    RenderElements.GetSizeableRect(p4, DIP.ToPixels(6)),
                    this.IsSelected ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush
                    );
            }
            grfx.Restore(state);
        }       

        #endregion

        #region Event Mehtod

        protected override UnitPoint ManipulatePoint(ref int pointIndex, UnitPoint source)
        {
            // Each branch moves the dragged corner and the two corners sharing a side with it and
            // leaves the opposite corner alone; for index 0, corner 1 takes the new Y and corner 2
            // the new X.
            if (pointIndex == 0)
            {
                pointList[0] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(source.X), this.Snapping.FitUnitToUnitGrid(source.Y), source.Unit);
                pointList[1] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(this.Points[1].X), this.Snapping.FitUnitToUnitGrid(source.Y), source.Unit);
                pointList[2] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(source.X), this.Snapping.FitUnitToUnitGrid(this.Points[2].Y), source.Unit);
            }

            if (pointIndex == 1)
            {
                pointList[0] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(this.Points[0].X), this.Snapping.FitUnitToUnitGrid(source.Y), source.Unit);
                pointList[1] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(source.X), this.Snapping.FitUnitToUnitGrid(source.Y), source.Unit);
                pointList[3] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(source.X), this.Snapping.FitUnitToUnitGrid(this.Points[3].Y), source.Unit);
            }

            if (pointIndex == 2)
            {
                pointList[0] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(source.X), this.Snapping.FitUnitToUnitGrid(this.Points[0].Y), source.Unit);
                pointList[2] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(source.X), this.Snapping.FitUnitToUnitGrid(source.Y), source.Unit);
                pointList[3] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(this.Points[3].X), this.Snapping.FitUnitToUnitGrid(source.Y), source.Unit);
            }

            // Example: with corner 0 at (10,10) and the mouse at (4,20), corner 1 becomes (4,10),
            // corner 2 becomes (10,20) and corner 3 becomes (4,20).
            if (pointIndex == 3)
            {
                pointList[1] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(source.X), this.Snapping.FitUnitToUnitGrid(this.Points[0].Y), source.Unit);
                pointList[2] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(this.Points[0].X), this.Snapping.FitUnitToUnitGrid(source.Y), source.Unit);
                pointList[3] = new UnitPoint(this.Snapping.FitUnitToUnitGrid(source.X), this.Snapping.FitUnitToUnitGrid(source.Y), source.Unit);
            }
            UnitPoint pointToManipulate = new UnitPoint(this.Snapping.FitUnitToUnitGrid(source.X), this.Snapping.FitUnitToUnitGrid(source.Y), source.Unit);

            // The dragged slot gets the snapped position, the same value its branch already wrote.
            pointList[pointIndex] = pointToManipulate;

            // isSimple stays true only if every corner has the same X, and isRow only if every
            // corner has the same Y; NaN marks that no earlier corner has been read yet.
            bool isSimple = true;
            float prevX = float.NaN;
            bool isRow = true;
            float prevY = float.NaN;

            foreach (var p in pointList)
            {
                if (float.IsNaN(prevX) || float.IsNaN(prevY))
                {
                    prevX = p.X;
                    prevY = p.Y;
                }
                else
                {
                    isSimple &= prevX == p.X;
                    isRow &= prevY == p.Y;

                    prevX = p.X;
                    prevY = p.Y;
                }
            }

            // The sort runs only when the rectangle has both width and height; otherwise the list
            // keeps its order. Sorting by Y then X restores the top-left, top-right, bottom-left,
            // bottom-right order, so the example becomes (4,10), (10,10), (4,20), (10,20).
            if (!isSimple && !isRow)
            {
                pointList.Sort((item0, item1) =>
                {
                    if (item0.Y < item1.Y) return -1;
                    if (item0.Y > item1.Y) return 1;

                    if (item0.X < item1.X) return -1;
                    if (item0.X > item1.X) return 1;

                    return 0;
                });
            }

            // The dragged corner is found again after the sort and returned through ref; in the
            // example it moves from index 3 to 2, so the next move runs branch 2 and keeps (10,10)
            // fixed.
            pointIndex = pointList.IndexOf(pointToManipulate);

            return pointToManipulate;
        }

        public override bool ShapeHitTest(Point pixelPointToTest)
        {
            // Corners are passed in the order 0, 1, 3, 2, which walks round the perimeter; the
            // stored row order would cross over the diagonals.
            List<UnitPoint> list = new List<UnitPoint>();
            list.Add(Points[0]);
            list.Add(Points[1]);
            list.Add(Points[3]);
            list.Add(Points[2]);
            return ShapeHitTest(pixelPointToTest, list);
        }
        #endregion
    }
}
