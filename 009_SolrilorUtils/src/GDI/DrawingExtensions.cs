using System.Drawing;

namespace Solrilor.Utils.GDI
{
    public static class DrawingExtensions
    {
        /// <summary>
        /// Applique un facteur de zoom à un rectangle.
        /// </summary>
        public static RectangleF Scale(this RectangleF rect, float scaleFactor)
        {
            // Scales position as well as size, so the rectangle moves relative to the origin: (10,
            // 10, 5, 5) by 2 gives (20, 20, 10, 10).
            return new RectangleF(rect.X * scaleFactor, rect.Y * scaleFactor, rect.Width * scaleFactor, rect.Height * scaleFactor);
        }

        /// <summary>
        /// Conversion de RectangleF vers SizeF.
        /// </summary>
        public static SizeF ToSizeF(this RectangleF rect)
        {
            return new SizeF(rect.Width, rect.Height);
        }

        public static RectangleF ToFloat(this Rectangle rect)
        {
            return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
        }
        
    }
}
