using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Solrilor.Controls;

namespace Solrilor.TransPC.ControlPanel
{
	/// <summary>
	/// Provides a composite control, which consists of a <see cref="UpDownEdit"/>
	/// to edit a value and a label to display this value in an alternate unit.
	/// The actual conversion is delegated to subclasses of this control.
	/// </summary>
	/// <typeparam name="UnitType"></typeparam>
	[DefaultProperty("EditValue")]
	[DefaultEvent("EditValueChanged")]
	public abstract partial class MultiUnitEditControl<UnitType> : UserControl
	{
		#region Conversion to/from string

		/// <summary>Converts a value to a string, the conversion
		/// is defined by the current unit.</summary>
		/// <param name="unit"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		protected abstract string StringOfValue(UnitType unit, double value);

		/// <summary>Converts a value from one unit into a value of another unit.</summary>
		/// <param name="fromUnit"></param>
		/// <param name="toUnit"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		protected abstract double ConvertValue(UnitType fromUnit,
			UnitType toUnit, double value);

		/// <summary>Recognizes a value/unit tuple and returns a boolean value indicating
		/// if the conversion was possible.</summary>
		/// <param name="str"></param>
		/// <param name="value"></param>
		/// <param name="unit"></param>
		/// <returns></returns>
		protected abstract bool StringToValueAndUnit(string str,
			out double value, out UnitType unit);

		#endregion

		/// <summary>
		/// Rebuilds the swap button image so it follows the current foreground colour; it runs at
		/// construction and again whenever ForeColor or the system colours change.
		/// </summary>
		private void InitImage()
		{
			IBitmapManipulator colorManipulator =
				new MakeTransparentWithForegroundManipulator(ForeColor, Color.Black);
			buttonSwap.Image =
				ManipulatedBitmapCache.GetBitmap(Resource1.SwapUnits, colorManipulator);
		}

		public MultiUnitEditControl()
		{
			InitializeComponent();
            InitImage();
			ForeColorChanged += delegate(object sender, EventArgs e) { InitImage(); };
			SystemColorsChanged += delegate(object sender, EventArgs e) { InitImage(); };

			// The fields are set only after InitializeComponent and InitImage;
			// UpdateControlVisibility and SetEditValue below read them.
			inUnitChange = false;
			editUnit = default(UnitType);
			alternateUnit = default(UnitType);
			// NaN means "no value": the edit box and the label both show an empty string until a
			// real value is set.
			editValue = double.NaN;
			// A negative step selects the automatic ladder in CalculateSteppedValue.
			editStep = -1;
			showAlternateUnit = true;
			allowUserUnitChange = true;

			UpdateControlVisibility();
			// alwaysUpdate is true because NaN never equals NaN, and this forces the edit and the
			// label to be filled, and EditValueChanged to be raised, at construction.
			SetEditValue(editValue, true, false);	// update the up-down-edit and the label
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			UpdateControlVisibility();
		}

		private void UpdateControlVisibility()
		{
			if (showAlternateUnit) {
				if (allowUserUnitChange) {
					// The swap button is hidden while the control is disabled, which is why
					// OnEnabledChanged calls this method again.
					buttonSwap.Visible = Enabled;
					// Without the button the label moves left to the button's position, so no gap
					// is left.
					labelAlternateValue.Left = buttonSwap.Right;
				} else {
					buttonSwap.Visible = false;
					labelAlternateValue.Left = buttonSwap.Left;
				}
				labelAlternateValue.Visible = true;
			} else {
				buttonSwap.Visible = false;
				labelAlternateValue.Visible = false;
			}
		}

		public bool ButtonSwapEnabled
		{
			set { buttonSwap.Enabled = value; }
			get {return buttonSwap.Enabled; }
		}
		
		public bool UnitSwapVisible
		{
			set
			{
				buttonSwap.Visible = value;
				labelAlternateValue.Visible = value;
			}
		}


		#region Properties

		/// <summary>
		/// Gets or sets, if the secondary label is visible.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
		[Localizable(false)]
		[DefaultValue(true)]
		[Category("Appearance")]
		[Description("Show an label with an alternate unit below the edit box.")]
		[Browsable(true)]
		public bool ShowAlternateUnit
		{
			get
			{
				return showAlternateUnit;
			}
			set
			{
				if (value != showAlternateUnit) {
					showAlternateUnit = value;
					UpdateControlVisibility();
				}
			}
		}

		/// <summary>
		/// Gets or sets, if the user can change the unit by clicking on the side label.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
		[Localizable(false)]
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Show an label with an alternate unit below the edit box.")]
		[Browsable(true)]
		public bool AllowUserUnitChange
		{
			get
			{
				return allowUserUnitChange;
			}
			set
			{
				if (value != allowUserUnitChange) {
					allowUserUnitChange = value;
					UpdateControlVisibility();
				}
			}
		}

		/// <summary>Gets or sets the unit.</summary>
		/// <remarks>
		/// <para>If set, the actual editing value is recaculated, so that it has the same absolute value
		/// after the unit change.</para>
		/// </remarks>
		[RefreshProperties(RefreshProperties.All)]
		[Localizable(false)]
		[Browsable(true)]
		public UnitType EditUnit
		{
			get
			{
				return editUnit;
			}
			set
			{
				if (object.Equals(editUnit, value)) {
					return;
				}
				// The value is converted before editUnit is overwritten, because ConvertValue
				// needs the old unit as its source.
				double newEditValue = ConvertValue(editUnit, value, editValue);
				editUnit = value;
				// While this flag is set, AlternateUnit setters called from EditUnitChanged
				// handlers do not redraw the label, because SetEditValue below refreshes it
				// anyway.
				inUnitChange = true;
				try {
					OnEditUnitChanged();
				} finally {
					inUnitChange = false;
				}
				// This is forced even if the converted number is equal, because the displayed unit
				// text has changed.
				SetEditValue(newEditValue, true, false);
			}
		}

		/// <summary>Gets or sets the alternate unit to display.</summary>
		[RefreshProperties(RefreshProperties.None)]
		[Localizable(false)]
		[Browsable(true)]
		public UnitType AlternateUnit
		{
			get
			{
				return alternateUnit;
			}
			set
			{
				if (object.Equals(alternateUnit, value)) {
					return;
				}
				alternateUnit = value;
				// The label is redrawn at once only outside an EditUnit change.
				if (!inUnitChange) {
					UpdateLabel();
				}
			}
		}

		/// <summary>Gets or sets the auto stepping value (see also OnStepUpDown).</summary>
		protected double EditStep
		{
			get
			{
				return editStep;
			}
			set
			{
				editStep = value;
			}
		}

		/// <summary>Gets or sets the value in the current unit.</summary>
		protected double EditValue
		{
			get
			{
				return editValue;
			}
			set
			{
				SetEditValue(value, false, false);
			}
		}

		#endregion

		public void UpdateConvertedValues()
		{
			UpdateLabel();
		}

		#region Change handling

		/// <summary>Occurs when the editing value has been changed.</summary>
		[Localizable(false)]
		[Description("Occurs when the editing value has been changed.")]
		[Category("PropertyChanged")]
		public event EventHandler EditValueChanged;

		[Localizable(false)]
		[Description("Occurs when the editing unit has been changed.")]
		[Category("PropertyChanged")]
		public event EventHandler EditUnitChanged;

		/// <summary>Raises the EditValueChanged event.</summary>
		protected virtual void OnEditValueChanged()
		{
			if (EditValueChanged != null) {
				EditValueChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>Raises the EditUnitChanged event.</summary>
		protected virtual void OnEditUnitChanged()
		{
			if (EditUnitChanged != null) {
				EditUnitChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>Hook-in for derived classes. Allows it to change a proposed
		/// value according to some semantics.</summary>
		/// <param name="value"></param>
		/// <param name="byUser">Value is true, if the user caused the new value, false otherwise.</param>
		protected virtual void OnValueChanging(ref double value, bool byUser)
		{
			// nop implementation
		}

		#endregion

		/// <summary>
		/// Performs a unit swap.
		/// </summary>
		public void SwapUnits()
		{
			OnSwapUnits();
		}

		/// <summary>Swaps edit and alternate unit.</summary>
		/// <remarks>This normally happens if the user clicks on the label.</remarks>
		protected virtual void OnSwapUnits()
		{
			if (allowUserUnitChange) {
				EditUnit = alternateUnit;
			}
		}

		/// <summary>Changes the internal value to the given value.</summary>
		/// <param name="newEditValue">The new value to use.</param>
		/// <param name="alwaysUpdate">Force an update, even if the new
		/// value does not modify the current value.</param>
		/// <param name="byUser"></param>
		protected virtual void SetEditValue(double newEditValue, bool alwaysUpdate,
			bool byUser)
		{
			// NaN never compares equal, so setting NaN always passes this check.
			if ((editValue == newEditValue) && !alwaysUpdate) {
				return;
			}
			// A subclass may adjust the value here before it is stored and displayed.
			OnValueChanging(ref newEditValue, byUser);
			editValue = newEditValue;
			UpdateUpDownEdit();
			UpdateLabel();
			OnEditValueChanged();
		}

		/// <summary>Updates the up-down-edit with the current editing value.</summary>
		protected void UpdateUpDownEdit()
		{
			if (double.IsNaN(editValue)) {
				UpDownEdit.Text = string.Empty;
			} else {
				UpDownEdit.Text = StringOfValue(editUnit, editValue);
			}
		}

		int GetUpDownSelectedIndex(string text)
		{
			for (int i = 0; i < upDownEdit.Items.Count; i++) {
				string itemstring = upDownEdit.Items[i].ToString();

				if (itemstring.Equals(text)) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>Updates the label with the current editing value in the alternate unit.</summary>
		protected void UpdateLabel()
		{
			if (double.IsNaN(editValue)) {
				labelAlternateValue.Text = string.Empty;
			} else {
				labelAlternateValue.Text = StringOfValue(
					alternateUnit, ConvertValue(editUnit, alternateUnit, editValue));
			}
		}

		/// <summary>Computes a new value.</summary>
		/// <param name="sign">+ or -1: indicates if the value should increase or decrease.</param>
		/// <returns></returns>
		protected virtual double CalculateSteppedValue(int sign)
		{
			double autoStep = editStep;
			// Example with the automatic ladder: editValue 37 gives 37/20 = 1.85, which
			// RoundGeometric(…, 1, 2, 5, 10) is expected to round to 2, so stepping up gives 2 *
			// (round(18.5) + 1).
			if (autoStep < 0) {

				// use a computed automatic ladder
				autoStep = Math.Max(Math.Abs(editValue / 20.0), Math.Abs(autoStep));
				autoStep = AuxMath.RoundGeometric(autoStep, 1, 2, 5, 10);
			}
			double newEditValue;
			if (sign > 0) {
				// The value is first snapped to the nearest multiple of the step and then moved by
				// one step; an off-grid value therefore lands on the grid.
				newEditValue = autoStep * (Math.Round(editValue / autoStep) + 1);
			} else {
				newEditValue = autoStep * (Math.Round(editValue / autoStep) - 1);
			}
			return newEditValue;
		}

		private void upDownEdit_StepUpDown(object sender, UpDownClickEventArgs e)
		{
			StepUpDown(e.sign);
		}

		// This method gets called, when the user clicked one of the up-/down-buttons.
		protected virtual void StepUpDown(int sign)
		{
			SetEditValue(CalculateSteppedValue(sign), false, true);
		}

		private void upDownEdit_TextValidation(object sender, EventArgs e)
		{
			TextValidation(upDownEdit.Text);
		}

		protected virtual void TextValidation(string text)
		{
			string s = text.Trim();
			double value;
			UnitType unit;
			// The entered unit may differ from the edit unit; the result is decided by
			// AllowUserUnitChange.
			if (StringToValueAndUnit(s, out value, out unit)) {
				// the user entered a combination of value and unit
				if (object.Equals(unit, editUnit)) {
					// known unit, simply change the edit value
					SetEditValue(value, false, true);
				} else {
					// another unit was entered: either accept it or translate it
					if (allowUserUnitChange) {
						// The unit is switched first, which also converts the old value; the typed
						// value then replaces it with alwaysUpdate set, because it may equal the
						// converted value.
						EditUnit = unit;
						SetEditValue(value, true, true);
					} else {
						SetEditValue(ConvertValue(unit, editUnit, value), false, true);
					}
				}
			} else {
				// the user did not enter a valid value, simply restore the original text
				UpdateUpDownEdit();
			}
		}

		#region Variables

		bool inUnitChange;
		bool showAlternateUnit;
		bool allowUserUnitChange;
		UnitType editUnit;
		UnitType alternateUnit;
		protected double editValue;
		double editStep;


		private PrioritySwappingUnit _priority;
		public EventHandler LinkSwappingUnit;
		public PrioritySwappingUnit PrioritySwapping
		{
			get
			{
				return _priority;
			}
			set 
			{ 
				_priority = value; 
			}
		}
		public void SwapUnits(object sender, EventArgs e)
		{
			OnSwapUnits();
		}
		private void label_Click(object sender, EventArgs e)
		{
			// With Primary or Secondary priority, linked controls are notified before this control
			// swaps; otherwise this control swaps first and then notifies them.
			if (PrioritySwapping == PrioritySwappingUnit.Secondary || PrioritySwapping == PrioritySwappingUnit.Primary)
			{
				if (LinkSwappingUnit != null)
					LinkSwappingUnit(this, EventArgs.Empty);
				OnSwapUnits();
			}
			else
			{
				OnSwapUnits();
				if (LinkSwappingUnit != null)
					LinkSwappingUnit(this, EventArgs.Empty);
			}
		}

		#endregion

		protected Solrilor.Controls.UpDownEdit UpDownEdit
		{
			get { return upDownEdit; }
		}

		/// <summary>Mono sizes the table's auto-size columns without the up-down field that spans
		/// both, so the field's own width is taken in as well.</summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			Size size = base.GetPreferredSize(proposedSize);
			int width = upDownEdit.GetPreferredSize(proposedSize).Width + upDownEdit.Margin.Horizontal;
			return new Size(Math.Max(size.Width, width), size.Height);
		}
	}
}
