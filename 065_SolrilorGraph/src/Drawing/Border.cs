using System.Drawing;
using System.Drawing.Design;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// None is 0, so a default value means no border.
    /// </summary>
    public enum BorderType
    {
        None = 0,
        Square = 1,
        Simple = 2,
        Gradient = 3,
        Round = 4
    }


    /// <summary>
    /// This interface provides a specific properties related to Borders.
    /// </summary>
    public interface IBorder
    {
        /// <summary>
        /// Border should be drawed.
        /// </summary>
        bool EnableBorder { get; set; }
        /// <summary>
        /// Color of the border.
        /// </summary>
        Color BorderColor { get; set; }
        /// <summary>
        /// Thickness of the border.
        /// </summary>
        float BorderThickness { get; set; }
    }
}
