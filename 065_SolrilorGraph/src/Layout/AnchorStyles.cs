namespace Solrilor.Graph.Layout
{
    /// <summary>
    /// Define how to compute the layout-elements on Position
    /// </summary>
    public enum AnchorStyles
    {
        /// <summary>
        /// Values are single bits, so they can be combined as flags.
        /// </summary>
        Bottom=1,
        Left=2,
        None=4,
        Right=8,
        Top=16,
    }
}
