using Solrilor.Utils.GDI;

namespace Solrilor.Documentation.Design
{
    /// <summary>
    /// this interface provides some methods for snapping elements in certain grids
    /// </summary>
    public interface ISnapping
    {
        /// <summary>
        /// the global unit, in which the grid is displayed
        /// </summary>
        Unit GlobalUnit
        { get; set;}

        /// <summary>
        /// the distance between two gridCells in ISnap.GlobalUnit
        /// </summary>
        UnitScalar GridWidth
        { get; set;}

        /// <summary>
        /// the width of a Grid-Cell in pixels
        /// </summary>
        float GridPixels
        {get;}

        /// <summary>
        /// The dpi used for grid conversions; printing passes the dpi without zoom from the page.
        /// </summary>
        float GridDPI { get; }

        /// <summary>
        /// Zoom factor for the grid; pixel sizes and snapping depend on it.
        /// </summary>
        float ZoomLevel { get; set; }

        /// <summary>
        /// True while a zoom is running, so elements can choose whether to render during it.
        /// </summary>
        bool IsZooming { get; }

        /// <summary>
        /// calculates the nearest grid point to the given point
        /// </summary>
        /// <param name="pixelValue"></param>
        /// <returns></returns>
        int FitPixelToPixelGrid(int pixelValue);

        /// <summary>
        /// calculates the nearest grid point to the given point
        /// </summary>
        /// <param name="pixelValue"></param>
        /// <returns></returns>
        float FitPixelToUnitGrid(int pixelValue);

        /// <summary>
        /// calculates the nearest grid point to the given point
        /// </summary>
        /// <param name="pixels"></param>
        /// <returns></returns>
        float FitPixelToUnitGrid(float pixels);

        /// <summary>
        /// calculates the pixel distance to the next grid for the given scalar, unit and dpi
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="dpi"></param>
        /// <returns></returns>
        int FitUnitToPixelGrid(UnitScalar scalar, float dpi);

        /// <summary>
        /// calculates the pixel distance to the next grid for the given scalar, unit and dpi
        /// </summary>
        /// <param name="scalar"></param>
        /// <param name="unit"></param>
        /// <param name="dpi"></param>
        /// <returns></returns>
        int FitUnitToPixelGrid(float scalar, Unit unit, float dpi);
    }
}
