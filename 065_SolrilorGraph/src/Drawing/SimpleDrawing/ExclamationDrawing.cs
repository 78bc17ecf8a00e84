/*
 * Draws a warning mark centered on a point: a yellow triangle with black edges and, below its
 * apex, a short stroke followed by a dot. The two pens are created by AllocateResources and
 * disposed by FreeResources. CellBounds only reports what SetDrawingBounds stored.
 */
using System.Drawing;

namespace Solrilor.Graph.Drawing.SimpleDrawing
{
    /// <summary>
    /// Represents a simple drawing that contains an exclamation mark, used internally for drawing.
    /// </summary>
    /// <seealso cref="Solrilor.Graph.Drawing.SimpleDrawing"/>
    public class ExclamationDrawing : ISimpleDrawing
    {
        Pen BlackPen;
        Pen BlackPen_0_5;
        protected RectangleF cellBounds;

        public void AllocateResources()
        {
            this.BlackPen = new Pen(Brushes.Black, 0.25f);
            this.BlackPen_0_5 = new Pen(Brushes.Black, 0.5f);
        }

        public void FreeResources()
        {
            this.BlackPen.Dispose();
            this.BlackPen_0_5.Dispose();
        }

        public void Draw(DrawingContext ctx, PointF center)
        {
            float a = 2f;
            // With a = 2, center (10, 10) gives base corners (8, 12) and (12, 12) and apex (10,
            // 8), a triangle 4 units wide and 4 tall.
            PointF[] points = new PointF[]{ new PointF(center.X - a, center.Y + a), new PointF(center.X , center.Y -a), new PointF(center.X + a, center.Y + a)};

            ctx.graphics.FillPolygon(Brushes.Yellow, points);
            // DrawLines joins only consecutive points, so it outlines the two sloped sides and
            // leaves the base unstroked.
            ctx.graphics.DrawLines(BlackPen, points);
            // The stroke runs from 1 to 3 units below the apex, and the dot below it from 3.2 to
            // 3.7, both within the triangle's height of 4.
            ctx.graphics.DrawLine(BlackPen_0_5, new PointF(points[1].X, points[1].Y + 1f), new PointF(points[1].X, points[1].Y + 3f));
            ctx.graphics.DrawLine(BlackPen_0_5, new PointF(points[1].X, points[1].Y + 3.2f), new PointF(points[1].X, points[1].Y + 3.7f));
        }

        public void SetDrawingBounds(RectangleF bounds)
        {
            cellBounds = bounds;
        }

        public RectangleF CellBounds
        {
            get { return cellBounds; }
        }
    }
}
