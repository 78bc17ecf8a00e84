namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// Defines stretching mode which can be used for resizing container when we expand or collapse it.
    /// </summary>
    public enum StretchingMode
    {
        /// <summary>
        /// We do not resize control on expanding or collapsing action.
        /// </summary>
        None = 0,
        /// <summary>
        /// Strechthing vertically.
        /// </summary>
        Vertically = 1,
        /// <summary>
        /// Stretching horizontally.
        /// </summary>
        Horizontally = 2,
        /// <summary>
        /// The name 062's MfcControl uses for Horizontally.
        /// </summary>
        Horizontal = Horizontally
    }
}
