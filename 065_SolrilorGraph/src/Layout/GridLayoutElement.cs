/*
 * Records the rectangular block of grid cells an item occupies, as a starting row and column plus
 * the number of rows and columns it spans, and answers whether a given cell falls inside that
 * block.
 */
namespace Solrilor.Graph.Layout
{
    public class GridLayoutElement
    {
        private int _row;

        private int _RowSpan;

        private int _column;

        private int _ColumnSpan;

        public int Row
        {
            get
            {
                return this._row;
            }
            set
            {
                this._row = value;
            }
        }

        public int RowSpan
        {
            get
            {
                return this._RowSpan;
            }
            set
            {
                this._RowSpan = value;
            }
        }

        public int Column
        {
            get
            {
                return this._column;
            }
            set
            {
                this._column = value;
            }
        }

        public int ColumnSpan
        {
            get
            {
                return this._ColumnSpan;
            }
            set
            {
                this._ColumnSpan = value;
            }
        }

        /// <summary>
        /// The constructor takes the row first, while Contains takes the column index first, so
        /// arguments are easy to swap.
        /// </summary>
        public GridLayoutElement(int row, int RowSpan, int column, int ColumnSpan)
        {
            this.Row = row;
            this.RowSpan = RowSpan;
            this.Column = column;
            this.ColumnSpan = ColumnSpan;
        }

        public bool Contains(int columnIdx, int rowIdx)
        {
            // Both ranges are inclusive: Column 2 with ColumnSpan 3 covers columns 2, 3 and 4. A
            // span of zero or less puts the upper bound below the start, so no cell matches.
            if (this.Column <= columnIdx && columnIdx <= this.Column + this.ColumnSpan - 1 && (this.Row <= rowIdx && rowIdx <= this.Row + this.RowSpan - 1))
                return true;
            return false;
        }
    }
}
