/*
 * Holds the model behind a scalar-function table. Rows name trace sources and columns name scalar
 * functions, both kept in a ScalarFunctionViewDescription. Three lists run alongside it and must
 * stay the same size and order: one trace-data slot per row, one waveform-data slot per column,
 * and a row-by-column grid of CellResult values; every insert, delete and move method changes all
 * of them together. Callers set up the trace data and then call InitiateCalculations. It fills the
 * cursor-type cells at once, runs the remaining functions as one batch through
 * ChannelCalculations, records which columns changed and raises ValueChanged. The reading methods
 * (HasValue, GetValue, tooltips, column edits) take a display column index that is one higher than
 * the data index, because display column 0 shows the row's source; row indices are not shifted.
 * ScalarViewModel follows a DataGridView's column selection and exposes the selected column's
 * scalar function for binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.ScalarTables.Common;
using Solrilor.FFT;
using Solrilor.Utils;
using Solrilor.DataSources;
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.MeasurementMetaData;

namespace Solrilor.ScalarTables.ScalarTableA
{
    #region ScalarFunctionTableData

    /// <summary>
    /// Owns the table description plus the per-row, per-column and per-cell lists kept in step with
    /// it; Dispose clears point descriptions on the row waveforms.
    /// </summary>
    public class ScalarFunctionTableData : IDisposable
    {
        #region fields

        /// <summary>
        /// Data column indices touched by the last calculation pass, handed out by GetDirtyColumns;
        /// the Clear* methods and CalcJobCompleted reset it to null.
        /// </summary>
        private int[] _dirtyCols;        
        private ScalarFunctionViewDescription _description;

        #endregion

        #region public fields

        public object LockData = new object();
        
        #endregion
        
        #region private fields

        /// <summary>
        /// All three lists are indexed by data row and data column, and SetDescription resizes them
        /// to the description, so their counts match Rows and Columns after every structural edit.
        /// </summary>
        private List<ExtScalarTraceData> _rowData = new List<ExtScalarTraceData>();            // info about the selected waveform
        private List<ExtScalarTraceData> _columnWaveformData = new List<ExtScalarTraceData>();  // info about the waveform for cursors
        private List<List<CellResult>> _tableData = new List<List<CellResult>>();              // summary for each row

        #endregion

        #region constructor
        /// <summary>
        /// Builds the default layout: readout of cursor A, readout of cursor B, the B minus A
        /// difference, and a trailing empty column, over one row with no source.
        /// </summary>
        public ScalarFunctionTableData()
        {
            _description = new ScalarFunctionViewDescription();
            ColDescr col1 = new ColDescr(SFuncID.Cursor_Readout);
            ColDescr col2 = new ColDescr(SFuncID.Cursor_Readout);
            ColDescr col3 = new ColDescr(SFuncID.Cursor_Difference_Value);
            col1.Params[0] = 'A';
            col2.Params[0] = 'B';
            // The difference column takes its operands in order: the first parameter is 'B' and
            // the second is 'A'.
            col3.Params[0] = 'B';
            col3.Params[1] = 'A';
            Columns.Add(col1);
            Columns.Add(col2);
            Columns.Add(col3);
            // last column, empty column
            Columns.Add(new ColDescr());
            // add a row, an empty row
            for (int i = 0; i < 1; i++)
            {
                // Each new row needs a cell list with one null entry per column, so the Cells grid
                // has the same shape as Rows by Columns.
                Rows.Add(new RowDescr());
                List<CellDescr> cellRow = new List<CellDescr>();
                for (int j = 0; j < Columns.Count; j++)
                {
                    cellRow.Add(null);
                }
                _description.Cells.Add(cellRow);
            }
            // Sizes the row, column and cell lists to the layout built above, filling every slot
            // with null.
            SetDescription(_description);
        }

        #endregion

        #region Dispose
        public void Dispose()
        {
            // Only the point descriptions on the row waveforms are cleared; the column waveform
            // data is disposed by SetDescription, DeleteColumn and SetColWfmData instead.
            ClearMarkerDescriptions();
        }

        /// <summary>
        /// Skips row slots whose waveform is missing, already disposed or detached from its data
        /// source, so clearing only touches live waveforms.
        /// </summary>
        private void ClearMarkerDescriptions()
        {
            foreach (var r in _rowData)
            {
                if (r != null && r.Waveform != null && !r.Waveform.Disposed && r.Waveform.DataSource != null)
                {
                    r.Waveform.ClearPointDescriptions();
                }
            }
        }

        #endregion   
    
        #region public

        public ScalarFunctionViewDescription Description
        {
            get { return _description; }
            // Assigning a description throws away all row data, column waveform data and cell
            // results and rebuilds empty lists sized to the new layout.
            set { SetDescription(value); }
        }

        public bool HasValue(int row, int column)
        {
            CellResult cellResult;
            return HasValue(row, column, out cellResult);
        }

        /// <summary>
        /// Takes a display column index, which runs one past the data index. It returns true only
        /// for a stored result in the Value or Error state, or for column 0 of a row that exists.
        /// </summary>
        public bool HasValue(int row, int column, out CellResult result)
        {
            result = null;
            if (row < 0 || column < 0)
            {
                return false;
            }
            // Display columns run one past the data columns, so column may equal Columns.Count;
            // for example, with four data columns, display column 4 maps to data column 3.
            if (row > Rows.Count - 1 || column > Columns.Count)
            {
                return false;
            }
            if (_tableData == null)
            {
                return false;
            }
            // Column 0 is the row-source column and holds no CellResult, so it counts as present
            // for any row in range while result stays null.
            if (column == 0)
            {
                return true;
            }
            if (row >= _tableData.Count)
            {
                return false;
            }
            if (column - 1 >= _tableData[row].Count)
            {
                return false;
            }
            // Maps the display column onto the data grid; display column 1 reads data column 0.
            result = _tableData[row][column - 1];
            if (result == null)
            {
                return false;
            }
            // A None or Waiting placeholder is treated as having no value, so callers show nothing
            // for it.
            if (result.State == CellResultState.None || result.State == CellResultState.Waiting)
            {
                return false;
            }
            return true;
        }

        public string GetError(int row, int column)
        {
            // Builds the message from a resource format string with the row and column as its two
            // arguments.
            return string.Format(ResScalarFunctions.ErrorTextForCell01, row, column);
        }

        /// <summary>
        /// Returns an empty string for column 0 and for cells without a Value or Error result.
        /// Otherwise it formats the cell with its unit when the data column has ShowUnit set and
        /// the result has a unit, and falls back to CellResult.ToString otherwise.
        /// </summary>
        public string GetValue(int row, int column)
        {
            if (column == 0)
            {
                return "";
            }
            if (!HasValue(row, column))
            {
                return "";
            }
          
            CellResult cellResult = _tableData[row][column - 1];
            string text = "";
            // The column bound check uses the shifted data index; if that column description is
            // null, neither branch runs and the text stays empty.
            if (Columns != null && (column - 1) < Columns.Count && Columns[column - 1] != null && Columns[column - 1].ShowUnit && !String.IsNullOrEmpty(cellResult.Unit))
            {
                // Full mode prints the value with a fixed count of decimals; every other mode goes
                // through StringUtils.NumberToString with the cell's digit count.
                if ((cellResult.NumberFormat != NumberFormattingMode.Full))
                    text = StringUtils.NumberToString(cellResult.Value, cellResult.NumberFormat, cellResult.NumberOfDigits); 
                else
                {
                    double value = (double)cellResult.Value;
                    text = value.ToString("N" +cellResult.NumberOfDigits.ToString());
                }
                // For the base units of seconds and hertz, the text built above is replaced by an
                // SI-prefixed rendering of the value over the range 1e-17 to 1e19, so the earlier
                // formatting is dropped.
                if(cellResult.Unit == PhysicalUnit.Seconds.BaseUnit ||cellResult.Unit == PhysicalUnit.Hertz.BaseUnit)
                {
                    text =
                        PhysicalUnit.SIUnit(cellResult.Unit, 1e-17, 1e19).
                        NumberToString(cellResult.Value, "N" + cellResult.NumberOfDigits.ToString());
                }
                // An SI prefix closes the number text, so the unit follows it directly.
                else if (cellResult.NumberFormat == NumberFormattingMode.SI)
                    text += cellResult.Unit;
                else
                    text = text + " " + cellResult.Unit;
            }
            else if (Columns != null && (column - 1) < Columns.Count && Columns[column - 1] != null)
            {
                // Without a unit to show, the text comes from CellResult.ToString, which also
                // covers error cells by returning their message.
                text += cellResult.ToString();
            }
            return text;
        }

        /// <summary>
        /// Never returns null: a missing or placeholder cell comes back as a new error-state result
        /// with empty text.
        /// </summary>
        public CellResult GetCellResult(int row, int column)
        {
            if(!HasValue(row,column))
                return new CellResult("");
            return _tableData[row][column - 1];
        }

        /// <summary>
        /// In column 0 the tooltip is the text of the row's trace source description; in the other
        /// columns it is the stored result's ToolTipText.
        /// </summary>
        public string GetToolTipText(int row, int column)
        {
            if (column == 0)
            {
                if (row >= Rows.Count || row < 0)
                {
                    return "";
                }
                WaveformDescription wfmDescr = Rows[row].TrcSrcDescr;
                if (wfmDescr == null)
                {
                    return "";
                }
                return wfmDescr.ToString();
            }
            if (!HasValue(row, column))
            {
                return "";
            }
            CellResult cellResult =_tableData[row][column -1];           
            return cellResult.ToolTipText;
        }

        /// <summary>
        /// Unlike InsertColumn, rowIndex is used as given, with negative values clamped to 0. A
        /// null trace-data slot and a row of null cells, one per column, are inserted at the same
        /// position so the lists stay aligned.
        /// </summary>
        public void InsertRow(int rowIndex, RowDescr rowDescr)
        {
            if (rowIndex < 0)
            {
                rowIndex = 0;
            }
            _description.InsertRow(rowIndex, rowDescr);
            _rowData.Insert(rowIndex, null);
            List<CellResult> l = new List<CellResult>();
            for (int i = 0; i < _description.Columns.Count; ++i)
            {
                l.Add(null);
            }
            _tableData.Insert(rowIndex, l);
        }

        /// <summary>
        /// Point descriptions on all rows are cleared before the removal, and again on the removed
        /// row's own waveform if it has one; negative indices change nothing further.
        /// </summary>
        public void DeleteRow(int rowIndex)
        {
            ClearMarkerDescriptions();

            if (rowIndex < 0)
            {
                return;
            }
            _description.DeleteRow(rowIndex);
            // The bounds checks let the description shrink even when the side lists are shorter,
            // without throwing.
            if (rowIndex < _rowData.Count)
            {
                if (_rowData[rowIndex] != null && _rowData[rowIndex].Waveform != null)
                {
                    _rowData[rowIndex].Waveform.ClearPointDescriptions();
                }
                _rowData.RemoveAt(rowIndex);

            }
            if (rowIndex < _tableData.Count)
            {               
                _tableData.RemoveAt(rowIndex);
            }
        }

        /// <summary>
        /// columnIndex is a display index and is shifted down by one; 0 and 1 both insert at data
        /// position 0. A null cell goes into every row and a null slot into the column waveform
        /// list.
        /// </summary>
        public void InsertColumn(int columnIndex, ColDescr colDescr)
        {
            columnIndex--;
            if (columnIndex < 0)
            {
                columnIndex = 0;
            }
            _description.InsertColumn(columnIndex, colDescr);
            foreach (List<CellResult> row in _tableData)
            {
                row.Insert(columnIndex, null);
            }
            _columnWaveformData.Insert(columnIndex, null);
        }

        /// <summary>
        /// Display column 0 and negative indices are ignored. Otherwise the data column is removed
        /// from the description, from every row of results and from the column waveform list.
        /// </summary>
        public void DeleteColumn(int columnIndex)
        {
            ClearMarkerDescriptions();

            if (columnIndex <= 0)
            {
                return;
            }
            columnIndex--;
            _description.DeleteColumn(columnIndex);
            foreach (List<CellResult> row in _tableData)
            {
                row.RemoveAt(columnIndex);
            }
            // The removed column's waveform data is disposed here because nothing else keeps a
            // reference to it.
            var ewfm = _columnWaveformData[columnIndex];
            if (ewfm != null)
            {
                ewfm.Dispose();
            }
            _columnWaveformData.RemoveAt(columnIndex);
        }

        /// <summary>
        /// Swaps the row with the one above it in the description, the trace data and the results;
        /// row 0 has nothing above it and is left unchanged.
        /// </summary>
        public void MoveRowUp(int rowIndex)
        {
            if (rowIndex <= 0)
            {
                return;
            }
            if (rowIndex > 0)
            {
                _description.MoveRowUp(rowIndex);
                ExtScalarTraceData h = _rowData[rowIndex];
                _rowData[rowIndex] = _rowData[rowIndex - 1];
                _rowData[rowIndex - 1] = h;
                List<CellResult> list = _tableData[rowIndex];
                _tableData[rowIndex] = _tableData[rowIndex - 1];
                _tableData[rowIndex - 1] = list;
            }
        }

        /// <summary>
        /// Swaps the row with the one below it; the last row and negative indices are left
        /// unchanged.
        /// </summary>
        public void MoveRowDown(int rowIndex)
        {
            if (rowIndex < 0)
            {
                return;
            }
            if (rowIndex < Rows.Count - 1)
            {
                _description.MoveRowDown(rowIndex);
                var h = _rowData[rowIndex];
                _rowData[rowIndex] = _rowData[rowIndex + 1];
                _rowData[rowIndex + 1] = h;
                List<CellResult> list = _tableData[rowIndex];
                _tableData[rowIndex] = _tableData[rowIndex + 1];
                _tableData[rowIndex + 1] = list;
            }
        }

        /// <summary>
        /// columnIndex is a display index. After the shift, data column 0 cannot move left, so
        /// display columns 0 and 1 are both no-ops.
        /// </summary>
        public void MoveColumnLeft(int columnIndex)
        {
            if (columnIndex <= 0)
            {
                return;
            }
            columnIndex--;
            // The description, the column waveform slot and each row's cell move together so every
            // cell stays with its column.
            if (columnIndex > 0)
            {
                _description.MoveColumnLeft(columnIndex);
                var z = _columnWaveformData[columnIndex];
                _columnWaveformData[columnIndex] = _columnWaveformData[columnIndex - 1];
                _columnWaveformData[columnIndex - 1] = z;
                foreach (List<CellResult> row in _tableData)
                {
                    CellResult item = row[columnIndex];
                    row[columnIndex] = row[columnIndex - 1];
                    row[columnIndex - 1] = item;
                }
            }
        }

        /// <summary>
        /// Same display-to-data shift as MoveColumnLeft; the last data column cannot move right.
        /// </summary>
        public void MoveColumnRight(int columnIndex)
        {
            if (columnIndex <= 0)
            {
                return;
            }

            columnIndex--;
            // For example, with four data columns, display column 4 becomes data index 3, which
            // fails this check and nothing moves.
            if (columnIndex < Columns.Count - 1)
            {
                _description.MoveColumnRight(columnIndex);

                var z = _columnWaveformData[columnIndex];
                _columnWaveformData[columnIndex] = _columnWaveformData[columnIndex + 1];
                _columnWaveformData[columnIndex + 1] = z;
                foreach (List<CellResult> row in _tableData)
                {
                    CellResult item = row[columnIndex];
                    row[columnIndex] = row[columnIndex + 1];
                    row[columnIndex + 1] = item;
                }
            }
        }

        /// <summary>
        /// Only the row description's source is replaced and the old waveform's point descriptions
        /// are cleared; the row's trace data slot is not touched here.
        /// </summary>
        public void SetChannel(int row, WaveformDescription description)
        {
            if (row < _rowData.Count && _rowData[row] != null && _rowData[row].Waveform != null)
            {
                _rowData[row].Waveform.ClearPointDescriptions();
            }
            Rows[row].TrcSrcDescr = description;
        }

        /// <summary>
        /// True only when the row's trace data has a waveform that is not disposed, has a data
        /// source, and that source reports itself valid.
        /// </summary>
        public bool HasDataSource(int row)
        {
            if (_rowData == null)
                return false;

            if (row < 0 || row >= _rowData.Count)
                return false;

            ExtScalarTraceData td = _rowData[row];
            if (td == null) return false;

            if (td.Waveform == null) return false;

            if (td.Waveform.Disposed) return false;

            if (td.Waveform.DataSource == null) return false;
            if (!td.Waveform.DataSource.IsValid) return false;
            return true;
        }
        
        /// <summary>
        /// The previous trace data is disposed only when its waveform is live and attached to a
        /// data source; otherwise it is simply replaced.
        /// </summary>
        public void SetRowData(int row, ExtScalarTraceData traceData)
        {            
            var td = _rowData[row];
            if (td != null && td.Waveform != null && !td.Waveform.Disposed && td.Waveform.DataSource != null)
            {
                td.Dispose();
                td = null;
            }

            _rowData[row] = traceData;
        }

        /// <summary>
        /// column is a data index, not a display index; any previous non-null entry is disposed
        /// before the new one is stored.
        /// </summary>
        public void SetColWfmData(int column, ExtScalarTraceData traceData)
        {
            var td = _columnWaveformData[column];
            if (td != null)
            {
                td.Dispose();
            }

            _columnWaveformData[column] = traceData;
        }

        /// <summary>
        /// Nulls every cell in every row, clears the dirty-column list and notifies listeners.
        /// </summary>
        public void ClearAllValues()
        {
            foreach (List<CellResult> row in _tableData)
            {
                for (int i = 0; i < _description.Columns.Count; i++)
                {
                    row[i] = null;
                }
            }
            _dirtyCols = null;
            RaiseValueChangedEvent();
        }

        /// <summary>
        /// columnIndex is a display index and is shifted down by one here, unlike SetColWfmData and
        /// SetItem.
        /// </summary>
        public void ClearColumnValues(int columnIndex)
        {
            foreach (List<CellResult> row in _tableData)
            {
                row[columnIndex - 1] = null;
            }
            _dirtyCols = null;
            RaiseValueChangedEvent();
        }

        /// <summary>
        /// rowIndex is used unshifted; every cell of that row is nulled and listeners are notified.
        /// </summary>
        public void ClearRowValues(int rowIndex)
        {
            List<CellResult> list = _tableData[rowIndex];
            for (int i = 0; i < _description.Columns.Count; i++)
            {
                list[i] = null;
            }
            _dirtyCols = null;
            RaiseValueChangedEvent();
        }

        /// <summary>
        /// Both indices are data indices; no event is raised, so callers must trigger a refresh
        /// themselves.
        /// </summary>
        public void SetItem(int row, int col, CellResult x)
        {
            List<CellResult> list = _tableData[row];
            list[col] = x;
        }
        
        /// <summary>
        /// Walks every cell. Cursor-type functions are computed on the spot via CalcCursor; all
        /// others are collected and run as one ChannelCalculations batch on the given worker. Any
        /// exception ends the pass quietly, but the finally block still publishes dirty columns and
        /// raises ValueChanged.
        /// </summary>
        public void InitiateCalculations(WaveformDisplay display ,IWorker worker)
        {            
            List<int> columns = new List<int>();
            try
            {                
                List<ScalarFunction> calcFuncs = new List<ScalarFunction>();
                for (int iRow = 0; iRow < _description.Rows.Count; iRow++)
                {
                    List<CellResult> rowResults = _tableData[iRow];
                    ExtScalarTraceData rowData = _rowData[iRow];
                    RowDescr rowDescr = this.Rows[iRow];
                    for (int iCol = 0; iCol < _description.Columns.Count; iCol++)
                    {
                        ColDescr colDescr = this.Columns[iCol];
                        // A row whose cursor indices go above 1 cannot be combined with a column
                        // that has a reference waveform, unless that column's function is Delta;
                        // the cell gets an error and the column is not marked dirty.
                        if ((rowDescr.Crs1Index > 1 || rowDescr.Crs2Index > 1) && (colDescr.RefWaveform != null &&
                            colDescr.ScalarFunction.ID != SFuncID.Delta))
                        {
                            rowResults[iCol] = new CellResult("Need cursor A,B for calculations with reference trace.");
                            continue;
                        }
                        else if (rowData != null && rowData.Samples != null)
                        {
                            var ji = new CalcJobInfo(iRow, iCol, colDescr, rowDescr, rowData);
                            // The CalcJobInfo built just above travels with the calculator so that
                            // a batched result can later be written back to its row and column.
                            var func = colDescr.CreateFunctionCalculator(rowData, _columnWaveformData[iCol], ji);
                            if (func != null)
                            {
                                // A null from CalcCursor means the function is not cursor-based,
                                // so it joins the batch; any non-null result, including an error,
                                // is stored at once.
                                CellResult x = CalcCursor(func, display);
                                if (x != null)
                                {
                                    rowResults[iCol] = x;
                                }
                                else
                                {
                                    calcFuncs.Add(func);
                                }
                            }
                            else
                            {
                                rowResults[iCol] = CellResult.None;
                            }
                        }
                        else
                        {
                            // With no samples, a row that names a source under a real function
                            // shows a no-data message; an unset row or column stays None.
                            if (rowDescr.TrcSrcDescr != null && colDescr.SFuncID != SFuncID.None)
                            {
                                rowResults[iCol] = new CellResult(ResScalarFunctions.NoData);
                            }
                            else
                            {
                                rowResults[iCol] = CellResult.None;
                            }
                        }
                        // marker cursors are handled above,
                        // also all columns if no data source exists
                        // for the selected row
                        columns.Add(iCol);
                    }
                }
                // The batch runs only when something was queued; its results are written into the
                // grid before the finally block runs.
                if (calcFuncs.Count > 0)
                {
                    ChannelCalculations calculations = new ChannelCalculations(calcFuncs, worker);
                    calculations.DoChannelCalculations();
                    CalcJobCompleted(calculations, display);
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                //   invoke change event
                if (columns.Count > 0)
                {
                    // Set after CalcJobCompleted has nulled _dirtyCols, so the columns from this
                    // pass are what GetDirtyColumns returns; when no column was reached, the
                    // previous value stays.
                    _dirtyCols = columns.ToArray();
                }
                RaiseValueChangedEvent();
            }
        }

        /// <summary>
        /// Turns a raw function result into a display cell: an error becomes an error cell,
        /// otherwise the unit is worked out and the column's digit and format settings are
        /// attached.
        /// </summary>
        protected CellResult RenderCellResult(ScalarFunctionResult result, CalcJobInfo info, WaveformDisplay display)
        {            
            if (result.Error != null)
            {
                return new CellResult(result.ToString());
            }
  
            // User-specific functions supply their own unit; every other function takes the Y unit
            // of the row's trace.
            string unit = info.ColDescr.SFuncID == SFuncID.UserSpecific ? result.Unit : info.RowData.YUnit;

            WaveformDescription refWaveform = info.ColDescr.RefWaveform;
            // With a reference waveform, the unit is combined with the reference's amplitude unit
            // when that waveform has amplitude metadata.
            if (refWaveform != null)
            {
                TpcWaveformBase waveformObj = ScalarUtils.FindWaveform(display, refWaveform);
                if (waveformObj.DataSource != null)
                {
                    AmplitudeMetaData refmd = waveformObj.DataSource.TryGetAmplitudeMetaData();
                    if (refmd != null)
                    {
                        unit = ScalarUtils.GetMixedYUnit(info.ColDescr.ScalarFunction.ID, unit, refmd.PhysicalUnit);
                    }
                }
            }

            // The scalar function derives the final unit from the X unit and the Y unit found
            // above, for example when a function's result is measured along the time axis.
            string resultUnit = info.ColDescr.ScalarFunction.ApplyUnit(info.RowData.XUnit, unit);            

            int nDigits = info.ColDescr.NDigits;
            bool engMode = info.ColDescr.EngineeringMode;
            NumberFormattingMode numberFormat = info.ColDescr.NumberFormat;
            return new CellResult(result.DoubleValue, resultUnit, nDigits, engMode, numberFormat);
        }

        public int[] GetDirtyColumns()
        {
            return _dirtyCols;
        }

        /// <summary>
        /// Each result carries the CalcJobInfo that was attached when the calculator was created,
        /// so results may arrive in any order and still land in the right cell.
        /// </summary>
        private void CalcJobCompleted(ChannelCalculations calculations, WaveformDisplay display)
        {
            foreach (ScalarFunctionResult result in calculations.Results)
            {
                CalcJobInfo ji = result.UserData as CalcJobInfo;
                List<CellResult> rowResults = _tableData[ji.Row];
                CellResult cellResult = RenderCellResult(result, ji, display);
                rowResults[ji.Column] = cellResult;
            }
            _dirtyCols = null;
        }

        /// <summary>
        /// Reads the rightmost value of a YT waveform. If the waveform has a formula, the value is
        /// passed through the same scaling as its samples and the formula unit replaces the given
        /// unit when set. Anything else yields CellResult.None.
        /// </summary>
        public static CellResult GetRightmostValue(TpcWaveformBase wfm, string unit, int nDigits, bool engMode, NumberFormattingMode nrFormat)
        {
            // find value at rightmost fraction
            if (wfm != null && !wfm.Disposed)
            {
                var ditrtWavForm = wfm as TpcYTWaveformBase;
                if (ditrtWavForm != null && ditrtWavForm.RightmostValue.HasValue)
                {
                    double rv = ditrtWavForm.RightmostValue.Value;
                    // A one-element virtual array wraps the single value so the sample-scaling
                    // helper can be reused on it.
                    if (!String.IsNullOrEmpty(wfm.Formula))
                    {

                        var samples =
                            ScalarUtils.ScaleData(wfm,
                                                                         new Solrilor.SignalProcessing.VirtualArray.VirtualArray<double>(
                                                                             new[] { rv }),
                                                                         wfm.Plot.WfmDisplay.ExternDisplayElements);
                        rv = samples[0];
                        unit = !String.IsNullOrEmpty(wfm.FormulaUnit) ? wfm.FormulaUnit : unit;
                    }
                    return new CellResult(rv, unit, nDigits, engMode, nrFormat);
                }
            }
            return CellResult.None;
        }

        /// <summary>
        /// Returns a finished cell for the cursor-type functions listed below, None for a missing
        /// function or missing job info, and null for every other function to send it to the batch.
        /// </summary>
        private CellResult CalcCursor(ScalarFunction function, WaveformDisplay display)
        {
            if (function == null || function.ID == SFuncID.None)
            {
                return CellResult.None;
            }
            CalcJobInfo ji = function.UserData as CalcJobInfo;
            if (ji == null)
            {
                return CellResult.None;
            }

            switch (function.ID)
            {
                 case SFuncID.Velocity:
                case SFuncID.Delta:
                case SFuncID.Cursor_Readout:
                case SFuncID.Cursor_Position:
                case SFuncID.Cursor_Difference_Value:
                case SFuncID.Cursor_Difference_Position:
                case SFuncID.NumBlocks:
                case SFuncID.NumTriggers:
                case SFuncID.RightmostValue:
                    try
                    {
                        ScalarFunctionResult result = function.Calculate();
                        return RenderCellResult(result, ji, display);
                    }
                    catch (System.Exception exception)
                    {
                        // A failing calculation becomes an error cell showing the exception
                        // message, so one bad cell does not stop the pass.
                        return new CellResult(exception.Message);
                    }
                // Null is the signal to InitiateCalculations to queue this function for the
                // batched run.
                default:
                    return null;
            }
        }
        #endregion  

        #region event

        /// <summary>
        /// Read-only record of which data row and column a calculation belongs to, with the
        /// descriptions and trace data needed to render its result.
        /// </summary>
        public class CalcJobInfo
        {
            private int _row;
            private int _column;
            private ColDescr _ColDescr;
            private RowDescr _RowDescr;
            private ScalarTraceData _RowData;

            
            public CalcJobInfo(int row, int column, ColDescr colDescr, RowDescr rowDescr, ScalarTraceData rowData)
            {
                this._row = row;
                this._RowData = rowData;
                this._RowDescr = rowDescr;
                this._ColDescr = colDescr;
                this._column = column;
            }

            /// <summary>
            ///  gets the row
            /// </summary>
            public int Row
            {
                get
                {
                    return _row;
                }
            }

            /// <summary>
            ///gets the column
            /// </summary>
            public int Column
            {
                get
                {
                    return _column;
                }
            }

            /// <summary>
            /// gets the column description
            /// </summary>
            public ColDescr ColDescr
            {
                get
                {
                    return _ColDescr;
                }
            }

            /// <summary>
            /// gets the row description
            /// </summary>
            public RowDescr RowDescr
            {
                get
                {
                    return _RowDescr;
                }
            }
            public ScalarTraceData RowData
            {
                get
                {
                    return _RowData;
                }
            }
        }

        /// <summary>
        /// Type of result cell
        /// </summary>
        public enum CellResultState
        {
            /// <summary>
            /// No value or unit,
            /// </summary>
            None,
            /// <summary>
            /// Holds a numeric result with its unit and formatting.
            /// </summary>
            Value,
            /// <summary>
            /// Contains error text
            /// </summary>
            Error,
            /// <summary>
            /// Placeholder for a pending cell; HasValue treats it like None, while ToString formats
            /// its numeric value and ToolTipText shows "..".
            /// </summary>
            Waiting
        }

        #region CellResult

        /// <summary>
        /// Immutable cell value. It keeps the raw result in SIValue and a rescaled value and unit
        /// for display, or an error text, together with its state and formatting settings.
        /// </summary>
        public class CellResult
        {
            /// <summary>
            /// Shared placeholder instances; since they are read-only and have no value, one
            /// instance can be reused across cells.
            /// </summary>
            public static readonly CellResult None = new CellResult(CellResultState.None);
            public static readonly CellResult Waiting = new CellResult(CellResultState.Waiting);

            #region Nested Types

            /// <summary>
            /// The raw value as passed in, before any rescaling to a prefixed unit.
            /// </summary>
            private double _SIValue;
            private double _value;
            private string _unit;
            private string _text;
            private int _nDigits;
            private bool _engineeringMode;
            private CellResultState _CellResultState;
            private NumberFormattingMode _numberFormat = NumberFormattingMode.Full;
            public int NumberOfDigits
            {
                get {return _nDigits;}
            }
            public bool EngineeringMode
            {
                get { return _engineeringMode; }
            }

            public NumberFormattingMode NumberFormat
            {
                get { return _numberFormat; }
            }

            #endregion

            #region constructor
            
            /// <summary>
            /// Calc faild, display error
            /// </summary>
            /// <param name="error">Error message</param>
            public CellResult(string error)
            {
                _CellResultState = CellResultState.Error;
                _text = error;
            }

            private CellResult(CellResultState state)
            {
                _CellResultState = state;
            }

            /// <summary>
            /// Creates a value without a unit, with no rescaling and the default Full number
            /// format.
            /// </summary>
            public CellResult(double value, int nDigits)
            {
                _CellResultState = CellResultState.Value;
                _value = value;
                _SIValue = value;
                _unit = null;
                _nDigits = nDigits;
            }

            /// <summary>
            /// Calc success
            /// </summary>
            /// <param name="value"></param>
            /// <param name="unit"></param>
            /// <param name="nDigits"></param>
            /// <param name="engMode"></param>
            /// <param name="numberFormat"></param>
            public CellResult(double value, string unit, int nDigits, bool engMode, NumberFormattingMode numberFormat)
            {
                _SIValue = value;
                _CellResultState = CellResultState.Value;
                
                // Seconds are moved to the largest prefix that keeps the magnitude at least one.
                // For example, 0.0025 is not below 1e-3 but is below 1, so it becomes 2.5 ms, and
                // 4e-10 becomes 400 ps. Values of 1 s or more stay in s.
                if (unit == "s")
                {
                    double av = Math.Abs(value);
                    if(av < 1e-9)
                    {
                        _value = value * 1e12;
                        _unit = "ps";
                    }
                    else if(av < 1e-6)
                    {
                        _value = value * 1e9;
                        _unit = "ns";
                    }
                    else if(av < 1e-3)
                    {
                        _value = value * 1e6;
                        _unit = "µs";
                    }
                    else if(av < 1)
                    {
                        _value = value * 1e3;
                        _unit = "ms";
                    }
                    else
                    {
                        _value = value;
                        _unit = unit;
                    }
                }
                else if (unit == "1/s")
                {
                    // A unit of 1/s is always renamed to a hertz unit. For example, 2.5e6 becomes
                    // 2.5 MHz, 4500 becomes 4.5 kHz, and 500 stays 500 Hz.
                    double av = Math.Abs(value);
                    if(av >= 1e6)
                    {
                        _value = value / 1e6;
                        _unit = "MHz";
                    }
                    else if(av >= 1e3)
                    {
                        _value = value / 1e3;
                        _unit = "kHz";
                    }
                    else
                    {
                        _value = value;
                        _unit = "Hz";
                    }
                }
                else 
                {
                    _value = value;
                    _unit = unit;
                }
                _nDigits = nDigits;
                _engineeringMode = engMode;
                _numberFormat = numberFormat;
            }
            #endregion constructor

            #region Public Methods

            /// <summary>
            /// Error message, if Calc faild
            /// </summary>
            public string Text 
            {
                get { return _text; }
            }

            /// <summary>
            /// Returns the Value in selected unit
            /// e.g. seconds are reported as micro-  or milli-seconds
            /// 
            /// </summary>
            public double Value
            {
                get
                {
                    // An error cell has no number, so both Value and SIValue report NaN rather
                    // than the default zero.
                    if (_CellResultState == CellResultState.Error)
                    {
                        return double.NaN;
                    }
                    return _value;
                }
            }
            /// <summary>
            /// result of calc
            /// </summary>
            public double SIValue
            {
                get
                {
                    if (_CellResultState == CellResultState.Error)
                    {
                        return double.NaN;
                    }
                    return _SIValue;
                }
            }           
            /// <summary>
            /// Calc sucessful/Calc Faild/No Calc
            /// </summary>
            public CellResultState State 
            {
                get { return _CellResultState; }
            }

            /// <summary>
            /// Gets the tool tip text.
            /// </summary>
            /// <returns></returns>
            public string ToolTipText
            {
                get
                {
                    // Value tooltips use up to twelve significant digits with the displayed
                    // (prefixed) unit; an unknown state throws.
                    switch (_CellResultState)
                    {
                        case CellResultState.None:
                            return "";
                        case CellResultState.Value:
                            if (!string.IsNullOrEmpty(_unit))
                            {
                                return _value.ToString("g12") + " " + _unit;
                            }
                            return _value.ToString("g12");
                        case CellResultState.Error:
                            return _text;
                        case CellResultState.Waiting:
                            return "..";
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            /// <summary>
            /// Gets the number as string.
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // Engineering mode defers to ConvertToEngineering; otherwise a fixed-decimal
                // format is used.
                switch (_CellResultState)
                {
                    case CellResultState.None:
                        return "";
                    case CellResultState.Value:
                    case CellResultState.Waiting:
                        if (_engineeringMode)
                        {
                            return ConvertToEngineering(_value, _nDigits);
                        }
                        // More than 16 requested digits fall back to six decimals.
                        string df = _nDigits <= 16 ? "N" + _nDigits.ToString() : "N6";
                        return _value.ToString(df);
                    case CellResultState.Error:
                        return _text;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Formats d in scientific notation, choosing the number of integer digits from where
            /// the exponent falls within a multiple of three. nDigits is clamped to the range 1 to
            /// 15.
            /// </summary>
            public static string ConvertToEngineering(double d, int nDigits)
            {
                if (nDigits < 1)
                {
                    nDigits = 1;
                }
                if (nDigits > 15)
                {
                    nDigits = 15;
                }
                // Values of magnitude 1 or more are rounded to nDigits decimal places before the
                // exponent is taken; smaller values are kept as they are so they do not become zero.
                if (Math.Abs(d) >= 1) d = Math.Round(d, nDigits);
                // The default pattern has one integer digit and nDigits minus one decimals; zero,
                // and exponents whose remainder by 3 is 0, keep it.
                string format = "0." + new string('0', nDigits - 1) + "e00";
                if (d.Equals(0))
                {
                    return d.ToString(format);
                }
                // For example, d = 12345 gives exp 4, and d = 0.05 gives log10 of about -1.3,
                // which floors to -2.
                int exp = (int)Math.Floor(Math.Log10(Math.Abs(d)));
                // In C# the remainder takes the sign of the dividend. So exp 4 and exp -2 both
                // give the "#0." pattern (1 or -2), and exp 2 or -1 gives the "##0." pattern, with
                // the digit count raised to fit the extra integer places.
                switch (exp % 3)
                {
                    case -2:
                    case 1:
                        if (nDigits < 2)
                        {
                            nDigits = 2;
                        }
                        format = "#0." + new string('0', nDigits - 2) + "e00";
                        break;
                    case -1:
                    case 2:
                        if (nDigits < 3)
                        {
                            nDigits = 3;
                        }
                        format = "##0." + new string('0', nDigits - 3) + "e00";
                        break;
                }
                return d.ToString(format);
            }
            /// <summary>
            /// Unit for result
            /// </summary>
            public string Unit
            {
                get { return _unit; }
            }
            #endregion //Public Methods
        }

        #endregion

        #endregion

        #region properties

        /// <summary>
        /// Shortcuts to the description's lists; they follow whatever description is current.
        /// </summary>
        private List<RowDescr> Rows
        {
            get { return _description.Rows; }
        }

        private List<ColDescr> Columns
        {
            get { return _description.Columns; }
        }

        #endregion

        #region Events
        /// <summary>
        /// Raised after the Clear* methods and after each InitiateCalculations pass, whether or not
        /// the pass succeeded.
        /// </summary>
        public event EventHandler ValueChanged;

        private void RaiseValueChangedEvent()
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null call.
            EventHandler ch = ValueChanged;
            if (ch != null)
            {
                ch(this, EventArgs.Empty);
            }
        }
        #endregion        

        #region private methods        
       
        /// <summary>
        /// sets the description.
        /// </summary>
        /// <param name="description"></param>
        private void SetDescription(ScalarFunctionViewDescription description)
        {
            // Row trace data is dropped without disposal, while column waveform data is disposed
            // before the lists are rebuilt with one null slot per row, per column and per cell.
            _description = description;
            _rowData.Clear();
            for (int iRow = 0; iRow < description.Rows.Count; iRow++)
            {
                _rowData.Add(null);
            }
            foreach (ExtScalarTraceData x in _columnWaveformData)
            {
                if (x != null)
                {                    
                    x.Dispose();
                }
            }
            _columnWaveformData.Clear();
            for (int iCol = 0; iCol < description.Columns.Count; iCol++)
            {
                _columnWaveformData.Add(null);
            }
            _tableData.Clear();
            for (int iRow = 0; iRow < description.Rows.Count; iRow++)
            {
                List<CellResult> list = new List<CellResult>();
                for (int iCol = 0; iCol < description.Columns.Count; iCol++)
                {
                    list.Add(null);
                }
                _tableData.Add(list);
            }            
        }
        

        #endregion
    }
    #endregion

    #region ScalarViewModel

    /// <summary>
    /// ViewModel for WPF BUI
    /// </summary>
    public class ScalarViewModel : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// The grid whose selection drives the ScalarFunction property, together with the table and
        /// its data model.
        /// </summary>
        private System.Windows.Forms.DataGridView _dataGridView = null;
        private ScalarFunctionTable_A _table = null;
        private ScalarFunctionTableData _data = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="table">Table</param>
        public ScalarViewModel(ScalarFunctionTable_A table)
        {
            // A null table is rejected at once, because the grid and data are read from it
            // straight away.
            if (table == null)
            {
                throw new ArgumentException("ScalarViewModel => table can not be null");
            }
            _table = table;
            _data = _table.TableData;
            _dataGridView = table.DataGridView;
            // The grid keeps a reference to this handler until Dispose removes it.
            _dataGridView.SelectionChanged += DataGridView_SelectionChanged;
        }

        /// <summary>
        /// Gets/sets the selected scalar function of the selected column
        /// </summary>
        public ScalarFunctionDescription ScalarFunction
        {
            get
            {
                // Only a single selected column maps to a function; display column 0 and any
                // multiple or empty selection give null.
                if (_dataGridView.SelectedColumns.Count == 1)
                {
                    System.Windows.Forms.DataGridViewColumn dataGridViewColumn = _dataGridView.SelectedColumns[0];
                    // The selected grid column index is shifted by one against Columns, as in
                    // ScalarFunctionTableData; grid column 0 has no scalar function.
                    if (dataGridViewColumn.Index < 1)
                    {
                        return null;
                    }
                    ColDescr colDescr = _data.Description.Columns[dataGridViewColumn.Index - 1];
                    return colDescr.ScalarFunction;
                }
                return null;
            }
            set
            {
                // Only the function ID is copied into the selected column's description; display
                // column 0 and multi-column selections are ignored.
                if (_dataGridView.SelectedColumns.Count == 1)
                {
                    System.Windows.Forms.DataGridViewColumn dataGridViewColumn = _dataGridView.SelectedColumns[0];
                    if (dataGridViewColumn.Index > 0)
                    {
                        ColDescr colDescr = _data.Description.Columns[dataGridViewColumn.Index - 1];
                        colDescr.SFuncID = value.ID;
                    }
                }
            }
        }

        /// <summary>
        /// Any selection change tells bound views to re-read ScalarFunction.
        /// </summary>
        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            base.RaisePropertyChangedEvent("ScalarFunction");
        }

        public void Dispose()
        {
            // Detaches from the grid so the view model can be released.
            _table.DataGridView.SelectionChanged -= DataGridView_SelectionChanged;
        }
    }

    #endregion
}
