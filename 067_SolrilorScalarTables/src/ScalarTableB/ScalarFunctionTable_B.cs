/*
 * A WinForms control that shows scalar results computed from the waveforms of a linked waveform
 * display, with one CellData in _cellData per entry. In vertical layout each entry is a name/value
 * row; in horizontal layout names and values are two rows of columns. Both layouts end with a "+"
 * cell that adds a new function. UI and system events only set a dirty flag through InvalidateAll,
 * and a 100 ms timer turns that flag into StartCalculations, which runs every function on a
 * background job over a copy of the list. When the job completes, RefreshValues writes fresh grid
 * cells. UpdateTable rebuilds the whole grid from _cellData after any structural or style change,
 * and grid positions map back to list indices by row (vertical) or column (horizontal). The same
 * list feeds the value lookups, text export, page save/restore and DrawOn, while the static
 * ExternScalarTableElements holds settings shared by every instance.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.DataSources;
using Solrilor.Experiment;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.MainDrawings;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.HdfFiles.FileTypes;
using Solrilor.Interfaces.Gdi;
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.ScalarTables.Common;
using Solrilor.ScalarTables.ScalarTableA;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.ScalarTables.ScalarTableB
{
    public class ScalarFunctionTable_B : UserControl, IGenericScalarTable, IControlDrawing, ISnapshot
    {
        /// <summary>
        /// Cursor positions stored by the last cursor event that actually changed something; the
        /// next event compares against them element by element, so a repeated event with unchanged
        /// positions does not trigger a recalculation.
        /// </summary>
        private double[] _previousCursorPos;
        /// <summary>
        /// False from the moment StartCalculations launches a job until a job ends without a queued
        /// rerun; IsCalculating reads it to report whether results are still outstanding.
        /// </summary>
        private bool _asyncCalcDone = true;
        /// <summary>
        /// Dirty flag set by InvalidateAll and consumed by invalidateTimer_Tick. Many events
        /// arriving within one 100 ms interval therefore cost only one calculation start.
        /// </summary>
        private bool _invalidateTimerFlag;
        /// <summary>
        /// Set when a calculation is requested while a job is still running; CalcJobAborted sees it
        /// and starts a fresh run instead of marking the calculation as done.
        /// </summary>
        private bool _pendingJobFlag;
        private int _contextMenuCol;
        private int _contextMenuRow;
        /// <summary>
        /// List index of the cell last clicked or edited: the grid row in vertical layout, the grid
        /// column in horizontal layout. It equals _cellData.Count when the "+" cell was clicked,
        /// which is why the menu handlers compare it with the count.
        /// </summary>
        private int _contextMenuFunctionIndex;
        private bool _vertical;
        /// <summary>
        /// Path chosen in the last export dialog, offered as the default file name the next time so
        /// repeated exports go to the same file.
        /// </summary>
        private string _lastSFTableSavePath;
        /// <summary>
        /// The display this table is currently subscribed to. It is swapped in
        /// DependentWindowControl_OnWfmDisplayChanged and its four subscriptions are removed again
        /// in Dispose.
        /// </summary>
        private WaveformDisplay _wfmInst;
        private System.Windows.Forms.Timer _invalidateTimer;
        /// <summary>
        /// The running calculation job, or null when idle. While it is non-null, a new request
        /// aborts it and queues a rerun instead of starting a second job.
        /// </summary>
        private IAsyncJob _pendingJob;
        /// <summary>
        /// Selection saved as Point(row, column) so it can be reapplied after UpdateTable has
        /// replaced every grid cell.
        /// </summary>
        private List<Point> _selectedCells;
        /// <summary>
        /// Static, so one value is shared by every table instance; each constructor call and each
        /// SetMainform call overwrites it with the latest argument.
        /// </summary>
        private static IExternScalarTableElements _ExternScalarTableElements;

        private IContainer components;

        private ContextMenuStrip ctxMenuFunction;
        private ToolStripMenuItem ctxMenuItemFunction;
        private ToolStripMenuItem ctxMenuItemDelete;
        private ToolStripMenuItem ctxMenuItemMoveLeft;
        private ToolStripMenuItem ctxMenuItemMoveRight;
        private ContextMenuStrip ctxMenuCellValue;
        private ToolStripMenuItem ctxMenuItemFont;
        private ToolStripMenuItem ctxMenuItemBackColor;
        private ToolStripMenuItem ctxMenuItemFontColor;
        private ToolStripMenuItem ctxMenuItemCopy;
        private ToolStripSeparator ctxMenuFunctionSeparator1;
        private ToolStripSeparator ctxMenuFunctionSeparator2;
        private ToolStripMenuItem ctxMenuItemShowCursor;
        private ToolStripMenuItem ctxMenuItemShowUnit;
        private ToolStripMenuItem ctxMenuItemAddEmptyLine;
        private ToolStripMenuItem ctxMenuItemShowBNCSource;
        private ToolStripMenuItem ctxMenuItemMoveUp;
        private ToolStripMenuItem ctxMenuItemMoveDown;
        private ToolStripSeparator ctxMenuFunctionSeparator3;
        private ToolStripMenuItem ctxMenuFunctionItemHorizontal;
        private ToolStripMenuItem ctxMenuFunctionItemVertical;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem ctxMenuValueItemHorizontal;
        private ToolStripMenuItem ctxMenuValueItemVertical;
        private ToolStripMenuItem ctxMenuItemShowFileName;
        private ToolStripMenuItem ctxMenuFunctionItemHeaderFont;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem ctxMenuFunctionItemConditionalBackColor;
        private ToolStripMenuItem ctxMenuCellItemConditionalBackColor;
        private ButtonCheckboxDpi chkDisableUpdateOnRecordingActive;
        private System.Windows.Forms.DataGridView dataTable;
        private System.Windows.Forms.DataGridViewTextBoxColumn colFunction;
        private System.Windows.Forms.TableLayoutPanel tbLayout;
        private ButtonDpi btSaveScalar;
        private ToolStripMenuItem renameCellToolStripMenuItem;
        private ToolStripMenuItem ctxMenuItemShowRenamedCell;
        /// <summary>
        /// Pixel widths of the name and value columns in vertical layout.
        /// dataTable_ColumnWidthChanged keeps them up to date, and they are saved and restored with
        /// the page description.
        /// </summary>
        private int[] _verticalColWidths = { 100, 100 };
        /// <summary>
        /// Pixel heights of the name row (index 0) and the value row (index 1) in horizontal
        /// layout; the font handlers and dataTable_RowHeightChanged write them.
        /// </summary>
        private int[] _horizontalRowHeigths = { 20, 20 };
        /// <summary>
        /// The model behind the grid: entry i is shown in grid row i (vertical) or grid column i
        /// (horizontal). An entry whose Function is null is an empty spacer and gets empty cells.
        /// </summary>
        private List<CellData> _cellData = new List<CellData>();
        private DependentWindowControl dependentWindowControl;

        /// <summary>
        /// SetMainform runs before anything builds cells, because GetDataGridViewCells and
        /// SelectScalarFunction read the shared elements. CheckStateCheckbox and the VerticalLayout
        /// setter already touch the grid, so they follow InitializeComponent. Every event
        /// subscription made here is removed again in Dispose.
        /// </summary>
        public ScalarFunctionTable_B(bool vertical, IExternDisplayElements externDisplayElements, IExternScalarTableElements externScalarTableElements)
        {
            InitializeComponent();
            ApplicationVersion.Instance.ApplicationVersionTypeChanged += new EventHandler<ApplicationEventArgs>(Instance_ApplicationVersionTypeChanged);

            SetMainform(externScalarTableElements);

            CheckStateCheckbox();

            VerticalLayout = vertical;

            // The linked display may be in normal, zoom or FFT mode. Its WfmDisplayChanged event,
            // wired in InitializeComponent, moves the cursor and data subscriptions to whichever
            // display is linked.
            dependentWindowControl.Initialize(externDisplayElements, new WaveformDisplay.WfmSlaveMode[] { WaveformDisplay.WfmSlaveMode.Normal, WaveformDisplay.WfmSlaveMode.Zoom, WaveformDisplay.WfmSlaveMode.FFT }, this);
            // A Windows Forms timer ticks on the UI thread, so the tick can call StartCalculations
            // and touch the grid directly. It is disposed in Dispose.
            _invalidateTimer = new System.Windows.Forms.Timer();
            _invalidateTimer.Interval = 100;
            _invalidateTimer.Tick += new EventHandler(invalidateTimer_Tick);
            _invalidateTimer.Start();

            // All hardware-system events below only mark the table dirty, except the empty
            // measurement-started handler; the real work waits for the next timer tick.
            TpcSystemHolder.TpcSystemChanged += new EventHandler(TpcSystemHolder_OnTpcSystemChanged);
            TpcSystemHolder.ErrorStatusChanged += new EventHandler<ErrorStatusChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);
            TpcSystemHolder.InstalledHardwareChanged += new EventHandler<InstalledHardwareChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);
            TpcSystemHolder.NewMeasurementStarted += new EventHandler<NewMeasurementStartedEventArgs>(TpcSystemHolder_OnNewMeasurementStarted);
            TpcSystemHolder.NewDataAvailable += new EventHandler<NewDataAvailableEventArgs>(TpcSystemHolder_OnNewDataAvailable);
            TpcSystemHolder.RecordingStatusChanged += new EventHandler<RecordingStatusChangedEventArgs>(TpcSystemHolder_RecordingStatusChanged);

            ToolTip btSaveScalarTT = new ToolTip();
            btSaveScalarTT.SetToolTip(this.btSaveScalar, ResScalarFunctions.SaveScalarTable);

            // Rebuilds the grid once the display is linked, so even an empty table shows its "+"
            // cell.
            UpdateTable();

            this.Font = new Font("Microsoft Sans Serif", 8.25F);
            dataTable.CellEndEdit += dataTable_CellEndEdit;

            // Avoid drawing artefacts during column resize and solid bk for selected cells
            typeof(DataGridView).InvokeMember(
                        "DoubleBuffered",
                        System.Reflection.BindingFlags.NonPublic |
                        System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.SetProperty,
                        null, dataTable, new object[] { true });

            // Finished asynchronous file loading marks the table dirty; reference changes rewrite
            // trace descriptions in ReplaceReference, which also ends by marking the table dirty.
            Tpc5FileManager.FinishedAsynchronLoading += new EventHandler(Tpc5FileManager_FinishedAsynchronLoading);
            ReferenceManager.Instance.ReferenceChanged += new EventHandler<ReferenceEventArgs>(Instance_ReferenceChanged);
        }

        /// <summary>
        /// Returns the live list itself, so a caller that edits it must follow up with UpdateTable
        /// and a recalculation for the grid to match.
        /// </summary>
        public List<CellData> TableCellData
        {
            get
            {
                return _cellData;
            }
        }

        /// <summary>
        /// Only a switch to the FREE version is handled. Functions not enabled there are dropped
        /// together with their marker points, and the table is rebuilt and recalculated. Example:
        /// if entries 1 and 3 are disallowed, they are removed in the order 3 then 1, so removing 3
        /// does not shift index 1.
        /// </summary>
        private void Instance_ApplicationVersionTypeChanged(object sender, ApplicationEventArgs e)
        {
            if (e.VersionType == ApplicationVersionType.FREE)
            {
                // This is a bit tricky, we have to remove function cell data for the free version. But this function should not be executed when the list is enumerated and so we
                // have to remove the function cell data after the enumeration is finished.
                List<int> removeCDs = new List<int>();
                for (int i = 0; i < _cellData.Count; i++)
                {
                    if (_cellData[i].Function != null && !ScalarFunctionDescription.IsFunctionEnabled(_cellData[i].Function.ID))
                    {
                        removeCDs.Add(i);
                    }
                }

                // remove the cell data that is not allowed for demo, last index first
                removeCDs.Reverse();
                foreach (int ind in removeCDs)
                {
                    CellData cd = _cellData[ind];
                    ClearMarkerPoints(cd);
                    _cellData.RemoveAt(ind);
                }

                // update the table and make all calculations
                UpdateTable();
                StartCalculations();
            }
        }

        private void Tpc5FileManager_FinishedAsynchronLoading(object sender, EventArgs e)
        {
            InvalidateAll();
        }

        private void externScalarTableElements_UpdateScalarTable(object sender, EventArgs e)
        {
            StartCalculations();
        }

        /// <summary>
        /// Setting the layout leaves only the context-menu items that switch to the other layout
        /// visible. It then rebuilds the grid, because the roles of rows and columns swap between
        /// the two layouts.
        /// </summary>
        public bool VerticalLayout
        {
            get
            {
                return _vertical;
            }
            set
            {
                _vertical = value;
                ctxMenuValueItemHorizontal.Visible = value;
                ctxMenuValueItemVertical.Visible = !value;
                ctxMenuFunctionItemHorizontal.Visible = value;
                ctxMenuFunctionItemVertical.Visible = !value;
                UpdateTable();
            }
        }

        /// <summary>
        /// Flag to mark calculations to be pending.
        /// </summary>
        public bool IsCalculating
        {
            // While recording with the checkbox unchecked, the table reports busy the whole time.
            // With the checkbox checked, only a running or queued job counts as busy. When not
            // recording, a pending dirty flag also counts, because the timer will start a job on
            // its next tick.
            get
            {
                var tpcSystem = TpcSystemHolder.TheTpcSystem;
                if (tpcSystem != null && tpcSystem.IsRecording())
                {
                    return chkDisableUpdateOnRecordingActive.Checked == false || (_asyncCalcDone == false || _pendingJobFlag == true);
                }
                else
                {
                    return _asyncCalcDone == false || _invalidateTimerFlag == true || _pendingJobFlag == true;

                }
            }
        }

        /// <summary>
        /// Exports the grid text to a file. Cancelling the dialog leaves the stored path untouched,
        /// and any error from building or writing the text is shown in a message box instead of
        /// being thrown.
        /// </summary>
        private void btSaveScalar_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog sd = new SaveFileDialog())
            {
                sd.Filter = "TextFile (*.txt)|*.txt";
                if (!string.IsNullOrEmpty(_lastSFTableSavePath))
                {
                    sd.FileName = _lastSFTableSavePath;
                }

                if (DialogResult.Cancel == sd.ShowDialog())
                {
                    return;
                }

                _lastSFTableSavePath = sd.FileName;
            }

            try
            {
                var exportString = ExportCells();
                System.IO.File.WriteAllText(_lastSFTableSavePath, exportString);
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// The display's invalidate event rebuilds the grid, restarts the calculations and forces a
        /// repaint so the new background colours appear at once.
        /// </summary>
        private void dependentWindowControl_RulerFromDisplayChanged(object sender, EventArgs e)
        {
            UpdateTable();
            StartCalculations();
            dataTable.Invalidate();
        }

        /// <summary>
        /// Rebuilds and repaints the grid from the results already stored in the functions, without
        /// starting a calculation.
        /// </summary>
        public void InvalidateDataGridView()
        {
            UpdateTable();
            dataTable.Invalidate();
        }

        /// <summary>
        /// Restarts async calculation and update of the table.
        /// </summary>
        public void UpdateValues()
        {
            UpdateTable();
            StartCalculations();
            dataTable.Invalidate(); // back ground color 
        }

        /// <summary>
        /// Styles the toggle: when checked, a red border and the circle-arrow image; when
        /// unchecked, a green border and the stop image. It then marks the table dirty, so the
        /// timer applies the new recording rule on its next tick.
        /// </summary>
        private void CheckStateCheckbox()
        {
            chkDisableUpdateOnRecordingActive.FlatAppearance.BorderSize = 2;
            if (chkDisableUpdateOnRecordingActive.Checked)
            {
                chkDisableUpdateOnRecordingActive.FlatAppearance.BorderColor = Color.Red;
                chkDisableUpdateOnRecordingActive.FlatAppearance.CheckedBackColor = Color.LightGray;
                chkDisableUpdateOnRecordingActive.Image = ResScalarFunctions.arrow_circle_double;
            }
            else
            {
                chkDisableUpdateOnRecordingActive.BackColor = Color.LightGray;
                chkDisableUpdateOnRecordingActive.FlatAppearance.BorderColor = Color.Green;
                chkDisableUpdateOnRecordingActive.Image = ResScalarFunctions.stop;
            }

            InvalidateAll();
        }

        /// <summary>
        /// Compares the cursor parameters of the function with the given cursor names.
        /// </summary>
        /// <returns>true, if parameters are equal</returns>
        private bool CompareParameters(ScalarFunction function, string[] cursors)
        {
            var parameters = function.Parameters;
            if (function.IsCursorFunction)
            {
                for (int i = 0; i < parameters.Count; i++)
                {
                    if (parameters.Count == cursors.Length)
                    {
                        if (!parameters[i].Value.Equals(cursors[i].ToCharArray()[0] - 65))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                // Only positions 0 and 1 are checked here; a third letter passes without
                // comparison.
                for (int i = 0; i < cursors.Length; i++)
                {
                    var stringCrs = cursors[i];
                    var crs = stringCrs.ToCharArray()[0] - 65;
                    if (i == 0)
                    {
                        if (function.Cursor1 != crs)
                        {
                            return false;
                        }
                    }
                    else if (i == 1)
                    {
                        if (function.Cursor2 != crs)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// traceName has the form "&lt;hardware&gt;" or "&lt;hardware&gt;_&lt;scaling&gt;". The
        /// scaling part is only compared for FFT traces. When no cell matches, the result
        /// is 0.0, which cannot be told apart from a real zero result.
        /// </summary>
        public double GetScalarValueDouble(string traceName, SFuncID scalarID, string cursorParameters)
        {
            foreach (var item in _cellData)
            {
                if (item.Function != null && item.Function.ID == scalarID)
                {
                    var wfmDesc = item.Function.TraceParameter.TraceDescription.TraceDesc;

                    string[] cursors = new string[0];
                    if (!string.IsNullOrEmpty(cursorParameters))
                    {
                        // Cursor parameters use the same separator as the trace name, so "A_B"
                        // becomes ["A","B"].
                        cursors = cursorParameters.Split('_');
                    }

                    // A name without '_' is taken whole as the hardware part, and the scaling
                    // stays empty, which only an FFT trace with an empty scaling text would match.
                    var traceNameSplit = traceName.Split('_');
                    ScalarFunctionTable_A.HardwareDescription hardware;
                    string ampScale = "";
                    if (traceNameSplit.Length == 1)
                    {
                        hardware = new ScalarFunctionTable_A.HardwareDescription(traceName);
                    }
                    else
                    {
                        hardware = new ScalarFunctionTable_A.HardwareDescription(traceNameSplit[0]);
                        ampScale = traceNameSplit[1];
                    }

                    if (wfmDesc != null && wfmDesc.WaveformType == WaveformType.FFT)
                    {
                        // An FFT cell that does not match skips the cursor check and
                        // moves on to the next cell.
                        if ((wfmDesc.DeviceIndex != hardware.DeviceAddress || wfmDesc.BoardAddr != hardware.BoardAddress || wfmDesc.ChannelIndex != hardware.InputAddress || !wfmDesc.AmplitudeScaling.ToString().Equals(ampScale)))
                        {
                            continue;
                        }
                        else
                        {
                            return item.Function.Result.DoubleValue;
                        }
                    }

                    if (wfmDesc != null && wfmDesc.WaveformType == WaveformType.YT)
                    {
                        if (wfmDesc.DeviceIndex == hardware.DeviceAddress
                         && wfmDesc.BoardAddr == hardware.BoardAddress
                         && wfmDesc.Input == hardware.InputAddress
                         && CompareParameters(item.Function, cursors))
                        {
                            return item.Function.Result.DoubleValue;
                        }
                    }
                }
            }
            return 0.0;
        }

        /// <summary>
        /// Same matching as GetScalarValueDouble, except that only FFT and YT traces are
        /// considered here. The unit is appended only when the cell shows units and the unit is not
        /// empty. No match gives an empty string.
        /// </summary>
        public string GetScalarValueString(string traceName, SFuncID scalarID, string cursorParameters)
        {
            foreach (var item in _cellData)
            {
                if (item.Function != null && item.Function.ID == scalarID)
                {
                    var wfmDesc = item.Function.TraceParameter.TraceDescription.TraceDesc;

                    string[] cursors = new string[0];
                    if (!string.IsNullOrEmpty(cursorParameters))
                    {
                        cursors = cursorParameters.Split('_');
                    }

                    var traceNameSplit = traceName.Split('_');
                    ScalarFunctionTable_A.HardwareDescription hardware;
                    string ampScale = "";
                    if (traceNameSplit.Length == 1)
                    {
                        hardware = new ScalarFunctionTable_A.HardwareDescription(traceName);
                    }
                    else
                    {
                        hardware = new ScalarFunctionTable_A.HardwareDescription(traceNameSplit[0]);
                        ampScale = traceNameSplit[1];
                    }


                    if (wfmDesc != null && wfmDesc.WaveformType == WaveformType.FFT)
                    {
                        if ((wfmDesc.DeviceIndex != hardware.DeviceAddress || wfmDesc.BoardAddr != hardware.BoardAddress || wfmDesc.ChannelIndex != hardware.InputAddress || !wfmDesc.AmplitudeScaling.ToString().Equals(ampScale)))
                        {
                            continue;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(item.Function.Unit) || !item.ShowUnit)
                            {
                                return item.Function.Result.DoubleValue.ToString();
                            }
                            else
                            {
                                return item.Function.Result.DoubleValue + " " + item.Function.Unit;
                            }
                        }
                    }

                    if (wfmDesc != null && wfmDesc.WaveformType == WaveformType.YT)
                    {
                        if (wfmDesc.DeviceIndex == hardware.DeviceAddress
                         && wfmDesc.BoardAddr == hardware.BoardAddress
                         && wfmDesc.Input == hardware.InputAddress
                         && CompareParameters(item.Function, cursors))
                        {
                            if (string.IsNullOrEmpty(item.Function.Unit) || !item.ShowUnit)
                            {
                                return item.Function.Result.DoubleValue.ToString();
                            }
                            else
                            {
                                return item.Function.Result.DoubleValue + " " + item.Function.Unit;
                            }
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Parses what the grid currently shows: the text before the first space, so "1.234 V"
        /// gives 1.234, parsed with the current culture. Unparsable text, a null value and indices
        /// past the grid all give 0.0. The indices must not be negative.
        /// </summary>
        public double GetScalarValueDouble(int ColumnIndex, int RowIndex)
        {
            if (RowIndex < dataTable.Rows.Count && ColumnIndex < dataTable.Rows[RowIndex].Cells.Count)
            {
                var cellValue = (string)dataTable.Rows[RowIndex].Cells[ColumnIndex].Value;
                if (cellValue != null)
                {
                    double result = 0.0;
                    var resultArray = cellValue.Split(' ');
                    if (resultArray.Length != 0)
                    {
                        double.TryParse(resultArray[0], out result);
                        return result;
                    }

                    double.TryParse(cellValue, out result);
                    return result;
                }
                return 0.0;
            }
            return 0.0;
        }

        /// <summary>
        /// Returns the displayed text including any unit, or null for a cell with no value;
        /// positions past the grid give "".
        /// </summary>
        public string GetScalarValueString(int ColumnIndex, int RowIndex)
        {
            if (RowIndex < dataTable.Rows.Count && ColumnIndex < dataTable.Rows[RowIndex].Cells.Count)
            {
                return (string)dataTable.Rows[RowIndex].Cells[ColumnIndex].Value;
            }
            return "";
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReferenceManager.Instance.ReferenceChanged -= new EventHandler<ReferenceEventArgs>(Instance_ReferenceChanged);
                ApplicationVersion.Instance.ApplicationVersionTypeChanged -= new EventHandler<ApplicationEventArgs>(Instance_ApplicationVersionTypeChanged);
                TpcSystemHolder.TpcSystemChanged -= new EventHandler(TpcSystemHolder_OnTpcSystemChanged);
                TpcSystemHolder.ErrorStatusChanged -= new EventHandler<ErrorStatusChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);
                TpcSystemHolder.InstalledHardwareChanged -= new EventHandler<InstalledHardwareChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);
                TpcSystemHolder.NewMeasurementStarted -= new EventHandler<NewMeasurementStartedEventArgs>(TpcSystemHolder_OnNewMeasurementStarted);
                TpcSystemHolder.NewDataAvailable -= new EventHandler<NewDataAvailableEventArgs>(TpcSystemHolder_OnNewDataAvailable);
                TpcSystemHolder.RecordingStatusChanged -= new EventHandler<RecordingStatusChangedEventArgs>(TpcSystemHolder_RecordingStatusChanged);
                Tpc5FileManager.FinishedAsynchronLoading -= new EventHandler(Tpc5FileManager_FinishedAsynchronLoading);

                if (_wfmInst != null)
                {
                    _wfmInst.CursorValueChanged -= new EventHandler(this.WfmDisplayInstance_OnCursorValueChanged);
                    _wfmInst.WaveformDataChanged -= new EventHandler(_wfmInst_WaveformDataChanged);
                    _wfmInst.AxisModeChanged -= new EventHandler(WfmDisplayInstance_OnAxisModeChanged);
                    _wfmInst.WaveformsDeleted -= new EventHandler<WaveformEventArgs>(WfmDisplayInstance_OnWaveformsDeleted);
                }

                _invalidateTimer.Dispose();

                foreach (CellData d in _cellData)
                {
                    ClearMarkerPoints(d);
                }

                _cellData.Clear();

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Removes the point descriptions placed on the primary trace's waveform and, when present,
        /// on the reference trace's waveform. It does nothing when the function or the primary
        /// waveform is missing.
        /// </summary>
        private void ClearMarkerPoints(CellData data)
        {
            if (data.Function != null
             && data.Function.PrimaryTrace != null
             && data.Function.PrimaryTrace != null
             && data.Function.PrimaryTrace.Waveform != null)
            {
                data.Function.PrimaryTrace.Waveform.ClearPointDescriptions();
                if (data.Function.RefTrace != null
                 && data.Function.RefTrace.Waveform != null)
                {
                    data.Function.RefTrace.Waveform.ClearPointDescriptions();
                }
            }
        }

        /// <summary>
        /// Returns the wfmDisplay instance handled by new wfm management.
        /// </summary>
        public WaveformDisplay WfmDisplayInstance
        {
            get
            {
                return dependentWindowControl.WfmDisplayInstance;
            }
        }

        /// <summary>
        /// Returns the area of the table.
        /// </summary>
        public SizeF CurrentSizeOnScreen
        {
            get
            {
                int widthPixels = 0;
                int heightPixels = 0;

                for (int i = 0; i < dataTable.ColumnCount; i++)
                {
                    widthPixels += dataTable.Columns[i].Width;
                }

                for (int i = 0; i < dataTable.RowCount; i++)
                {
                    heightPixels += dataTable.Rows[i].Height;
                }

                if (VerticalLayout)
                {
                    heightPixels -= dataTable.Rows[dataTable.RowCount - 1].Height;
                }
                else
                {
                    widthPixels -= dataTable.Columns[dataTable.ColumnCount - 1].Width;
                }

                return new SizeF(widthPixels + 1, heightPixels + 1);
            }
        }

        #region IGenericScalarTable Members

        /// <summary>
        /// One entry per cell, in list order; a spacer cell contributes a single space so that
        /// positions line up with ValueLine.
        /// </summary>
        public List<string> HeaderLine
        {
            get
            {
                List<string> result = new List<string>();
                foreach (CellData item in _cellData)
                {
                    if (item.Function == null)
                    {
                        result.Add(" ");
                        continue;
                    }
                    else
                    {
                        result.Add(item.Function.Abbreviation);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// A result error replaces the value. Otherwise the value uses "N" format with the cell's
        /// digit count, so with NDigits 2, 3.14159 becomes "3.14". The unit follows after a space
        /// whenever ShowUnit is set, even when the unit is empty. Unlike GetFunctionResult, this
        /// ignores NumberFormat and uses the current culture.
        /// </summary>
        public List<string> ValueLine
        {
            get
            {
                List<string> result = new List<string>();
                foreach (CellData item in _cellData)
                {
                    if (item.Function == null)
                    {
                        result.Add(" ");
                        continue;
                    }

                    if (item.Function.Result.Error != null)
                    {
                        result.Add(item.Function.Result.Error.ToString());
                    }
                    else
                    {
                        string toAdd;
                        toAdd = item.Function.Result.DoubleValue.ToString("N" + item.NDigits.ToString());
                        if (item.ShowUnit)
                        {
                            toAdd = toAdd + " " + item.Function.Unit;
                        }

                        result.Add(toAdd);
                    }
                }

                return result;
            }
        }

        #endregion

        public static IExternScalarTableElements ExternScalarTableElements
        {
            get { return _ExternScalarTableElements; }
            set { _ExternScalarTableElements = value; }
        }

        /// <summary>
        /// Writes the static shared value, so the change affects every table instance, not just
        /// this one.
        /// </summary>
        public void SetMainform(IExternScalarTableElements value)
        {
            _ExternScalarTableElements = value;
        }

        /// <summary>
        /// Opens the function dialog for list position index. When index equals _cellData.Count
        /// (the "+" cell), a new cell is created on OK. A channel list with exactly one description
        /// pre-selects that trace; other counts are ignored. Cancelling or choosing None leaves the
        /// list unchanged. The grid is rebuilt and marked dirty in every case, including when no
        /// display is linked.
        /// </summary>
        private void SelectScalarFunction(int index, List<WaveformDescription> channel)
        {
            // avoid dealing with functions that need waveforms if there are no waveforms available.
            if (WfmDisplayInstance != null)
            {
                using (SelectScalarFunctionDialog sd = new SelectScalarFunctionDialog(WfmDisplayInstance))
                {
                    CellData cd = null;

                    if (channel != null && channel.Count == 1)
                    {
                        TraceDescription traceDesc = new TraceDescription(channel[0], double.NaN, double.NaN);
                        sd.PrimaryTraceControl.SetTraceDescription(traceDesc);
                    }

                    // An existing cell pre-fills the dialog with its function, cursors, dual-part
                    // flag and number settings, so the dialog edits the current choice.
                    if (_cellData.Count > index)
                    {
                        cd = _cellData[index];
                        if (cd.Function != null)
                        {
                            sd.ScalarFunction = cd.Function;
                            sd.Cursor1 = cd.Function.Cursor1;
                            sd.Cursor2 = cd.Function.Cursor2;
                            sd.ShowDualPart = cd.Function.ShowDualPart;
                        }

                        sd.NumDigits = cd.NDigits;
                        sd.NumberFormat = cd.NumberFormat;
                    }
                    else
                    {
                        // A new cell starts from the shared digit and format settings, with
                        // cursors A (0) and B (1).
                        sd.ScalarFunction = ScalarFunctionList.NoneFunc;
                        sd.NumDigits = _ExternScalarTableElements.NDigits;
                        sd.NumberFormat = _ExternScalarTableElements.NumberFormat;
                        sd.Cursor1 = 0;
                        sd.Cursor2 = 1;
                        sd.ShowDualPart = false;
                    }

                    if (sd.ShowDialog() == DialogResult.OK && sd.ScalarFunction.ID != SFuncID.None)
                    {
                        if (cd == null)
                        {
                            cd = CellData.GetDefaultCellData();
                            _cellData.Add(cd);
                        }

                        // Clears all point descriptions on the display before the function is
                        // replaced, so markers of the previous function do not remain visible.
                        if (dependentWindowControl.WfmDisplayInstance != null)
                        {
                            dependentWindowControl.WfmDisplayInstance.ClearAllPointDescriptions();
                        }
                        cd.Function = sd.ScalarFunction;
                        cd.Function.Cursor1 = sd.Cursor1;
                        cd.Function.Cursor2 = sd.Cursor2;
                        cd.NDigits = sd.NumDigits;
                        cd.NumberFormat = sd.NumberFormat;
                        cd.Function.ShowDualPart = sd.ShowDualPart;
                        // Hands the edited cell to CellData.SetDefaultCellData together with the
                        // shared elements, the same call the style handlers make after a change.
                        CellData.SetDefaultCellData(cd, _ExternScalarTableElements);
                    }
                }
            }

            UpdateTable();
            InvalidateAll();
        }

        /// <summary>
        /// Records the row and column of each selected cell. With no selection, the previously
        /// saved list is kept as it was.
        /// </summary>
        private void SaveSelection()
        {
            if (this.dataTable.SelectedCells.Count < 1)
            {
                return;
            }

            _selectedCells = new List<Point>();
            foreach (DataGridViewCell cell in this.dataTable.SelectedCells)
            {
                _selectedCells.Add(new Point(cell.RowIndex, cell.ColumnIndex));
            }
        }

        /// <summary>
        /// Clears the default selection on the first row, then reselects the stored positions. A
        /// position that no longer exists in the rebuilt grid throws, and the empty catch ends the
        /// loop quietly; the catch also covers a list that was never saved.
        /// </summary>
        private void RestoreSelection()
        {
            if (dataTable.SelectedCells.Count < 1)
            {
                return;
            }

            dataTable.Rows[0].Selected = false;
            try
            {
                foreach (Point pnt in _selectedCells)
                {
                    if (dataTable.Rows[pnt.X].Cells[pnt.Y] != null)
                        dataTable.Rows[pnt.X].Cells[pnt.Y].Selected = true;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Only sets the flag; the timer decides whether a calculation can start, so callers do not
        /// need to care about recording state or a running job.
        /// </summary>
        private void InvalidateAll()
        {
            _invalidateTimerFlag = true;
        }

        /// <summary>
        /// Disposes every cell, row and column before clearing. Clearing the columns also empties
        /// the rows, so UpdateTable starts from an empty grid.
        /// </summary>
        private void ClearDataGridView()
        {
            foreach (DataGridViewRow row in dataTable.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    cell.Dispose();
                }
                row.Dispose();
            }

            foreach (DataGridViewColumn column in dataTable.Columns)
            {
                column.Dispose();
            }

            if (dataTable.ColumnCount > 0)
            {
                dataTable.Columns.Clear();
            }
        }

        /// <summary>
        /// Swaps freshly built cells into the existing grid positions instead of rebuilding, so
        /// sizes, scroll position and selection survive a recalculation. The grid must have been
        /// built by UpdateTable for the current number of entries, otherwise the row or column
        /// indexing fails. Cells i and i + 1 are the name and value of entry i / 2.
        /// </summary>
        public void RefreshValues()
        {
            dataTable.SuspendLayout();
            List<DataGridViewCell> cells = GetDataGridViewCells();
            for (int i = 0; i < cells.Count - 1; i += 2)
            {
                if (VerticalLayout)
                {
                    DataGridViewRow row = new DataGridViewRow();

                    cells[i].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                    dataTable.Rows[i / 2].Cells[0] = cells[i];
                    dataTable.Rows[i / 2].Cells[1] = cells[i + 1];
                }
                else
                {
                    dataTable.Rows[0].Cells[i / 2] = cells[i];
                    dataTable.Rows[1].Cells[i / 2] = cells[i + 1];
                }
            }
            dataTable.ResumeLayout();
        }
        /// <summary>
        /// Rebuilds the whole grid from _cellData: it saves the selection, empties the grid,
        /// creates columns for the layout, places the cells, appends the "+" cell and attaches the
        /// context menus. Vertical layout uses two fixed columns with one row per entry plus a "+"
        /// row. Horizontal layout uses one column per entry, with widths stored in DIP on each
        /// CellData, plus a 30 px "+" column and two rows. Any exception ends the rebuild silently.
        /// </summary>
        public void UpdateTable()
        {
            try
            {
                SaveSelection();
                dataTable.SuspendLayout();
                ClearDataGridView();

                if (VerticalLayout)
                {
                    dataTable.ColumnCount = 2;
                    dataTable.Columns[0].Width = _verticalColWidths[0];
                    dataTable.Columns[1].Width = _verticalColWidths[1];
                }
                else
                {
                    // In case of the horizontal layout there is a column for each function.
                    foreach (CellData cd in _cellData)
                    {
                        DataGridViewColumn column = new DataGridViewColumn();
                        column.Width = DIP.ToPixels(cd.Width);
                        dataTable.Columns.Add(column);
                    }
                }

                DataGridViewRow firstRow = new DataGridViewRow();
                DataGridViewRow secondRow = new DataGridViewRow();
                List<DataGridViewCell> cells = GetDataGridViewCells();
                // With three entries the list holds six cells and i takes 0, 2 and 4; in vertical
                // layout the row height comes from entry i / 2 and is at least 5 px.
                for (int i = 0; i < cells.Count - 1; i += 2)
                {
                    if (VerticalLayout)
                    {
                        DataGridViewRow row = new DataGridViewRow();

                        cells[i].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                        row.Cells.Add(cells[i]);
                        row.Cells.Add(cells[i + 1]);
                        row.Height = Math.Max(5, DIP.ToPixels(_cellData[i / 2].Height));
                        dataTable.Rows.Add(row);
                    }
                    else
                    {
                        firstRow.Cells.Add(cells[i]);
                        secondRow.Cells.Add(cells[i + 1]);
                    }
                }

                //Add button.
                DataGridViewRow buttonRow = new DataGridViewRow();
                DataGridViewColumn buttonColumn = new DataGridViewColumn();
                DataGridViewTextBoxCell buttonCell = new DataGridViewTextBoxCell();
                DataGridViewTextBoxCell emptyCell = new DataGridViewTextBoxCell();
                buttonColumn.Width = 30;
                buttonCell.Style = new DataGridViewCellStyle(dataTable.ColumnHeadersDefaultCellStyle);
                buttonCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                buttonCell.Value = "+";
                emptyCell.Style = new DataGridViewCellStyle() { BackColor = this.BackColor };

                // The "+" cell uses the header style, and its partner cell is painted in the
                // control's back colour so it looks empty.
                if (VerticalLayout)
                {
                    buttonRow.Cells.Add(buttonCell);
                    buttonRow.Cells.Add(emptyCell);
                    dataTable.Rows.Add(buttonRow);
                    dataTable.Columns[0].ReadOnly = true; // if we make the columns readonly editing with mouse does not work
                    dataTable.Columns[1].ReadOnly = true;
                }
                else
                {
                    dataTable.Columns.Add(buttonColumn);
                    firstRow.Cells.Add(buttonCell);
                    secondRow.Cells.Add(emptyCell);
                    firstRow.Height = _horizontalRowHeigths[0];
                    secondRow.Height = _horizontalRowHeigths[1];
                    dataTable.Rows.Add(firstRow);
                    dataTable.Rows.Add(secondRow);
                    firstRow.ReadOnly = true; // if we make the columns readonly editing with mouse does not work
                    try
                    {
                        secondRow.ReadOnly = true;
                    }
                    catch { }
                }

                // The function menu goes on the name column or row and the value menu on the value
                // column or row. The "+" cell shares these menus, which is why the handlers check
                // the index against the list count.
                if (VerticalLayout)
                {
                    dataTable.Columns[0].ContextMenuStrip = ctxMenuFunction;
                    dataTable.Columns[1].ContextMenuStrip = ctxMenuCellValue;
                }
                else
                {
                    dataTable.Rows[0].ContextMenuStrip = ctxMenuFunction;
                    dataTable.Rows[1].ContextMenuStrip = ctxMenuCellValue;
                }
                dataTable.ResumeLayout();
                RestoreSelection();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Builds a name cell and a value cell for every entry, in order, so the list holds twice
        /// as many cells as there are entries. The name starts from the abbreviation, or from the
        /// y-scaling abbreviation when the waveform has a formula, and then gets cursor letters and
        /// FFT scaling appended. A renamed cell shows its HeaderText instead. Spacer entries give
        /// two styled but empty cells.
        /// </summary>
        private List<DataGridViewCell> GetDataGridViewCells()
        {
            List<DataGridViewCell> cells = new List<DataGridViewCell>(_cellData.Count);
            foreach (CellData cellData in _cellData)
            {
                DataGridViewTextBoxCell functionCell = new DataGridViewTextBoxCell();
                DataGridViewTextBoxCell resultCell = new DataGridViewTextBoxCell();

                functionCell.Style = new DataGridViewCellStyle(dataTable.ColumnHeadersDefaultCellStyle);
                functionCell.Style.Font = cellData.HeaderFont;
                resultCell.Style = new DataGridViewCellStyle()
                {
                    Font = cellData.Font,
                    BackColor = cellData.BackColor,
                    ForeColor = cellData.ForeColor,
                    Alignment = DataGridViewContentAlignment.MiddleRight
                };

                if (cellData.Function != null)
                {
                    TraceDescription traceDesc = cellData.Function.TraceParameter.TraceDescription;
                    string scaling = "";
                    // setting the amplitude scaling search a fft waveform, check for the amplitude scaling and clear it for the label
                    TpcWaveformBase wfm = ScalarUtils.FindWaveform(WfmDisplayInstance, traceDesc.TraceDesc);
                    WaveformDataSource ds = null;
                    if (wfm != null)
                    {
                        // Only an FFT data source at the end of the source chain supplies a
                        // scaling text; every other waveform leaves it empty, so no suffix is
                        // added.
                        ds = WaveformDataSource.GetLastDataSource(wfm.DataSource);
                    }
                    if (ds != null && ds is TpcFFTDataSource)
                    {
                        var fftWfm = ds as TpcFFTDataSource;
                        scaling = fftWfm.AmplitudeScaling.ToString();
                    }

                    if (traceDesc != null)
                    {
                        // The display flags are copied onto the main trace description and onto
                        // every trace parameter, so all trace labels of the function follow the
                        // cell's settings.
                        traceDesc.ShowBNCSource = cellData.ShowBNCSource;
                        traceDesc.ShowFileName = cellData.ShowFileName;
                        foreach (SFuncParam param in cellData.Function.Parameters)
                        {
                            ScalarFunctionParameter_Trace trace = param as ScalarFunctionParameter_Trace;
                            if (trace != null)
                            {
                                trace.TraceDescription.ShowBNCSource = cellData.ShowBNCSource;
                                trace.TraceDescription.ShowFileName = cellData.ShowFileName;
                            }
                        }

                        // set the abbreviation including y scaling info
                        string functionDescription = null;
                        if (wfm != null && !String.IsNullOrEmpty(wfm.Formula))
                        {
                            functionDescription = cellData.Function.GetYScalingAbbreviation(wfm.FormulaName);
                        }
                        else
                        {
                            functionDescription = cellData.Function.Abbreviation;
                        }

                        if (cellData.Function.ID == SFuncID.None)
                        {
                            functionCell.Value = functionDescription;
                            resultCell.Value = "";
                        }
                        else
                        {
                            // Cursor indices become letters by adding 65: Cursor1 0 and Cursor2 1
                            // give " [A,B]". Functions listed in HasFunctionCursorDescription get
                            // no suffix.
                            if (cellData.ShowCursor && HasFunctionCursorDescription(cellData.Function.ID))
                            {
                                functionDescription += " [" + (char)(cellData.Function.Cursor1 + 65) + "," + (char)(cellData.Function.Cursor2 + 65) + "]";
                            }

                            var wfmInst = ScalarUtils.FindWaveform(WfmDisplayInstance, cellData.Function.TraceParameter.TraceDescription.TraceDesc);
                            // The trace colour is used as the name background only when the shared
                            // option is on, the waveform is found on the display and the function
                            // has a primary trace; otherwise the header default is used.
                            if (wfmInst != null
                             && _ExternScalarTableElements.UseTraceColorForScalarFunctionBackground
                             && cellData.Function.HasPrimaryTrace)
                            {
                                functionCell.Style.BackColor = wfmInst.Color;
                            }
                            else
                            {
                                functionCell.Style.BackColor = dataTable.ColumnHeadersDefaultCellStyle.BackColor;
                            }

                            // Example: an FFT trace whose scaling text is S gets " [S]" appended
                            // after any cursor suffix. Text functions never get this suffix.
                            if (cellData.Function.ID != SFuncID.Text && !scaling.Equals(""))
                            {
                                functionDescription = functionDescription + " [" + scaling + "]";
                            }

                            // Does the label have a custom text ?
                            functionCell.Value = cellData.ShowRenamedCell ? cellData.HeaderText : functionDescription;

                            // Check if result cell is to be highlighted
                            resultCell.Value = GetFunctionResult(cellData);
                            resultCell.Style.BackColor = GetConditionalBackColor(cellData);
                        }
                    }
                }
                cells.Add(functionCell);
                cells.Add(resultCell);
            }
            return cells;
        }

        /// <summary>
        /// These IDs get no cursor-letter suffix in the name cell; every other ID gets it when
        /// ShowCursor is set.
        /// </summary>
        private bool HasFunctionCursorDescription(SFuncID funcId)
        {
            bool result = true;
            switch (funcId)
            {
                case SFuncID.Text:
                case SFuncID.Cursor_Readout:
                case SFuncID.Cursor_Position:
                case SFuncID.Cursor_Difference_Value:
                case SFuncID.Cursor_Difference_Position:
                case SFuncID.NumBlocks:
                case SFuncID.NumTriggers:
                case SFuncID.FormulaVariable:
                    result = false;
                    break;

                default:
                    result = true;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Formats the text shown in a value cell. Standard mode uses "N" with NDigits decimals, so
        /// 2.5 with NDigits 3 gives "2.500"; other modes go through StringUtils.NumberToString. For
        /// units "s" and "Hz" that text is replaced by PhysicalUnit formatting. Other units are
        /// appended, directly in engineering mode and after a space otherwise, and a user-specific
        /// function takes its unit from the result. A None function gives "".
        /// </summary>
        private string GetFunctionResult(CellData cd)
        {
            if (cd.Function != null)
            {
                if (cd.Function.ID == SFuncID.None)
                {
                    return "";
                }
            }

            // The thread culture is saved before the switch, and the finally block restores it
            // even when the error text returns early, so the rest of the UI thread keeps its
            // culture.
            CultureInfo backup = Thread.CurrentThread.CurrentCulture;

            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("de-CH"); // to get a '.' as number separator instead of a ','

            string result = " ";
            try
            {
                if (cd.Function.Result.Error != null)
                {
                    return cd.Function.Result.Error.ToString();
                }
                else
                {
                    if (cd.NumberFormat != Utils.NumberFormattingMode.standard)
                    {
                        result = StringUtils.NumberToString(cd.Function.Result.DoubleValue, cd.NumberFormat, cd.NDigits);
                    }
                    else
                    {
                        result = cd.Function.Result.DoubleValue.ToString("N" + cd.NDigits.ToString());
                    }

                    if (cd.Function.Unit == "s" || cd.Function.Unit == "Hz")
                    {
                        // The SI-prefixed unit is created for the range 1e-17 to 1e19 and formats
                        // the value with the same digit count.
                        PhysicalUnit unit = PhysicalUnit.SIUnit(cd.Function.Unit, 1e-17, 1e19);
                        result = unit.NumberToString(cd.Function.Result.DoubleValue, "N" + cd.NDigits.ToString());
                    }
                    else
                    {
                        string unit = cd.Function.ID == SFuncID.UserSpecific ? cd.Function.Result.Unit : cd.Function.Unit;

                        if (cd.ShowUnit)
                        {
                            if (cd.NumberFormat == Utils.NumberFormattingMode.engineering)
                            {
                                result += unit;
                            }
                            else
                            {
                                result = result + " " + unit;
                            }
                        }
                    }
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = backup;
            }
            return result;
        }

        /// <summary>
        /// Overflow and underflow cells are red when the error text contains "@" and green
        /// otherwise. All other functions delegate to their ConditionalBackColor, passing the
        /// result value and the cell's own back colour as the fallback.
        /// </summary>
        private Color GetConditionalBackColor(CellData cd)
        {
            // Difference to other functions: They do not have a cursor over user range but an internal error
            if (cd.Function.ID == SFuncID.OverFlow || cd.Function.ID == SFuncID.UnderFlow)
            {
                bool hasInternalResult = cd.Function.Result.Error != null && cd.Function.Result.Error.ToString().Contains("@");
                return hasInternalResult ? Color.Red : Color.FromArgb(0, 255, 0);
            }
            else
            {
                return cd.ConditionalBackColor.GetBackColor(cd.Function.Result.DoubleValue, cd.BackColor);
            }
        }

        /// <summary>
        /// Runs every function on a background job, with at most one job at a time. A call while a
        /// job runs aborts that job and sets _pendingJobFlag, so CalcJobAborted starts a fresh run.
        /// The job iterates a copy of the list, so adding or removing entries on the UI thread does
        /// not disturb its enumeration, though the CellData objects themselves are shared. It must
        /// be called on the UI thread, because the job state is read and written without locking.
        /// </summary>
        private void StartCalculations()
        {
            if (_pendingJob != null) // there is already a calculation pending, it will be restarted after it's finished
            {
                _pendingJob.Abort();
                _pendingJobFlag = true;
                return;
            }
            _asyncCalcDone = false;
            List<CellData> cellDataCopy = new List<CellData>(_cellData);

            _pendingJob = new AsyncCallbackJob(() =>
            {
                try
                {
                    // required by the calculations
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

                    // create and copy data
                    foreach (CellData cd in cellDataCopy)
                    {
                        if (cd.Function != null)
                        {
                            cd.Function.PrepareCalculation(dependentWindowControl.WfmDisplayInstance);
                        }
                    }

                    // Do the calculations
                    // We have to ensure that the waveform buffers are finally closed no matter whether one function or even the whole batch job fails
                    // (either due to some severe error or just an exception from within one of the functions)
                    foreach (CellData cd in cellDataCopy)
                    {
                        if (cd.Function != null)
                        {
                            // The current shared elements are handed to each function just before
                            // it runs, so a change made by another table instance is picked up on
                            // the next run.
                            cd.Function.ExternElements = ExternScalarTableElements;
                            try
                            {
                                cd.Function.Calculate();
                            }
                            catch (NullReferenceException)
                            {
                                if (cd.Function.HasData)
                                {
                                    cd.Function.Result = new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.Error));
                                }
                                else
                                {
                                    cd.Function.Result = new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoData));
                                }
                            }
                            catch (Exception ex)
                            {
                                if (cd.Function != null
                                 && cd.Function.PrimaryTrace != null
                                 && cd.Function.PrimaryTrace.Waveform != null)
                                {
                                    cd.Function.PrimaryTrace.Waveform.RemovePointDescription(cd.Function.ClassName(), cd.Function.Cursor1, cd.Function.Cursor2);
                                    cd.Function.PrimaryTrace.Waveform.RemovePointDescription(cd.Function.ClassName(1), cd.Function.Cursor1, cd.Function.Cursor2);
                                    cd.Function.PrimaryTrace.Waveform.RemovePointDescription(cd.Function.ClassName(2), cd.Function.Cursor1, cd.Function.Cursor2);
                                }
                                if (cd.Function != null
                                 && cd.Function.RefTrace != null
                                 && cd.Function.RefTrace.Waveform != null)
                                {
                                    cd.Function.RefTrace.Waveform.RemovePointDescription(cd.Function.ClassName(), cd.Function.Cursor1, cd.Function.Cursor2);
                                    cd.Function.RefTrace.Waveform.RemovePointDescription(cd.Function.ClassName(1), cd.Function.Cursor1, cd.Function.Cursor2);
                                    cd.Function.RefTrace.Waveform.RemovePointDescription(cd.Function.ClassName(2), cd.Function.Cursor1, cd.Function.Cursor2);
                                }
                                cd.Function.Result = new ScalarFunctionResult(new ScalarFunctionError(ex.Message));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    try
                    {
                        foreach (CellData cd in cellDataCopy)
                        {
                            if (cd.Function != null)
                            {
                                cd.Function.CloseHandles();
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            });

            // Completion and abortion both end in CalcJobAborted, which clears _pendingJob and
            // decides whether to rerun. The control is handed to the job as its
            // SynchronizingObject.
            _pendingJob.SynchronizingObject = this;
            _pendingJob.JobCompleted += (a, b) => CalcJobCompleted();
            _pendingJob.JobAborted += (a, b) => CalcJobAborted();
            _pendingJob.Start();
        }

        /// <summary>
        /// Parses a hardware drag string such as "2B3": one or more device digits followed by a
        /// letter and a digit, or "*" for all channels. The channel digit is shifted so that '1'
        /// becomes 0, so "2B3" gives device 2, board 'B', channel 2. "*" and strings without a
        /// match give null.
        /// </summary>
        private WaveformDescription CheckDragString(string dragString)
        {
            Regex regex = new Regex(@"(?<devIx>[0-8]+)(?<chn>[A-Z][0-8]|\*)");
            Match match = regex.Match(dragString);
            if (!match.Success)
            {
                return null;
            }

            string chn = match.Groups["chn"].ToString();
            if (chn == "*")
            {
                return null;
            }

            char boardAddr = chn[0];
            int channelIndex = chn[1] - 49;
            string str2 = match.Groups["devIx"].ToString();
            int devIx;

            bool result = int.TryParse(str2, out devIx);
            if (!result)
            {
                return null;
            }

            return new WaveformDescription(devIx, boardAddr, channelIndex, WaveformType.YT, Color.Red, false, 0, 0);
        }

        /// <summary>
        /// Captures the state for saving: window name, the cell list passed through DeepCopyXml,
        /// layout, checkbox state and the two size arrays. The size arrays are the same instances
        /// as this control's fields.
        /// </summary>
        public SFTBPageDescription GetPageDescription()
        {
            SFTBPageDescription desc = new SFTBPageDescription();
            desc.WindowName = dependentWindowControl.WindowName;
            desc.CellData = ObjectHelper.DeepCopyXml<List<CellData>>(_cellData);
            desc.Vertical = this.VerticalLayout;
            desc.VerticalColWidth = _verticalColWidths;
            desc.HorizontalRowHeigths = _horizontalRowHeigths;
            desc.IsActive = this.chkDisableUpdateOnRecordingActive.Checked;
            return desc;
        }

        /// <summary>
        /// In the FREE version, cells with disabled functions are first removed from desc.CellData
        /// itself. The layout setter runs before the new cells are installed and rebuilds once with
        /// the old list; the final UpdateTable shows the new content. The size arrays are adopted
        /// as the given instances. This method does not call StartCalculations.
        /// </summary>
        public void SetPageDescription(SFTBPageDescription desc)
        {
            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.FREE)
            {
                List<CellData> removeCDs = new List<CellData>();
                foreach (CellData cellData in desc.CellData)
                {
                    if (cellData.Function != null && !ScalarFunctionDescription.IsFunctionEnabled(cellData.Function.ID))
                    {
                        removeCDs.Add(cellData);
                    }
                }

                foreach (CellData cellData in removeCDs)
                {
                    desc.CellData.Remove(cellData);
                }
            }

            this.VerticalLayout = desc.Vertical;
            _verticalColWidths = desc.VerticalColWidth;
            _horizontalRowHeigths = desc.HorizontalRowHeigths;
            _cellData = new List<CellData>(desc.CellData);
            this.chkDisableUpdateOnRecordingActive.Checked = desc.IsActive;
            dependentWindowControl.PrepareWfmDisplayName(desc.WindowName);
            this.UpdateTable();
        }

        public void SetExtensionToDisplayName(string extension)
        {
            if (dependentWindowControl != null)
            {
                dependentWindowControl.SetExtensionToWindowName(extension);
            }
        }

        /// <summary>
        /// Links the named display. With addWaveforms and a display found, it appends one
        /// Cursor_Readout cell per waveform, using cursors A and B and four digits, then rebuilds
        /// and marks dirty. Without a display nothing is added.
        /// </summary>
        public void SetWfmDisplayInstanceName(string name, bool addWaveforms)
        {
            dependentWindowControl.SetWfmDisplayInstanceByName(name);

            if (addWaveforms && dependentWindowControl.WfmDisplayInstance != null)
            {
                foreach (TpcWaveformBase wfm in dependentWindowControl.WfmDisplayInstance.GetWaveforms())
                {
                    CellData cd = CellData.GetDefaultCellData();
                    cd.Function = ScalarFunctionList.GetScalarFunction(SFuncID.Cursor_Readout);
                    var desc = cd.Function.TraceParameter.GetDescription();
                    desc.WaveformDesc = wfm.GetDescription();
                    cd.Function.TraceParameter.SetDescription(desc);
                    cd.Function.Cursor1 = 0;
                    cd.Function.Cursor2 = 1;
                    cd.NDigits = 4;
                    cd.EngineeringMode = false;
                    _cellData.Add(cd);
                }

                UpdateTable();
                InvalidateAll();
            }
        }

        public void FinishSetDisplayName()
        {
            dependentWindowControl.FinishSetDisplayName();
        }

        /// <summary>
        /// Points every file-based main trace that uses sourceFile to destFile, comparing the paths
        /// case-insensitively through ToLower. Only each function's main trace parameter is
        /// examined. It then marks the table dirty so results are recalculated from the new file.
        /// </summary>
        public void GloballyReplaceFile(string sourceFile, string destFile)
        {
            foreach (CellData d in _cellData)
            {
                if (d.Function != null)
                {
                    WaveformDescription traceDesc = d.Function.TraceParameter.TraceDescription.TraceDesc;
                    if (traceDesc.IsFile && traceDesc.FilePath.ToLower() == sourceFile.ToLower())
                    {
                        d.Function.TraceParameter.TraceDescription.TraceDesc.FilePath = destFile;
                    }
                }
            }

            InvalidateAll();
        }

        private void Instance_ReferenceChanged(object sender, ReferenceEventArgs e)
        {
            ReplaceReference(e.Reference.Name, e.Reference.Data);
        }

        /// <summary>
        /// For every cell whose main trace refers to name, picks the entry at its ReferenceIndex
        /// from the new data. Three list types are understood: hardware drag strings, file
        /// descriptions and averaging channels. An index outside the list resets the description
        /// through SetEmptyReference; an unparsable string or an unknown data type leaves it
        /// unchanged.
        /// </summary>
        public void ReplaceReference(string name, object reference)
        {
            // apply the referenced data to all cells containing this reference
            foreach (var cd in _cellData)
            {
                if (cd.Function != null)
                {
                    var desc = cd.Function.TraceParameter.TraceDescription.TraceDesc;
                    if (desc != null
                        && desc.ReferenceName != null
                        && desc.ReferenceName.Equals(name))
                    {
                        if (reference is List<string>)
                        {
                            var stringList = (List<string>)reference;
                            if (desc.ReferenceIndex < 0 || desc.ReferenceIndex >= stringList.Count)
                            {
                                ScalarUtils.SetEmptyReference(desc);
                            }
                            else
                            {
                                var data = stringList[desc.ReferenceIndex];
                                TpcChannelInfo drag = RegexPatterns.CheckDragString(data);
                                if (drag != null)
                                {
                                    // not a file, so it is a reference to a hardware input
                                    desc.FilePath = null;
                                    desc.DeviceIndex = drag.DeviceIndex;
                                    desc.Board = drag.BoardAddress - 65; // A = 0, B = 1
                                    desc.Input = drag.InputNumber;
                                    desc.MathType = 0;
                                }
                            }
                        }
                        else if (reference is List<Tpc5FileDescription>)
                        {
                            var fileList = (List<Tpc5FileDescription>)reference;
                            if (desc.ReferenceIndex < 0 || desc.ReferenceIndex >= fileList.Count)
                            {
                                ScalarUtils.SetEmptyReference(desc);
                            }
                            else
                            {
                                var fileDesc = fileList[desc.ReferenceIndex];
                                desc.FilePath = fileDesc.FilePath;
                                desc.ChannelIndex = fileDesc.Channel;
                                desc.MathType = fileDesc.MathType;
                            }
                        }
                        else if (reference is List<AveragingChannel>)
                        {
                            var averagingList = (List<AveragingChannel>)reference;
                            if (desc.ReferenceIndex < 0 || desc.ReferenceIndex >= averagingList.Count)
                            {
                                ScalarUtils.SetEmptyReference(desc);
                            }
                            else
                            {
                                var avgDesc = averagingList[desc.ReferenceIndex];
                                desc.FilePath = null;
                                desc.DeviceIndex = avgDesc.DeviceIndex;
                                desc.Board = avgDesc.BoardIndex;
                                desc.Input = avgDesc.InputIndex;
                                desc.MathType = avgDesc.MathType;
                            }
                        }
                    }
                }
            }

            InvalidateAll();
        }

        /// <summary>
        /// Collects the cursors paired with the given cursor in any function, each listed once.
        /// Cursor_Position and Cursor_Readout are skipped, and the difference functions read their
        /// pair from the first two parameters. Example: functions using (0,1) and (1,2) queried
        /// with 1: the first adds 0, the second adds 2, giving [0,2].
        /// </summary>
        public int[] GetRelatedCursors(int cursor)
        {
            List<int> relatedCursors = new List<int>();
            foreach (CellData cellData in _cellData)
            {
                var f = cellData.Function;
                if (f != null && f.ID != SFuncID.Cursor_Position && f.ID != SFuncID.Cursor_Readout)
                {
                    int cr1 = f.Cursor1;
                    int cr2 = f.Cursor2;

                    // Cursor Difference functions have other cursors stored in their parameters
                    if (f.ID == SFuncID.Cursor_Difference_Position || f.ID == SFuncID.Cursor_Difference_Value)
                    {
                        cr1 = (int)f.Parameters[0].Value;
                        cr2 = (int)f.Parameters[1].Value;
                    }

                    if (cr1 == cursor)
                    {
                        if (!relatedCursors.Contains(cr2))
                        {
                            relatedCursors.Add(cr2);
                        }
                    }

                    if (cr2 == cursor)
                    {
                        if (!relatedCursors.Contains(cr1))
                        {
                            relatedCursors.Add(cr1);
                        }
                    }
                }
            }

            return relatedCursors.ToArray();
        }

        /// <summary>
        /// Writes every grid row, including the "+" row or column, as tab-terminated cells followed
        /// by a newline; null values become a single space. Example, horizontal with two entries:
        /// the name row ends in "+\t" and the value row ends in " \t". The text is taken from the
        /// displayed cells, so numbers and units appear exactly as formatted on screen.
        /// </summary>
        public string ExportCells()
        {
            string separatorLine = Environment.NewLine;
            string exportCells = "";
            foreach (DataGridViewRow row in dataTable.Rows)
            {
                foreach (DataGridViewCell cell in row.Cells)
                {
                    var toAdd = cell.Value == null ? " " : cell.Value.ToString();
                    exportCells = exportCells + toAdd + "\t";
                }
                exportCells += separatorLine;
            }

            return exportCells;
        }

        /// <summary>
        /// Reads the displayed name from the grid at the entry's position, vertical or horizontal,
        /// and returns HeaderText instead when the cell is renamed.
        /// </summary>
        private object ExtractCellTitle(CellData cellData, int row)
        {
            string originalTitle = VerticalLayout ? dataTable.Rows[row].Cells[0].Value.ToString() : dataTable.Rows[0].Cells[row].Value.ToString();
            return cellData.ShowRenamedCell ? cellData.HeaderText : originalTitle;
        }

        /// <summary>
        /// An empty cell without a function gives an empty value.
        /// </summary>
        private object ExtractCellValue(CellData cellData, out CellState cellState, out string unit)
        {
            cellState = CellState.Unknown;
            unit = "";
            object value;
            if (cellData.Function == null || cellData.Function.ID == SFuncID.None)
            {
                value = "";
            }
            else if (cellData.Function.Result.Error != null)
            {
                cellState = CellState.Error;
                value = cellData.Function.Result.Error.ToString();
            }
            else
            {
                cellState = CellState.Value;
                value = cellData.Function.Result.Value;
                unit = cellData.Function.ID == SFuncID.UserSpecific ? cellData.Function.Result.Unit : cellData.Function.Unit;
            }
            return value;
        }

        /// <summary>
        /// Maps grid coordinates to an entry. Vertical layout uses the row as the list index, with
        /// column 0 as the title and column 1 as the value; horizontal layout uses the column as
        /// the index, with rows 0 and 1. Any other position returns Unknown with a null value. The
        /// index must be inside _cellData, so the "+" position throws.
        /// </summary>
        public CellValue GetCellValue(int column, int row)
        {
            CellState cellState = CellState.Unknown;
            object value = null;
            string unit = "";
            if (VerticalLayout)
            {
                CellData cellData = _cellData[row];
                if (column == 0)
                {
                    cellState = CellState.Value;
                    value = ExtractCellTitle(cellData, row);
                }
                else if (column == 1)
                {
                    value = ExtractCellValue(cellData, out cellState, out unit);
                }
            }
            else
            {
                CellData cellData = _cellData[column];
                if (row == 0)
                {
                    cellState = CellState.Value;
                    value = ExtractCellTitle(cellData, column);
                }
                else if (row == 1)
                {
                    value = ExtractCellValue(cellData, out cellState, out unit);
                }
            }
            return new CellValue(cellState, value, unit);
        }

        /// <summary>
        /// Draws with the same geometry as the on-screen grid. Cell sizes are converted from screen
        /// pixels into the target unit (pixels or millimetres) so printed and vector output matches the
        /// screen. The graphics state is restored in finally.
        /// </summary>
        public void DrawOn(GdiDrawingContext context, RectangleF rect)
        {
            Graphics g = context.Graphics;
            // A pixel page unit draws in pixels; any other page unit is treated as millimetres.
            Unit PixelsOrDIP = (g.PageUnit == GraphicsUnit.Pixel) ? Unit.PIXELS : Unit.Millimeter;
            var saveState = g.Save();

            try
            {
                g.ResetClip();
                g.ResetTransform();
                // Zoom is applied as a transform, so all coordinates below stay in unzoomed target
                // units and the clip is the given rectangle.
                g.ScaleTransform(context.ZoomFactor, context.ZoomFactor);
                g.SetClip(rect);

                StringFormat format = new StringFormat(StringFormatFlags.NoWrap)
                {
                    LineAlignment = StringAlignment.Center,
                    Trimming = StringTrimming.EllipsisCharacter,
                    Alignment = VerticalLayout ? StringAlignment.Near : StringAlignment.Center,
                };

                // functions
                float x = rect.Left;
                float y = rect.Top;
                // Name cells are placed side by side (horizontal) or stacked (vertical) from the
                // rectangle's corner, using the grid's cell sizes. Background is filled only when
                // the trace-colour option is on, and the text uses the header font or, if none is
                // set, the grid font.
                for (int i = 0; i < _cellData.Count; i++)
                {
                    DataGridViewCell cell = VerticalLayout ? dataTable.Rows[i].Cells[0] : dataTable.Rows[0].Cells[i];
                    float width = new UnitScalar(cell.Size.Width, Unit.PIXELS).Convert(context.ScreenDpi, PixelsOrDIP);
                    float height = new UnitScalar(cell.Size.Height, Unit.PIXELS).Convert(context.ScreenDpi, PixelsOrDIP);
                    RectangleF cellRect = new RectangleF(x, y, width, height);
                    var cellValue = cell.FormattedValue.ToString();
                    if (!String.IsNullOrEmpty(cellValue))
                    {
                        if (_ExternScalarTableElements.UseTraceColorForScalarFunctionBackground)
                        {
                            using (Brush background = new SolidBrush(cell.Style.BackColor))
                            {
                                g.FillRectangle(background, cellRect);
                            }
                        }
                        g.DrawText(cellValue, _cellData[i].HeaderFont != null ? _cellData[i].HeaderFont : dataTable.Font, Brushes.Black, cellRect, format);
                    }
                    if (VerticalLayout)
                    {
                        y += height;
                    }
                    else
                    {
                        x += width;
                    }
                }

                // results
                float valuePanelWidth = new UnitScalar(dataTable.Columns[0].Width, Unit.PIXELS).Convert(context.ScreenDpi, PixelsOrDIP);
                float valuePanelHeight = new UnitScalar(dataTable.Rows[0].Height, Unit.PIXELS).Convert(context.ScreenDpi, PixelsOrDIP);
                format.Alignment = StringAlignment.Far;
                x = VerticalLayout ? rect.Left + valuePanelWidth : rect.Left;
                y = VerticalLayout ? rect.Top : rect.Top + valuePanelHeight;
                for (int i = 0; i < _cellData.Count; i++)
                {
                    DataGridViewCell cell = VerticalLayout ? dataTable.Rows[i].Cells[1] : dataTable.Rows[1].Cells[i];
                    float width = new UnitScalar(cell.Size.Width, Unit.PIXELS).Convert(context.ScreenDpi, PixelsOrDIP);
                    float height = new UnitScalar(cell.Size.Height, Unit.PIXELS).Convert(context.ScreenDpi, PixelsOrDIP);
                    RectangleF cellRect = new RectangleF(x, y, width, height);
                    var cellValue = cell.FormattedValue.ToString();
                    if (!String.IsNullOrEmpty(cellValue))
                    {
                        // Each value cell is filled with the entry's BackColor and written with
                        // its own font and ForeColor; empty cells stay unpainted.
                        using (Brush background = new SolidBrush(_cellData[i].BackColor))
                        {
                            using (Brush foreground = new SolidBrush(_cellData[i].ForeColor))
                            {
                                g.FillRectangle(background, cellRect);
                                g.DrawText(cellValue, _cellData[i].Font, foreground, cellRect, format);
                            }
                        }
                    }
                    if (VerticalLayout)
                    {
                        y += height;
                    }
                    else
                    {
                        x += width;
                    }
                }

                // dividers
                var lineWidth = new UnitScalar(1, Unit.PIXELS).Convert(context.ScreenDpi, PixelsOrDIP);
                using (Pen linePen = new Pen(Color.Black, lineWidth))
                {
                    // horizontal lines (except for the last one)
                    y = rect.Top;
                    // Vertical: RowCount includes the "+" row, so RowCount - 2 lines separate the
                    // entries; three entries give four rows and two lines. Horizontal: two rows
                    // give the one line between names and values.
                    var lim = VerticalLayout ? 2 : 1;
                    for (int i = 0; i < dataTable.RowCount - lim; i++)
                    {
                        UnitScalar h = new UnitScalar(dataTable.Rows[i].Height, Unit.PIXELS);
                        y += h.Convert(context.ScreenDpi, PixelsOrDIP);
                        g.DrawLine(linePen, rect.Left, y, rect.Right, y);
                    }
                    // vertical lines (except for the last one)
                    x = rect.Left;
                    // Vertical: one line between the two columns. Horizontal: n entries plus the
                    // "+" column give n - 1 lines.
                    lim = VerticalLayout ? 1 : 2;
                    for (int i = 0; i < dataTable.ColumnCount - lim; i++)
                    {
                        UnitScalar w = new UnitScalar(dataTable.Columns[i].Width, Unit.PIXELS);
                        x += w.Convert(context.ScreenDpi, PixelsOrDIP);
                        g.DrawLine(linePen, x, rect.Top, x, rect.Bottom);
                    }
                }
            }
            finally
            {
                g.Restore(saveState);
            }
        }

        #region ContextMenu

        /// <summary>
        /// When the menu opens on the "+" cell, every item that edits an entry is hidden. Otherwise
        /// the move items that would leave the list are hidden (up or left on the first entry, down
        /// or right on the last), along with the pair that does not fit the layout. The check marks
        /// mirror the clicked entry's flags.
        /// </summary>
        private void ctxMenuFunction_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int cellDataIdx = _contextMenuFunctionIndex;
            bool visible = true;
            if (cellDataIdx > _cellData.Count - 1)
            {
                visible = false;
            }

            ctxMenuFunctionSeparator1.Visible = visible;
            ctxMenuItemDelete.Visible = visible;
            ctxMenuItemMoveLeft.Visible = visible;
            ctxMenuItemMoveRight.Visible = visible;
            ctxMenuItemMoveUp.Visible = visible;
            ctxMenuItemMoveDown.Visible = visible;
            ctxMenuItemCopy.Visible = visible;
            ctxMenuItemAddEmptyLine.Visible = visible;
            ctxMenuFunctionSeparator2.Visible = visible;
            ctxMenuItemShowCursor.Visible = visible;
            ctxMenuItemShowRenamedCell.Visible = visible;
            ctxMenuItemShowBNCSource.Visible = visible;
            ctxMenuItemShowFileName.Visible = visible;
            ctxMenuItemShowUnit.Visible = visible;

            if (visible)
            {
                if (VerticalLayout)
                {
                    if (cellDataIdx == 0)
                    {
                        ctxMenuItemMoveUp.Visible = false;
                    }

                    if (cellDataIdx == _cellData.Count - 1)
                    {
                        ctxMenuItemMoveDown.Visible = false;
                    }

                    ctxMenuItemMoveLeft.Visible = false;
                    ctxMenuItemMoveRight.Visible = false;
                }
                else
                {
                    if (cellDataIdx == 0)
                    {
                        ctxMenuItemMoveLeft.Visible = false;
                    }

                    if (cellDataIdx == _cellData.Count - 1)
                    {
                        ctxMenuItemMoveRight.Visible = false;
                    }

                    ctxMenuItemMoveUp.Visible = false;
                    ctxMenuItemMoveDown.Visible = false;
                }

                CellData cd = _cellData[cellDataIdx];
                ctxMenuItemShowCursor.Checked = cd.ShowCursor;
                ctxMenuItemShowRenamedCell.Checked = cd.ShowRenamedCell;
                ctxMenuItemShowBNCSource.Checked = cd.ShowBNCSource;
                ctxMenuItemShowFileName.Checked = cd.ShowFileName;
                ctxMenuItemShowUnit.Checked = cd.ShowUnit;
            }
        }

        private void ctxMenuItemFunction_Click(object sender, System.EventArgs e)
        {
            SelectScalarFunction(_contextMenuFunctionIndex, null);
        }

        /// <summary>
        /// With several cells selected, each selected position is removed once, skipping the "+"
        /// index, from highest to lowest so earlier removals do not shift later ones; the selection
        /// {3,1} removes 3 then 1. Otherwise the clicked entry is removed. Marker points are
        /// cleared first, then the grid is rebuilt and recalculated.
        /// </summary>
        private void ctxMenuItemDelete_Click(object sender, System.EventArgs e)
        {
            if (this.dataTable.SelectedCells.Count > 1)
            {
                List<int> selected = new List<int>();
                foreach (DataGridViewCell cell in this.dataTable.SelectedCells)
                {
                    int idx = VerticalLayout ? cell.RowIndex : cell.ColumnIndex;
                    int lastIdx = VerticalLayout ? dataTable.RowCount - 1 : dataTable.ColumnCount - 1;
                    if (!selected.Contains(idx) && idx != lastIdx)
                    {
                        selected.Add(idx);
                    }
                }

                selected.Sort();
                for (int i = selected.Count - 1; i >= 0; i--)
                {
                    CellData cd = _cellData[selected[i]];
                    ClearMarkerPoints(cd);
                    _cellData.RemoveAt(selected[i]);
                }
            }
            else
            {
                CellData cd = _cellData[_contextMenuFunctionIndex];
                ClearMarkerPoints(cd);
                _cellData.RemoveAt(_contextMenuFunctionIndex);
            }
            UpdateTable();
            StartCalculations();
        }

        /// <summary>
        /// Moves the clicked entry one place toward the start; Move Up is wired to this handler in
        /// InitializeComponent. The menu hides it on the first entry, which keeps i - 1 valid.
        /// </summary>
        private void ctxMenuItemMoveLeft_Click(object sender, System.EventArgs e)
        {
            int i = _contextMenuFunctionIndex;
            CellData col = _cellData[i];
            _cellData.RemoveAt(i);
            _cellData.Insert(i - 1, col);
            UpdateTable();
        }

        /// <summary>
        /// Moves the clicked entry one place toward the end; Move Down is wired here too. The menu
        /// hides it on the last entry, which keeps i + 1 valid.
        /// </summary>
        private void ctxMenuItemMoveRight_Click(object sender, System.EventArgs e)
        {
            int i = _contextMenuFunctionIndex;
            CellData col = _cellData[i];
            _cellData.RemoveAt(i);
            _cellData.Insert(i + 1, col);
            UpdateTable();
        }

        /// <summary>
        /// Inserts a copy directly after the clicked entry. The function, its trace parameter and
        /// each parameter are each put through Clone, and the cursors are copied explicitly. Spacer
        /// entries are not copied. The table is marked dirty so the copy gets a result.
        /// </summary>
        private void ctxMenuItemCopy_Click(object sender, System.EventArgs e)
        {
            CellData source = _cellData[_contextMenuFunctionIndex];
            if (source.Function == null)
            {
                return;
            }

            ScalarFunction f = (ScalarFunction)source.Function.Clone();
            f.TraceParameter = (ScalarFunctionParameter_Trace)source.Function.TraceParameter.Clone();

            f.Parameters.Clear();
            foreach (SFuncParam p in source.Function.Parameters)
            {
                f.Parameters.Add(p.Clone());
            }

            f.Cursor1 = source.Function.Cursor1;
            f.Cursor2 = source.Function.Cursor2;
            CellData cd = new CellData(source);
            cd.Function = f;

            _cellData.Insert(_contextMenuFunctionIndex + 1, cd);
            UpdateTable();
            InvalidateAll();
        }

        /// <summary>
        /// Inserts an empty default entry before the clicked position, or at the end when the "+"
        /// cell was clicked; no recalculation is needed for an empty entry.
        /// </summary>
        private void ctxMenuItemAddEmptyLine_Click(object sender, EventArgs e)
        {
            CellData cd = CellData.GetDefaultCellData();
            _cellData.Insert(_contextMenuFunctionIndex, cd);
            UpdateTable();
        }

        /// <summary>
        /// The new value is the clicked entry's flag negated. It is applied to every selected cell
        /// that maps to an entry and to the clicked entry, then passed to SetDefaultCellData on a
        /// default cell. Only the grid is rebuilt, because cursor letters affect labels, not
        /// results.
        /// </summary>
        private void ctxMenuItemShowCursor_Click(object sender, EventArgs e)
        {
            bool newVal = !_cellData[_contextMenuFunctionIndex].ShowCursor;
            foreach (DataGridViewCell cell in dataTable.SelectedCells)
            {
                int idx = VerticalLayout ? cell.RowIndex : cell.ColumnIndex;
                if (idx < _cellData.Count)
                {
                    _cellData[idx].ShowCursor = newVal;
                }
            }
            _cellData[_contextMenuFunctionIndex].ShowCursor = newVal;
            CellData cd = CellData.GetDefaultCellData();
            cd.ShowCursor = newVal;
            CellData.SetDefaultCellData(cd, _ExternScalarTableElements);
            UpdateTable();
        }

        /// <summary>
        /// Same pattern as the cursor toggle, for ShowBNCSource, which GetDataGridViewCells copies
        /// onto every trace description.
        /// </summary>
        private void ctxMenuItemShowSource_Click(object sender, EventArgs e)
        {
            bool newVal = !_cellData[_contextMenuFunctionIndex].ShowBNCSource;
            foreach (DataGridViewCell cell in dataTable.SelectedCells)
            {
                int idx = VerticalLayout ? cell.RowIndex : cell.ColumnIndex;
                if (idx < _cellData.Count)
                {
                    _cellData[idx].ShowBNCSource = newVal;
                }
            }

            _cellData[_contextMenuFunctionIndex].ShowBNCSource = newVal;
            CellData cd = CellData.GetDefaultCellData();
            cd.ShowBNCSource = newVal;
            CellData.SetDefaultCellData(cd, _ExternScalarTableElements);
            UpdateTable();
        }

        /// <summary>
        /// Same pattern as the cursor toggle, for ShowFileName.
        /// </summary>
        private void ctxMenuItemShowFileName_Click(object sender, EventArgs e)
        {
            bool newVal = !_cellData[_contextMenuFunctionIndex].ShowFileName;
            foreach (DataGridViewCell cell in dataTable.SelectedCells)
            {
                int idx = VerticalLayout ? cell.RowIndex : cell.ColumnIndex;
                if (idx < _cellData.Count)
                {
                    _cellData[idx].ShowFileName = newVal;
                }
            }

            _cellData[_contextMenuFunctionIndex].ShowFileName = newVal;
            CellData cd = CellData.GetDefaultCellData();
            cd.ShowFileName = newVal;
            CellData.SetDefaultCellData(cd, _ExternScalarTableElements);
            UpdateTable();
        }

        /// <summary>
        /// Same pattern as the cursor toggle, for ShowUnit, which GetFunctionResult reads when
        /// formatting.
        /// </summary>
        private void ctxMenuItemShowUnit_Click(object sender, EventArgs e)
        {
            bool newVal = !_cellData[_contextMenuFunctionIndex].ShowUnit;
            foreach (DataGridViewCell cell in dataTable.SelectedCells)
            {
                int idx = VerticalLayout ? cell.RowIndex : cell.ColumnIndex;
                if (idx < _cellData.Count)
                {
                    _cellData[idx].ShowUnit = newVal;
                }
            }

            _cellData[_contextMenuFunctionIndex].ShowUnit = newVal;
            CellData cd = CellData.GetDefaultCellData();
            cd.ShowUnit = newVal;
            CellData.SetDefaultCellData(cd, _ExternScalarTableElements);
            UpdateTable();
        }

        /// <summary>
        /// Applies the chosen name font to the selected cells and the clicked entry and resizes
        /// rows to fit: height = 5 DIP margin + the height of "Aqg", a sample with both ascender
        /// and descender. Vertical layout stores a per-entry height. Horizontal layout sets the
        /// clicked row to the largest of that size and every entry's value-font size. The guard
        /// skips an empty list and the "+" cell.
        /// </summary>
        private void ctxMenuFunctionItemHeaderFont_Click(object sender, EventArgs e)
        {
            using (FontDialog fontDialog = new FontDialog())
            {
                if (_cellData.Count != 0 && _cellData.Count != _contextMenuFunctionIndex)
                {
                    CellData cd = _cellData[_contextMenuFunctionIndex];

                    fontDialog.Font = cd.HeaderFont;
                    if (fontDialog.ShowDialog() == DialogResult.OK)
                    {
                        foreach (DataGridViewCell cell in dataTable.SelectedCells)
                        {
                            int idx = VerticalLayout ? cell.RowIndex : cell.ColumnIndex;
                            if (idx < _cellData.Count)
                            {
                                _cellData[idx].HeaderFont = fontDialog.Font;
                                using (Graphics g = this.CreateGraphics())
                                {
                                    int someMargin = DIP.ToPixels(5);
                                    int newSize = someMargin + (int)g.MeasureString("Aqg", fontDialog.Font).Height;
                                    if (VerticalLayout)
                                    {
                                        _cellData[idx].Height = newSize;
                                    }
                                    else
                                    {
                                        _horizontalRowHeigths[cell.RowIndex] = newSize;
                                        foreach (CellData cellData in _cellData)
                                        {
                                            int size = someMargin + (int)g.MeasureString("Aqg", cellData.Font).Height;
                                            _horizontalRowHeigths[cell.RowIndex] = Math.Max(size, _horizontalRowHeigths[cell.RowIndex]);
                                        }
                                    }
                                }
                            }
                        }
                        cd.HeaderFont = fontDialog.Font;
                    }
                }
            }
            UpdateTable();
        }

        private void ctxMenuFunctionItemConditionalBackColor_Click(object sender, EventArgs e)
        {
            using (ConditionalBackColorDialog sd = new ConditionalBackColorDialog())
            {
                if (_cellData.Count != 0 && _cellData.Count != _contextMenuFunctionIndex)
                {
                    CellData cd = _cellData[_contextMenuFunctionIndex];

                    sd.ConditionalBackColor = cd.ConditionalBackColor.Copy();
                    if (sd.ShowDialog() == DialogResult.OK)
                    {
                        foreach (DataGridViewCell cell in dataTable.SelectedCells)
                        {
                            int idx = VerticalLayout ? cell.RowIndex : cell.ColumnIndex;
                            if (idx < _cellData.Count)
                            {
                                _cellData[idx].ConditionalBackColor = sd.ConditionalBackColor.Copy();
                            }
                        }
                        cd.ConditionalBackColor = sd.ConditionalBackColor.Copy();
                    }
                }
            }
            UpdateTable();
        }

        /// <summary>
        /// Same sizing as the name-font handler, but with a 5 px margin and for value fonts; the
        /// font is also passed to SetDefaultCellData. Any exception is swallowed, so a failed font
        /// change leaves the table as it was.
        /// </summary>
        private void ctxMenuItemFont_Click(object sender, EventArgs e)
        {
            try
            {
                using (FontDialog fontDialog = new FontDialog())
                {
                    if (_cellData.Count != 0 && _cellData.Count != _contextMenuFunctionIndex)
                    {
                        CellData cd = _cellData[_contextMenuFunctionIndex];

                        fontDialog.Font = cd.Font;
                        if (fontDialog.ShowDialog() == DialogResult.OK)
                        {
                            foreach (DataGridViewCell cell in dataTable.SelectedCells)
                            {
                                int idx = VerticalLayout ? cell.RowIndex : cell.ColumnIndex;
                                if (idx < _cellData.Count)
                                {
                                    _cellData[idx].Font = fontDialog.Font;
                                    using (Graphics g = this.CreateGraphics())
                                    {
                                        int newSize = 5 + (int)g.MeasureString("Aqg", fontDialog.Font).Height;
                                        if (VerticalLayout)
                                        {
                                            _cellData[idx].Height = newSize;
                                        }
                                        else
                                        {
                                            _horizontalRowHeigths[cell.RowIndex] = newSize;
                                            foreach (CellData cellData in _cellData)
                                            {
                                                int size = 5 + (int)g.MeasureString("Aqg", cellData.Font).Height;
                                                _horizontalRowHeigths[cell.RowIndex] = Math.Max(size, _horizontalRowHeigths[cell.RowIndex]);
                                            }
                                        }
                                    }
                                }
                            }

                            cd.Font = fontDialog.Font;
                            CellData globalData = CellData.GetDefaultCellData();
                            globalData.Font = fontDialog.Font;
                            CellData.SetDefaultCellData(globalData, _ExternScalarTableElements);
                        }
                    }
                }
                UpdateTable();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// The dialog opens on the current colour, which is also offered as a custom colour. The
        /// choice goes to the selected cells, the clicked entry and SetDefaultCellData.
        /// </summary>
        private void ctxMenuItemBackColor_Click(object sender, EventArgs e)
        {
            using (ColorDialog colorDialog = new ColorDialog())
            {
                if (_cellData.Count != 0 && _cellData.Count != _contextMenuFunctionIndex)
                {
                    CellData cd = _cellData[_contextMenuFunctionIndex];
                    colorDialog.CustomColors = new int[] { GraphicsHelper.ColorRGBToInt(cd.BackColor) };
                    colorDialog.Color = cd.BackColor;
                    if (colorDialog.ShowDialog() == DialogResult.OK)
                    {
                        foreach (DataGridViewCell cell in dataTable.SelectedCells)
                        {
                            int idx = VerticalLayout ? cell.RowIndex : cell.ColumnIndex;
                            if (idx < _cellData.Count)
                            {
                                _cellData[idx].BackColor = colorDialog.Color;
                            }
                        }
                        cd.BackColor = colorDialog.Color;
                        CellData globalData = CellData.GetDefaultCellData();
                        globalData.BackColor = colorDialog.Color;
                        CellData.SetDefaultCellData(globalData, _ExternScalarTableElements);
                    }
                }
            }
            UpdateTable();
        }

        /// <summary>
        /// Same as the back-colour handler, for the text colour.
        /// </summary>
        private void ctxMenuItemFontColor_Click(object sender, EventArgs e)
        {
            using (ColorDialog colorDialog = new ColorDialog())
            {
                if (_cellData.Count != 0 && _cellData.Count != _contextMenuFunctionIndex)
                {
                    CellData cd = _cellData[_contextMenuFunctionIndex];
                    colorDialog.CustomColors = new int[] { GraphicsHelper.ColorRGBToInt(cd.ForeColor) };
                    colorDialog.Color = cd.ForeColor;
                    if (colorDialog.ShowDialog() == DialogResult.OK)
                    {
                        foreach (DataGridViewCell cell in dataTable.SelectedCells)
                        {
                            int idx = VerticalLayout ? cell.RowIndex : cell.ColumnIndex;
                            if (idx < _cellData.Count)
                            {
                                _cellData[idx].ForeColor = colorDialog.Color;
                            }
                        }
                        cd.ForeColor = colorDialog.Color;
                        CellData globalData = CellData.GetDefaultCellData();
                        globalData.ForeColor = colorDialog.Color;
                        CellData.SetDefaultCellData(globalData, _ExternScalarTableElements);
                    }
                }
            }
            UpdateTable();
        }

        private void ctxMenuSwitchToHorizontal_Click(object sender, EventArgs e)
        {
            VerticalLayout = false;
        }

        private void ctxMenuSwitchToVertical_Click(object sender, EventArgs e)
        {
            VerticalLayout = true;
        }

        #endregion ContextMenu

        private void dataTable_Resize(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Records the clicked position for the menu handlers. A right-click while exactly one cell
        /// is selected moves the selection to the clicked cell, so handlers that work on
        /// SelectedCells act on it; an existing multi-selection is kept for bulk edits.
        /// </summary>
        private void dataTable_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            _contextMenuCol = e.ColumnIndex;
            _contextMenuRow = e.RowIndex;
            _contextMenuFunctionIndex = VerticalLayout ? e.RowIndex : e.ColumnIndex;
            if (e.Button == MouseButtons.Right && dataTable.SelectedCells.Count == 1)
            {
                dataTable.ClearSelection();
                dataTable.Rows[e.RowIndex].Cells[e.ColumnIndex].Selected = true;
            }
        }

        /// <summary>
        /// Tests whether (x, y), measured from the cell's top-left corner, lies in a 6 px strip
        /// along a cell edge. The left strip is omitted for the first column and the top strip for
        /// the first row. Example for a 100 × 20 cell: the right strip spans x 95 to 101 and the
        /// bottom strip y 16 to 22. A null grid or negative indices give false.
        /// </summary>
        public static bool IsInsideOfDivider(DataGridView dataTable, int colIdx, int rowIdx, int x, int y)
        {
            if (dataTable == null)
                return false;

            if (colIdx < 0 || rowIdx < 0)
                return false;

            var column = dataTable.Columns[colIdx];
            var row = dataTable.Rows[rowIdx];

            int borders = 6; // column borders are DIPValues, although the others are pixels
            var lcr = new RectangleF(0, 0, borders, row.Height);
            if (colIdx == 0)
                lcr = RectangleF.Empty;

            var tcr = new RectangleF(0, 0, column.Width, borders - 1);
            if (rowIdx == 0)
                tcr = RectangleF.Empty;

            var rcr = new RectangleF(column.Width - borders + 1, 0, borders, row.Height);
            var bcr = new RectangleF(0, row.Height - borders + 2, column.Width, borders);

            return lcr.Contains(x, y) || tcr.Contains(x, y) || rcr.Contains(x, y) || bcr.Contains(x, y);
        }

        /// <summary>
        /// A left double-click opens the function dialog for the entry, but not near a border, so
        /// that double-clicking a divider to resize does not open it.
        /// </summary>
        private void dataTable_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (IsInsideOfDivider(dataTable, e.ColumnIndex, e.RowIndex, e.X, e.Y))
            {
                return;
            }

            int idx = VerticalLayout ? e.RowIndex : e.ColumnIndex;
            SelectScalarFunction(idx, null);
        }

        /// <summary>
        /// Saves widths: in vertical layout as pixels in _verticalColWidths, in horizontal layout
        /// as DIP on the entry, ignoring the "+" column. When several cells are selected, the new
        /// width is copied to all of their columns.
        /// </summary>
        private void dataTable_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (VerticalLayout)
            {
                _verticalColWidths[e.Column.Index] = e.Column.Width;
            }
            else
            {
                if (e.Column.Index >= _cellData.Count)
                {
                    return;
                }
                _cellData[e.Column.Index].Width = DIP.FromPixels(e.Column.Width).DIPValueInt;
            }

            int w = e.Column.Width;
            if (dataTable.SelectedCells.Count == 1)
            {
                return;
            }

            foreach (DataGridViewCell cell in dataTable.SelectedCells)
            {
                dataTable.Columns[cell.ColumnIndex].Width = w;
                if (cell.ColumnIndex < _cellData.Count)
                {
                    _cellData[cell.ColumnIndex].Width = DIP.FromPixels(w).DIPValueInt;
                }
            }
        }

        /// <summary>
        /// Saves heights: per entry in vertical layout, otherwise in _horizontalRowHeigths when the
        /// row index fits. When several cells are selected, the new height is copied to all of
        /// their rows.
        /// </summary>
        private void dataTable_RowHeightChanged(object sender, DataGridViewRowEventArgs e)
        {
            if (VerticalLayout && e.Row.Index < _cellData.Count)
            {
                _cellData[e.Row.Index].Height = e.Row.Height;
            }
            else if (_horizontalRowHeigths.Length - 1 >= e.Row.Index)
            {
                _horizontalRowHeigths[e.Row.Index] = e.Row.Height;
            }

            int h = e.Row.Height;
            if (dataTable.SelectedCells.Count == 1)
            {
                return;
            }

            foreach (DataGridViewCell cell in dataTable.SelectedCells)
            {
                dataTable.Rows[cell.RowIndex].Height = h;
                if (cell.ColumnIndex < _cellData.Count)
                {
                    _cellData[cell.ColumnIndex].Height = DIP.FromPixels(h).DIPValueInt;
                }
            }
        }

        /// <summary>
        /// Accepts drag strings separated by ';', file descriptions (one channel or all channels),
        /// waveforms and dragged traces. A drop on the "+" cell opens the function dialog. A drop
        /// on an existing function replaces its main trace when exactly one description arrived.
        /// All channels of a file give one description per measurement and channel, so 2
        /// measurements × 4 channels give 8, which only the "+" path receives.
        /// </summary>
        private void dataTable_DragDrop(object sender, DragEventArgs e)
        {
            List<WaveformDescription> traceDescriptions = new List<WaveformDescription>();

            // Retrieve the client coordinates of the drop location.
            Point targetPoint = dataTable.PointToClient(new Point(e.X, e.Y));

            int idx;
            // Retrieve the column index and row index on which the data was dropped.
            if (VerticalLayout)
            {
                idx = dataTable.HitTest(targetPoint.X, targetPoint.Y).RowIndex;
            }
            else
            {
                idx = dataTable.HitTest(targetPoint.X, targetPoint.Y).ColumnIndex;
            }
            // A drop outside every row or column returns -1 and is ignored.
            if (idx < 0)
            {
                return;
            }

            if (e.Data.GetDataPresent(typeof(String)))
            {
                String[] paths = ((String)e.Data.GetData(typeof(String))).Split(';');
                foreach (String path in paths)
                {
                    WaveformDescription result = CheckDragString(path);
                    // Unparsable drag strings are skipped.
                    if (result != null)
                    {
                        traceDescriptions.Add(result);
                    }
                }
            }
            else if (e.Data.GetDataPresent(typeof(Tpc5FileDescription)))
            {
                Tpc5FileDescription tvd = (Tpc5FileDescription)e.Data.GetData(typeof(Tpc5FileDescription));
                if (tvd.AllChannels)
                {
                    string absolutePath = Tpc5FileManager.RootedPath(ExperimentHandle.ExperimentPath, tvd.FilePath);
                    using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(absolutePath, false))
                    {
                        // prevent getting removed while we are opening this file
                        lock (Tpc5FileManager.LockObject)
                        {
                            if (handle.IsOpen)
                            {
                                ITpc5File tpcFile = handle.Tpc5File;

                                for (int i = 0; i < tpcFile.Measurements.Count; i++)
                                {
                                    IMeasurement meas = tpcFile.Measurements[i];
                                    for (int k = 0; k < meas.Channels.Count; k++)
                                    {
                                        WaveformDescription wfmDesc = new WaveformDescription(tvd.FilePath, i, k, WaveformType.YT, Color.Red, false, 0, 0);
                                        traceDescriptions.Add(wfmDesc);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    WaveformDescription wfmDesc = new WaveformDescription(tvd.FilePath, tvd.MeasurementNumber, tvd.Channel, WaveformType.YT, Color.Red, false, 0, 0);
                    traceDescriptions.Add(wfmDesc);
                }
            }
            else if (e.Data.GetDataPresent(typeof(TpcWaveform)) || e.Data.GetDataPresent(typeof(TpcFileWaveform)))
            {
                TpcWaveformBase wfm = (TpcWaveformBase)e.Data.GetData(typeof(TpcWaveform));
                if (wfm == null)
                {
                    wfm = (TpcFileWaveform)e.Data.GetData(typeof(TpcFileWaveform));
                }
                traceDescriptions.Add(wfm.GetDescription());
            }
            else if (e.Data.GetDataPresent(typeof(WaveformDisplay.DraggedTrace)))
            {
                WaveformDisplay.DraggedTrace dt = (WaveformDisplay.DraggedTrace)e.Data.GetData(typeof(WaveformDisplay.DraggedTrace));
                traceDescriptions.Add(dt.TraceReference.GetDescription());
            }

            // The last index is the "+" row or column.
            int last = VerticalLayout ? dataTable.Rows.Count - 1 : dataTable.Columns.Count - 1;
            if (last == idx)
            {
                SelectScalarFunction(idx, traceDescriptions);
                return;
            }

            if (traceDescriptions.Count != 1 || _cellData[idx].Function == null)
            {
                return;
            }

            _cellData[idx].Function.TraceParameter.TraceDescription.TraceDesc = traceDescriptions[0];
            InvalidateAll();
        }

        /// <summary>
        /// Every drag is accepted as a copy; DragDrop decides what to do with the data.
        /// </summary>
        private void dataTable_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Moves the four display subscriptions from the old display to the new one, or to none,
        /// then rebuilds and recalculates so results refer to the new display.
        /// </summary>
        private void DependentWindowControl_OnWfmDisplayChanged(object sender, WfmDisplayChangedEventArgs e)
        {
            if (_wfmInst != null)
            {
                _wfmInst.CursorValueChanged -= new EventHandler(this.WfmDisplayInstance_OnCursorValueChanged);
                _wfmInst.WaveformDataChanged -= new EventHandler(_wfmInst_WaveformDataChanged);
                _wfmInst.AxisModeChanged -= new EventHandler(WfmDisplayInstance_OnAxisModeChanged);
                _wfmInst.WaveformsDeleted -= new EventHandler<WaveformEventArgs>(WfmDisplayInstance_OnWaveformsDeleted);
            }

            _wfmInst = e.WfmDisplay;

            if (_wfmInst != null)
            {
                _wfmInst.CursorValueChanged += new EventHandler(this.WfmDisplayInstance_OnCursorValueChanged);
                _wfmInst.WaveformDataChanged += new EventHandler(_wfmInst_WaveformDataChanged);
                _wfmInst.AxisModeChanged += new EventHandler(WfmDisplayInstance_OnAxisModeChanged);
                _wfmInst.WaveformsDeleted += new EventHandler<WaveformEventArgs>(WfmDisplayInstance_OnWaveformsDeleted);
            }
            UpdateTable();
            StartCalculations();
        }

        /// <summary>
        /// Compares the new cursor positions with the stored ones over the length of the new array.
        /// Only a difference, or a missing array on either side, marks the table dirty and stores
        /// the new positions.
        /// </summary>
        private void WfmDisplayInstance_OnCursorValueChanged(object sender, EventArgs e)
        {
            var cursorPos = WfmDisplayInstance.GetAllCrsPositions();
            bool b = false;
            if (_previousCursorPos == null || cursorPos == null)
            {
                b = true;
            }
            else
            {
                for (int i = 0; i < cursorPos.Length; i++)
                {
                    if (_previousCursorPos[i] != cursorPos[i])
                    {
                        b = true;
                    }
                }
            }

            if (b)
            {
                InvalidateAll();
                _previousCursorPos = cursorPos;
            }
        }

        private void _wfmInst_WaveformDataChanged(object sender, EventArgs e)
        {
            InvalidateAll();
        }

        private void WfmDisplayInstance_OnAxisModeChanged(object sender, EventArgs e)
        {
            InvalidateAll();
        }

        private void WfmDisplayInstance_OnWaveformsDeleted(object sender, WaveformEventArgs e)
        {
        }

        /// <summary>
        /// Invalidate all items in the ScalarTable when the TPC system changes.
        /// </summary>
        private void TpcSystemHolder_OnTpcSystemChanged(object sender, EventArgs e)
        {
            InvalidateAll();
        }

        private void TpcSystemHolder_OnNewMeasurementStarted(object sender, NewMeasurementStartedEventArgs e)
        {
        }

        /// <summary>
        /// Invalidate all items in the ScalarTable if new data is available.
        /// </summary>
        private void TpcSystemHolder_OnNewDataAvailable(object sender, NewDataAvailableEventArgs e)
        {
            // New data only marks the table dirty when the system and its status exist; the timer
            // then decides whether to calculate.
            TransPCSystem theSystem = TpcSystemHolder.TheTpcSystem;
            if (theSystem != null && theSystem.Status != null)
            {
                InvalidateAll();
            }
        }

        /// <summary>
        /// Marks the table dirty when recording stops, so a table whose updates were held during
        /// recording catches up.
        /// </summary>
        private void TpcSystemHolder_RecordingStatusChanged(object sender, RecordingStatusChangedEventArgs e)
        {
            TransPCSystem theSystem = TpcSystemHolder.TheTpcSystem;
            if (theSystem != null && theSystem.Status != null && !theSystem.Status.IsRecordingActive)
            {
                InvalidateAll();
            }
        }

        private void chkDisableUpdateOnRecordingActive_CheckedChanged(object sender, EventArgs e)
        {
            CheckStateCheckbox();
        }

        /// <summary>
        /// When the table is dirty and both system and display exist, starts calculations unless
        /// recording is active with the checkbox checked; in that case the flag stays set until
        /// recording ends. An ObjectDisposedException keeps the flag set for the next tick, while
        /// any other exception drops the request.
        /// </summary>
        private void invalidateTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (_invalidateTimerFlag)
                {
                    TransPCSystem theSystem = TpcSystemHolder.TheTpcSystem;
                    if (theSystem != null && theSystem.Status != null && dependentWindowControl.WfmDisplayInstance != null)
                    {
                        if (!(theSystem.IsRecording() && chkDisableUpdateOnRecordingActive.Checked))
                        {
                            try
                            {
                                StartCalculations();
                                _invalidateTimerFlag = false;
                            }
                            catch (ObjectDisposedException)
                            {
                                _invalidateTimerFlag = true;
                            }
                            catch (Exception)
                            {
                                _invalidateTimerFlag = false;
                            }
                        }
                    }
                }
            }
            catch (ObjectDisposedException)
            { }
        }

        /// <summary>
        /// Writes results into the grid first, then marks the calculation done and clears the job
        /// through CalcJobAborted, which may start a queued rerun and so set the done flag back to
        /// false.
        /// </summary>
        private void CalcJobCompleted()
        {
            RefreshValues();
            _asyncCalcDone = true;
            CalcJobAborted();
        }

        /// <summary>
        /// Clears the job reference. A queued request starts a new run at once; otherwise the
        /// calculation counts as done.
        /// </summary>
        private void CalcJobAborted()
        {
            _pendingJob = null;
            if (_pendingJobFlag)
            {
                _pendingJobFlag = false;
                StartCalculations();
                return;
            }
            _asyncCalcDone = true;
        }

        #region ISnapshot Members

        /// <summary>
        /// Renders at the size the table currently occupies on screen.
        /// </summary>
        public System.Drawing.Image GetSnapshot(bool useVector, int dpi)
        {
            SizeF size = CurrentSizeOnScreen;
            return GetSnapshot((int)size.Width, (int)size.Height, dpi, useVector);
        }

        public string Snapshot(string FilePath, int dpi, bool useVector)
        {
            SizeF size = CurrentSizeOnScreen;
            return this.Snapshot(FilePath, (int)size.Width, (int)size.Height, dpi, useVector);
        }

        /// <summary>
        /// Renders the table into an image with a white background at the given resolution.
        /// </summary>
        public Image GetSnapshot(int width, int height, int dpi, bool useVector)
        {
            ImageDrawingSurface ds = new ImageDrawingSurface(width, height, useVector, this);
            GenericTableDrawingElement gt = new GenericTableDrawingElement(this);
            ds.AddDrawing(gt);
            string ext = null;
            return ds.RenderToImage(ref ext, dpi, Color.White, false);
        }

        /// <summary>
        /// Negative sizes fall back to the on-screen size. FilePath is passed by reference to
        /// RenderToImage, so the returned path is whatever the renderer leaves in it.
        /// </summary>
        public string Snapshot(string FilePath, int width, int height, int dpi, bool useVector)
        {
            if (width < 0 || height < 0)
            {
                SizeF size = CurrentSizeOnScreen;
                width = (int)size.Width;
                height = (int)size.Height;
            }
            ImageDrawingSurface ds = new ImageDrawingSurface(width, height, useVector, this);
            GenericTableDrawingElement gt = new GenericTableDrawingElement(this);
            ds.AddDrawing(gt);
            ds.RenderToImage(ref FilePath, dpi, Color.White, true);

            return FilePath;
        }

        #endregion ISnapshot

        /// <summary>
        /// Returns the title of the tab page holding this control when the parent is a tab control
        /// that knows such a page, and "" otherwise.
        /// </summary>
        public string Title
        {
            get
            {
                Crownwood.DotNetMagic.Controls.TabControl tt = this.Parent as Crownwood.DotNetMagic.Controls.TabControl;
                if (tt != null)
                {
                    Crownwood.DotNetMagic.Controls.TabPage tp = tt.TabPageFromControl(this);
                    if (tp != null)
                    {
                        return tp.Title;
                    }
                }
                return "";
            }
        }

        #region Initialize GUI

        /// <summary>
        /// Starts in-place editing on the first selected cell for the clicked entry. The cell's
        /// ReadOnly is lifted only for this edit; the next UpdateTable builds read-only cells
        /// again. Spacer entries and an empty selection do nothing.
        /// </summary>
        private void renameCellToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CellData cd = _cellData[_contextMenuFunctionIndex];

            if (cd.Function == null)
            {
                return;
            }

            DataGridViewCell cell = dataTable.SelectedCells.Count > 0 ? dataTable.SelectedCells[0] : null;

            if (cell == null)
            {
                return;
            }

            cell.ReadOnly = false;
            dataTable.CurrentCell = cell;

            dataTable.BeginEdit(true);
        }

        /// <summary>
        /// The edited text becomes the entry's HeaderText, with null stored as "", and the renamed
        /// name is switched on before the grid is rebuilt.
        /// </summary>
        private void dataTable_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            _contextMenuFunctionIndex = VerticalLayout ? e.RowIndex : e.ColumnIndex;
            CellData cd = _cellData[_contextMenuFunctionIndex];

            if (cd.Function == null)
            {
                return; // there is nothing to rename for this cell data  
            }

            cd.HeaderText = dataTable.Rows[e.RowIndex].Cells[e.ColumnIndex].Value == null ? "" : dataTable.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
            cd.ShowRenamedCell = true;

            UpdateTable();
            InvalidateAll();
        }

        /// <summary>
        /// Same toggle pattern as the cursor flag, for showing HeaderText instead of the generated
        /// name.
        /// </summary>
        private void showRenamedCellToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool newVal = !_cellData[_contextMenuFunctionIndex].ShowRenamedCell;
            foreach (DataGridViewCell cell in dataTable.SelectedCells)
            {
                int idx = VerticalLayout ? cell.RowIndex : cell.ColumnIndex;
                if (idx < _cellData.Count)
                {
                    _cellData[idx].ShowRenamedCell = newVal;
                }
            }
            _cellData[_contextMenuFunctionIndex].ShowRenamedCell = newVal;
            CellData cd = CellData.GetDefaultCellData();
            cd.ShowRenamedCell = newVal;
            CellData.SetDefaultCellData(cd, _ExternScalarTableElements);
            UpdateTable();
        }

        /// <summary>
        /// Designer setup. Move Up and Move Down share the left and right handlers, and the
        /// conditional-colour items of both menus share one handler. The checkbox starts checked.
        /// The grid accepts drops, does not add rows itself, hides its headers and shades
        /// alternating rows silver.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScalarFunctionTable_B));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.ctxMenuFunction = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ctxMenuItemFunction = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuFunctionSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ctxMenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemMoveLeft = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemMoveUp = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemMoveRight = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemMoveDown = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemAddEmptyLine = new System.Windows.Forms.ToolStripMenuItem();
            this.renameCellToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuFunctionSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.ctxMenuItemShowRenamedCell = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemShowCursor = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemShowBNCSource = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemShowFileName = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemShowUnit = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuFunctionSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ctxMenuFunctionItemHeaderFont = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuFunctionItemConditionalBackColor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.ctxMenuFunctionItemHorizontal = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuFunctionItemVertical = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuCellValue = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ctxMenuItemFont = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemFontColor = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuItemBackColor = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuCellItemConditionalBackColor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ctxMenuValueItemHorizontal = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenuValueItemVertical = new System.Windows.Forms.ToolStripMenuItem();
            this.chkDisableUpdateOnRecordingActive = new Solrilor.Controls.ButtonCheckboxDpi();
            this.dataTable = new System.Windows.Forms.DataGridView();
            this.colFunction = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tbLayout = new System.Windows.Forms.TableLayoutPanel();
            this.btSaveScalar = new Solrilor.Controls.ButtonDpi();
            this.dependentWindowControl = new Solrilor.Plots.DependentWindowControl();
            this.ctxMenuFunction.SuspendLayout();
            this.ctxMenuCellValue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).BeginInit();
            this.tbLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // ctxMenuFunction
            // 
            this.ctxMenuFunction.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMenuItemFunction,
            this.ctxMenuFunctionSeparator1,
            this.ctxMenuItemDelete,
            this.ctxMenuItemMoveLeft,
            this.ctxMenuItemMoveUp,
            this.ctxMenuItemMoveRight,
            this.ctxMenuItemMoveDown,
            this.ctxMenuItemCopy,
            this.ctxMenuItemAddEmptyLine,
            this.renameCellToolStripMenuItem,
            this.ctxMenuFunctionSeparator2,
            this.ctxMenuItemShowRenamedCell,
            this.ctxMenuItemShowCursor,
            this.ctxMenuItemShowBNCSource,
            this.ctxMenuItemShowFileName,
            this.ctxMenuItemShowUnit,
            this.ctxMenuFunctionSeparator3,
            this.ctxMenuFunctionItemHeaderFont,
            this.ctxMenuFunctionItemConditionalBackColor,
            this.toolStripSeparator2,
            this.ctxMenuFunctionItemHorizontal,
            this.ctxMenuFunctionItemVertical});
            this.ctxMenuFunction.Name = "ctxMenuFunction";
            resources.ApplyResources(this.ctxMenuFunction, "ctxMenuFunction");
            this.ctxMenuFunction.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenuFunction_Opening);
            // 
            // ctxMenuItemFunction
            // 
            this.ctxMenuItemFunction.Name = "ctxMenuItemFunction";
            resources.ApplyResources(this.ctxMenuItemFunction, "ctxMenuItemFunction");
            this.ctxMenuItemFunction.Click += new System.EventHandler(this.ctxMenuItemFunction_Click);
            // 
            // ctxMenuFunctionSeparator1
            // 
            this.ctxMenuFunctionSeparator1.Name = "ctxMenuFunctionSeparator1";
            resources.ApplyResources(this.ctxMenuFunctionSeparator1, "ctxMenuFunctionSeparator1");
            // 
            // ctxMenuItemDelete
            // 
            this.ctxMenuItemDelete.Name = "ctxMenuItemDelete";
            resources.ApplyResources(this.ctxMenuItemDelete, "ctxMenuItemDelete");
            this.ctxMenuItemDelete.Click += new System.EventHandler(this.ctxMenuItemDelete_Click);
            // 
            // ctxMenuItemMoveLeft
            // 
            this.ctxMenuItemMoveLeft.Name = "ctxMenuItemMoveLeft";
            resources.ApplyResources(this.ctxMenuItemMoveLeft, "ctxMenuItemMoveLeft");
            this.ctxMenuItemMoveLeft.Click += new System.EventHandler(this.ctxMenuItemMoveLeft_Click);
            // 
            // ctxMenuItemMoveUp
            // 
            this.ctxMenuItemMoveUp.Name = "ctxMenuItemMoveUp";
            resources.ApplyResources(this.ctxMenuItemMoveUp, "ctxMenuItemMoveUp");
            this.ctxMenuItemMoveUp.Click += new System.EventHandler(this.ctxMenuItemMoveLeft_Click);
            // 
            // ctxMenuItemMoveRight
            // 
            this.ctxMenuItemMoveRight.Name = "ctxMenuItemMoveRight";
            resources.ApplyResources(this.ctxMenuItemMoveRight, "ctxMenuItemMoveRight");
            this.ctxMenuItemMoveRight.Click += new System.EventHandler(this.ctxMenuItemMoveRight_Click);
            // 
            // ctxMenuItemMoveDown
            // 
            this.ctxMenuItemMoveDown.Name = "ctxMenuItemMoveDown";
            resources.ApplyResources(this.ctxMenuItemMoveDown, "ctxMenuItemMoveDown");
            this.ctxMenuItemMoveDown.Click += new System.EventHandler(this.ctxMenuItemMoveRight_Click);
            // 
            // ctxMenuItemCopy
            // 
            this.ctxMenuItemCopy.Name = "ctxMenuItemCopy";
            resources.ApplyResources(this.ctxMenuItemCopy, "ctxMenuItemCopy");
            this.ctxMenuItemCopy.Click += new System.EventHandler(this.ctxMenuItemCopy_Click);
            // 
            // ctxMenuItemAddEmptyLine
            // 
            this.ctxMenuItemAddEmptyLine.Name = "ctxMenuItemAddEmptyLine";
            resources.ApplyResources(this.ctxMenuItemAddEmptyLine, "ctxMenuItemAddEmptyLine");
            this.ctxMenuItemAddEmptyLine.Click += new System.EventHandler(this.ctxMenuItemAddEmptyLine_Click);
            // 
            // renameCellToolStripMenuItem
            // 
            this.renameCellToolStripMenuItem.Name = "renameCellToolStripMenuItem";
            resources.ApplyResources(this.renameCellToolStripMenuItem, "renameCellToolStripMenuItem");
            this.renameCellToolStripMenuItem.Click += new System.EventHandler(this.renameCellToolStripMenuItem_Click);
            // 
            // ctxMenuFunctionSeparator2
            // 
            this.ctxMenuFunctionSeparator2.Name = "ctxMenuFunctionSeparator2";
            resources.ApplyResources(this.ctxMenuFunctionSeparator2, "ctxMenuFunctionSeparator2");
            // 
            // ctxMenuItemShowRenamedCell
            // 
            this.ctxMenuItemShowRenamedCell.Name = "ctxMenuItemShowRenamedCell";
            resources.ApplyResources(this.ctxMenuItemShowRenamedCell, "ctxMenuItemShowRenamedCell");
            this.ctxMenuItemShowRenamedCell.Click += new System.EventHandler(this.showRenamedCellToolStripMenuItem_Click);
            // 
            // ctxMenuItemShowCursor
            // 
            this.ctxMenuItemShowCursor.Name = "ctxMenuItemShowCursor";
            resources.ApplyResources(this.ctxMenuItemShowCursor, "ctxMenuItemShowCursor");
            this.ctxMenuItemShowCursor.Click += new System.EventHandler(this.ctxMenuItemShowCursor_Click);
            // 
            // ctxMenuItemShowBNCSource
            // 
            this.ctxMenuItemShowBNCSource.Name = "ctxMenuItemShowBNCSource";
            resources.ApplyResources(this.ctxMenuItemShowBNCSource, "ctxMenuItemShowBNCSource");
            this.ctxMenuItemShowBNCSource.Click += new System.EventHandler(this.ctxMenuItemShowSource_Click);
            // 
            // ctxMenuItemShowFileName
            // 
            this.ctxMenuItemShowFileName.Name = "ctxMenuItemShowFileName";
            resources.ApplyResources(this.ctxMenuItemShowFileName, "ctxMenuItemShowFileName");
            this.ctxMenuItemShowFileName.Click += new System.EventHandler(this.ctxMenuItemShowFileName_Click);
            // 
            // ctxMenuItemShowUnit
            // 
            this.ctxMenuItemShowUnit.Name = "ctxMenuItemShowUnit";
            resources.ApplyResources(this.ctxMenuItemShowUnit, "ctxMenuItemShowUnit");
            this.ctxMenuItemShowUnit.Click += new System.EventHandler(this.ctxMenuItemShowUnit_Click);
            // 
            // ctxMenuFunctionSeparator3
            // 
            this.ctxMenuFunctionSeparator3.Name = "ctxMenuFunctionSeparator3";
            resources.ApplyResources(this.ctxMenuFunctionSeparator3, "ctxMenuFunctionSeparator3");
            // 
            // ctxMenuFunctionItemHeaderFont
            // 
            this.ctxMenuFunctionItemHeaderFont.Name = "ctxMenuFunctionItemHeaderFont";
            resources.ApplyResources(this.ctxMenuFunctionItemHeaderFont, "ctxMenuFunctionItemHeaderFont");
            this.ctxMenuFunctionItemHeaderFont.Click += new System.EventHandler(this.ctxMenuFunctionItemHeaderFont_Click);
            // 
            // ctxMenuFunctionItemConditionalBackColor
            // 
            this.ctxMenuFunctionItemConditionalBackColor.Name = "ctxMenuFunctionItemConditionalBackColor";
            resources.ApplyResources(this.ctxMenuFunctionItemConditionalBackColor, "ctxMenuFunctionItemConditionalBackColor");
            this.ctxMenuFunctionItemConditionalBackColor.Click += new System.EventHandler(this.ctxMenuFunctionItemConditionalBackColor_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // ctxMenuFunctionItemHorizontal
            // 
            this.ctxMenuFunctionItemHorizontal.Name = "ctxMenuFunctionItemHorizontal";
            resources.ApplyResources(this.ctxMenuFunctionItemHorizontal, "ctxMenuFunctionItemHorizontal");
            this.ctxMenuFunctionItemHorizontal.Click += new System.EventHandler(this.ctxMenuSwitchToHorizontal_Click);
            // 
            // ctxMenuFunctionItemVertical
            // 
            this.ctxMenuFunctionItemVertical.Name = "ctxMenuFunctionItemVertical";
            resources.ApplyResources(this.ctxMenuFunctionItemVertical, "ctxMenuFunctionItemVertical");
            this.ctxMenuFunctionItemVertical.Click += new System.EventHandler(this.ctxMenuSwitchToVertical_Click);
            // 
            // ctxMenuCellValue
            // 
            this.ctxMenuCellValue.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctxMenuItemFont,
            this.ctxMenuItemFontColor,
            this.ctxMenuItemBackColor,
            this.ctxMenuCellItemConditionalBackColor,
            this.toolStripSeparator1,
            this.ctxMenuValueItemHorizontal,
            this.ctxMenuValueItemVertical});
            this.ctxMenuCellValue.Name = "ctxMenuCellValue";
            resources.ApplyResources(this.ctxMenuCellValue, "ctxMenuCellValue");
            // 
            // ctxMenuItemFont
            // 
            this.ctxMenuItemFont.Name = "ctxMenuItemFont";
            resources.ApplyResources(this.ctxMenuItemFont, "ctxMenuItemFont");
            this.ctxMenuItemFont.Click += new System.EventHandler(this.ctxMenuItemFont_Click);
            // 
            // ctxMenuItemFontColor
            // 
            this.ctxMenuItemFontColor.Name = "ctxMenuItemFontColor";
            resources.ApplyResources(this.ctxMenuItemFontColor, "ctxMenuItemFontColor");
            this.ctxMenuItemFontColor.Click += new System.EventHandler(this.ctxMenuItemFontColor_Click);
            // 
            // ctxMenuItemBackColor
            // 
            this.ctxMenuItemBackColor.Name = "ctxMenuItemBackColor";
            resources.ApplyResources(this.ctxMenuItemBackColor, "ctxMenuItemBackColor");
            this.ctxMenuItemBackColor.Click += new System.EventHandler(this.ctxMenuItemBackColor_Click);
            // 
            // ctxMenuCellItemConditionalBackColor
            // 
            this.ctxMenuCellItemConditionalBackColor.Name = "ctxMenuCellItemConditionalBackColor";
            resources.ApplyResources(this.ctxMenuCellItemConditionalBackColor, "ctxMenuCellItemConditionalBackColor");
            this.ctxMenuCellItemConditionalBackColor.Click += new System.EventHandler(this.ctxMenuFunctionItemConditionalBackColor_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // ctxMenuValueItemHorizontal
            // 
            this.ctxMenuValueItemHorizontal.Name = "ctxMenuValueItemHorizontal";
            resources.ApplyResources(this.ctxMenuValueItemHorizontal, "ctxMenuValueItemHorizontal");
            this.ctxMenuValueItemHorizontal.Click += new System.EventHandler(this.ctxMenuSwitchToHorizontal_Click);
            // 
            // ctxMenuValueItemVertical
            // 
            this.ctxMenuValueItemVertical.Name = "ctxMenuValueItemVertical";
            resources.ApplyResources(this.ctxMenuValueItemVertical, "ctxMenuValueItemVertical");
            this.ctxMenuValueItemVertical.Click += new System.EventHandler(this.ctxMenuSwitchToVertical_Click);
            // 
            // chkDisableUpdateOnRecordingActive
            // 
            resources.ApplyResources(this.chkDisableUpdateOnRecordingActive, "chkDisableUpdateOnRecordingActive");
            this.chkDisableUpdateOnRecordingActive.Appearance = System.Windows.Forms.Appearance.Button;
            this.chkDisableUpdateOnRecordingActive.Checked = true;
            this.chkDisableUpdateOnRecordingActive.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkDisableUpdateOnRecordingActive.Image = global::Solrilor.ScalarTables.ResScalarFunctions.arrow_circle_double;
            this.chkDisableUpdateOnRecordingActive.Name = "chkDisableUpdateOnRecordingActive";
            this.chkDisableUpdateOnRecordingActive.CheckedChanged += new System.EventHandler(this.chkDisableUpdateOnRecordingActive_CheckedChanged);
            // 
            // dataTable
            // 
            this.dataTable.AllowDrop = true;
            this.dataTable.AllowUserToAddRows = false;
            this.dataTable.AllowUserToOrderColumns = true;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Silver;
            this.dataTable.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.ControlLight;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.HotTrack;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataTable.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataTable.ColumnHeadersVisible = false;
            this.dataTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colFunction});
            this.tbLayout.SetColumnSpan(this.dataTable, 3);
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.HotTrack;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataTable.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.dataTable, "dataTable");
            this.dataTable.EnableHeadersVisualStyles = false;
            this.dataTable.GridColor = System.Drawing.SystemColors.ControlDarkDark;
            this.dataTable.Name = "dataTable";
            this.dataTable.RowHeadersVisible = false;
            this.dataTable.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
            this.dataTable.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataTable_CellMouseDoubleClick);
            this.dataTable.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataTable_CellMouseDown);
            this.dataTable.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataTable_ColumnWidthChanged);
            this.dataTable.RowHeightChanged += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataTable_RowHeightChanged);
            this.dataTable.DragDrop += new System.Windows.Forms.DragEventHandler(this.dataTable_DragDrop);
            this.dataTable.DragOver += new System.Windows.Forms.DragEventHandler(this.dataTable_DragOver);
            this.dataTable.Resize += new System.EventHandler(this.dataTable_Resize);
            // 
            // colFunction
            // 
            resources.ApplyResources(this.colFunction, "colFunction");
            this.colFunction.Name = "colFunction";
            // 
            // tbLayout
            // 
            resources.ApplyResources(this.tbLayout, "tbLayout");
            this.tbLayout.Controls.Add(this.dataTable, 0, 1);
            this.tbLayout.Controls.Add(this.chkDisableUpdateOnRecordingActive, 0, 0);
            this.tbLayout.Controls.Add(this.btSaveScalar, 1, 0);
            this.tbLayout.Controls.Add(this.dependentWindowControl, 2, 0);
            this.tbLayout.Name = "tbLayout";
            // 
            // btSaveScalar
            // 
            resources.ApplyResources(this.btSaveScalar, "btSaveScalar");
            this.btSaveScalar.Image = global::Solrilor.ScalarTables.ResScalarFunctions.SaveScalar;
            this.btSaveScalar.Name = "btSaveScalar";
            this.btSaveScalar.Click += new System.EventHandler(this.btSaveScalar_Click);
            // 
            // dependentWindowControl
            // 
            resources.ApplyResources(this.dependentWindowControl, "dependentWindowControl");
            this.dependentWindowControl.Name = "dependentWindowControl";
            this.dependentWindowControl.WfmDisplayChanged += new System.EventHandler<Solrilor.Plots.WfmDisplayChangedEventArgs>(this.DependentWindowControl_OnWfmDisplayChanged);
            this.dependentWindowControl.InvalidateControlChanged += new System.EventHandler(this.dependentWindowControl_RulerFromDisplayChanged);
            // 
            // ScalarFunctionTable_B
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbLayout);
            this.Name = "ScalarFunctionTable_B";
            this.ctxMenuFunction.ResumeLayout(false);
            this.ctxMenuCellValue.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataTable)).EndInit();
            this.tbLayout.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
