using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Solrilor.Utils.GDI
{
    public static class ColorGenerator
    {
        /// <summary>
        /// The saturated hue (in 15 degree steps) farthest in RGB space from the given colours
        /// and the background, so a new display gets a colour that tells it apart.
        /// </summary>
        public static Color GetNewContrastingColor(IEnumerable<Color> existingColors, Color background)
        {
            List<Color> taken = existingColors.Concat(new[] { background }).ToList();
            Color best = Color.Red;
            double bestDistance = -1;
            for (int hue = 0; hue < 360; hue += 15)
            {
                Color candidate = FromHue(hue);
                double distance = taken.Min(c => Math.Sqrt(Math.Pow(c.R - candidate.R, 2) + Math.Pow(c.G - candidate.G, 2) + Math.Pow(c.B - candidate.B, 2)));
                if (distance > bestDistance)
                {
                    bestDistance = distance;
                    best = candidate;
                }
            }
            return best;
        }

        private static Color FromHue(int hue)
        {
            double x = 1 - Math.Abs(hue / 60.0 % 2 - 1);
            double[] rgb = hue < 60 ? new[] { 1, x, 0 } : hue < 120 ? new[] { x, 1, 0 } : hue < 180 ? new[] { 0, 1, x }
                : hue < 240 ? new[] { 0, x, 1 } : hue < 300 ? new[] { x, 0, 1 } : new[] { 1, 0, x };
            return Color.FromArgb((int)(rgb[0] * 255), (int)(rgb[1] * 255), (int)(rgb[2] * 255));
        }
    }
}
