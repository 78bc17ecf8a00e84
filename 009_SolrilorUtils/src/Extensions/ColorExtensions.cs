using System.Drawing;

namespace Solrilor.Utils.Extensions
{
    public static class ColorExtensions
    {
        /// <summary>
        /// True when both colours have the same alpha, red, green and blue; names are ignored, so
        /// Color.White equals Color.FromArgb(255, 255, 255).
        /// </summary>
        public static bool CompareArgb(this Color color, Color other)
        {
            return color.ToArgb() == other.ToArgb();
        }
    }
}
