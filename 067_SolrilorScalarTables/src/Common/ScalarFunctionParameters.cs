/*
 * Defines the editable parameter kinds a scalar function can carry, each pairing a stored value
 * with a Windows Forms control. The usual cycle is GetControl to build a control that shows the
 * current value, CheckControl to test what the user entered, and UpdateValue to copy that input
 * back into _value, but only when the check passes. Clone gives a separate parameter object. The
 * trace parameter also resolves its TraceDescription against a WaveformDisplay in GetTraceData. It
 * picks a data block and cursor range and packs the samples, axis scaling and units into an
 * ExtScalarTraceData.
 */
using System.Windows.Forms;
using Solrilor.Plots;
using Solrilor.ScalarTables.ScalarTableB;
using Solrilor.Controls;
using Solrilor.Utils.GDI;
using Solrilor.MeasurementMetaData;
using Solrilor.DataSources;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Boolean parameter edited with a check box; _value must hold a boxed bool, because GetControl
	/// and Clone unbox it directly.
	/// </summary>
	public class ScalarFunctionParameter_Bool : SFuncParam
	{
		public ScalarFunctionParameter_Bool (string name, string unit, bool value) : base (name, unit, value)
		{
		}

		public override Control GetControl (WaveformDisplay referenceWfD)
		{
			var checkBox = new CheckBox();
			checkBox.Anchor = AnchorStyles.Left;
			checkBox.AutoSize = true;
			checkBox.Checked = (bool)_value;
			return checkBox;
		}

		public override bool CheckControl (Control control)
		{
			return true;
		}


		/// <summary>
		/// The control must be the CheckBox built by GetControl: any other type makes the as-cast
		/// yield null and reading Checked throws. CheckControl always returns true here, so the
		/// checked state is always copied.
		/// </summary>
		public override bool UpdateValue (Control control)
		{
			bool retVal = CheckControl (control);

			if (CheckControl (control))
			{
				_value = (control as CheckBox).Checked;
			}
			return retVal;
		}

		public override SFuncParam Clone ()
		{
			return new ScalarFunctionParameter_Bool (_name, _unit, (bool)_value);
		}
	}


	public class ScalarFunctionParameter_Double : SFuncParam
	{
		public ScalarFunctionParameter_Double (string name, string unit, double value) : base (name, unit, value)
		{
		}

		public override Control GetControl (WaveformDisplay referenceWfD)
		{
			var textBox = new TextBox ();
			textBox.Text = _value.ToString ();
			return textBox;
		}

		/// <summary>
		/// Parses with the current culture, the same one ToString used in GetControl, so a shown
		/// value such as 2.5 parses back; an empty box or text like "abc" fails.
		/// </summary>
		public override bool CheckControl (Control control)
		{
			double dVal;
			return double.TryParse (control.Text, out dVal);
		}


		/// <summary>
		/// When parsing fails, false is returned and the previous number stays stored, e.g. editing
		/// 2.5 to "2.5x" keeps 2.5.
		/// </summary>
		public override bool UpdateValue (Control control)
		{
			bool retVal = CheckControl (control);

			if (retVal)
			{
				_value = double.Parse (control.Text);
			}
			return retVal;
		}

		public override SFuncParam Clone ()
		{
			return new ScalarFunctionParameter_Double (_name, _unit, (double)_value);
		}
	}


	public class ScalarFunctionParameter_Text : SFuncParam
	{
		/// <summary>
		/// Width of the edit box; GetControl turns it into whole pixels through PixelValueInt.
		/// </summary>
		DIP _textBoxWidth;

		public ScalarFunctionParameter_Text (string name, string unit, string value, DIP textBoxWidth) : base (name, unit, value)
		{
			_textBoxWidth = textBoxWidth;
		}

		/// <summary>
		/// Uses a default box width of 100 DIP.
		/// </summary>
		public ScalarFunctionParameter_Text (string name, string unit, string defaultValue) : this (name, unit, defaultValue, 100)
		{
		}

		public override Control GetControl (WaveformDisplay referenceWfD)
		{
			TextBox textBox = new TextBox ();
			textBox.Anchor = AnchorStyles.Left;
			textBox.Width = _textBoxWidth.PixelValueInt;
			textBox.Text = _value.ToString ();
			return textBox;
		}

		/// <summary>
		/// Any text passes, including an empty string, so UpdateValue always stores the control's
		/// Text.
		/// </summary>
		public override bool CheckControl (Control control)
		{
			return true;

		}


		public override bool UpdateValue (Control control)
		{
			bool retVal = CheckControl (control);
			if (retVal)
				_value = control.Text;
			return retVal;
		}

		/// <summary>
		/// Uses the three-argument constructor, so the copy gets the default width of 100 rather
		/// than this instance's _textBoxWidth.
		/// </summary>
		public override SFuncParam Clone ()
		{
			return new ScalarFunctionParameter_Text (_name, _unit, (string)_value);
		}
	}

	/// <summary>
	/// Selects a cursor by letter: _value holds a char, with 'A' for the first cursor, while the
	/// Value property exposes its zero-based index.
	/// </summary>
	public class ScalarFunctionParameter_Cursor : SFuncParam
	{
		public ScalarFunctionParameter_Cursor (string name, char cursor) : base (name, "", cursor) { }

		public override Control GetControl (WaveformDisplay referenceWfD)
		{
			Solrilor.Controls.ExtComboBox comboBox = new ExtComboBox ();
			comboBox.Anchor = AnchorStyles.Left;
			comboBox.AutoSize = true;
			comboBox.MinText = "AAAA";
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// Offers GetNumAddCrs() + 2 letters starting at 'A'; with one additional cursor the
			// list is A, B, C.
			for (int i = 0; i < referenceWfD.GetNumAddCrs () + 2; i++)
			{
				comboBox.Items.Add ((char)('A' + i));
			}
			// A stored letter past the end of the list, e.g. 'E' when only A–C are offered,
			// selects the last entry instead.
			int selectedValue = (char)_value - 'A';
			if (selectedValue >= comboBox.Items.Count)
				selectedValue = comboBox.Items.Count - 1;
			comboBox.SelectedIndex = selectedValue;
			return comboBox;
		}

		/// <summary>
		/// Reading gives an int offset, e.g. 'C' reads as 2, not the char itself; writing passes
		/// the object to the base unchanged.
		/// </summary>
		public override object Value
		{
			get
			{
				return (char)_value - 'A';
			}
			set
			{
				base.Value = value;
			}
		}

		public override bool CheckControl (Control comboBox)
		{
			return true;
		}

		public override bool UpdateValue (Control control)
		{
			ComboBox comboBox = control as ComboBox;
			if (comboBox == null)
			{
				throw new System.Exception ("Wrong Control-Type.");
			}
			bool retVal = CheckControl (comboBox);
			if (retVal)
				_value = (char)('A' + comboBox.SelectedIndex);
			return retVal;
		}

		public override SFuncParam Clone ()
		{
			return new ScalarFunctionParameter_Cursor (_name, (char)_value);
		}
	}

	/// <summary>
	/// Parameter whose value is a TraceDescription holding a waveform description plus baseline and
	/// hysteresis; a new one has no waveform and NaN for both numbers.
	/// </summary>
	public class ScalarFunctionParameter_Trace : SFuncParam
	{

		/// <summary>
		/// Time metadata of the block last read in GetTraceData; it stays null until a read gets
		/// that far.
		/// </summary>
		TimeMetaData _timeMetaData;

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalarFunctionParameter_Trace" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public ScalarFunctionParameter_Trace (string name) : base (name, "", new TraceDescription (null, double.NaN, double.NaN)) { }

		/// <summary>
		/// Gets the time meta data.
		/// </summary>
		/// <value>The time meta data.</value>
		public TimeMetaData TimeMetaData
		{
			get
			{
				return _timeMetaData;
			}
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <returns></returns>
		public override ScalarFunctionParameterDesc GetDescription ()
		{
			ScalarFunctionParameterDesc desc = base.GetDescription ();
			// The trace is carried by the description fields instead of Value; SetDescription
			// rebuilds a new TraceDescription from the same three fields.
			desc.Value = null;
			desc.WaveformDesc = TraceDescription.TraceDesc;
			desc.BaseLine = TraceDescription.BaseLine;
			desc.Hysteresis = TraceDescription.Hysteresis;
			return desc;
		}

		/// <summary>
		/// Sets the description.
		/// </summary>
		/// <param name="desc">The desc.</param>
		public override void SetDescription (ScalarFunctionParameterDesc desc)
		{
			base.SetDescription (desc);
			_value = new TraceDescription (desc.WaveformDesc, desc.BaseLine, desc.Hysteresis);
		}

		/// <summary>
		/// Gets the control.
		/// </summary>
		/// <param name="referenceWfD">The reference wf d.</param>
		/// <returns></returns>
		public override Control GetControl (WaveformDisplay referenceWfD)
		{
			TraceSelectionControl traceControl = new TraceSelectionControl ();
			traceControl.DualPartComboBox.Enabled = false;
			traceControl.InitControls (referenceWfD, TraceDescription);
			return traceControl;
		}

		/// <summary>
		/// Checks the control.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns></returns>
		public override bool CheckControl (Control control)
		{
			TraceSelectionControl traceControl = control as TraceSelectionControl;
			if (traceControl == null)
			{
				throw new System.Exception ("Wrong Control-Type.");
			}
			return traceControl.CheckControls ();
		}

		/// <summary>
		/// Updates the value.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns></returns>
		public override bool UpdateValue (Control control)
		{
			TraceSelectionControl traceControl = control as TraceSelectionControl;
			if (traceControl == null)
			{
				throw new System.Exception ("Wrong Control-Type.");
			}
			bool retVal = CheckControl (control);
			if (retVal)
			{
				_value = traceControl.GetTraceDescription ();
				// If the control yields no description, _value is left null, so TraceDescription
				// then reads null, and false is reported.
				if (_value == null)
					retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns></returns>
		public override SFuncParam Clone ()
		{
			ScalarFunctionParameter_Trace parameter = new ScalarFunctionParameter_Trace (_name);
			// Only the three description fields are copied; the resolved Trace and _timeMetaData
			// are filled again by the next GetTraceData call.
			parameter.Value = new TraceDescription (TraceDescription.TraceDesc, TraceDescription.BaseLine, TraceDescription.Hysteresis);
			return parameter;
		}

		/// <summary>
		/// Gets or sets the trace description.
		/// </summary>
		/// <value>The trace description.</value>
		public TraceDescription TraceDescription
		{
			get { return _value as TraceDescription; }
			set { _value = value; }
		}

		/// <summary>
		/// Gets the trace data.
		/// </summary>
		/// <param name="refWfd">The reference WFD.</param>
		/// <param name="cursor1">The cursor1.</param>
		/// <param name="cursor2">The cursor2.</param>
		/// <param name="ShowDualPart">if set to <c>true</c> [show dual part].</param>
		/// <returns></returns>
		public ExtScalarTraceData GetTraceData (WaveformDisplay refWfd, int cursor1, int cursor2, bool ShowDualPart)
		{

			if (refWfd == null)
			{
				throw new System.Exception ("No reference WaveformDisplay.");
			}
			TpcWaveformBase wf = ScalarUtils.FindWaveform (refWfd, TraceDescription.TraceDesc);
			// Returns null when the waveform is not found or has no valid blocks; Trace keeps the
			// waveform only when its source is a TpcEmptyDataSource, otherwise it is cleared.
			if ((wf == null) || (wf.DataSource == null) || (!wf.DataSource.IsValid) || (wf.DataSource.NrOfBlocks <= 0))
			{
				if ((wf != null) && (wf.DataSource is TpcEmptyDataSource))
				{
					TraceDescription.Trace = wf;
				}
				else
				{
					TraceDescription.Trace = null;
				}
				return null;
			}
			TraceDescription.Trace = wf;
			// The cursor indices must be valid for GetAllCrsPositions; these lines run outside the
			// try, so a bad index throws to the caller. Ordering the pair means cursors at 0.5 and
			// 0.2 give start 0.2 and end 0.5.
			double[] cursorPos = refWfd.GetAllCrsPositions ();
			double start = System.Math.Min (cursorPos[cursor1], cursorPos[cursor2]);
			double end = System.Math.Max (cursorPos[cursor1], cursorPos[cursor2]);
			int block;
			try
			{
				string yUnit = "";

				// The physical unit is used only when amplitude metadata exists, and a non-empty
				// formula unit replaces it.
				AmplitudeMetaData aMetaData = wf.DataSource.TryGetAmplitudeMetaData ();
				if (aMetaData != null)
				{
					yUnit = DataSources.WaveformDataSource.GetPhysicalUnit (wf.LastLinkedDataSource);
				}
				if (!string.IsNullOrEmpty (wf.FormulaUnit))
				{
					yUnit = wf.FormulaUnit;
				}
				CursorInfo[] externCursorInfos = ScalarUtils.GetCursorInfo (refWfd, wf, cursorPos, refWfd.ExternDisplayElements, ShowDualPart);

				block = -1;
				bool IsECR = false;
				if (wf is TpcYTWaveformBase)
				{
					TpcYTWaveformBase ytWf = (TpcYTWaveformBase)wf;
					IsECR = ytWf.IsECRMode;
				}
				// Dual-part display of an ECR-mode YT waveform always reads block 0; otherwise the
				// block that best matches start..end is used.
				if (ShowDualPart && IsECR)
				{
					block = 0;
				}
				else
				{
					block = ScalarUtils.GetBestBlock (refWfd, wf, start, end);
				}

				WaveformDataSource source = wf.LastLinkedDataSource;
				const Solrilor.TransPC.Devices.Api2.DataType DataType = Solrilor.TransPC.Devices.Api2.DataType.SingleArray;
				SignalProcessing.VirtualArray.VirtualArray<double> source64 = null;
				source64 = source.GetDataArray (block, DataType);
				if (source64 != null)
				{
					TimeMetaData tMetaData = source.TryGetTimeMetaData (block);
					_timeMetaData = tMetaData;

					double xOrigin;
					double xDelta;
					ScalarUtils.GetScaling (refWfd, tMetaData, wf, out xDelta, out xOrigin);
					CursorInfo cursorInfo = new CursorInfo (start, xOrigin, xDelta, source64);
					CursorInfo cursorInfo2 = new CursorInfo (end, xOrigin, xDelta, source64);
					// The x unit is "S" for a sample-based axis, "s" for a time axis, and empty
					// outside YT mode.
					string xUnit = "";
					if (refWfd.Mode == WaveformDisplay.WfmSlaveMode.YT)
					{
						xUnit = refWfd.MainDrawing.IsXAxisInSamplesMode ? "S" : "s";
					}
					source64.Dispose ();
					SignalProcessing.Waveform.Waveform waveform = new SignalProcessing.Waveform.Waveform (source64, new SignalProcessing.Waveform.XAxis (xOrigin, xDelta, xUnit), yUnit);
					return new ExtScalarTraceData (block, waveform, wf, refWfd.ExternDisplayElements, externCursorInfos, start, end, TraceDescription.BaseLine, TraceDescription.Hysteresis);
				}
			}
			catch (System.Exception)
			{
			}
			// Reached when no data array came back or when any exception was thrown in the try;
			// callers get null in both cases.
			return null;
		}
	}
}
