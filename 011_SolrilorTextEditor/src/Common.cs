namespace Solrilor.TextEditor
{
    /// <summary>
    /// Direction of caret movement; elements such as links treat any other value as backward.
    /// </summary>
    public enum MovementDirection
    {
        Forward,
        Backward,
    }

    /// <summary>
    /// Specifies alignment of the element or sub-element at either 
    /// left, right or center with respect to the available space
    /// </summary>
    public enum LineAlignment
    { 
        /// <summary>
        /// Left is 0, so a default value means left alignment.
        /// </summary>
        Left = 0, 
        Right, 
        Center 
    }
}
