/*
 * Wraps the Graphics object used to paint table cells. The second constructor also attaches the
 * row event arguments; after the first constructor, RowEventArgs stays null.
 */
using System.Drawing;
namespace Solrilor.Controls.Table
{
    public class TableGraphicContext
    {
        private Graphics _graphics;

        public TableGraphicContext(Graphics graphics)
        {
            Graphics = graphics;
        }

        public TableGraphicContext(Graphics graphics, RowEventArgs args)
            : this(graphics)
        {
            RowEventArgs = args;
        }

        public Graphics Graphics
        {
            get { return _graphics; }
            private set { _graphics = value; }
        }

        private RowEventArgs _rowEventArgs;

        public RowEventArgs RowEventArgs
        {
            get { return _rowEventArgs; }
            private set { _rowEventArgs = value; }
        }
    }
}
