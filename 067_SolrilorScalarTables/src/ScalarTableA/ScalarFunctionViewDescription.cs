/*
 * Holds the layout of a whole scalar table: row and column descriptors, a grid of cell styles,
 * header cells, window name and active flag. Cells is indexed as Cells[row][column] and is kept
 * parallel to Rows and Columns, since each insert, delete and move method changes the descriptor
 * list and the cell grid together. UpdateCellsCounts resizes the grid to the current Rows and
 * Columns counts, filling gaps with default CellDescr objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Utils;
using Solrilor.ScalarTables.Common;

namespace Solrilor.ScalarTables.ScalarTableA
{
    public class ScalarFunctionViewDescription
    {
        string _WindowName;
        bool _ScalarTableActive;
        int _Column0Width = 60;

        List<HeaderCell> _headerCells = new List<HeaderCell>();
        public List<HeaderCell> HeaderCells { get { return this._headerCells; } set { this._headerCells = value; } }
      
        List<RowDescr> _rows = new List<RowDescr>();
        List<ColDescr> _columns = new List<ColDescr>();
        List<List<CellDescr>> _cells = new List<List<CellDescr>>();

        /// <summary>
        /// Replaces the lists the field initializers created, so a new instance starts with four
        /// empty lists.
        /// </summary>
        public ScalarFunctionViewDescription()
        {
            this._rows = new List<RowDescr>();
            this._columns = new List<ColDescr>();
            this._cells = new List<List<CellDescr>>();
            this._headerCells = new List<HeaderCell>();
        }

        /// <summary>
        /// Rows, Columns and Cells have no setter, but the returned lists are the live ones;
        /// changing them directly bypasses the grid bookkeeping done by the methods below.
        /// </summary>
        public List<RowDescr> Rows
        {
            get
            {
                return this._rows;
            }
        }

        public bool IsActive
        {
            get
            {
                return this._ScalarTableActive;
            }
            set
            {
                this._ScalarTableActive = value;
            }
        }

        public List<ColDescr> Columns
        {
            get
            {
                return this._columns;
            }
        }

        public int Col0Width
        {
            set { _Column0Width = value; }
            get { return _Column0Width; }
        }

        public string WindowName
        {
            set { _WindowName = value; }
            get { return _WindowName; }
        }

        public List<List<CellDescr>> Cells
        {
            get
            {
                return this._cells;
            }
        }

        /// <summary>
        /// Brings the grid to Rows.Count lists of Columns.Count cells each, adding or trimming only
        /// at the end. For example, with 2 rows, 3 columns and a grid of 3 rows of 1 cell, the last
        /// row list is removed and two new CellDescr objects are appended to each remaining row.
        /// Existing cells, including null ones, stay in place.
        /// </summary>
        public void UpdateCellsCounts()
        {
            // Add lists for missing rows
            while (this._cells.Count < this.Rows.Count) 
            {
                this._cells.Add(new List<CellDescr>());
            }

            // Delete lists for redundant rows
            while (this._cells.Count > this.Rows.Count) 
            {
                this._cells.RemoveAt(this._cells.Count - 1);
            }

            // Add missing columns to rows or delete redundant columns for every row
            for (int i = 0; i < this.Rows.Count; i++) 
            {
                while (this._cells[i].Count < this.Columns.Count) 
                {
                    this._cells[i].Add(new CellDescr());
                }

                while (this._cells[i].Count > this.Columns.Count) 
                {
                    this._cells[i].RemoveAt(this._cells[i].Count - 1);
                }
            }
        }

        /// <summary>
        /// A negative index becomes 0, and an index above Rows.Count throws from List.Insert. The
        /// new cell row holds one null per column, not CellDescr objects.
        /// </summary>
        public void InsertRow(int rowIndex, RowDescr rowDescr)
        {
            if (rowIndex < 0) rowIndex = 0;
            this.Rows.Insert(rowIndex, rowDescr);
            List<CellDescr> newCellRow = new List<CellDescr>();
            for (int i = 0; i < this.Columns.Count; i++) {
                newCellRow.Add(null);
            }
            this.Cells.Insert(rowIndex, newCellRow);
        }

        /// <summary>
        /// Negative or too large indices are ignored; Rows and Cells are checked separately, so a
        /// grid shorter than Rows does not throw.
        /// </summary>
        public void DeleteRow(int rowIndex)
        {
            if (rowIndex < 0) return;
            if (this.Rows.Count > rowIndex) this.Rows.RemoveAt(rowIndex);
            if (rowIndex < this.Cells.Count) this.Cells.RemoveAt(rowIndex);
        }
        
        /// <summary>
        /// A negative index becomes 0; a null cell is inserted at the index in every row, and a row
        /// shorter than columnIndex makes List.Insert throw.
        /// </summary>
        public void InsertColumn(int columnIndex, ColDescr colDescr)
        {
            if (columnIndex < 0) columnIndex = 0;
            this.Columns.Insert(columnIndex, colDescr);
            foreach (List<CellDescr> cellRow in this.Cells) cellRow.Insert(columnIndex, null);
        }

        /// <summary>
        /// Unlike DeleteRow, an index at or past Columns.Count is not ignored and throws from
        /// RemoveAt.
        /// </summary>
        public void DeleteColumn(int columnIndex)
        {
            if (columnIndex < 0) return;
            this.Columns.RemoveAt(columnIndex);
            foreach (List<CellDescr> cellRow in this.Cells) cellRow.RemoveAt(columnIndex);
        }

        /// <summary>
        /// Swaps the row with the one above, descriptor and cell row together; index 0 or less does
        /// nothing.
        /// </summary>
        public void MoveRowUp(int rowIndex)
        {
            if (rowIndex <= 0) return;
            if (rowIndex > 0)
            {
                RowDescr tempRowDescr = this.Rows[rowIndex];
                this.Rows[rowIndex]       = this.Rows[rowIndex - 1];
                this.Rows[rowIndex - 1]   = tempRowDescr;
                List<CellDescr> tmpCellDescr = this.Cells[rowIndex];
                this.Cells[rowIndex]      = this.Cells[rowIndex - 1];
                this.Cells[rowIndex - 1]  = tmpCellDescr;
            }
        }

        public void MoveRowDown(int rowIndex)
        {
            if (rowIndex < 0) return;
            // The last row, or an index beyond it, has nothing below and is left as is.
            if (rowIndex < this.Rows.Count - 1)
            {
                RowDescr tempRowDescr   = this.Rows[rowIndex];
                this.Rows[rowIndex]     = this.Rows[rowIndex + 1];
                this.Rows[rowIndex + 1] = tempRowDescr;
                List<CellDescr> tmpCellDescr = this.Cells[rowIndex];
                this.Cells[rowIndex]      = this.Cells[rowIndex + 1];
                this.Cells[rowIndex + 1]  = tmpCellDescr;
            }
        }

        /// <summary>
        /// Each cell row swaps the same two entries, so every row must reach columnIndex.
        /// </summary>
        public void MoveColumnLeft(int columnIndex)
        {
            if (columnIndex < 0) return;
            if (columnIndex > 0)
            {
                ColDescr tempColDescr    = this.Columns[columnIndex];
                this.Columns[columnIndex]  = this.Columns[columnIndex - 1];
                this.Columns[columnIndex - 1] = tempColDescr;
                foreach (List<CellDescr> cellRow in this.Cells)
                {
                    CellDescr tempCellDescr = cellRow[columnIndex];
                    cellRow[columnIndex]      = cellRow[columnIndex - 1];
                    cellRow[columnIndex - 1]  = tempCellDescr;
                }
            }
        }

        public void MoveColumnRight(int columnIndex)
        {
            if (columnIndex < 0) return;
            // The last column, or an index beyond it, is left as is.
            if (columnIndex < this.Columns.Count - 1)
            {
                ColDescr tempColDescr    = this.Columns[columnIndex];
                this.Columns[columnIndex]  = this.Columns[columnIndex + 1];
                this.Columns[columnIndex + 1] = tempColDescr;
                foreach (List<CellDescr> cellRow in this.Cells)
                {
                    CellDescr tempCellDescr = cellRow[columnIndex];
                    cellRow[columnIndex]      = cellRow[columnIndex + 1];
                    cellRow[columnIndex + 1]  = tempCellDescr;
                }
            }
        }

    }
}
