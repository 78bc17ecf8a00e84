using System;
using System.Text.RegularExpressions;


namespace Solrilor.ExcelOpenXML {
    public class ExcelReference
        : IComparable<ExcelReference> {
        private Match _match;

        /// <summary>
        ///     Constructor receives the argument as string of an excel cell address.
        /// </summary>
        /// <param name="reference"></param>
        public ExcelReference(string reference) {
            // The regex match is the only state, and every property reads its groups on demand.
            this._match = ExcelUtils.ExcelReference.Match(reference);

        }


        public bool ValidReference {
            get { return this._match.Success; }
        }

        /// <summary>
        ///     Represents the column index as letter
        /// </summary>
        public string Column {
            get { return this._match.Groups["column"].Value; }
        }

        /// <summary>
        ///     Represents the column index as number
        /// </summary>
        public int ColumnIndex { get { return ExcelUtils.GetColumnIndex(this.Column); } }

        /// <summary>
        ///     Represents the row index
        /// </summary>
        public int Row {
            // For an address the pattern rejects, the group is empty, so int.Parse throws
            // FormatException.
            get { return int.Parse(this._match.Groups["row"].Value); }
        }



        public override string ToString() {
            return this.Column + this.Row.ToString();
        }

        /// <summary>
        ///     Changes column by a given value
        /// </summary>
        /// <param name="number"></param>
        public void ChangeColumn(int number) {
            int idx = this.ColumnIndex + number;
            // A move below the first column stops at column 1 instead of failing.
            if (idx < 1) {
                idx = 1;
            }
            string col = ExcelUtils.GetColumnName(idx);
            this._match = ExcelUtils.ExcelReference.Match(col + this.Row.ToString());
        }

        /// <summary>
        ///     Changes row by a given value
        /// </summary>
        /// <param name="number"></param>
        public void ChangeRow(int number) {
            int row = this.Row + number;
            // Row 3 moved by -5 lands on row 1 rather than on a negative row.
            if (row < 1) {
                row = 1;
            }
            this._match = ExcelUtils.ExcelReference.Match(this.Column + row.ToString());
        }

        public int CompareTo(ExcelReference other)
        {
            // Column index is compared first, and rows are compared numerically only within the
            // same column.
            int colCmp = this.ColumnIndex.CompareTo(other.ColumnIndex);
            if (colCmp == 0)
            {
                if (this.Row < other.Row)
                {
                    return -1;
                }
                else if (this.Row > other.Row)
                {
                    return 1;
                }

                return 0;
            }

            return colCmp;
        }
    }
}
