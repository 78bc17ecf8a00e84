/*
 * Shows a table of the harmonics of one trace from a linked waveform display, computed from the
 * samples between two chosen cursors. Cursor moves, trace and cursor-count changes, new device
 * data and loaded files only raise _timerFlag through InvalidateAll; a 200 ms timer then calls
 * StartCalculation, which picks a data block, reads the samples and hands them to a
 * BackgroundWorker. The worker subtracts a baseline, computes a Hann-windowed spectrum and stores
 * it with the bin width and the strongest bin's frequency in shared fields. The completion handler
 * on the UI thread turns that into one row per harmonic with percent, peak, RMS, dB, frequency and
 * phase. Layout, number formats and per-cell styles round-trip through a page description, and the
 * table can be exported as tab-separated text or painted into a graphics context for snapshots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Solrilor.Utils;
using Solrilor.Utils.GDI;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.MainDrawings;
using Solrilor.Plots;
using Solrilor.Interfaces;
using Solrilor.Interfaces.Gdi;
using Solrilor.Help;
using Solrilor.DataSources;

using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;
using Solrilor.MeasurementMetaData;
using Solrilor.FFT;

namespace Solrilor.ScalarTables
{
	/// <summary>
	/// The grid's seven columns keep the index order colNumber, colPercent, colPeak, colMagnitude,
	/// colDB, colFreq, colPhase (0 to 6) even when the user drags them, because dragging changes
	/// only DisplayIndex; CreateRows, UpdateTable, GetCellValue and the page description all
	/// address cells by that index order.
	/// </summary>
	public class HarmonicsTable : UserControl, IGenericScalarTable, IControlDrawing, ISnapshot
	{
        /// <summary>
        /// Equals 1/√2 and turns a sine's peak amplitude into its RMS value; e.g. a peak of 10
        /// gives a magnitude of about 7.071.
        /// </summary>
        private const double RMS_FACTOR = 1 / 1.4142135623730951;
        /// <summary>
        /// Sample count above which StartCalculation covers the control with the 'Calculating...'
        /// overlay while the worker runs; 1048576 is 2^20, and smaller spans run without the
        /// overlay.
        /// </summary>
        public const int MaxSamples = 1048576;

        // Last used file path
        private string _lastHarmonicTableSavePath;

        /// <summary>
        /// Combo box entry for one waveform of the linked display; ToString supplies the shown
        /// text, and ReferenceIndex is copied at construction so ReplaceReference can still match
        /// the entry after its waveform has been disposed and swapped.
        /// </summary>
        private class WaveformItem
        {
            private TpcWaveformBase _waveform;
            public TpcWaveformBase Waveform
            {
                get
                {
                    return _waveform;
                }
                set
                {
                    _waveform = value;
                }
            }
            public int ReferenceIndex { get { return _referenceIndex; } }
            private int _referenceIndex = -1;

            public WaveformItem(TpcWaveformBase wfm)
            {
                _waveform = wfm;
                _referenceIndex = _waveform.ReferenceIndex;
            }

            /// <summary>
            /// Shows 'reference -&gt; waveform' when the waveform carries a reference name,
            /// otherwise just the waveform's text; an entry whose waveform was set to null shows an
            /// empty string.
            /// </summary>
            public override string ToString()
            {
                if (_waveform == null) return "";
                if (!String.IsNullOrEmpty(_waveform.Reference))
                    return _waveform.Reference + " -> " + _waveform.ToString();
                else
                    return _waveform.ToString();
            }
        }

        #region properties

        public IExternDisplayElements ExternDisplayElements { get { return _externDisplayElements; } }
		/// <summary>
		/// While the device system records, the table counts as calculating when the start toggle
		/// is off, since the timer then skips updates, or while a worker job is running; when not
		/// recording it counts as calculating while a job runs or a recalculation is still flagged.
		/// </summary>
		public bool IsCalculating { get {
                var transpc = Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem;
                if (transpc != null && transpc.IsRecording())
                    return !cbStartCalculation.Checked || !_asyncJobDone;
                else
                    return !_asyncJobDone || _timerFlag;
            } }
		#endregion

		/// <summary>
		/// Physical unit of the last read data source, appended to the peak and magnitude strings
		/// when units are shown.
		/// </summary>
		private string _physUnit = "";
		/// <summary>
		/// Written by bgWorker_DoWork after each spectrum: _deltaFreq is the bin width in Hz and
		/// _baseFreq the frequency of the strongest bin. Both start at 1, so frequency / deltaFreq
		/// has a nonzero divisor before the first spectrum exists.
		/// </summary>
		private double _baseFreq = 1;
		private double _deltaFreq = 1;
        /// <summary>
        /// Trace index restored from a page description; it is applied only later by
        /// FinishSetDisplayName, once the trace list has been rebuilt.
        /// </summary>
        private int _curveIndex = 0;

		//Window ctrl:
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
            // The grid's own sizes are rescaled through the helper before the base class scales
            // the control and its children.
            WinFormsScalingHelper.ScaleDataGridView(factor, dataTable);
			base.ScaleControl(factor, specified);
		}

        /// <summary>
        /// Must match the seven designer columns, since CreateRows fills cells 0 through 6 by
        /// index.
        /// </summary>
        private int _nrOfColumns = 7;
        /// <summary>
        /// Rebuilds the grid with one row per harmonic, numbered 1 to _numHarmonics; each row gets
        /// its number in cell 0, NaN in the other six until UpdateTable writes formatted strings,
        /// the stored custom styles, and the cell context menu. Layout is suspended so adding e.g.
        /// 21 rows does not relayout after each one.
        /// </summary>
        private void CreateRows()
        {
            ClearDataGridView();
            dataTable.SuspendLayout();
            for (int i = 1; i <= _numHarmonics; ++i)
            {
                DataGridViewRow row = new DataGridViewRow();
                DataGridViewTextBoxCell[] cells = new DataGridViewTextBoxCell[_nrOfColumns];
                for (int j = 0; j < cells.Length; ++j)
                    cells[j] = new DataGridViewTextBoxCell();
                //Data grid view style cells:
                UpdateRowStyles(i, cells);
                cells[0].Value = i;
                cells[1].Value = Double.NaN;
                cells[2].Value = Double.NaN;
                cells[3].Value = Double.NaN;
                cells[4].Value = Double.NaN;
                cells[5].Value = Double.NaN;
                cells[6].Value = Double.NaN;
                row.Cells.AddRange(cells);
                // Rows carry the font and colour menu, while the grid itself carries the
                // column-visibility menu.
                row.ContextMenuStrip = ctxMenuCells;
                dataTable.Rows.Add(row);
            }
            dataTable.ResumeLayout();
        }

        /// <summary>
        /// Per-cell font and colours keyed by 0-based row and column index; filled by the three
        /// cell context-menu handlers, persisted through the page description and read by
        /// UpdateRowStyles and GetCustomCellStyle.
        /// </summary>
        List<CustomCellStyle> _customCellStyles = new List<CustomCellStyle>();
        /// <summary>
        /// rowNr is 1-based while stored styles use 0-based rows, hence the rowNr - 1 match: for
        /// harmonic 3 the entries with Row 2 apply. For each column the first matching entry wins
        /// because of the break.
        /// </summary>
        private void UpdateRowStyles(int rowNr, DataGridViewTextBoxCell[] cells)
        {
            if (_customCellStyles == null || _customCellStyles.Count == 0)
                return;
            for (int i = 0; i < cells.Length; ++i)
            {
                foreach (var item in _customCellStyles)
                {
                    if (item.Row == rowNr - 1 && item.Column == i)
                    {
                        if (item.Font != null)
                            cells[i].Style.Font = item.Font;
                        // A white back colour is not written to the cell, so the grid's
                        // alternating-row colour stays visible; any other colour overrides it.
                        if (item.BackColor.ToArgb() != Color.White.ToArgb())
                            cells[i].Style.BackColor = item.BackColor;
                        cells[i].Style.ForeColor = item.ForeColor;
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Number formatting modes for the peak, magnitude, frequency and phase columns, edited in
        /// the options dialog, persisted in the page description and passed to
        /// StringUtils.NumberToString by UpdateTable.
        /// </summary>
        private Solrilor.Utils.NumberFormattingMode
            _numberFormatMagnitude = NumberFormattingMode.Auto,
            _numberFormatPeak = NumberFormattingMode.Auto,
            _numberFormatFrequency = NumberFormattingMode.Auto,
            _numberFormatPhase = NumberFormattingMode.Auto;
        /// <summary>
        /// Digit counts for the same columns; _numDeciBellDigits instead builds the "N" format of
        /// the dB column, e.g. 1 gives "N1" and -20.04 shows as -20.0.
        /// </summary>
        private int
            _numPeakDigits = 3,
            _numMagnitudeDigits = 3,
            _numDeciBellDigits = 1,
            _numFrequencyDigits = 3,
            _numPhaseDigits = 3;


        private void Tpc5FileManager_FinishedAsynchronLoading(object sender, EventArgs e)
        {
            // The event can arrive off the UI thread, so the refresh is marshalled with Invoke
            // before touching the combo box bindings; either way it ends in a pending
            // recalculation.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action(UpdateWholeTable));
                return;
            }
            UpdateWholeTable();
        }

        void Instance_ReferenceChanged(object sender, ReferenceEventArgs e)
        {
            ReplaceReference(e.Reference.Name, e.Reference.Data);
        }

        /// <summary>
        /// For each combo entry whose waveform was disposed, looks up the display's waveform with
        /// the same reference name and ReferenceIndex and stores it in the entry, or null when none
        /// matches. Entries with live waveforms are left alone, and the table is marked for
        /// recalculation afterwards.
        /// </summary>
        public void ReplaceReference(string name, object reference)
        {
            foreach (WaveformItem wfmItem in cBoxTrace.Items)
            {
                if (wfmItem.Waveform != null && wfmItem.Waveform.Disposed && _wfmInst != null)
                {
                    List<TpcWaveformBase> waveforms = _wfmInst.MainDrawingBase.GetWaveforms();
                    TpcWaveformBase wfm = waveforms.Find(item => item.Reference != null && item.Reference.Equals(wfmItem.Waveform.Reference) && item.ReferenceIndex == wfmItem.ReferenceIndex);
                    wfmItem.Waveform = wfm;
                    continue;
                }
            }
            UpdateWholeTable();
        }

        public void SetExtensionToDisplayName(string extension)
        {
            if (_depWinCtrl != null)
                _depWinCtrl.SetExtensionToWindowName(extension);
        }

        /// <summary>
        /// Size the table needs when drawn in full: the sum of visible column widths by header
        /// height plus all row heights, each plus one; e.g. three visible columns of 80 px, a 22 px
        /// header and 21 rows of 22 px give 241 by 485.
        /// </summary>
        public SizeF CurrentSizeOnScreen
        {
            get
            {
                int width = 0,
                    height = dataTable.ColumnHeadersHeight;
                foreach (DataGridViewColumn col in dataTable.Columns)
                    if (col.Visible)
                        width += col.Width;
                foreach (DataGridViewRow row in dataTable.Rows)
                    height += row.Height;
                return new SizeF(width + 1, height + 1);
            }
        }

        #region get and set page description

        /// <summary>
        /// Captures everything SetPageDescription restores; column widths go through DIP.FromPixels
        /// and come back through DIP.ToPixels, so both sides must stay paired, and display indices
        /// are stored per column index so the user's column order survives.
        /// </summary>
        public HarmonicsPageDescription GetPageDescription()
        {
            HarmonicsPageDescription result = new HarmonicsPageDescription();
            result.WindowName = _depWinCtrl.WindowName;
            result.CurveIndex = cBoxTrace.SelectedIndex;
            result.Cursor1 = _cursor1;
            result.Cursor2 = _cursor2;
            result.BaseLine = _baseLine;
            result.Hysteresis = _hysteresis;
            result.NumHarmonics = _numHarmonics;
            for (int i = 0; i < dataTable.ColumnCount; i++)
            {
                result.ColumnWidths.Add(DIP.FromPixels(dataTable.Columns[i].Width).DIPValueInt);
                result.ColumnDisplayIndices.Add(dataTable.Columns[i].DisplayIndex);
            }
            DataGridViewTextBoxColumn[] columns =
                new DataGridViewTextBoxColumn[] { colNumber, colPercent, colPeak, colMagnitude, colDB, colFreq, colPhase };
            for (int i = 0; i < columns.Length; i++)
                result.ColumnVisibility.Add(columns[i].Visible);
            // The live style list is handed over as the same list object, whereas
            // SetPageDescription copies the incoming list into a new one.
            result.CustomCellStyles = _customCellStyles;
            result.NumberFormatPeak = _numberFormatPeak;
            result.NumberFormatMagnitude = _numberFormatMagnitude;
            result.NumberFormatFrequency = _numberFormatFrequency;
            result.NumberFormatPhase = _numberFormatPhase;
            result.NumPeakDigits = _numPeakDigits;
            result.NumMagnitudeDigits = _numMagnitudeDigits;
            result.NumDeciBellDigits = _numDeciBellDigits;
            result.NumFrequencyDigits = _numFrequencyDigits;
            result.NumPhaseDigits = _numPhaseDigits;
            result.IsShowingUnit = _IsShowingUnit;
            result.IsActive = cbStartCalculation.Checked;
            return result;
        }

        /// <summary>
        /// Replaces fully transparent colours, such as a default Color with alpha 0, by black text
        /// and a white background; it edits the entries of the given list in place before
        /// SetPageDescription copies them.
        /// </summary>
        private void CheckCustomCellStyles(List<CustomCellStyle> list)
        {
            foreach (var item in list)
            {
                if (item.ForeColor.A == 0)
                    item.ForeColor = Color.Black;
                if (item.BackColor.A == 0)
                    item.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Needs the grid's seven designer columns and at least one width and display index per
        /// column in the description. The trace index is only stored here and takes effect in
        /// FinishSetDisplayName; rows are rebuilt at the end so the restored harmonic count and
        /// styles apply.
        /// </summary>
        public void SetPageDescription(HarmonicsPageDescription info)
        {
            _depWinCtrl.PrepareWfmDisplayName(info.WindowName);
            _curveIndex = info.CurveIndex;
            _cursor1 = info.Cursor1;
            _cursor2 = info.Cursor2;
            _baseLine = info.BaseLine;
            _hysteresis = info.Hysteresis;
            _numHarmonics = info.NumHarmonics;
            for (int i = 0; i < dataTable.ColumnCount; i++)
            {
                dataTable.Columns[i].Width = DIP.ToPixels(info.ColumnWidths[i]);
                dataTable.Columns[i].DisplayIndex = info.ColumnDisplayIndices[i];
            }
            DataGridViewTextBoxColumn[] columns =
                    new DataGridViewTextBoxColumn[] { colNumber, colPercent, colPeak, colMagnitude, colDB, colFreq, colPhase };
            // A visibility list with exactly one entry per column is applied as is; any other
            // length leaves visibility unchanged apart from hiding the phase column.
            if (info.ColumnVisibility.Count == columns.Length)
                for (int i = 0; i < columns.Length; i++)
                    columns[i].Visible = info.ColumnVisibility[i];
            else
                columns[6].Visible = false;
            this.CheckCustomCellStyles(info.CustomCellStyles);
            _customCellStyles = new List<CustomCellStyle>(info.CustomCellStyles);
            _numberFormatPeak = info.NumberFormatPeak;
            _numberFormatMagnitude = info.NumberFormatMagnitude;
            _numberFormatFrequency = info.NumberFormatFrequency;
            _numberFormatPhase = info.NumberFormatPhase;
            _numPeakDigits = info.NumPeakDigits;
            _numMagnitudeDigits = info.NumMagnitudeDigits;
            _numDeciBellDigits = info.NumDeciBellDigits;
            _numFrequencyDigits = info.NumFrequencyDigits;
            _numPhaseDigits = info.NumPhaseDigits;
            _IsShowingUnit = info.IsShowingUnit;
            // Setting Checked to a different value fires cbStartCalculation_CheckedChanged, which
            // updates the button's look.
            cbStartCalculation.Checked = info.IsActive;
            CreateRows();
        }

        /// <summary>
        /// Binds to the named display, refreshes the trace list from it and selects the first trace
        /// when there is one.
        /// </summary>
        public void SetWfmDisplayInstanceName(string name)
        {
            _depWinCtrl.SetWfmDisplayInstanceByName(name);
            UpdateTraceList();
            if (cBoxTrace.Items.Count > 0)
                cBoxTrace.SelectedIndex = 0;
        }

        /// <summary>
        /// Second step of restoring a page: completes the display binding, rebuilds the trace list,
        /// then selects the index saved by SetPageDescription when it still fits; e.g. a saved
        /// index of 2 with only two traces keeps the current selection.
        /// </summary>
        public void FinishSetDisplayName()
        {
            _depWinCtrl.FinishSetDisplayName();
            UpdateTraceList();
            if (0 <= _curveIndex && _curveIndex < cBoxTrace.Items.Count)
                cBoxTrace.SelectedIndex = _curveIndex;
            UpdateWholeTable();
        }

        #endregion

        /// <summary>
        /// Header texts of visible columns in collection order, each followed by a tab.
        /// </summary>
        public string GetHeaderText()
        {
            string result = "";
            foreach (DataGridViewColumn col in dataTable.Columns)
                if (col.Visible)
                    result += col.HeaderText + "\t";
            return result;
        }

        /// <summary>
        /// Textwert aus der DataGridView bestimmen
        /// </summary>
        /// <param name="rowNr">The row nr.</param>
        /// <returns>Text mit allen Werten einer Zeile</returns>
        public string GetRowText(int rowNr)
        {
            string result = "";
            // rowNr is 1-based, so harmonic 1 reads grid row 0; an out-of-range number yields the
            // text 'invalid row'.
            rowNr--;
            if (rowNr < 0 || rowNr >= dataTable.Rows.Count)
                return "invalid row";
            // Only visible columns contribute, in collection order rather than the user's display
            // order.
            foreach (DataGridViewCell cell in dataTable.Rows[rowNr].Cells)
                if (dataTable.Columns[cell.ColumnIndex].Visible)
                    result += cell.Value.ToString() + "\t";
            return result;
        }

        /// <summary>
        /// colNr counts visible columns from 1. The loop walks columns in collection order and, for
        /// each hidden column whose display index is below the target, moves the target one
        /// further, then takes the first column with that display index; e.g. with the
        /// display-index-0 column hidden and colNr 2, the target moves from 1 to 2. If no column
        /// matches, column 0 is read.
        /// </summary>
        public string GetColumnText(int colNr)
        {
            string result = "";
            int cellNr = 0;
            int displayIndex = colNr - 1;
            if (displayIndex < 0 || displayIndex >= dataTable.Columns.Count)
                return "invalid col";
            foreach (DataGridViewColumn col in dataTable.Columns)
            {
                if (col.DisplayIndex < displayIndex && !col.Visible)
                    ++displayIndex;
                if (col.DisplayIndex == displayIndex)
                {
                    cellNr = col.Index;
                    break;
                }
            }
            foreach (DataGridViewRow row in dataTable.Rows)
            {
                if (row.Cells[cellNr].Value != null)
                    result += new string('\t', colNr) + row.Cells[cellNr].Value.ToString() + System.Environment.NewLine;
            }
            return result;
        }

        /// <summary>
        /// The display whose cursor events this table is subscribed to; it follows the dependent
        /// window control through DependentWindowControl_OnWfmDisplayChanged.
        /// </summary>
        WaveformDisplay _wfmInst;
        public WaveformDisplay WfmDisplayInstance { get { return _depWinCtrl.WfmDisplayInstance; } }

        /// <summary>
        /// Paints the grid as it looks on screen into rect: header texts centred, cell texts
        /// right-aligned over their custom back colour, then a one-pixel grid. Grid sizes in pixels
        /// are converted with the screen DPI into the context's page unit, pixels or else
        /// millimetres, and the graphics state is restored at the end so the caller's clip and
        /// transform survive.
        /// </summary>
        public void DrawOn(GdiDrawingContext context, RectangleF rect)
        {
            System.Drawing.Graphics gfx = context.Graphics;
            Solrilor.Utils.GDI.Unit pageUnit = gfx.PageUnit == GraphicsUnit.Pixel ? Unit.Pixel : Unit.Millimeter;

            GraphicsState backup = gfx.Save();
            try
            {
                gfx.ResetClip();
                gfx.ResetTransform();
                // Zoom is applied as a transform after the reset, so rect and all converted sizes
                // are in unzoomed page units.
                gfx.ScaleTransform(context.ZoomFactor, context.ZoomFactor);
                gfx.SetClip(rect);

                StringFormat strfmt =
                    new StringFormat(StringFormatFlags.NoWrap)
                    {
                        LineAlignment = StringAlignment.Center,
                        Trimming = StringTrimming.EllipsisCharacter
                    };

                // Columns are placed by DisplayIndex so the drawing follows the order the user
                // dragged them into; hidden columns keep their slot and are skipped below.
                DataGridViewColumn[] gridCols = new DataGridViewColumn[dataTable.Columns.Count];
                foreach (DataGridViewColumn col in dataTable.Columns)
                    gridCols[col.DisplayIndex] = col;

                strfmt.Alignment = StringAlignment.Center;
                float left = rect.Left;
                float top = rect.Top;

                float hgtHeader =
                    new UnitScalar(dataTable.ColumnHeadersHeight, Unit.Pixel).Convert(context.ScreenDpi, pageUnit);
                foreach (DataGridViewColumn gridCol in gridCols)
                {
                    if (!gridCol.Visible)
                        continue;

                    float wid = new UnitScalar(gridCol.Width, Unit.Pixel).Convert(context.ScreenDpi, pageUnit);
                    RectangleF r = new RectangleF(left, top, wid, hgtHeader);
                    string text = gridCol.HeaderText;
                    if (!string.IsNullOrEmpty(text))
                        gfx.DrawText(text, dataTable.ColumnHeadersDefaultCellStyle.Font, Brushes.Black, r, strfmt);

                    left += wid;
                }

                strfmt.Alignment = StringAlignment.Far;
                float y = top + hgtHeader;
                foreach (DataGridViewRow dataRow in dataTable.Rows)
                {
                    left = rect.Left;

                    float hgtRow =
                        new UnitScalar(dataRow.Height, Unit.Pixel).Convert(context.ScreenDpi, pageUnit);
                    foreach (DataGridViewColumn gridCol in gridCols)
                    {
                        if (!gridCol.Visible)
                            continue;

                        float wid = new UnitScalar(gridCol.Width, Unit.Pixel).Convert(context.ScreenDpi, pageUnit);
                        RectangleF r = new RectangleF(left, y, wid, hgtRow);

                        DataGridViewCell dataCell = dataRow.Cells[gridCol.Index];
                        string text = dataCell.FormattedValue.ToString();
                        // Empty cell texts draw nothing, not even their back colour.
                        if (!string.IsNullOrEmpty(text))
                        {
                            Font font;
                            Color backColor, foreColor;
                            // Styles are looked up with 0-based row and column indices, matching
                            // how the context-menu handlers store them.
                            GetCustomCellStyle(dataRow.Index, gridCol.Index, out font, out backColor, out foreColor);
                            using (Brush backBrush = new SolidBrush(backColor))
                            using (Brush foreBrush = new SolidBrush(foreColor))
                            {
                                gfx.FillRectangle(backBrush, r);
                                gfx.DrawText(text, font, foreBrush, r, strfmt);
                            }
                        }

                        left += wid;
                    }
                    y += hgtRow;
                }

                // Raster
                float penWid =
                    new UnitScalar(1, Unit.Pixel).Convert(context.ScreenDpi, pageUnit);
                using (Pen gridPen = new Pen(Color.Black, penWid))
                {
                    // One horizontal line at the top of each data row, starting directly under the
                    // header.
                    y = top + hgtHeader;
                    for (int i = 0; i < dataTable.Rows.Count; ++i)
                    {
                        DataGridViewRow dataRow = dataTable.Rows[i];
                        gfx.DrawLine(gridPen, rect.Left, y, rect.Right, y);
                        UnitScalar hgtRow = new UnitScalar(dataRow.Height, Unit.Pixel);
                        y += hgtRow.Convert(context.ScreenDpi, pageUnit);
                    }

                    left = rect.Left;

                    List<DataGridViewColumn> visibleCols = new List<DataGridViewColumn>();
                    foreach (DataGridViewColumn col in gridCols)
                        if (col.Visible)
                            visibleCols.Add(col);

                    // Vertical lines go only between visible columns, so n visible columns get n -
                    // 1 lines over the full height of rect.
                    for (int i = 0; i < visibleCols.Count - 1; ++i)
                    {
                        DataGridViewColumn gridCol = visibleCols[i];
                        UnitScalar wid = new UnitScalar(gridCol.Width, Unit.Pixel);
                        left += wid.Convert(context.ScreenDpi, pageUnit);
                        gfx.DrawLine(gridPen, left, rect.Top, left, rect.Bottom);
                    }
                }
            }
            finally
            {
                gfx.Restore(backup);
            }
        }

        /// <summary>
        /// Returns the other cursor of the configured pair, e.g. with cursors 0 and 1, asking for 1
        /// gives {0}; an unrelated cursor gives an empty array, and with equal indices the first
        /// test wins and returns the same cursor.
        /// </summary>
        public int[] GetRelatedCursors(int cursor)
        {
            if (cursor == _cursor1)
                return new int[] { _cursor2 };
            if (cursor == _cursor2)
                return new int[] { _cursor1 };
            return new int[0];
        }

        #region create table content

        /// <summary>
        /// Last seen positions of the two configured cursors; NaN at start compares unequal to
        /// every position, so the first cursor event always triggers a calculation.
        /// </summary>
        double _prevCrs1 = Double.NaN;
        double _prevCrs2 = Double.NaN;
        /// <summary>
        /// Reset to 0 before each use, so GetPhaseFromFreq subtracts nothing from the bin phase.
        /// </summary>
        double _correctionAngle = 0;

        /// <summary>
        /// Tab-separated text of every column, hidden ones included, in collection order: a header
        /// line, then one line per row, with a single space for null values. The cells hold the
        /// strings UpdateTable wrote, so units and digit settings carry into the export.
        /// </summary>
        public string ExportCells()
        {
            string eol = Environment.NewLine;
            string result = "";
            foreach (DataGridViewColumn col in dataTable.Columns)
                result += col.HeaderText + "\t";
            result += eol;
            foreach (DataGridViewRow row in dataTable.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    string value = cell.Value == null
                        ? " "
                        : cell.Value.ToString();
                    result += value + "\t";
                }
                result += eol;
            }
            return result;
        }
        /// <summary>
        /// Fordert Werte für die einzelnen Zellen an
        /// </summary>
        /// <param name="column">Spalte</param>
        /// <param name="row">Zeile</param>
        /// <returns>Werte der Tabelle</returns>
        public CellValue GetCellValue(int column, int row)
        {
            // Recomputes every value of the harmonic from the current spectrum the same way
            // UpdateTable does and returns the one asked for; row is 0-based, so row 2 is harmonic
            // 3.
            double baseFreq = _baseFreq;
            double fundMagnitude = GetMagnitudeFromFreq(_spectrum.Amplitude, baseFreq, _deltaFreq) * RMS_FACTOR;
            int harmNr = row + 1;
            double peakValue = GetMagnitudeFromFreq(_spectrum.Amplitude, baseFreq * harmNr, _deltaFreq);
            double magnitude = peakValue * RMS_FACTOR;
            // With a fundamental RMS of 7.07 and a harmonic RMS of 0.707, percent is 10 and dB is
            // -20; harmonic 1 gives 100 and 0 unless its bin is out of range and all values become
            // NaN.
            double percent = magnitude / fundMagnitude * 100;
            double db = 20 * Math.Log10(magnitude / fundMagnitude);
            _correctionAngle = 0;
            double phase = GetPhaseFromFreq(_spectrum.Phase, baseFreq * harmNr, _deltaFreq, _correctionAngle);
            phase += 90;

            List<DataGridViewTextBoxColumn> cols = new List<DataGridViewTextBoxColumn>()
            { colNumber, colPercent, colPeak, colMagnitude, colDB, colFreq, colPhase };
            List<DataGridViewTextBoxColumn> visibleCols = new List<DataGridViewTextBoxColumn>();
            for (int i = 0; i < cols.Count; ++i)
                if (cols[i].Visible)
                    visibleCols.Add(cols[i]);
            // column counts visible columns only; the chosen column is mapped back to its fixed
            // position in cols, which picks the case below. E.g. with colPercent hidden, column 1
            // is colPeak, number 2, the peak value.
            DataGridViewTextBoxColumn col = visibleCols[column];
            int number = cols.FindIndex(item => item.Equals(col));
            object content = null;
            string unit = "";
            switch (number)
            {
                case 0: content = harmNr; break;
                case 1: content = percent; unit = "%"; break;
                case 2: content = peakValue; break;
                case 3: content = magnitude; break;
                case 4: content = db; unit = "dB"; break;
                case 5: content = baseFreq * harmNr; unit = "Hz"; break;
                case 6: content = phase; unit = "°"; break;
            }
            // Values are raw numbers here, unlike the formatted strings in the grid, with the unit
            // passed separately.
            return new CellValue(CellState.Value, content, unit);
        }

        /// <summary>
        /// Refreshes the combo box bindings so entry texts follow relinked waveforms, then marks
        /// the table for recalculation on the next timer tick.
        /// </summary>
        private void UpdateWholeTable()
        {
            _waveformItems.ResetBindings();
            InvalidateAll();
        }

        /// <summary>
        /// Rebuilds the trace entries from the current display's waveforms in their order; without
        /// a display the list stays empty. The combo box drop-down calls this, so waveforms added
        /// since the last build appear.
        /// </summary>
        private void UpdateTraceList()
        {
            _waveformItems.Clear();
            WaveformDisplay wfm = _depWinCtrl.WfmDisplayInstance;
            if (wfm == null)
                return;
            List<TpcWaveformBase> waveforms = wfm.MainDrawingBase.GetWaveforms();
            foreach (TpcWaveformBase waveform in waveforms)
                _waveformItems.Add(new WaveformItem(waveform));
            _waveformItems.ResetBindings();
        }

        /// <summary>
        /// Called from the timer when a recalculation is pending. A busy worker means no new run
        /// starts from this call; otherwise the selected trace, the cursor pair and the best block
        /// are checked, the cursor range is turned into sample indices, and those samples go to the
        /// worker. Any missing piece returns without touching the table.
        /// </summary>
        private void StartCalculation()
        {
            if (bgWorker.IsBusy)
            {
                InvalidateAll();
                return;
            }
            WaveformDisplay wfmDisp = _depWinCtrl.WfmDisplayInstance;
            if (wfmDisp == null || wfmDisp.MainDrawing == null)
                return;
            WaveformItem wfmItem = cBoxTrace.SelectedItem as WaveformItem;
            if (wfmItem == null) return;
            TpcWaveformBase wfm = wfmItem.Waveform;
            if (wfm == null || wfm.Disposed || wfm.DataSource == null)
                return;
            // Valid cursor indices are the two main cursors plus the added ones, so with one added
            // cursor they run from 0 to 2.
            if (Math.Max(_cursor1, _cursor2) >= wfmDisp.GetNumAddCrs() + 2)
                return;
            double[] crsPositions = wfmDisp.GetAllCrsPositions();
            // Cursors are ordered so the range runs forward whichever of the two is further left.
            double crs1 = Math.Min(crsPositions[_cursor1], crsPositions[_cursor2]);
            double crs2 = Math.Max(crsPositions[_cursor1], crsPositions[_cursor2]);
            int bestBlk = GetBestBlock(wfm, crs1, crs2);
            _timeMetaData = wfm.DataSource.TryGetTimeMetaData(bestBlk);
            if (_timeMetaData == null)
                return;
            double xOrigin, xIncrement;
            wfmDisp.MainDrawing.xAxis.GetXAxisScaling(_timeMetaData, out xOrigin, out xIncrement);
            // Converts x positions to sample indices of the block; e.g. origin 0, increment 0.001
            // and cursors at 0.1 and 0.35 give samples 100 to 350, i.e. 250 samples, with
            // fractions truncated towards zero.
            long scrStart = (long)((crs1 - xOrigin) / xIncrement);
            long scrEnd = (long)((crs2 - xOrigin) / xIncrement);
            // A cursor left of the block's origin starts at sample 0, one past its end stops at
            // BlockLength.
            if (scrStart < 0)
                scrStart = 0;
            if (scrEnd > _timeMetaData.BlockLength)
                scrEnd = _timeMetaData.BlockLength;
            // Fewer than four samples, or a range ending before the block, clears the spectrum and
            // the grid instead of computing.
            if (scrEnd - scrStart < 4 || scrEnd < 1)
            {
                _spectrum.Clear();
                ClearDataGridView();
                UpdateTable();
                return;
            }
            // For spans over MaxSamples the control's current look is captured into _bmpControl
            // and a picture box showing it with a 'Calculating...' text is laid over everything
            // until bgWorker_RunWorkerCompleted removes it.
            if (Math.Abs(scrEnd - scrStart) > MaxSamples)
            {   
                _showCalculatingMsg = true;
                // Make a picture of the control
                if (_bmpControl != null)
                    _bmpControl.Dispose();
                _bmpControl =
                    new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                this.DrawToBitmap(_bmpControl, this.ClientRectangle);
                this.Controls.Add(_pBoxWorking);
                _pBoxWorking.BringToFront();
                _pBoxWorking.Dock = DockStyle.Fill;
            }
            try
            {
                // The samples are read on the UI thread and only the FFT runs in the worker;
                // _asyncJobDone is cleared just before the start so IsCalculating reports true
                // until the completion handler.
                double[] data = wfm.DataSource.GetData(bestBlk, scrStart, (int)(scrEnd - scrStart));
                _physUnit = wfm.DataSource.GetAmplitudeMetaData().PhysicalUnit;
                _asyncJobDone = false;
                bgWorker.RunWorkerAsync(new BGWorkerParameter(data, _baseLine, _hysteresis, _timeMetaData.SampleRateHertz));
            }
            catch
            {
                // If reading or starting fails, the overlay is taken down and the grid is redrawn
                // from the previous spectrum.
                _pBoxWorking.Dock = DockStyle.None;
                this.Controls.Remove(_pBoxWorking);
                this.Invalidate(true);
                UpdateTable();
                this.Invalidate(true);
            }
        }

        /// <summary>
        /// Carries the samples and the baseline, hysteresis and sample rate taken at start time
        /// into bgWorker_DoWork.
        /// </summary>
        private class BGWorkerParameter
        {
            public double[] Data;
            public double BaseLine;
            public double Hysteresis;
            public double SampleRate;

            public BGWorkerParameter(double[] data, double baseLine, double hysteresis, double sampleRate)
            {
                Data = data;
                BaseLine = baseLine;
                Hysteresis = hysteresis;
                SampleRate = sampleRate;
            }
        }

        /// <summary>
        /// Writes formatted values for every harmonic into the existing rows from the current
        /// spectrum without recomputing it, and shows the fundamental frequency in lblBaseFreq2;
        /// rows are created first when the grid is empty, e.g. after the cursor-count handler
        /// removed them.
        /// </summary>
        private void UpdateTable()
        {
            try
            {
                if (_spectrum.Amplitude == null)
                    return;
                if (dataTable.Rows.Count == 0)
                    CreateRows();
                PhysicalUnit physUnit = PhysicalUnit.SIUnit(_physUnit, 1e-18, 1e18);
                double baseFreq = _baseFreq;
                double fundMagnitude = GetMagnitudeFromFreq(_spectrum.Amplitude, baseFreq, _deltaFreq) * RMS_FACTOR;
                lblBaseFreq2.Text = PhysicalUnit.Hertz.NumberToString(baseFreq, "#.###");
                dataTable.SuspendLayout();
                for (int i = 1; i <= _numHarmonics; ++i)
                {
                    string strUnit = "";
                    string strUnitF = "";
                    // With units off, the literal 'NoUnit' is passed as the unit argument to
                    // StringUtils.NumberToString instead of the physical unit and Hz.
                    if (_IsShowingUnit)
                    {
                        strUnit = _physUnit;
                        strUnitF = "Hz";
                    }
                    else
                    {
                        strUnit = "NoUnit";
                        strUnitF = "NoUnit";
                    }

                    // Harmonic i is read at i times the fundamental; with a 9.765625 Hz bin width
                    // and a 48.828125 Hz fundamental, harmonic 3 is 146.484375 Hz, bin 15.
                    double peakValue = GetMagnitudeFromFreq(_spectrum.Amplitude, baseFreq * i, _deltaFreq);
                    double magnitude = peakValue * RMS_FACTOR;
                    double percent = magnitude / fundMagnitude * 100;
                    double db = 20 * Math.Log10(magnitude / fundMagnitude);
                    _correctionAngle = 0;
                    double phase = GetPhaseFromFreq(_spectrum.Phase, baseFreq * i, _deltaFreq, _correctionAngle);
                    // Phase is shown shifted by +90 degrees, here and in GetCellValue alike.
                    phase += 90;

                    String peakValueStr = StringUtils.NumberToString(peakValue, _numberFormatPeak, _numPeakDigits, strUnit);
                    String magnitudeValueStr = StringUtils.NumberToString(magnitude, _numberFormatMagnitude, _numMagnitudeDigits, strUnit);
                    String phaseStr = StringUtils.NumberToString(phase, _numberFormatPhase, _numPhaseDigits, "NoUnit");

                    // Relies on the grid having at least _numHarmonics rows; every change of
                    // _numHarmonics in this class is followed by CreateRows.
                    DataGridViewRow row = dataTable.Rows[i - 1];
                    DataGridViewTextBoxCell[] cells = new DataGridViewTextBoxCell[row.Cells.Count];
                    for (int j = 0; j < row.Cells.Count; ++j)
                        cells[j] = (DataGridViewTextBoxCell)row.Cells[j];
                    UpdateRowStyles(i, cells);
                    cells[0].Value = i;
                    // Percent uses the fixed '00.00' format, e.g. 5.3 shows as 05.30, whatever the
                    // digit settings say.
                    cells[1].Value = percent.ToString("00.00");
                    cells[2].Value = peakValueStr;
                    cells[3].Value = magnitudeValueStr;
                    cells[4].Value = db.ToString("N" + _numDeciBellDigits.ToString());
                    cells[5].Value = StringUtils.NumberToString(baseFreq * i, _numberFormatFrequency, _numFrequencyDigits, strUnitF);
                    cells[6].Value = phaseStr;
                }
                dataTable.ResumeLayout();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Disposes every cell and row before clearing the collection; an empty grid is left as it
        /// is.
        /// </summary>
        private void ClearDataGridView()
        {
            foreach (DataGridViewRow row in dataTable.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                    cell.Dispose();
                row.Dispose();
            }
            if (dataTable.Rows.Count > 0)
                dataTable.Rows.Clear();
        }

        /// <summary>
        /// Picks the nearest bin by rounding frequency / deltaFreq, e.g. 146.48 Hz at 9.765625 Hz
        /// per bin gives bin 15; a bin beyond the array, as for high harmonics of a short record,
        /// gives NaN, which then runs through every derived value of that row.
        /// </summary>
        private double GetMagnitudeFromFreq(double[] magnitude, double frequency, double deltaFreq)
        {
            int index = (int)Math.Round(frequency / deltaFreq);
            if (index < 0 || index >= magnitude.Length)
                return Double.NaN;
            return magnitude[index];
        }

        /// <summary>
        /// Same bin choice as GetMagnitudeFromFreq, returning the bin phase minus CorrectionAngle,
        /// or NaN outside the array.
        /// </summary>
        private double GetPhaseFromFreq(double[] phase, double frequency, double deltaFreq, double CorrectionAngle)
        {
            int index = (int)Math.Round(frequency / deltaFreq);
            if (index < 0 || index >= phase.Length)
                return Double.NaN;
            return phase[index] - CorrectionAngle;
        }

        /// <summary>
        /// Starts from the control font, white and black, and lets every matching entry overwrite
        /// them, so the last entry for a cell wins; row and col are 0-based.
        /// </summary>
        private void GetCustomCellStyle(int row, int col, out Font font, out Color backColor, out Color foreColor)
        {
            font = this.Font;
            backColor = Color.White;
            foreColor = Color.Black;
            foreach (var item in _customCellStyles)
            {
                if (item.Row == row && item.Column == col)
                {
                    font = item.Font;
                    backColor = item.BackColor;
                    foreColor = item.ForeColor;
                }
            }
        }

        #endregion

        private void ctxMenuColumnHeaders_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Check marks are synced with column visibility each time the menu opens, since
            // SetPageDescription can change visibility without touching the menu.
            ctxMenuItemNr.Checked = colNumber.Visible;
            ctxMenuItemPercent.Checked = colPercent.Visible;
            ctxMenuItemPeak.Checked = colPeak.Visible;
            ctxMenuItemMagnitude.Checked = colMagnitude.Visible;
            ctxMenuItemDB.Checked = colDB.Visible;
            ctxMenuItemFrequency.Checked = colFreq.Visible;
            ctxMenuItemPhase.Checked = colPhase.Visible;
        }

        /// <summary>
        /// Each column item toggles its own check mark and shows or hides the matching column; no
        /// recalculation is triggered.
        /// </summary>
        private void ctxMenuItemNr_Click(object sender, EventArgs e)
        {
            ctxMenuItemNr.Checked = !ctxMenuItemNr.Checked;
            colNumber.Visible = ctxMenuItemNr.Checked;
        }

        private void ctxMenuItemPercent_Click(object sender, EventArgs e)
        {
            ctxMenuItemPercent.Checked = !ctxMenuItemPercent.Checked;
            colPercent.Visible = ctxMenuItemPercent.Checked;
        }

        private void peakToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ctxMenuItemPeak.Checked = !ctxMenuItemPeak.Checked;
            colPeak.Visible = ctxMenuItemPeak.Checked;
        }

        private void ctxMenuItemMagnitude_Click(object sender, EventArgs e)
        {
            ctxMenuItemMagnitude.Checked = !ctxMenuItemMagnitude.Checked;
            colMagnitude.Visible = ctxMenuItemMagnitude.Checked;
        }

        private void ctxMenuItemDB_Click(object sender, EventArgs e)
        {
            ctxMenuItemDB.Checked = !ctxMenuItemDB.Checked;
            colDB.Visible = ctxMenuItemDB.Checked;
        }

        private void ctxMenuItemFrequency_Click(object sender, EventArgs e)
        {
            ctxMenuItemFrequency.Checked = !ctxMenuItemFrequency.Checked;
            colFreq.Visible = ctxMenuItemFrequency.Checked;
        }

        private void ctxMenuItemPhase_Click(object sender, EventArgs e)
        {
            ctxMenuItemPhase.Checked = !ctxMenuItemPhase.Checked;
            colPhase.Visible = ctxMenuItemPhase.Checked;
        }

        /// <summary>
        /// The dialog starts from the single selected cell's font, or the control font for a
        /// multi-selection. On OK each selected cell's style entry is reused or created at its
        /// 0-based position, its font set, and UpdateTable reapplies the styles.
        /// </summary>
        private void ctxMenuItemFont_Click(object sender, EventArgs e)
        {
            // Apply
            using (FontDialog d = new FontDialog())
            {
                if (dataTable.SelectedCells.Count == 1)
                    d.Font = dataTable.SelectedCells[0].Style.Font;
                else d.Font = this.Font;
                if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (DataGridViewCell cell in dataTable.SelectedCells)
                    {
                        CustomCellStyle item = new CustomCellStyle(cell.RowIndex, cell.ColumnIndex);
                        foreach (var it in _customCellStyles)
                        {
                            if (it.Row == cell.RowIndex && it.Column == cell.ColumnIndex)
                            {
                                item = it;
                                break;
                            }
                        }
                        item.Font = d.Font;
                        // Contains finds an entry that was reused above, so an existing entry is
                        // never added twice.
                        if (!_customCellStyles.Contains(item))
                            _customCellStyles.Add(item);
                    }
                    UpdateTable();
                }
            }
        }

        /// <summary>
        /// Same steps as the font handler, for the back colour; the single selected cell's colour
        /// also becomes the dialog's only custom colour, and choosing white leaves the
        /// alternating-row colour in place because UpdateRowStyles skips white.
        /// </summary>
        private void ctxMenuItemBackColor_Click(object sender, EventArgs e)
        {
            // Apply
            using (ColorDialog d = new ColorDialog())
            {
                if (dataTable.SelectedCells.Count == 1)
                {
                    d.CustomColors = new int[] { GraphicsHelper.ColorRGBToInt(dataTable.SelectedCells[0].Style.BackColor) };
                    d.Color = dataTable.SelectedCells[0].Style.BackColor;
                }
                else
                {
                    d.CustomColors = new int[] { GraphicsHelper.ColorRGBToInt(Color.White) };
                    d.Color = Color.White;
                }
                if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (DataGridViewCell cell in dataTable.SelectedCells)
                    {
                        CustomCellStyle item = new CustomCellStyle(cell.RowIndex, cell.ColumnIndex);
                        foreach (var it in _customCellStyles)
                        {
                            if (it.Row == cell.RowIndex && it.Column == cell.ColumnIndex)
                            {
                                item = it;
                                break;
                            }
                        }
                        item.BackColor = d.Color;
                        if (!_customCellStyles.Contains(item))
                            _customCellStyles.Add(item);
                    }
                    UpdateTable();
                }
            }
        }

        /// <summary>
        /// Same steps as the back-colour handler, for the text colour, starting from black for a
        /// multi-selection.
        /// </summary>
        private void ctxMenuItemForeColor_Click(object sender, EventArgs e)
        {
            // Apply
            using (ColorDialog d = new ColorDialog())
            {
                if (dataTable.SelectedCells.Count == 1)
                {
                    d.CustomColors = new int[] { GraphicsHelper.ColorRGBToInt(dataTable.SelectedCells[0].Style.ForeColor) };
                    d.Color = dataTable.SelectedCells[0].Style.ForeColor;
                }
                else
                {
                    d.CustomColors = new int[] { GraphicsHelper.ColorRGBToInt(Color.Black) };
                    d.Color = Color.Black;
                }
                if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (DataGridViewCell cell in dataTable.SelectedCells)
                    {
                        CustomCellStyle item = new CustomCellStyle(cell.RowIndex, cell.ColumnIndex);
                        foreach (var it in _customCellStyles)
                        {
                            if (it.Row == cell.RowIndex && it.Column == cell.ColumnIndex)
                            {
                                item = it;
                                break;
                            }
                        }
                        item.ForeColor = d.Color;
                        if (!_customCellStyles.Contains(item))
                            _customCellStyles.Add(item);
                    }
                    UpdateTable();
                }
            }
        }

        #region event handler

        /// <summary>
        /// Moves the cursor subscriptions from the previous display to the new one, so only the
        /// linked display's cursors drive recalculation, then marks the table for recalculation.
        /// </summary>
        void DependentWindowControl_OnWfmDisplayChanged(object sender, WfmDisplayChangedEventArgs e)
        {
            if (_wfmInst != null)
            {
                _wfmInst.CursorValueChanged -= WfmDisplayInstance_OnCursorValueChanged;
                _wfmInst.NumberOfCursorsChanged -= WfmDisplayInstance_OnNumberOfCursorsChanged;
            }
            _wfmInst = e.WfmDisplay;
            if (_wfmInst != null)
            {
                _wfmInst.CursorValueChanged += WfmDisplayInstance_OnCursorValueChanged;
                _wfmInst.NumberOfCursorsChanged += WfmDisplayInstance_OnNumberOfCursorsChanged;
            }
            InvalidateAll();
        }

        /// <summary>
        /// When the configured cursors no longer exist, e.g. index 2 after the display dropped to
        /// two cursors, the rows are removed; otherwise a grid with at most one row is
        /// recalculated, which refills it after such a removal.
        /// </summary>
        void WfmDisplayInstance_OnNumberOfCursorsChanged(object sender, EventArgs e)
        {
            if (Math.Max(_cursor1, _cursor2) >= _depWinCtrl.WfmDisplayInstance.GetNumAddCrs() + 2)
            {
                dataTable.Rows.Clear();
                return;
            }
            if (dataTable.Rows.Count <= 1)
                InvalidateAll();
        }

        /// <summary>
        /// Recalculates only when one of the two configured cursors moved since the last event, or
        /// when the display returns no positions.
        /// </summary>
        void WfmDisplayInstance_OnCursorValueChanged(object sender, EventArgs e)
        {
            double[] crsPositions = _depWinCtrl.WfmDisplayInstance.GetAllCrsPositions();
            if (crsPositions == null || _prevCrs1 != crsPositions[_cursor1] || _prevCrs2 != crsPositions[_cursor2])
            {
                if (crsPositions != null)
                {
                    _prevCrs1 = crsPositions[_cursor1];
                    _prevCrs2 = crsPositions[_cursor2];
                }
                InvalidateAll();
            }
        }

        /// <summary>
        /// Runs every _CursorDelay ms on the UI thread. A pending flag leads to StartCalculation
        /// only when a device system with a status exists and it is either not recording or the
        /// start toggle is on, so the toggle pauses updates during recording. The flag is cleared
        /// after the attempt, also when it threw; without a system the flag stays set and the
        /// request waits.
        /// </summary>
        private void cursorUpdateTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (_timerFlag)
                {
                    var transpc = Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem;
                    if (transpc != null && transpc.Status != null)
                        if (!transpc.IsRecording() || !cbStartCalculation.Checked)
                            try
                            {
                                StartCalculation();
                                _timerFlag = false;
                            }
                            catch (Exception ee)
                            {
                                _timerFlag = false;
                            }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void cBoxTrace_DropDown(object sender, EventArgs e)
        {
            // Rebuilds the entries each time the list opens so newly added waveforms appear.
            UpdateTraceList();
        }

        private void cBoxTrace_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changes while the list is open are ignored; a settled selection marks the
            // table for recalculation.
            if (cBoxTrace.DroppedDown)
                return;
            InvalidateAll();
        }

        private void cBoxPlot_SelectedIndexChanged(object sender, EventArgs e)
        {
            InvalidateAll();
        }

        /// <summary>
        /// System, error-status and hardware changes all land here and mark the table for
        /// recalculation.
        /// </summary>
        void TpcSystemHolder_OnTpcSystemChanged(object sender, EventArgs e)
        {
            InvalidateAll();
        }

        /// <summary>
        /// New device data marks the table for recalculation; the timer then holds it back while
        /// recording unless the start toggle is on.
        /// </summary>
        void TpcSystemHolder_OnNewDataAvailable(
            object sender, Solrilor.TransPC.Devices.Api2.NewDataAvailableEventArgs e)
        {
            InvalidateAll();
        }

        /// <summary>
        /// Only raises the pending flag; the work happens on the next timer tick, so a burst of
        /// cursor or data events within 200 ms collapses into one calculation.
        /// </summary>
        private void InvalidateAll()
        {
            _timerFlag = true;
        }

        /// <summary>
        /// Runs on a worker thread and writes _spectrum, _deltaFreq and _baseFreq, which the UI
        /// reads in UpdateTable after completion; when the min/max scan yields no indices it
        /// returns and the previous spectrum stays.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BGWorkerParameter par = e.Argument as BGWorkerParameter;
            double[] data = par.Data;
            double baseLine = par.BaseLine;
            double hysteresis = par.Hysteresis;

            long? min, max;
            // ScanMinMax gives the indices of the smallest and largest sample, not their values.
            Solrilor.SignalProcessing.Solrilor.SignalKernelFunctions.ScanMinMax(new Solrilor.SignalProcessing.VirtualArray.VirtualArray<double>(data), out min, out max);
            if (!min.HasValue || !max.HasValue)
                return;

            // A NaN baseline becomes the mid-range: min -1 and max 3 give 1. A NaN hysteresis
            // becomes a tenth of the range, 0.4 here, and a zero hysteresis is lifted to 1e-7.
            if (Double.IsNaN(baseLine))
                baseLine = (data[max.Value] - data[min.Value]) / 2 + data[min.Value];
            if (Double.IsNaN(hysteresis))
                hysteresis = (data[max.Value] - data[min.Value]) * 0.1;
            if (hysteresis == 0) hysteresis = 0.0000001;

            double sampleRate = _timeMetaData.SampleRateHertz;
            // The spectrum is taken of the samples less the baseline, so an offset larger than the
            // fundamental does not become the strongest bin (through the window's leakage).
            double[] sourceData = new double[data.Length];
            for (int i = 0; i < data.Length; i++)
                sourceData[i] = data[i] - baseLine;
            // Locking the shared FFT instance keeps this calculation from overlapping with any
            // other code that locks the same object.
            lock (EvroTo.NumericalLibrary.Signal.Fft.Default)
            {
                _spectrum = Solrilor.FFT.FFT.CalcSpectrum(sourceData, TFFTWeightingWindow.Hann, FFTAmplitudeScaling.Peak);
                // Bin width from the sample rate and the one-sided spectrum length: 10 kHz with
                // 513 amplitude bins gives 10000 / 1024 = 9.765625 Hz. The fundamental is the
                // strongest bin, e.g. bin 5 gives 48.828125 Hz, so a harmonic stronger than the
                // fundamental becomes the base frequency.
                _deltaFreq = sampleRate / ((_spectrum.Amplitude.Length - 1) * 2);
                _baseFreq = _spectrum.IndexOfMaxAmplitude * _deltaFreq;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the worker finishes: removes the overlay if one was shown,
        /// fills the grid, then marks the job done for IsCalculating.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_showCalculatingMsg)
            {
                _pBoxWorking.Dock = DockStyle.None;
                _pBoxWorking.SendToBack();
                this.Controls.Remove(_pBoxWorking);
                _showCalculatingMsg = false;
            }
            UpdateTable();
            _asyncJobDone = true;
        }

        /// <summary>
        /// Paints the captured control image, dims it with a grey of alpha 50 and centres
        /// 'Calculating...' in 24-point text over it.
        /// </summary>
        private void pBoxWorking_Paint(object sender, PaintEventArgs e)
        {
            RectangleF clipBounds = e.Graphics.VisibleClipBounds;
            e.Graphics.DrawImage(_bmpControl, 0, 0);
            Color interiorColor = Color.FromArgb(50, Color.Gray);
            using (SolidBrush interiorBrush = new SolidBrush(interiorColor))
                e.Graphics.FillRectangle(interiorBrush, clipBounds);
            using (Font font = new Font(this.Font.FontFamily, 24))
            {
                SizeF textSize = e.Graphics.MeasureString("Calculating...", font);
                float x = clipBounds.Left + clipBounds.Width / 2 - textSize.Width / 2;
                float y = clipBounds.Top + clipBounds.Height / 2 - textSize.Height / 2;
                e.Graphics.DrawString("Calculating...",
                    font, System.Drawing.Brushes.Blue, x, y);
            }
        }
        #endregion

        #region member variables
        /// <summary>
        /// Indices of the two cursors bounding the analysed range, 0 and 1 by default, and the
        /// number of harmonic rows, 21 by default.
        /// </summary>
        private int
            _cursor1 = 0, _cursor2 = 1,
            _numHarmonics = 21;

        private double _baseLine = Double.NaN, _hysteresis = Double.NaN; //NaN values are determined automatically from the data

        /// <summary>
        /// When false, numbers are formatted with the 'NoUnit' unit argument instead of the
        /// physical unit and Hz.
        /// </summary>
        private bool _IsShowingUnit = false;

        #endregion
        #region constants

        /// <summary>
        /// Interval in ms between checks of the pending-calculation flag.
        /// </summary>
        private const int _CursorDelay = 200;

        #endregion

        private Timer _updateTableTimer;
        private DependentWindowControl _depWinCtrl;

        /// <summary>
        /// Data source of cBoxTrace; ResetBindings after changes makes the combo box reread the
        /// entries and their texts.
        /// </summary>
        private System.ComponentModel.BindingList<WaveformItem> _waveformItems;
        private Bitmap _bmpControl;
        private PictureBox _pBoxWorking = new PictureBox();
        /// <summary>
        /// Written by the worker thread, read by UpdateTable and GetCellValue; Amplitude and Phase
        /// are indexed by the same bin numbers throughout this class.
        /// </summary>
        private AmplitudeAndPhase _spectrum;
        private TimeMetaData _timeMetaData;

        /// <summary>
        /// Records that the overlay is up and must be removed in the completion handler.
        /// </summary>
        private bool _showCalculatingMsg = false;
        private IExternDisplayElements _externDisplayElements;
        /// <summary>
        /// _timerFlag marks a pending recalculation; _asyncJobDone is false from the worker's start
        /// until its completion handler has filled the grid.
        /// </summary>
        private bool
            _timerFlag = false,
            _asyncJobDone = true;

        // Constructor ////////////////////////////////////////////////////
        public HarmonicsTable(IExternDisplayElements externDisplayElements)
        {
            // The controls must exist before the combo box binding and the start toggle's look are
            // set up.
            InitializeComponent();
            _waveformItems = new System.ComponentModel.BindingList<WaveformItem>();
            cBoxTrace.DataSource = _waveformItems;
            _externDisplayElements = externDisplayElements;
            CheckStateCheckbox();

            WaveformDisplay.WfmSlaveMode[] ms = new WaveformDisplay.WfmSlaveMode[1];
            // The dependent window control chooses the waveform display this table follows; its
            // change event rewires the cursor subscriptions.
            _depWinCtrl = new DependentWindowControl(this.ExternDisplayElements, ms, this);
            _depWinCtrl.Name = "depWinControl";
            _depWinCtrl.Dock = DockStyle.Fill;
            _depWinCtrl.WfmDisplayChanged += new EventHandler<WfmDisplayChangedEventArgs>(DependentWindowControl_OnWfmDisplayChanged);

            tableLayoutPanel1.SetColumnSpan(_depWinCtrl, 3);
            tableLayoutPanel2.Controls.Add(_depWinCtrl, 1, 0);

            _pBoxWorking.Paint += new PaintEventHandler(pBoxWorking_Paint);

            // Static device events keep a reference to this control, so Dispose removes each of
            // these handlers again.
            Solrilor.TransPC.Devices.TpcSystemHolder.TpcSystemChanged +=
                new EventHandler(TpcSystemHolder_OnTpcSystemChanged);
            Solrilor.TransPC.Devices.TpcSystemHolder.ErrorStatusChanged +=
                    new EventHandler<Solrilor.TransPC.Devices.Api2.ErrorStatusChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);
            Solrilor.TransPC.Devices.TpcSystemHolder.InstalledHardwareChanged +=
                    new EventHandler<Solrilor.TransPC.Devices.Api2.InstalledHardwareChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);
            Solrilor.TransPC.Devices.TpcSystemHolder.NewDataAvailable +=
                new EventHandler<Solrilor.TransPC.Devices.Api2.NewDataAvailableEventArgs>(TpcSystemHolder_OnNewDataAvailable);

            // The timer starts right away and polls _timerFlag on every tick.
            _updateTableTimer = new Timer();
            _updateTableTimer.Interval = _CursorDelay;
            _updateTableTimer.Enabled = true;
            _updateTableTimer.Tick += new EventHandler(cursorUpdateTimer_Tick);

            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);

            Solrilor.HdfFiles.Tpc5FileManager.FinishedAsynchronLoading +=
                new EventHandler(Tpc5FileManager_FinishedAsynchronLoading);

            // Initial rows show NaN until the first spectrum arrives.
            CreateRows();

            ReferenceManager.Instance.ReferenceChanged += new EventHandler<ReferenceEventArgs>(Instance_ReferenceChanged);
        }

        protected override void Dispose(bool disposing)
        {
            // Handlers are removed with new delegate instances, which works because delegates for
            // the same target and method compare equal.
            if (disposing)
            {
                Solrilor.TransPC.Devices.TpcSystemHolder.TpcSystemChanged -=
                    new EventHandler(TpcSystemHolder_OnTpcSystemChanged);
                Solrilor.TransPC.Devices.TpcSystemHolder.ErrorStatusChanged -=
                        new EventHandler<Solrilor.TransPC.Devices.Api2.ErrorStatusChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);
                Solrilor.TransPC.Devices.TpcSystemHolder.InstalledHardwareChanged -=
                        new EventHandler<Solrilor.TransPC.Devices.Api2.InstalledHardwareChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);
                Solrilor.TransPC.Devices.TpcSystemHolder.NewDataAvailable -=
                    new EventHandler<Solrilor.TransPC.Devices.Api2.NewDataAvailableEventArgs>(TpcSystemHolder_OnNewDataAvailable);

                Solrilor.HdfFiles.Tpc5FileManager.FinishedAsynchronLoading -=
                    new EventHandler(Tpc5FileManager_FinishedAsynchronLoading);

                if (_depWinCtrl.WfmDisplayInstance != null)
                {
                    _depWinCtrl.WfmDisplayInstance.CursorValueChanged -=
                        new EventHandler(WfmDisplayInstance_OnCursorValueChanged);
                    _depWinCtrl.WfmDisplayInstance.NumberOfCursorsChanged -=
                        new EventHandler(WfmDisplayInstance_OnNumberOfCursorsChanged);
                }

                ReferenceManager.Instance.ReferenceChanged -= Instance_ReferenceChanged;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns an index of a block with the most amount of data in this block,
        /// between two selected cursors.
        /// If a case somehow does not have any blocks - returns a 0 index value (not used during
        /// runtime)
        /// </summary>
        private int GetBestBlock(TpcWaveformBase waveform, double crs1, double crs2)
        {
            // A block lying wholly between the cursors wins at once; otherwise the block with the
            // largest overlap measure wins, and block 0 is the fallback when no block touches the
            // range. With dual data the loop starts at block 1, though 0 can still be returned as
            // the fallback.
            int blockContainsTotalBlockJustify = -1;
            int blockContainsMaxData = -1;
            double maximumDiff = -1;
            bool hasDualData = waveform.DataSource.HasDual();
            for (int blk = hasDualData ? 1 : 0; blk < waveform.DataSource.NrOfBlocks; blk++)
            {
                TimeMetaData meta = waveform.DataSource.TryGetTimeMetaData(blk);
                if (meta != null)
                {
                    double xOrigin, xIncrement;
                    _depWinCtrl.WfmDisplayInstance.MainDrawing.xAxis.GetXAxisScaling(meta, out xOrigin, out xIncrement);
                    double block1 = xOrigin;
                    double block2 = block1 + meta.BlockLength * xIncrement;

                    if (crs1 <= block1 && block2 <= crs2) //highest priority, the whole block lies between the cursors
                    {
                        blockContainsTotalBlockJustify = blk;
                        break;
                    }
                    else
                    {
                        double newDiff = -1;
                        // Overlap measure: a block from 0 to 10 with crs1 at 8 scores 2; if crs2
                        // also lies inside, say at 9, the second test replaces it with crs2 -
                        // block1 = 9.
                        if (block1 <= crs1 && crs1 <= block2)
                            newDiff = block2 - crs1;

                        if (block1 <= crs2 && crs2 <= block2)
                            newDiff = crs2 - block1;

                        if (newDiff > maximumDiff)
                        {
                            blockContainsMaxData = blk;
                            maximumDiff = newDiff;
                        }
                    }
                }
            }
            int bestBlock = 0; //result is an index of the first block by default, where we have at least some data
            if (blockContainsMaxData != -1)
                bestBlock = blockContainsMaxData;

            if (blockContainsTotalBlockJustify != -1)
                bestBlock = blockContainsTotalBlockJustify;
            return bestBlock;
        }

        #region imaging

        //export harmonics table to file
        private void btExport_Click(object sender, EventArgs e)
        {
            // Show file path dialog
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "TextFile (*.txt)|*.txt";

                if (!String.IsNullOrEmpty(_lastHarmonicTableSavePath))
                {
                    dlg.FileName = _lastHarmonicTableSavePath;
                }

                if (DialogResult.Cancel == dlg.ShowDialog())
                {
                    return;
                }

                _lastHarmonicTableSavePath = dlg.FileName;
            }

            // Write the table into the file
            try
            {
                // Writes all columns, hidden ones too, as produced by ExportCells; a failure is
                // reported in a message box with the full exception text.
                System.IO.File.WriteAllText(_lastHarmonicTableSavePath, ExportCells());
            }
            catch (Exception e2)
            {
                Solrilor.Utils.Win32.Dialog.MsgBox.Show(e2.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Changes appearance of the start button
        /// </summary>
        private void CheckStateCheckbox()
        {
            // Checked shows a red border and the refresh image; unchecked shows a green border,
            // the stop image and a light grey background.
            cbStartCalculation.FlatAppearance.BorderSize = 2;
            if (cbStartCalculation.Checked)
            {
                cbStartCalculation.FlatAppearance.BorderColor = Color.Red;
                cbStartCalculation.FlatAppearance.CheckedBackColor = Color.LightGray;
                cbStartCalculation.Image = ResScalarFunctions.arrow_circle_double;
            }
            else
            {
                this.cbStartCalculation.BackColor = Color.LightGray;
                cbStartCalculation.FlatAppearance.BorderColor = Color.ForestGreen;
                cbStartCalculation.Image = ResScalarFunctions.stop;
            }
        }

        /// <summary>
        /// Start Calculations button check change
        /// </summary>
        private void cbStartCalculation_CheckedChanged(object sender, EventArgs e)
        {
            CheckStateCheckbox();
        }

        /// <summary>
        /// Snapshot at the table's full on-screen size.
        /// </summary>
        public System.Drawing.Image GetSnapshot(bool useVector, int dpi)
        {
            SizeF size = CurrentSizeOnScreen;
            return GetSnapshot((int)size.Width, (int)size.Height, dpi, useVector);
        }

        public System.Drawing.Image GetSnapshot(int width, int height, int dpi, bool useVector)
        {
            ImageDrawingSurface drawSurface = new ImageDrawingSurface(width, height, useVector, this);
            GenericTableDrawingElement drawElem = new GenericTableDrawingElement(this);
            drawSurface.AddDrawing(drawElem);
            string FilePath = null;
            return drawSurface.RenderToImage(ref FilePath, dpi, Color.White, false);
        }

        public string Snapshot(string FilePath, int dpi, bool useVector)
        {
            SizeF size = CurrentSizeOnScreen;
            return Snapshot(FilePath, (int)size.Width, (int)size.Height, dpi, useVector);
        }

        public string Snapshot(string FilePath, int width, int height, int dpi, bool useVector)
        {
            // A negative width or height falls back to the full on-screen size; RenderToImage
            // receives FilePath by reference, and its value afterwards is returned.
            if (width < 0 || height < 0)
            {
                SizeF size = CurrentSizeOnScreen;
                width = (int)size.Width;
                height = (int)size.Height;
            }

            ImageDrawingSurface drawSurface = new ImageDrawingSurface(width, height, useVector, this);
            GenericTableDrawingElement drawElem = new GenericTableDrawingElement(this);
            drawSurface.AddDrawing(drawElem);

            drawSurface.RenderToImage(ref FilePath, dpi, Color.White, true);

            return FilePath;
        }

        /// <summary>
        /// Title of the tab page hosting this control, or empty when the parent is not such a tab
        /// control or has no page for it.
        /// </summary>
        public string Title
        {
            get
            {
                Crownwood.DotNetMagic.Controls.TabControl tc = Parent as Crownwood.DotNetMagic.Controls.TabControl;
                if (tc != null)
                {
                    Crownwood.DotNetMagic.Controls.TabPage tp = tc.TabPageFromControl(this);
                    if (tp != null)
                        return tp.Title;
                }
                return "";
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Builds the control layout: a read-only grid with no user-added rows and reorderable
        /// columns, the column-visibility and cell-style context menus, the worker's event wiring,
        /// and the start toggle checked by default.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HarmonicsTable));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.cBoxTrace = new System.Windows.Forms.ComboBox();
            this.dataTable = new System.Windows.Forms.DataGridView();
            this.colNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPercent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPeak = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMagnitude = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDB = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colFreq = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPhase = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ctxMenuColumnHeaders = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ctxMenuItemNr = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemPercent = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemPeak = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemMagnitude = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemDB = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemFrequency = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemPhase = new System.Windows.Forms.ToolStripMenuItem();
            this.label2 = new System.Windows.Forms.Label();
            this.lblBaseFreq1 = new System.Windows.Forms.Label();
            this.lblBaseFreq2 = new System.Windows.Forms.Label();
            this.btnOptions = new System.Windows.Forms.Button();
            this.lblOptions = new System.Windows.Forms.Label();
            this.bgWorker = new System.ComponentModel.BackgroundWorker();
            this.ctxMenuCells = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ctxMenuItemFont = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemBackColor = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemForeColor = new System.Windows.Forms.ToolStripMenuItem();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.btExport = new Solrilor.Controls.ButtonDpi();
            this.cbStartCalculation = new Solrilor.Controls.ButtonCheckboxDpi();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            this.ctxMenuColumnHeaders.SuspendLayout();
            this.ctxMenuCells.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // cBoxTrace
            // 
            resources.ApplyResources(this.cBoxTrace, "cBoxTrace");
            this.cBoxTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxTrace.FormattingEnabled = true;
            this.cBoxTrace.Name = "cBoxTrace";
            this.cBoxTrace.DropDown += new System.EventHandler(this.cBoxTrace_DropDown);
            this.cBoxTrace.SelectedIndexChanged += new System.EventHandler(this.cBoxTrace_SelectedIndexChanged);
            // 
            // dataTable
            // 
            this.dataTable.AllowUserToAddRows = false;
            this.dataTable.AllowUserToOrderColumns = true;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((byte)(235)), ((byte)(255)), ((byte)(255)));
            this.dataTable.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle2;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataTable.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colNumber,
            this.colPercent,
            this.colPeak,
            this.colMagnitude,
            this.colDB,
            this.colFreq,
            this.colPhase});
            this.tableLayoutPanel2.SetColumnSpan(this.dataTable, 4);
            this.dataTable.ContextMenuStrip = this.ctxMenuColumnHeaders;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataTable.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.dataTable, "dataTable");
            this.dataTable.EnableHeadersVisualStyles = false;
            this.dataTable.GridColor = System.Drawing.SystemColors.ControlDarkDark;
            this.dataTable.Name = "dataTable";
            this.dataTable.ReadOnly = true;
            this.dataTable.RowHeadersVisible = false;
            // 
            // colNumber
            // 
            this.colNumber.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.colNumber, "colNumber");
            this.colNumber.Name = "colNumber";
            this.colNumber.ReadOnly = true;
            this.colNumber.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colPercent
            // 
            this.colPercent.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.colPercent, "colPercent");
            this.colPercent.Name = "colPercent";
            this.colPercent.ReadOnly = true;
            this.colPercent.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colPeak
            // 
            resources.ApplyResources(this.colPeak, "colPeak");
            this.colPeak.Name = "colPeak";
            this.colPeak.ReadOnly = true;
            this.colPeak.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colMagnitude
            // 
            this.colMagnitude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.colMagnitude, "colMagnitude");
            this.colMagnitude.Name = "colMagnitude";
            this.colMagnitude.ReadOnly = true;
            this.colMagnitude.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colDB
            // 
            this.colDB.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.colDB, "colDB");
            this.colDB.Name = "colDB";
            this.colDB.ReadOnly = true;
            this.colDB.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colFreq
            // 
            this.colFreq.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.colFreq, "colFreq");
            this.colFreq.Name = "colFreq";
            this.colFreq.ReadOnly = true;
            this.colFreq.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // colPhase
            // 
            this.colPhase.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.colPhase, "colPhase");
            this.colPhase.Name = "colPhase";
            this.colPhase.ReadOnly = true;
            this.colPhase.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ctxMenuColumnHeaders
            // 
            this.ctxMenuColumnHeaders.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMenuItemNr,
            this.ctxMenuItemPercent,
            this.ctxMenuItemPeak,
            this.ctxMenuItemMagnitude,
            this.ctxMenuItemDB,
            this.ctxMenuItemFrequency,
            this.ctxMenuItemPhase});
            this.ctxMenuColumnHeaders.Name = "ctxMenuColumnHeaders";
            resources.ApplyResources(this.ctxMenuColumnHeaders, "ctxMenuColumnHeaders");
            this.ctxMenuColumnHeaders.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenuColumnHeaders_Opening);
            // 
            // ctxMenuItemNr
            // 
            this.ctxMenuItemNr.Name = "ctxMenuItemNr";
            resources.ApplyResources(this.ctxMenuItemNr, "ctxMenuItemNr");
            this.ctxMenuItemNr.Click += new System.EventHandler(this.ctxMenuItemNr_Click);
            // 
            // ctxMenuItemPercent
            // 
            this.ctxMenuItemPercent.Name = "ctxMenuItemPercent";
            resources.ApplyResources(this.ctxMenuItemPercent, "ctxMenuItemPercent");
            this.ctxMenuItemPercent.Click += new System.EventHandler(this.ctxMenuItemPercent_Click);
            // 
            // ctxMenuItemPeak
            // 
            this.ctxMenuItemPeak.Name = "ctxMenuItemPeak";
            resources.ApplyResources(this.ctxMenuItemPeak, "ctxMenuItemPeak");
            this.ctxMenuItemPeak.Click += new System.EventHandler(this.peakToolStripMenuItem_Click);
            // 
            // ctxMenuItemMagnitude
            // 
            this.ctxMenuItemMagnitude.Name = "ctxMenuItemMagnitude";
            resources.ApplyResources(this.ctxMenuItemMagnitude, "ctxMenuItemMagnitude");
            this.ctxMenuItemMagnitude.Click += new System.EventHandler(this.ctxMenuItemMagnitude_Click);
            // 
            // ctxMenuItemDB
            // 
            this.ctxMenuItemDB.Name = "ctxMenuItemDB";
            resources.ApplyResources(this.ctxMenuItemDB, "ctxMenuItemDB");
            this.ctxMenuItemDB.Click += new System.EventHandler(this.ctxMenuItemDB_Click);
            // 
            // ctxMenuItemFrequency
            // 
            this.ctxMenuItemFrequency.Name = "ctxMenuItemFrequency";
            resources.ApplyResources(this.ctxMenuItemFrequency, "ctxMenuItemFrequency");
            this.ctxMenuItemFrequency.Click += new System.EventHandler(this.ctxMenuItemFrequency_Click);
            // 
            // ctxMenuItemPhase
            // 
            this.ctxMenuItemPhase.Name = "ctxMenuItemPhase";
            resources.ApplyResources(this.ctxMenuItemPhase, "ctxMenuItemPhase");
            this.ctxMenuItemPhase.Click += new System.EventHandler(this.ctxMenuItemPhase_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lblBaseFreq1
            // 
            resources.ApplyResources(this.lblBaseFreq1, "lblBaseFreq1");
            this.lblBaseFreq1.Name = "lblBaseFreq1";
            // 
            // lblBaseFreq2
            // 
            resources.ApplyResources(this.lblBaseFreq2, "lblBaseFreq2");
            this.lblBaseFreq2.Name = "lblBaseFreq2";
            // 
            // btnOptions
            // 
            resources.ApplyResources(this.btnOptions, "btnOptions");
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.UseVisualStyleBackColor = true;
            this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
            // 
            // lblOptions
            // 
            resources.ApplyResources(this.lblOptions, "lblOptions");
            this.lblOptions.AutoEllipsis = true;
            this.lblOptions.Name = "lblOptions";
            // 
            // bgWorker
            // 
            this.bgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorker_DoWork);
            this.bgWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgWorker_RunWorkerCompleted);
            // 
            // ctxMenuCells
            // 
            this.ctxMenuCells.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMenuItemFont,
            this.ctxMenuItemBackColor,
            this.ctxMenuItemForeColor});
            this.ctxMenuCells.Name = "ctxMenuCells";
            resources.ApplyResources(this.ctxMenuCells, "ctxMenuCells");
            // 
            // ctxMenuItemFont
            // 
            this.ctxMenuItemFont.Name = "ctxMenuItemFont";
            resources.ApplyResources(this.ctxMenuItemFont, "ctxMenuItemFont");
            this.ctxMenuItemFont.Click += new System.EventHandler(this.ctxMenuItemFont_Click);
            // 
            // ctxMenuItemBackColor
            // 
            this.ctxMenuItemBackColor.Name = "ctxMenuItemBackColor";
            resources.ApplyResources(this.ctxMenuItemBackColor, "ctxMenuItemBackColor");
            this.ctxMenuItemBackColor.Click += new System.EventHandler(this.ctxMenuItemBackColor_Click);
            // 
            // ctxMenuItemForeColor
            // 
            this.ctxMenuItemForeColor.Name = "ctxMenuItemForeColor";
            resources.ApplyResources(this.ctxMenuItemForeColor, "ctxMenuItemForeColor");
            this.ctxMenuItemForeColor.Click += new System.EventHandler(this.ctxMenuItemForeColor_Click);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.dataTable, 0, 3);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel4, 2, 1);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel5, 0, 2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel2.SetColumnSpan(this.tableLayoutPanel1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cBoxTrace, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.btExport, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.cbStartCalculation, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // btExport
            // 
            resources.ApplyResources(this.btExport, "btExport");
            this.btExport.Image = global::Solrilor.ScalarTables.ResScalarFunctions.SaveScalar;
            this.btExport.Name = "btExport";
            this.toolTip1.SetToolTip(this.btExport, resources.GetString("btExport.ToolTip"));
            this.btExport.Click += new System.EventHandler(this.btExport_Click);
            // 
            // cbStartCalculation
            // 
            resources.ApplyResources(this.cbStartCalculation, "cbStartCalculation");
            this.cbStartCalculation.Appearance = System.Windows.Forms.Appearance.Button;
            this.cbStartCalculation.Checked = true;
            this.cbStartCalculation.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbStartCalculation.Image = global::Solrilor.ScalarTables.ResScalarFunctions.arrow_circle_double;
            this.cbStartCalculation.Name = "cbStartCalculation";
            this.cbStartCalculation.CheckedChanged += new System.EventHandler(this.cbStartCalculation_CheckedChanged);
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel2.SetColumnSpan(this.tableLayoutPanel4, 2);
            this.tableLayoutPanel4.Controls.Add(this.lblOptions, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.btnOptions, 1, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel2.SetColumnSpan(this.tableLayoutPanel5, 4);
            this.tableLayoutPanel5.Controls.Add(this.lblBaseFreq1, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.lblBaseFreq2, 1, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // HarmonicsTable
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Name = "HarmonicsTable";
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            this.ctxMenuColumnHeaders.ResumeLayout(false);
            this.ctxMenuCells.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private ComboBox cBoxTrace;
        private DataGridView dataTable;
        private Label label2;
        private Label lblBaseFreq1;
        private Label lblBaseFreq2;
        private System.Windows.Forms.Button btnOptions;
        private Label lblOptions;


        #endregion

        private void btnOptions_Click(object sender, EventArgs e)
        {
            using (HarmonicsTableOptions dlg = new HarmonicsTableOptions())
            {
                // The dialog gets the cursor count as added cursors plus two, or 2 without a
                // display.
                dlg.NumCursors = _depWinCtrl.WfmDisplayInstance != null ?
                    _depWinCtrl.WfmDisplayInstance.GetNumAddCrs() + 2 : 2;
                dlg.Cursor1 = _cursor1;
                dlg.Cursor2 = _cursor2;
                dlg.BaseLine = _baseLine;
                dlg.Hysteresis = _hysteresis;
                dlg.NumHarmonics = _numHarmonics;
                dlg.NumberFormatPeak = _numberFormatPeak;
                dlg.NumberFormatMagnitude = _numberFormatMagnitude;
                dlg.NumberFormatFrequency = _numberFormatFrequency;
                dlg.NumberFormatPhase = _numberFormatPhase;
                dlg.NumPeakDigits = _numPeakDigits;
                dlg.NumMagnitudeDigits = _numMagnitudeDigits;
                dlg.NumDeciBellDigits = _numDeciBellDigits;
                dlg.NumFrequencyDigits = _numFrequencyDigits;
                dlg.NumPhaseDigits = _numPhaseDigits;
                dlg.IsShowingUnit = _IsShowingUnit;
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    // Only cursor, baseline or hysteresis changes need new samples; otherwise
                    // UpdateTable reformats the existing spectrum. NaN never equals NaN, so an
                    // automatic baseline or hysteresis always counts as changed here.
                    bool invalidateAll =
                           _cursor1 != dlg.Cursor1
                        || _cursor2 != dlg.Cursor2
                        || _baseLine != dlg.BaseLine
                        || _hysteresis != dlg.Hysteresis;
                    _cursor1 = dlg.Cursor1;
                    _cursor2 = dlg.Cursor2;
                    _baseLine = dlg.BaseLine;
                    _hysteresis = dlg.Hysteresis;
                    _numHarmonics = dlg.NumHarmonics;
                    _numberFormatPeak = dlg.NumberFormatPeak;
                    _numberFormatMagnitude = dlg.NumberFormatMagnitude;
                    _numberFormatFrequency = dlg.NumberFormatFrequency;
                    _numberFormatPhase = dlg.NumberFormatPhase;
                    _numPeakDigits = dlg.NumPeakDigits;
                    _numMagnitudeDigits = dlg.NumMagnitudeDigits;
                    _numDeciBellDigits = dlg.NumDeciBellDigits;
                    _numFrequencyDigits = dlg.NumFrequencyDigits;
                    _numPhaseDigits = dlg.NumPhaseDigits;
                    _IsShowingUnit = dlg.IsShowingUnit;
                    // Rows are rebuilt first so a changed harmonic count is in place before the
                    // grid is refilled.
                    CreateRows();
                    if (invalidateAll)
                        InvalidateAll();
                    else UpdateTable();
                }
            }

        }

        private ContextMenuStrip ctxMenuColumnHeaders;
        private ToolStripMenuItem ctxMenuItemNr;
        private ToolStripMenuItem ctxMenuItemMagnitude;
        private ToolStripMenuItem ctxMenuItemPercent;
        private ToolStripMenuItem ctxMenuItemDB;
        private ToolStripMenuItem ctxMenuItemFrequency;
        private System.ComponentModel.BackgroundWorker bgWorker;
        private ContextMenuStrip ctxMenuCells;
        private ToolStripMenuItem ctxMenuItemFont;
        private ToolStripMenuItem ctxMenuItemBackColor;
        private ToolStripMenuItem ctxMenuItemForeColor;
        private Solrilor.Controls.ButtonDpi btExport;
        private ToolStripMenuItem ctxMenuItemPeak;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel3;
        private TableLayoutPanel tableLayoutPanel4;
        private Solrilor.Controls.ButtonCheckboxDpi cbStartCalculation;
        private TableLayoutPanel tableLayoutPanel5;
        private ToolTip toolTip1;
        private DataGridViewTextBoxColumn colNumber;
        private DataGridViewTextBoxColumn colPercent;
        private DataGridViewTextBoxColumn colPeak;
        private DataGridViewTextBoxColumn colMagnitude;
        private DataGridViewTextBoxColumn colDB;
        private DataGridViewTextBoxColumn colFreq;
        private DataGridViewTextBoxColumn colPhase;
        private ToolStripMenuItem ctxMenuItemPhase;
    }
}
