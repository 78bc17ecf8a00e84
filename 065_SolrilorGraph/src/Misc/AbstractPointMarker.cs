/*
 * Draws small marker shapes at pixel positions on a System.Drawing Graphics. The abstract base
 * holds color and size and brackets each drawing pass with AllocateResources and FreeResources,
 * while each subclass only implements BasicDraw for one shape around the given centre. Outline
 * figures share a base that creates a Pen, and the dot uses a SolidBrush instead. GetPointMarker
 * turns a Drawing.PointMarker value into the matching marker, and the Draw overloads skip points
 * outside a fixed coordinate window and, optionally, points lying too close horizontally to their
 * neighbours.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Solrilor.Graph.Misc
{
    /// <summary>
    /// Zeichnet Marker an zuvor festgelegten Bildschirmpositionen.
    /// </summary>
    public abstract class AbstractPointMarker
    {
        protected Color color;
        /// <summary>
        /// Full width and height of the marker in pixels; the shapes use half of it, d, as the
        /// distance from the centre to their outer points.
        /// </summary>
        protected float size;

        /// <summary>
        /// Draws one marker centred on x, y; it runs only between AllocateResources and
        /// FreeResources, so subclasses may rely on the pen or brush created there.
        /// </summary>
        protected abstract void BasicDraw(System.Drawing.Graphics g, float x, float y);

        protected AbstractPointMarker(Color color, float size)
        {
            this.color = color;
            this.size = size;
        }

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        public float Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }

        /// <summary>
        /// Draws a single marker only when both coordinates lie strictly between -10000 and 20000.
        /// FreeResources runs in the finally block even when the point was outside and nothing was
        /// allocated, so overrides must tolerate a null resource, as the subclasses' null checks
        /// do.
        /// </summary>
        public virtual void Draw(System.Drawing.Graphics g, float x, float y)
        {
            try
            {
                if (-10000 < x && x < 20000 && -10000 < y && y < 20000)
                {
                    AllocateResources();
                    BasicDraw(g, x, y);
                }
            }
            finally
            {
                FreeResources();
            }
        }

        public virtual void Draw(System.Drawing.Graphics g, PointF point)
        {
            Draw(g, point.X, point.Y);
        }

        /// <summary>
        /// Allocates the pen or brush once for the whole array and releases it after the loop, even
        /// if a BasicDraw call throws; points outside the coordinate window are skipped one by one.
        /// </summary>
        public virtual void Draw(System.Drawing.Graphics g, PointF[] points)
        {
            try
            {
                AllocateResources();
                foreach (PointF pt in points)
                {
                    if (-10000 < pt.X && pt.X < 20000 && -10000 < pt.Y && pt.Y < 20000)
                        BasicDraw(g, pt.X, pt.Y);
                }
            }
            finally
            {
                FreeResources();
            }
        }

        /// <summary>
        /// Also skips each point whose horizontal distance to its previous or next point is below
        /// minDeltaX. The distances are signed, so with a positive minDeltaX a point beside one
        /// with a smaller X is skipped too. With X values 0, 3, 4, 10 and minDeltaX 2, the first
        /// point (gaps infinite and 3) is drawn, 3 and 4 are skipped because of the gap of 1
        /// between them, and 10 (gaps 6 and infinite) is drawn.
        /// </summary>
        public virtual void Draw(System.Drawing.Graphics g, PointF[] points, float minDeltaX)
        {
            try
            {
                AllocateResources();
                // The first point has no predecessor, so its left gap counts as infinite and never
                // blocks it; the last point likewise gets an infinite right gap.
                float lastDeltaX = float.PositiveInfinity;
                for (int i = 0; i < points.Length; ++i)
                {
                    PointF pt = points[i];
                    float nextDeltaX = (i == points.Length - 1) ? float.PositiveInfinity : points[i + 1].X - pt.X;
                    if (lastDeltaX >= minDeltaX && nextDeltaX >= minDeltaX && -10000 < pt.X && pt.X < 20000 && -10000 < pt.Y && pt.Y < 20000)
                        BasicDraw(g, pt.X, pt.Y);
                    lastDeltaX = nextDeltaX;
                }
            }
            finally
            {
                FreeResources();
            }
        }

        /// <summary>
        /// Called before drawing starts; the base creates nothing. Subclasses build their pen or
        /// brush here from the current fields, so changes to Color, Size or PenWidth take effect on
        /// the next Draw.
        /// </summary>
        protected virtual void AllocateResources()
        { }

        protected virtual void FreeResources()
        { }

        #region static
        /// <summary>
        /// Returns a new marker of the chosen shape with the given color and size; None, Custom and
        /// any value not listed return null, so callers must check the result before drawing.
        /// </summary>
        public static AbstractPointMarker GetPointMarker(Drawing.PointMarker pointMarker, Color color, float pointMarkerSize)
        {
            switch (pointMarker)
            {
                case Drawing.PointMarker.None:
                    return null;
                case Drawing.PointMarker.Custom:
                    return null;
                case Drawing.PointMarker.Circle:
                    return new CircleMarker(color, pointMarkerSize);
                case Drawing.PointMarker.Cross:
                    return new CrossMarker(color, pointMarkerSize);
                case Drawing.PointMarker.Diamond:
                    return new DiamondMarker(color, pointMarkerSize);
                case Drawing.PointMarker.Pentagon:
                    return new PentagonMarker(color, pointMarkerSize);
                case Drawing.PointMarker.Plus:
                    return new PlusMarker(color, pointMarkerSize);
                case Drawing.PointMarker.Square:
                    return new SquareMarker(color, pointMarkerSize);
                case Drawing.PointMarker.Star:
                    return new StarMarker(color, pointMarkerSize);
                case Drawing.PointMarker.TriangleDown:
                    return new TriangleDownMarker(color, pointMarkerSize);
                case Drawing.PointMarker.TriangleLeft:
                    return new TriangleLeftMarker(color, pointMarkerSize);
                case Drawing.PointMarker.TriangleRight:
                    return new TriangleRightMarker(color, pointMarkerSize);
                case Drawing.PointMarker.TriangleUp:
                    return new TriangleUpMarker(color, pointMarkerSize);
                case Drawing.PointMarker.Dot:
                    return new DotMarker(color, pointMarkerSize);
                default:
                    return null;
            }
        }
        #endregion
    }

    /// <summary>
    /// Ein gefüllter Kreis
    /// </summary>
    public class DotMarker : AbstractPointMarker
    {
        protected Brush brush;

        public DotMarker(Color color, float size)
            : base(color, size)
        { }

        protected override void AllocateResources()
        {
            brush = new SolidBrush(color);
        }

        protected override void FreeResources()
        {
            if (brush != null)
            {
                brush.Dispose();
                brush = null;
            }
        }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            // Fills a circle of diameter size centred on x, y, since FillEllipse takes the
            // top-left corner of the bounding box.
            g.FillEllipse(brush, x - size / 2f, y - size / 2f, size, size);
        }
    }

    /// <summary>
    /// Base for outline markers: it builds a Pen from the current color and PenWidth for each
    /// drawing pass, with a width of 0.25 unless PenWidth is changed.
    /// </summary>
    public abstract class AbstractLineFigurePointMarker : AbstractPointMarker
    {
        protected float penWidth;
        protected Pen pen;

        protected AbstractLineFigurePointMarker(Color color, float size)
            : base(color, size)
        {
            this.penWidth = 0.25f;
        }

        public float PenWidth
        {
            get
            {
                return penWidth;
            }
            set
            {
                penWidth = value;
            }
        }

        protected override void AllocateResources()
        {
            pen = new Pen(color, penWidth);
        }

        protected override void FreeResources()
        {
            if (pen != null)
            {
                pen.Dispose();
                pen = null;
            }
        }
    }

    public class PlusMarker : AbstractLineFigurePointMarker
    {

        public PlusMarker(Color color, float size) : base(color, size) { }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            float d = size / 2f;
            g.DrawLine(pen, x - d, y, x + d, y);
            g.DrawLine(pen, x, y - d, x, y + d);
        }
    }

    public class CrossMarker : AbstractLineFigurePointMarker
    {

        public CrossMarker(Color color, float size) : base(color, size) { }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            float d = size / 2f;
            g.DrawLine(pen, x - d, y - d, x + d, y + d);
            g.DrawLine(pen, x + d, y - d, x - d, y + d);
        }
    }

    public class StarMarker : AbstractLineFigurePointMarker
    {

        public StarMarker(Color color, float size) : base(color, size) { }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            float d = size / 2f;
            // Three lines through the centre, 60 degrees apart: one vertical, and two whose ends
            // lie at about cos 30 (0.87) and sin 30 (0.5) times d, giving a six-pointed asterisk.
            g.DrawLine(pen, x, y - d,
                            x, y + d);
            g.DrawLine(pen, x + 0.87f * d, y + 0.5f * d,
                            x - 0.87f * d, y - 0.5f * d);
            g.DrawLine(pen, x - 0.87f * d, y + 0.5f * d,
                            x + 0.87f * d, y - 0.5f * d);
        }
    }

    public class SquareMarker : AbstractLineFigurePointMarker
    {

        public SquareMarker(Color color, float size) : base(color, size) { }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            float d = size / 2f;
            // Corners of an axis-aligned square of side size, listed around the centre;
            // DrawPolygon closes the outline back to the first corner.
            PointF[] points = new PointF[] {
                new PointF(x - d, y - d),
                new PointF(x - d, y + d),
                new PointF(x + d, y + d),
                new PointF(x + d, y - d)
            };
            g.DrawPolygon(pen, points);
        }
    }

    public class DiamondMarker : AbstractLineFigurePointMarker
    {

        public DiamondMarker(Color color, float size) : base(color, size) { }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            float d = size / 2f;
            // Top, left, bottom and right points at distance d, which is the square turned by 45
            // degrees; GDI+ y grows downwards, so y - d is the top point.
            PointF[] points = new PointF[] {
                new PointF(x, y - d),
                new PointF(x - d, y),
                new PointF(x, y + d),
                new PointF(x + d, y),
            };
            g.DrawPolygon(pen, points);
        }
    }

    public class CircleMarker : AbstractLineFigurePointMarker
    {

        public CircleMarker(Color color, float size) : base(color, size) { }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            // Outline circle of diameter size; unlike DotMarker it is not filled.
            g.DrawEllipse(pen, x - size / 2f, y - size / 2f, size, size);
        }
    }

    public class PentagonMarker : AbstractLineFigurePointMarker
    {

        public PentagonMarker(Color color, float size) : base(color, size) { }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            float d = size / 2f;
            // Regular pentagon inscribed in a circle of radius d with its tip at the top: the
            // factors are about cos 18 and sin 18 (0.95, 0.31) for the upper side vertices and sin
            // 36 and cos 36 (0.59, 0.81) for the lower ones.
            PointF[] points = new PointF[] {
				new PointF(x, y - d),
                new PointF(x - 0.95f * d, y - 0.31f * d),
                new PointF(x - 0.59f * d, y + 0.81f * d),
                new PointF(x + 0.59f * d, y + 0.81f * d),
                new PointF(x + 0.95f * d, y - 0.31f * d)
            };
            g.DrawPolygon(pen, points);
        }
    }

    public class TriangleUpMarker : AbstractLineFigurePointMarker
    {

        public TriangleUpMarker(Color color, float size) : base(color, size) { }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            float d = size / 2f;
            // Equilateral triangle inscribed in a circle of radius d: apex above the centre, base
            // corners at 210 and 330 degrees, hence about 0.87 (cos 30) and 0.5 (sin 30) times d.
            PointF[] points = new PointF[] {
                new PointF(x, y - d),
                new PointF(x - 0.87f * d, y + 0.5f * d),
                new PointF(x + 0.87f * d, y + 0.5f * d),
            };
            g.DrawPolygon(pen, points);
        }
    }

    public class TriangleDownMarker : AbstractLineFigurePointMarker
    {

        public TriangleDownMarker(Color color, float size) : base(color, size) { }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            float d = size / 2f;
            // Mirror of the up triangle: apex below the centre at y + d, base above it at y - 0.5
            // d.
            PointF[] points = new PointF[] {
				new PointF(x, y + d),
                new PointF(x - 0.87f * d, y - 0.5f * d),
                new PointF(x + 0.87f * d, y - 0.5f * d),
            };
            g.DrawPolygon(pen, points);
        }
    }

    public class TriangleLeftMarker : AbstractLineFigurePointMarker
    {

        public TriangleLeftMarker(Color color, float size) : base(color, size) { }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            float d = size / 2f;
            // The up triangle rotated so the apex points left; the x and y factors are swapped
            // compared with it.
            PointF[] points = new PointF[] {
                new PointF(x - d, y),
                new PointF(x + 0.5f * d, y - 0.87f * d),
                new PointF(x + 0.5f * d, y + 0.87f * d)
            };
            g.DrawPolygon(pen, points);
        }
    }

    public class TriangleRightMarker : AbstractLineFigurePointMarker
    {

        public TriangleRightMarker(Color color, float size) : base(color, size) { }

        protected override void BasicDraw(System.Drawing.Graphics g, float x, float y)
        {
            float d = size / 2f;
            // Mirror of the left triangle, with the apex at x + d.
            PointF[] points = new PointF[] {
                new PointF(x + d, y),
                new PointF(x - 0.5f * d, y - 0.87f * d),
                new PointF(x - 0.5f * d, y + 0.87f * d)
            };
            g.DrawPolygon(pen, points);
        }
    }
}
