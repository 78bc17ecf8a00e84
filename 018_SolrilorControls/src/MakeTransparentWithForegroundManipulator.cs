/*
 * Turns a bitmap into a single-color silhouette. Every drawn pixel gets the foreground RGB but
 * keeps its own alpha, and pixels that exactly match a key color become transparent. The key is
 * the color given to the constructor or, when none was given, the most frequent color of the
 * source. The source is drawn once into a new 32-bit ARGB bitmap with the same size and
 * resolution.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Solrilor.Controls
{
    public class MakeTransparentWithForegroundManipulator : IBitmapManipulator
    {
        private Color foregroundColor;
        /// <summary>
        /// Null means the key is chosen for each bitmap in Transform; Equals treats two null keys
        /// as equal.
        /// </summary>
        private Color? transparentColor;

        public MakeTransparentWithForegroundManipulator(Color foregroundColor)
        {
            // create a new color instance, just in case color was somehow modified
            this.foregroundColor = Color.FromArgb(foregroundColor.ToArgb());
        }

        public MakeTransparentWithForegroundManipulator(Color foregroundColor, Color transparentColor)
        {
            // create a new color instance, just in case color was somehow modified
            this.foregroundColor = Color.FromArgb(foregroundColor.ToArgb());
            this.transparentColor = Color.FromArgb(transparentColor.ToArgb());
        }

        #region Public Methods

        public override bool Equals(object obj)
        {
            if (this == obj) { return true; }

            MakeTransparentWithForegroundManipulator other = obj as MakeTransparentWithForegroundManipulator;

            if (other != null && other.GetType() == this.GetType())
            {
                return this.foregroundColor == other.foregroundColor && this.transparentColor == other.transparentColor;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.foregroundColor.GetHashCode() ^ (this.transparentColor.HasValue ? this.transparentColor.GetHashCode() : 0);
        }

        public Bitmap Transform(Bitmap source)
        {
            // For example, a dark glyph on a white background with no key given ends up with
            // transparent white pixels and the glyph painted in the foreground color.
            Color transparentColor = this.transparentColor ?? BitmapManipulatorUtils.GetBackgroundColor(source);
            ColorMatrix colorMatrix = new ColorMatrix();

            // remove RGB values
            colorMatrix.Matrix00 = 0;
            colorMatrix.Matrix11 = 0;
            colorMatrix.Matrix22 = 0;

            // set RGB to constant
            colorMatrix.Matrix40 = foregroundColor.R / 255f;
            colorMatrix.Matrix41 = foregroundColor.G / 255f;
            // M33 keeps its default of 1 and no alpha offset is set, so alpha passes through
            // unchanged.
            colorMatrix.Matrix42 = foregroundColor.B / 255f;

            Bitmap result = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
            result.SetResolution(source.HorizontalResolution, source.VerticalResolution);

            using (Graphics g = Graphics.FromImage(result))
            using (ImageAttributes imageAttributes = new ImageAttributes())
            {
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
                // Passing the same color as both the low and the high bound keys out only that
                // exact color.
                imageAttributes.SetColorKey(transparentColor, transparentColor);
                imageAttributes.SetColorMatrix(colorMatrix);
                g.DrawImage(source, new Rectangle(Point.Empty, source.Size), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, imageAttributes);
            }

            return result;
        }

        #endregion
    }
}
