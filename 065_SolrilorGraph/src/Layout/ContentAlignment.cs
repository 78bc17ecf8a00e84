namespace Solrilor.Graph.Layout
{
    /// <summary>
    /// Specifies where content will appear within the interior of an element. 
    /// </summary>
    public enum ContentAlignment
    {
        /// <summary>
        /// Values run row by row; value / 3 gives the row and value % 3 gives the column.
        /// </summary>
        TopLeft = 0,
        TopCenter = 1,
        TopRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        BottomLeft = 6,
        BottomCenter = 7,
        BottomRight = 8,
    }
}
