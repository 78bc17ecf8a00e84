using System;
using System.Drawing;
using Solrilor.Interfaces.Gdi;

namespace Solrilor.Documentation.GdiGraphics
{
    /// <summary>
    /// interface provides methods for drawing control in gdi
    /// </summary>
    public interface IDrawable
    {
        /// <summary>
        /// Raised when the drawable needs to be painted again.
        /// </summary>
        event EventHandler RedrawNeeded;
        /// <summary>
        /// Printing and screen drawing both go through a GDI context, with bounds in the context's
        /// page units.
        /// </summary>
        void OnDraw(GdiDrawingContext context, RectangleF bounds);
        void Refresh();
    }
}
