using System;
using System.Drawing;

namespace Solrilor.Utils
{
    /// <summary>
    /// Text drawn and measured in the page unit of the graphics (e.g. millimetres). GDI+ does this
    /// itself. libgdiplus (Mono) takes text positions and layout rectangles, and returns measured
    /// sizes, in device pixels (points on a printer) whatever the page unit; there they are
    /// converted by the pixels per page unit, so text lands where GDI+ puts it.
    /// </summary>
    public static class PageText
    {
        private static readonly bool PixelText = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Device pixels per page unit as libgdiplus counts them for text (PageScale left out, as
        /// libgdiplus leaves it out); 1 under GDI+.
        /// </summary>
        private static SizeF Factor(Graphics g)
        {
            if (!PixelText || g.PageUnit == GraphicsUnit.Pixel || g.PageUnit == GraphicsUnit.World)
                return new SizeF(1, 1);
            float perInch;
            switch (g.PageUnit)
            {
                case GraphicsUnit.Point: perInch = 72f; break;
                case GraphicsUnit.Inch: perInch = 1f; break;
                case GraphicsUnit.Document: perInch = 300f; break;
                case GraphicsUnit.Millimeter: perInch = 25.4f; break;
                default: perInch = 96f; break;
            }
            if (IsPostScript(g))
                return new SizeF(72f / perInch, 72f / perInch);
            return new SizeF(g.DpiX / perInch, g.DpiY / perInch);
        }

        /// <summary>
        /// A printer graphics of libgdiplus (PostScript) counts text in points (1/72 inch), not in
        /// the printer dpi it reports; unlike a bitmap's, its unclipped visible bounds are empty.
        /// </summary>
        private static bool IsPostScript(Graphics g)
        {
            System.Drawing.Drawing2D.GraphicsState state = g.Save();
            g.ResetClip();
            bool empty = g.VisibleClipBounds.IsEmpty;
            g.Restore(state);
            return empty;
        }

        public static void DrawText(this Graphics g, string s, Font font, Brush brush, float x, float y)
        {
            DrawText(g, s, font, brush, new PointF(x, y), null);
        }

        public static void DrawText(this Graphics g, string s, Font font, Brush brush, float x, float y, StringFormat format)
        {
            DrawText(g, s, font, brush, new PointF(x, y), format);
        }

        public static void DrawText(this Graphics g, string s, Font font, Brush brush, PointF point)
        {
            DrawText(g, s, font, brush, point, null);
        }

        public static void DrawText(this Graphics g, string s, Font font, Brush brush, PointF point, StringFormat format)
        {
            SizeF f = Factor(g);
            g.DrawString(s, font, brush, new PointF(point.X * f.Width, point.Y * f.Height), format);
        }

        public static void DrawText(this Graphics g, string s, Font font, Brush brush, RectangleF layout)
        {
            DrawText(g, s, font, brush, layout, null);
        }

        public static void DrawText(this Graphics g, string s, Font font, Brush brush, RectangleF layout, StringFormat format)
        {
            if (Factor(g) == new SizeF(1, 1))
            {
                g.DrawString(s, font, brush, layout, format);
                return;
            }
            // libgdiplus draws nothing into a layout rectangle under a page unit, so the text is
            // drawn from the point the format aligns it to (the corner, a centre or a far edge of
            // the rectangle), clipped to it (one line, no wrapping).
            PointF point = layout.Location;
            if (format != null)
            {
                point.X += layout.Width * (int)format.Alignment / 2f;
                point.Y += layout.Height * (int)format.LineAlignment / 2f;
            }
            System.Drawing.Drawing2D.GraphicsState state = g.Save();
            g.SetClip(layout, System.Drawing.Drawing2D.CombineMode.Intersect);
            DrawText(g, s, font, brush, point, format);
            g.Restore(state);
        }

        public static SizeF MeasureText(this Graphics g, string s, Font font)
        {
            SizeF f = Factor(g);
            SizeF size = g.MeasureString(s, font);
            return new SizeF(size.Width / f.Width, size.Height / f.Height);
        }

        public static SizeF MeasureText(this Graphics g, string s, Font font, PointF origin, StringFormat format)
        {
            SizeF f = Factor(g);
            SizeF size = g.MeasureString(s, font, new PointF(origin.X * f.Width, origin.Y * f.Height), format);
            return new SizeF(size.Width / f.Width, size.Height / f.Height);
        }
    }
}
