/*
 * Draws a small white chevron centered on a given point and pointing in one of four directions
 * chosen at construction. The pen is created by AllocateResources and disposed by FreeResources,
 * and Draw needs it to exist between those calls. Bounds stored by SetDrawingBounds are exposed
 * through CellBounds, but Draw uses only the center.
 */
using System.Drawing;

namespace Solrilor.Graph.Drawing.SimpleDrawing
{
    public class ArrowDrawing : ISimpleDrawing
    {
        public enum ArrowType
        {
            Left,
            Right,
            Top,
            Bottom
        }

        ArrowType _type;
        /// <summary>
        /// Null until AllocateResources runs.
        /// </summary>
        Pen WhitePen;
        protected RectangleF cellBounds;

        /// <summary>
        ///    Creates a new instance of ArrowDrawing.
        /// </summary>
        /// <param name="type"></param>
        public ArrowDrawing(ArrowType type)
        {
            _type = type;
        }

        public void AllocateResources()
        {
            this.WhitePen = new Pen(Brushes.White, 1f);
        }

        public void FreeResources()
        {
            this.WhitePen.Dispose();
        }

        public void Draw(DrawingContext ctx, PointF center)
        {
            switch (_type)
            {
                case ArrowType.Top:
                    // Apex up: center (10, 10) gives (8, 11), (10, 9), (12, 11), a chevron 4 units
                    // wide and 2 tall; the other cases mirror or swap these offsets.
                    ctx.graphics.DrawLines(WhitePen, new PointF[] { new PointF(center.X - 2.0f, center.Y + 1.0f), new PointF(center.X, center.Y - 1.0f), new PointF(center.X + 2.0f, center.Y + 1.0f) });
                    break;
                case ArrowType.Bottom:
                    ctx.graphics.DrawLines(WhitePen, new PointF[] { new PointF(center.X - 2.0f, center.Y - 1.0f), new PointF(center.X, center.Y + 1.0f), new PointF(center.X + 2.0f, center.Y - 1.0f) });
                    break;
                case ArrowType.Left:
                    // Horizontal cases swap the offsets: the apex is 1 unit to the side and the
                    // arms span 2 units above and below.
                    ctx.graphics.DrawLines(WhitePen, new PointF[] { new PointF(center.X + 1.0f, center.Y - 2.0f), new PointF(center.X - 1.0f, center.Y), new PointF(center.X + 1.0f, center.Y + 2.0f) });
                    break;
                case ArrowType.Right:
                    ctx.graphics.DrawLines(WhitePen, new PointF[] { new PointF(center.X - 1.0f, center.Y - 2.0f), new PointF(center.X + 1.0f, center.Y), new PointF(center.X - 1.0f, center.Y + 2.0f) });
                    break;
            }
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
