using System.Drawing;
using System.Drawing.Design;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Represents a marker-symbol for some PointF
    /// </summary>
    public enum PointMarker
    {
        /// <summary>
        /// no symbol
        /// </summary>
        None,
        /// <summary>
        /// plus-symbol
        /// </summary>
        Plus,
        /// <summary>
        /// cross-symbol
        /// </summary>
        Cross,
        /// <summary>
        /// star-symbol
        /// </summary>
        Star,
        /// <summary>
        /// circle-symbol
        /// </summary>
        Circle,
        /// <summary>
        /// dot-symbol
        /// </summary>
        Dot,
        /// <summary>
        /// square-symbol
        /// </summary>
        Square,
        /// <summary>
        /// diamond-symbol
        /// </summary>
        Diamond,
        /// <summary>
        /// triangle up pointing-symbol
        /// </summary>
        TriangleUp,
        /// <summary>
        /// triangle down pointing-symbol
        /// </summary>
        TriangleDown,
        /// <summary>
        /// triangle left pointing-symbol
        /// </summary>
        TriangleLeft,
        /// <summary>
        /// triangle right pointing-symbol
        /// </summary>
        TriangleRight,
        /// <summary>
        /// pentagon (5 edges)-symbol
        /// </summary>
        Pentagon,
        /// <summary>
        /// custom created-symbol
        /// </summary>
        Custom
    }

}
