/*
 * Shows one hardware input as a table row. FetchValues reads the input's amplifier, trigger and
 * attribute settings and turns them into 19 text cells. CellValues puts two blank cells in front
 * of those for the connector icon and the trace color box. PaintCell, PaintBackground and
 * MeasureCellSize then draw the cells and highlight those flagged as errors. Trigger levels and
 * ranges are shown in volts or, when TriggerLevelsPhysicalUnit is set, in the input's physical
 * unit; a multiplier input is paired with the input two places further on. One color plate form is
 * shared by all nodes: clicking the box stores the node's input in the form's Tag, and the static
 * handler writes the chosen color back for that input.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Security.AccessControl;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.Controls.Renderers;
using Solrilor.Controls.Table;
using Solrilor.Controls.Table.Nodes;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.ColorSystem;
using Solrilor.Utils;
using Solrilor.Utils.GDI;

namespace Solrilor.TransPC.ControlPanel.Nodes
{
    /// <summary>
    /// Table group node bound to one Input; its columns come from the CellValues property, and Copy
    /// builds a new node from the same Input and height.
    /// </summary>
    public class InputNode : Group
    {
        #region Kind of static constructor for the color plate

        /// <summary>
        /// Single form shared by every InputNode; its Tag names the Input whose color is being
        /// edited, so only one input's color is edited at a time.
        /// </summary>
        private static readonly ColorPlateForm _colorForm;
        /// <summary>
        /// Runs once before the first node is used. It subscribes the static handler a single time
        /// and replaces the plate's palette with the trace color list, so the choices match the
        /// trace colors.
        /// </summary>
        static InputNode()
        {
            _colorForm = new ColorPlateForm();
            _colorForm.ColorPlate.SelectedColorChanged += ColorPlate_SelectedColorChanged;
            ColorPlate cp = _colorForm.ColorPlate;
            cp.Colors.Clear();            
            cp.Colors.AddRange(ColorPickerEngine.Instance.TraceColorList);
        }

        #endregion

        private Input _input;
        /// <summary>
        /// Holds the array last built by the CellValues getter.
        /// </summary>
        private CellValue[] _cells;

        /// <summary>
        /// Selects whether trigger levels, hysteresis, slew rates and product units are shown in
        /// the physical unit (true, the default) or in volts; changing it repaints the row.
        /// </summary>
        private bool _triggerLevelsPhysicalUnit = true;
        
        public InputNode(Input hwInput, float height)
            : base(height)
        {
            this.Input = hwInput;            
            ContentAlignment = ContentAlignment.MiddleCenter;
            AssignAssociatedColumns = true;
            RowEdit = false;
            AutoFit = true;            
        }
        /// <summary>
        /// Backing field for IsOverColorBox, updated from mouse moves and mouse leave.
        /// </summary>
        private bool _isOverColorBox;
        public RectangleF ColorBox
        {
            get
            {
                // Square whose side is the row height less the pixel size of one DIP, placed at
                // the origin; callers center it inside cell 1. If one DIP is one pixel, a 20-pixel
                // row gives a 19-pixel box.
                return new RectangleF(0, 0, Height - DIP.ToPixels(1), Height - DIP.ToPixels(1));
            }
        }
        
        /// <summary>
        /// Is true when the mouse is over the color box. This is only set when
        /// a mouse event occures.
        /// </summary>
        private bool IsOverColorBox {
            get {
                return _isOverColorBox;
            }
            set {
                // Returning early on an unchanged value means only entering or leaving the box
                // repaints, not every mouse move; PaintCell reads this flag to draw the box hot or
                // normal.
                if (_isOverColorBox == value) {
                    return;
                }
                _isOverColorBox = value;
                Refresh();
            }
        }

        public Input Input {
            get { return _input; }
            private set { _input = value; }
        }
        public bool TriggerLevelsPhysicalUnit {
            get { return _triggerLevelsPhysicalUnit; }
            set {
                if (value != _triggerLevelsPhysicalUnit) {
                    _triggerLevelsPhysicalUnit = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Each read calls FetchValues again, so the cells reflect the input's settings at the
        /// moment the table asks for them.
        /// </summary>
        [Solrilor.Controls.Table.Column]
        public CellValue[] CellValues
        {
            get
            {
                CellValue[] cells = FetchValues();
                List<CellValue> L = new List<CellValue>(cells);
                // Two default cells (null text, no error) go in front so indices match PaintCell:
                // 0 is the connector icon, 1 the color box, and 2 onward hold the 19 values from
                // FetchValues.
                L.Insert(0, new CellValue());
                L.Insert(1, new CellValue());

                _cells = L.ToArray();
                return _cells;
            }
        }

        protected override void OnDisposing()
        {
            
            base.OnDisposing();
        }

        /// <summary>
        /// Fires when the shared plate's selection changes. The Input that OnMouseClick put in the
        /// form's Tag picks the color item to update; with no Tag, or no item for that input, the
        /// choice is dropped.
        /// </summary>
        private static void ColorPlate_SelectedColorChanged(object sender, EventArgs e)
        {
            Input input = _colorForm.Tag as Input;
            if (input != null)
            {
                InputColorItem item = ColorPickerEngine.Instance.GetInputColorItem(input);
                if (item != null)
                {
                    item.InputColor = _colorForm.ColorPlate.SelectedColor;
                }
            }
        }
        
        public override void OnMouseClick(System.Windows.Forms.MouseEventArgs e)
        {
            if (CellBounds.Count >= 1)
            {
                RectangleF cellColorBox = ColorBox;
                // The color box is centered in cell 1, exactly where PaintCell draws it, so the
                // hit test matches what is on screen.
                cellColorBox = DrawingHelper.AlignBounds(CellBounds[1], cellColorBox, ContentAlignment.MiddleCenter);
                if (cellColorBox.Contains(e.Location))
                {
                    // The form opens 2 pixels right of the box, level with its top; the Tag then
                    // tells the static handler which input the next color choice belongs to.
                    _colorForm.Show(Control.Table, new Point((int)cellColorBox.Right + 2, (int)cellColorBox.Top));
                    _colorForm.Tag = Input;
                }                
            }
            base.OnMouseClick(e);
        }
        
        public override void OnMouseMove(MouseEventArgs e)
        {
            if (CellBounds.Count >= 1)
            {
                RectangleF cellColorBox = ColorBox;
                cellColorBox = DrawingHelper.AlignBounds(CellBounds[1], cellColorBox, ContentAlignment.MiddleCenter);
                // Same centering as the click test; the setter repaints only when the hover state
                // flips.
                IsOverColorBox = cellColorBox.Contains(e.Location);
            }
            base.OnMouseMove(e);
        }
        
        public override void OnMouseLeave(MouseEventArgs e)
        {
            // Clears hover when the pointer leaves the row, so the box is not left drawn in the
            // hot state.
            IsOverColorBox = false;
            base.OnMouseLeave(e);
        }
        
        public override Node Copy()
        {
            // A fresh node for the same Input and height is handed to the base Copy overload,
            // which fills in the rest.
            InputNode copy = new InputNode(Input, Height);
            return (InputNode)Copy(copy);
        }

        /// <summary>
        /// True for the four delay modes. FetchValues applies it to the input two places earlier to
        /// find inputs that act as the second half of a delay trigger pair.
        /// </summary>
        private bool DisableComboTriggerMode( TriggerMode mode)
        {
            switch ( mode)
            {
                case TriggerMode.TRIGGER_MODE_COMPAR_LONG_DELAY: return true;
                case TriggerMode.TRIGGER_MODE_COMPAR_SHORT_DELAY: return true;
                case TriggerMode.TRIGGER_MODE_TIMER_LONG_DELAY: return true;
                case TriggerMode.TRIGGER_MODE_TIMER_SHORT_DELAY: return true;

                default: return false;
            }
        }

        private string GetMultiplierUnit(bool alwaysPhysicalUnit) 
        {
            // The multiplier partner is the input two places further on the same board, so index 0
            // pairs with index 2.
            Input nextInput = Input.Board.Inputs[Input.InputIndex + 2];

            string unit;
            // Both physical branches build the same text from the two inputs' ChPhysUnitExt
            // attributes, for example " V•A" for units V and A; only when both flags are false is
            // it " V•V". The leading space lets callers append it straight to a number.
            if (alwaysPhysicalUnit)
            {
                unit = " " + Input.GetAttribute("ChPhysUnitExt") + "•" + nextInput.GetAttribute("ChPhysUnitExt");
            }
            else if (TriggerLevelsPhysicalUnit)
            {
                unit = " " + Input.GetAttribute("ChPhysUnitExt") + "•" + nextInput.GetAttribute("ChPhysUnitExt");
            }
            else
            {
                unit = " V•V";
            }
            return unit;
        }

        /// <summary>
        /// Calculates the min and max voltage of the multiplier of two inputs, using the input ranges.
        /// for example: input1 = +- 10 V, input2 = +-5 V => min = -50 V, max = +50 V
        /// </summary>
        /// <param name="CalculatePhysUnit">Excpects a bool, if the physical unit should be calculated too.</param>
        /// <param name="minProduct">Is set to the calculated min value.</param>
        /// <param name="maxProduct">Is set to the calculated max value.</param>
        private void CalculateMultiplierScale(bool CalculatePhysUnit, out double minProduct, out double maxProduct) 
        {
            Input nextInput = Input.Board.Inputs[Input.InputIndex + 2];

            double IA_Min;            
            double IA_Max;
            double IB_Min;            
            double IB_Max;

            if (CalculatePhysUnit)
            {             
                // Despite the names, IA_Min gets the upper end of input A's window and IA_Max the
                // lower end: upper = range − range·offset/100, lower = upper − range. A 10 V range
                // gives 5 and −5 at 50 % offset, and 10 and 0 at 0 %.
                IA_Min = (Input.AmplifierSettings.RangeVolt) - ((Input.AmplifierSettings.RangeVolt) * Input.AmplifierSettings.OffsetPercent / 100);                
                IA_Min = Math.Round(IA_Min, 6); //Round to 6 so it fits to the rounded value shown in the scan info dialog.
                IA_Max = IA_Min - Input.AmplifierSettings.RangeVolt;
                // Physical scaling multiplies both ends by PhysFactor only; PhysConstant is not
                // added here, unlike the single-input range that FetchValues builds.
                IA_Min = IA_Min * Input.AmplifierSettings.PhysFactor;       
                IA_Max = IA_Max * Input.AmplifierSettings.PhysFactor;

                IB_Min = (nextInput.AmplifierSettings.RangeVolt) - ((nextInput.AmplifierSettings.RangeVolt) * nextInput.AmplifierSettings.OffsetPercent / 100);
                IB_Min = Math.Round(IB_Min, 6); //Round to 6 so it fits to the rounded value shown in the scan info dialog.
                IB_Max = IB_Min - nextInput.AmplifierSettings.RangeVolt;
                IB_Min = IB_Min * nextInput.AmplifierSettings.PhysFactor;
                IB_Max = IB_Max * nextInput.AmplifierSettings.PhysFactor;
            }
            else 
            {
                IA_Min = (Input.AmplifierSettings.RangeVolt) - ((Input.AmplifierSettings.RangeVolt) * Input.AmplifierSettings.OffsetPercent / 100);
                IA_Min = Math.Round(IA_Min, 6); //Round to 6 so it fits to the rounded value shown in the scan info dialog.
                IA_Max = IA_Min - Input.AmplifierSettings.RangeVolt;

                IB_Min = (nextInput.AmplifierSettings.RangeVolt) - ((nextInput.AmplifierSettings.RangeVolt) * nextInput.AmplifierSettings.OffsetPercent / 100);
                IB_Min = Math.Round(IB_Min, 6); //Round to 6 so it fits to the rounded value shown in the scan info dialog.
                IB_Max = IB_Min - nextInput.AmplifierSettings.RangeVolt;
            }

            // The extremes of the product lie at the window corners, but which corner depends on
            // the signs, so all four products are taken. A in −5..5 and B in 0..10 give 0, −50, 0
            // and 50, so the result is −50 .. 50.
            double VminVmin = IA_Max * IB_Max;
            double VminVmax = IA_Max * IB_Min;
            double VmaxVmin = IA_Min * IB_Max;
            double VmaxVmax = IA_Min * IB_Min;

            minProduct = Min(VminVmin, VminVmax, VmaxVmin, VmaxVmax);
            maxProduct = Max(VminVmin, VminVmax, VmaxVmin, VmaxVmax);
        }

        private double Max(params double[] products)
        {
            // Starts at double.MinValue so the first value always replaces it; called with no
            // values it would return that start value.
            double max = double.MinValue;
            foreach (double p in products)
            {
                max = Math.Max(max, p);
            }
            return max;
        }

        private double Min(params double[] products)
        {
            // Mirror of Max, starting at double.MaxValue.
            double min = double.MaxValue;
            foreach (double p in products)
            {
                min = Math.Min(min, p);
            }
            return min;
        }

        /// <summary>
        /// Fetches current values for display.
        /// </summary>
        public CellValue[] FetchValues()
        {
            // Every cell shows "-" until it is filled. The early return for an off input and the
            // catch both hand back this partly filled array, so any cell not reached stays "-".
            CellValue[] values = new CellValue[19];
            for (int index = 0; index < values.Length; index++)
            {
                values[index] = "-";
            }
            try
            {
                double fs = Input.Board.TimeBaseSettings.ActualSamplingFrequency;

                AmplifierSettings amp = Input.AmplifierSettings;

                // i walks the columns in a fixed order: 0 id, 1 name, 2 input mode, 3 coupling, 4
                // range, 5 offset, 6 voltage window, 7 averaging, 8 filter, 9 trigger description,
                // 10 link, 11 level, 12 hysteresis, 13 input delay, 14 offset correction, 15
                // scaled range, 16 and 17 marker names, 18 description. Each trigger branch must
                // advance i by the same amount, or later columns shift.
                int i = 0;                
                // Board address followed by the 1-based input number, so input index 0 on a board
                // whose address formats as "A" shows "A1".
                values[i++] = string.Format("{0}{1}", Input.Board.BoardAddress, Input.InputIndex + 1);
                values[i++] = Input.GetAttribute("ChName");

                switch (amp.InputMode)
                {
                    case InputMode.INPUT_MODE_OFF:
                        // An off input directly after a differential one, on a board without a
                        // type 1 differential module, is that pair's negative side, so it shows
                        // "Diff-"; its partner shows "Diff+". Either way the row ends here and
                        // columns 3 onward stay "-".
                        if (!Input.Info.HasDifferentialModuleType1
                                && Input.InputIndex > 0
                                && Input.Board.Inputs[Input.InputIndex - 1].AmplifierSettings.InputMode == InputMode.INPUT_MODE_DIFF)
                        {
                            values[i++] = "Diff-";
                        }
                        else
                        {
                            values[i++] = "Off";
                        }
                        return values;
                    case InputMode.INPUT_MODE_SINGLE_ENDED:
                        values[i++] = "SE";
                        break;
                    case InputMode.INPUT_MODE_DIFF:
                        values[i++] = Input.Info.HasDifferentialModuleType1 ? "Diff" : "Diff+";
                        break;
                }
                switch (amp.InputCoupling)
                {
                    case InputCoupling.INPUT_COUPLING_DC:
                        values[i++] = "DC 1M";
                        break;
                    case InputCoupling.INPUT_COUPLING_AC:
                        values[i++] = "AC 1M";
                        break;
                    case InputCoupling.INPUT_COUPLING_ICP:
                        if (Input.Info.SupportsIcpProg)
                        {
                            // Only inputs with programmable ICP show the current in mA; others
                            // show plain "ICP".
                            values[i++] = string.Format("ICP [{0} mA]", amp.IcpCurrent);
                        }
                        else
                        {
                            values[i++] = "ICP";
                        }
                        break;
                    case InputCoupling.INPUT_COUPLING_DC_50E:
                        values[i++] = "DC 50";
                        break;
                    case InputCoupling.INPUT_COUPLING_AC_50E:
                        values[i++] = "AC 50";
                        break;
                }
                double max = amp.RangeVolt;
                double offsetPercent = amp.OffsetPercent;
                double factor = Input.AmplifierSettings.PhysFactor;
                double constant = Input.AmplifierSettings.PhysConstant;
                string unit = " " + Input.GetAttribute("ChPhysUnitExt");

                // Both parameters are read as strings now and written to columns 13 and 14 once
                // the trigger columns are done.
                string IDelay = Input.GetParameter(Parameter.PARAMETER_INPUT_DELAY).ToString();
                string OffsetCorr = Input.GetParameter(Parameter.PARAMETER_OFFSETCORR).ToString();

                values[i++] = max.ToString();
                values[i++] = offsetPercent.ToString();
                
                //Round to 6 so it fits to the rounded value shown in the scan info dialog.
                
                double rounded_Max = max - (max * offsetPercent / 100);
                // Upper bound = range − range·offset/100 and lower bound = upper − range, so 10 V
                // at 50 % gives −5 .. 5 V. The two bounds also test the trigger levels below and
                // give the scaled range in column 15.
                rounded_Max = Math.Round(rounded_Max, 6);
                double rounded_min = rounded_Max - max;

                // "g3" keeps three significant digits. "(Inv)" is added to the same cell before i
                // moves on, so inversion does not take a column of its own.
                values[i] = String.Format("{0:g3} .. {1:g3} V", rounded_min, rounded_Max);
                if (amp.InvertAnalog)
                {
                    values[i] += " (Inv)";
                }
                i++;
                switch (amp.AveragingMode)
                {
                    case AveragingMode.AVERAGING_MODE_OFF:
                        values[i++] = "Off";
                        break;
                    case AveragingMode.AVERAGING_MODE_14_BIT:
                        values[i++] = "14 bit";
                        break;
                    case AveragingMode.AVERAGING_MODE_16_BIT:
                        values[i++] = "16 bit";
                        break;
                }
                switch (amp.FilterMode)
                {
                    case FilterMode.FILTER_MODE_OFF:
                        values[i++] = "Off";
                        break;
                    case FilterMode.FILTER_MODE_RC_I:
                        values[i++] = "RC 1";
                        break;
                    case FilterMode.FILTER_MODE_RC_II:
                        values[i++] = "RC 2";
                        break;
                    case FilterMode.FILTER_MODE_HIGH_PASS:
                        // FilterFreq is divided by 1000 for display: 2500 becomes "2.5 kHz".
                        double filterkHz = (amp.FilterFreq / 1000d);
                        values[i++] = filterkHz + " kHz";
                        break;
                }                
                TriggerSettings trig = Input.TriggerSettings;
                // Keeps the plain ComparatorMode even after mode below may switch to the slew-rate
                // comparator mode; the rule for above- and below-level errors uses this value.
                ComparatorMode pureSlopeComparatorMode = trig.ComparatorMode;

                if (trig.MasterDisable || trig.ComparatorMode == ComparatorMode.COMPARATOR_MODE_DISABLED)
                {
                    values[i++] = "Off";
                    // "Off" stands in the description column; the link, level and hysteresis
                    // columns are skipped, which keeps IDelay and OffsetCorr in their fixed columns.
                    i += 3; //skip windowing and pulse measuring;
                }
                else
                {
                    ComparatorMode mode;
                    // In slew-rate mode the slope direction comes from SlewRateComparatorMode. c
                    // becomes '+', '−' or '±' for slope modes and stays a space for window and
                    // level modes.
                    if (trig.TriggerMode == TriggerMode.TRIGGER_MODE_SLEW_RATE)
                    {
                        mode = trig.SlewRateComparatorMode;
                    }
                    else
                    {
                        mode = trig.ComparatorMode;
                    }

                    char c = ' ';
                    switch (mode)
                    {
                        case ComparatorMode.COMPARATOR_MODE_POS_SLOPE:
                            c = '+';
                            break;
                        case ComparatorMode.COMPARATOR_MODE_NEG_SLOPE:
                            c = '−';
                            break;
                        case ComparatorMode.COMPARATOR_MODE_BOTH_SLOPES:
                            c = '±';
                            break;
                    }

                    string description;
                    #region Info about Trigger 1,2,3,4
                    bool valueLevels = false;
                    int inputIndex = Input.InputIndex;
                    // If TriggerMode of Former Input(Ch 1,2) is Long Delay or Short Delay(Assuming that "!ANDLink" means "!Disable"):
                    // this Input need no display.
                    bool doesTriggerAppear =
                        (inputIndex == 2 || inputIndex == 3 || inputIndex == 6 || inputIndex == 7) &&    // InputIndex in {2,3,6,7})
                        (DisableComboTriggerMode(Input.Board.Inputs[inputIndex - 2].TriggerSettings.TriggerMode)) &&            // TriggerMode is in { DELAY, LONGDELAY }
                        (!(Input.Board.Inputs[inputIndex - 2].TriggerSettings.MasterDisable));           // !MasterDisable i.e. ANDLink or Slope Level is not Disable
                        
                    // Despite its name, doesTriggerAppear is true when this input's own trigger is
                    // hidden. For index 2 that means input 0 uses one of the four delay modes and
                    // is not master-disabled; this input is then shown as the delay's second half.
                    if (!doesTriggerAppear)
                    {
                        switch (trig.TriggerMode)
                        {
                            // level mode
                            case TriggerMode.TRIGGER_MODE_COMPARATOR:
                                switch (trig.ComparatorMode)
                                {
                                    case ComparatorMode.COMPARATOR_MODE_WINDOW_OUT:
                                        description = ResTpcControls.WindowOut;
                                        valueLevels = true;
                                        break;
                                    case ComparatorMode.COMPARATOR_MODE_WINDOW_IN:
                                        description = ResTpcControls.WindowIn;
                                        valueLevels = true;
                                        break;
                                    case ComparatorMode.COMPARATOR_MODE_ABOVE_LEVEL:
                                        description = "State Above";
                                        valueLevels = true;
                                        break;
                                    case ComparatorMode.COMPARATOR_MODE_BELOW_LEVEL:
                                        description = "State Below";
                                        valueLevels = true;
                                        break;
                                    default:
                                        description = c + ResTpcControls.Slope;
                                        valueLevels = true;
                                        break;
                                }
                                break;
                            // slew rate mode
                            case TriggerMode.TRIGGER_MODE_SLEW_RATE:
                                // Slew rate per second is the hysteresis percentage of the range,
                                // scaled by PhysFactor, over SlewRateDeltaTSamples/fs seconds. For
                                // 10 % of 10 V with factor 1 over 10 samples at 1 MHz: 1·1e6/10 =
                                // 100000 per s, which the steps below turn into 100 per ms.
                                double dy = (trig.SlewRateHysteresis / 100d) * max * factor;
                                double slew = dy * fs / trig.SlewRateDeltaTSamples;
                                string slewUnit = "s";
                                // Each step divides by 1000 and moves to the next shorter time
                                // unit, down to ns at most.
                                if (slew >= 1000)
                                {
                                    slewUnit = "ms";
                                    slew /= 1000;
                                }
                                if (slew >= 1000)
                                {
                                    slewUnit = "µs";
                                    slew /= 1000;
                                }
                                if (slew >= 1000)
                                {
                                    slewUnit = "ns";
                                    slew /= 1000;
                                }

                                // For a multiplier, unit is overwritten with the product unit and
                                // keeps that value for the column 15 text at the end of this
                                // method.
                                if (TriggerLevelsPhysicalUnit)
                                {
                                    if (Input.TriggerSettings.InputMultiplier)
                                    {
                                        unit = GetMultiplierUnit(false);
                                    }
                                    description = string.Format(ResTpcControls.SlewRate1G423, c, slew, unit, slewUnit);
                                }
                                else
                                {
                                    // Dividing by PhysFactor undoes the scaling applied to dy,
                                    // leaving volts per time unit.
                                    slew /= factor;
                                    if (Input.TriggerSettings.InputMultiplier)
                                    {
                                        description = string.Format(ResTpcControls.SlewRate1G423, c, slew, " V•V", slewUnit);
                                    }
                                    else
                                    {
                                        description = string.Format(ResTpcControls.SlewRate1G423, c, slew, " V", slewUnit);
                                    }
                                }
                                break;

                            // timer modes
                            case TriggerMode.TRIGGER_MODE_TIMER_FALLING_EDGE:
                                // Timer sample counts become seconds by dividing by the actual
                                // sampling frequency: 500 samples at 1 MHz is 0.5 ms.
                                description = c + ResTpcControls.Pulse + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;
                            case TriggerMode.TRIGGER_MODE_TIMER_FALLING_EDGE_GREATER_THAN:
                                description = c + ResTpcControls.PulseGreater + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;
                            case TriggerMode.TRIGGER_MODE_TIMER_RISING_EDGE_GREATER_THAN:
                                description = c + ResTpcControls.PeriodGreater + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;
                            case TriggerMode.TRIGGER_MODE_TIMER_RISING_EDGE:
                                description = c + ResTpcControls.PeriodSmaller + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;
                            case TriggerMode.TRIGGER_MODE_TIMER_TIME_GREATER_THAN:
                                description = PhysicalUnit.Seconds.NumberToString(trig.TimerT1Samples / (double)fs, "g5")
                                    + " < " + c + ResTpcControls.Pulse_Trigger + " < "
                                    + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;
                            case TriggerMode.TRIGGER_MODE_TIMER_TIME_LESS_THAN:
                                description = c + ResTpcControls.Pulse_Trigger + " < " + PhysicalUnit.Seconds.NumberToString(trig.TimerT1Samples / (double)fs, "g5")
                                    + " | " + c + ResTpcControls.Pulse_Trigger + " > " + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;
                            case TriggerMode.TRIGGER_MODE_COMPAR_LONG_DELAY:
                                description = c + ResTpcControls.LongDelay + " " + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;
                            case TriggerMode.TRIGGER_MODE_COMPAR_SHORT_DELAY:
                                description = c + ResTpcControls.ShortDelay + " " + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;

                            case TriggerMode.TRIGGER_MODE_TIMER_LONG_DELAY:
                                description = PhysicalUnit.Seconds.NumberToString(trig.TimerT1Samples / (double)fs, "g5")
                                  + " < " + c + ResTpcControls.Delay_Trigger + " < "
                                  + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;
                            case TriggerMode.TRIGGER_MODE_TIMER_SHORT_DELAY:
                                description = c + ResTpcControls.Delay_Trigger + " < " + PhysicalUnit.Seconds.NumberToString(trig.TimerT1Samples / (double)fs, "g5")
                                    + " | " + c + ResTpcControls.Delay_Trigger + " > " + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;
                            case TriggerMode.TRIGGER_MODE_TIMED_LOW_LESS_THAN:
                                description = PhysicalUnit.Seconds.NumberToString(trig.TimerT1Samples / (double)fs, "g5")
                                    + " < " + c + ResTpcControls.Period_Trigger + " < "
                                    + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;
                            case TriggerMode.TRIGGER_MODE_TIMED_LOW_GREATER_THAN:
                                description = c + ResTpcControls.Period_Trigger + " < " + PhysicalUnit.Seconds.NumberToString(trig.TimerT1Samples / (double)fs, "g5")
                                    + " | " + c + ResTpcControls.Period_Trigger + " > " + PhysicalUnit.Seconds.NumberToString(trig.TimerTSamples / (double)fs, "g5");
                                valueLevels = true;
                                break;
                            default:
                                // Unknown modes show the slope sign followed by "???". valueLevels
                                // stays false, so columns 11 and 12 keep "-".
                                description = c + "???";
                                break;
                        }
                        if (trig.InputMultiplier)
                        {
                            description += ", Mult.";
                        }
                        values[i] = description;
                    }
                    else if ((inputIndex == 2 || inputIndex == 3 || inputIndex == 6 || inputIndex == 7) && (trig.TriggerMode != TriggerMode.TRIGGER_MODE_SLEW_RATE))
                    {
                        // This input is the second half of a delay pair, so cell 9 shows only the
                        // slope sign and the delay trigger label; in slew-rate mode no branch
                        // writes it and it stays "-".
                        TriggerMode EG3 = Input.Board.Inputs[inputIndex - 2].TriggerSettings.TriggerMode;
                        switch (EG3)
                        {
                            case TriggerMode.TRIGGER_MODE_COMPAR_LONG_DELAY:
                            case TriggerMode.TRIGGER_MODE_COMPAR_SHORT_DELAY:
                            case TriggerMode.TRIGGER_MODE_TIMER_LONG_DELAY:
                            case TriggerMode.TRIGGER_MODE_TIMER_SHORT_DELAY:
                                description = c + ResTpcControls.Delay_Trigger;
                                valueLevels = true;
                                break;
                            default:
                                valueLevels = true;
                                description = "-";
                                break;
                        }
                        values[i] = description;
                    }
                    // end of Trigger 1,2
                    i++;

                    if (doesTriggerAppear)
                    {
                        // For a delay pair the link column shows the span from the first input to
                        // this one, for example "A1 .. A3" for index 2 on board address "A".
                        values[i] = string.Format("{0}{1}", Input.Board.BoardAddress, Input.Board.Inputs[inputIndex - 2].InputIndex + 1)
                            + " .. " + string.Format("{0}{1}", Input.Board.BoardAddress, Input.Board.Inputs[inputIndex].InputIndex + 1);
                    }
                    else 
                    { values[i] = trig.ANDLink ? "AND" : "OR"; }
                    
                    i++;
                    #endregion

                    if (valueLevels)
                    {
                        // Levels are stored as a percentage of the range: LevelA 25 on a 10 V
                        // range is 2.5 V. A value outside the voltage window is an error. For
                        // above- and below-level modes only A is checked, and a value exactly on a
                        // bound also counts as an error.
                        double valueA = (trig.LevelA / 100d) * max;
                        double valueB = (trig.LevelB / 100d) * max;
                        bool error = (valueA < rounded_min || valueA > rounded_Max) || (valueB < rounded_min || valueB > rounded_Max);

                        if (pureSlopeComparatorMode == ComparatorMode.COMPARATOR_MODE_BELOW_LEVEL || pureSlopeComparatorMode == ComparatorMode.COMPARATOR_MODE_ABOVE_LEVEL)
                        {
                            error = (valueA <= rounded_min || valueA >= rounded_Max);
                        }

                        string vUnit = " V";

                        if (TriggerLevelsPhysicalUnit)
                        {
                            // With the multiplier only PhysFactor scales the levels; otherwise the
                            // full mapping factor·v + constant applies. vUnit takes the physical
                            // unit text in both cases.
                            if (trig.InputMultiplier)
                            {
                                valueA *= factor;
                                valueB *= factor;
                            }
                            else 
                            {
                                valueA = (valueA * factor) + constant;
                                valueB = (valueB * factor) + constant;
                            }
                            vUnit = unit;
                        }

                        double Spletina = 0;
                        double HystUp = 0;
                        double HystDown = 0;
                        // The two stored levels become the shown level and hysteresis. A positive
                        // slope shows the higher of A and B, a negative slope the lower, and both
                        // slopes their midpoint, each with |A−B| as hysteresis; A 3 and B 2 on a
                        // positive slope give level 3, hysteresis 1. Window modes show A and B as
                        // they are, level modes only A.
                        switch (trig.ComparatorMode)
                        {
                            case ComparatorMode.COMPARATOR_MODE_POS_SLOPE:
                                Spletina = Math.Max(valueA, valueB);
                                HystUp = Math.Abs(valueA - valueB);
                                break;
                            case ComparatorMode.COMPARATOR_MODE_NEG_SLOPE:
                                Spletina = Math.Min(valueA, valueB);
                                HystUp = Math.Abs(valueA - valueB);
                                break;
                            case ComparatorMode.COMPARATOR_MODE_BOTH_SLOPES:
                                Spletina = 0.5 * (valueA + valueB);
                                HystUp = Math.Abs(valueA - valueB);
                                break;
                            case ComparatorMode.COMPARATOR_MODE_WINDOW_IN:
                            case ComparatorMode.COMPARATOR_MODE_WINDOW_OUT:
                                Spletina = valueA;
                                HystUp = valueB;
                                break;
                            case ComparatorMode.COMPARATOR_MODE_BELOW_LEVEL:
                            case ComparatorMode.COMPARATOR_MODE_ABOVE_LEVEL:
                                Spletina = valueA;
                                HystUp = 0;
                                break;
                            default:
                                break;
                        }

                        double HystDown_Temp = 0;
                        double HystUp_Temp = 0;
                        // vUnit switches to the product unit. In physical mode the level and
                        // hysteresis, already scaled by this input's factor, are also scaled by
                        // the partner's factor. Band edges are then derived: a positive slope
                        // spans level−hyst to level, a negative slope level to level+hyst, and
                        // both slopes the midpoint ± half the hysteresis.
                        if (trig.InputMultiplier)
                        {
                            vUnit = GetMultiplierUnit(false);

                            double minProduct, maxProduct;
                            if (TriggerLevelsPhysicalUnit)
                            {                                
                                CalculateMultiplierScale(true, out minProduct, out maxProduct);

                                Input nextInput = Input.Board.Inputs[Input.InputIndex + 2];

                                Spletina *= nextInput.AmplifierSettings.PhysFactor;
                                HystUp *= nextInput.AmplifierSettings.PhysFactor;

                                switch (trig.ComparatorMode)
                                {
                                    case ComparatorMode.COMPARATOR_MODE_POS_SLOPE:
                                        {
                                            HystDown_Temp = Spletina - HystUp;
                                            HystUp_Temp = Spletina;

                                            break;
                                        }
                                    case ComparatorMode.COMPARATOR_MODE_NEG_SLOPE:
                                        {
                                            HystDown_Temp = Spletina + HystUp;
                                            HystUp_Temp = Spletina;

                                            break;
                                        }
                                    case ComparatorMode.COMPARATOR_MODE_BOTH_SLOPES:
                                        {
                                            HystDown_Temp = Spletina + ((double)HystUp / 2);
                                            HystUp_Temp = Spletina - ((double)HystUp / 2);

                                            break;
                                        }
                                }
                            }
                            else 
                            {
                                CalculateMultiplierScale(false, out minProduct, out maxProduct);
                            }

                            // For a multiplier, A and B (scaled by this input's factor only) and
                            // both band edges must lie in the product range. The edges stay 0
                            // unless a physical slope case set them, so in every other case 0 must
                            // also lie in that range.
                            error = (valueA < minProduct || valueA > maxProduct) || (valueB < minProduct || valueB > maxProduct) || (HystDown_Temp < minProduct || HystDown_Temp > maxProduct) || (HystUp_Temp < minProduct || HystUp_Temp > maxProduct);
                        }

                        // Array elements of a struct type are variables, so setting Text and Error
                        // here changes the stored cell itself, not a copy.
                        values[i].Text = Spletina.ToString("g5") + vUnit;
                        values[i].Error = error;
                        i++;

                        values[i].Text = HystUp.ToString("g5") + vUnit;
                        values[i].Error = error;
                        i++;
                    }

                    else if (trig.TriggerMode == TriggerMode.TRIGGER_MODE_SLEW_RATE)
                    {

                        // Slew-rate mode has no level, so column 11 keeps "-" and the hysteresis
                        // goes to column 12.
                        i++;


                        if (TriggerLevelsPhysicalUnit)
                        {
                            double absHyst = ((trig.SlewRateHysteresis / 100d) * max) * factor;
                            if (trig.InputMultiplier)
                            {
                                unit = GetMultiplierUnit(true);

                                double minProduct, maxProduct;
                                CalculateMultiplierScale(true, out minProduct, out maxProduct);                                

                                // With the multiplier the hysteresis is compared with the upper
                                // end of the product range.
                                values[i].Error = (absHyst > maxProduct);

                                values[i].Text = absHyst.ToString("g5") + unit;
                            }
                            else
                            {
                                values[i].Text = absHyst.ToString("g5") + unit;
                                // Error when the hysteresis in volts exceeds half the range: 60 %
                                // of a 10 V range is 6 V, which is over 5 V.
                                values[i].Error = (absHyst / factor > max / 2);
                            }
                        }
                        else
                        {
                            double absHyst = ((trig.SlewRateHysteresis / 100d) * max);
                            // Same half-range rule directly in volts. The unit is appended without
                            // a leading space here, unlike the physical branch.
                            values[i].Error = (absHyst > max / 2);
                            if (!Input.TriggerSettings.InputMultiplier)
                            {
                                values[i].Text = absHyst.ToString("g5") + "V";
                            }
                            else                
                                values[i].Text = absHyst.ToString("g5") + "V•V";
                        }

                        i++;
                    }
                    else
                        i += 2;
                }

                // Every trigger branch leaves i at 13 here, so the input delay and offset
                // correction always land in columns 13 and 14.
                values[i] = IDelay;             
                i++;
                values[i] = OffsetCorr;
                i++;

                // The product range is shown only when the multiplier is on and ShowProduct is
                // set. Otherwise the voltage window is mapped through factor·v + constant: −5 .. 5
                // V with factor 2 and constant 1 gives −9 .. 11. unit may already hold the
                // multiplier unit set in the slew-rate branch.
                if (trig.InputMultiplier && trig.ShowProduct)
                {
                    string multiplierUnit = GetMultiplierUnit(true);

                    double minProduct;
                    double maxProduct;
                    CalculateMultiplierScale(true, out minProduct, out maxProduct);

                    values[i] = String.Format("{0:g4} .. {1:g4} {2}", minProduct, maxProduct, multiplierUnit);
                }
                else
                {
                    values[i] = string.Format("{0:g4} .. {1:g4} {2}", rounded_min * factor + constant, rounded_Max * factor + constant, unit);
                }

                i++;

                // An empty marker name attribute falls back to "M1", and "M2" for the second
                // marker.
                if (Input.GetAttribute("MrkName1") != "")
                {
                    values[i] = Input.GetAttribute("MrkName1");
                }
                else
                {
                    values[i] = "M1";
                }

                i++;

                if (Input.GetAttribute("MrkName2") != "")
                {
                    values[i] = Input.GetAttribute("MrkName2");
                }
                else
                {
                    values[i] = "M2";
                }

                i++;
                values[i] = Input.GetAttribute("ChDescription");
            }
            catch (Exception)
            {
                // A failure while reading settings ends the row early; cells already written stay,
                // and the rest show "-".
                return values;
            }
            return values;
        }

        public override SizeF MeasureCellSize(TableGraphicContext ctx, SizeF size, int index, object value)
        {
            size = base.MeasureCellSize(ctx, size, index, value);
            try
            {
                // Cell 0 holds the connector icon, so its height is raised to the icon's pixel
                // height when the base size is smaller. Any failure leaves the base size.
                if (index == 0)
                {
                    Icon bnc = ResTpcControls.BNCIcon;
                    Size sz = bnc.Size.ToPixels();
                    if (size.Height < sz.Height)
                    {
                        size = new SizeF(size.Width, sz.Height);
                    }
                }
            }
            catch (Exception) { }
            return size;
        }

        public override void PaintBackground(TableGraphicContext ctx, RectangleF bounds, int index)
        {
            base.PaintBackground(ctx, bounds, index);
            Graphics g = ctx.Graphics;
            // Odd-indexed columns get a light gray band painted over the base background.
            if (index % 2 != 0)
            {
                g.FillRectangle(Brushes.LightGray, bounds);
            }
        }

        public override bool PaintCell(TableGraphicContext ctx, RectangleF cellBounds, int index, object value)
        {
            base.PaintCell(ctx, cellBounds, index, value);
            Graphics g = ctx.Graphics;
            try
            {
                if (index == 0)
                {
                    // Simulated inputs use the simulated icons and off inputs the deactivated
                    // variants. The chosen icon is centered in the cell at its pixel size, and
                    // this path returns false.
                    Icon colorIcon = null;
                    if (Input.Info.IsSimulatedInput)
                    {
                        if (Input.AmplifierSettings.InputMode == InputMode.INPUT_MODE_OFF)
                        {
                            colorIcon = ResTpcControls.BNCSimulatedDeac;
                        }
                        else
                        {
                            colorIcon = ResTpcControls.BNCSimulated;
                        }
                    }
                    else if (Input.AmplifierSettings.InputMode == InputMode.INPUT_MODE_OFF)
                    {
                        colorIcon = ResTpcControls.BNCIconDeactivated;
                    }
                    else
                    {
                        colorIcon = ResTpcControls.BNCIcon;
                    }
                        Size sz = colorIcon.Size.ToPixels();
                        RectangleF rect = DrawingHelper.AlignBounds(cellBounds,
                            new Rectangle(0, 0, sz.Width, sz.Height), ContentAlignment.MiddleCenter);
                        Rectangle rectangle = new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);

                        g.DrawIcon(colorIcon, rectangle);
                        return false;    
                }
                else if (index == 1)
                {
                    // The color box is drawn only when input colors are enabled and the engine has
                    // a color for this input. It is drawn hot while OnMouseMove reports the
                    // pointer over it.
                    if (ColorPickerEngine.Instance.EnableInputColor)
                    {
                        Color? color = ColorPickerEngine.Instance.GetColorFromInput(this.Input);
                        if (color != null)
                        {
                            RectangleF bounds = ColorBox;
                            bounds = DrawingHelper.AlignBounds(cellBounds, bounds, ContentAlignment.MiddleCenter);
                            ControlRenderer.RenderColorBox(g, color.Value, Color.Black, bounds, IsOverColorBox ? System.Windows.Forms.VisualStyles.PushButtonState.Hot : System.Windows.Forms.VisualStyles.PushButtonState.Normal);
                        }

                    }
                    return true;
                }
                else
                {
                    if (value is CellValue)
                    {
                        CellValue _value = (CellValue)value;
                        // Error cells get a gold fill and bold red text in the table font. The
                        // temporary font is disposed right after drawing, and the method returns
                        // false for this path.
                        if (_value.Error)
                        {
                            using (Font errFont = new Font(Control.Font.FontFamily, Control.Font.Size, FontStyle.Bold))
                            {
                                g.FillRectangle(Brushes.Gold, cellBounds);
                                DrawingHelper.RenderText(g, _value.Text, errFont, Brushes.Red, cellBounds, ContentAlignment);
                            }
                            return false;
                        }
                    }
                }

            }
            catch (Exception) { }
            return true;
        }

        /// <summary>
        /// Shows the input's name when one is bound; otherwise falls back to the base text.
        /// </summary>
        public override string ToString()
        {
            if (Input != null)
            {
                return Input.Name;
            }
            return base.ToString();
        }

        /// <summary>
        /// One display cell: text plus an error flag that PaintCell uses for highlighting. A
        /// default instance has null Text and Error false, as in the two blank cells CellValues
        /// prepends.
        /// </summary>
        public struct CellValue
        {
            public string _text;
            public bool _error;

            public string Text { get { return _text; } set { _text = value; } }
            public bool Error { get { return _error; } set { _error = value; } }

            public override string ToString()
            {
                return Text;
            }

            /// <summary>
            /// Lets FetchValues assign plain strings such as "-" straight into the array; such
            /// cells never carry an error until Error is set afterwards.
            /// </summary>
            public static implicit operator CellValue(string text)
            {
                return new CellValue() { Text = text, Error = false };
            }
        }
    }
}
