/*
 * A picture box that hosts a drawing through a DrawingAreaController. Before its own content, it
 * paints its parent's background and content for the area under its bounds. Elements added through
 * AddDrawingElement are docked to fill the drawing, and the controller is disposed with the
 * surface only when disposing is true.
 */
using System.Drawing;
using System.Windows.Forms;

using Solrilor.Controls;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;
using Solrilor.Graph.MainDrawings;

namespace Solrilor.Scope
{
    public class DialogSurface : PictureBoxWithInput
    {
        private Solrilor.Graph.MainDrawings.Drawing _drawing;
        private Solrilor.Graph.Drawing.DrawingAreaController _controller;
        
        public DialogSurface() : base() {
            _drawing = new Solrilor.Graph.MainDrawings.Drawing();
            _controller = new Solrilor.Graph.Drawing.DrawingAreaController(this, _drawing, null);
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _controller.Dispose();
            }
            base.Dispose(disposing);
        }

        public void AddDrawingElement(DrawingElement element)
        {
            element.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
            _drawing.Add(element);
        }

        protected override void OnPaint(PaintEventArgs pe) {
            PaintParentBackground(pe);
            base.OnPaint(pe);
        }
        
        /// <summary>
        /// Shifts the graphics by the surface's location so the parent paints in its own
        /// coordinates. With the surface at (100, 50), parent point (100, 50) lands on the
        /// surface's (0, 0), and the clip limits the parent's painting to the surface's bounds in
        /// parent coordinates.
        /// </summary>
        private void PaintParentBackground(PaintEventArgs e)
        {
            if (this.Parent != null)
            {
                // Offset for location relative to the parent.
                Rectangle bounds = new System.Drawing.Rectangle(this.Left, this.Top, this.Width, this.Height);

                // Translate relative to the location of the child.
                e.Graphics.TranslateTransform(-bounds.X, -bounds.Y);
                // The finally block undoes the shift even if the parent's paint throws, so
                // base.OnPaint draws in the surface's own coordinates.
                try
                {
                    // Create a new event that will paint the parent.
                    using (PaintEventArgs pea = new PaintEventArgs(e.Graphics, bounds))
                    {
                        pea.Graphics.SetClip(bounds);

                        InvokePaintBackground(this.Parent, pea);
                        InvokePaint(this.Parent, pea);                        
                    }
                }
                finally
                {
                    // Translate back.
                    e.Graphics.TranslateTransform(bounds.X, bounds.Y);
                }
            }
            else
            {
                // With no parent there is nothing to paint underneath, so the surface is filled
                // with the system control color.
                e.Graphics.FillRectangle(SystemBrushes.Control, this.ClientRectangle);
            }
        }
    }
}
