using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Plots;
using Solrilor.ScalarTables.Common;
using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.ScalarTables.ScalarTableB {
	/// <summary>
	/// Picks one scalar function of a waveform display: the function (FFT functions for an FFT
	/// display, else the time functions), its primary trace with baseline and hysteresis, its
	/// further parameters, the two cursors, the digits and the number format. The function handed
	/// in is changed only on OK, and only when the same function is kept; another choice gives a
	/// new function.
	/// </summary>
	public class SelectScalarFunctionDialog : Form {
		private readonly WaveformDisplay _display;
		private ScalarFunction _function;
		private ScalarFunction _shownFunction;
		private readonly List<Control> _paramControls = new List<Control>();

		private readonly ComboBox _cBoxFunction = new ComboBox();
		private readonly TraceSelectionControl _primaryTraceControl = new TraceSelectionControl();
		private readonly TableLayoutPanel _paramTable = new TableLayoutPanel();
		private readonly TableLayoutPanel _layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
		private readonly ComboBox _cBoxCursor1 = new ComboBox();
		private readonly ComboBox _cBoxCursor2 = new ComboBox();
		private readonly NumericUpDown _upDownDigits = new NumericUpDown();
		private readonly ComboBox _cBoxNumberFormat = new ComboBox();

		public SelectScalarFunctionDialog(WaveformDisplay display) {
			_display = display;

			Text = "Scalar function";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			var table = _layout;
			_cBoxFunction.DropDownStyle = ComboBoxStyle.DropDownList;
			_cBoxFunction.Width = 250;
			_cBoxFunction.Items.AddRange(display != null && display.Mode == WaveformDisplay.WfmSlaveMode.FFT ? ScalarFunctionList.FunctionsFFT : ScalarFunctionList.FunctionsYT);
			_primaryTraceControl.InitControls(display, new TraceDescription());
			_paramTable.ColumnCount = 3;
			_paramTable.AutoSize = true;
			int nCursors = display != null ? display.GetNumAddCrs() + 2 : 2;
			foreach(ComboBox cBox in new[] { _cBoxCursor1, _cBoxCursor2 }) {
				cBox.DropDownStyle = ComboBoxStyle.DropDownList;
				cBox.Width = 50;
				for(int i = 0; i < nCursors; i++)
					cBox.Items.Add((char)('A' + i));
			}
			_upDownDigits.Maximum = 16;
			_upDownDigits.Width = 50;
			_cBoxNumberFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			_cBoxNumberFormat.Items.AddRange(Enum.GetNames(typeof(NumberFormattingMode)));

			AddRow(table, "Function", _cBoxFunction);
			AddRow(table, ResScalarFunctions.PrimaryTrace, _primaryTraceControl);
			AddRow(table, _paramTable);
			AddRow(table, "Cursor 1", _cBoxCursor1);
			AddRow(table, "Cursor 2", _cBoxCursor2);
			AddRow(table, "Digits", _upDownDigits);
			AddRow(table, "Number format", _cBoxNumberFormat);

			var btnOk = new System.Windows.Forms.Button { Text = "OK" };
			var btnCancel = new System.Windows.Forms.Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			btnOk.Click += btnOk_Click;
			var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
			buttons.Controls.Add(btnCancel);
			buttons.Controls.Add(btnOk);
			AddRow(table, buttons);
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			Controls.Add(table);

			_cBoxFunction.SelectedIndexChanged += cBoxFunction_SelectedIndexChanged;
			ScalarFunction = ScalarFunctionList.NoneFunc;
			Cursor1 = 0;
			Cursor2 = 1;
		}

		private static void AddRow(TableLayoutPanel table, string label, Control control) {
			table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
			table.Controls.Add(control, 1, table.RowCount++);
		}

		private static void AddRow(TableLayoutPanel table, Control control) {
			table.Controls.Add(control, 0, table.RowCount);
			table.SetColumnSpan(control, 2);
			table.RowCount++;
		}

		/// <summary>
		/// The chosen function. Setting it selects its entry in the list and shows its trace and
		/// parameters; a function without a trace keeps the trace preselected in
		/// PrimaryTraceControl.
		/// </summary>
		public ScalarFunction ScalarFunction {
			get { return _function; }
			set {
				_function = value;
				for(int i = 0; i < _cBoxFunction.Items.Count; i++) {
					if(((ScalarFunction)_cBoxFunction.Items[i]).ID == value.ID) {
						_cBoxFunction.SelectedIndexChanged -= cBoxFunction_SelectedIndexChanged;
						_cBoxFunction.SelectedIndex = i;
						_cBoxFunction.SelectedIndexChanged += cBoxFunction_SelectedIndexChanged;
						break;
					}
				}
				ShowFunction(value);
			}
		}

		public TraceSelectionControl PrimaryTraceControl {
			get { return _primaryTraceControl; }
		}

		public ComboBox Cursor1ComboBox {
			get { return _cBoxCursor1; }
		}

		public ComboBox Cursor2ComboBox {
			get { return _cBoxCursor2; }
		}

		/// <summary>
		/// Index of the first cursor (0 = A); an index beyond the display's cursors selects the last.
		/// </summary>
		public int Cursor1 {
			get { return _cBoxCursor1.SelectedIndex; }
			set { _cBoxCursor1.SelectedIndex = Math.Min(value, _cBoxCursor1.Items.Count - 1); }
		}

		public int Cursor2 {
			get { return _cBoxCursor2.SelectedIndex; }
			set { _cBoxCursor2.SelectedIndex = Math.Min(value, _cBoxCursor2.Items.Count - 1); }
		}

		public bool ShowDualPart {
			get { return _primaryTraceControl.ShowDualPart; }
			set { _primaryTraceControl.ShowDualPart = value; }
		}

		public int NumDigits {
			get { return (int)_upDownDigits.Value; }
			set { _upDownDigits.Value = Math.Max(_upDownDigits.Minimum, Math.Min(_upDownDigits.Maximum, value)); }
		}

		public NumberFormattingMode NumberFormat {
			get { return (NumberFormattingMode)Enum.Parse(typeof(NumberFormattingMode), (string)_cBoxNumberFormat.SelectedItem); }
			set { _cBoxNumberFormat.SelectedItem = value.ToString(); }
		}

		/// <summary>
		/// A newly chosen function starts from its prototype, with the trace currently selected.
		/// </summary>
		private void cBoxFunction_SelectedIndexChanged(object sender, EventArgs e) {
			ScalarFunction selected = (ScalarFunction)_cBoxFunction.SelectedItem;
			ShowFunction(selected.ID == _function.ID ? _function : (ScalarFunction)selected.Clone());
		}

		private void ShowFunction(ScalarFunction function) {
			_primaryTraceControl.Visible = function.HasPrimaryTrace;
			_primaryTraceControl.ShowBaseLineAndHyst = ScalarFunctionList.NeedsBaselineAndHyst(function);
			TraceDescription traceDesc = function.TraceParameter.TraceDescription;
			if(traceDesc != null && traceDesc.TraceDesc != null)
				_primaryTraceControl.SetTraceDescription(traceDesc);

			_paramTable.SuspendLayout();
			foreach(Control control in _paramTable.Controls)
				control.Dispose();
			_paramTable.Controls.Clear();
			_paramControls.Clear();
			_paramTable.RowCount = 0;
			foreach(SFuncParam param in function.Parameters) {
				Control control = param.GetControl(_display);
				_paramControls.Add(control);
				_paramTable.Controls.Add(new Label { Text = param.Name, AutoSize = true, Anchor = AnchorStyles.Left }, 0, _paramTable.RowCount);
				_paramTable.Controls.Add(control, 1, _paramTable.RowCount);
				_paramTable.Controls.Add(new Label { Text = param.Unit, AutoSize = true, Anchor = AnchorStyles.Left }, 2, _paramTable.RowCount++);
			}
			_paramTable.ResumeLayout();
			_shownFunction = function;
			// The dialog takes the size its rows need for the parameters shown.
			ClientSize = _layout.GetPreferredSize(System.Drawing.Size.Empty);
		}

		/// <summary>
		/// Takes the values of the controls into the shown function; an invalid entry keeps the
		/// dialog open.
		/// </summary>
		private void btnOk_Click(object sender, EventArgs e) {
			ScalarFunction function = _shownFunction;
			bool valid = !function.HasPrimaryTrace || function.TraceParameter.CheckControl(_primaryTraceControl);
			for(int i = 0; i < function.Parameters.Count; i++)
				valid &= function.Parameters[i].CheckControl(_paramControls[i]);
			if(!valid || (function.HasPrimaryTrace && function.ID != SFuncID.None && !_primaryTraceControl.TraceSelected())) {
				MsgBox.Show(ResScalarFunctions.InvalidValue, ResScalarFunctions.Error);
				return;
			}
			if(function.HasPrimaryTrace)
				function.TraceParameter.UpdateValue(_primaryTraceControl);
			function.UpdateParameters(_paramControls);
			_function = function;
			DialogResult = DialogResult.OK;
		}
	}
}
