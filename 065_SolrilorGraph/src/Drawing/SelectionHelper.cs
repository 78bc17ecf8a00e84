/*
 * Holds two independent element references: the one currently pointed at and the one currently
 * selected. Nothing links them, so setting one leaves the other unchanged, and either may be null.
 */
namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Helper object to distinguish between <see cref="CurrentPointedElement"/> and <see cref="CurrentSelectedElement"/>.
    /// </summary>
    public class SelectionHelper
    {
        private DrawingElement _currentPointedElement;
        private DrawingElement _currentSelectedElement;


        public DrawingElement CurrentPointedElement
        {
            get { return _currentPointedElement; }
            set { _currentPointedElement = value; }
        }

        public DrawingElement CurrentSelectedElement
        {
            get { return _currentSelectedElement; }
            set { _currentSelectedElement = value; }
        }
    }
}
