/*
 * Finds the most frequent pixel color in a bitmap, which the transparency manipulators use as the
 * background color when none is given.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace Solrilor.Controls
{
    internal static class BitmapManipulatorUtils
    {
        public static Color GetBackgroundColor(Bitmap b)
        {
            // Crude implemenetation: count the number of pixels of
            // each color, then return the color with the most
            // pixels.
            Dictionary<Color, int> countOfPixelsByColor = new Dictionary<Color, int>();

            // Every pixel is read with GetPixel, so each call costs time in proportion to width
            // times height.
            for (int y = 0; y < b.Height; y++)
            {
                for (int x = 0; x < b.Width; x++)
                {
                    Color pixel = b.GetPixel(x, y);
                    int count;
                    if (countOfPixelsByColor.TryGetValue(pixel, out count))
                    {
                        countOfPixelsByColor[pixel] = count + 1;
                    }
                    else
                    {
                        countOfPixelsByColor[pixel] = 1;
                    }
                }
            }

            int largestCount = 0;
            Color largestCountColor = System.Drawing.Color.Transparent;

            foreach (KeyValuePair<Color, int> pixelStatistic in countOfPixelsByColor)
            {
                // Strict > keeps the first color that reached the top count, in dictionary
                // enumeration order, when counts tie. A bitmap with no pixels returns Transparent.
                if (pixelStatistic.Value > largestCount)
                {
                    largestCountColor = pixelStatistic.Key;
                    largestCount = pixelStatistic.Value;
                }
            }

            return largestCountColor;
        }
    }
}
