using Solrilor.Utils.Extensions;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Solrilor.Utils
{
    public class GraphicsHelper
    {
        /// <summary>
        /// One shared instance is changed and returned by GetStringFormat, so callers must not
        /// change it themselves and it is not suited to use from several threads.
        /// </summary>
        private static StringFormat MeasureFormat = new StringFormat(StringFormat.GenericTypographic);

        /// <summary>
        /// Only the case where both colors match exactly is changed; for example, white text on
        /// white turns black, and all other pairs are returned as they are.
        /// </summary>
        public static Color MakeContrast(Color background, Color foreColor)
        {
            if (background.CompareArgb(Color.White) && foreColor.CompareArgb(Color.White))
            {
                return Color.Black;
            }
            else if (background.CompareArgb(Color.Black) && foreColor.CompareArgb(Color.Black))
            {
                return Color.White;
            }
            return foreColor;
        }

        /// <summary>
        /// Transfrom from millimeters to pixel the coordinations of the array of points
        /// </summary>
        /// <param name="graphics">graphics</param>
        /// <param name="pointsMM">points to transform from</param>
        /// <returns>points in pixel</returns>
        public static PointF[] MMtoPixel(Graphics graphics, PointF[] pointsMM)
        {
            PointF[] pointsPixel = new PointF[pointsMM.Length];
            for (int i = 0; i < pointsMM.Length; i++)
            {
                PointF pointMM = pointsMM[i];

                float pointX = MMtoPixel(graphics, pointMM.X);
                float pointY = MMtoPixel(graphics, pointMM.Y);

                pointsPixel[i] = new PointF(pointX, pointY);
            }
            return pointsPixel;
        }

        /// <summary>
        /// Transfrom the coordinations of a point from millimeters to pixel
        /// </summary>
        /// <param name="graphics">graphics</param>
        /// <param name="pointMM">point to transform from</param>
        /// <returns>point in pixel</returns>
        public static float MMtoPixel(Graphics graphics, float pointMM)
        {
            // There are 25.4 mm per inch; for example, 10 mm at 96 dpi gives about 37.8 px. This
            // uses DpiX for both axes.
            return pointMM * graphics.DpiX / 25.4F;
        }

        /// <summary>
        /// Transfrom the coordinations of a point from millimeters to pixel
        /// </summary>
        /// <param name="dpi">resolution in dots per inch</param>
        /// <param name="pointMM">point to transform from</param>
        /// <returns>point in pixel</returns>
        public static float MMtoPixel(float dpi, float pointMM)
        {
            return pointMM * dpi / 25.4F;
        }

        /// <summary>
        /// Transfrom from pixel to millimeters the coordinations of the array of points
        /// </summary>
        /// <param name="graphics">graphics</param>
        /// <param name="pointsPixel">points to transform from</param>
        /// <returns>points in millimeters</returns>
        public static PointF[] PixeltoMM(Graphics graphics, PointF[] pointsPixel)
        {
            PointF[] pointsMM = new PointF[pointsPixel.Length];
            for (int i = 0; i < pointsPixel.Length; i++)
            {
                PointF pointPixel = pointsPixel[i];

                float pointX = PixeltoMM(graphics, pointPixel.X);
                float pointY = PixeltoMM(graphics, pointPixel.Y);

                pointsMM[i] = new PointF(pointX, pointY);
            }
            return pointsMM;
        }

        /// <summary>
        /// Transfrom the coordinations of a point from pixel to millimeters
        /// </summary>
        /// <param name="graphics">graphics</param>
        /// <param name="pointPixel">point to transform from</param>
        /// <returns>point in millimeters</returns>
        public static float PixeltoMM(Graphics graphics, float pointPixel)
        {
            // This uses DpiY, while MMtoPixel uses DpiX, so a round trip is exact only when the
            // horizontal and vertical resolutions are equal.
            return PixeltoMM(graphics.DpiY, pointPixel);
        }

        /// <summary>
        /// Transfrom the coordinations of a point from pixel to millimeters
        /// </summary>
        /// <param name="dpi">resolution in dots per inch</param>
        /// <param name="pointPixel">point to transform from</param>
        /// <returns>point in millimeters</returns>
        public static float PixeltoMM(float dpi, float pointPixel)
        {
            // A dpi of zero gives infinity instead of throwing.
            return pointPixel * 25.4F / dpi;
        }

        /// <summary>
        /// Transfroms pixel size to millimeters
        /// </summary>
        /// <param name="g">graphics</param>
        /// <param name="point">Size in pixel to transfrom</param>
        /// <returns>Size in millimeters</returns>
        public static PointF TransfromFromPixelToMM(Graphics g, PointF point)
        {
            return new PointF(PixeltoMM(g, point.X), PixeltoMM(g, point.Y));
        }

        public static PointF TransformFromMMToPixel(Graphics g, PointF point)
        {
            return new PointF(MMtoPixel(g, point.X), MMtoPixel(g, point.Y));
        }

        public static RectangleF TransfromFromPixelToMM(Graphics g, RectangleF rect)
        {
            return new RectangleF(
                PixeltoMM(g, rect.X),
                PixeltoMM(g, rect.Y),
                PixeltoMM(g, rect.Width),
                PixeltoMM(g, rect.Height));
        }

        public static RectangleF TransformFromMMToPixel(Graphics g, RectangleF rect)
        {
            return new RectangleF(
                MMtoPixel(g, rect.X),
                MMtoPixel(g, rect.Y),
                MMtoPixel(g, rect.Width),
                MMtoPixel(g, rect.Height));
        }

        /// <summary>
        /// Graphics.TransformPoints worked out from the world transform, PageUnit, PageScale and
        /// the resolution (libgdiplus leaves conversions between page and device space undone).
        /// World is turned into page space by the world transform, page into device pixels by
        /// the page unit and scale.
        /// </summary>
        public static void TransformPoints(Graphics g, CoordinateSpace destSpace, CoordinateSpace srcSpace, PointF[] points)
        {
            if (destSpace == srcSpace)
                return;
            float unit = PixelsPerPageUnit(g.PageUnit);
            float sx = g.PageScale * unit * (g.PageUnit == GraphicsUnit.Pixel || g.PageUnit == GraphicsUnit.World ? 1 : g.DpiX);
            float sy = g.PageScale * unit * (g.PageUnit == GraphicsUnit.Pixel || g.PageUnit == GraphicsUnit.World ? 1 : g.DpiY);
            // To device pixels ...
            if (srcSpace == CoordinateSpace.World)
                using (Matrix world = g.Transform)
                    world.TransformPoints(points);
            if (srcSpace != CoordinateSpace.Device)
                for (int i = 0; i < points.Length; i++)
                    points[i] = new PointF(points[i].X * sx, points[i].Y * sy);
            // ... and on to the destination space.
            if (destSpace == CoordinateSpace.Device)
                return;
            for (int i = 0; i < points.Length; i++)
                points[i] = new PointF(points[i].X / sx, points[i].Y / sy);
            if (destSpace == CoordinateSpace.World)
                using (Matrix world = g.Transform)
                {
                    world.Invert();
                    world.TransformPoints(points);
                }
        }

        /// <summary>
        /// Device pixels per page unit, per inch of resolution for the physical units (Pixel and
        /// World count one pixel, Display one pixel on screen as GDI+ does).
        /// </summary>
        private static float PixelsPerPageUnit(GraphicsUnit unit)
        {
            switch (unit)
            {
                case GraphicsUnit.Point: return 1f / 72f;
                case GraphicsUnit.Inch: return 1f;
                case GraphicsUnit.Document: return 1f / 300f;
                case GraphicsUnit.Millimeter: return 1f / 25.4f;
                case GraphicsUnit.Display: return 1f / 96f;
                default: return 1f;
            }
        }

        public static StringFormat GetStringFormat()
        {
            MeasureFormat.Trimming = StringTrimming.None;
            MeasureFormat.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            return MeasureFormat;
        }

        public static SizeF MeasureDisplayString(Graphics graphics, string text, Font font)
        {
            return MeasureDisplayString(graphics, text, font, false);
        }

        /// <summary>
        /// Returns SizeF.Empty for a null graphics, text or font.
        /// </summary>
        public static SizeF MeasureDisplayString(Graphics graphics, string text, Font font, bool useTextRenderer)
        {
            if (graphics == null || text == null || font == null)
            {
                return SizeF.Empty;
            }

            if (useTextRenderer)
            {
                // TextRenderer measures in pixels and ignores the page unit of graphics.
                return TextRenderer.MeasureText(text, font);
            }

            // Typographic format with NoWrap and trailing spaces, so the width covers the whole
            // string on one line.
            SizeF size = graphics.MeasureText(text, font, new PointF(0, 0), GetStringFormat());
            int cellDescent = font.FontFamily.GetCellDescent(font.Style);
            // Adds the font's descent scaled from design units to the font size, so the height
            // covers descenders; one unit is added to the width as a margin.
            float fontLayoutOffset = font.Size * cellDescent / font.FontFamily.GetEmHeight(FontStyle.Regular);
            // The offset is computed in pixels, so it is converted when the page unit is
            // millimeters.
            if (graphics.PageUnit == GraphicsUnit.Millimeter)
            {
                fontLayoutOffset = PixeltoMM(graphics, fontLayoutOffset);
            }
            return new SizeF(size.Width + 1, size.Height + fontLayoutOffset);
        }

        /// <summary>
        /// Measures the width by drawing the text plus a bar into a 32-pixel strip, right-aligned,
        /// and scanning from the right for the first non-white pixel.
        /// </summary>
        public static SizeF MeasureDisplayStringSlow(Graphics graphics, string text, Font font)
        {
            Bitmap bitmap = new Bitmap(32, 1, graphics);
            SizeF size = graphics.MeasureString(text, font);

            Graphics g = Graphics.FromImage(bitmap);
            int w = (int)size.Width;
            if (g != null)
            {
                g.Clear(Color.White);
                g.DrawString(text + "|",
                    font,
                    Brushes.Black,
                    32 - w,
                    -font.Height / 2);

                for (int i = 31; i >= 0; i--)
                {
                    w--;
                    if (bitmap.GetPixel(i, 0).R != 255)
                        break;
                }
            }

            return new SizeF(w, size.Height);
        }

        /// <summary>
        /// Measures the bounds of the actual glyphs within a 1000 by 1000 layout area; text longer
        /// than that area is clipped.
        /// </summary>
        public static SizeF MeasureString(Graphics graphics, string text, Font font)
        {
            StringFormat format = new StringFormat();
            RectangleF rect = new RectangleF(0, 0, 1000, 1000);

            CharacterRange[] ranges = { new CharacterRange(0, text.Length) };

            format.SetMeasurableCharacterRanges(ranges);

            // Measure string.
            rect = graphics.MeasureCharacterRanges(text, font, rect, format)[0].GetBounds(graphics);
            return new SizeF(rect.Right + 1.0f, rect.Height);
        }

        /// <summary>
        /// Dash patterns are in multiples of the pen width; styles not listed keep the default
        /// solid pen.
        /// </summary>
        public static Pen CreatePen(Color color, float width, DashStyle style)
        {
            Pen pen = new Pen(color, width);

            switch (style)
            {
                case DashStyle.Dash:
                    pen.DashStyle = DashStyle.Dash;
                    pen.DashPattern = new float[] { 9f, 3f };
                    break;
                case DashStyle.Dot:
                    pen.DashStyle = DashStyle.Dot;
                    pen.DashPattern = new float[] { 1.5f, 2f };
                    break;
                case DashStyle.DashDot:
                    pen.DashStyle = DashStyle.DashDot;
                    pen.DashPattern = new float[] { 9f, 2f, 1f, 2f };
                    break;
                case DashStyle.Solid:
                    pen.DashStyle = DashStyle.Solid;
                    break;
            }

            return pen;
        }

        public enum WrapContent { Top, Bottom, Left, Right, WrapXOnly }

        public enum PositionContent { Top, Bottom, Left, Right, Center }

        /// <summary>
        /// Flips the box to the other side of point when it extends past the cell on the side given
        /// by wrap (WrapXOnly: the right, then the left side); an unknown value returns Empty.
        /// </summary>
        public static RectangleF WrapContentAround(RectangleF CellBounds, RectangleF BoxBounds, PointF point, WrapContent wrap)
        {
            switch (wrap)
            {
                case WrapContent.Bottom:
                    if (CellBounds.Bottom < BoxBounds.Bottom)
                    {
                        return new RectangleF(BoxBounds.X, point.Y - BoxBounds.Height, BoxBounds.Width, BoxBounds.Height);
                    }
                    return BoxBounds;

                case WrapContent.Left:
                    if (BoxBounds.Left < CellBounds.Left)
                    {
                        return new RectangleF(point.X, BoxBounds.Y, BoxBounds.Width, BoxBounds.Height);
                    }
                    return BoxBounds;

                case WrapContent.Right:
                    if (CellBounds.Right < BoxBounds.Right)
                    {
                        return new RectangleF(point.X - BoxBounds.Width, BoxBounds.Y, BoxBounds.Width, BoxBounds.Height);
                    }
                    return BoxBounds;

                case WrapContent.Top:
                    if (BoxBounds.Top < CellBounds.Top)
                    {
                        return new RectangleF(BoxBounds.X, point.Y, BoxBounds.Width, BoxBounds.Height);
                    }
                    return BoxBounds;

                case WrapContent.WrapXOnly:
                    return WrapContentAround(CellBounds, WrapContentAround(CellBounds, BoxBounds, point, WrapContent.Right), point, WrapContent.Left);
                default:
                    return RectangleF.Empty;
            }
        }

        /// <summary>
        /// Rounds to whole pixels, with a minimum of 1, and returns millimeters; for example, 2.6
        /// at 96 dpi gives 3 × 0.2646 = 0.79 mm.
        /// </summary>
        public static float RoundMMPerPixel(Graphics g, float value)
        {
            float mmStep = 25.4F / g.DpiX;
            value = (float)Math.Round(value);
            if (value == 0)
            {
                value = 1.0f;
            }
            return value * mmStep;
        }

        public static int ColorRGBToInt(Color color)
        {
            // Packs the color as 0x00BBGGRR, with red in the low byte; alpha is dropped.
            return (color.R) + (color.G << 8) + (color.B << 16);
        }
    }
}
