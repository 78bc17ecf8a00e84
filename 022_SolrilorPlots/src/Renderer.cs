/*
 * Fills and outlines a label box, either as a rounded rectangle with corner size 4 or as a plain
 * rectangle, and disposes the brush and pen it creates.
 */
using System.Drawing;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;

namespace Solrilor.Plots
{
    public static class Renderer
    {
        public static void DrawBorder(Graphics g, RectangleF bounds, BorderType borderType, Color backColor, Color borderColor, float borderThickness)
        {
            using (SolidBrush bk = new SolidBrush(backColor))
            using (Pen lp = new Pen(borderColor, borderThickness))
            {
                // Every border type other than Round, including None, is drawn as a filled and
                // outlined rectangle.
                if (borderType == BorderType.Round)

                {
                    DrawingHelper.DrawRoundedRectangle(
                        g, bounds, 4, lp, bk);
                }
                else
                {
                    g.FillRectangle(bk, bounds);
                    g.DrawRectangle(lp, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                }
            }
        }
    }
}
