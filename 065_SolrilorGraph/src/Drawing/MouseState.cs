namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Determines the different states of the mouse.
    /// </summary>
    public enum MouseState
    {
        /// <summary>
        /// Nothing is happened.
        /// </summary>
        Inactive = 0,
        /// <summary>
        /// A drawing element is (single) clicked.
        /// </summary>
        Clicked = 1,
        /// <summary>
        /// The hole diagram plane is being moved.
        /// </summary>
        Shifting = 2,
        /// <summary>
        /// The hole diagram plane is being wheel moved.
        /// </summary>
        ShiftingWheel = 3,
        /// <summary>
        /// The diagram plane is being zoomed.
        /// </summary>
        Zooming = 4,
        /// <summary>
        /// The diagram plane is being zoomed by the mouse wheel.
        /// </summary>
        ZoomingWheel = 5,
    }
}
