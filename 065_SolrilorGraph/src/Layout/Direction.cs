namespace Solrilor.Graph.Layout
{   
    /// <summary>
    /// Direction in 2D space.
    /// </summary>
    public enum Direction
    {        
        /// <summary>
        /// Directon in X axis.
        /// </summary>
        Horizontal = 0,
        /// <summary>
        /// Direction in Y axis.
        /// </summary>
        Vertical = 1
    }
}
