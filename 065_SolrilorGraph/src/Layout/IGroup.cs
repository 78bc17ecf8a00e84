namespace Solrilor.Graph.Layout
{
	/// <summary>
	///    Interface for all objects that maintains a space (gap) around.
	/// </summary>
	/// <remarks>
	///    The space of drawing was thinked to a gap between columns or rows in a <see cref="GridLayoutDrawing"/>.
	/// </remarks>
    public interface IGroup
    {
        /// <summary>
        ///    Gets the space (gap) to the next column or row in a <see cref="GridLayoutDrawing"/>.
        /// </summary>
        float Space { get; }        
    }
}
