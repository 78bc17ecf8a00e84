/*
 * Abstract base for margin controls beside the text area. It turns on user painting with double
 * buffering and redraw on resize, starts at 100×100, and leaves measuring and drawing to
 * CalculateBounds and OnRender in subclasses.
 */
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Utils;

namespace Solrilor.TextEditor
{
    public abstract class MarginElements : Control
    {
        public abstract void CalculateBounds(Graphics g);
        public abstract void OnRender(Graphics g);


        public MarginElements()
        {
            SetStyle(ControlStyles.ContainerControl |
                      ControlStyles.UserPaint |
                      ControlStyles.ResizeRedraw |
                      ControlStyles.SupportsTransparentBackColor |
                      ControlStyles.AllPaintingInWmPaint |
                      ControlStyles.OptimizedDoubleBuffer, true);

            this.Size = new Size(100, 100);
        }
    }
}
