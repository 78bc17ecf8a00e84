namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// Defines possible sliding directions.
    /// </summary>
    public enum ExpanderDirection
    { 
        /// <summary>
        /// Slide directions. Top and Bottom stack an accordion vertically; Left and Right put it in
        /// a row.
        /// </summary>
        Top, 
        Bottom,
        Left,
        Right,

        /// <summary>
        /// Names used by callers: Down opens the content below the header (Top), LeftToRight to
        /// the right of it (Left).
        /// </summary>
        Down = Top,
        LeftToRight = Left
    };

}
