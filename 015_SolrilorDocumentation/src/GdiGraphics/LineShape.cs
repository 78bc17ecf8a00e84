using System;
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
    /// Represents a Line that contains two points.
    /// </summary>
    public class LineShape : AbstractShape
    {        
        #region Constructors
        /// <summary>
        /// Creates an object of Line.
        /// </summary>
        /// <param name="panel">DesignPanel for sending parameters like MouseEventArgs.</param>
        /// <param name="lineThickness">Thickness of Line to draw.</param>
        /// <param name="snapping">Snapping object to findout the GlobalUnit</param>
        public LineShape(DesignPanel panel, float lineThickness, Snapping snapping) : base(panel, lineThickness, snapping)
        {
            // Both points start at the origin in the global unit, so a line always holds exactly
            // two points.
            UnitPoint startPoint = new UnitPoint(0f, 0f, Snapping.GlobalUnit);
            pointList.Add(startPoint);
            UnitPoint endPoint = new UnitPoint(0f, 0f, Snapping.GlobalUnit);
            pointList.Add(endPoint);
        }

        /// <summary>
        /// Creates an object of Line.
        /// </summary>
        /// <param name="panel">DesignPanel for sending parameters like MouseEventArgs.</param>
        /// <param name="start">Start point of Line. where to draw it.</param>
        /// <param name="end">End point of Line. where to draw it.</param>
        /// <param name="lineThickness">Thickness of Line to draw.</param>
        /// <param name="snapping">Snapping object to findout the GlobalUnit</param>
        public LineShape(DesignPanel panel, UnitPoint start, UnitPoint end, float lineThickness, Snapping snapping) : base(panel, lineThickness, snapping)
        {
            // The endpoints are snapped to the unit grid before they are stored.
            start = new UnitPoint(this.Snapping.FitUnitToUnitGrid(start.X), this.Snapping.FitUnitToUnitGrid(start.Y), start.Unit);
            pointList.Add(start);
            end = new UnitPoint(this.Snapping.FitUnitToUnitGrid(end.X), this.Snapping.FitUnitToUnitGrid(end.Y), end.Unit);
            pointList.Add(end);
            // Creating the line puts it into drag mode on point 1, so the end point follows the
            // mouse until release.
            isDragging = true;
            pointIndex = 1;
        }
        #endregion

        #region Public Method
        /// <summary>
        /// Draw a line with specified points on DrawingPanel.
        /// </summary>
        /// <param name="context">GDI Drawing context</param>        
        /// <param name="bounds">Rectangle</param>
        public override void OnDraw(GdiDrawingContext context, RectangleF bounds)
        {
            Graphics grfx = context.Graphics;
            GraphicsState state = grfx.Save();

            Unit pageUnit = grfx.PageUnit == GraphicsUnit.Pixel ? Unit.Pixel : Unit.Mmilimeter;
            // Millimetre pages use the device dpi, while pixel pages use the snapping grid dpi, so
            // point coordinates match the grid drawn on screen.
            float dpi = pageUnit == Unit.Mmilimeter ? grfx.DpiX : Snapping.GridDPI;
            bool isPixel = pageUnit == Unit.Pixel;

            float lineThickness = this.LineThickness.Convert(dpi, pageUnit);
            PointF p1 = this.Points[0].Convert(dpi, pageUnit);
            PointF p2 = this.Points[1].Convert(dpi, pageUnit);
            

            using (Pen pen = new Pen(Color, lineThickness))
            {
                grfx.DrawLine(pen, p1, p2);
            }
            
            // Handles are shown only on screen and only for selectable shapes; they never appear
            // when printing.
            if (IsSelectable && !context.IsPrinting)
            {
                // Draw small rectangles representing selection points
                RenderElements.DrawSizableRectangle(
                    grfx,
                    RenderElements.GetSizeableRect(p1, DIP.ToPixels(6)),
                    this.IsSelected ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush
                    );
                // Draw small rectangles representing selection points
                RenderElements.DrawSizableRectangle(
                    grfx,
                    RenderElements.GetSizeableRect(p2, DIP.ToPixels(6)),
                    this.IsSelected ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush
                    );
            }
            grfx.Restore(state);
        }
        #endregion

        #region Event Method
        protected override UnitPoint ManipulatePoint(ref int pointIndex, UnitPoint source)
        {
            if (Control.ModifierKeys == Keys.Shift)
            {
                // The other endpoint is used as the fixed point for constraining the dragged one.
                UnitPoint pairPoint = pointIndex == 1 ? Points[0] : Points[1];                
                 
                float deltaX = Math.Abs(pairPoint.X - source.X);
                float deltaY = Math.Abs(pairPoint.Y - source.Y);
                // This gives the angle in degrees from the horizontal. When deltaX is 0, the float
                // division gives infinity or NaN. Atan of infinity is 90, which leads to the
                // vertical branch. A NaN angle fails the comparison, which leads to the horizontal
                // branch.
                double tanAngle = Math.Atan(deltaY / deltaX) * 180 / Math.PI;
                // Steeper than 45 degrees locks the line vertical by keeping the pair's X.
                // Otherwise the line is locked horizontal by keeping the pair's Y.
                if (tanAngle > 45)
                {
                    return new UnitPoint(Snapping.FitUnitToUnitGrid(pairPoint.X), Snapping.FitUnitToUnitGrid(source.Y), source.Unit);
                }
                else
                {
                    return new UnitPoint(Snapping.FitUnitToUnitGrid(source.X), Snapping.FitUnitToUnitGrid(pairPoint.Y), source.Unit);
                }
            }
            else
            {
                return new UnitPoint(Snapping.FitUnitToUnitGrid(source.X), Snapping.FitUnitToUnitGrid(source.Y), source.Unit);
            }
        }
        #endregion
    }
}
