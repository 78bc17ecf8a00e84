/*
 * Mutable position holding a line number, a column and a visual column, with Location converting
 * to and from AvalonEdit's TextLocation.
 */
using ICSharpCode.AvalonEdit.Document;

namespace Solrilor.TextEditor
{
    public class TextViewPosition
    {
        public TextViewPosition()
        {
        }
        /// <summary>
        /// VisualColumn is set to -1 when only line and column are given; the parameterless
        /// constructor leaves all three at 0.
        /// </summary>
        public TextViewPosition(int lineNr, int column)
            : this(lineNr, column, -1)
        {
        }

        public TextViewPosition(int lineNr, int column, int visualColumn)
        {
            this.LineNr = lineNr;
            this.Column = column;
            this.VisualColumn = visualColumn;
        }

        private int _lineNr;

        public int LineNr
        {
            get { return _lineNr; }
            set { _lineNr = value; }
        }

        private int _column;

        /// <summary>
        /// Gets the column number.
        /// </summary>
        public int Column
        {
            get { return _column; }
            set { _column = value; }
        }

        private int _visualColumn;

        /// <summary>
        /// Gets the visual column number.
        /// </summary>
        public int VisualColumn
        {
            get { return _visualColumn; }
            set { _visualColumn = value; }
        }

        /// <summary>
        /// Gets/Sets the text location represented using this TextLocation instance.
        /// </summary>
        public TextLocation Location
        {
            // Each read builds a new TextLocation from the current LineNr and Column.
            get { return new TextLocation(LineNr, Column); }
            set
            {
                // Setting Location changes only the line and column; VisualColumn keeps its old
                // value.
                LineNr = value.Line;
                Column = value.Column;
            }
        }

    }
}
