using System.Drawing;
using System.Drawing.Design;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Defines how to align content in a rectangle.
    /// </summary>
    public interface IContentAlignment
    {
        /// <summary>
        /// content property of the element
        /// </summary>
        object Content { get; set; }   
        /// <summary>
        /// bounds of the content
        /// </summary>
        RectangleF ContentBounds { get; }    
        /// <summary>
        /// the content alignment within the element's bounds
        /// </summary>
        Solrilor.Graph.Layout.ContentAlignment ContentAlignment { get; set; }
    }
}
