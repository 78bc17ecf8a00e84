using System.Drawing;

namespace Solrilor.Utils.GDI
{
    /// <summary>
    /// DIP conversions written on the value itself, e.g. 5.ToPixels() or icon.Size.ToPixels(96).
    /// </summary>
    public static class DIPExtensions
    {
        public static int ToPixels(this int dip)
        {
            return DIP.ToPixels(dip);
        }

        public static float ToPixelsF(this float dip)
        {
            return DIP.ToPixelsF(dip);
        }

        public static Size ToPixels(this Size dipSize)
        {
            return DIP.ToPixels(dipSize);
        }

        /// <summary>
        /// Pixels of an image made for sourceDpi, on the current screen.
        /// </summary>
        public static Size ToPixels(this Size size, float sourceDpi)
        {
            return DIP.ToPixels(size, sourceDpi);
        }
    }
}
