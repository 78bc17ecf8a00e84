namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Defines the action that has been performed to the mouse since the last point test.
    /// </summary>
    public enum MouseAction : int
    {
        /// <summary>
        /// No mouse action.
        /// </summary>
        None = 0,
        /// <summary>
        /// Any mouse button is clicked (down and up, but not double).
        /// </summary>
        Clicked = 1,
        /// <summary>
        /// Any mouse button is clicked double.
        /// </summary>
        DoubleClicked = 2,
        /// <summary>
        /// Mouse wheel is moving.
        /// </summary>
        MouseWheel = 3,
        /// <summary>
        /// The mouse cursor moves over any control area.
        /// </summary>
        DragOver = 4,
        /// <summary>
        /// A divider between the lanes of a digital trace is being dragged.
        /// </summary>
        DragDivider = 5
    }
}
