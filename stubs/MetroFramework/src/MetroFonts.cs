// Stand-in for MetroFramework's font table: the pixel sizes and weights of Metro texts.
using System.Drawing;

namespace MetroFramework
{
    internal static class MetroFonts
    {
        public static Font Label(Font baseFont, MetroLabelSize size, MetroLabelWeight weight)
        {
            float px = size == MetroLabelSize.Small ? 12f : size == MetroLabelSize.Tall ? 18f : 14f;
            FontStyle style = weight == MetroLabelWeight.Bold ? FontStyle.Bold : FontStyle.Regular;
            return new Font(baseFont.FontFamily, px, style, GraphicsUnit.Pixel);
        }

        public static Font Tile(Font baseFont, MetroTileTextSize size)
        {
            float px = size == MetroTileTextSize.Small ? 12f : size == MetroTileTextSize.Tall ? 18f : 14f;
            return new Font(baseFont.FontFamily, px, FontStyle.Bold, GraphicsUnit.Pixel);
        }

        /// <summary>The accent colour of the default Metro style (blue).</summary>
        public static readonly Color StyleColor = Color.FromArgb(0, 174, 219);
    }
}
