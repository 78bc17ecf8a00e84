using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Solrilor.Controls.Renderers
{
    /// <summary>
    /// Draws small control parts that several controls share.
    /// </summary>
    public static class ControlRenderer
    {
        /// <summary>
        /// A colour swatch with a grey frame.
        /// </summary>
        public static void RenderColorBox(Graphics g, Color color, RectangleF bounds, PushButtonState state)
        {
            RenderColorBox(g, color, Color.Gray, bounds, state);
        }

        /// <summary>
        /// A colour swatch: the box is filled with the colour and framed in the border colour. Hot
        /// and Pressed draw a second, highlighted frame just outside it.
        /// </summary>
        public static void RenderColorBox(Graphics g, Color color, Color borderColor, RectangleF bounds, PushButtonState state)
        {
            using (SolidBrush brush = new SolidBrush(color))
                g.FillRectangle(brush, bounds);
            using (Pen pen = new Pen(borderColor))
                g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            if (state == PushButtonState.Hot || state == PushButtonState.Pressed)
            {
                RectangleF outer = bounds;
                outer.Inflate(1, 1);
                using (Pen pen = new Pen(state == PushButtonState.Hot ? SystemColors.HotTrack : SystemColors.Highlight))
                    g.DrawRectangle(pen, outer.X, outer.Y, outer.Width - 1, outer.Height - 1);
            }
        }
    }
}
