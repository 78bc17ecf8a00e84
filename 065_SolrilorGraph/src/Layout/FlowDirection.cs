namespace Solrilor.Graph.Layout
{
	/// <summary>
	/// Specifies the direction in which elements are placed one after another. 
	/// </summary>
    public enum FlowDirection
    {
        /// <summary>
        /// Direction <see cref="Direction.Horizontal"/>, from left to right. 
        /// </summary>
        LeftToRight,
        /// <summary>
        /// Direction <see cref="Direction.Horizontal"/>, from right to left.  
        /// </summary>
        RightToLeft,
        /// <summary>
        /// Direction <see cref="Direction.Vertical"/>, from top to down.  
        /// </summary>
        TopDown,
        /// <summary>
        /// Direction <see cref="Direction.Vertical"/>, from down to top.  
        /// </summary>
        BottomUp
    }
}
