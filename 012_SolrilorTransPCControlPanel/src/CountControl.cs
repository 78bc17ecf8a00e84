/*
 * Holds an optional whole number, kept inside a settable range, and edits it through an UpDownEdit
 * with step buttons, typed text and a drop-down list. Every change goes through the Value setter,
 * which clamps the number, writes the text back through ValueToUpDownControl and raises
 * ValueChanged only when the stored number really changes. A step click rounds to a multiple of a
 * step size. With GeometricSteps that size comes from the current value; otherwise it is a
 * fiftieth of the range. UpdateList fills the list between MinValueChoose and MaxValueChoose,
 * falling back to MinValue and MaxValue when they are null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Utils;
using Solrilor.Controls;

namespace Solrilor.TransPC.ControlPanel
{
  /// <summary>
  /// Control to present and edit a natural number.
  /// Additional to the setting of acceptable minimum and maximum values for input
  /// it is possible to limit the values to present in the drop down list.
  /// </summary>
  public partial class CountControl : UserControl
  {
    public CountControl()
        : base()
    {
      InitializeComponent();

      _value = null;
      _minValue = long.MinValue;
      _maxValue = long.MaxValue;
      // Both choose bounds start null, so the first UpdateList spans the full long range.
      this._maxValueChoose = _minValueChoose = null;

      // Set before UpdateList, which picks its branch from this flag.
      GeometricSteps = true;
      UpdateList();
    }

    #region Eigenschaften

    private long? _value;
    public long? Value
    {
      get
      {
        return _value;
      }
      set
      {
        // A non-null value is clamped first. If clamping lands on the current number, the setter
        // returns without rewriting the text or raising ValueChanged. For example, setting 150
        // while Value and MaxValue are both 100 does nothing.
        if (value != _value)
        {
          if (value != null)
          {
            long v = value.Value;
            if (v > _maxValue)
              v = _maxValue;
            if (v < _minValue)
              v = _minValue;
            if (v != _value)
              _value = v;
            else return;
          }
          else
            _value = null;
          ValueToUpDownControl();
          if (ValueChanged != null)
            ValueChanged(this, EventArgs.Empty);
        }
      }
    }

    private long _minValue;
    public long MinValue
    {
      get
      {
        return _minValue;
      }
      set
      {
        _minValue = value;
        // The lifted comparison is false when _value is null, so an empty value stays empty.
        // Otherwise the value is raised through Value, so ValueChanged fires.
        if (_value < _minValue)
          Value = _minValue;
        UpdateList();
      }
    }

    private long _maxValue;
    public long MaxValue
    {
      get
      {
        return _maxValue;
      }
      set
      {
        _maxValue = value;
        if (_value > _maxValue)
          Value = _maxValue;
        UpdateList();
      }
    }


    private long? _minValueChoose;

    /// <summary>
    /// Defines a minimum value that displayed in the drop down list.
    /// If not set, the MinValue is used.
    /// </summary>
    public long? MinValueChoose
    {
      // Setting a choose bound does not rebuild the list. It takes effect on the next UpdateList,
      // for example when the list button is clicked.
      get { return _minValueChoose; }
      set { _minValueChoose = value; }
    }

    private long? _maxValueChoose;

    /// <summary>
    /// Defines a maximum value that displayed in the drop down list.
    /// If not set, the MaxValue is used.
    /// </summary>
    public long? MaxValueChoose
    {
      get { return _maxValueChoose; }
      set { _maxValueChoose = value; }
    }

    public string MinText
    {
      get
      {
        return upDownEdit.MinText;
      }
      set
      {
        upDownEdit.MinText = value;
      }
    }

    /// <summary>
    /// A public field. A change is seen only by the next step click or list rebuild.
    /// </summary>
    public bool GeometricSteps;

    #endregion

    #region Ereignisse
    public event EventHandler ValueChanged;

    #endregion ereignisse

    #region Event handler

    private void upDownEdit_StepUpDown(object sender, Solrilor.Controls.UpDownClickEventArgs e)
    {
      long step = 1;
      if (this._value != null)
      {
        if (GeometricSteps)
        {
          // The step is a twentieth of the current magnitude, at least 1, rounded by
          // AuxMath.RoundGeometric with the factors 1, 2 and 5 per decade.
          step = (long)Math.Min(AuxMath.RoundGeometric(Math.Max(Math.Abs(this._value.Value / 20), 1), 1, 2, 5, 10), long.MaxValue);
        }
        else
        {
          // Computed in double so that the span of the default full long range does not overflow.
          // A range narrower than 50 gives 0, which falls back to 1.
          step = (long)(((_maxValue - (double)_minValue) / 50));
          if (step == 0)
            step = 1;
        }
        long newValue = this._value.Value;
        if (e.sign > 0)
        {
          // Rounds up to the next multiple of step: 23 with step 5 gives 5 * (4 + 1) = 25, and 25
          // gives 30. Close to long.MaxValue the product could overflow, so the result saturates
          // instead and the Value setter then clamps it to MaxValue.
          if (newValue < long.MaxValue - step)
            newValue = step * (newValue / step + 1);
          else
            newValue = long.MaxValue;
        }
        else if (newValue > long.MinValue + step)
          newValue = step * (newValue / step - (newValue > 0 && newValue % step != 0 ? 0 : 1));
        else
          newValue = long.MinValue;
        Value = newValue;
      }
      else
        Value = _minValue;
    }

    /// <summary>
    /// Check the input text if it's an integer number.
    /// Clips it to valid range and ignore other input.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void upDownEdit_TextValidation(object sender, EventArgs e)
    {
      string text = upDownEdit.Text.Trim();
      long v;
      // Text that does not parse is replaced by the text of the stored value, so the input is
      // discarded.
      if (long.TryParse(text, out v))
        Value = v;
      else
        ValueToUpDownControl();
    }

    private void upDownEdit_ListButtonClicked(object sender, EventArgs e)
    {
      // Rebuilt just before the list opens, so changes to the choose bounds or to GeometricSteps
      // are picked up.
      UpdateList();
    }

    #endregion

    private void ValueToUpDownControl()
    {
      if (_value != null)
        upDownEdit.Text = _value.Value.ToString();
      else
        upDownEdit.Text = string.Empty;
    }

    private void UpdateList()
    {
      long minValueChoose = _minValueChoose == null ? _minValue : _minValueChoose.Value;
      long maxValueChoose = _maxValueChoose == null ? _maxValue : _maxValueChoose.Value;

      upDownEdit.SuspendLayout();
      try
      {
        upDownEdit.Items.Clear();

        List<long> v = new List<long>();
        v.Add(minValueChoose);
        if (GeometricSteps)
        {
          // geometrische Schrittweite
          for (long h = 1, i = 1; ; i = (i == 1 ? 2 : (i == 2 ? 5 : 1)))
          {
            long n = h * i;
            if (-n > minValueChoose && -n < maxValueChoose)
              v.Insert(1, -n);
            if (n > minValueChoose && n < maxValueChoose)
              v.Add(n);
            // Stops once both -n and n have passed their bounds. The decade guard below keeps h *
            // 10 from overflowing.
            if (-n <= minValueChoose && n >= maxValueChoose)
              break;
            if (i == 5)
            {
              if (h > long.MaxValue / 10)
                break;
              h *= 10;
            }
          }
        }
        else
        {
          // lineare Schrittweite
          long x = Math.Max(Math.Abs(Math.Max(minValueChoose, -long.MaxValue)), Math.Abs(maxValueChoose));
          long step = (long)AuxMath.RoundGeometric(Math.Max(x / 10, 1), 1.0, 2.0, 5.0, 10.0);
          if (step == 0)
            step = 1;
          // s1 is the minimum truncated toward zero to a multiple of step. Only multiples above
          // the minimum are added, and the loop ends after the first one beyond maxValueChoose -
          // step.
          long s1 = step * (minValueChoose / step);
          for (long a = s1; ; a += step)
          {
            if (a > minValueChoose)
              v.Add(a);
            if (a > maxValueChoose - step)
              break;
          }
        }
        // Equal bounds give a single entry.
        if (maxValueChoose > minValueChoose)
          v.Add(maxValueChoose);

        // Reversed so the largest number is at the top. For example, min 0 and max 100 in
        // geometric mode give 100, 50, 20, 10, 5, 2, 1, 0.
        v.Reverse();
        foreach (long a in v)
          upDownEdit.Items.Add(a.ToString());
      }
      finally
      {
        upDownEdit.ResumeLayout();
      }
    }
  }
}
