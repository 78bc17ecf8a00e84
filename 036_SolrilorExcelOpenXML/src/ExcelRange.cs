using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


namespace Solrilor.ExcelOpenXML {
    /// <summary>
    /// Holds a single cell or a rectangle given by two corners. ToCell stays null for a single
    /// cell.
    /// </summary>
    public class ExcelRange {
        private bool _IsColumnSelected;
        private bool _IsRowSelected;
        private Match _match;
        private ExcelReference _ref1;
        private ExcelReference _ref2;


        /// <summary>
        ///     Default constructor---->Creates a range that is empty
        /// </summary>
        public ExcelRange() { }


        /// <summary>
        ///     Receive row and column index and creates a range.
        /// </summary>
        /// <param name="rowIdx"></param>
        /// <param name="columnIdx"></param>
        public ExcelRange(int rowIdx, int columnIdx) {
            string col = ExcelUtils.GetColumnName(columnIdx);
            SetExcelRange(col + rowIdx.ToString());
        }


        /// <summary>
        ///     Constructor receives the range as string
        /// </summary>
        /// <param name="range"></param>
        public ExcelRange(string range) {
            SetExcelRange(range);
        }

        /// <summary>
        ///     Constructor receives two cells,the top-left and down-right corner of the rectangle
        /// </summary>
        /// <param name="FromRef"></param>
        /// <param name="ToRef"></param>
        public ExcelRange(ExcelReference FromRef, ExcelReference ToRef) {
            SetExcelRange(FromRef.ToString() + ":" + ToRef.ToString());
        }

        /// <summary>
        ///     Match the string, sets the 2 cells and
        ///     checks whether it is selection of a row or column
        /// </summary>
        /// <param name="range"></param>
        public void SetExcelRange(string range) {
            // Null or empty input leaves the instance as it was, so a default-constructed range
            // stays invalid with null corners.
            if (String.IsNullOrEmpty(range)) {
                return;
            }
            this._match = ExcelUtils.ExcelRange.Match(range);
            if (ValidRange) {
                string col1 = this._match.Groups["column1"].Value;
                string row1 = this._match.Groups["row1"].Value;
                // Column letters are upper-cased so the corners take the form ExcelReference
                // produces and compares.
                this._ref1 = new ExcelReference(col1.ToUpper() + row1);

                string col2 = this._match.Groups["column2"].Value;
                string row2 = this._match.Groups["row2"].Value;
                // The second corner is created only when a second column is captured; otherwise
                // the range is one cell.
                if (!String.IsNullOrEmpty(col2)) {
                    this._ref2 = new ExcelReference(col2.ToUpper() + row2);
                } else {
                    this._ref2 = null;
                }

                string type = this._match.Groups["type"].Value;
                // The type group is matched regardless of letter case.
                this._IsColumnSelected = type.ToLower().Equals("column");
                this._IsRowSelected = type.ToLower().Equals("row");
            }
        }


        public bool ValidRange {
            get {
                if (this._match == null) {
                    return false;
                }
                return this._match.Success;
            }
        }

        public bool IsColumnSelected {
            get { return this._IsColumnSelected; }
        }

        public bool IsRowSelected {
            get { return this._IsRowSelected; }
        }

        /// <summary>
        ///     Returns true if its a range of cells,otherwise false
        /// </summary>
        public bool IsRange {
            get { return this.ToCell != null; }
        }

        /// <summary>
        ///     Calculates the Width of the range with Firt and Last Cell info
        /// </summary>
        public int ColumnWidth {
            get {
                if (this.ToCell == null) {
                    return 1;
                }
                // The count is inclusive, so A1:C4 gives 3 columns and 4 rows.
                return this.ToCell.ColumnIndex - this.FromCell.ColumnIndex + 1;
            }
        }

        /// <summary>
        ///     Calculates the Height of the Range with First and Last Cell info
        /// </summary>
        public int RowWidth {
            get {
                if (this.ToCell == null) {
                    return 1;
                }
                return this.ToCell.Row - this.FromCell.Row + 1;
            }
        }

        public ExcelReference FromCell {
            get { return this._ref1; }
        }

        public ExcelReference ToCell {
            get { return this._ref2; }
        }


        public override string ToString() {
            // Throws NullReferenceException when FromCell is null, as in a default-constructed
            // range.
            if (this.ToCell == null) {
                return this.FromCell.Column + this.FromCell.Row.ToString();
            }
            return this.FromCell.Column + this.FromCell.Row.ToString() +
                   ":" + this.ToCell.Column + this.ToCell.Row.ToString();
        }


        /// <summary>
        ///     Returns a string list of cell references
        /// </summary>
        /// <returns></returns>
        public List<string> GetCellReferences() {
            // Needs both corners. A single-cell range has a null ToCell and throws here.
            int col1 = this.FromCell.ColumnIndex;
            int col2 = this.ToCell.ColumnIndex;
            List<string> col = new List<string>();
            // Columns form the outer loop, so A1:B2 yields A1, A2, B1, B2.
            for (int i = col1; i <= col2; ++i) {
                for (int j = this.FromCell.Row; j <= this.ToCell.Row; ++j) {
                    col.Add(ExcelUtils.GetColumnName(i) + j.ToString());
                }
            }
            return col;
        }


        /// <summary>
        ///     Clone an Range
        /// </summary>
        /// <returns></returns>
        public ExcelRange Clone() {
            // Reparsing the text form gives the copy its own ExcelReference objects, so ChangeRow
            // or ChangeColumn on one does not move the other.
            return new ExcelRange(this.ToString());
        }
    }
}
