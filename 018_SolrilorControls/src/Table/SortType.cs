namespace Solrilor.Controls.Table
{
    /// <summary>
    /// Sort direction of a table column. None keeps the existing order.
    /// </summary>
    public enum SortType
    {
        /// <summary>
        /// No explicit sorting.
        /// </summary>
        None,
        /// <summary>
        /// From lowest to highest.
        /// </summary>
        Ascending,
        /// <summary>
        /// From highest to lowest.
        /// </summary>
        Descending
    }
}
