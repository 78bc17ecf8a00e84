/*
 * Shows a table of scalar function results for the traces of one waveform display. Each grid row
 * names a trace source and two cursors, column 0 shows the trace label, and each further grid
 * column c shows the function held in description column c-1. Any change calls StartCalculation,
 * which only sets a flag. A one-shot thread-pool timer polls that flag every 160 ms and starts the
 * worker, whose pass through Calculate hands trace data to ScalarFunctionTableData and re-arms the
 * timer when it completes. The table's ValueChanged marks the grid for a repaint on the next
 * Application.Idle, and the grid, in virtual mode, pulls each cell's text through CellValueNeeded
 * and GetCellText.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Solrilor.Controls;
using Solrilor.DataSources;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.HdfFiles.FileTypes;
using Solrilor.Interfaces.Gdi;
using Solrilor.Plots;
using Solrilor.ScalarTables.Common;
using Solrilor.SignalProcessing;
using Solrilor.SignalProcessing.Solrilor;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Win32.Dialog;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices;
using Solrilor.Graph.MainDrawings;
using Solrilor.Experiment;
using WfmSlaveMode = Solrilor.Plots.WaveformDisplay.WfmSlaveMode;

namespace Solrilor.ScalarTables.ScalarTableA
{
	/// <summary>
	/// A grid control that serves as a generic scalar table, draws itself into a GDI context for
	/// printing and takes image snapshots; the persisted layout lives in _table.Description, and
	/// the grid is rebuilt from it.
	/// </summary>
	public	 class ScalarFunctionTable_A : UserControl, IGenericScalarTable, IControlDrawing, ISnapshot
	{
		#region Default Callbacks

		/// <summary>
		/// Path picked in the last save dialog; it is null until the first save and prefills the
		/// file name of later dialogs.
		/// </summary>
		private string _lastSFTableSavePath;

		/// <summary>
		/// The display whose events this control is subscribed to, kept apart from
		/// dependentWindowControl.WfmDisplayInstance so that handlers can be removed from the old
		/// display when it is replaced and in Dispose.
		/// </summary>
		private WaveformDisplay _waveformDisplayInstance;

		/// <summary>
		/// Recalculation request: set by StartCalculation, cleared by timer1_Tick once the worker
		/// has been started.
		/// </summary>
		private bool _timer1Flag = false;
		/// <summary>
		/// Set from Table_OnChanged, possibly on the worker thread, and consumed on the UI thread
		/// by Application_Idle, which invalidates the dirty grid columns.
		/// </summary>
		private bool _timer2Flag = false;
		/// <summary>
		/// Runs Calculate off the UI thread; its completion handler re-arms _timer1.
		/// </summary>
		private TaskWorker _worker = new TaskWorker();
		private ScalarFunctionTableData _table;
		/// <summary>
		/// One-shot timer, never periodic: every tick or worker completion arms it again for one
		/// more _timer1Interval; Dispose sets it to null under _lockTimer.
		/// </summary>
		private System.Threading.Timer _timer1;
		/// <summary>
		/// Delay in milliseconds between two polls of _timer1Flag.
		/// </summary>
		private int _timer1Interval = 160;
		/// <summary>
		/// Guards _timer1 between the tick, the worker completion and Dispose.
		/// </summary>
		private readonly object _lockTimer = new object();
		/// <summary>
		/// Row-label options toggled from the top-left corner menu and read by GetCellText when it
		/// builds the trace column text.
		/// </summary>
		private bool _showRowSource = true;
		private bool _showRowFileName = true;
		private bool _showRowCursors = true;
		/// <summary>
		/// Static, so every table instance shares one value; SetMainform in each constructor
		/// overwrites it, leaving the last value set for all instances.
		/// </summary>
		private static IExternScalarTableElements _ScalarTableExternElements;
        /// <summary>
        /// Cursor positions seen by the last recalculating cursor event; null means cursors A and B
        /// were not valid then.
        /// </summary>
        private double? prevCrsA = null;
        private double? prevCrsB = null;
        /// <summary>
        /// Positions of all cursors at the last recalculating cursor event, compared element by
        /// element to spot changes.
        /// </summary>
        private double[] prevCrsC = null;

		/// <summary>
		/// Wires the grid, timer, worker and the global event sources. The timer is created unarmed
		/// and only armed on the last line, so the first tick finds every handler in place.
		/// </summary>
		public ScalarFunctionTable_A(IExternDisplayElements externDisplayElements,
			IExternScalarTableElements externScalarTableElements)
		{
			
			InitializeComponent();
			Application.Idle += new EventHandler(Application_Idle);
			
			// No due time is given, so the timer stays idle until the Change call at the end of
			// the constructor.
			_timer1 = new System.Threading.Timer(new TimerCallback(timer1_Tick));
			
			_worker.DoWork += _worker_DoWork;
			_worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
			Solrilor.Utils.ApplicationVersion.Instance.ApplicationVersionTypeChanged += Instance_ApplicationVersionTypeChanged;
			this.SuspendLayout();
			
            // The table can follow a display in Normal, Zoom or FFT mode only.
            WfmSlaveMode[] slaveModes = {WfmSlaveMode.Normal, WfmSlaveMode.Zoom, WfmSlaveMode.FFT};
            this.dependentWindowControl.Initialize(externDisplayElements, slaveModes, this);
            SetMainform(externScalarTableElements);

            
            _table = new ScalarFunctionTableData();


			// Sets the look of the recording button and, through StartCalculation, raises a
			// recalculation request that the first tick will serve.
			CheckStateCheckbox();
			this.ResumeLayout(true);
			// This is the instance whose ValueChanged drives grid repaints, and the one all later
			// code works on.
			_table = new ScalarFunctionTableData();
			_table.ValueChanged += new EventHandler(this.Table_OnChanged);
			// Builds the grid from the description, including the trailing empty function column.
			UpdateRowsAndColumns();
			// Any change of the hardware system, its error state or installed boards, or fresh
			// data, requests a full recalculation.
			TpcSystemHolder.TpcSystemChanged += TpcSystemHolder_OnTpcSystemChanged;
			TpcSystemHolder.ErrorStatusChanged += TpcSystemHolder_OnTpcSystemChanged;
			TpcSystemHolder.InstalledHardwareChanged += TpcSystemHolder_OnTpcSystemChanged;
			TpcSystemHolder.NewMeasurementStarted += TpcSystemHolder_OnNewMeasurementStarted;
			TpcSystemHolder.NewDataAvailable += new EventHandler<NewDataAvailableEventArgs>(TpcSystemHolder_OnNewDataAvailable);
			var toolTip = new ToolTip();
			toolTip.SetToolTip(btSaveScalar, ResScalarFunctions.SaveScalarTable);
			// DoubleBuffered is a protected property of DataGridView, so it is set through
			// reflection to cut flicker from the frequent invalidations.
			typeof (DataGridView).InvokeMember("DoubleBuffered", BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, dataGridView1, new object[] {true});
            dataGridView1.ClearSelection();
			Tpc5FileManager.FinishedAsynchronLoading += Tpc5FileManager_FinishedAsynchronLoading;
			Solrilor.DataSources.ReferenceManager.Instance.ReferenceChanged += Instance_ReferenceChanged;
			// First arming of the one-shot timer; from now on ticks and worker completions keep
			// the polling loop going.
			_timer1.Change(_timer1Interval, Timeout.Infinite);

		}

		/// <summary>
		/// When the application switches to the Basis version type, function columns that version
		/// does not enable are deleted, the grid is rebuilt and values are recalculated; other
		/// version types change nothing.
		/// </summary>
		void Instance_ApplicationVersionTypeChanged(object sender, ApplicationEventArgs e)
		{
			if (e.VersionType == ApplicationVersionType.Basis)
			{
				// Indices are collected first so the column list is not changed while it is being
				// walked.
				List<int> columnsToBeDeleted = new List<int>();
				for (int i = 0; i < TableData.Description.Columns.Count; i++)
				{
					var c = TableData.Description.Columns[i];
					if (!ScalarFunctionDescription.IsFunctionEnabled(c.ScalarFunction.ID))
					{
						columnsToBeDeleted.Add(i);
					}
				}
				foreach (var item in columnsToBeDeleted)
				{
					TableData.DeleteColumn(item);
				}
				UpdateRowsAndColumns();
				this.StartCalculation();
			}
		}

		public ScalarFunctionTableData TableData
		{
			get { return _table; }
		}

		private void Tpc5FileManager_FinishedAsynchronLoading(object sender, EventArgs e)
		{
			InvalidateAll();
		}

		/// <summary>
		/// Exports the grid as tab-separated text; cancelling the dialog writes nothing, and a
		/// write failure is shown in a message box instead of being thrown.
		/// </summary>
		private void btSaveScalar_Click(object sender, EventArgs e)
		{
			using (var saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Filter = "TextFile (*.txt)|*.txt";
				if (!string.IsNullOrEmpty(_lastSFTableSavePath)) saveFileDialog.FileName = _lastSFTableSavePath;
				if (DialogResult.Cancel == saveFileDialog.ShowDialog()) return;
				_lastSFTableSavePath = saveFileDialog.FileName;
			}
			try
			{
				File.WriteAllText(_lastSFTableSavePath, ExportCells());
			}
			catch (Exception exception)
			{
				MsgBox.Show(exception.ToString());
			}
		}

		/// <summary>
		/// Raised by the dependent window control; trace labels depend on the display, so column 0
		/// texts are rebuilt before the recalculation; any exception is swallowed.
		/// </summary>
		private void dependentWindowControl_RulerFromDisplayChanged(object sender, EventArgs e)
		{
			try
			{
				UpdateRowsAndColumns();
				for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
				{
					dataGridView1.Rows[i].Cells[0].Value = GetCellText(i, 0);
				}
				StartCalculation();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Same rebuild of grid and trace labels as the ruler handler, but without requesting a
		/// recalculation.
		/// </summary>
		public void  InvalidateDataGridView()
		{
				 
			UpdateRowsAndColumns();
			for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
			{
				dataGridView1.Rows[i].Cells[0].Value = GetCellText(i, 0);
			}
			dataGridView1.Invalidate();

		}
		/// <summary>
		/// Styles the recording button for its state. When checked, timer1_Tick starts no
		/// calculation while the system is recording; the state is saved as IsActive in
		/// GetPageDescription.
		/// </summary>
		private void CheckStateCheckbox()
		{
			this.chkDisableUpdateOnRecordingActive.FlatAppearance.BorderSize = 2;
			if (this.chkDisableUpdateOnRecordingActive.Checked)
			{
				this.chkDisableUpdateOnRecordingActive.FlatAppearance.BorderColor = System.Drawing.Color.Red;
				this.chkDisableUpdateOnRecordingActive.FlatAppearance.CheckedBackColor = System.Drawing.Color.LightGray;
				this.chkDisableUpdateOnRecordingActive.Image = ResScalarFunctions.arrow_circle_double;
			}
			else
			{
				this.chkDisableUpdateOnRecordingActive.BackColor = System.Drawing.Color.LightGray;
				this.chkDisableUpdateOnRecordingActive.FlatAppearance.BorderColor = System.Drawing.Color.ForestGreen;
				this.chkDisableUpdateOnRecordingActive.Image = ResScalarFunctions.stop;
			}
			// Unchecking during a recording lets the pending request run on the next tick.
			StartCalculation();
		}
		#endregion


		#region Dispose method
		/// <summary>
		/// Static events of TpcSystemHolder, Tpc5FileManager, ReferenceManager and
		/// ApplicationVersion hold a reference to every subscriber, so each subscription made in
		/// the constructor is removed here to let the control be collected.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				Application.Idle -= new EventHandler(Application_Idle);
				Solrilor.DataSources.ReferenceManager.Instance.ReferenceChanged -= Instance_ReferenceChanged;
				Solrilor.Utils.ApplicationVersion.Instance.ApplicationVersionTypeChanged -= Instance_ApplicationVersionTypeChanged;
				// Disposing and nulling the timer under the lock makes a tick already queued on
				// the thread pool return at its null check.
				lock (_lockTimer)
				{
					_timer1.Dispose();
					_timer1 = null;
				}
				// Asks a running pass to stop before the worker's handlers are removed.
				_worker.CancelAsync();
				_worker.DoWork -= _worker_DoWork;
				_worker.RunWorkerCompleted -= _worker_RunWorkerCompleted;
				_worker.Dispose();
				TpcSystemHolder.TpcSystemChanged -= TpcSystemHolder_OnTpcSystemChanged;
				TpcSystemHolder.ErrorStatusChanged -= TpcSystemHolder_OnTpcSystemChanged;
				TpcSystemHolder.InstalledHardwareChanged -= TpcSystemHolder_OnTpcSystemChanged;
				TpcSystemHolder.NewMeasurementStarted -= TpcSystemHolder_OnNewMeasurementStarted;
				TpcSystemHolder.NewDataAvailable -= TpcSystemHolder_OnNewDataAvailable;
				Tpc5FileManager.FinishedAsynchronLoading -= Tpc5FileManager_FinishedAsynchronLoading;
				this.dependentWindowControl.InvalidateControlChanged -= dependentWindowControl_RulerFromDisplayChanged;
				// Display handlers are detached only if a display was ever attached in
				// DependentWindowControl_OnWfmDisplayChanged.
				if (_waveformDisplayInstance != null)
				{
					_waveformDisplayInstance.CursorValueChanged -= WfmDisplayInstance_OnCursorValueChanged;
					_waveformDisplayInstance.WaveformDataChanged -= _waveformDisplayInstance_WaveformDataChanged;
					_waveformDisplayInstance.AxisModeChanged -= WfmDisplayInstance_OnAxisModeChanged;
					_waveformDisplayInstance.WaveformsDeleted -= WfmDisplayInstance_OnWaveformsDeleted;
				}



				if (_table != null)
				{
					_table.ValueChanged -= new EventHandler(this.Table_OnChanged);
					_table.Dispose();
				}
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Event Handling

		/// <summary>
		/// Shared handler for system change, error status change and installed hardware change.
		/// </summary>
		private void TpcSystemHolder_OnTpcSystemChanged(object sender, EventArgs e)
		{
			this.InvalidateAll();
		}
		
		private void TpcSystemHolder_OnNewMeasurementStarted(object sender, NewMeasurementStartedEventArgs e)
		{
		}

		void TpcSystemHolder_OnNewDataAvailable(object sender, NewDataAvailableEventArgs e)
		{
			this.InvalidateAll();
		}

		/// <summary>
		/// May run on the worker thread, so it only sets a flag; Application_Idle does the grid
		/// work on the UI thread.
		/// </summary>
		private void Table_OnChanged(object sender, EventArgs e)
		{
			_timer2Flag = true;
		}
		#endregion
		/// <summary>
		/// Get the scalar function value of the table depending on the parameters
		/// </summary>
		/// <param name="traceName">trace name as string</param>
		/// <param name="scalarID">scalar function ID specified in ScalarTables.Common.SFuncID</param>
		/// <param name="cursors">cursor or cursors names as string</param>
		/// <returns>Value as double</returns>
		public double GetScalarValueDouble(string traceName, SFuncID scalarID, string cursors)
		{
			
			// Finds the grid row whose trace matches traceName and the grid column whose function
			// and cursor parameters match, then reads that cell. When several rows match, the last
			// one wins, since the loop keeps going. Returns 0 when no row or column matches or the
			// text does not parse.
			RowDescr rowndx = null;
		    int trcRow = -1;
            ColDescr colndx = null;
            int funcCol = -1;
            object[] cursor = new object[0];
			if (!string.IsNullOrEmpty(cursors))
			{
				
				// Cursor names such as "A_B" fill the first slots with their first characters,
				// leaving boxed int zeros behind: "A_B" gives {'A','B',0,0}. An empty string
				// leaves a zero-length array.
				cursor = new object[4] { 0, 0, 0, 0 };
				var temp = cursors.Split('_');
				for (int i = 0; i < cursor.Length; i++)
				{
                    if( temp.Length > i) cursor[i] = temp[i].ToCharArray()[0];
				}
			}
			
			for (int i = 0; i < this.PageDescription.Rows.Count;i++ )
			{
				rowndx = this.PageDescription.Rows[i];
				// The trace name is "<device><board><input>" with an optional "_<suffix>", e.g.
				// "2B3_Peak". The suffix must equal the amplitude scaling of an FFT trace, and
				// must be empty for YT and XY traces.
				var DevBoardInputStrArr = traceName.Split('_');
				// The trace name is split again on each row pass; the result does not depend on
				// the row.
				HardwareDescription BoardDescription;
				var suffix = "";
				if( DevBoardInputStrArr.Length == 1 )
				{
					BoardDescription = new HardwareDescription(traceName);
				}
				else
				{
					BoardDescription = new HardwareDescription(DevBoardInputStrArr[0]);
					suffix = DevBoardInputStrArr[1];
				}
				// FFT rows match only when device, board, input and amplitude-scaling name all
				// equal the parsed trace name.
				if (null != rowndx.TrcSrcDescr && 
					  rowndx.TrcSrcDescr.WaveformType == WaveformType.FFT)
				{
					if (!(BoardDescription.DeviceAddress.Equals(rowndx.TrcSrcDescr.DeviceIndex) &&
						BoardDescription.BoardAddress.Equals(rowndx.TrcSrcDescr.BoardAddr) &&
						BoardDescription.InputAddress.Equals(rowndx.TrcSrcDescr.Input) && 
                        rowndx.TrcSrcDescr.AmplitudeScaling.ToString().Equals(suffix)))
					{
						// Skips the YT/XY test below; an FFT row can match only through this
						// branch.
						continue;
					}
					else
                    {
                        trcRow = i;
                        continue;
					}
				}
				// YT and XY rows match only when the trace name carries no suffix.
				if (null != rowndx.TrcSrcDescr && (rowndx.TrcSrcDescr.WaveformType == WaveformType.YT || rowndx.TrcSrcDescr.WaveformType == WaveformType.XY))
				{
					if (BoardDescription.DeviceAddress.Equals(rowndx.TrcSrcDescr.DeviceIndex) &&
						BoardDescription.BoardAddress.Equals(rowndx.TrcSrcDescr.BoardAddr) &&
						BoardDescription.InputAddress.Equals(rowndx.TrcSrcDescr.Input) && suffix.Equals(""))
					 {
                         trcRow = i;
					 }
				}
			}
            for (int i = 0; i < this.PageDescription.Columns.Count; i++)
            {
                colndx = this.PageDescription.Columns[i];
                // Only columns with a function whose ID equals scalarID and whose parameters agree
                // with the cursor array are taken; the last such column wins.
                if (colndx.ScalarFunction != null && colndx.ScalarFunction.ID == scalarID && CompareParameters(colndx.SFuncID, rowndx, colndx.Params, cursor))
				{
                    // Grid column 0 holds the trace label, so description column i is grid column
                    // i + 1.
                    funcCol = i + 1;
				}
			}
            if( rowndx != null && colndx != null && trcRow != -1 && funcCol != -1)
            {
				// In virtual mode, reading Value raises CellValueNeeded, so the text comes from
				// GetCellText.
				string val = (string)(dataGridView1.Rows[trcRow].Cells[funcCol].Value);
				if (val != null)
				{
					double res = 0;
					// The cell text is number, space, unit: "1.25 V" gives parts[0] = "1.25",
					// parsed with the current culture; text that does not parse leaves res at 0.
					string[] parts = val.Split(' ');
					if (parts.Length > 0)
						double.TryParse(parts[0], out res);
					else
						double.TryParse(val, out res);
					return res;
				}
            }
			return 0;
		}

		/// <summary>
		/// Decides whether a column's parameters match the requested cursors. Cursor functions
		/// compare their Params with the cursor array element by element, so both must have the
		/// same length, e.g. {'A','B',0,0} against "A_B". Other functions compare the first two
		/// cursor letters with the row's two cursor indices instead.
		/// </summary>
		private bool CompareParameters(SFuncID id, RowDescr rowDesc, object[] array1, object[] cursors)
        {
			if (ScalarFunction.CheckIfCursorFunction(id))
			{
				// An empty cursors argument (length 0) never matches a cursor function whose
				// Params are not empty.
				if (array1.Length != cursors.Length) return false;
				for (int i = 0; i < array1.Length; i++)
				{
					if (!array1[i].Equals(cursors[i])) return false;
				}
			}
			else
			{
				if (rowDesc == null) return false;
				// With no cursors given the loop does nothing and any row matches.
				for (int i = 0; i < cursors.Length; i++)
				{
					var cu = cursors[i].ToString();
					// 'A' has code 65, so 'A' maps to cursor index 0 and 'B' to 1; positions past
					// the second are not compared.
					int c = cu.ToCharArray()[0] - 65;
					if (i == 0 && rowDesc.Crs1Index != c) return false;
					if (i == 1 && rowDesc.Crs2Index != c) return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Get the scalar function value of the table depending on the parameters
		/// </summary>
		/// <param name="traceName">trace name as string</param>
		/// <param name="scalarID">scalar function ID specified in ScalarTables.Common.SFuncID</param>
		/// <param name="cursors">cursor or cursors names as string</param>
		/// <returns>Value as string</returns>
		public string GetScalarValueString(string traceName, SFuncID scalarID, string cursors)
		{
			// Same lookup as the double overload, but it returns the raw cell text. YT rows here
			// match on device, board and input without checking the suffix, XY rows are not
			// considered, and an empty string stands for no match.
			RowDescr rowndx = null;
			int trcRow = -1;
			ColDescr colndx = null;
			int funcCol = -1;
			object[] cursor = new object[0];
			if (!string.IsNullOrEmpty(cursors))
			{

				cursor = new object[4] { 0, 0, 0, 0 };
				var temp = cursors.Split('_');
				for (int i = 0; i < cursor.Length; i++)
				{
					if (temp.Length > i) cursor[i] = temp[i].ToCharArray()[0];
				}
			}
			
			for (int i = 0; i < this.PageDescription.Rows.Count; i++)
			{
				rowndx = this.PageDescription.Rows[i];
				var DevBoardInputStrArr = traceName.Split('_');
				HardwareDescription BoardDescription;
				var suffix = "";
				if (DevBoardInputStrArr.Length == 1)
				{
					BoardDescription = new HardwareDescription(traceName);
				}
				else
				{
					BoardDescription = new HardwareDescription(DevBoardInputStrArr[0]);
					suffix = DevBoardInputStrArr[1];
				}
				
				// FFT rows must also match the amplitude-scaling suffix of the trace name.
				if (null != rowndx.TrcSrcDescr && (rowndx.TrcSrcDescr.WaveformType == WaveformType.FFT ))
				{
					if (BoardDescription.DeviceAddress.Equals(rowndx.TrcSrcDescr.DeviceIndex) &&
						BoardDescription.BoardAddress.Equals(rowndx.TrcSrcDescr.BoardAddr) &&
						BoardDescription.InputAddress.Equals(rowndx.TrcSrcDescr.Input) &&
						rowndx.TrcSrcDescr.AmplitudeScaling.ToString().Equals(suffix))
					{
						trcRow = i;
					}
				}
				else if (null != rowndx.TrcSrcDescr && rowndx.TrcSrcDescr.WaveformType == WaveformType.YT)
				{
					if (BoardDescription.DeviceAddress.Equals(rowndx.TrcSrcDescr.DeviceIndex) &&
						BoardDescription.BoardAddress.Equals(rowndx.TrcSrcDescr.BoardAddr) &&
						BoardDescription.InputAddress.Equals(rowndx.TrcSrcDescr.Input))
					{
						trcRow = i;
					}
				}
			}
			for (int i = 0; i < this.PageDescription.Columns.Count; i++)
			{
				colndx = this.PageDescription.Columns[i];
				if (colndx.ScalarFunction != null && colndx.ScalarFunction.ID == scalarID && CompareParameters(colndx.SFuncID, rowndx, colndx.Params, cursor))
				{
					funcCol = i + 1;
				}
			}
			if (rowndx != null && colndx != null)
			{
				if (trcRow == -1 || funcCol == -1)
					return "";
				// Reading Value goes through CellValueNeeded because the grid runs in virtual
				// mode.
				return (string) (dataGridView1.Rows[trcRow].Cells[funcCol].Value);
			}
			return "";
		}

		/// <summary>
		/// Get the scalar function value from the table by Column and Row value
		/// </summary>
		/// <param name="ColumnIndex">Column number</param>
		/// <param name="RowIndex">Row number</param>
		/// <returns>Value as double</returns>
		public double GetScalarValueDouble(int ColumnIndex, int RowIndex)
		{
			// Grid indices, so column 0 is the trace label; only the upper bounds are checked
			// here. The number is the first space-separated token of the cell text, e.g. "3.2 ms"
			// gives 3.2, and 0 stands for an empty or unparsable cell.
			if (RowIndex < dataGridView1.Rows.Count && ColumnIndex < dataGridView1.Rows[RowIndex].Cells.Count)
			{
				if ((string)(dataGridView1.Rows[RowIndex].Cells[ColumnIndex].Value) != null)
				{
					string val = (string)(dataGridView1.Rows[RowIndex].Cells[ColumnIndex].Value);
					double res = 0;
					if (val != null)
					{
						string[] parts = val.Split(' ');
						if (parts.Length > 0)
							double.TryParse(parts[0], out res);
						else
							double.TryParse(val, out res);
						return res;
					}
				}
				else
					return 0;
			}
			return 0;
		}

		/// <summary>
		/// Get the scalar function value from the table by Column and Row value
		/// </summary>
		/// <param name="ColumnIndex">Column number</param>
		/// <param name="RowIndex">Row number</param>
		/// <returns>Value as string</returns>
		public string GetScalarValueString(int ColumnIndex, int RowIndex)
		{
			// Returns the text of a grid cell by grid indices, with column 0 as the trace label,
			// or an empty string for a missing value or an index past the end.
			if (RowIndex < dataGridView1.Rows.Count && ColumnIndex < dataGridView1.Rows[RowIndex].Cells.Count)
			{
				if ((string) (dataGridView1.Rows[RowIndex].Cells[ColumnIndex].Value) != null)
				{
					return (string) (dataGridView1.Rows[RowIndex].Cells[ColumnIndex].Value);
				}
				else
					return "";
			}
			return "";
		}
		
		/// <summary>
		/// While recording with the button checked, ticks start no worker, so the pending
		/// _timer1Flag is left out; recording with the button unchecked always reports true.
		/// </summary>
		public bool IsCalculating
		{
			get
			{
				var system = TpcSystemHolder.TheTpcSystem;
				if (system != null && system.IsRecording() )
				{
					return this.chkDisableUpdateOnRecordingActive.Checked == false || _worker.IsBusy || _timer2Flag;
				}
				return _worker.IsBusy || _timer1Flag || _timer2Flag;
			}
		}

		public override string ToString()
		{
			return Text;
		}
		/// <summary>
		/// Hides Control.Text; it reads and writes the title of the hosting tab page, and gives an
		/// empty string or does nothing when the control is not in such a tab control.
		/// </summary>
		public string Text
		{
			get
			{
				var parent = this.Parent as Crownwood.DotNetMagic.Controls.TabControl;
				if (null != parent)
				{
					var page = parent.TabPageFromControl(this);
					if (null != page)
					{
						return page.Title;
					}
				}
				return "";
			}
			set
			{
				var parent = this.Parent as Crownwood.DotNetMagic.Controls.TabControl;
				if (null != parent)
				{
					var page = parent.TabPageFromControl(this);
					if (null != page)
					{
						page.Title = value;
					}
				}
			}
		}

		/// <summary>
		/// Copies the live state that is held only in controls (window name, header fonts,
		/// recording button) into the description, then returns an XML deep copy, so changes the
		/// caller makes do not reach the table.
		/// </summary>
		public ScalarFunctionViewDescription GetPageDescription()
		{
			_table.Description.WindowName = this.WindowName;
			_table.Description.HeaderCells = new List<HeaderCell>();
			_table.Description.IsActive = this.chkDisableUpdateOnRecordingActive.Checked;
			foreach (DataGridViewColumn column in dataGridView1.Columns)
			{
				DataGridViewColumnHeaderCell headerCell = column.HeaderCell;
				// A header without its own font falls back to the grid's default header font, so
				// each grid column yields one entry.
				Font font = headerCell.Style.Font != null ? headerCell.Style.Font : dataGridView1.ColumnHeadersDefaultCellStyle.Font;
				_table.Description.HeaderCells.Add(new HeaderCell(FontDescription.FromFont(font)));
			}
			return ObjectHelper.DeepCopyXml(_table.Description);
		}

        
        

		/// <summary>
		/// Static store shared by every table; it provides number format defaults and the
		/// trace-colour background option used by GetCellText and GetCellBackColor.
		/// </summary>
		public static IExternScalarTableElements ExternScalarTableElements
		{
			get { return _ScalarTableExternElements; }
			set { _ScalarTableExternElements = value; }
		}

		public void SetMainform(IExternScalarTableElements value)
		{
			_ScalarTableExternElements = value;
		}

		public WaveformDisplay WfmDisplayInstance
		{
			get
			{
				return dependentWindowControl.WfmDisplayInstance;
			}
		}

		/// <summary>
		/// Width is the DIP widths of the trace column and all function columns converted to
		/// pixels, plus 8; height is twice the dependent control's height plus all row heights,
		/// plus 30. For example, at a scale where one DIP is one pixel, widths 100, 80 and 80 give
		/// a width of 268.
		/// </summary>
		public Size GetDataTableSize()
		{
			int width = DIP.ToPixels(_table.Description.Col0Width);
			foreach (var col in _table.Description.Columns)
			{
				width += DIP.ToPixels(col.ColumnWidth);
			}
			int height = dependentWindowControl.Height * 2;
			foreach (var row in _table.Description.Rows)
			{
				height += DIP.ToPixels(row.RowHeight);
			}
			return new Size(width + 8, height + 30);
		}

        /// <summary>
        /// Moves the event handlers from the previous display to the new one, so the old display no
        /// longer triggers recalculation and none is subscribed twice, then rebuilds the grid and
        /// recalculates.
        /// </summary>
        private void DependentWindowControl_OnWfmDisplayChanged(object sender, WfmDisplayChangedEventArgs e)
        {
            if (_waveformDisplayInstance != null)
            {
                _waveformDisplayInstance.CursorValueChanged -=
                  new EventHandler(WfmDisplayInstance_OnCursorValueChanged);
                _waveformDisplayInstance.WaveformDataChanged -= _waveformDisplayInstance_WaveformDataChanged;
                _waveformDisplayInstance.AxisModeChanged -=
                    new EventHandler(WfmDisplayInstance_OnAxisModeChanged);
                _waveformDisplayInstance.WaveformsDeleted -=
                    WfmDisplayInstance_OnWaveformsDeleted;
            }
			_waveformDisplayInstance = e.WfmDisplay;
            if (_waveformDisplayInstance != null)
            {
                _waveformDisplayInstance.CursorValueChanged +=
                    new EventHandler(WfmDisplayInstance_OnCursorValueChanged);
                _waveformDisplayInstance.WaveformDataChanged += _waveformDisplayInstance_WaveformDataChanged;

                _waveformDisplayInstance.AxisModeChanged +=
                    new EventHandler(WfmDisplayInstance_OnAxisModeChanged);
                _waveformDisplayInstance.WaveformsDeleted +=
                    WfmDisplayInstance_OnWaveformsDeleted;

            }
            UpdateRowsAndColumns();
            StartCalculation();
        }

		public string WindowName
		{
			get
			{
				return dependentWindowControl.WindowName;
			}

		}

		[Obsolete("Do not use this property anymore",false)]
		public string WindowReferenceID{
			get { return ""; }
		}
		
		/// <summary>
		/// Normal is reported when no display is attached.
		/// </summary>
		public WfmSlaveMode WaveformDisplayMode
		{
			get
			{
				if (dependentWindowControl.WfmDisplayInstance != null)
				{
					return dependentWindowControl.WfmDisplayInstance.Mode;
				}
				return WfmSlaveMode.Normal;
			}
		}

		/// <summary>
		/// Links the table to the named display. With addWaveforms, one row per non-bus waveform is
		/// inserted at rows 0, 1, 2 and so on, in display order, ahead of any existing rows.
		/// </summary>
		public void SetWfmDisplayInstanceName(string name, bool addWaveforms)
		{
			PageDescription.WindowName = name;
			dependentWindowControl.SetWfmDisplayInstanceByName(name);
			if (addWaveforms && dependentWindowControl.WfmDisplayInstance != null)
			{
				var traceCount = 0;
				var waveforms = dependentWindowControl.WfmDisplayInstance.GetWaveforms();
				foreach (var item in waveforms)
				{
					if (!(item is TpcBusWaveform))
					{
						_table.InsertRow(traceCount, new RowDescr());
						_table.SetChannel(traceCount, item.GetDescription());
						traceCount++;
					}
				}
				UpdateRowsAndColumns();
				InvalidateAll();
			}
		}

		/// <summary>
		/// Loads a saved description. In the Basis version, columns with functions that version
		/// does not enable are dropped from info first. UpdateCellsCounts runs before the grid
		/// rebuild, because the rebuild reads the per-cell font descriptions. Setting the button
		/// state last may raise CheckedChanged and so a recalculation.
		/// </summary>
		public void SetPageDescription(ScalarFunctionViewDescription info)
		{
			if (Solrilor.Utils.ApplicationVersion.Instance.VersionType == ApplicationVersionType.Basis)
			{
				List<ColDescr> colsToBeRemoved = new List<ColDescr>();
				foreach (var item in info.Columns)
				{
					if (!ScalarFunctionDescription.IsFunctionEnabled(item.SFuncID))
					{
						colsToBeRemoved.Add(item);
					}
				}
				foreach (var item in colsToBeRemoved)
				{
					info.Columns.Remove(item);
				}
			}
			_table.Description = info;
			PageDescription.WindowName = info.WindowName;
			dependentWindowControl.PrepareWfmDisplayName(info.WindowName);
			info.UpdateCellsCounts();
			UpdateRowsAndColumns();
			chkDisableUpdateOnRecordingActive.Checked = info.IsActive;
		}


		public void SetExtensionToDisplayName(string extension)
		{
			if (dependentWindowControl != null)
			{
				dependentWindowControl.SetExtensionToWindowName(extension);
			}
		}

		public void FinishSetDisplayName()
		{
			dependentWindowControl.FinishSetDisplayName();
		}
        private void WfmDisplayInstance_OnWaveformsDeleted(object sender, WaveformEventArgs e)
        {
        }
        /// <summary>
        /// Recalculates only when a cursor really moved. A or B differs from the last values; A/B
        /// were valid and are no longer; or the extra cursor array changed in presence, length or
        /// any element. Example: prevCrsA 1.0, crsA 1.0, crsB and crsC unchanged gives no
        /// recalculation. When prevCrsA is null, the nullable comparison is true, so the first
        /// valid event always recalculates.
        /// </summary>
        private void WfmDisplayInstance_OnCursorValueChanged(object sender, EventArgs e)
        {
            double crsA, crsB;
            double[] crsC;
			var hasCrsChanged = GetCrsPositionValues(out crsA, out crsB, out crsC);
            var crsCChanged = false;
            // When this test fails, both arrays are null or both are not, so the element loop
            // below can index prevCrsC.
            if ((prevCrsC == null) != (crsC == null) || (crsC != null && prevCrsC.Length != crsC.Length)) crsCChanged = true;
            else if (crsC != null)
            {
                for (var i = 0; i < crsC.Length; i++)
                {
                    if (prevCrsC[i] != crsC[i]) crsCChanged = true;
                }
            }
            // && binds tighter than ||: moved while valid, or became invalid, or the extra cursors
            // changed.
            if (hasCrsChanged && (crsA != prevCrsA || crsB != prevCrsB) || !hasCrsChanged && (prevCrsA.HasValue || prevCrsB.HasValue) || crsCChanged)
            {
                InvalidateAll();
                if (hasCrsChanged) prevCrsA = crsA;
                else prevCrsA = null;
                if (hasCrsChanged) prevCrsB = crsB;
                else prevCrsB = null;
                prevCrsC = crsC;
            }
        }

		private void _waveformDisplayInstance_WaveformDataChanged(object sender, EventArgs e)
		{
			InvalidateAll();
		}

		private void WfmDisplayInstance_OnAxisModeChanged(object sender, EventArgs e)
		{
			InvalidateAll();
		}

		private ScalarFunctionViewDescription PageDescription
		{
			get
			{
				return _table.Description;
			}
		}

		/// <summary>
		/// Every invalidation path ends in StartCalculation; no part of the table is recalculated
		/// alone.
		/// </summary>
		public void InvalidateAll()
		{
			StartCalculation();
		}

		/// <summary>
		/// The row index is not used; the whole table is recalculated.
		/// </summary>
		private void InvalidateRow(int rowIndex)
		{
			StartCalculation();
		}

		private void InvalidateColumn(int columnIndex)
		{
			StartCalculation();
		}

		/// <summary>
		/// Does no work itself: it requests a pass for the next tick and cancels a running one, so
		/// the next pass starts from the current state.
		/// </summary>
		private void StartCalculation()
		{
			_timer1Flag = true;
			_worker.CancelAsync();
		}

		/// <summary>
		/// Runs on a thread-pool thread. _timer1 is one-shot, so every path must either re-arm it
		/// or start the worker, whose completion handler re-arms it; a path that does neither stops
		/// all further recalculation. The lock keeps this in step with the re-arm in
		/// _worker_RunWorkerCompleted, and with Dispose, after which a tick already queued does nothing.
		/// </summary>
		private void timer1_Tick(object sender)
		{
			lock (_lockTimer)
			{
				// Set to null by Dispose; a tick queued before that ends here.
				if (_timer1 == null)
					return;
				if (_timer1Flag)
				{
					if (!_worker.IsBusy)
					{
						var system = TpcSystemHolder.TheTpcSystem;
						// Needs a system with a status; while recording with the button checked,
						// the request waits.
						if (system != null && system.Status != null && !(system.IsRecording() && this.chkDisableUpdateOnRecordingActive.Checked))
						{
							try
							{
								_worker.StartAsync();

								// The request is cleared only once the worker has been started;
								// its completion handler re-arms the timer.
								_timer1Flag = false;
								return;
							}
							catch (Exception)
							{
								_timer1Flag = false;
								return;
							}
						}
						// No system yet, or held back by recording: re-arm and keep the request
						// pending.
						_timer1.Change(_timer1Interval, Timeout.Infinite);
						return;
					}
					// Worker still busy: try again on the next tick with the request kept.
					_timer1.Change(_timer1Interval, Timeout.Infinite);
					return;
				}
				// Nothing requested: keep polling.
				_timer1.Change(_timer1Interval, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Runs on the UI thread and turns table changes into grid invalidations. The flag is
		/// cleared before the dirty columns are read, so a change that arrives during the refresh
		/// sets it again and is handled on the next idle. Exceptions are swallowed so idle
		/// processing never throws.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e)
		{
			try
			{
				if (_timer2Flag)
				{
					_timer2Flag = false;
					var columns = _table.GetDirtyColumns();
					if (columns == null)
					{
						// A null list of dirty columns means everything is repainted.
						dataGridView1.Invalidate();
					}
					else
					{
						foreach (var columnIndex in columns)
						{
							// Table column indices are shifted by one past the trace column.
							dataGridView1.InvalidateColumn(columnIndex + 1);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}


		/// <summary>
		/// Disposes every cell, row and column object before the columns are removed, ahead of a
		/// rebuild.
		/// </summary>
		private void ClearDataGridView()
		{
			foreach (DataGridViewRow row in dataGridView1.Rows)
			{
				foreach (DataGridViewCell cell in row.Cells)
				{
					cell.Dispose();
				}
				row.Dispose();
			}
			foreach (DataGridViewColumn column in dataGridView1.Columns)
			{
				column.Dispose();
			}
			if (dataGridView1.ColumnCount > 0)
			{
				dataGridView1.Columns.Clear();
			}
		}

		public void SetDefaultValuesToColumns()
		{
		}

		/// <summary>
		/// Aligns info.HeaderCells with the grid columns, trace column included, so entry i belongs
		/// to grid column i. With 4 grid columns and 2 entries, 2 default-font entries are added;
		/// with 6 entries, the last 2 are removed.
		/// </summary>
		private void SetHeaderCells(ScalarFunctionViewDescription info)
		{
			// Make descriptions as long as number of columns
			for (int i = 0; i < dataGridView1.Columns.Count; i++)
			{
				if (i >= info.HeaderCells.Count)
				{
					info.HeaderCells.Add(new HeaderCell(FontDescription.FromFont(dataGridView1.ColumnHeadersDefaultCellStyle.Font)));
				}
			}

			// Delete some descriptions if to much
			for (int i = info.HeaderCells.Count - 1; i >= dataGridView1.Columns.Count; i--)
			{
				info.HeaderCells.RemoveAt(i);
			}

			// Set the descriptions to the columns
			for (int i = 0; i < dataGridView1.Columns.Count; i++)
			{
				DataGridViewColumn column = dataGridView1.Columns[i];
				if (i < info.HeaderCells.Count)
				{
					column.HeaderCell.Style.Font = info.HeaderCells[i].Font.CreateFont();
				}
			}
		}

		

		/// <summary>
		/// Rebuilds the whole grid from the description: the trace column, one column per
		/// description column, header fonts, row count and heights, and per-cell fonts. Values are
		/// not copied in; virtual mode asks for them through CellValueNeeded.
		/// </summary>
		public void UpdateRowsAndColumns()
		{
			ClearDataGridView();
			ScalarFunctionViewDescription page = PageDescription;
			// Keeps one trailing column without a function as the place where a new function is
			// picked; an empty ColDescr is appended when the last column has a function, and none
			// when there are no columns.
			if (page.Columns.Count > 0 && page.Columns[page.Columns.Count - 1].SFuncID != SFuncID.None)
			{
				_table.InsertColumn(page.Columns.Count + 1, new ColDescr());
			}
			DataGridViewColumn column = new DataGridViewTextBoxColumn();
			column.Name = "Channel";
			column.HeaderText = ResScalarFunctions.Trace;
			column.ToolTipText = ResScalarFunctions.Trace;
			column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
			column.SortMode = DataGridViewColumnSortMode.NotSortable;
			column.ReadOnly = true;
			column.CellTemplate.Style.BackColor = Color.FromKnownColor(KnownColor.Control);
			dataGridView1.Columns.Add(column);
			// Stored widths below 5 DIP count as unset and the default width is kept; the same
			// rule applies to function columns and row heights.
			if (page.Col0Width >= 5){
				column.Width = DIP.ToPixels(page.Col0Width);
			}
		

			int colNo = 0;
			foreach (var c in page.Columns)
			{
				// Grid columns are named Column0, Column1, ... with the description's header text.
				var columnIndex = dataGridView1.Columns.Add("Column" + (colNo++), c.HeaderText);
				column = dataGridView1.Columns[columnIndex];
				column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				column.SortMode = DataGridViewColumnSortMode.NotSortable;
				if (!string.IsNullOrEmpty(c.ToolTipText))
				{
					column.ToolTipText = c.ToolTipText;
				}
				if (c.ColumnWidth >= 5)
				{
					column.Width = DIP.ToPixels(c.ColumnWidth);
				}
				column.ReadOnly = true;
			}

			SetHeaderCells(page);
			// Keeps the trace column visible during horizontal scrolling.
			dataGridView1.Columns[0].Frozen = true;

			var NrOfRows = page.Rows.Count;

			// Setting RowCount creates the virtual rows whose values CellValueNeeded supplies.
			dataGridView1.RowCount = NrOfRows;
			for (var rowNo = 0; rowNo < NrOfRows; ++rowNo)
			{
				var height = dataGridView1.RowTemplate.Height;
				var row = page.Rows[rowNo];
				if (row.RowHeight >= 5)
				{
					height = DIP.ToPixels(row.RowHeight);
				}
				dataGridView1.Rows[rowNo].Height = height;
			}
			for (int rowIndex = 0; rowIndex < PageDescription.Cells.Count; rowIndex++)
			{
				var row = PageDescription.Cells[rowIndex];
				for (int colIndex = 0; colIndex < row.Count; colIndex++)
				{
					// Cells[row][colIndex] belongs to grid column colIndex + 1.
					if (row[colIndex] != null) dataGridView1.Rows[rowIndex].Cells[colIndex + 1].Style.Font = row[colIndex].FontDescription.CreateFont();
				}
			}
		}

		

		/// <summary>
		/// Counts the display's additional cursors, or 0 when there is no display.
		/// </summary>
		private int GetNumAddCrs()
		{
			if (null == WfmDisplayInstance) 
				return 0;
			return WfmDisplayInstance.GetNumAddCrs();
		}

		/// <summary>
		/// Lazily yields the description of each waveform on the display; empty when there is no
		/// display.
		/// </summary>
		private IEnumerable<WaveformDescription> GetTraceList()
		{
			if (null != WfmDisplayInstance)
			{
				List<TpcWaveformBase> waveforms = WfmDisplayInstance.GetWaveforms();
				foreach (var item in waveforms)
				{
					var desc = item.GetDescription();
					yield return desc;
				}
			}
		}

		/// <summary>
		/// Points every file row whose path equals sourceFile, ignoring case, at destFile, then
		/// recalculates.
		/// </summary>
		public void GloballyReplaceFile(string sourceFile, string destFile)
		{
			foreach (RowDescr row in _table.Description.Rows)
			{
				if (null != row.TrcSrcDescr && row.TrcSrcDescr.IsFile &&
					row.TrcSrcDescr.FilePath.ToLower() == sourceFile.ToLower())
				{
					row.TrcSrcDescr.FilePath = destFile;
				}
			}
			InvalidateAll();
		}

		void Instance_ReferenceChanged(object sender, ReferenceEventArgs e)
		{
			ReplaceReference(e.Reference.Name, e.Reference.Data);
		}

		/// <summary>
		/// Repoints rows bound to the named reference at the entry given by their ReferenceIndex.
		/// The list type decides the kind of source: drag strings map to a hardware channel, file
		/// descriptions to a file channel, averaging channels to a hardware channel with its math
		/// type. An index out of range empties the row's source, and other data types leave rows
		/// unchanged.
		/// </summary>
		public void ReplaceReference(string name, object reference)
		{
			foreach (RowDescr row in _table.Description.Rows)
			{
				if (null != row.TrcSrcDescr && row.TrcSrcDescr.ReferenceName != null && row.TrcSrcDescr.ReferenceName.Equals(name))
				{
					if (reference is List<string>)
					{
						List<string> references = (List<string>)reference;
						if (row.TrcSrcDescr.ReferenceIndex < 0 || row.TrcSrcDescr.ReferenceIndex >= references.Count)
						{
							ScalarUtils.SetEmptyReference(row.TrcSrcDescr);
							continue;
						}
						else
						{
							var referenceString = references[row.TrcSrcDescr.ReferenceIndex];
							// A string that does not parse leaves the row as it was.
							TpcChannelInfo info = RegexPatterns.CheckDragString(referenceString);
							if (info != null)
							{
								row.TrcSrcDescr.FilePath = null;
								row.TrcSrcDescr.DeviceIndex = info.DeviceIndex;
								// The board letter becomes a zero-based index: 'A' gives 0 and 'C'
								// gives 2.
								row.TrcSrcDescr.Board = info.BoardAddress - 'A';
								row.TrcSrcDescr.Input = info.InputNumber;
								row.TrcSrcDescr.MathType = CalculationType.None;

							}

						}
					}
					else if (reference is List<Tpc5FileDescription>)
					{
						var references = (List<Tpc5FileDescription>)reference;
						if (row.TrcSrcDescr.ReferenceIndex < 0 || row.TrcSrcDescr.ReferenceIndex >= references.Count)
						{
							ScalarUtils.SetEmptyReference(row.TrcSrcDescr);
						}
						else
						{
							var desc = references[row.TrcSrcDescr.ReferenceIndex];
							row.TrcSrcDescr.FilePath = desc.FilePath;
							row.TrcSrcDescr.ChannelIndex = desc.Channel;
							row.TrcSrcDescr.MathType = desc.MathType;
							
						}
					}
					else if (reference is List<AveragingChannel>)
					{
						var references = (List<AveragingChannel>)reference;
						if (row.TrcSrcDescr.ReferenceIndex < 0 || row.TrcSrcDescr.ReferenceIndex >= references.Count)
						{
							ScalarUtils.SetEmptyReference(row.TrcSrcDescr);
						}
						else
						{
							var desc = references[row.TrcSrcDescr.ReferenceIndex];
							row.TrcSrcDescr.FilePath = null;
							row.TrcSrcDescr.DeviceIndex = desc.DeviceIndex;
							row.TrcSrcDescr.Board = desc.BoardIndex;
							row.TrcSrcDescr.Input = desc.InputIndex;
							row.TrcSrcDescr.MathType = desc.MathType;

						}
					}
				}
			}
			InvalidateAll();
		}

		/// <summary>
		/// Rebuilt each time the row menu opens, so it lists the waveforms currently on the
		/// display; each item's Tag carries the description used by SelectChannel_OnClick.
		/// </summary>
		private void FillChannelMenu(ToolStripMenuItem menuItem)
		{
			menuItem.DropDownItems.Clear();
			foreach (WaveformDescription desc in GetTraceList())
			{
				ToolStripItem item = menuItem.DropDownItems.Add(desc.ToString());
				item.Tag = desc;
				item.Click += SelectChannel_OnClick;
			}
		}

		private void SelectChannel_OnClick(object sender, EventArgs e)
		{
			// popupRow comes from the last context-menu request, and -1 stands for the header row.
			if (popupRow < 0) return;
			ToolStripItem item = (ToolStripItem)sender;
			WaveformDescription desc = (WaveformDescription)item.Tag;
			_table.SetChannel(popupRow, desc);
			InvalidateRow(popupRow);
		}

		/// <summary>
		/// The table moves the row; popupRow follows it, staying at 0 for the first row, so the
		/// selection stays on the moved row after the rebuild.
		/// </summary>
		private void MoveRowUp()
		{
			_table.MoveRowUp(popupRow);
			if (popupRow > 0) popupRow--;
			UpdateRowsAndColumns();
			SelectCell(0, popupRow);
		}

		private void MoveRowDown()
		{
			_table.MoveRowDown(popupRow);
			if (popupRow < PageDescription.Rows.Count - 1) popupRow++;
			UpdateRowsAndColumns();
			SelectCell(0, popupRow);
		}

		/// <summary>
		/// popupColumn never drops below 1, so the selection never lands on the trace column.
		/// </summary>
		private void MoveColumnLeft()
		{
			_table.MoveColumnLeft(popupColumn);
			if (popupColumn > 1) popupColumn--;
			UpdateRowsAndColumns();
			SelectCell(popupColumn, 0);
		}

		private void MoveColumnRight()
		{
			_table.MoveColumnRight(popupColumn);
			if (popupColumn < PageDescription.Columns.Count - 1) popupColumn++;
			UpdateRowsAndColumns();
			SelectCell(popupColumn, 0);
		}

		/// <summary>
		/// Clamps the indices into the grid before selecting: on a grid of 3 columns and 4 rows,
		/// (5, -1) selects column 2, row 0. An empty grid selects nothing.
		/// </summary>
		private void SelectCell(int col, int row)
		{
			if (dataGridView1.Rows.Count > 0 && dataGridView1.Columns.Count > 0)
			{
				if (row < 0) row = 0;
				if (col < 0) col = 0;
				if (row > dataGridView1.Rows.Count - 1) row = dataGridView1.Rows.Count - 1;
				if (col > dataGridView1.Columns.Count - 1) col = dataGridView1.Columns.Count - 1;
				dataGridView1.CurrentCell = dataGridView1[col, row];
			}
		}

		/// <summary>
		/// True when a source has at least two blocks and the second block's sample rate differs
		/// from the first block's.
		/// </summary>
		private bool IsDualMode(WaveformDataSource dataSource)
		{
			var firstTimeMetaData = dataSource.TryGetTimeMetaData(0);
			if (firstTimeMetaData != null && dataSource.NrOfBlocks>1)
			{
				var secondTimeMetaData = dataSource.TryGetTimeMetaData(1);
				if (secondTimeMetaData != null && secondTimeMetaData.SampleRateHertz != firstTimeMetaData.SampleRateHertz) return true;
			}
			return false;
		}

		private void Swap<T>(ref T a, ref T b)
		{
			var temp = a;
			a = b;
			b = temp;
		}

		/// <summary>
		/// Runs on the worker thread. First it attaches data to columns whose function takes a
		/// waveform, between cursors A and B. Then it attaches data to each row, between that row's
		/// two cursors. Finally it hands everything to the table with the worker.
		/// </summary>
		private void Calculate()
		{
			// Makes resource lookups on this thread follow the formatting culture.
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
			double crsA, crsB;
			double[] crsC;
			// False when cursors A and B are not valid; every row then gets null data.
			var crsInBounds = GetCrsPositionValues(out crsA, out crsB, out crsC);
			for (int i = 0; i < PageDescription.Columns.Count; i++)
			{
				ExtScalarTraceData colData = null;
				var column = PageDescription.Columns[i];
				// Only columns bound to a reference waveform with a function that needs one take
				// part.
				if (null != column.RefWaveform && column.ScalarFunction != null && column.ScalarFunction.HasWaveformParameter)
				{
					try
					{
						var trace = ScalarUtils.FindWaveform(WfmDisplayInstance, column.RefWaveform);
						// continue also skips SetColWfmData, so such a column keeps its previous
						// data.
						if (null == trace || null == trace.DataSource || !trace.DataSource.IsValid) continue;
						// Cursors may be placed in either order; the range always runs left to
						// right.
						var leftCrsPos = Math.Min(crsA, crsB);
						var rightCrsPos = Math.Max(crsA, crsB);
						var cursorInfo = ScalarUtils.GetCursorInfo(
							WfmDisplayInstance, trace, crsC,
							WfmDisplayInstance.ExternDisplayElements,
							false);
						var bestBlock = ScalarUtils.GetBestBlock(WfmDisplayInstance, trace, leftCrsPos, rightCrsPos);
						var virtualArray = trace.DataSource.GetDataArray(bestBlock, DataType.Double);
						if (virtualArray != null)
						{
							VirtualArray<double> peakArray = null;
							double? phase = null;
							SignalProcessing.SignalMath.PeriodInfo periodInfo = null;

							double xOffset, xScale;
							var timeMetaData = trace.DataSource.TryGetTimeMetaData(bestBlock);
                            WfmDisplayInstance.MainDrawing.xAxis.GetXAxisScaling(timeMetaData, out xOffset, out xScale);
                            // The range covers from the left cursor's left sample to the right
                            // cursor's right sample.
                            var leftSample = new CursorInfo(leftCrsPos, xOffset, xScale, virtualArray).LeftSample;
                            var rightSample = new CursorInfo(rightCrsPos, xOffset, xScale, virtualArray).RightSample;

							// An empty range is not sliced, and phase and period stay null.
							if (leftSample != rightSample)
							{
								peakArray = virtualArray.Slice(leftSample, rightSample - leftSample);

								if (column.ScalarFunction.NeedsPhaseInfo)
								{
									phase = SignalKernelFunctionsSolrilor.GetPhaseSolrilor(peakArray, double.NaN, double.NaN).Value;
									if (double.IsNaN(phase.Value))
									{
										phase = null;
									}
									else
									{
										// Radians to degrees: π gives 180.
										phase = phase.Value / (2 * Math.PI) * 360;
									}
								}
								if (column.ScalarFunction.NeedsPeriodInfo)
								{
									periodInfo = SignalKernelFunctionsSolrilor.GetPeriodInfo(peakArray, double.NaN, double.NaN);
								}
							}
							colData = new ExtScalarTraceData(bestBlock,
							                                 new Waveform(virtualArray, new XAxis(xOffset, xScale),
							                                              ""),
							                                 trace,
							                                 WfmDisplayInstance.ExternDisplayElements, cursorInfo,
							                                 leftCrsPos, rightCrsPos,
							                                 double.NaN,
							                                 double.NaN);
						}
					}
					catch (Exception)
					{
						// ignored
					}
					// Reached with null when the array is missing or an exception occurred, which
					// clears the column's data.
					_table.SetColWfmData(i, colData);
				}
			}


			for (int i = 0; i < PageDescription.Rows.Count; i++)
			{
				var row = PageDescription.Rows[i];
				// A row gets null data when cursors are invalid, there is no display, or a row
				// cursor index exceeds the additional-cursor count plus one; with 2 additional
				// cursors, a row using index 4 gets null.
				if (!crsInBounds || null == WfmDisplayInstance || WfmDisplayInstance.GetNumAddCrs()+1 < Math.Max(row.Crs1Index, row.Crs2Index))
				{
					_table.SetRowData(i, null);
				}
				else
				{
					var rowData = (ExtScalarTraceData)null;
					// The row's two cursor positions, ordered so that the left one comes first.
					var crsALeft = Math.Min(crsC[row.Crs1Index], crsC[row.Crs2Index]);
					var crsAright = Math.Max(crsC[row.Crs1Index], crsC[row.Crs2Index]);
					try
					{
						var trace = ScalarUtils.FindWaveform(WfmDisplayInstance, row.TrcSrcDescr);
						if (null != trace && null != trace.DataSource && trace.DataSource.IsValid)
						{
							// The unit is the data source's physical unit when amplitude metadata
							// exists; a formula unit takes precedence.
							var unit = "";
							var amplitudeMetaData = trace.DataSource.TryGetAmplitudeMetaData();
							if (amplitudeMetaData != null)
							{
								unit = WaveformDataSource.GetPhysicalUnit(trace.LastLinkedDataSource);
							}
							if (!string.IsNullOrEmpty(trace.FormulaUnit))
							{
								unit = trace.FormulaUnit;
							}
							var cursorInfo = ScalarUtils.GetCursorInfo(WfmDisplayInstance, trace, crsC,
								WfmDisplayInstance.ExternDisplayElements, row.ShowDualPart);
							var bestBlock = -1;
							var isECRMode = false;
							if (trace is TpcYTWaveformBase)
							{
								var temp = (TpcYTWaveformBase)trace;
								isECRMode = temp.IsECRMode;
							}
							// The dual part of a trace in ECR mode is read from block 0 instead of
							// the block chosen for the cursor range.
							if (row.ShowDualPart && isECRMode)
							{
								bestBlock = 0;
							}
							else
							{
								bestBlock = ScalarUtils.GetBestBlock(WfmDisplayInstance, trace, crsALeft, crsAright);
							}
							var dataSource = trace.LastLinkedDataSource;
							VirtualArray<double> virtualArray;
							if (dataSource is TpcFFTDataSource)
							{
								virtualArray = dataSource.GetDataArray(bestBlock, DataType.Double);
							}
							else
							{
								virtualArray = dataSource.GetDataArray(bestBlock, DataType.Double);
							}
							if (virtualArray != null)
							{
								double yOffset, yScale;
								var timeMetaData = dataSource.TryGetTimeMetaData(bestBlock);
								ScalarUtils.GetScaling(WfmDisplayInstance, timeMetaData, trace, out yScale, out yOffset);
								var xAxisUnit = "S";
								// Only the Normal and Zoom modes can show seconds
								// ("s"). The other modes keep the sample unit "S".
								if (WfmDisplayInstance.Mode == WfmSlaveMode.Normal ||
									WfmDisplayInstance.Mode == WfmSlaveMode.Zoom)
								{
									xAxisUnit = WfmDisplayInstance.MainDrawing.IsXAxisInSamplesMode
									            	? "S"
									            	: "s";
								}
								// An unset baseline or hysteresis is passed as NaN.
								double baseLineParam = row.BaseLine ?? double.NaN;
								double hysteresis = row.Hysteresis ?? double.NaN;
								rowData = new ExtScalarTraceData(bestBlock,
								                                 new Waveform(virtualArray, new XAxis(yOffset, yScale, unit), unit),
								                                 trace,
								                                 WfmDisplayInstance.ExternDisplayElements, cursorInfo,
								                                 crsALeft, crsAright,
								                                 baseLineParam,
								                                 hysteresis);
								rowData.XUnit = xAxisUnit;
                                
							}
						}
					}
					catch (Exception)
					{
                        
					}
					// Null data clears the row when the trace is missing or invalid or an
					// exception occurred.
					_table.SetRowData(i, rowData);
				}
			}
			_table.InitiateCalculations(WfmDisplayInstance, _worker);
		}

		/// <summary>
		/// Exceptions are swallowed so the pass still completes and RunWorkerCompleted re-arms the
		/// timer.
		/// </summary>
		void _worker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				Calculate();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Keeps the polling loop alive after each pass; the lock orders this with timer1_Tick and
		/// Dispose.
		/// </summary>
		private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			lock (_lockTimer)
			{
				_timer1.Change(_timer1Interval, Timeout.Infinite);
			}
		}


		/// <summary>
		/// Fills the positions of cursors A and B and of all cursors and reports whether A and B
		/// are valid; without a display it gives zeros, an empty array and false.
		/// </summary>
		private bool GetCrsPositionValues(out double crsA, out double crsB, out double[] crsC)
		{
			if (null == WfmDisplayInstance)
			{
				crsA = crsB = 0;
				crsC = new double[0];
				return false;
			}
			crsC = WfmDisplayInstance.GetAllCrsPositions();
			return WfmDisplayInstance.GetCrsPositions(out crsA, out crsB);
		}

		/// <summary>
		/// Supplies grid values in virtual mode. A ready value comes from GetCellText; otherwise
		/// the result's own text, such as a waiting or error state, is shown if a result exists.
		/// Without either, the cell stays empty; exceptions are swallowed.
		/// </summary>
		private void dataGridView1_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{
			try
			{
				ScalarFunctionTableData.CellResult result;
				if (_table.HasValue(e.RowIndex, e.ColumnIndex, out result))
				{
					e.Value = GetCellText(e.RowIndex, e.ColumnIndex);
				}
				else if (result != null)
				{
					e.Value = result.ToString() ;
				}
			}
			catch (Exception)
			{

			}
		}

		private void dataGridView1_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
		{
			e.ToolTipText = _table.GetToolTipText(e.RowIndex, e.ColumnIndex);
		}

		/// <summary>
		/// Cell under the last context-menu request, in grid indices, with -1 for the header row;
		/// every menu handler reads these.
		/// </summary>
		int popupRow;
		int popupColumn;

		/// <summary>
		/// Picks the menu for the clicked spot. A function column header, or any header when only
		/// the trace column exists, gets the column menu, and the top-left header gets the label
		/// options. Trace cells get the row menu with a fresh channel list, and function cells get
		/// the cell menu.
		/// </summary>
		private void dataGridView1_CellContextMenuStripNeeded(object sender, DataGridViewCellContextMenuStripNeededEventArgs e)
		{
			popupRow = e.RowIndex;
			popupColumn = e.ColumnIndex;
			SelectCell(popupColumn, popupRow);
			if (e.RowIndex == -1)
			{
				if (e.ColumnIndex > 0 || dataGridView1.Columns.Count <= 1)
				{
					e.ContextMenuStrip = contextMenuCols;
				}
				else
				{
					e.ContextMenuStrip = contextMenuLeftUpperCorner;
				}
			}
			else if (e.ColumnIndex == 0 && (e.RowIndex >= 0 || dataGridView1.Rows.Count == 0))
			{
				FillChannelMenu(channelToolStripMenuItem);
				e.ContextMenuStrip = contextMenuRows;
			}
			else if (e.RowIndex >= 0 && e.ColumnIndex > 0)
			{
				e.ContextMenuStrip = contextMenuCell;
			}
		}

		/// <summary>
		/// Inserts the requested number of empty rows at popupRow; each insert pushes the previous
		/// one down, so they end up as one block there.
		/// </summary>
		private void insertRowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (AddDialog dialog = new AddDialog())
			{
				dialog.Mode = AddDialog.AddMode.InsertRow;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					for (int i = 0; i < dialog.Count; i++)
					{
						_table.InsertRow(popupRow, new RowDescr());
					}
					UpdateRowsAndColumns();
					SelectCell(0, popupRow);
				}
			}
		}

		/// <summary>
		/// Appends the requested number of empty rows after the last row.
		/// </summary>
		private void appendRowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			int index = PageDescription.Rows.Count;

			using (AddDialog dialog = new AddDialog())
			{
				dialog.Mode = AddDialog.AddMode.AppendRow;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					for (int i = 0; i < dialog.Count; i++)
					{
						_table.InsertRow(index, new RowDescr());
					}
					UpdateRowsAndColumns();
					SelectCell(0, popupRow);
				}
			}
		}

		private void deleteRowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// With several cells selected, rows are deleted in descending row order, so each
			// deletion leaves the indices of the rows still to delete unchanged.
			if (dataGridView1.SelectedCells.Count > 1)
			{
				var selected = new List<DataGridViewCell>();
				foreach (DataGridViewCell item in dataGridView1.SelectedCells)
				{
					selected.Add(item);
				}
				selected.Sort(new CellCompare());
				foreach (var item in selected)
				{
					_table.DeleteRow(item.RowIndex);
				}
			}
			else
			{
				_table.DeleteRow(popupRow);
			}
			UpdateRowsAndColumns();
		}

		private void moveRowUpToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MoveRowUp();
		}

		private void moveRowDownToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MoveRowDown();
		}

		private void ctxMenuItemInsertCol_Click(object sender, EventArgs e)
		{
			_table.InsertColumn(popupColumn, new ColDescr());
			UpdateRowsAndColumns();
			SelectCell(popupColumn, 0);
			InvalidateColumn(popupColumn);
		}

		/// <summary>
		/// Grid column Columns.Count is the trailing empty description column, so this opens the
		/// function dialog for it.
		/// </summary>
		private void ctxMenuItemAppendCol_Click(object sender, EventArgs e)
		{
			SelectScalarFunction(PageDescription.Columns.Count);
		}

		private void toolStripMenuItem3_Click(object sender, EventArgs e)
		{
			_table.DeleteColumn(popupColumn);
			UpdateRowsAndColumns();
			StartCalculation();
		}

		private void toolStripMenuItem4_Click(object sender, EventArgs e)
		{
			MoveColumnLeft();
		}

		private void toolStripMenuItem5_Click(object sender, EventArgs e)
		{
			MoveColumnRight();
		}

		/// <summary>
		/// column is a grid index, so description column column - 1 is edited. A column without a
		/// function starts from the shared number format. On OK, the edited function replaces that
		/// column, clearing point descriptions on the display, and any further functions are
		/// inserted before the trailing empty column.
		/// </summary>
		private void SelectScalarFunction(int column)
		{
			List<TpcWaveformBase> waveforms = null;
			if (null != WfmDisplayInstance)
			{
				waveforms = WfmDisplayInstance.GetWaveforms();
			}
			if (null != dependentWindowControl.WfmDisplayInstance)
			{
				using (ScalarFunctionDialog dialog = new ScalarFunctionDialog(dependentWindowControl.WfmDisplayInstance.Mode))
				{
					var col = PageDescription.Columns[column - 1];
					dialog.SetModel(col, waveforms, GetNumAddCrs());
					if (col.ScalarFunction == null)
					{
						dialog.NDigits = _ScalarTableExternElements.NDigits;
						dialog.NumberFormat = _ScalarTableExternElements.NumberFormat;
					}
					
					var ret = dialog.ShowDialog(this);

					if (ret == DialogResult.OK)
					{
						// Grid count is description count + 1; with 3 functions and the empty
						// trailing column the grid has 5 columns, and 5 becomes 4 below.
						int lastValidCol = dataGridView1.Columns.Count;
						if (column != -1 && dialog.UpdatedFunction != null)
						{
							if(dependentWindowControl.WfmDisplayInstance != null)
							{
								dependentWindowControl.WfmDisplayInstance.ClearAllPointDescriptions();
							}
							
							PageDescription.Columns[column - 1] = dialog.UpdatedFunction;
						}
						if (PageDescription.Columns[PageDescription.Columns.Count - 1].SFuncID == SFuncID.None)
						{
							lastValidCol--;
						}
						for (var i = 0; i < dialog.NewFunctions.Count; i++)
						{
							_table.InsertColumn(lastValidCol + i, dialog.NewFunctions[i]);
						}
						UpdateRowsAndColumns();
                        InvalidateAll();

						// The choices become the defaults for the next new column of every table.
						_ScalarTableExternElements.NDigits = dialog.NDigits;
						_ScalarTableExternElements.NumberFormat = dialog.NumberFormat;
						

					}
				}
			}
		}

		private void ctxMenuItemSetScalarFunction_Click(object sender, EventArgs e)
		{
			if (popupColumn <= 0) return;
			SelectScalarFunction(popupColumn);
		}

		private void baseLineAndHysteresisToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (popupRow < 0) return;
			ShowBaselineHysteresisDialog(popupRow);
		}

		/// <summary>
		/// Edits the row's channel, cursors, baseline, hysteresis and dual-part option in one
		/// dialog; an unset baseline or hysteresis is shown as NaN. On OK all values are written
		/// back, the grid is rebuilt and values are recalculated.
		/// </summary>
		private void ShowBaselineHysteresisDialog(int row)
		{
			using (BaselineHysteresisDialog dialog = new BaselineHysteresisDialog())
			{
				RowDescr rowDescription = PageDescription.Rows[row];
				dialog.BaseLine = rowDescription.BaseLine ?? double.NaN;
				dialog.Hysteresis = rowDescription.Hysteresis ?? double.NaN;
				dialog.SetChannels(GetTraceList());
				dialog.Channel = rowDescription.TrcSrcDescr;
				dialog.SelectNumAddCrs(GetNumAddCrs());
				dialog.Crs1 = rowDescription.Crs1Index;
				dialog.Crs2 = rowDescription.Crs2Index;
				dialog.ShowDualPart = rowDescription.ShowDualPart;
				DialogResult result = dialog.ShowDialog(this);
				if (result == DialogResult.OK)
				{
					rowDescription.BaseLine = dialog.BaseLine;
					rowDescription.Hysteresis = dialog.Hysteresis;
					rowDescription.Crs1Index = dialog.Crs1;
					rowDescription.Crs2Index = dialog.Crs2;
					rowDescription.TrcSrcDescr = dialog.Channel;
					rowDescription.ShowDualPart = dialog.ShowDualPart;
					UpdateRowsAndColumns();
					SelectCell(0, row);
					InvalidateRow(row);
				}
			}
		}

		/// <summary>
		/// Stores a resized width in DIP in the description. When several cells are selected, every
		/// selected function column gets the same width. The header text is left-aligned when it is
		/// wider than the column, otherwise centred.
		/// </summary>
		private void dataGridView1_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			// Mono sizes auto-size columns already in InitializeComponent, before the table
			// data exists; those widths are set again when the columns are built.
			if (_table == null) return;
			var pixelWidth = e.Column.Width;
			if (e.Column.Index == 0)
			{
				PageDescription.Col0Width = DIP.FromPixels(pixelWidth).DIPValueInt;
			}
			else
			{
				PageDescription.Columns[e.Column.Index - 1].ColumnWidth = DIP.FromPixels(pixelWidth).DIPValueInt;
				if (dataGridView1.SelectedCells.Count > 1)
				{
					foreach (DataGridViewCell cell in dataGridView1.SelectedCells)
					{
						if (cell.ColumnIndex != 0)
						{
							dataGridView1.Columns[cell.ColumnIndex].Width = pixelWidth;
							PageDescription.Columns[cell.ColumnIndex - 1].ColumnWidth = DIP.FromPixels(pixelWidth).DIPValueInt ;
						}
					}
				}
			}
			using (Graphics g = dataGridView1.CreateGraphics())
			{
				float width = g.MeasureString(e.Column.HeaderText, e.Column.DataGridView.Font).Width;
				if (pixelWidth < width)
				{
					e.Column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
				}
				else
				{
					e.Column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
				}
			}
		}

		/// <summary>
		/// The stored height changes only when the new height is not smaller than it; with several
		/// cells selected, each selected row takes the new height.
		/// </summary>
		private void dataGridView1_RowHeightChanged(object sender, DataGridViewRowEventArgs e)
		{
			var height = DIP.FromPixels(e.Row.Height).DIPValueInt;
			if (PageDescription.Rows[e.Row.Index].RowHeight <= height)
			{
				PageDescription.Rows[e.Row.Index].RowHeight = height;
			}
			if (dataGridView1.SelectedCells.Count == 1)
			{
				return;
			}
			foreach (DataGridViewCell cell in dataGridView1.SelectedCells)
			{
				dataGridView1.Rows[cell.RowIndex].Height = height;
				PageDescription.Rows[cell.RowIndex].RowHeight = height;
			}
		}

		/// <summary>
		/// Sets the text colour of the clicked cell, creating its descriptor on demand, and applies
		/// the same colour to every selected function cell.
		/// </summary>
		private void toolStripMenuItem8_Click(object sender, EventArgs e)
		{
			if (popupColumn <= 0) return;
			if (popupRow < 0) return;
			var cellDescr = PageDescription.Cells[popupRow][popupColumn - 1];
			if (null == cellDescr)
			{
				cellDescr = new CellDescr();
				PageDescription.Cells[popupRow][popupColumn - 1] = cellDescr;
			}
			colorDialog1.CustomColors = new[] { GraphicsHelper.ColorRGBToInt(cellDescr.Color) };
			colorDialog1.Color = cellDescr.Color;
			var ret = colorDialog1.ShowDialog(this);
			if (ret == DialogResult.OK)
			{
				cellDescr.Color = colorDialog1.Color;
				UpdateSelectedCells((c) => c.Color = colorDialog1.Color);
			}
			dataGridView1.InvalidateCell(popupColumn, popupRow);
		}

		/// <summary>
		/// Styles function cells only: back colour from GetCellBackColor, and text colour and font
		/// from the cell descriptor when one exists.
		/// </summary>
		private void dataGridView1_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.ColumnIndex <= 0 )
				return;
			if (e.RowIndex < 0 )
				return;
			var cellDescr = PageDescription.Cells[e.RowIndex][e.ColumnIndex - 1];
			
			e.CellStyle.BackColor = GetCellBackColor(e.RowIndex, e.ColumnIndex);
			if (null != cellDescr)
			{
				e.CellStyle.ForeColor = cellDescr.Color;
				if (!cellDescr.FontDescription.IsEmpty)
				{
					e.CellStyle.Font = cellDescr.FontDescription.CreateFont();
				}
			}
		}

		/// <summary>
		/// Sets the font of the clicked and selected function cells; rows shorter than the height
		/// of "Ap" in the new font, which spans ascent and descent, are raised to fit.
		/// </summary>
		private void toolStripMenuItem6_Click(object sender, EventArgs e)
		{
			if (popupColumn <= 0) return;
			if (popupRow < 0) return;
			var cellDescr = PageDescription.Cells[popupRow][popupColumn - 1];
			if (null == cellDescr)
			{
				cellDescr = new CellDescr();
				PageDescription.Cells[popupRow][popupColumn - 1] = cellDescr;
			}
			FontDescription fontDescription;
			if (cellDescr.FontDescription.IsEmpty)
			{
				fontDescription = FontDescription.FromFont(Font);
			}
			else
			{
				fontDescription = cellDescr.FontDescription;
			}
			using (var theFont = cellDescr.FontDescription.CreateFont())
			{
				fontDialog1.Font = theFont;
				var ret = fontDialog1.ShowDialog(this);
				if (ret == DialogResult.OK)
				{
					var fontDesc = FontDescription.FromFont(fontDialog1.Font);
					cellDescr.FontDescription = fontDesc;
					dataGridView1.InvalidateCell(popupColumn, popupRow);
					UpdateSelectedCells((c) => c.FontDescription = fontDesc);
					using (Graphics g = dataGridView1.CreateGraphics())
					{
						float textHeight = g.MeasureString("Ap", fontDialog1.Font).Height;
						foreach (DataGridViewCell cell in dataGridView1.SelectedCells)
						{
							if (PageDescription.Rows[cell.RowIndex].RowHeight < textHeight)
							{
								PageDescription.Rows[cell.RowIndex].RowHeight = (int)textHeight;
								dataGridView1.Rows[cell.RowIndex].Height = (int)textHeight;
							}
							cell.Style.Font = fontDesc.CreateFont();
						}
					}
				}
			}
		}

		public DataGridView DataGridView
		{
			get { return this.dataGridView1; }
		}

		/// <summary>
		/// Returns one past the index of the last grid column with header text, so the trailing
		/// empty function column is not counted: with 5 columns and an empty last header it gives
		/// 4. If no column past the trace column has a header, the full count is returned.
		/// </summary>
		public int LastValidCol
		{
			get
			{
				for (int i = dataGridView1.Columns.Count - 1; i > 0; i--)
				{
					if (!string.IsNullOrEmpty(dataGridView1.Columns[i].HeaderText)) return i + 1;
				}
				return dataGridView1.Columns.Count;
			}
		}

		/// <summary>
		/// Returns one past the last row whose first function cell has a value, or the full row
		/// count when none has.
		/// </summary>
		public int LastValidRow
		{
			get
			{
				for (int i = dataGridView1.Rows.Count - 1; i >= 0; i--)
				{
					if (_table.HasValue(i, 1)) return i + 1;
				}
				return dataGridView1.Rows.Count;
			}
		}

		/// <summary>
		/// Pixel size of header plus all rows and all columns, with one extra pixel each way.
		/// </summary>
		public SizeF CurrentSizeOnScreen
		{
			get
			{
				int width = 0;
				int height = dataGridView1.ColumnHeadersHeight;

				for (int i = 0; i < dataGridView1.Columns.Count; i++)
				{
					width += dataGridView1.Columns[i].Width;
				}
				for (int i = 0; i < dataGridView1.Rows.Count; i++)
				{
					height += dataGridView1.Rows[i].Height;
				}
				return new SizeF(width + 1, height + 1);
			}
		}

		/// <summary>
		/// Draws the table into a GDI context for printing and snapshots, converting pixel sizes
		/// into the context's page unit at the screen DPI. It draws headers and cell text up to the
		/// last valid column and row, then grid lines for all columns and rows. Any exception is
		/// swallowed.
		/// </summary>
		public void DrawOn(GdiDrawingContext context, RectangleF rect)
		{
			var g = context.Graphics;
			// Any page unit other than pixels is treated as millimetres.
			var pageUnit = g.PageUnit == GraphicsUnit.Pixel ? Unit.Pixel : Unit.Millimeter;
			try
			{
				var state = g.Save();
				try
				{
					g.ResetClip();
					g.ResetTransform();
					g.ScaleTransform(context.ZoomFactor, context.ZoomFactor);
					g.SetClip(rect);
					StringFormat textFormat = new StringFormat(StringFormatFlags.NoWrap);
					textFormat.LineAlignment = StringAlignment.Center;
					textFormat.Trimming = StringTrimming.EllipsisCharacter;

					var hh = (new UnitScalar(dataGridView1.ColumnHeadersHeight, Unit.Pixel))
						.Convert(context.ScreenDpi, pageUnit);
					// Headers are centred; cell text below is right-aligned.
					textFormat.Alignment = StringAlignment.Center;
					float x = rect.Left;
					for (int i = 0; i < LastValidCol; i++)
					{
						var width = new UnitScalar(dataGridView1.Columns[i].Width, Unit.Pixel)
							.Convert(context.ScreenDpi, pageUnit);

						RectangleF headerRect = new RectangleF(x, rect.Top, width, hh);
						var text = dataGridView1.Columns[i].HeaderText;
						if (!string.IsNullOrEmpty(text))
						{
							DataGridViewColumnHeaderCell headerCell = dataGridView1.Columns[i].HeaderCell;
							Font font = headerCell.Style.Font != null ? headerCell.Style.Font : dataGridView1.ColumnHeadersDefaultCellStyle.Font;
							g.DrawText(text, font, Brushes.Black, headerRect, textFormat);
						}
						
						x += width; 
					}

					textFormat.Alignment = StringAlignment.Far;
					float y = rect.Top + hh;
					for (int i = 0; i < LastValidRow; i++)
					{
						var height = new UnitScalar(dataGridView1.Rows[i].Height, Unit.Pixel)
							.Convert(context.ScreenDpi, pageUnit);
						x = rect.Left;
						for (int j = 0; j < LastValidCol; j++)
						{
							var width = new UnitScalar(dataGridView1.Columns[j].Width, Unit.Pixel)
								.Convert(context.ScreenDpi, pageUnit);
							RectangleF cellRect = new RectangleF(x, y, width, height);
							var text = GetCellText(i, j);
							// Empty cells get no background fill.
							if (!string.IsNullOrEmpty(text))
							{
								using (var font = GetCellFont(i, j).CreateFont())
								using (Brush background = new SolidBrush(GetCellBackColor(i, j)))
								using (Brush color = new SolidBrush(GetCellColor(i, j)))
								{
									g.FillRectangle(background, cellRect);
									g.DrawText(text, font, color, cellRect, textFormat);
								}
							}
							x += width;
						}
						y += height;
					}

					// Draw lines
					var lineWidth = new UnitScalar(1, Unit.Pixel).Convert(context.ScreenDpi, pageUnit);
					// Grid lines closer than 10 pixels to the right or bottom edge are left out.
					var minDist = new UnitScalar(10, Unit.Pixel).Convert(context.ScreenDpi, pageUnit);
					using (var pen = new Pen(Color.Black, lineWidth))
					{
						x = rect.Left;
						for (int i = 0; i < dataGridView1.Columns.Count - 1; i++)
						{
							float width = new UnitScalar(dataGridView1.Columns[i].Width, Unit.Pixel)
								.Convert(context.ScreenDpi, pageUnit);
							x += width;
							if (rect.Right - x > minDist)
							{
								g.DrawLine(pen, x, rect.Top, x, rect.Bottom);
							}
						}
						y = rect.Top + hh;
						g.DrawLine(pen, rect.Left, y, rect.Right, y);
						for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
						{
							var height = new UnitScalar(dataGridView1.Rows[i].Height, Unit.Pixel)
								.Convert(context.ScreenDpi, pageUnit);
							y += height;
							if (rect.Bottom - y > minDist)
							{
								g.DrawLine(pen, rect.Left, y, rect.Right, y);
							}
						}
					}
				}
				finally
				{
					g.Restore(state);
				}
			}
#pragma warning disable 168
			catch(Exception exception)
			{
				// May throw an exception if g or its underlying HDC is disposed.
			}
#pragma warning restore 168


		}

		/// <summary>
		/// Column 0 builds the trace label: the source's name, replaced by a label from its legend
		/// when the trace is on the display, plus cursor letters and FFT amplitude scaling. As a
		/// side effect, it sets the label cell's back colour. Function cells return the table's
		/// formatted value, and cells without a value give an empty string.
		/// </summary>
		private string GetCellText(int row, int col)
		{
			if (_table.HasValue(row, col))
			{
				if (col == 0)
				{
					if (row < 0 || row >= _table.Description.Rows.Count) return "";
					RowDescr rowDescr = _table.Description.Rows[row];
					WaveformDescription trcDescr = rowDescr.TrcSrcDescr;
					if (null == trcDescr) return "";
					var name = trcDescr.ToString();
					var trace = ScalarUtils.FindWaveform(WfmDisplayInstance, trcDescr);
					string traceAmplitudeScaling = "";
					if (trace is TpcDigitalWaveform)
					{
						var digitalTrace = (TpcDigitalWaveform)trace;
						name += string.Format(" - {0} ", digitalTrace.MarkerName);
					}
					if (trace != null)
					{
						// FFT scaling is shown for an FFT source and for an averaging source over
						// an FFT source.
						if (trace.LastLinkedDataSource != null && trace.LastLinkedDataSource is TpcFFTDataSource)
						{
							TpcFFTDataSource fftds = (TpcFFTDataSource) trace.LastLinkedDataSource;
							traceAmplitudeScaling = fftds.AmplitudeScaling.ToString();
						}
						else if (trace.LastLinkedDataSource != null &&
							trace.LastLinkedDataSource is TpcAveragingDataSource &&
							trace.LastLinkedDataSource.LinkedDataSource is TpcFFTDataSource)
						{
							TpcAveragingDataSource avds = (TpcAveragingDataSource)trace.LastLinkedDataSource;
							traceAmplitudeScaling = avds.AmplitudeScaling.ToString();
						}
					}
					if (trace != null && 
						! trace.Disposed && 
						!string.IsNullOrEmpty(trace.LegendText))
					{
						WaveformNameParts parts = StringUtils.ParseWaveformName(trace.LegendText);
						string displayname = "";
						if (!string.IsNullOrEmpty(trace.Formula)) 
						{
							displayname = displayname + trace.FormulaName + "(";
						}
						displayname = displayname + parts.Name;
						if (_showRowSource)
						{
							if (!string.IsNullOrEmpty(trace.Reference))
							{
								displayname = displayname + " (" + trace.Reference + ")";
							}
							else
							{
								displayname = displayname + " " + parts.BNC;
							}
						}
						if (_showRowFileName)
						{
							displayname = displayname + " " + parts.File;
						}
						if (!string.IsNullOrEmpty(trace.Formula)) 
						{
							name += ")";
						}
						name = displayname.Trim();
						if (_ScalarTableExternElements.UseTraceColorForScalarFunctionBackground)
						{
							dataGridView1.Rows[row].Cells[col].Style.BackColor = trace.Color;
						}
						else
						{
							dataGridView1.Rows[row].Cells[col].Style.BackColor = dataGridView1.ColumnHeadersDefaultCellStyle.BackColor;
						}
					}


					if (_showRowCursors)
					{
						// Cursor indices 0 and 1 show as "[A,B]".
						name += string.Format(" [{0},{1}]", (char)(65 + rowDescr.Crs1Index), (char)(65 + rowDescr.Crs2Index));
					}
					if (!traceAmplitudeScaling.Equals(""))
						name += " [" + traceAmplitudeScaling + "]";
					return name;
				}
				else
				{
					return _table.GetValue(row, col);
				}
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Row 0 is the header line and row n is grid row n-1: with 3 grid rows, rows 0 to 3 are
		/// valid and row 3 gives grid row 2. Any failure gives an empty string.
		/// </summary>
		public string GetRowText(int row, string delim)
		{
			try
			{
				if (row < 0 || row > dataGridView1.Rows.Count)
				{
					return "";
				}
				if (row == 0)
				{
					var colCount = dataGridView1.Columns.Count;
					var headerStrings = new string[colCount];
					for (int i = 0; i < colCount; i++)
					{
						headerStrings[i] = (dataGridView1.Columns[i].HeaderText ?? "");
					}
					return string.Join(delim, headerStrings);
				}
				row--; // Adjust for the header.

				var columnCount = dataGridView1.Columns.Count;
				var cellStrings = new string[columnCount];
				for (int i = 0; i < columnCount; i++)
				{
					cellStrings[i] = GetCellText(row, i);
				}
				return string.Join(delim, cellStrings);
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// Joins the texts of every row in the given grid column with delim; any failure gives an
		/// empty string.
		/// </summary>
		public string GetColText(int col, string delim)
		{
			try
			{
				if (col < 0 || col > dataGridView1.Columns.Count)
				{
					return "";
				}
				var rowCount = dataGridView1.Rows.Count;
				var cellStrings = new string[rowCount];
				for (int i = 0; i < rowCount; i++)
				{
					cellStrings[i] = GetCellText(i, col);
				}
				return string.Join(delim, cellStrings);
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// col arrives as a grid index and is shifted to the description column; any missing
		/// descriptor or empty font falls back to the control's font.
		/// </summary>
		private FontDescription GetCellFont(int row, int col)
		{
			col--;
			if (row < 0 || row >= PageDescription.Cells.Count) return FontDescription.FromFont(Font);
			if (col < 0 || col >= PageDescription.Cells[row].Count) return FontDescription.FromFont(Font);
			var cellDescr = PageDescription.Cells[row][col];
			if (null == cellDescr) return FontDescription.FromFont(Font);
			if (cellDescr.FontDescription.IsEmpty) return FontDescription.FromFont(Font);
			return cellDescr.FontDescription;
		}

		/// <summary>
		/// Grid index shifted to the description column; black when no descriptor exists.
		/// </summary>
		private Color GetCellColor(int row, int col)
		{
			col--;
			if (row < 0 || row >= PageDescription.Cells.Count) return Color.Black;
			if (col < 0 || col >= PageDescription.Cells[row].Count) return Color.Black;
			var cellDescr = PageDescription.Cells[row][col];
			if (null == cellDescr) return Color.Black;
			return cellDescr.Color;
		}

		/// <summary>
		/// The trace column takes the trace colour when that option is on, otherwise white.
		/// Overflow and underflow cells turn red when their result text contains "@". Other cells
		/// use the descriptor's conditional colour for the result's SI value, with the descriptor
		/// back colour as the base. Any failure, such as a trace not on the display, gives white.
		/// </summary>
		private Color GetCellBackColor(int row, int col)
		{
			try
			{
				if (col < 0)
				{
					return Color.White;
				}
				if (col == 0 && row > -1 && row <= PageDescription.Cells.Count)
				{
					if (!_ScalarTableExternElements.UseTraceColorForScalarFunctionBackground)
					{
						return Color.White;
					}
					var rowDescr = _table.Description.Rows[row];
					WaveformDescription trcDescr = rowDescr.TrcSrcDescr;
					if (null == trcDescr) return Color.White;
				
					var trace = ScalarUtils.FindWaveform(WfmDisplayInstance, trcDescr);

					return trace.Color;
				}
				var id = PageDescription.Columns[col - 1].SFuncID;
				if (id == SFuncID.OverFlow || id == SFuncID.UnderFlow)
				{
					if (_table.GetCellResult(row, col).Text.Contains("@"))
						return Color.Red;
				}
					
				if (row < 0 || row >= PageDescription.Cells.Count) return Color.White;
				if (col <= 0 || col >= PageDescription.Cells[row].Count) return Color.White;
				var cellDescr = PageDescription.Cells[row][col - 1];
				if (null == cellDescr) return Color.White;
				return cellDescr.ConditionalBackColor.GetBackColor(_table.GetCellResult(row, col).SIValue, cellDescr.BackColor);
			}
			catch
			{
				return Color.White;
			}
		}

		private void backgroundToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (popupColumn <= 0) return;	// Only for the cells and not for the traces.
			if (popupRow < 0) return;
			var cellDescr = PageDescription.Cells[popupRow][popupColumn - 1];
			if (null == cellDescr)
			{
				cellDescr = new CellDescr();
				PageDescription.Cells[popupRow][popupColumn - 1] = cellDescr;
			}
			// Seeds the dialog's custom colours with the current back colour so it can be picked
			// again.
			colorDialog1.CustomColors = new[] { GraphicsHelper.ColorRGBToInt(cellDescr.BackColor) };
			colorDialog1.Color = cellDescr.BackColor;

			DialogResult ret = colorDialog1.ShowDialog(this);
			if (ret == DialogResult.OK)
			{
				cellDescr.BackColor = colorDialog1.Color;
				dataGridView1.InvalidateCell(popupColumn, popupRow);
				UpdateSelectedCells((c) => c.BackColor = colorDialog1.Color);
			}
		}
		/// <summary>
		/// Edits copies, so cancelling leaves the cell untouched and each selected cell gets its
		/// own rule object.
		/// </summary>
		private void ctxMenuItemConditionalBackColor_Click(object sender, EventArgs e)
		{
			if (popupColumn <= 0 || popupRow < 0)
				return;
			var cellDescr = PageDescription.Cells[popupRow][popupColumn - 1];
			if (null == cellDescr)
			{
				cellDescr = new CellDescr();
				PageDescription.Cells[popupRow][popupColumn - 1] = cellDescr;
			}
			using (var dlg = new ConditionalBackColorDialog())
			{
				dlg.ConditionalBackColor = cellDescr.ConditionalBackColor.Copy();
				if (DialogResult.OK == dlg.ShowDialog(this))
				{
					cellDescr.ConditionalBackColor = dlg.ConditionalBackColor.Copy();
					dataGridView1.InvalidateCell(popupColumn, popupRow);
					UpdateSelectedCells((c) => c.ConditionalBackColor = dlg.ConditionalBackColor.Copy());
				}
			}
		}

		private delegate void CellDescrUpdate(CellDescr c);
		/// <summary>
		/// Applies the change to every selected function cell, creating descriptors on demand;
		/// trace-column and header cells are skipped.
		/// </summary>
		private void UpdateSelectedCells(CellDescrUpdate callback)
		{
			foreach (DataGridViewCell cell in dataGridView1.SelectedCells)
			{
				var row = cell.RowIndex;
				var col = cell.ColumnIndex;
				if (col > 0 && row >= 0)
				{
					var cellDescr = PageDescription.Cells[row][col - 1];
					if (null == cellDescr)
					{
						cellDescr = new CellDescr();
						PageDescription.Cells[row][col - 1] = cellDescr;
					}
					callback(cellDescr);
					dataGridView1.InvalidateCell(col, row);
				}
			}
		}

		/// <summary>
		/// Syncs the check marks with the label options before the menu shows.
		/// </summary>
		private void contextMenuLeftUpperCorner_Opening(object sender, CancelEventArgs e)
		{
			toolStripMenuItemShowCursors.Checked = _showRowCursors;
			toolStripMenuItemShowBNCSource.Checked = _showRowSource;
			toolStripMenuItemShowFileName.Checked = _showRowFileName;
		}

		private void toolStripMenuItemShowBNCSource_Click(object sender, EventArgs e)
		{
			// Only the label text changes, so invalidating the grid is enough; no recalculation is
			// needed.
			_showRowSource = !_showRowSource;
			toolStripMenuItemShowBNCSource.Checked = _showRowSource;
			dataGridView1.Invalidate();
		}

		private void toolStripMenuItemShowFileName_Click(object sender, EventArgs e)
		{
			_showRowFileName = !_showRowFileName;
			toolStripMenuItemShowFileName.Checked = _showRowFileName;
			dataGridView1.Invalidate();
		}

		private void toolStripMenuItemShowCursors_Click(object sender, EventArgs e)
		{
			_showRowCursors = !_showRowCursors;
			toolStripMenuItemShowCursors.Checked = _showRowCursors;
			dataGridView1.Invalidate();
		}

		private void contextMenuCols_Opening(object sender, CancelEventArgs e)
		{
			if (popupColumn <= 0) return;
			// Deleting is disabled on the trailing empty column, the last description column.
			toolStripMenuItem3.Enabled = (popupColumn != PageDescription.Columns.Count);
			var col = PageDescription.Columns[popupColumn-1];
			showUnitToolStripMenuItem.Checked = col.ShowUnit;
		}

		private void showUnitToolStripMenuItem_Click(object sender, EventArgs e)
		{

			// The unit is part of the computed text, so the column is recalculated.
			if (popupColumn <= 0) return;
			var col = PageDescription.Columns[popupColumn - 1];
			col.ShowUnit = !col.ShowUnit;
			InvalidateColumn(popupColumn);
		}

		private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
		}

		/// <summary>
		/// A double-click on a trace cell opens the row dialog, unless it hits a resize divider.
		/// </summary>
		private void dataGridView1_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (ScalarTableB.ScalarFunctionTable_B.IsInsideOfDivider(this.dataGridView1, e.ColumnIndex, e.RowIndex, e.X, e.Y)) { return; }
			if (e.ColumnIndex == 0)
			{
				int row = e.RowIndex;
				SelectRowChannel(row);
			}
		}

		private void SelectRowChannel(int row)
		{
			if (row < 0) return;
			ShowBaselineHysteresisDialog(row);

		}

		/// <summary>
		/// A double-click on a function column header opens its function dialog.
		/// </summary>
		private void dataGridView1_ColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			int col = e.ColumnIndex;
			if (col <= 0) return;	// Only for the cells and not for the traces.
			SelectScalarFunction(col);
		}


		/// <summary>
		/// Parses a drag string of device digits followed by a board letter and input digit, e.g.
		/// "2B3" gives device 2, board 'B' and zero-based input 2. A "*" channel or no match gives
		/// null.
		/// </summary>
		private Solrilor.DataSources.WaveformDescription CheckDragString(string dragString)
		{
			string pattern = @"(?<devIx>[0-8]+)(?<chn>[A-Z][0-8]|\*)";
			Regex r = new Regex(pattern);
			Match m = r.Match(dragString);
			if (!m.Success)
			{
				return null;
			}
			string chn = m.Groups["chn"].ToString();
			if (chn == "*") 
			{
				return null;
			}
			char board = chn[0];
			int input = chn[1] - '1';
			string mDevice = m.Groups["devIx"].ToString();
			int devIx;
			bool res = int.TryParse(mDevice, out devIx);
			if (!res)
			{
				return null;
			}
			return new Solrilor.DataSources.WaveformDescription(devIx, board, input, Solrilor.DataSources.WaveformType.None, System.Drawing.Color.Red, false, 0, 0);
		}


		/// <summary>
		/// Adds dropped channels to the table. startRow is the first row of the trailing block of
		/// rows without a source: rows [set, set, empty, empty] give 2. A drop outside any row
		/// fills that block and then appends rows. A drop on a row overwrites from that row down,
		/// appending rows as the block runs out.
		/// </summary>
		private void ScalarFunctionTable_DragDrop(object sender, DragEventArgs e)
		{
			/* Decide where to insert new row (new channel) */
			List<WaveformDescription> drops = new List<WaveformDescription>();
			var pos = dataGridView1.PointToClient(new Point(e.X, e.Y));
			var dragDropDataGridViewHitTestInfo = dataGridView1.HitTest(pos.X, pos.Y);
			// -1 when the drop point is below the rows or on a header.
			var dropRowIndex = dataGridView1.HitTest(pos.X, pos.Y).RowIndex;
			var startRow = PageDescription.Rows.Count;
			for (int i = PageDescription.Rows.Count - 1; i >= 0; i--)
			{
				if (null != PageDescription.Rows[i].TrcSrcDescr) break;
				startRow = i;
			}

			/* Start reading dropped channels */
			if (e.Data.GetDataPresent(typeof(List<string>)))
			{
				var channelNames = (List<string>)e.Data.GetData(typeof(List<string>));
				foreach (string draggedName in channelNames)
				{
					WaveformDescription desc = CheckDragString(draggedName);
					drops.Add(desc);
				}
			}
			else if (e.Data.GetDataPresent(typeof(Tpc5FileDescription)))
			{
				// A file description with AllChannels adds every channel of every measurement in
				// the file, read under the file manager's lock.
				var tpc5FileDesc = (Tpc5FileDescription)e.Data.GetData(typeof(Tpc5FileDescription));

				if (tpc5FileDesc.AllChannels)
				{
					var filePath = Tpc5FileManager.RootedPath(ExperimentHandle.ExperimentPath, tpc5FileDesc.FilePath);
					using (var fileHandle = Tpc5FileManager.OpenFileForRead(filePath, false))
					{
						lock (Tpc5FileManager.LockObject)
						{
							if (fileHandle.IsOpen)
							{
								ITpc5File t5File = fileHandle.Tpc5File;

								for (int measNr = 0; measNr < t5File.Measurements.Count; measNr++)
								{
									IMeasurement meas = t5File.Measurements[measNr];
									for (int channelNr = 0; channelNr < meas.Channels.Count; channelNr++)
									{
										WaveformDescription desc = new WaveformDescription(tpc5FileDesc.FilePath, measNr, channelNr, WaveformType.None, Color.Red, false, 0, 0);
										drops.Add(desc);
									}
								}
							}
						}
					}
				}
				else
				{
					WaveformDescription desc = new WaveformDescription(tpc5FileDesc.FilePath, tpc5FileDesc.MeasurementNumber, tpc5FileDesc.Channel, WaveformType.None, Color.Red, false, 0, 0);
					drops.Add(desc);
				}
			}

			else if (e.Data.GetDataPresent(typeof(TpcWaveform)) || e.Data.GetDataPresent(typeof(TpcFileWaveform)))
			{
				// The data may carry either waveform type; the second lookup covers a file
				// waveform.
				var wfm = (TpcWaveformBase)e.Data.GetData(typeof(TpcWaveform));
				if (null == wfm) wfm = (TpcWaveformBase)e.Data.GetData(typeof(TpcFileWaveform));
				drops.Add(wfm.GetDescription());
			}
				// moves a trace from the visual display
			else if (e.Data.GetDataPresent(typeof(WaveformDisplay.DraggedTrace)))
			{
				var wfm = (WaveformDisplay.DraggedTrace)e.Data.GetData(typeof(WaveformDisplay.DraggedTrace));
				drops.Add(wfm.TraceReference.GetDescription());

			}
			/* Finish reading dropped channels */
			if (dropRowIndex < 0)
			{
				foreach (WaveformDescription desc in drops)
				{
					if (startRow == PageDescription.Rows.Count)
					{
						_table.InsertRow(PageDescription.Rows.Count, new RowDescr());
						UpdateRowsAndColumns();
					}
					_table.SetChannel(startRow, desc);
					InvalidateRow(startRow);
					startRow++;
				}
			}
			else
			{
				int row = dropRowIndex;
				foreach (WaveformDescription desc in drops)
				{
					if (startRow == PageDescription.Rows.Count)
					{
						_table.InsertRow(PageDescription.Rows.Count, new RowDescr());
						UpdateRowsAndColumns();
					}
					_table.SetChannel(row, desc);
					InvalidateRow(row);
					row++;
					startRow++;
				}
				UpdateRowsAndColumns();
			}
			if (WaveformDisplayMode == WfmSlaveMode.Zoom)
			{
				// Applied to all rows in the table, not only the dropped ones.
				var tableData = this.TableData;

				var rowDescriptions = tableData.Description;
				foreach (var rowDescription in rowDescriptions.Rows)
				{
					// In Zoom mode, every row gets a 0.5 baseline after a drop.
					rowDescription.BaseLine = 0.5;
				}
			}
			UpdateRowsAndColumns();
		}

		/// <summary>
		/// Accepts single waveforms, file sources and descriptions, traces dragged from a display,
		/// and lists of channel strings; anything else is refused.
		/// </summary>
		private void ScalarFunctionTable_DragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof (TpcWaveform)))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else if (e.Data.GetDataPresent(typeof(Tpc5FileDataSource)) || e.Data.GetDataPresent(typeof(Tpc5FileDescription)))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else if (e.Data.GetDataPresent(typeof(WaveformDisplay.DraggedTrace)))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else if (e.Data.GetDataPresent(typeof(List<string>)))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}



		private void dataGridView1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Include the header text when copying with Ctrl+Shift+C
			if (e.Shift && e.Control && e.KeyCode == Keys.C)
			{
				dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
			}
			else
			{
				// Any other key restores copying without headers, so plain Ctrl+C leaves them out.
				dataGridView1.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			}
		}

		/// <summary>
		/// Lists, without duplicates, every cursor paired with the given one in a row or in a
		/// cursor difference column. Letters map by subtracting 65, so 'D' is 3: for cursor 0, a
		/// row (0,2) and a column ('A','D') give [2,3].
		/// </summary>
		public int[] GetRelatedCursors(int cursor)
		{
			var res = new List<int>();
			foreach (var x in PageDescription.Rows)
			{
				if (x.Crs1Index == cursor && !res.Contains(x.Crs2Index))
					res.Add(x.Crs2Index);
				if (x.Crs2Index == cursor && !res.Contains(x.Crs1Index))
					res.Add(x.Crs1Index);
			}
			foreach (var x in PageDescription.Columns)
			{
				if (x.SFuncID == SFuncID.Cursor_Difference_Value || x.SFuncID == SFuncID.Cursor_Difference_Position)
				{
					var crsone = (char)x.Params[0] - 65;
					var crsTwo = (char)x.Params[1] - 65;
					if (crsone == cursor && !res.Contains(crsTwo))
						res.Add(crsTwo);
					if (crsTwo == cursor && !res.Contains(crsone))
						res.Add(crsone);
				}
			}
			return res.ToArray();
		}

		/// <summary>
		/// Header line first, then one line per grid row, each value followed by a tab; a null
		/// value becomes a single space. Reading cell.Value raises CellValueNeeded in virtual mode.
		/// </summary>
		public string ExportCells( )
		{	
			string nl = System.Environment.NewLine;
            string result = "";
			foreach(DataGridViewColumn column in dataGridView1.Columns)
			{
                result = result + column.HeaderText + "\t";
			}
            result = result + nl;
			foreach (DataGridViewRow row in dataGridView1.Rows)
			{
                string res;
				foreach(DataGridViewCell cell in row.Cells)
				{ 
					res = cell.Value == null ? " " :cell.Value.ToString();
					result = result + res + "\t";
				}
                result = result + nl;
			}
			return result;
		}

		/// <summary>
		/// Column 0 returns the trace label as a value. Function cells map the table's result state
		/// to a CellValue, where only a value carries a unit; an unknown state gives Unknown with a
		/// null value.
		/// </summary>
		public CellValue GetCellValue(int column, int row)
		{
			object value = null;
			CellState state = CellState.Unknown;
			string valueUnit = "";
			if (column == 0)
			{
				state = CellState.Value;
				value = GetCellText(row, column);
			}
			else
			{
				var cellResult = _table.GetCellResult(row, column);
				switch (cellResult.State)
				{
					case ScalarFunctionTableData.CellResultState.Error:
						state = CellState.Error;
						value = cellResult.Text;
						break;
					case ScalarFunctionTableData.CellResultState.Value:
						state = CellState.Value;
						value = cellResult.Value;
						valueUnit = cellResult.Unit;
						break;
					case ScalarFunctionTableData.CellResultState.Waiting:
						state = CellState.Waiting;
						value = cellResult.Text;
						break;
					default:
						break;
				}
			}
			return new CellValue(state, value, valueUnit);
		}

		private void ctxMenuColsItemFont_Click(object sender, EventArgs e)
		{
			// popupColumn is a grid index, which matches the HeaderCells index, since
			// SetHeaderCells aligns the two.
			DataGridViewColumnHeaderCell headerCell = dataGridView1.Columns[popupColumn].HeaderCell;
			Font font = headerCell.Style.Font;
			fontDialog1.Font = font;
			if (DialogResult.OK == fontDialog1.ShowDialog(this))
			{
				headerCell.Style.Font = fontDialog1.Font;
				if (popupColumn < PageDescription.HeaderCells.Count)
				{
					PageDescription.HeaderCells[popupColumn].Font = FontDescription.FromFont(fontDialog1.Font);
				}
			}
		}

		private void chkDisableUpdateOnRecordingActive_CheckedChanged(object sender, EventArgs e)
		{
			this.CheckStateCheckbox();
		}

		/// <summary>
		/// Renders at the table's current on-screen size.
		/// </summary>
		public Image GetSnapshot(bool useVector, int dpi)
		{
			var sizeF = this.CurrentSizeOnScreen;
			return GetSnapshot((int)sizeF.Width, (int)sizeF.Height, dpi, useVector);
		}

		public Image GetSnapshot(int width, int height, int dpi, bool useVector)
		{
			var currentSizeOnScreen = this.CurrentSizeOnScreen;
			var drawingSurface = new ImageDrawingSurface(width, height, useVector, this);
			var tableDrawing = new GenericTableDrawingElement(this);
			drawingSurface.AddDrawing(tableDrawing);
			string imageFileName = null;
			return drawingSurface.RenderToImage(ref imageFileName, dpi, Color.White, false);
		}
		
		public string Snapshot(string FilePath, int dpi, bool useVector)
		{
			var sizeF = this.CurrentSizeOnScreen;
			return this.Snapshot(FilePath, (int)sizeF.Width, (int)sizeF.Height, dpi, useVector);
		}
		/// <summary>
		/// A negative width or height means the on-screen size is used; the image is written to
		/// FilePath, which RenderToImage may change through ref, and the final path is returned.
		/// </summary>
		public string Snapshot(string FilePath, int width, int height, int dpi, bool useVector)
		{
			if (width < 0 || height < 0)
			{
				var currentSizeOnScreen = this.CurrentSizeOnScreen;
				width = (int)currentSizeOnScreen.Width;
				height = (int)currentSizeOnScreen.Height;
			}
			var drawingSurface = new ImageDrawingSurface(width, height, useVector, this);
			var tableDrawing = new GenericTableDrawingElement(this);
			drawingSurface.AddDrawing(tableDrawing);
			drawingSurface.RenderToImage(ref FilePath, dpi, Color.White, true);
			return FilePath;
		}

		public string Title
		{
			get { return Text; }
		}

		#region Nested types

		/// <summary>
		/// Parses "&lt;device&gt;&lt;board letter&gt;&lt;input&gt;" such as "2B3" into device 2,
		/// board 'B' and zero-based input 2; a suffix must be stripped by the caller first.
		/// </summary>
		public class HardwareDescription
		{
			public int DeviceAddress;
			public char BoardAddress;
			public int InputAddress;

			public HardwareDescription(string DeviceBoardInput)
			{
				char[] chars = DeviceBoardInput.ToCharArray();
				int boardPosition = 0;
				// The last letter in the string is taken as the board letter.
				for (int i = 0; i < chars.Length; i++)
				{
					if ('A' <= chars[i] && chars[i] <= 'Z' || 'a' <= chars[i] && chars[i] <= 'z')
					{
						boardPosition = i;
					}
				}
				BoardAddress = chars[boardPosition];
				// "2B3".Split('B') gives ["2","3"]; int.Parse throws FormatException when either
				// part is not a number.
				DeviceAddress = int.Parse(DeviceBoardInput.Split(BoardAddress)[0]);
				InputAddress = int.Parse(DeviceBoardInput.Split(BoardAddress)[1]) - 1;
			}
		}

		/// <summary>
		/// Orders cells by descending row index for row deletion.
		/// </summary>
		private class CellCompare : IComparer<DataGridViewCell>
		{
			public int Compare(DataGridViewCell x, DataGridViewCell y)
			{
				return y.RowIndex.CompareTo(x.RowIndex);
			}
		}

		#endregion

		#region Component Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ContextMenuStrip contextMenuRows;
		private System.Windows.Forms.ToolStripMenuItem insertRowToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteRowToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem moveRowUpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem moveRowDownToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem channelToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem baseLineAndHysteresisToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip contextMenuCols;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemInsertCol;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemSetScalarFunction;
		private System.Windows.Forms.ContextMenuStrip contextMenuCell;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
		private System.Windows.Forms.ToolStripMenuItem appendRowToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemAppendCol;
		private System.Windows.Forms.ColorDialog colorDialog1;
		private System.Windows.Forms.FontDialog fontDialog1;
		private System.Windows.Forms.ToolStripMenuItem backgroundToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem showUnitToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip contextMenuLeftUpperCorner;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShowBNCSource;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShowCursors;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShowFileName;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuColsItemFont;
		private System.Windows.Forms.ToolStripMenuItem ctxMenuItemConditionalBackColor;
		private Solrilor.Controls.ButtonCheckboxDpi chkDisableUpdateOnRecordingActive;
		private System.Windows.Forms.TableLayoutPanel tbLayout;
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.DataGridViewComboBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
		private Solrilor.Controls.ButtonDpi btSaveScalar;
		private Solrilor.Plots.DependentWindowControl dependentWindowControl;

		/// <summary>
		/// Designer layout. The grid runs in virtual mode and read-only without row headers, and
		/// its three design-time columns are replaced by UpdateRowsAndColumns. The recording button
		/// starts checked, and the control accepts drops.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScalarFunctionTable_A));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.contextMenuRows = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.channelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.baseLineAndHysteresisToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.insertRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.appendRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.moveRowUpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.moveRowDownToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuCols = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ctxMenuItemSetScalarFunction = new System.Windows.Forms.ToolStripMenuItem();
			this.showUnitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.ctxMenuItemInsertCol = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemAppendCol = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.ctxMenuColsItemFont = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuCell = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
			this.backgroundToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ctxMenuItemConditionalBackColor = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuLeftUpperCorner = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuItemShowBNCSource = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemShowFileName = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemShowCursors = new System.Windows.Forms.ToolStripMenuItem();
			this.chkDisableUpdateOnRecordingActive = new Solrilor.Controls.ButtonCheckboxDpi();
			this.colorDialog1 = new System.Windows.Forms.ColorDialog();
			this.fontDialog1 = new System.Windows.Forms.FontDialog();
			this.tbLayout = new System.Windows.Forms.TableLayoutPanel();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.Column1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btSaveScalar = new Solrilor.Controls.ButtonDpi();
			this.dependentWindowControl = new Solrilor.Plots.DependentWindowControl();
			this.contextMenuRows.SuspendLayout();
			this.contextMenuCols.SuspendLayout();
			this.contextMenuCell.SuspendLayout();
			this.contextMenuLeftUpperCorner.SuspendLayout();
			this.tbLayout.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// contextMenuRows
			// 
			this.contextMenuRows.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.channelToolStripMenuItem,
			this.baseLineAndHysteresisToolStripMenuItem,
			this.toolStripSeparator1,
			this.insertRowToolStripMenuItem,
			this.appendRowToolStripMenuItem,
			this.deleteRowToolStripMenuItem,
			this.toolStripMenuItem1,
			this.moveRowUpToolStripMenuItem,
			this.moveRowDownToolStripMenuItem});
			this.contextMenuRows.Name = "contextMenuRows";
			resources.ApplyResources(this.contextMenuRows, "contextMenuRows");
			// 
			// channelToolStripMenuItem
			// 
			this.channelToolStripMenuItem.Name = "channelToolStripMenuItem";
			resources.ApplyResources(this.channelToolStripMenuItem, "channelToolStripMenuItem");
			// 
			// baseLineAndHysteresisToolStripMenuItem
			// 
			this.baseLineAndHysteresisToolStripMenuItem.Name = "baseLineAndHysteresisToolStripMenuItem";
			resources.ApplyResources(this.baseLineAndHysteresisToolStripMenuItem, "baseLineAndHysteresisToolStripMenuItem");
			this.baseLineAndHysteresisToolStripMenuItem.Click += new System.EventHandler(this.baseLineAndHysteresisToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// insertRowToolStripMenuItem
			// 
			this.insertRowToolStripMenuItem.Name = "insertRowToolStripMenuItem";
			resources.ApplyResources(this.insertRowToolStripMenuItem, "insertRowToolStripMenuItem");
			this.insertRowToolStripMenuItem.Click += new System.EventHandler(this.insertRowToolStripMenuItem_Click);
			// 
			// appendRowToolStripMenuItem
			// 
			this.appendRowToolStripMenuItem.Name = "appendRowToolStripMenuItem";
			resources.ApplyResources(this.appendRowToolStripMenuItem, "appendRowToolStripMenuItem");
			this.appendRowToolStripMenuItem.Click += new System.EventHandler(this.appendRowToolStripMenuItem_Click);
			// 
			// deleteRowToolStripMenuItem
			// 
			this.deleteRowToolStripMenuItem.Name = "deleteRowToolStripMenuItem";
			resources.ApplyResources(this.deleteRowToolStripMenuItem, "deleteRowToolStripMenuItem");
			this.deleteRowToolStripMenuItem.Click += new System.EventHandler(this.deleteRowToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// moveRowUpToolStripMenuItem
			// 
			this.moveRowUpToolStripMenuItem.Name = "moveRowUpToolStripMenuItem";
			resources.ApplyResources(this.moveRowUpToolStripMenuItem, "moveRowUpToolStripMenuItem");
			this.moveRowUpToolStripMenuItem.Click += new System.EventHandler(this.moveRowUpToolStripMenuItem_Click);
			// 
			// moveRowDownToolStripMenuItem
			// 
			this.moveRowDownToolStripMenuItem.Name = "moveRowDownToolStripMenuItem";
			resources.ApplyResources(this.moveRowDownToolStripMenuItem, "moveRowDownToolStripMenuItem");
			this.moveRowDownToolStripMenuItem.Click += new System.EventHandler(this.moveRowDownToolStripMenuItem_Click);
			// 
			// contextMenuCols
			// 
			this.contextMenuCols.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.ctxMenuItemSetScalarFunction,
			this.showUnitToolStripMenuItem,
			this.toolStripSeparator3,
			this.ctxMenuItemInsertCol,
			this.ctxMenuItemAppendCol,
			this.toolStripMenuItem3,
			this.toolStripSeparator2,
			this.toolStripMenuItem4,
			this.toolStripMenuItem5,
			this.toolStripSeparator4,
			this.ctxMenuColsItemFont});
			this.contextMenuCols.Name = "contextMenuRows";
			resources.ApplyResources(this.contextMenuCols, "contextMenuCols");
			this.contextMenuCols.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuCols_Opening);
			// 
			// ctxMenuItemSetScalarFunction
			// 
			this.ctxMenuItemSetScalarFunction.Name = "ctxMenuItemSetScalarFunction";
			resources.ApplyResources(this.ctxMenuItemSetScalarFunction, "ctxMenuItemSetScalarFunction");
			this.ctxMenuItemSetScalarFunction.Click += new System.EventHandler(this.ctxMenuItemSetScalarFunction_Click);
			// 
			// showUnitToolStripMenuItem
			// 
			this.showUnitToolStripMenuItem.Name = "showUnitToolStripMenuItem";
			resources.ApplyResources(this.showUnitToolStripMenuItem, "showUnitToolStripMenuItem");
			this.showUnitToolStripMenuItem.Click += new System.EventHandler(this.showUnitToolStripMenuItem_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// ctxMenuItemInsertCol
			// 
			this.ctxMenuItemInsertCol.Name = "ctxMenuItemInsertCol";
			resources.ApplyResources(this.ctxMenuItemInsertCol, "ctxMenuItemInsertCol");
			this.ctxMenuItemInsertCol.Click += new System.EventHandler(this.ctxMenuItemInsertCol_Click);
			// 
			// ctxMenuItemAppendCol
			// 
			this.ctxMenuItemAppendCol.Name = "ctxMenuItemAppendCol";
			resources.ApplyResources(this.ctxMenuItemAppendCol, "ctxMenuItemAppendCol");
			this.ctxMenuItemAppendCol.Click += new System.EventHandler(this.ctxMenuItemAppendCol_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			this.toolStripMenuItem3.Click += new System.EventHandler(this.toolStripMenuItem3_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
			this.toolStripMenuItem4.Click += new System.EventHandler(this.toolStripMenuItem4_Click);
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
			this.toolStripMenuItem5.Click += new System.EventHandler(this.toolStripMenuItem5_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// ctxMenuColsItemFont
			// 
			this.ctxMenuColsItemFont.Name = "ctxMenuColsItemFont";
			resources.ApplyResources(this.ctxMenuColsItemFont, "ctxMenuColsItemFont");
			this.ctxMenuColsItemFont.Click += new System.EventHandler(this.ctxMenuColsItemFont_Click);
			// 
			// contextMenuCell
			// 
			this.contextMenuCell.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItem6,
			this.toolStripMenuItem8,
			this.backgroundToolStripMenuItem,
			this.ctxMenuItemConditionalBackColor});
			this.contextMenuCell.Name = "contextMenuRows";
			resources.ApplyResources(this.contextMenuCell, "contextMenuCell");
			// 
			// toolStripMenuItem6
			// 
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
			this.toolStripMenuItem6.Click += new System.EventHandler(this.toolStripMenuItem6_Click);
			// 
			// toolStripMenuItem8
			// 
			this.toolStripMenuItem8.Name = "toolStripMenuItem8";
			resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");
			this.toolStripMenuItem8.Click += new System.EventHandler(this.toolStripMenuItem8_Click);
			// 
			// backgroundToolStripMenuItem
			// 
			this.backgroundToolStripMenuItem.Name = "backgroundToolStripMenuItem";
			resources.ApplyResources(this.backgroundToolStripMenuItem, "backgroundToolStripMenuItem");
			this.backgroundToolStripMenuItem.Click += new System.EventHandler(this.backgroundToolStripMenuItem_Click);
			// 
			// ctxMenuItemConditionalBackColor
			// 
			this.ctxMenuItemConditionalBackColor.Name = "ctxMenuItemConditionalBackColor";
			resources.ApplyResources(this.ctxMenuItemConditionalBackColor, "ctxMenuItemConditionalBackColor");
			this.ctxMenuItemConditionalBackColor.Click += new System.EventHandler(this.ctxMenuItemConditionalBackColor_Click);
			// 
			// contextMenuLeftUpperCorner
			// 
			this.contextMenuLeftUpperCorner.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripMenuItemShowBNCSource,
			this.toolStripMenuItemShowFileName,
			this.toolStripMenuItemShowCursors});
			this.contextMenuLeftUpperCorner.Name = "contextMenuLeftUpperCorner";
			resources.ApplyResources(this.contextMenuLeftUpperCorner, "contextMenuLeftUpperCorner");
			this.contextMenuLeftUpperCorner.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuLeftUpperCorner_Opening);
			// 
			// toolStripMenuItemShowBNCSource
			// 
			this.toolStripMenuItemShowBNCSource.Name = "toolStripMenuItemShowBNCSource";
			resources.ApplyResources(this.toolStripMenuItemShowBNCSource, "toolStripMenuItemShowBNCSource");
			this.toolStripMenuItemShowBNCSource.Click += new System.EventHandler(this.toolStripMenuItemShowBNCSource_Click);
			// 
			// toolStripMenuItemShowFileName
			// 
			this.toolStripMenuItemShowFileName.Name = "toolStripMenuItemShowFileName";
			resources.ApplyResources(this.toolStripMenuItemShowFileName, "toolStripMenuItemShowFileName");
			this.toolStripMenuItemShowFileName.Click += new System.EventHandler(this.toolStripMenuItemShowFileName_Click);
			// 
			// toolStripMenuItemShowCursors
			// 
			this.toolStripMenuItemShowCursors.Name = "toolStripMenuItemShowCursors";
			resources.ApplyResources(this.toolStripMenuItemShowCursors, "toolStripMenuItemShowCursors");
			this.toolStripMenuItemShowCursors.Click += new System.EventHandler(this.toolStripMenuItemShowCursors_Click);
			// 
			// chkDisableUpdateOnRecordingActive
			// 
			resources.ApplyResources(this.chkDisableUpdateOnRecordingActive, "chkDisableUpdateOnRecordingActive");
			this.chkDisableUpdateOnRecordingActive.Appearance = System.Windows.Forms.Appearance.Button;
			this.chkDisableUpdateOnRecordingActive.Checked = true;
			this.chkDisableUpdateOnRecordingActive.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.chkDisableUpdateOnRecordingActive.Image = ResScalarFunctions.arrow_circle_double;
			this.chkDisableUpdateOnRecordingActive.Name = "chkDisableUpdateOnRecordingActive";
			this.chkDisableUpdateOnRecordingActive.CheckedChanged += new System.EventHandler(this.chkDisableUpdateOnRecordingActive_CheckedChanged);
			// 
			// tbLayout
			// 
			resources.ApplyResources(this.tbLayout, "tbLayout");
			this.tbLayout.Controls.Add(this.chkDisableUpdateOnRecordingActive, 0, 0);
			this.tbLayout.Controls.Add(this.dataGridView1, 1, 1);
			this.tbLayout.Controls.Add(this.btSaveScalar, 1, 0);
			this.tbLayout.Controls.Add(this.dependentWindowControl, 2, 0);
			this.tbLayout.Name = "tbLayout";
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.Column1,
			this.Column2,
			this.Column3});
			this.tbLayout.SetColumnSpan(this.dataGridView1, 3);
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.VirtualMode = true;
			this.dataGridView1.CellContextMenuStripNeeded += new System.Windows.Forms.DataGridViewCellContextMenuStripNeededEventHandler(this.dataGridView1_CellContextMenuStripNeeded);
			this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
			this.dataGridView1.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseDoubleClick);
			this.dataGridView1.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView1_CellPainting);
			this.dataGridView1.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.dataGridView1_CellToolTipTextNeeded);
			this.dataGridView1.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.dataGridView1_CellValueNeeded);
			this.dataGridView1.ColumnHeaderMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_ColumnHeaderMouseDoubleClick);
			this.dataGridView1.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView1_ColumnWidthChanged);
			this.dataGridView1.RowHeightChanged += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridView1_RowHeightChanged);
			this.dataGridView1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.dataGridView1_PreviewKeyDown);
			// 
			// Column1
			// 
			this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.Column1.Frozen = true;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			// 
			// Column2
			// 
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			// 
			// Column3
			// 
			this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			// 
			// btSaveScalar
			// 
			resources.ApplyResources(this.btSaveScalar, "btSaveScalar");
			this.btSaveScalar.Image = ResScalarFunctions.SaveScalar;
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
			// ScalarFunctionTable_A
			// 
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tbLayout);
			this.Name = "ScalarFunctionTable_A";
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ScalarFunctionTable_DragDrop);
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.ScalarFunctionTable_DragOver);
			this.contextMenuRows.ResumeLayout(false);
			this.contextMenuCols.ResumeLayout(false);
			this.contextMenuCell.ResumeLayout(false);
			this.contextMenuLeftUpperCorner.ResumeLayout(false);
			this.tbLayout.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

	}
}
