/*
 * Recolors a bitmap through a GDI+ color matrix built from two colors. When both colors are
 * opaque, each RGB channel is mapped linearly from its color1 value at level 0 to its color2 value
 * at full level, and alpha is left unchanged. When exactly one color is translucent, every pixel
 * takes the opaque color's RGB, and its alpha follows the pixel's brightness. The matrix is
 * rebuilt on every Transform, and the source is drawn into a new bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Solrilor.Controls
{
    public class LevelToColorGradientManipulator : IBitmapManipulator
    {
        private Color color1;
        private Color color2;

        /// <summary>
        /// Rebuilding from the ARGB value drops any named or known-color identity, so Color.Red and
        /// an equal FromArgb value compare and hash alike.
        /// </summary>
        public LevelToColorGradientManipulator(Color color1, Color color2)
        {
            // create a new color instance, just in case color was somehow modified
            this.color1 = Color.FromArgb(color1.ToArgb());
            this.color2 = Color.FromArgb(color2.ToArgb());
        }

        #region Public Methods

        public override bool Equals(object obj)
        {
            if (this == obj) { return true; }

            LevelToColorGradientManipulator other = obj as LevelToColorGradientManipulator;

            if (other != null && other.GetType() == this.GetType())
            {
                return this.color1 == other.color1 && this.color2 == other.color2;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.color1.GetHashCode() ^ this.color2.GetHashCode();
        }

        public Bitmap Transform(Bitmap source)
        {
            Color transColor;
            bool transparent = false;
            if (color1.A != 255)
            {
                // Two translucent colors are rejected only here, when Transform runs, and not at
                // construction.
                if (color2.A != 255)
                    throw new System.ArgumentException(ResZalraNexControls.AtLeastOneOfTheColorsMustBeOpaque);
                transparent = true;
                transColor = color2;
            }
            else
                if (color2.A != 255)
                {
                    transparent = true;
                    transColor = color1;
                }
                else
                    transColor = color1; // Not really applicable - just to keep compiler happy...


            ColorMatrix colorMatrix = new ColorMatrix();

            if (transparent)
            {
                // remove RGB values
                colorMatrix.Matrix00 = 0;
                colorMatrix.Matrix11 = 0;
                colorMatrix.Matrix22 = 0;
                // With M33 left at 1 and M43 = -1, alpha out = (R + G + B) / 3 + A - 1, clamped.
                // Opaque white stays opaque, opaque mid grey at 0.5 becomes half transparent, and
                // opaque black becomes fully transparent.
                colorMatrix.Matrix03 = 1.0f / 3;
                colorMatrix.Matrix13 = 1.0f / 3;
                colorMatrix.Matrix23 = 1.0f / 3;

                // set RGB to constant
                colorMatrix.Matrix40 = transColor.R / 255f;
                colorMatrix.Matrix41 = transColor.G / 255f;
                colorMatrix.Matrix42 = transColor.B / 255f;
                colorMatrix.Matrix43 = -1f;
            }
            else
            {
                // For each channel, out = in * (c2 - c1) / 255 + c1 / 255. For example, color1
                // black and color2 red give R out = R in, with G and B out at 0.
                colorMatrix.Matrix00 = (color2.R - color1.R) / 255f;
                colorMatrix.Matrix11 = (color2.G - color1.G) / 255f;
                colorMatrix.Matrix22 = (color2.B - color1.B) / 255f;
                colorMatrix.Matrix40 = color1.R / 255f;
                colorMatrix.Matrix41 = color1.G / 255f;
                colorMatrix.Matrix42 = color1.B / 255f;
            }


            Bitmap result = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
            result.SetResolution(source.HorizontalResolution, source.VerticalResolution);

            using (Graphics g = Graphics.FromImage(result))
            using (ImageAttributes imageAttributes = new ImageAttributes())
            {
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
                imageAttributes.SetColorMatrix(colorMatrix);
                g.DrawImage(source, new Rectangle(Point.Empty, source.Size), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, imageAttributes);
            }

            return result;
        }

        #endregion
    }
}
