using System;
using Solrilor.Graph.Drawing;
using System.Windows.Forms;
using System.Drawing;
using Solrilor.ScalarTables.Common;
using Solrilor.Utils;
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.ScalarTables.ScalarTableB;
using System.Threading;
using Solrilor.ScalarTables;
using Solrilor.Graph.Layout;

namespace Solrilor.DigitalAnalogReadouts
{
	#region ReadoutDescription

	public class ReadoutDescription
	{		
		public double Min;
		public double Max;
		public int NrOfDigits;
		public bool EngineeringMode;
		public AbstractReadoutType type;
		public ScalarFunctionDesc ScalarFunction;
		public string WindowName;

		public ReadoutDescription()
		{

		}
	}

	#endregion

	#region AbstractReadout

	public class AbstractReadout : DrawingElementContainer
	{
		#region Member Variables
		private ContextMenuStrip _ReadoutMenuStrip;
		private IExternDisplayElements _ExternElements;
		private LabelDrawing _lbDependentWindow;
		private LabelDrawing _lbScalarFunc;
		private Solrilor.Utils.NumberFormattingMode _numberFormat = Solrilor.Utils.NumberFormattingMode.General;
		private double _min = double.NegativeInfinity;
		private double _max = double.PositiveInfinity;
		private bool _showDependentWindow = false;
		private AbstractReadoutType _type;
		private ScalarChannelCalculation _ChannelCalculation;
		private WaveformDisplay _display;
		private TpcWaveformBase _waveform;
		private ScalarFunction _ScalarFunc;
		private int _NrOfDigits;
		private bool _engineeringMode;
		private double _CurrentValue;
		#endregion

		#region Properties
		/// <summary>
		/// Gets the ReadoutMenuStrip.
		/// </summary>
		public ContextMenuStrip ReadoutMenuStrip { get { return _ReadoutMenuStrip; } }

		/// <summary>
		/// Gets the extern display elements.
		/// </summary>
		public IExternDisplayElements ExternElements { get { return _ExternElements; } }

		/// <summary>
		/// Display the name of selected dependent window.
		/// </summary>
		public LabelDrawing LbDependentWindow { get { return _lbDependentWindow; } }

		/// <summary>
		/// Display the name of the scalarfunction with channel name.
		/// </summary>
		public LabelDrawing LbScalarFunc { get { return _lbScalarFunc; } }

		/// <summary>
		/// If a readout is a AI readout it shows the selected dependent
		/// channel it does not if it's a camera.
		/// </summary>
		public virtual bool ShowDependentWindow
		{
			set
			{
				_showDependentWindow = value;
			}
			get
			{
				return _showDependentWindow;
			}
		}

		public AbstractReadoutType Type
		{
			get
			{
				return _type;
			}
			protected set
			{
				 _type = value;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor of AbstractReadout.
		/// </summary>
		/// <param name="externElements"></param>
		public AbstractReadout(IExternDisplayElements externElements)
		{
			base.AllowDrop = true;
			base.BubbleEvent = true;
			base.ShowShadow = true;
			_ExternElements = externElements;
			Click += new EventHandler(AbstractReadout_Click);

			// Default function and cursor pair, so the readout has a valid function before
			// anything is chosen.
			ScalarFunc = new CursorAmplitude();
			ScalarFunc.Cursor1 = 0;
			ScalarFunc.Cursor2 = 1;

			_ReadoutMenuStrip = new ContextMenuStrip();
			_ReadoutMenuStrip.Items.Add("Set dependent window", null, new EventHandler(SetDependentWindow));
			_ReadoutMenuStrip.Items.Add("Set scalar function", null, new EventHandler(SetScalarFunction));
			_ReadoutMenuStrip.Items.Add("Remove readout", null, new EventHandler(RemoveReadout));
			
			// Binds this readout's calculation for whoever drives the update loop.
			_ChannelCalculation = new ScalarChannelCalculation(new CalculateScalar(CalculateScalarValues));

			this.MarginTop = 0.5F;
			this.MarginBottom = 1.5F;
			this.MarginRight = 2;

			_lbDependentWindow = new LabelDrawing("None");
			_lbDependentWindow.EnableBackground = true;
			_lbDependentWindow.BackgroundColor = Color.FromArgb(100, Color.LightGray);
			_lbDependentWindow.EnableBorder = true;
			_lbDependentWindow.BorderThickness = 0.25F;
			_lbDependentWindow.BorderColor = Color.White;
			_lbDependentWindow.ContentAlignment = Solrilor.Graph.Layout.ContentAlignment.MiddleCenter;
			_lbDependentWindow.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
			_lbDependentWindow.EnableSelection = true;
			_lbDependentWindow.Click += new EventHandler(_lbDependentWindow_Click);

			_lbScalarFunc = new LabelDrawing("None");
			_lbScalarFunc.EnableBackground = true;
			_lbScalarFunc.BackgroundColor = Color.FromArgb(100, Color.LightGray);
			_lbScalarFunc.EnableBorder = true;
			_lbScalarFunc.BorderThickness = 0.25F;
			_lbScalarFunc.BorderColor = Color.White;
			_lbScalarFunc.ContentAlignment = Solrilor.Graph.Layout.ContentAlignment.MiddleCenter;
			_lbScalarFunc.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
			_lbScalarFunc.EnableSelection = true;
			_lbScalarFunc.Click += new EventHandler(_lbScalarFunc_Click);

			if (externElements != null)
			{
				externElements.WfmDisplayRenamed += new EventHandler<WfmDisplayChangedEventArgs>(externElements_WfmDisplayRenamed);
				externElements.WfmDisplayDeleted += new EventHandler<WfmDisplayChangedEventArgs>(externElements_WfmDisplayDeleted);
			}

			var system = Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem;
			if (system != null)
			{
				system.ConfigurationChanged += new EventHandler<Solrilor.TransPC.Devices.Api2.ConfigurationChangedEventArgs>(system_ConfigurationChanged);
			}
		}

		private void system_ConfigurationChanged(object sender, Solrilor.TransPC.Devices.Api2.ConfigurationChangedEventArgs e)
		{
			OnSystemConfigurationChanged();
		}

		protected virtual void OnSystemConfigurationChanged()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (ExternElements != null)
			{
				// Removing a fresh delegate works because delegate equality compares target and
				// method, not the instance.
				ExternElements.WfmDisplayRenamed -= new EventHandler<WfmDisplayChangedEventArgs>(externElements_WfmDisplayRenamed);
				ExternElements.WfmDisplayDeleted -= new EventHandler<WfmDisplayChangedEventArgs>(externElements_WfmDisplayDeleted);
			}
			Click -= new EventHandler(AbstractReadout_Click);

			var system = Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem;
			if (system != null)
			{
				system.ConfigurationChanged -= new EventHandler<Solrilor.TransPC.Devices.Api2.ConfigurationChangedEventArgs>(system_ConfigurationChanged);
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Extern Display Events
		/// <summary>
		/// Handle WfmDisplayRenamed event from extern display.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void externElements_WfmDisplayRenamed(object sender, WfmDisplayChangedEventArgs e)
        {
            // Reference comparison: only a rename of the display this readout is bound to
            // refreshes the label.
            if (e.WfmDisplay == Display)
            {
                OnDependentWindowChanged(e.WfmDisplay);
            }
        }

		/// <summary>
		/// Handle WfmDisplayDeleted event from extern display.
		/// </summary>
		/// <param name="sender"></param>
        /// <param name="e"></param>
		private void externElements_WfmDisplayDeleted(object sender, WfmDisplayChangedEventArgs e)
		{
            if (e.WfmDisplay == Display)
            {
                // Going through the Display setter also unhooks the CurveScalingChanged handler
                // from the deleted display.
                Display = null;
            }
		}
		#endregion

		#region Click Events
		/// <summary>
		/// Handle the Click event of _lbDependentWindow.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _lbDependentWindow_Click(object sender, EventArgs e)
		{
			ShowDependentWindowDialog();
		}

		/// <summary>
		/// Handle the Click event of _lbScalarFunc.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _lbScalarFunc_Click(object sender, EventArgs e)
		{
			ShowScalarFunctionDialog();
		}
		#endregion

		#region Context Menu

		/// <summary>
		/// Handle the Click of set dependent window.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SetDependentWindow(object sender, EventArgs e)
		{
			ShowDependentWindowDialog();
		}
		#endregion

		#region Set / Get Description

		/// <summary>
		/// Gets the current description.
		/// </summary>
		/// <returns>Return ReadoutDescription.</returns>
		public ReadoutDescription GetDescription()
		{
			ReadoutDescription desc = new ReadoutDescription();
			desc.Min = Min;
			desc.Max = Max;
			desc.NrOfDigits = NrOfDigits;
			// EngineeringMode is always saved as false, whatever the current setting.
			desc.EngineeringMode = false;
			desc.type = Type;
			desc.ScalarFunction = this.ScalarFunc.GetDescription();
			// The window is saved by its label text, and SetDescription later looks the display up
			// by that name.
			desc.WindowName = LbDependentWindow.Text;
			return desc;

		}

		/// <summary>
		/// Sets a new description.
		/// </summary>
		/// <param name="desc">Given ReadoutDescription.</param>
		public void SetDescription(ReadoutDescription desc)
		{
			// A failure part way through keeps whatever was applied before it; later fields stay
			// at their old values.
			try
			{
				Min = desc.Min;
				Max = desc.Max;
				NrOfDigits = desc.NrOfDigits;
				// An empty or unknown window name leaves the current display in place.
				if (!string.IsNullOrEmpty(desc.WindowName))
				{
					WaveformDisplay display = ExternElements.GetWaveformDisplayByName(desc.WindowName);
					if (display != null)
						Display = display;
				}
				// Applied after the display so the restored function replaces the one in use.
				SetScalarFunctionDescription(desc.ScalarFunction);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sets the description of the Scalar function.
		/// </summary>
		/// <param name="desc">Given ScalarFunctionDesc.</param>
		private void SetScalarFunctionDescription(ScalarFunctionDesc desc)
		{
			if (desc != null)
			{
				// A new function instance is fetched for the saved ID, and the cursors, trace and
				// parameters are applied to it.
				ScalarFunc = ScalarFunctionList.GetScalarFunction(desc.ID);
				ScalarFunc.Cursor1 = desc.Cursor1;
				ScalarFunc.Cursor2 = desc.Cursor2;
				ScalarFunc.TraceParameter.SetDescription(desc.PrimaryTrace);
				// Saved parameters are applied by position, so their order must match the
				// function's Parameters list.
				for (int i = 0; i < desc.Parameters.Count; i++)
				{
					ScalarFunc.Parameters[i].SetDescription(desc.Parameters[i]);
				}
			}
		}
		#endregion

		#region Dependent window dialog

		/// <summary>
		/// Open the 'DependentWindowDialog' and handle the selected display window.
		/// </summary>
		protected void ShowDependentWindowDialog()
		{
			using (DependentWindowDialog dialog = new DependentWindowDialog(ExternElements))
			{
				dialog.Display = Display;
				dialog.StartPosition = FormStartPosition.CenterParent;
				DialogResult res = dialog.ShowDialog(DrawingSurface.DrawingControl);
				if (res == DialogResult.OK)
				{
					Display = dialog.Display;
				}
			}
		}

		/// <summary>
		/// Called when the dependent window has changed.
		/// </summary>
		/// <param name="display">Given display.</param>
		protected virtual void OnDependentWindowChanged(WaveformDisplay display)
		{
		}

		/// <summary>
		/// Called when the scalar function has changed.
		/// </summary>
		/// <param name="func">ScalarFunction</param>
		protected virtual void OnScalarFunctionChanged(ScalarFunction func)
		{
		}

		/// <summary>
		/// Called when the waveform has changed.
		/// </summary>
		/// <param name="wfm">Waveform.</param>
		protected virtual void OnWaveformChanged(TpcWaveformBase wfm)
		{
		}

		/// <summary>
		/// Handle the Click of SetScalarFunction.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SetScalarFunction(object sender, EventArgs e)
		{
			this.ShowScalarFunctionDialog();
		}
		#endregion

		#region RemoveReadout
		/// <summary>
		/// Handle the Click of RemoveReadout.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RemoveReadout(object sender, EventArgs e)
		{
			this.RemoveItself();
		}
		#endregion

		#region ScalarChannelCalculation
		/// <summary>
		/// Gets the current ScalarChannelCalculation.
		/// </summary>
		public ScalarChannelCalculation ChannelCalculation
		{
			get
			{
				return _ChannelCalculation;
			}
		}
		#endregion

		#region WaveformDisplay

		/// <summary>
		/// Gets or sets the current WaveformDisplay.
		/// </summary>
		public WaveformDisplay Display
		{
			get
			{
				return _display;
			}
			set
			{
				// Unhook the old display before the new one is assigned, so a readout never gets
				// scaling events from two displays.
				if (_display != null)
				{
					_display.CurveScalingChanged -= new EventHandler(CurveScalingChangedEvent);
				}
				_display = value;
				if (_display != null)
				{
					_display.CurveScalingChanged += new EventHandler(CurveScalingChangedEvent);
				}
				this.NeedsRedraw();
				// Runs on every assignment, including null; derived classes decide what to do with
				// a null display.
				OnDependentWindowChanged(this.Display);
			}
		}

		public virtual void CurveScalingChangedEvent(object sender, EventArgs e)
		{
		}
	
		/// <summary>
		/// Finishes the setup of the displayname.
		/// </summary>
		public void FinishSetDisplayName()
		{
			// Refresh the window label before the waveform lookup, which may throw.
			OnDependentWindowChanged(this.Display);
			try
			{
				// Find the waveform in the current display that matches the trace description the
				// function already holds; a failed lookup keeps the current waveform.
				TpcWaveformBase wfm = ScalarUtils.FindWaveform(this.Display, this.ScalarFunc.TraceParameter.TraceDescription.TraceDesc);
				this.Waveform = wfm;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Gets or sets the current waveform.
		/// </summary>
		public TpcWaveformBase Waveform
		{
			get
			{
				return _waveform;
			}
			set
			{
				_waveform = value;
				// Read the old trace description before the waveform replaces it, so its baseline,
				// hysteresis and formula name can be carried over.
				TraceDescription td_org = this._ScalarFunc.TraceParameter.TraceDescription;
				if (_waveform != null)
				{
					// Keep the old formula name, because the new trace description is built from
					// the waveform and would otherwise drop the name the user gave the trace.
					string name_org = this._ScalarFunc.TraceParameter.TraceDescription != null && this._ScalarFunc.TraceParameter.TraceDescription.TraceDesc != null ? this._ScalarFunc.TraceParameter.TraceDescription.TraceDesc.FormulaName : "";
					// Baseline and hysteresis carry over from the previous trace description; with
					// no previous description both start at 0.
					this._ScalarFunc.TraceParameter.TraceDescription = new TraceDescription(_waveform.GetDescription(), td_org != null ? td_org.BaseLine : 0, td_org != null ? td_org.Hysteresis : 0);
					if (this._ScalarFunc.TraceParameter.TraceDescription.TraceDesc != null)
					{
						this._ScalarFunc.TraceParameter.TraceDescription.TraceDesc.FormulaName = name_org;
					}
				}
				OnWaveformChanged(_waveform);
			}

		}
		#endregion

		#region Number formatting
		/// <summary>
		/// Formats the number.
		/// </summary>
		/// <param name="value">Given value.</param>
		/// <param name="unit">Given unit.</param>
		/// <param name="nrOfDigits">Number of digits.</param>
		/// <param name="engineeringMode">True if EngineeringMode.</param>
		/// <param name="nrFormat">The given NumberFormattingMode</param>
		/// <returns>Return a formatted string.</returns>
		protected string FormatNumber(double value, string unit, int nrOfDigits, bool engineeringMode, NumberFormattingMode nrFormat)
		{
			// For General format the number is shown with a fixed count of decimals in the current
			// culture, for example 1234.5 with 2 digits gives "1,234.50".
			string str = " ";
			if (nrFormat != NumberFormattingMode.General)
			{
				str = StringUtils.NumberToString(value, nrFormat, nrOfDigits);
			}
			else
			{
				str = value.ToString("N" + nrOfDigits.ToString());
			}

			if (!engineeringMode)
			{
				// Outside engineering mode, seconds and hertz get SI prefixes, for example 0.002 s
				// shows in milliseconds, and the value is formatted again so the result ignores
				// the earlier string.
				if (unit.ToLower().Equals("s") || unit.ToLower().Equals("hz"))
				{
					str = PhysicalUnit.SIUnit(unit, 1e-17, 1e+19).NumberToString(value, "N" + nrOfDigits.ToString());
				}
				else
					str += " " + unit;
			}
			else
				str += " " + unit;
			return str;
		}
		#endregion

		#region ScalarFunction
		/// <summary>
		/// Gets or sets the scalar function.
		/// </summary>
		public ScalarFunction ScalarFunc
		{
			get
			{
				return _ScalarFunc;
			}
			set
			{
				_ScalarFunc = value;
				this.NeedsRedraw();
				OnScalarFunctionChanged(_ScalarFunc);
			}
		}
		#endregion

		#region Unit
		/// <summary>
		/// Gets the unit.
		/// </summary>
		public string Unit
		{
			get
			{
				if (ScalarFunc != null)
				{
					return ScalarFunc.Unit;
				}
				else
				{
					return "";
				}

			}
		}
		#endregion

		#region Number of digits
		/// <summary>
		/// Get/ Sets the nr of digits.
		/// </summary>
		public int NrOfDigits
		{
			get { return _NrOfDigits; }
			set
			{
				// Skip repeated values so an unchanged setting causes no redraw.
				if (_NrOfDigits == value)
				{
					return;
				}
				_NrOfDigits = value;
				NeedsRedraw();
			}
		}
		#endregion

		#region Engineering mode
		/// <summary>
		/// Gets/ Sets the EngineeringMode.
		/// </summary>
		public bool EngineeringMode
		{
			get
			{
				return _engineeringMode;
			}
			set
			{
				if (_engineeringMode == value)
				{
					return;
				}
				_engineeringMode = value;
				NeedsRedraw();
			}
		}
		#endregion

		#region Number Format
		/// <summary>
		/// Gets/Sets the NumberFormatt.
		/// </summary>
		public NumberFormattingMode NumberFormat
		{
			get
			{
				return _numberFormat;
			}
			set
			{
				if (_numberFormat == value)
				{
					return;
				}
				_numberFormat = value;
				NeedsRedraw();
			}
		}
		#endregion

		#region ScalarFunction abbreviation
		/// <summary>
		/// Gets the abbreviation of the scalarfunction.
		/// </summary>
		public string Abbreviation
		{
			get
			{
				try
				{
					string s = ScalarFunc.Abbreviation;
					// Keep only the text before the first '('; for "Ampl(C1)" that is "Ampl". A
					// null function or abbreviation gives "".
					return s.Split(new char[] { '(' })[0];
				}
				catch (Exception)
				{
					return "";
				}
			}
		}
		#endregion

		#region AbstractReadout_Click
		/// <summary>
		/// Handle the Click-event of AbstractReadout.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AbstractReadout_Click(object sender, EventArgs e)
		{
			ShowScalarFunctionDialog();
		}
		#endregion

		#region ShowScalarFunctionDialog
		/// <summary>
		/// Open a SelectScalarFunctionDialog if the Display
		/// is not null and apply the selection.
		/// </summary>
		protected void ShowScalarFunctionDialog()
		{
			// Without a display the dialog has no traces to offer, so the click does nothing.
			if (Display == null)
			{
				return;
			}
			using (SelectScalarFunctionDialog dia = new SelectScalarFunctionDialog(Display))
			{
				// Cursors stay fixed here; the readout keeps the cursor pair set by the
				// constructor or a restored description.
				dia.Cursor1ComboBox.Enabled = false;
				dia.Cursor2ComboBox.Enabled = false;
				dia.ScalarFunction = ScalarFunc;
				dia.NumDigits = NrOfDigits;
				dia.NumberFormat = NumberFormat;
				dia.ShowDualPart = ScalarFunc.ShowDualPart;
				DialogResult res = dia.ShowDialog();
				if (res == DialogResult.OK)
				{
					// Clear the point descriptions on the old waveform before the function
					// changes, because their names depend on the function.
					if (Waveform != null)
					{
						Waveform.ClearPointDescriptions();
					}
					NrOfDigits = dia.NumDigits;
					NumberFormat = dia.NumberFormat;
					// Digits and format are set before the function, so the redraw from the
					// function change already shows the new formatting.
					ScalarFunc = dia.ScalarFunction;
					ScalarFunc.ShowDualPart = dia.ShowDualPart;
					// The new function may point at another trace, so the waveform is looked up
					// again.
					FinishSetDisplayName();
				}
			}
		}
		#endregion

		#region Min/Max
		/// <summary>
		/// Gets or sets the minvalue.
		/// </summary>
		public double Min
		{
			get
			{
				return _min;
			}
			set
			{
				_min = value;
				this.NeedsRedraw();
			}
		}

		/// <summary>
		/// Gets or sets the maxvalue.
		/// </summary>
		public double Max
		{
			get
			{
				return _max;
			}
			set
			{
				_max = value;
				this.NeedsRedraw();
			}
		}
		#endregion

		#region CurrentValue
		/// <summary>
		/// Gets or sets the current value.
		/// </summary>
		public virtual double CurrentValue
		{
			get
			{
				return _CurrentValue;
			}
			set
			{
				// Clamp into [Min, Max]. Example: Min = -5, Max = 5, value 7.2 stores 5. NaN fails
				// both comparisons and is stored unchanged, which is how errors reach the gauge.
				if (value < Min)
				{
					value = Min;
				}
				if (value > Max)
				{
					value = Max;
				}
				_CurrentValue = value;
				this.NeedsRedraw();
			}
		}
		#endregion

		#region CalculateScalarValues
		/// <summary>
		/// Calculation of scalar value.
		/// </summary>
		private void CalculateScalarValues()
		{
			try
			{
				// Apply the current UI culture of the extern display.
				Thread.CurrentThread.CurrentUICulture = ExternElements.GetCurrentCulture;

				if ((Waveform == null) || (Display == null))
				{
					return;
				}

				// Give the scalar function all the data that it needs to be able to calculate the value.
				ScalarFunc.PrepareCalculation(Display);

				// If we don't have any data, we can't do anything.
				if (!ScalarFunc.HasData)
				{
					NoData();
					return;
				}

				// If the readout shall be deactivated
				if (ScalarFunc.ID == SFuncID.None)
				{
                    // NONE means the readout is switched off, so the value becomes NaN and the
                    // error text is empty.
                    CurrentValue = double.NaN;
					ScalarError("");
					return;
				}

				// Calculate the next value and show it in the labels,
				// if any errors unturns update the labels like "error" and "-".
				ScalarFunctionResult res = ScalarFunc.Calculate();
				// A non-null error whose text is empty still counts as success, and its value is
				// used.
				if (res.Error != null && !string.IsNullOrEmpty(res.Error.ToString()))
				{
					CurrentValue = double.NaN;
					ScalarError(res.Error.ToString());
					return;
				}
				CurrentValue = res.DoubleValue;
			}
			// Also turn the value to '-' if something goes wrong.
			catch (Exception ex)
			{
				// Any failure leaves NaN and takes this readout's point descriptions off the
				// waveform under all three class names for the current cursor pair.
				CurrentValue = double.NaN;
				ScalarError(ex.Message);
				if (Waveform != null)
				{
					Waveform.RemovePointDescription(ScalarFunc.ClassName(), ScalarFunc.Cursor1, ScalarFunc.Cursor2);
					Waveform.RemovePointDescription(ScalarFunc.ClassName(1), ScalarFunc.Cursor1, ScalarFunc.Cursor2);
					Waveform.RemovePointDescription(ScalarFunc.ClassName(2), ScalarFunc.Cursor1, ScalarFunc.Cursor2);
				}
			}
		}
		#endregion

		#region No data / ScalarError
		/// <summary>
		/// Called if WaveformDisplay, a waveform or a scalarfunction is missing.
		/// </summary>
		protected virtual void NoData()
		{
		}

		/// <summary>
		/// Called if scalarfunction give a error.
		/// </summary>
		/// <param name="message">Given message.</param>
		protected virtual void ScalarError(string message)
		{
		}
		#endregion

		#region Mouse Event

		/// <summary>
		/// Handle the MouseDown-event
		/// </summary>
		/// <param name="e"></param>
		/// <param name="mousePosMm"></param>
		/// <param name="IsSender"></param>
		/// <param name="mouseState"></param>
		/// <returns></returns>
		public override bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
		{
			// Always claim the mouse-down so this readout also gets the matching mouse-up, where
			// the context menu opens.
			return true;
		}

		/// <summary>
		/// Handle the MouseUp-event
		/// </summary>
		/// <param name="e"></param>
		/// <param name="mousePosMm"></param>
		/// <param name="IsSender"></param>
		/// <param name="mouseState"></param>
		public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
		{
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				// The menu needs screen coordinates, so the point is converted from
				// drawing-control coordinates.
				Point mousepos = DrawingSurface.DrawingControl.PointToScreen(new Point(e.X, e.Y));
				_ReadoutMenuStrip.Show(mousepos);
			}
			base.MouseUp(e, mousePosMm, IsSender, mouseState);
		}
		#endregion

		#region DragDrop

		public override void OnDragOver(DragDropEventArgs e)
		{
			// Only traces dragged from a waveform display are accepted; anything else shows the
			// no-drop cursor.
			if (e.Data.GetDataPresent(typeof(WaveformDisplay.DraggedTrace)))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Handle drag-event of the WaveformDisplay.
		/// </summary>
		/// <param name="e"></param>
		public override void OnDragDrop(DragDropEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(WaveformDisplay.DraggedTrace)))
			{
				WaveformDisplay.DraggedTrace data = (WaveformDisplay.DraggedTrace)e.Data.GetData(typeof(WaveformDisplay.DraggedTrace));
				// Going through the Waveform setter keeps the function's trace description in step
				// with the dropped trace.
				Waveform = data.TraceReference;
			}
		}
		#endregion
	}

	#endregion

	#region ScalarChannelCalculation

	public class ScalarChannelCalculation
	{
		private bool _StopCalculation;

		/// <summary>
		/// Gets/ Sets a value indicating whether StopCalculation.
		/// </summary>
		public bool StopCalculation
		{
			get
			{
				return _StopCalculation;
			}
			set
			{
				_StopCalculation = value;
			}
		}

		private CalculateScalar _function;

		/// <summary>
		/// Gets the function.
		/// </summary>
		public CalculateScalar Function
		{
			get { return _function; }
		}

		/// <summary>
		/// Invoke the function.
		/// </summary>
		public void CallFunction()
		{
			// Exceptions from the function are swallowed so one failing readout cannot stop the
			// caller.
			try
			{
				_function();
			}
			catch (Exception)
			{
			}
		}

		public ScalarChannelCalculation(CalculateScalar func)
		{
			_function = func;
		}
	}

	#endregion

	#region AnalogReadout

	public class AnalogReadout : AbstractReadout
	{
		#region Constructor

		public AnalogReadout(IExternDisplayElements externElements) :
			base(externElements)
		{
			EnableBorder = true;
			BorderType = BorderType.Simple;
			BorderColor = Color.White;
			this.BorderThickness = 0.25F;

			Type = AbstractReadoutType.AnalogReadout;
			
			// Digits and levels are set before the drawings are built; the starting value 0 lies
			// inside -5..5, so it is not clamped.
			NrOfDigits = 1;
			Min = -5;
			Max = 5;
			CurrentValue = 0;

			GridLayoutDrawing grid = new GridLayoutDrawing(2, 2);
			grid.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
			grid.SetPadding(1);
			grid.SetMargin(1);
			// The label row takes 6.5 percent of the height, and the gauge panel spans both
			// columns of the second row.
			grid.Rows[0].Height = 6.5F;
			grid.Rows[0].Type = Solrilor.Graph.Layout.SizeType.Percent;
			grid.Add(LbDependentWindow, 0, 0);
			grid.Add(LbScalarFunc, 0, 1);
			
			WaveformPanelIndicator wfmPanel = new WaveformPanelIndicator(this);
			wfmPanel.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
			grid.Add(wfmPanel, 1, 1, 0, 2);

			AnalogDrawing analogDraw = new AnalogDrawing(this);
			analogDraw.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
			wfmPanel.Add(analogDraw);

			Add(grid);

			ReadoutMenuStrip.Items.Add("Set levels", null, new EventHandler(SetLevels));
		}

		#endregion

		#region private

		/// <summary>
		/// Open a LevelMinMax and handle the new values.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SetLevels(object sender, EventArgs e)
		{
			using (LevelMinMax dialog = new LevelMinMax())
			{
				dialog.StartPosition = FormStartPosition.CenterParent;
				dialog.Min = Min;
				dialog.Max = Max;
				DialogResult res = dialog.ShowDialog(DrawingSurface.DrawingControl);
				if (res == DialogResult.OK)
				{
					// NaN from the dialog means that level was left blank, so the old level is
					// kept.
					if (!Double.IsNaN(dialog.Min)) { Min = dialog.Min; }
					if (!Double.IsNaN(dialog.Max)) { Max = dialog.Max; }
				}
			}
		}
		#endregion

		#region Sacalarfunction
		/// <summary>
		/// Called OnScalarFunctionChanged.
		/// </summary>
		/// <param name="func">ScalarFunction</param>
		protected override void OnScalarFunctionChanged(ScalarFunction func)
		{
			SetScalarFunctionText();
		}
		#endregion

		#region WaveformDisplay
		/// <summary>
		/// Called OnDependentWindowChanged.
		/// </summary>
		/// <param name="display">Given display.</param>
		protected override void OnDependentWindowChanged(WaveformDisplay display)
		{
			// With no display, the label keeps its last text.
			if ((LbDependentWindow != null) && (display != null))
				this.LbDependentWindow.Text = display.Title;
		}
		#endregion

		#region Waveform
		/// <summary>
		/// Called OnWaveformChanged.
		/// </summary>
		/// <param name="wfm">Waveform.</param>
		protected override void OnWaveformChanged(TpcWaveformBase wfm)
		{
			SetScalarFunctionText();
		}
		#endregion

		#region SetScalarFunctionText
		/// <summary>
		/// Set the text of the scalarfunction.
		/// </summary>
		private void SetScalarFunctionText()
		{
			// The label is only set when a data source is known, so until then it keeps its last
			// text.
			if ((LbScalarFunc != null) && (Waveform != null) && (Waveform.DataSource != null))
				LbScalarFunc.Text = Abbreviation + "(" + Waveform.DataSource.Name_BI + ")";
		}
		#endregion
	}

	#endregion
}
