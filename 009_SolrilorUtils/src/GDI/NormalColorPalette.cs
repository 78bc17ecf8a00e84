/*
 * Supplies one fixed, fully opaque color for disabled text.
 */
using System.Drawing;

namespace Solrilor.Utils.GDI
{
    public class NormalColorPalette : IColorPalette
    {
        public Color DisabledText => Color.FromArgb(0xff, 0xaf, 0xaf, 0xcb);
    }
}
