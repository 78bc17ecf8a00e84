/*
 * Static GDI+ helpers for WinForms painting: geometry (centres, alignment, circle tests), text
 * placement inside rectangles, rounded rectangles and triangles, off-screen bitmaps and EMF+
 * metafiles, and redraw suspension through WM_SETREDRAW. Text methods measure with
 * GraphicsHelper.MeasureDisplayString and then offset the position by half the measured size.
 * RenderText sends its centred case through DrawTextCentered. Disabled text in either path is
 * painted with ColorHelper.ToGray applied to the brush colour when the brush is a SolidBrush, and
 * to the shared palette's DisabledText colour otherwise. The palette is static state created once
 * by the type initializer, and SuspendDrawing and ResumeDrawing must be called in pairs on the
 * same control.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Solrilor.Utils.GDI;

namespace Solrilor.Utils
{
    public static class DrawingHelper
    {
        /// <summary>
        /// Declared with a bool wParam so the redraw flag of WM_SETREDRAW can be passed directly;
        /// bool marshals as a Win32 BOOL.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int wMsg, bool wParam, int lParam);
        private const int WM_SETREDRAW = 11;

        /// <summary>
        /// Runs once before any member is first used; of the palette it builds, this class reads
        /// only DisabledText, as the fallback colour for disabled text.
        /// </summary>
        static DrawingHelper()
        {
            _palette = new NormalColorPalette();
        }

        private static IColorPalette _palette;

        /// <summary>
        /// The DPI that pixel sizes of images and icons are given in (96, 100 % scaling).
        /// </summary>
        public const float DefaultDPI = 96f;

        /// <summary>
        /// Picks which edge the apex of RenderTriangle points to; the base lies on the opposite
        /// edge.
        /// </summary>
        public enum TriangleDirection
        {
            Up = 0,
            Down = 1
        }

        /// <summary>
        /// Returns a <see cref="PointF"/> which is the center of the <see cref="RectangleF"/> rect.
        /// </summary>
        public static PointF GetCenter(this RectangleF rectangle)
        {
            return GetCenterPoint(rectangle);
        }

        /// <summary>
        /// The specified graphic will be rendered to a <see cref="Image"/>.
        /// The Resulting image will have the specified bounds.
        /// </summary>
        /// <param name="boundsPixels">The pixel boundaries where the image will be rendered.</param>
        public static Image RenderToBitmap(Rectangle boundsPixels, Action<Graphics> paintFunc)
        {
            return RenderToBitmap(boundsPixels, paintFunc, DefaultDPI);
        }

        /// <summary>
        /// The specified graphic will be rendered to a <see cref="Image"/>.
        /// The Resulting image will have the specified bounds.
        /// </summary>
        /// <param name="boundsPixels">The pixel boundaries where the image will be rendered.</param>
        public static Image RenderToBitmap(Rectangle boundsPixels, Action<Graphics> paintFunc, float dpi)
        {
            // A zero or negative size yields null instead of a Bitmap, so callers must check the
            // result. Only Width and Height are used, and the bitmap starts at 0,0 whatever
            // boundsPixels.X and Y are.
            if (boundsPixels.Width <= 0 || boundsPixels.Height <= 0)
                return null;
            var result = new Bitmap(boundsPixels.Width, boundsPixels.Height);
            // Sets only the resolution metadata and leaves the pixel size at Width by Height; for
            // example, 96 x 96 pixels at 192 DPI reports as 0.5 x 0.5 inch.
            result.SetResolution(dpi, dpi);
            // The paint delegate draws through this Graphics in bitmap pixel coordinates; with a
            // null delegate the new bitmap is returned blank.
            var gfx = Graphics.FromImage(result);
            if (paintFunc != null)
                paintFunc(gfx);
            return result;
        }

        /// <summary>
        /// Renders an rounded rectangle to the specified Graphics context.
        /// </summary>
        /// <param name="CornerRadius">The radius the edges should be rounded</param>
        /// <param name="DrawPen">The Pen with which </param>
        public static void DrawRoundedRectangle(this Graphics gfx, RectangleF Bounds, int CornerRadius, Pen DrawPen)
        {
            DrawRoundedRectangle(gfx, Bounds, CornerRadius, DrawPen, null);
        }

        public static void DrawRoundedRectangle(this Graphics gfx, RectangleF Bounds, int CornerRadius, Pen DrawPen, Brush FillBrush)
        {
            // A changeable caller's pen is changed here and keeps the round caps after the call.
            Pen ownedPen = null;
            if (DrawPen != null)
            {
                try { DrawPen.StartCap = DrawPen.EndCap = LineCap.Round; }
                catch (ArgumentException)
                {
                    // Stock pens cannot be changed, so a copy is drawn with instead.
                    ownedPen = DrawPen = (Pen)DrawPen.Clone();
                    ownedPen.StartCap = ownedPen.EndCap = LineCap.Round;
                }
            }

            // Each arc sits in a CornerRadius-sized square at one corner, so the curve's actual
            // radius is half of CornerRadius. For Bounds 0,0,100,50 and CornerRadius 10, the
            // top-left arc spans 0..10 on both axes. Arcs are added clockwise from the top-left at
            // start angles 180, 270, 0 and 90, and the path joins consecutive arcs with straight
            // edges.
            GraphicsPath path = new GraphicsPath();
            path.AddArc(Bounds.X, Bounds.Y, CornerRadius, CornerRadius, 180, 90);
            path.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y, CornerRadius, CornerRadius, 270, 90);
            path.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 0, 90);
            path.AddArc(Bounds.X, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 90, 90);
            // Closing adds the final edge, from the bottom-left arc back up to the top-left one.
            path.CloseAllFigures();

            // The fill comes before the outline so the pen stroke stays on top of it.
            if (FillBrush != null)
                gfx.FillPath(FillBrush, path);
            if (DrawPen != null)
                gfx.DrawPath(DrawPen, path);
            // Only the cloned pen is disposed; a pen passed in remains the caller's to dispose.
            if (ownedPen != null)
                ownedPen.Dispose();
        }

        /// <summary>
        /// Returns col unchanged unless it would vanish against the background. On white, colours
        /// whose weighted brightness exceeds 0.95 become black; on any other background, colours
        /// below 0.05 become white.
        /// </summary>
        public static Color MakeContrast(Color BackColor, Color col)
        {
            // if the control is transparent. Then just return col.
            if (BackColor.Equals(Color.Transparent))
                return col;

            // Color.Equals also compares the named-colour identity, so only Color.White itself
            // selects the light branch, not a white built from ARGB values; the same holds for
            // Color.Transparent above.
            bool useLightContrasts = BackColor.Equals(Color.White);
            // Weighted luminance in the range 0..1. For example, white 255,255,255 gives 1.0 and
            // black gives 0, while pure red 255,0,0 gives 0.3 and passes through unchanged.
            double contrast = (0.3 * col.R + 0.59 * col.G + 0.11 * col.B) / 255;

            if (useLightContrasts && (contrast > 0.95))
                return Color.Black;
            if (!useLightContrasts && (contrast < 0.05))
                return Color.White;
            return col;
        }

        public static PointF GetCenterPoint(this RectangleF rect)
        {
            return GetCenterPoint(rect, false);
        }

        /// <summary>
        /// Rounding truncates each coordinate toward zero through the int cast; for example, a
        /// 0,0,5,5 rectangle gives 2,2 instead of 2.5,2.5.
        /// </summary>
        public static PointF GetCenterPoint(RectangleF rect, bool rountToPixels)
        {
            if (rountToPixels)
                return new PointF((int)(rect.Left + (rect.Width / 2)), (int)(rect.Top + (rect.Height / 2)));
            return new PointF(rect.Left + (rect.Width / 2), rect.Top + (rect.Height / 2));
        }

        public static void DrawTextCentered(Graphics g, string text, Font font, Brush brush, RectangleF txtRect)
        {
            PointF center = GetCenterPoint(txtRect);
            DrawTextCentered(g, text, font, brush, center);
        }

        public static void DrawTextCentered(Graphics g, string text, Font font, Brush brush, PointF center)
        {
            DrawTextCentered(g, text, font, brush, center, true);
        }

        /// <summary>
        /// The text box is centred on center by subtracting half the measured width and height; for
        /// example, a 40 x 12 string at 100,50 is drawn from 80,44.
        /// </summary>
        public static void DrawTextCentered(Graphics g, string text, Font font, Brush brush, PointF center, Boolean enabled)
        {
            SizeF s = GraphicsHelper.MeasureDisplayString(g, text, font);
            if (enabled)
                g.DrawText(text, font, brush, center.X - s.Width / 2, center.Y - s.Height / 2);
            else
            {
                // The disabled colour is the brush's own colour when it is a SolidBrush and the
                // palette's DisabledText otherwise. Either one goes through ColorHelper.ToGray
                // into a temporary brush that is disposed after drawing.
                Color col = _palette.DisabledText;
                if (brush is SolidBrush)
                    col = (brush as SolidBrush).Color;
                using (SolidBrush disabledBrush = new SolidBrush(ColorHelper.ToGray(col)))
                {
                    g.DrawText(text, font, disabledBrush, center.X - s.Width / 2, center.Y - s.Height / 2);
                }
            }
        }

        /// <summary>
        /// The StringFormat affects only the drawing, not the measurement used for centring.
        /// </summary>
        public static void DrawTextCentered(Graphics g, string text, Font font, Brush brush, PointF center, StringFormat format)
        {
            SizeF s = GraphicsHelper.MeasureDisplayString(g, text, font);
            g.DrawText(text, font, brush, center.X - s.Width / 2, center.Y - s.Height / 2, format);
        }

        public static void RenderText(this Graphics g, string text, Font font, Brush brush, RectangleF bounds, ContentAlignment alignment)
        {
            RenderText(g, text, font, brush, bounds, alignment, true);
        }

        public static void RenderText(this Graphics g, string text, Font font, Brush brush, RectangleF bounds, ContentAlignment alignment, Boolean enabled)
        {
            RenderText(g, text, font, brush, bounds, alignment, enabled, false);
        }

        /// <summary>
        /// Saving the graphics state first and restoring it in finally keeps the clip set here from
        /// leaking into later drawing, even when an unsupported alignment throws.
        /// </summary>
        public static void RenderText(this Graphics g, string text, Font font, Brush brush, RectangleF bounds, ContentAlignment alignment, Boolean enabled, Boolean clip)
        {
            GraphicsState state = g.Save();
            if (clip)
                g.SetClip(bounds);
            try
            {
                // Measured once. Its height centres the text vertically in the left and right
                // cases and sets the height of the TopCenter band.
                SizeF s = GraphicsHelper.MeasureDisplayString(g, text, font);

                switch (alignment)
                {
                    case ContentAlignment.MiddleLeft:
                        {
                            float left = bounds.X;
                            // Vertical midpoint minus half the text height; for example, Top 10
                            // and Bottom 30 with 12-pixel-high text give top 14.
                            float top = (bounds.Top + (bounds.Bottom - bounds.Top) / 2) - s.Height / 2;
                            if (enabled)
                                g.DrawString(text, font, brush, left, top);
                            else
                            {
                                Color col = _palette.DisabledText;
                                if (brush is SolidBrush)
                                    col = (brush as SolidBrush).Color;
                                using (SolidBrush disabledBrush = new SolidBrush(ColorHelper.ToGray(col)))
                                {
                                    g.DrawString(text, font, disabledBrush, left, top);
                                }
                            }
                            break;
                        }
                    case ContentAlignment.MiddleCenter:
                        {
                            PointF center = GetCenterPoint(bounds);
                            DrawTextCentered(g, text, font, brush, center, enabled);
                            break;
                        }
                    case ContentAlignment.MiddleRight:
                        {
                            // The right edge is placed using the Graphics.MeasureString width,
                            // while the height still comes from MeasureDisplayString, so the text
                            // ends at bounds.Right.
                            SizeF txtSize = g.MeasureString(text, font);
                            float top = (bounds.Top + (bounds.Bottom - bounds.Top) / 2) - s.Height / 2;
                            if (enabled)
                                g.DrawString(text, font, brush, bounds.Right - txtSize.Width, top);
                            else
                            {
                                Color col = _palette.DisabledText;
                                if (brush is SolidBrush)
                                    col = (brush as SolidBrush).Color;
                                using (SolidBrush disabledBrush = new SolidBrush(ColorHelper.ToGray(col)))
                                {
                                    g.DrawString(text, font, disabledBrush, bounds.Right - txtSize.Width, top);
                                }
                            }
                            break;
                        }
                    case ContentAlignment.TopCenter:
                        {
                            // A band as tall as the text along the top of bounds, centred inside
                            // it through the MiddleCenter case. That call uses the overload
                            // without the enabled flag, so this case always draws enabled text.
                            RectangleF r = new RectangleF(bounds.X, bounds.Y, bounds.Width, s.Height);
                            RenderText(g, text, font, brush, r, ContentAlignment.MiddleCenter);
                            break;
                        }
                    // Only MiddleLeft, MiddleCenter, MiddleRight and TopCenter are handled. Any
                    // other alignment throws, and finally still restores the state.
                    default:
                        throw new ArgumentException("Not implemented yet");
                }

            }
            finally
            {
                g.Restore(state);
            }
        }

        /// <summary>
        /// Alignes the given rectangle so that it resides inside the bounding rectangle
        /// with the given alignment.
        /// </summary>
        /// <param name="alignBounds">The rectangle that should be alignbounds. </param>
        /// <returns>A RectangleF representing the given alignBounds aligned inside bounds.</returns>
        public static RectangleF AlignBounds(this RectangleF bounds, RectangleF alignBounds, ContentAlignment alignment)
        {
            return AlignBounds(bounds, alignBounds, 0f, alignment);
        }

        /// <summary>
        /// Only the size of alignBounds is used; its X and Y are replaced. Offset moves the
        /// rectangle inward from the left or right edge and is ignored for MiddleCenter. For
        /// example, bounds 0,0,100,40, a 20 x 10 rectangle, MiddleRight and offset 4 give
        /// 76,15,20,10.
        /// </summary>
        public static RectangleF AlignBounds(this RectangleF bounds, RectangleF alignBounds, float offset, ContentAlignment alignment)
        {
            switch (alignment)
            {
                case ContentAlignment.MiddleLeft:
                    {
                        float left = bounds.X + offset;
                        float top = (bounds.Top + (bounds.Bottom - bounds.Top) / 2) - alignBounds.Height / 2;
                        return new RectangleF(left, top, alignBounds.Width, alignBounds.Height);
                    }
                case ContentAlignment.MiddleCenter:
                    {
                        PointF center = GetCenterPoint(bounds);
                        return new RectangleF(center.X - alignBounds.Width / 2, center.Y - alignBounds.Height / 2, alignBounds.Width, alignBounds.Height);
                    }
                case ContentAlignment.MiddleRight:
                    {
                        PointF center = GetCenterPoint(bounds);
                        return new RectangleF(bounds.Right - alignBounds.Width - offset, center.Y - alignBounds.Height / 2, alignBounds.Width, alignBounds.Height);
                    }
                // Only MiddleLeft, MiddleCenter and MiddleRight are supported; other alignments
                // throw.
                default:
                    throw new ArgumentException("Not implemented yet");
            }
        }

        /// <summary>
        /// The triangle fills bounds: the base runs along one horizontal edge and the apex sits at
        /// the horizontal centre of the opposite edge. It is filled black and outlined in gray.
        /// </summary>
        public static void RenderTriangle(Graphics g, RectangleF bounds, TriangleDirection direction)
        {
            PointF[] points = null;
            switch (direction)
            {
                case TriangleDirection.Up:
                    points = new PointF[3]{new PointF(bounds.Left, bounds.Bottom),
												new PointF(bounds.Right, bounds.Bottom),
												new PointF(GetCenter(bounds).X, bounds.Top)
											};
                    break;
                case TriangleDirection.Down:
                    points = new PointF[3]{new PointF(bounds.Left, bounds.Top),
												new PointF(bounds.Right, bounds.Top),
												new PointF(GetCenter(bounds).X, bounds.Bottom)
											};
                    break;
            }
            // A direction other than Up or Down leaves points null, which FillPolygon rejects by
            // throwing.
            g.FillPolygon(Brushes.Black, points);
            g.DrawPolygon(Pens.Gray, points);
        }

        public static void RenderButtonBackground(Graphics g, RectangleF rect, Color lighterColor, Color darkColor)
        {
            using (SolidBrush db = new SolidBrush(darkColor))
            using (SolidBrush lb = new SolidBrush(ControlPaint.Light(lighterColor)))
            {
                // The order matters. The whole rectangle is filled dark first, then the top half
                // is painted over with a lightened lighterColor, which splits the background into
                // two tones at half height.
                g.FillRectangle(db, rect);
                g.FillRectangle(lb, new RectangleF(rect.X, rect.Y, rect.Width, rect.Height / 2));
            }
        }

        public static bool CircleContainsPoint(PointF center, float radius, PointF point)
        {
            // Compares the squared distance with the squared radius, so no square root is needed.
            // The test is strict: a point on the edge, such as 3,4 against centre 0,0 and radius
            // 5, counts as outside.
            return (Math.Pow(point.X - center.X, 2) + Math.Pow(point.Y - center.Y, 2) < Math.Pow(radius, 2));
        }

        /// <returns>True if the circles are overlapping</returns>
        public static bool CircleContainsCircle(float cx0, float cy0, float radius0, float cx1, float cy1, float radius1)
        {
            /* dx and dy are the vertical and horizontal distances between
             * the circle centers */
            float dx = cx0 - cx1;
            float dy = cy0 - cy1;

            /* Determine the distance between the circle centers */
            double d = Math.Sqrt(dx * dx + dy * dy);

            // Returns false only when the centre distance exceeds the sum of the radii; every
            // other branch returns true, so touching circles count as overlapping. For example,
            // radius 2 at 0,0 and radius 3 at 5,0 give d = 5 and true.
            if (d > radius0 + radius1)
            {
                /* No solutions, the circles are separate */
                return false;
            }
            else if (d < Math.Abs(radius0 - radius1))
            {
                /* No solutions because one circle is contained within the other */
                return true;
            }
            else if (d == 0 && radius0 == radius1)
            {
                /* Circles are the same */
                return true;
            }

            return true;
        }

        public static Metafile CreateVectorImage(Action<Graphics, Int32, Int32> drawDelegate, Int32 width, Int32 height, Color clearBackColor)
        {
            return CreateVectorImage(drawDelegate, null, width, height, clearBackColor);
        }

        public static Metafile CreateVectorImage(Action<Graphics, Int32, Int32> drawDelegate, String filepath, Int32 width, Int32 height, Color clearBackColor)
        {
            System.IO.MemoryStream stream = null;
            Metafile result = null;
            // With an empty path, the metafile is recorded into a memory stream and the live
            // object is returned. With a path, it is written to that file, closed, and reloaded
            // from disk.
            if (String.IsNullOrEmpty(filepath))
                stream = new System.IO.MemoryStream();

            // A screen Graphics from the zero window handle supplies the reference device context
            // that the Metafile constructor needs for its resolution.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                Rectangle metaBounds = new Rectangle(0, 0, width, height);
                Metafile meta = null;
                // Frame bounds are in pixels, and EmfPlusDual writes both EMF+ and plain EMF
                // records.
                if (stream != null)
                    meta = new Metafile(stream, g.GetHdc(), metaBounds, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                else
                    meta = new Metafile(filepath, g.GetHdc(), metaBounds, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                Graphics graphics = Graphics.FromImage(meta);
                graphics.Clear(clearBackColor);
                drawDelegate(graphics, width, height);
                // Disposing the recording Graphics ends the recording; the metafile content is
                // complete only after this.
                graphics.Dispose();

                // The file-backed metafile is disposed here so the file is finished before it is
                // reopened below.
                if (stream == null)
                    meta.Dispose();
                else
                    result = meta;

                // Pairs with the GetHdc call above; the device context must be released before the
                // Graphics is disposed.
                g.ReleaseHdc();
                g.Dispose();
            }

            // Reloading hands the caller a Metafile read from the finished file instead of the
            // recording object.
            if (stream == null)
                result = new Metafile(filepath);

            return result;
        }

        public static void SuspendDrawing(Control parent)
        {
            // Sending false stops the control from repainting until ResumeDrawing sends true.
            // Reading Handle creates the window handle if it does not exist yet.
            SendMessage(parent.Handle, WM_SETREDRAW, false, 0);
        }

        public static void ResumeDrawing(Control parent)
        {
            SendMessage(parent.Handle, WM_SETREDRAW, true, 0);
            // Nothing was painted while redraw was off, so Refresh invalidates the control and its
            // children and repaints them at once.
            parent.Refresh();
        }

        public static void DrawRectangle(this Graphics graphic, Pen pen, RectangleF rect)
        {
            graphic.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static void DrawImageUnscaled(this Graphics graphic, Image image, RectangleF rectangle)
        {
            // The int casts truncate float coordinates toward zero; for example, X 10.7 becomes
            // 10.
            graphic.DrawImageUnscaled(image, (Int32)rectangle.X, (Int32)rectangle.Y, (Int32)rectangle.Width, (Int32)rectangle.Height);
        }
    }
}
