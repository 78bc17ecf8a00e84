using System;
using System.Drawing;
using Solrilor.Utils;

namespace Solrilor.Controls.Table.Elements
{
    /// <summary>
    /// Cell painter for disk space: a bar filled in proportion to value between min and max, with
    /// the value in GB written over it, e.g. "12.50 GB". Green above a quarter of the range,
    /// orange above a tenth, red below.
    /// </summary>
    public static class FreeHarddiskSpace
    {
        private const double BytesPerGigabyte = 1024d * 1024d * 1024d;

        public static void Render(Graphics g, RectangleF bounds, Font font, ulong min, ulong max, ulong value)
        {
            double range = max > min ? max - min : 0d;
            double fraction = range > 0 ? Math.Max(0d, Math.Min(1d, (value - (double)min) / range)) : 0d;
            g.FillRectangle(Brushes.White, bounds);
            Color color = fraction > 0.25 ? Color.LightGreen : fraction > 0.1 ? Color.Orange : Color.Tomato;
            using (SolidBrush brush = new SolidBrush(color))
                g.FillRectangle(brush, bounds.X, bounds.Y, (float)(bounds.Width * fraction), bounds.Height);
            g.DrawRectangle(Pens.Gray, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            string text = string.Format("{0:0.00} GB", value / BytesPerGigabyte);
            DrawingHelper.RenderText(g, text, font, Brushes.Black, bounds, ContentAlignment.MiddleCenter);
        }
    }
}
