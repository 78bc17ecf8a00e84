/*
 * Provides a WinForms edit control for a rate that can be entered and shown as a frequency in
 * hertz, a period in seconds or a whole divisor of a clock frequency, with ConvertValue
 * translating between the three. A finite ClockFrequency turns on clock mode, where
 * OnValueChanging snaps each value to an integer divisor and CalculateSteppedValue jumps to
 * neighbouring divisors; an infinite clock only keeps values at or above 1e-12. MaxFrequency, the
 * clock and the edit unit feed UpdateUnit, which sets the step, the alternate unit and whether the
 * drop-down list is offered, so it runs again whenever any of them changes. Clicking the list
 * button rebuilds the items from GetSampleRates and formats them with StringOfValue, and typed
 * text is read back by StringToValueAndUnit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Solrilor.Utils;

namespace Solrilor.TransPC.ControlPanel
{
    internal static class BinaryUnit
    {
        /// <summary>
        /// Shared unit built once from PhysicalUnit.BinaryUnit with the symbol "S".
        /// </summary>
        public static readonly PhysicalUnit Unit = PhysicalUnit.BinaryUnit("S");
    }

    public class FrequencyControl : MultiUnitEditControl<FrequencyEditUnit>
    {
        /// <summary>
        /// Positive infinity means there is no clock; any finite value turns on ClockMode and makes
        /// divisor conversions meaningful.
        /// </summary>
        private double _clockFrequency;
        /// <summary>
        /// Positive infinity means there is no cap; OnValueChanging, GetSampleRates and the list
        /// button visibility all compare against it.
        /// </summary>
        private double _maxFrequency;
        /// <summary>
        /// This list is used as the drop-down source only when _ownSampleRateList is set, but
        /// StepUpDown checks its count whatever that flag is.
        /// </summary>
        private List<object> _sampleRateList = new List<object>();
        private bool _ownSampleRateList;
        private FrequencyEditUnitModes _unitModes;


        /// <summary>
        /// Both limits start at infinity before UpdateUnit runs, so a new control has no clock and
        /// no cap, and it shows the list button only if the edit unit is Divisor.
        /// </summary>
        public FrequencyControl()
        {
            UpDownEdit.MaxDropDownItems = 25;
            UpDownEdit.ListButtonClicked += upDownEdit_ListButtonClicked;

            _clockFrequency = double.PositiveInfinity;
            _maxFrequency = double.PositiveInfinity;
            _unitModes = FrequencyEditUnitModes.FrequencyPeriod;
            UpdateUnit();
        }

        public bool OwnSampleRateList
        {
            get { return _ownSampleRateList; }
            set { _ownSampleRateList = value; }
        }

        
        public List<object> SampleRateList
        {
            get { return _sampleRateList; }
        }

        public double ClockFrequency
        {
            get { return _clockFrequency; }
            set { SetClockFrequency(value, EditUnit); }
        }

        public bool ClockMode
        {
            get { return !double.IsInfinity(_clockFrequency) && !double.IsNaN(_clockFrequency); }
        }

        public Func<double, double[]> CustomDivisors { get; set; }

        /// <summary>
        /// keepValueForUnit picks the quantity that survives the clock change. With EditUnit
        /// Divisor at 10, a 1 MHz clock and Frequency kept, the value first becomes 100 kHz, the
        /// clock becomes 2 MHz, and the edit value is rewritten as 2e6 / 1e5 = 20. When the kept
        /// unit is the edit unit, the number in the box stays as it is and only
        /// UpdateConvertedValues is called.
        /// </summary>
        public void SetClockFrequency(double clockFrequency, FrequencyEditUnit keepValueForUnit)
        {
            if (_clockFrequency == clockFrequency)
                return;

            if (keepValueForUnit == EditUnit)
            {
                _clockFrequency = clockFrequency;
                UpdateConvertedValues();
            }
            else
            {
                double value = ConvertValue(EditUnit, keepValueForUnit, EditValue);
                _clockFrequency = clockFrequency;
                EditValue = ConvertValue(keepValueForUnit, EditUnit, value);
            }

            UpdateUnit();
        }

        public double MaxFrequency
        {
            get { return _maxFrequency; }
            set
            {
                if (value == _maxFrequency)
                    return;

                _maxFrequency = value;
                UpdateUnit();
            }
        }

        public FrequencyEditUnitModes UnitModes
        {
            get { return _unitModes; }
            set
            {
                if (value == _unitModes)
                    return;

                _unitModes = value;
                UpdateUnit();
            }
        }

        /// <summary>
        /// Frequency, Period and Divisor all read and write EditValue through ConvertValue from the
        /// current unit; with EditUnit Period and EditValue 0.001, Frequency reads 1000.
        /// </summary>
        public double Frequency
        {
            get { return ConvertValue(EditUnit, FrequencyEditUnit.Frequency, EditValue); }
            set { EditValue = ConvertValue(FrequencyEditUnit.Frequency, EditUnit, value); }
        }

        public double Period
        {
            get { return ConvertValue(EditUnit, FrequencyEditUnit.Period, EditValue); }
            set { EditValue = ConvertValue(FrequencyEditUnit.Period, EditUnit, value); }
        }

        public double Divisor
        {
            get { return ConvertValue(EditUnit, FrequencyEditUnit.Divisor, EditValue); }
            set { EditValue = ConvertValue(FrequencyEditUnit.Divisor, EditUnit, value); }
        }

        public event EventHandler<FrequencyControlValueChangingEventArgs> ValueChanging;

        protected override void OnValueChanging(ref double value, bool byUser)
        {
            // The cap is compared as a frequency, so in period or divisor units the value is
            // converted before the comparison and the capped frequency converted back.
            if (value > 0 && ConvertValue(EditUnit, FrequencyEditUnit.Frequency, value) > _maxFrequency)
                value = ConvertValue(FrequencyEditUnit.Frequency, EditUnit, _maxFrequency);

            // In clock mode a non-positive value is replaced before rounding: in Frequency it
            // becomes clock / 2^32, which is divisor 2^32, and in Period and Divisor it becomes
            // divisor 1.
            if (ClockMode)
            {
                if (value <= 0)
                {
                    switch (EditUnit)
                    {
                        case FrequencyEditUnit.Frequency:
                            value = _clockFrequency / Math.Pow(2, 32);
                            break;
                        case FrequencyEditUnit.Period:
                            value = 1 / _clockFrequency;
                            break;
                        case FrequencyEditUnit.Divisor:
                            value = 1;
                            break;
                    }
                }

                // Rounding to a whole divisor makes the value one the clock can actually produce;
                // with a 10 MHz clock, 3 MHz gives divisor 3.33, which rounds to 3 and comes back
                // as 3.333 MHz.
                double divisor = Math.Round(ConvertValue(EditUnit, FrequencyEditUnit.Divisor, value));
                if (divisor <= 0)
                    divisor = 1;

                value = ConvertValue(FrequencyEditUnit.Divisor, EditUnit, divisor);
            }
            else if (value < 1e-12)
                value = 1e-12;

            // A handler receives the already limited value and the clock, and whatever it leaves
            // in e.EditValue replaces the value.
            if (ValueChanging != null)
            {
                var e = new FrequencyControlValueChangingEventArgs(EditUnit, value, _clockFrequency);
                ValueChanging(this, e);
                value = e.EditValue;
            }
        }

        /// <summary>
        /// Frequency and Divisor get an EditStep of -1; Period gets minus one clock period in clock
        /// mode, and a fixed 1e-9 otherwise. Divisor becomes the alternate unit only in
        /// FrequencyDivisor mode with a clock.
        /// </summary>
        private void UpdateUnit()
        {
            switch (EditUnit)
            {
                case (FrequencyEditUnit.Frequency):
                    EditStep = -1;
                    if (_unitModes == FrequencyEditUnitModes.FrequencyDivisor && ClockMode)
                        AlternateUnit = FrequencyEditUnit.Divisor;
                    else
                        AlternateUnit = FrequencyEditUnit.Period;
                    break;

                case (FrequencyEditUnit.Period):
                    EditStep = ClockMode ? (-1/_clockFrequency) : 1e-9;
                    AlternateUnit = FrequencyEditUnit.Frequency;
                    break;

                case (FrequencyEditUnit.Divisor):
                    EditStep = -1;
                    AlternateUnit = FrequencyEditUnit.Frequency;
                    break;
            }

            // The list has content only when a clock, a finite cap or the divisor presets bound
            // it, so in those cases alone the button is shown and the list enabled.
            UpDownEdit.VisibleListButton = ClockMode ||
                !double.IsInfinity(_maxFrequency) || EditUnit == FrequencyEditUnit.Divisor;
            UpDownEdit.EnabledList = UpDownEdit.VisibleListButton;
        }

        /// <summary>
        /// An owned list is returned as the same instance. Otherwise each rate starting from 1 Hz
        /// is doubled and passed through AuxMath.RoundGeometric with steps 1, 2, 5 and 10. This
        /// stops above the cap or, with a clock, at one tenth of it, and then clock / 10 up to
        /// clock / 1 are added. With a 1 MHz clock the list ends 100 kHz, 111.1 kHz, 125 kHz and so
        /// on up to 1 MHz, in ascending order.
        /// </summary>
        private List<object> GetSampleRates()
        {
            if (OwnSampleRateList)
                return SampleRateList;

            var list = new List<object>();

            double sampleRate = 1;
            while (sampleRate <= 1e12)
            {
                if (sampleRate > _maxFrequency || (ClockMode && sampleRate >= _clockFrequency / 10))
                    break;

                list.Add(sampleRate);
                sampleRate = AuxMath.RoundGeometric(sampleRate * 2, 1, 2, 5, 10);
            }

            if (ClockMode)
            {
                for (int divisor = 10; divisor > 0; divisor--)
                {
                    if (_clockFrequency / divisor > _maxFrequency)
                        break;

                    list.Add(_clockFrequency / divisor);
                }
            }

            return list;

        }

        /// <summary>
        /// The items are rebuilt on every click, so changes to the clock, the cap or the unit show
        /// up. The entry whose text matches the current text is then selected.
        /// </summary>
        private void upDownEdit_ListButtonClicked(object sender, EventArgs e)
        {
            if (OwnSampleRateList)
                return;

            UpDownEdit.Items.Clear();
            UpdateUpDownEdit(GetSampleRates());
            
            SetSelectedIndex();
        }

        /// <summary>
        /// The list is reversed in place for Frequency, which changes the caller's list and puts
        /// the highest rate first. Period keeps the ascending order, which puts the longest period
        /// first. String entries are copied as they are, and entries of other types are skipped.
        /// </summary>
        protected void UpdateUpDownEdit(List<object> sampleRates)
        {
            UpDownEdit.SuspendLayout();
            try
            {
                if (EditUnit == FrequencyEditUnit.Frequency)
                {
                    sampleRates.Reverse();
                    foreach (object o  in sampleRates)
                    {
                        if (o is double)
                        {
                            var value = (double) o;
                            UpDownEdit.Items.Add(StringOfValue(EditUnit, value));
                        }
                        else if (o is string)
                        {
                            UpDownEdit.Items.Add(o.ToString());
                        }
                    }
                }
                else if (EditUnit == FrequencyEditUnit.Period)
                {
                    foreach (object o in sampleRates)
                    {
                        if (o is double)
                        {
                            var value = (double) o;
                            UpDownEdit.Items.Add(StringOfValue(EditUnit, 1/value));
                        }
                        else if (o is string)
                        {
                            UpDownEdit.Items.Add(o.ToString());
                        }
                    }

                }
                else if (EditUnit == FrequencyEditUnit.Divisor && !OwnSampleRateList)
                {
                    // The divisor list ignores sampleRates and uses CustomDivisors for the current
                    // clock, or else the fixed powers of ten.
                    double[] divisors;
                    if (CustomDivisors != null)
                        divisors = CustomDivisors(ClockFrequency);
                    else
                        divisors = new [] { 100000.0, 10000.0, 1000.0, 100.0, 10.0 };
                    foreach (var value in divisors)
                        UpDownEdit.Items.Add(StringOfValue(EditUnit, value));
                }
            }
            finally
            {
                // ResumeLayout is in finally so layout is resumed even if formatting or a custom
                // divisor callback throws.
                UpDownEdit.ResumeLayout();
            }
        }

        /// <summary>
        /// The match is on exact text, so the current text must be in StringOfValue's format; when
        /// nothing matches, the selection is left as it was.
        /// </summary>
        private void SetSelectedIndex()
        {
            var indx = UpDownEdit.Items.IndexOf(UpDownEdit.Text);
            if (indx >= 0)
                UpDownEdit.SelectedIndex = indx;
        }

        /// <summary>
        /// A non-empty SampleRateList sends stepping to GetUpDownValue instead of the base
        /// calculation.
        /// </summary>
        protected override void StepUpDown(int sign)
        {
            if (SampleRateList != null && SampleRateList.Count > 0)
                SetEditValue(GetUpDownValue(sign), false, true);
            else
                base.StepUpDown(sign);
        }

        /// <summary>
        /// Returns -1 unless a derived class overrides it.
        /// </summary>
        protected virtual double GetUpDownValue(int sign)
        {
            return -1;
        }

        /// <summary>
        /// In clock mode the base step is converted to a frequency and compared with the frequency
        /// at the neighbouring divisor, so a small step still moves to another divisor. The sign is
        /// flipped for Period and Divisor because raising either one lowers the frequency. Going up
        /// uses 1 Hz under clock / (d - 1): with a 1 MHz clock and divisor 4, that is 333332.33 Hz,
        /// which rounds to divisor 3. Divisor 1 has no higher neighbour, so the base step is kept.
        /// </summary>
        protected override double CalculateSteppedValue(int sign)
        {
            if (ClockMode)
            {
                double i0frequency = ConvertValue(EditUnit, FrequencyEditUnit.Frequency, base.CalculateSteppedValue(sign));
                double i0divisor = Divisor;
                if (EditUnit != FrequencyEditUnit.Frequency)
                    sign = -sign;

                if (sign > 0)
                {
                    // increment
                    double i1divisor = i0divisor - 1;
                    if (i1divisor > 0)
                    {
                        var i1frequency = _clockFrequency / i1divisor - 1;
                        if (i1frequency > i0frequency)
                            i0frequency = i1frequency;
                    }
                }
                else
                {
                    //decrement
                    double i1divisor = i0divisor + 1;
                    var i1frequency = _clockFrequency / i1divisor;
                    if (i1frequency < i0frequency)
                        i0frequency = i1frequency;
                }

                return ConvertValue(FrequencyEditUnit.Frequency, EditUnit, i0frequency);
            }
            return base.CalculateSteppedValue(sign);
        }

        /// <summary>
        /// The step, the alternate unit and the list button depend on the unit, so they are
        /// recomputed after the base reacts.
        /// </summary>
        protected override void OnEditUnitChanged()
        {
            base.OnEditUnitChanged();
            UpdateUnit();
        }

        /// <summary>
        /// NaN and infinity give an empty string, as happens for a divisor without a clock.
        /// Divisors are rounded and prefixed with "÷ ", a form StringToValueAndUnit reads back.
        /// </summary>
        protected override string StringOfValue(FrequencyEditUnit unit, double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return string.Empty;

            switch (unit)
            {
                case FrequencyEditUnit.Frequency:
                    return PhysicalUnit.Hertz.NumberToString(value, "g5", CultureInfo.CurrentCulture);
                case FrequencyEditUnit.Period:
                    return PhysicalUnit.Seconds.NumberToString(value, "g5", CultureInfo.CurrentCulture);
                case FrequencyEditUnit.Divisor:
                    return "÷ " + Math.Round(value).ToString(CultureInfo.CurrentCulture);
                default:
                    throw new ArgumentOutOfRangeException("unit");
            }
        }

        /// <summary>
        /// Frequency and period are reciprocals, and divisor = clock / frequency = clock × period;
        /// a 48 kHz clock gives divisor 4 for both 12 kHz and 1/12000 s. With an infinite clock,
        /// any conversion to a divisor gives infinity and a divisor converts to frequency infinity
        /// or period 0.
        /// </summary>
        protected override double ConvertValue(FrequencyEditUnit fromUnit, FrequencyEditUnit toUnit, double value)
        {
            switch (fromUnit)
            {
                case FrequencyEditUnit.Frequency:
                    switch (toUnit)
                    {
                        case FrequencyEditUnit.Frequency:
                            return value;
                        case FrequencyEditUnit.Period:
                            return 1/value;
                        case FrequencyEditUnit.Divisor:
                            return _clockFrequency/value;
                    }
                    break;
                case FrequencyEditUnit.Period:
                    switch (toUnit)
                    {
                        case FrequencyEditUnit.Frequency:
                            return 1/value;
                        case FrequencyEditUnit.Period:
                            return value;
                        case FrequencyEditUnit.Divisor:
                            return _clockFrequency*value;
                    }
                    break;
                case FrequencyEditUnit.Divisor:
                    switch (toUnit)
                    {
                        case FrequencyEditUnit.Frequency:
                            return _clockFrequency/value;
                        case FrequencyEditUnit.Period:
                            return value/_clockFrequency;
                        case FrequencyEditUnit.Divisor:
                            return value;
                    }
                    break;
            }

            // Reached only for a value outside the three units.
            throw new ArgumentOutOfRangeException("fromUnit or toUnit");
        }

        /// <summary>
        /// "hz" is checked first and without regard to case; the "s" and "x" suffixes are
        /// case-sensitive. "4x", "/4" and "÷ 4" all read as divisor 4, and text with no marker is
        /// read in the current edit unit. Hertz and second strings go to PhysicalUnit.TryParse with
        /// their suffix still on.
        /// </summary>
        protected override bool StringToValueAndUnit(string str, out double value, out FrequencyEditUnit unit)
        {
            unit = EditUnit;
            if (str.ToLowerInvariant().EndsWith("hz"))
                unit = FrequencyEditUnit.Frequency;
            else if (str.EndsWith("s"))
                unit = FrequencyEditUnit.Period;
            else if (str.EndsWith("x"))
            {
                unit = FrequencyEditUnit.Divisor;
                str = str.Substring(0, str.Length - 1);
            }
            else if (str.StartsWith("/") || str.StartsWith("÷"))
            {
                unit = FrequencyEditUnit.Divisor;
                str = str.Substring(1);
            }

            switch (unit)
            {
                case FrequencyEditUnit.Frequency:
                    return PhysicalUnit.Hertz.TryParse(str, out value, CultureInfo.CurrentCulture);
                case FrequencyEditUnit.Period:
                    return PhysicalUnit.Seconds.TryParse(str, out value, CultureInfo.CurrentCulture);
                case FrequencyEditUnit.Divisor:
                    return double.TryParse(str, out value);
                default:
                    throw new ArgumentOutOfRangeException("unit");
            }
        }
    }
}
