/*
 * Extension method that turns a color into opaque gray by weighting red 0.3, green 0.5 and blue
 * 0.2, dropping the source alpha.
 */
using System.Drawing;

namespace Solrilor.Utils.GDI
{
    public static class ColorHelper
    {

        public static Color ToGray(this Color color)
        {
            // The weighted sum is truncated, not rounded, by the byte cast.
            var g = (byte)(0.3 * color.R + 0.5 * color.G + 0.2 * color.B);
            return Color.FromArgb(255, g, g, g);
        }

    }
}
