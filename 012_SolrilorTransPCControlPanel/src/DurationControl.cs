/*
 * Edits a duration that can be shown and entered as a sample count, as a time in seconds or as a
 * percentage, using the hooks of its multi-unit edit base. All conversions go through
 * ConvertValue: samples and time are related by SamplingFrequency, and percent is related to
 * samples by OneHundredPercentSamples or, when that is null, by MaxSamples. The minimum and
 * maximum are each stored with the unit they were set in and are converted to the current edit
 * unit on every use. UpdateMinMaxStep re-clips the value and picks the step after any change of
 * range, mode or unit, and UpdateItems rebuilds the drop-down list. The ValueChanging event lets a
 * handler correct a pending value, reading and writing it in samples or seconds.
 */
using Solrilor.Controls;
using Solrilor.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Solrilor.TransPC.ControlPanel
{
  public class DurationControl : MultiUnitEditControl<DurationEditUnit>
  {
    public DurationControl()
      : base()
    {
      // Room for the up to 1000 entries that UpdateItems may produce, shown 25 at a time.
      this.UpDownEdit.MaxDropDownItems = 25;
      this.UpDownEdit.ListButtonClicked += UpDownEdit_ListButtonClicked;

      // Fields are set directly rather than through the properties, so UpdateMinMaxStep runs once
      // at the end. With a frequency of 1.0, samples and seconds are numerically equal.
      this.samplingFrequency = 1.0;
      this.unitModes = DurationEditUnitModes.SamplesAndTime;
      this.rangeMode = DurationEditRangeMode.Geometric;
      this.checkMinMax = true;
      this.minValue = 0.0;
      // An infinite maximum means no upper limit. UpdateMinMaxStep then hides the list button, and
      // UpdateItems leaves the list empty.
      this.maxValue = double.PositiveInfinity;
      this.maxUnit = minUnit = DurationEditUnit.Samples;
      UpdateMinMaxStep();
    }

    internal static readonly PhysicalUnit PhysicalUnitSamples =
      PhysicalUnit.SIUnit("S", 1.0, 1.0e15);

    internal static string SampleString(double samples)
    {
      // Formats a sample count with six significant digits through the samples unit.
      return DurationControl.PhysicalUnitSamples.NumberToString(samples, "g6");
    }

    /// <summary>
    /// Convert a time value into a short string representation.
    /// </summary>
    /// <param name="value">The time value to convert in seconds.</param>
    /// <returns>the shortened representation of the time, incl. a unit.</returns>
    public static string TimeString(double value)
    {
      TimeFormator t = new TimeFormator();
      string unit = ""; 
      // TimeFormator returns the number and its unit separately; this overload joins them.
      string ret = t.FormatTime(value, out unit);
      return ret + unit;
    }

    /// <summary>
    /// Convert a time value into a short string representation.
    /// Also provides the unit of the time.
    /// </summary>
    /// <param name="value">The time value to convert in seconds.</param>
    /// <param name="unit"> out the unit</param>
    /// <returns>the shortened representation of the time without a joined unit.</returns>
    public static string TimeString(double value, out string unit)
    {
      TimeFormator t = new TimeFormator();
      return t.FormatTime(value, out unit);
    }  
    /// <summary>
    /// Ein StringTime konvertieren
    /// </summary>
    /// <param name="stringTimeToConvert">String im gewünschten Format</param>
    /// <returns>String in Sekunden</returns>
    internal static string ConvertTimeStringToSeconds(string stringTimeToConvert)
    {
      TimeFormator t = new TimeFormator();
      return t.ConvertTimeStringToSeconds(stringTimeToConvert);
    }

    internal static string PercentString(double percent)
    {
      // Five significant digits with a spaced percent sign, for example 12.5 gives "12.5 %".
      // StringToValueAndUnit strips only the "%", and double.TryParse accepts the remaining
      // trailing space.
      return percent.ToString("g5") + " %";
    }

    private double samplingFrequency;
    /// <summary>
    /// Sampling frequency of the signal. 1.0 means 1 Samples per Second.
    /// </summary>
    [DefaultValue(1.0),
    Browsable(true),
    RefreshProperties(RefreshProperties.Repaint),
    Localizable(false)]
    public double SamplingFrequency
    {
      get
      {
        return this.samplingFrequency;
      }
      set
      {
        SetSamplingFrequency(value, this.EditUnit);
      }
    }

    /// <summary>
    /// Set the sampling frequency and keep the value in a defined edit unit constant.
    /// </summary>
    /// <param name="samplingFrequency"></param>
    /// <param name="keepValueForUnit">The edit unit to keep constant.</param>
    public void SetSamplingFrequency(double samplingFrequency, DurationEditUnit keepValueForUnit)
    {
      // An unchanged frequency does nothing. When the kept unit is the edit unit, EditValue stays
      // as it is and only UpdateConvertedValues runs.
      if (this.samplingFrequency == samplingFrequency)
        return;
      if (keepValueForUnit == this.EditUnit)
      {
        // the edit value stays constant
        this.samplingFrequency = samplingFrequency;
        UpdateConvertedValues();
        return;
      }
      switch (keepValueForUnit)
      {
        // The kept quantity is read under the old frequency and written back under the new one,
        // which recomputes EditValue. For example, 2 s at 100 Hz is 200 samples; switching to 200
        // Hz while keeping Samples makes the edit value 200 / 200 = 1 s.
        case DurationEditUnit.Samples:
          {
            double samples = this.Samples;
            this.samplingFrequency = samplingFrequency;
            this.Samples = samples;
            return;
          }
        case DurationEditUnit.Time:
        default:
          {
            double time = this.Time;
            this.samplingFrequency = samplingFrequency;
            this.Time = time;
            return;
          }
      }
    }

    [Browsable(true), DefaultValue("")]
    public string MinText
    {
      get
      {
        return UpDownEdit.MinText;
      }
      set
      {
        UpDownEdit.MinText = value;
      }
    }

    private Double? oneHundredPercentSamples = null;
    /// <summary>
    /// Number of samples that corresponds to 100 Percent.
    /// If not set (null) Number of samples that corresponds to MaxValue is used.
    /// </summary>
    [DefaultValue(null),
    Browsable(true),
    RefreshProperties(RefreshProperties.Repaint),
    Localizable(false)]
    public double? OneHundredPercentSamples
    {
      get
      {
        return this.oneHundredPercentSamples;
      }
      set
      {
        // Percent conversions depend on this value, so the step, the clipping and the converted
        // displays are all recomputed.
        this.oneHundredPercentSamples = value;
        UpdateMinMaxStep();
        UpdateConvertedValues();
      }
    }


    private DurationEditUnitModes unitModes;

    /// <summary>
    /// Which of the three duration units (Samples, Duration, Percent)
    /// are available as unit for display and entering.
    /// </summary>
    [DefaultValue(DurationEditUnitModes.SamplesAndTime),
    Browsable(true),
    RefreshProperties(RefreshProperties.Repaint),
    Localizable(false),
    Category("Behavior")]
    public DurationEditUnitModes UnitModes
    {
      get
      {
        return this.unitModes;
      }
      set
      {
        // Only stored; takes effect on the next unit swap or the next parsed input.
        this.unitModes = value;
      }
    }

    private DurationEditRangeMode rangeMode;

    /// <summary>
    /// Which way to judge the conditions for MinValue and MaxValue
    /// to determine the step size.
    /// </summary>
    [DefaultValue(DurationEditRangeMode.Geometric),
    Browsable(true),
    RefreshProperties(RefreshProperties.None),
    Localizable(false),
    Category("Behavior")]
    public DurationEditRangeMode RangeMode
    {
      get
      {
        return this.rangeMode;
      }
      set
      {
        this.rangeMode = value;
        UpdateMinMaxStep();
      }
    }

    private bool checkMinMax;

    /// <summary>
    /// Whether to limit the valid value to the
    /// range [MinDuration, MaxDuratuion].
    /// </summary>
    [DefaultValue(true),
    Browsable(true),
    RefreshProperties(RefreshProperties.None),
    Localizable(false),
    Category("Behavior")]
    public bool CheckMinMax
    {
      get
      {
        return this.checkMinMax;
      }
      set
      {
        if (this.checkMinMax == value)
          return;
        // Recomputing clips the current value at once when the check is switched on.
        this.checkMinMax = value;
        UpdateMinMaxStep();
      }
    }

    DurationEditUnit minUnit;
    double minValue;
    [Browsable(false)]
    public double MinSamples
    {
      get
      {
        // The minimum is converted from whichever unit it was last set in, so a minimum set in
        // time gives a different sample count after the frequency changes.
        return ConvertValue(minUnit, DurationEditUnit.Samples, this.minValue);
      }
      set
      {
        if (this.minValue == value)
          return;
        // Also rebuilds the drop-down list; the time setters below only recompute the step and
        // clipping.
        this.minUnit = DurationEditUnit.Samples;
        this.minValue = value;
        UpdateMinMaxStep();
        UpdateItems();
      }
    }

    DurationEditUnit maxUnit;
    double maxValue;
    [Browsable(false)]
    public double MaxSamples
    {
      get
      {
        return ConvertValue(maxUnit, DurationEditUnit.Samples, this.maxValue);
      }
      set
      {
        if (this.maxValue == value)
          return;
        this.maxUnit = DurationEditUnit.Samples;
        this.maxValue = value;
        UpdateMinMaxStep();
        UpdateItems();
      }
    }

    private double? minSamplesChoose;
    /// <summary>
    /// Defines a minimum number of samples that displayed in the drop down list.
    /// If not set (null), the MinValue is used.
    /// </summary>
    public double? MinSamplesChoose
    {
      get { return minSamplesChoose; }
      set { minSamplesChoose = value; }
    }

    private double? maxSamplesChoose;
    /// <summary>
    /// Defines a maximum number of samples that displayed in the drop down list.
    /// If not set (null), the MaxValue is used.
    /// </summary>
    public double? MaxSamplesChoose
    {
      get { return maxSamplesChoose; }
      set { maxSamplesChoose = value; }
    }

    [Browsable(false)]
    public double MinTime
    {
      get
      {
        return ConvertValue(minUnit, DurationEditUnit.Time, this.minValue);
      }
      set
      {
        this.minUnit = DurationEditUnit.Time;
        this.minValue = value;
        UpdateMinMaxStep();
      }
    }
    [Browsable(false)]
    public double MaxTime
    {
      get
      {
        return ConvertValue(maxUnit, DurationEditUnit.Time, this.maxValue);
      }
      set
      {
        this.maxUnit = DurationEditUnit.Time;
        this.maxValue = value;
        UpdateMinMaxStep();
      }
    }

    [DefaultValue(double.NaN),
    Browsable(true),
    RefreshProperties(RefreshProperties.Repaint),
    Localizable(false)]
    public double Samples
    {
      get
      {
        // Samples, Time and Percent all read and write the one EditValue through ConvertValue. For
        // example, with EditUnit Time at 48000 Hz, setting Samples to 96000 stores 2.
        return ConvertValue(EditUnit, DurationEditUnit.Samples, EditValue);
      }
      set
      {
        EditValue = ConvertValue(DurationEditUnit.Samples, EditUnit, value);
      }
    }

    [DefaultValue(double.NaN),
    Browsable(true),
    RefreshProperties(RefreshProperties.Repaint),
    Localizable(false)]
    public double Time
    {
      get
      {
        return ConvertValue(EditUnit, DurationEditUnit.Time, EditValue);
      }
      set
      {
        EditValue = ConvertValue(DurationEditUnit.Time, EditUnit, value);
      }
    }

    [DefaultValue(double.NaN),
    Browsable(true),
    RefreshProperties(RefreshProperties.Repaint),
    Localizable(false)]
    public double Percent
    {
      get
      {
        return ConvertValue(EditUnit, DurationEditUnit.Percent, EditValue);
      }
      set
      {
        EditValue = ConvertValue(DurationEditUnit.Percent, EditUnit, value);
      }
    }

    private void ClipToMinMax(ref double value)
    {
      // Limits are compared in the edit unit. A NaN value fails both comparisons and is left
      // unchanged.
      if (CheckMinMax)
      {
        if (value < ConvertValue(minUnit, EditUnit, minValue))
          value = ConvertValue(minUnit, EditUnit, minValue);
        else if (value > ConvertValue(maxUnit, EditUnit, maxValue))
          value = ConvertValue(maxUnit, EditUnit, maxValue);
      }
    }

    private void UpdateMinMaxStep()
    {
      // Re-clips first, so a narrowed range applies to the current value immediately.
      double v = this.EditValue;
      ClipToMinMax(ref v);
      this.EditValue = v;

      // In geometric mode or without an upper limit, the step is a negative value whose size is
      // one sample in the edit unit, for example -1/48000 s at 48 kHz. Percent gets a fixed 1.0.
      if ((this.rangeMode == DurationEditRangeMode.Geometric) ||
        double.IsInfinity(this.maxValue))
      {
        switch (this.EditUnit)
        {
          case DurationEditUnit.Samples:
            this.EditStep = -1.0;
            break;
          case DurationEditUnit.Time:
            this.EditStep = -1.0 / this.samplingFrequency;
            break;
          case DurationEditUnit.Percent:
            this.EditStep = 1.0;
            break;
          default:
            throw new NotSupportedException("Unit not implemented");
        }
      }
      else
      {
        // In the other case the step is a twentieth of the maximum in the edit unit: a maximum of
        // 10 s gives 0.5 s steps.
        this.EditStep = ConvertValue(maxUnit, EditUnit, this.maxValue) / 20.0;
      }
      // The list is offered only when a finite maximum bounds it.
      UpDownEdit.VisibleListButton = UpDownEdit.EnabledList = !double.IsInfinity(this.maxValue);
    }

    /// <summary>
    /// Occurs when the editing value is going to change.
    /// Provide an event handler to this event to change the new value
    /// of the underlying resource in response to this event.
    /// </summary>
    public event EventHandler<DurationControlValueChangingEventArgs> ValueChanging;

    protected override void OnValueChanging(ref double value, bool byUser)
    {
      // Programmatic changes made while limit checking is off skip both the clipping and the
      // ValueChanging event.
      if (!checkMinMax && !byUser)
        return;
      ClipToMinMax(ref value);
      if (ValueChanging != null)
      {
        DurationControlValueChangingEventArgs e = new DurationControlValueChangingEventArgs();
        e.samplingFrequency = this.samplingFrequency;
        e.editValue = value;
        e.editUnit = this.EditUnit;
        // Uses the same 100% fallback as ConvertValue, so the handler's conversions match the
        // control's.
        e.oneHundredPercentSamples = this.oneHundredPercentSamples ?? MaxSamples;
        ValueChanging(this, e);
        // A handler may overwrite editValue, either directly or through Samples or Duration; that
        // value replaces the pending one.
        value = e.editValue; // the corrected value by eventhandler
      }
    }

    protected override void OnEditUnitChanged()
    {
      base.OnEditUnitChanged();
      // EditStep depends on the unit, so it is recomputed after the base has switched units.
      UpdateMinMaxStep();
    }

    protected override void OnSwapUnits()
    {
      // Cycles Samples → Time → Percent → Samples, skipping units not allowed for display, and
      // sets AlternateUnit to the unit after the new one, or to the old one. For example, with
      // only samples and time displayable, Samples becomes Time with alternate Samples, and Time
      // becomes Samples with alternate Time. If no other unit is allowed, nothing changes.
      bool allowSamples = (unitModes & DurationEditUnitModes.DisplaySamples) != 0;
      bool allowTime = (unitModes & DurationEditUnitModes.DisplayTime) != 0;
      bool allowPercent = (unitModes & DurationEditUnitModes.DisplayPercent) != 0;
      switch (EditUnit)
      {
        case DurationEditUnit.Samples:
          if (allowTime)
          {
            EditUnit = DurationEditUnit.Time;
            AlternateUnit = (allowPercent) ?
              DurationEditUnit.Percent : DurationEditUnit.Samples;
          }
          else if (allowPercent)
          {
            EditUnit = DurationEditUnit.Percent;
            AlternateUnit = DurationEditUnit.Samples;
          }
          break;
        case DurationEditUnit.Time:
          if (allowPercent)
          {
            EditUnit = DurationEditUnit.Percent;
            AlternateUnit = (allowSamples) ?
              DurationEditUnit.Samples : DurationEditUnit.Time;
          }
          else if (allowSamples)
          {
            EditUnit = DurationEditUnit.Samples;
            AlternateUnit = DurationEditUnit.Time;
          }
          break;
        case DurationEditUnit.Percent:
          if (allowSamples)
          {
            EditUnit = DurationEditUnit.Samples;
            AlternateUnit = (allowTime) ?
              DurationEditUnit.Time : DurationEditUnit.Percent;
          }
          else if (allowTime)
          {
            EditUnit = DurationEditUnit.Time;
            AlternateUnit = DurationEditUnit.Percent;
          }
          break;
        default:
          throw new NotSupportedException("Unit not implemented");
      }
    }

    protected override string StringOfValue(DurationEditUnit unit, double value)
    {
      switch (unit)
      {
        case DurationEditUnit.Samples:
          return SampleString(value);
        case DurationEditUnit.Time:
          return TimeString(value);
        case DurationEditUnit.Percent:
          return PercentString(value);
        default:
          throw new NotSupportedException("Unit not implemented");
      }
    }

    protected override double ConvertValue(DurationEditUnit fromUnit, DurationEditUnit toUnit, double value)
    {
      switch (fromUnit)
      {
        case DurationEditUnit.Samples:
          switch (toUnit)
          {
            case DurationEditUnit.Samples:
              return value;
            case DurationEditUnit.Time:
              return value / samplingFrequency;
            case DurationEditUnit.Percent:
              // With OneHundredPercentSamples null and the default infinite maximum, any finite
              // sample count maps to 0 %. MaxSamples itself converts only from Samples or Time,
              // which are the only units the setters assign to maxUnit, so this fallback does not
              // recurse.
              return (100.0 * value) / (oneHundredPercentSamples ?? MaxSamples);
            default:
              throw new NotSupportedException("Unit not implemented");
          }
        case DurationEditUnit.Time:
          switch (toUnit)
          {
            case DurationEditUnit.Samples:
              return value * samplingFrequency;
            case DurationEditUnit.Time:
              return value;
            case DurationEditUnit.Percent:
              // Time-to-percent goes through samples, so it uses the same 100% reference.
              return (100.0 * value * samplingFrequency) / (oneHundredPercentSamples ?? MaxSamples);
            default:
              throw new NotSupportedException("Unit not implemented");
          }
        case DurationEditUnit.Percent:
          switch (toUnit)
          {
            case DurationEditUnit.Samples:
              return value * (oneHundredPercentSamples ?? MaxSamples) / 100.0;
            case DurationEditUnit.Time:
              return value * (oneHundredPercentSamples ?? MaxSamples) / 100.0 / samplingFrequency;
            case DurationEditUnit.Percent:
              return value;
            default:
              throw new NotSupportedException("Unit not implemented");
          }
        default:
          throw new NotSupportedException("Unit not implemented");
      }
    }

    protected override bool StringToValueAndUnit(string str, out double value, out DurationEditUnit unit)
    {
      // Text without a recognised suffix is parsed in the current edit unit.
      unit = this.EditUnit;
      bool mustSwitch = false;
      // Endings d, D and h are always rewritten to seconds; the && applies only to the H case,
      // which is rewritten only when EnterTime is set. The result then goes through the "s" test
      // below.
      if (str.EndsWith("d") || str.EndsWith("D") || str.EndsWith("h") ||
        (str.EndsWith("H") &&
        ((unitModes & DurationEditUnitModes.EnterTime) != 0)))
      {
        str = ConvertTimeStringToSeconds(str);
      }

      // The "s" test is case-sensitive, while "smp" is matched case-insensitively. For these two
      // suffixes the text keeps its suffix and goes to the unit's TryParse. Only the percent sign
      // is stripped here.
      if (str.EndsWith("s") && ((unitModes & DurationEditUnitModes.EnterTime) != 0))
      {
        unit = DurationEditUnit.Time;
        // mustSwitch marks a unit that may be entered but not displayed. A successful parse is
        // then converted into the edit unit; for example, "50%" typed while percent is not
        // displayable becomes the equivalent value in the edit unit.
        mustSwitch = (unitModes & DurationEditUnitModes.DisplayTime) == 0;
      }
      else if (str.ToLowerInvariant().EndsWith("smp") && ((unitModes & DurationEditUnitModes.EnterSamples) != 0))
      {
        unit = DurationEditUnit.Samples;
        mustSwitch = (unitModes & DurationEditUnitModes.DisplaySamples) == 0;
      }
      else if (str.EndsWith("%") && ((unitModes & DurationEditUnitModes.EnterPercent) != 0))
      {
        unit = DurationEditUnit.Percent;
        mustSwitch = (unitModes & DurationEditUnitModes.DisplayPercent) == 0;
        str = str.Substring(0, str.Length - 1);
      }
      bool ret = false;
      switch (unit)
      {
        case DurationEditUnit.Samples:
          ret = PhysicalUnitSamples.TryParse(
            str, out value, System.Globalization.CultureInfo.CurrentCulture);
          break;
        case DurationEditUnit.Time:
          ret = Solrilor.Utils.PhysicalUnit.Seconds.TryParse(
            str, out value, System.Globalization.CultureInfo.CurrentCulture);
          break;
        case DurationEditUnit.Percent:
          ret = double.TryParse(str, out value);
          break;
        default:
          throw new ArgumentOutOfRangeException("unit");
      }
      if (ret && mustSwitch)
      {
        value = ConvertValue(unit, EditUnit, value);
        unit = EditUnit;
      }
      return ret;
    }

    /// <summary>
    /// Fills the drop down list with values between the minimum and maximum.
    /// </summary>
    protected void UpdateItems()
    {
      // Auto-sizing is suspended while the items change and is always restored in finally.
      this.UpDownEdit.SuspendAutoSize = true;
      try
      {
        this.UpDownEdit.Items.Clear();
        if (double.IsInfinity(this.maxValue))
          return;
        List<double> list = new List<double>();
        // Limits converted to the edit unit, then narrowed by the choose bounds, which are given
        // in samples. An inverted pair collapses to the minimum.
        double minValue = ConvertValue(this.minUnit, EditUnit, this.minValue);
        double maxValue = ConvertValue(this.maxUnit, EditUnit, this.maxValue);

        // consider maxSamplestoChoose and minSamplesToChoose for find minValue and maxValue if set
        if (this.minSamplesChoose != null)
        {
          double minSamplesInEditUnit = this.ConvertValue(DurationEditUnit.Samples, this.EditUnit,
            (double)this.minSamplesChoose);
          if (minValue < minSamplesInEditUnit)
            minValue = minSamplesInEditUnit;
        }
        if (this.maxSamplesChoose != null)
        {
          double maxSamplesInEditUnit = this.ConvertValue(DurationEditUnit.Samples, this.EditUnit,
            (double)this.maxSamplesChoose);
          if (maxValue > maxSamplesInEditUnit)
            maxValue = maxSamplesInEditUnit;
        }
        if (maxValue < minValue)
          maxValue = minValue;
        if (this.EditUnit == DurationEditUnit.Percent)
        {
          list.Add(minValue);
          // Percent uses steps of 5, or 10 when an explicit 100% reference is set and the span
          // exceeds 105. The minimum, the multiples strictly between the limits and the maximum
          // are listed: 0 to 100 gives 0, 5, …, 95, 100.
          double step = 5;
          if (oneHundredPercentSamples != null && maxValue - minValue > 100 + step)
            step = 10;
          double i = step * Math.Floor(minValue / step);
          while (i < maxValue)
          {
            if (i > minValue)
              list.Add(i);
            i += step;
          }
          list.Add(maxValue);
        }
        else
        {
          // The length of one sample in the edit unit: 1 for Samples, 1/frequency for Time.
          double samplesInEditUnit = this.ConvertValue(DurationEditUnit.Samples, this.EditUnit, 1);

          if (this.rangeMode == DurationEditRangeMode.Geometric)
          {
            // Zero is listed, and the search start is raised to one sample so that the decade
            // search below begins at a positive number.
            if (minValue <= 0)
            {
              list.Add(0);
              minValue = Math.Max(minValue, samplesInEditUnit);
            }
            double geom = 1;
            // geom becomes the power of ten at or below the minimum. For example, a minimum of
            // 0.001 s gives geom 1, then 0.1, 0.01 and finally 0.001.
            while (10 * geom < minValue)
              geom *= 10;
            while (geom > minValue)
              geom /= 10;
            double d = geom;
            // Adds 1, 2 and 5 times each decade inside [min, max) and stops once the next decade
            // would pass the maximum.
            for (; ; )
            {
              if (1 * geom >= minValue && 1 * geom < maxValue)
              {
                d = 1 * geom;
                list.Add(d);
              }
              if (2 * geom >= minValue && 2 * geom < maxValue)
              {
                d = 2 * geom;
                list.Add(d);
              }
              if (5 * geom >= minValue && 5 * geom < maxValue)
              {
                d = 5 * geom;
                list.Add(d);
              }
              if (10 * geom > maxValue)
                break;
              geom *= 10;
            }
            // Adds the maximum, rounded down to a tenth of the last decade, if it lies above the
            // last listed value. For 0 to 3700 samples this gives 0, 1, 2, 5, …, 1000, 2000 and
            // then floor(37000 / 1000) * 1000 / 10 = 3700.
            double v = Math.Floor(10 * maxValue / geom) * geom / 10;
            if (v > d)
            {
              list.Add(v);
            }
          }
          else
          {
            // The linear step is a twentieth of the span, rounded with the factors 1, 2 and 5, and
            // doubled and re-rounded until it covers at least one sample. A zero span lists only
            // the maximum.
            double step = (maxValue - minValue) / 20;
            if (step > 0)
            {
              for (; ; )
              {
                step = AuxMath.RoundGeometric(step, 1, 2, 5, 10);
                if (step >= samplesInEditUnit)
                  break;
                step *= 2;
              }
              list.Add(minValue);
              double i = step * Math.Floor(minValue / step);
              while (i < maxValue)
              {
                if (i > minValue)
                  list.Add(i);
                i += step;
              }
            }
            list.Add(maxValue);
          }
        }
        // More than 1000 values leave the list empty, since it was already cleared.
        if (list.Count > 1000)
          return;
        list.Reverse();
        foreach (double d in list)
          UpDownEdit.Items.Add(StringOfValue(EditUnit, d));

        // Selects the entry whose text matches the current text, if there is one.
        int i2 = UpDownEdit.Items.IndexOf(UpDownEdit.Text);
        if (i2 >= 0)
          UpDownEdit.SelectedIndex = i2;
      }
      finally
      {
        this.UpDownEdit.SuspendAutoSize = false;
      }
    }

    protected virtual void UpDownEdit_ListButtonClicked(object sender, System.EventArgs e)
    {
      UpdateItems();
    }
  }

  /// <summary>
  /// Passes a pending value in the control's edit unit, together with the frequency and the 100%
  /// reference needed to convert it.
  /// </summary>
  public class DurationControlValueChangingEventArgs : System.EventArgs
  {
    internal double samplingFrequency;
    internal double editValue;
    internal DurationEditUnit editUnit;
    internal double oneHundredPercentSamples;

    public double Samples
    {
      // Converts with the frequency for time and with the 100% sample count for percent.
      get { return editUnit == DurationEditUnit.Samples ? editValue : editUnit == DurationEditUnit.Percent ? editValue * oneHundredPercentSamples / 100.0 : editValue * samplingFrequency; }
      // Writing converts back into the edit unit. For example, with editUnit Percent, 100% equal
      // to 2000 samples and 1000 Hz, an editValue of 50 reads as 1000 Samples or a Duration of 1
      // s.
      set { editValue = editUnit == DurationEditUnit.Samples ? value : editUnit == DurationEditUnit.Percent ? value * 100.0 / oneHundredPercentSamples : value / samplingFrequency; }
    }

    public double Duration
    {
      get { return editUnit == DurationEditUnit.Time ? editValue : editUnit == DurationEditUnit.Percent ? editValue * oneHundredPercentSamples / 100.0 / samplingFrequency : editValue / samplingFrequency; }
      set { editValue = editUnit == DurationEditUnit.Time ? value : editUnit == DurationEditUnit.Percent ? value * samplingFrequency * 100.0 / oneHundredPercentSamples : value * samplingFrequency; }
    }
  }
}
