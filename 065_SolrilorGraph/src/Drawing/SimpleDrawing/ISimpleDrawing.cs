using System.Drawing;

namespace Solrilor.Graph.Drawing.SimpleDrawing
{
    /// <summary>
    /// An <see cref="ISimpleDrawing"/> can be used to draw simple drawings internally.
    /// </summary>
    public interface ISimpleDrawing
    {
		/// <summary>
		///    Performs only one time while this simple drawing will be used.
		///    Allocates all resources that are needed for rendering.
		/// </summary>
		void AllocateResources();
		/// <summary>
		///    Performs only one time while this simple drawing is no more used.
		///    Dispose all allocated resources.
		/// </summary>
       void FreeResources();

       /// <summary>
       /// Draws around a centre point; resources must be allocated first.
       /// </summary>
       void Draw(DrawingContext ctx, PointF center);

        /// <summary>
        /// This method provides the bounds that can be used to draw the simple drawing.
        /// This method is called directly after the cell width and height are computed.
        /// </summary>
        /// <param name="bounds"></param>
        void SetDrawingBounds(RectangleF bounds);

        /// <summary>
        /// Gets the bounds that were provided by <see cref="SetDrawingBounds"/>.
        /// </summary>
        RectangleF CellBounds { get; }
    }
}
