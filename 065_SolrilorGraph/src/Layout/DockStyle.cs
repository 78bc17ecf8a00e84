namespace Solrilor.Graph.Layout
{
    /// <summary>
    /// Defines how to dock an element onto a grid or box cell.
    /// </summary>
    public enum DockStyle
    {
        /// <summary>
        /// Listed alphabetically; the first member, Bottom, is the default value.
        /// </summary>
        Bottom,
        Fill,
        Left,
        None,
        Right,
        Top
    }
}
