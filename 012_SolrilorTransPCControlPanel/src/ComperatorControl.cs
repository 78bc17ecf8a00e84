/*
 * A user control that lets the user choose a comparator mode from a list that depends on a
 * category, and edit two level values shown in converted units, while a trigger level picture
 * mirrors the levels. The host sets ComperatorModeSelectionCategory or ComparatorMode; UpdateMode
 * rebuilds the combo box, UpdateComperatorMode reads the chosen entry, and UpdateLevels turns the
 * raw levels into displayed values and list entries. SetLevels supplies raw levels, the unit
 * conversion, offset and range from outside. User steps and typed text go the other way: they
 * update valueQ/valueR, translate them back into levelA/levelB and raise LevelsChangedByUser
 * through LevelsChanged. The ignoreChangeEvents counter keeps programmatic updates from being
 * taken for user input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using Solrilor.TpcAccess.Enumerations;
using Solrilor.Controls;

using CompMode = Solrilor.TpcAccess.Enumerations.ComparatorMode;

namespace Solrilor.TransPC.ControlPanel
{
  [CLSCompliant(true)]
  public partial class ComperatorControl : UserControl
  {
    /// <summary>
    /// Shared argument object passed each time this control raises one of its events, so no new
    /// instance is made per raise.
    /// </summary>
    private static readonly EventArgs noEventArgs = new EventArgs();

    /// <summary>
    /// One combo box entry: the mode it selects, the text shown, whether the second edit field
    /// means hysteresis rather than Level B, and the picture shown beside the combo box.
    /// </summary>
    private struct ModeSelection
    {
      public ComparatorMode Mode;
      public string Text;
      public bool UseHysteresis;
      public System.Drawing.Bitmap Image;
      public ModeSelection(ComparatorMode mode, string text, bool useHysteresis, System.Drawing.Bitmap image)
      {
        Mode = mode;
        Text = text;
        UseHysteresis = useHysteresis;
        Image = image;
      }
    }

    /// <summary>
    /// Used for any category the switch in UpdateMode does not map; with no entries the combo box
    /// is disabled and the mode ends up null.
    /// </summary>
    private static readonly ModeSelection[] modesNone = new ModeSelection[0];
    /// <summary>
    /// Each table lists the entries of one category in display order; the combo box index equals
    /// the table index, and UpdateComperatorMode reads Mode, UseHysteresis and Image back through
    /// currentModes by that index.
    /// </summary>
    private static readonly ModeSelection[] modesSlope =
    {
      new ModeSelection(CompMode.PosSlope, ResTpcControls.pSlope, true, Resource1.Slope_PosSlope),
      new ModeSelection(CompMode.NegSlope, "− "+ResTpcControls.Slope, true, Resource1.Slope_NegSlope),
      new ModeSelection(CompMode.PosNegSlope, "± "+ResTpcControls.Slope, true, Resource1.Slope_PosNegSlope),
    };
    private static readonly ModeSelection[] modesWindow =
    {
      new ModeSelection(CompMode.WindowOut, ResTpcControls.WindOut, false, Resource1.Windows_Out),
      new ModeSelection(CompMode.WindowIn, ResTpcControls.WindIn, false, Resource1.Windows_In),
    };
    private static readonly ModeSelection[] modesState =
    {
      new ModeSelection(CompMode.StateAbove, ResTpcControls.StateAbove, false, Resource1.State_Above),
      new ModeSelection(CompMode.StateBelow, ResTpcControls.StateBelow, false, Resource1.State_Below),
    };
    /// <summary>
    /// The only table holding NoTrigger; choosing that entry sends UpdateComperatorMode down the
    /// path that clears and disables both fields.
    /// </summary>
    private static readonly ModeSelection[] modesSlopeAndWindow =
    {
      new ModeSelection(CompMode.NoTrigger, ResTpcControls.Off, true, Resource1.TrigOff),
      new ModeSelection(CompMode.PosSlope, ResTpcControls.pSlope, true, Resource1.Slope_PosSlope),
      new ModeSelection(CompMode.NegSlope, "− "+ResTpcControls.Slope, true, Resource1.Slope_NegSlope),
      new ModeSelection(CompMode.PosNegSlope, "± "+ResTpcControls.Slope, true, Resource1.Slope_PosNegSlope),
      new ModeSelection(CompMode.WindowOut, ResTpcControls.WindOut, false, Resource1.Windows_Out),
      new ModeSelection(CompMode.WindowIn, ResTpcControls.WindIn, false, Resource1.Windows_In),
    };
    /// <summary>
    /// The pulse tables share the same two modes and texts and differ only in the picture shown.
    /// </summary>
    private static readonly ModeSelection[] modesPulseShorterT =
    {
      new ModeSelection(CompMode.PosPulse, ResTpcControls.PosPulse, true, Resource1.Pulse_Shorter_t_PosPulse),
      new ModeSelection(CompMode.NegPulse, ResTpcControls.NegPulse, true, Resource1.Pulse_Shorter_t_NegPulse),
    };
    private static readonly ModeSelection[] modesPulseLongerT =
    {
      new ModeSelection(CompMode.PosPulse, ResTpcControls.PosPulse, true, Resource1.Pulse_Bigger_t_PosPulse),
      new ModeSelection(CompMode.NegPulse, ResTpcControls.NegPulse, true, Resource1.Pulse_Bigger_t_NegPulse),
    };
    private static readonly ModeSelection[] modesEqualPulse =
    {
      new ModeSelection(CompMode.PosPulse, ResTpcControls.PosPulse, true, Resource1.Pulse_inside_t1_t2_PosPulse),
      new ModeSelection(CompMode.NegPulse, ResTpcControls.NegPulse, true, Resource1.Pulse_inside_t1_t2_NegPulse),
    };
    private static readonly ModeSelection[] modesNotEqualPulse =
    {
      new ModeSelection(CompMode.PosPulse, ResTpcControls.PosPulse, true, Resource1.Pulse_outside_t1_t2_PosPulse),
      new ModeSelection(CompMode.NegPulse, ResTpcControls.NegPulse, true, Resource1.Pulse_outside_t1_t2_NegPulse),
    };
    private static readonly ModeSelection[] modesLongDelay =
    {
      new ModeSelection(CompMode.PosSlope, ResTpcControls.pSlope, true, Resource1.Delay_Bigger_t_PosSlope),
      new ModeSelection(CompMode.NegSlope, "− "+ResTpcControls.Slope, true, Resource1.Delay_Bigger_t_NegSlope),
      new ModeSelection(CompMode.PosNegSlope, "± "+ResTpcControls.Slope, true, Resource1.Delay_Bigger_t_PosSlope),
    };
    private static readonly ModeSelection[] modesShortDelay =
    {
      new ModeSelection(CompMode.PosSlope, ResTpcControls.pSlope, true, Resource1.Delay_Shorter_t_PosSlope),
      new ModeSelection(CompMode.NegSlope, "− "+ResTpcControls.Slope, true, Resource1.Delay_Shorter_t_NegSlope),
      new ModeSelection(CompMode.PosNegSlope, "± "+ResTpcControls.Slope, true, Resource1.Delay_Shorter_t_PosSlope),
    };
    private static readonly ModeSelection[] modesEqualDelay =
    {
      new ModeSelection(CompMode.PosSlope, ResTpcControls.pSlope, true, Resource1.Delay_inside_t1_t2_PosSlope),
      new ModeSelection(CompMode.NegSlope, "− "+ResTpcControls.Slope, true, Resource1.Delay_inside_t1_t2_NegSlope),
      new ModeSelection(CompMode.PosNegSlope, "± "+ResTpcControls.Slope, true, Resource1.Delay_inside_t1_t2_PosSlope),
    };
    private static readonly ModeSelection[] modesNotEqualDelay =
    {
      new ModeSelection(CompMode.PosSlope, ResTpcControls.pSlope, true, Resource1.Delay_outside_t1_t2_PosSlope),
      new ModeSelection(CompMode.NegSlope, "− "+ResTpcControls.Slope, true, Resource1.Delay_outside_t1_t2_NegSlope),
      new ModeSelection(CompMode.PosNegSlope, "± "+ResTpcControls.Slope, true, Resource1.Delay_outside_t1_t2_PosSlope),
    };
    private static readonly ModeSelection[] modesPeriodShorterT =
    {
      new ModeSelection(CompMode.PosSlope, ResTpcControls.pSlope, true, Resource1.Period_Shorter_t_PosSlope),
      new ModeSelection(CompMode.NegSlope, "− "+ResTpcControls.Slope, true, Resource1.Period_Shorter_t_NegSlope),
    };
    private static readonly ModeSelection[] modesPeriodLongerT =
    {
      new ModeSelection(CompMode.PosSlope, ResTpcControls.pSlope, true, Resource1.Period_Bigger_t_PosSlope),
      new ModeSelection(CompMode.NegSlope, "− "+ResTpcControls.Slope, true, Resource1.Period_Bigger_t_NegSlope),
    };
    private static readonly ModeSelection[] modesEqualPeriod =
    {
      new ModeSelection(CompMode.PosSlope, ResTpcControls.pSlope, true, Resource1.Period_inside_t1_t2_PosSlope),
      new ModeSelection(CompMode.NegSlope, "− "+ResTpcControls.Slope, true, Resource1.Period_inside_t1_t2_NegSlope),
    };
    private static readonly ModeSelection[] modesNotEqualPeriod =
    {
      new ModeSelection(CompMode.PosSlope, ResTpcControls.pSlope, true, Resource1.Period_outside_t1_t2_PosSlope),
      new ModeSelection(CompMode.NegSlope, "− "+ResTpcControls.Slope, true, Resource1.Period_outside_t1_t2_NegSlope),
    };
    /// <summary>
    /// These entries set UseHysteresis false, but UpdateLevels and UpdateLabelsAndVisibility test
    /// the SlewRate category before usingHysteresis, so a single ΔY field is shown instead of Level
    /// A/Level B.
    /// </summary>
    private static readonly ModeSelection[] modesSlewRate =
    {
      new ModeSelection(CompMode.PosSlope, ResTpcControls.pSlope, false, Resource1.SlewRate_PosSlope),
      new ModeSelection(CompMode.NegSlope, "− "+ResTpcControls.Slope, false, Resource1.SlewRate_NegSlope),
      new ModeSelection(CompMode.PosNegSlope, "± "+ResTpcControls.Slope, false, Resource1.SlewRate_PosNegSlope)
    };

    #region variables

    // "nice" numbers of a renard-like series
    private static double[] renard = { 10, 11, 12, 14, 16, 18, 20, 22, 25, 28, 30, 35, 40, 45, 50, 55, 60, 70, 80, 90, 100 };

    /// <summary>
    /// Selects the mode table, and in UpdateLevels and UpdateLabelsAndVisibility the labels and
    /// value ranges.
    /// </summary>
    private ComperatorModeSelectionCategory comperatorModeSelectionCategory;
    /// <summary>
    /// Null means no usable selection; UpdateComperatorMode also sets it to null for the NoTrigger
    /// entry.
    /// </summary>
    private ComparatorMode? comparatorMode;
    /// <summary>
    /// Raw levels as given to SetLevels or written back from user edits; unitConversion.Convert
    /// turns them into displayed values and ConvertInverse turns displayed values back.
    /// </summary>
    private double? levelA;
    private double? levelB;
    /// <summary>
    /// Offset is added to each level before dividing by 100 for the trigger picture, and 50 -
    /// offset is the starting level when a field is stepped while empty; range is only stored and
    /// compared in SetLevels.
    /// </summary>
    private double? offset;
    private double? range;
    private UnitConversion unitConversion; // may be null, if no input is connected to the comperator
    /// <summary>
    /// Full span in displayed units, taken from ScaleMin/ScaleMax and ordered so min &lt;= max; the
    /// 0..1 defaults stay until SetLevels supplies both a conversion and an offset.
    /// </summary>
    private double fullScaleMin = 0;
    private double fullScaleMax = 1;
    /// <summary>
    /// Stepping limits for the two fields, recomputed by UpdateLevels for each mode; in hysteresis
    /// modes they shrink so both derived levels stay inside the full span.
    /// </summary>
    private double valueQMin = 0;
    private double valueQMax = 1;
    private double valueRMin = 0;
    private double valueRMax = 1;
    /// <summary>
    /// Displayed values; in hysteresis modes valueQ is the common level and valueR the hysteresis
    /// width rather than Level B.
    /// </summary>
    private double? valueQ;
    private double? valueR;
    /// <summary>
    /// Must always match the items in comboBoxCompMode, since selected indexes are looked up here.
    /// </summary>
    private ModeSelection[] currentModes = modesNone;
    private bool usingHysteresis; // upDownEditValueR and labelValueR used as hysteresis
    /// <summary>
    /// Rebuilt on colour changes; used only to tint the TrigOff picture.
    /// </summary>
    private IBitmapManipulator imageManipulator;
    /// <summary>
    /// A counter rather than a flag, so nested suppressed sections each increment and decrement;
    /// change handlers act only while it is zero.
    /// </summary>
    private int ignoreChangeEvents = 0;

    #endregion

    /// <summary>
    /// InitializeComponent has to run first because every later step touches the designer's
    /// controls; the closing UpdateMode call fills the combo box for the default category.
    /// </summary>
    public ComperatorControl()
    {
      InitializeComponent();

      CreateImageManipulator();

      // Colour changes rebuild the manipulator and redraw, so the off picture follows the new
      // foreground colour.
      ForeColorChanged += delegate
      {
        CreateImageManipulator();
        UpdateComperatorMode();
      };
      SystemColorsChanged += delegate
      {
        CreateImageManipulator();
        UpdateComperatorMode();
      };

      UpdateMode();
    }

    public string ModeSelectionTitle
    {
      get { return labelMode.Text; }
      set { labelMode.Text = value; }
    }

    /// <summary>
    /// A new category rebuilds the list; the current mode stays selected only if the new table
    /// contains it, otherwise the selection clears and ComparatorMode becomes null.
    /// </summary>
    public ComperatorModeSelectionCategory ComperatorModeSelectionCategory
    {
      get { return comperatorModeSelectionCategory; }
      set
      {
        if (comperatorModeSelectionCategory != value)
        {
          comperatorModeSelectionCategory = value;
          UpdateMode();
        }
      }
    }

    /// <summary>
    /// Raised only for selections made in the combo box while no programmatic update is running,
    /// not for assignments to ComparatorMode.
    /// </summary>
    public event EventHandler ComparatorModeChangedByUser;

    /// <summary>
    /// A value missing from the current table does not stick: UpdateMode finds no match, selects
    /// index -1 and UpdateComperatorMode resets the mode to null.
    /// </summary>
    public ComparatorMode? ComparatorMode
    {
      get { return comparatorMode; }
      set
      {
        if (comparatorMode != value)
        {
          comparatorMode = value;
          UpdateMode();
        }
      }
    }

    /// <summary>
    /// Raised from LevelsChanged after a step or text edit has changed levelA or levelB.
    /// </summary>
    public event EventHandler LevelsChangedByUser;

    public double? LevelA
    {
      get { return levelA; }
    }

    /// <summary>
    /// For the two State modes this reports a fixed 100, whatever levelB holds.
    /// </summary>
    public double? LevelB
    {
      get
      {
        if (comparatorMode == CompMode.StateAbove || comparatorMode == CompMode.StateBelow)
          return 100;
        else
          return levelB;
      }
    }

    /// <summary>
    /// Returns early when nothing differs; object.Equals compares the conversions and copes with
    /// nulls on either side. The full span is only refreshed when both a conversion and an offset
    /// are supplied, otherwise the previous span stays in use.
    /// </summary>
    public void SetLevels(double? levelA, double? levelB, UnitConversion unitConversion, double? offset, double? range)
    {
      if (this.levelA == levelA && this.levelB == levelB && object.Equals(this.unitConversion, unitConversion)
        && this.offset == offset && this.range == range)
      {
        return;
      }

      this.levelA = levelA;
      this.levelB = levelB;
      this.unitConversion = unitConversion;
      this.offset = offset;
      this.range = range;

      if (unitConversion != null && offset != null)
      {
        fullScaleMin = unitConversion.ScaleMin;
        fullScaleMax = unitConversion.ScaleMax;

        // Orders the span, e.g. ScaleMin 10 and ScaleMax -10 give fullScaleMin -10 and
        // fullScaleMax 10.
        if (fullScaleMin > fullScaleMax)
        {
          double tmp = fullScaleMin;
          fullScaleMin = fullScaleMax;
          fullScaleMax = tmp;
        }
      }

      // The refresh runs under the counter so the text validation handlers, if fired while
      // UpdateLevels sets field text, return at once instead of rewriting the levels.
      if (comparatorMode.HasValue && comparatorMode != CompMode.NoTrigger)
      {
        ++ignoreChangeEvents;
        try
        {
          UpdateLevels();
        }
        finally
        {
          --ignoreChangeEvents;
        }
      }
    }

    private void CreateImageManipulator()
    {
      // Both colour arguments are ForeColor.
      imageManipulator = new LevelToColorGradientManipulator(ForeColor, ForeColor);
    }

    /// <summary>
    /// UpdateMode changes the selection with the counter raised, so this handler only acts on
    /// selections the user makes.
    /// </summary>
    private void comboBoxCompMode_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (ignoreChangeEvents == 0)
      {
        UpdateComperatorMode();

        if (ComparatorModeChangedByUser != null)
          ComparatorModeChangedByUser(this, noEventArgs);
      }
    }

    /// <summary>
    /// Picks the table for the current category, rebuilds the combo box from it, reselects the
    /// current mode if present and then refreshes labels, picture and values through
    /// UpdateComperatorMode.
    /// </summary>
    private void UpdateMode()
    {
      ModeSelection[] newModes = modesNone;
      switch (comperatorModeSelectionCategory)
      {
        case ComperatorModeSelectionCategory.Slope:
          newModes = modesSlope;
          break;
        case ComperatorModeSelectionCategory.Window:
          newModes = modesWindow;
          break;
        case ComperatorModeSelectionCategory.SlopeAndWindow:
          newModes = modesSlopeAndWindow;
          break;
        case ComperatorModeSelectionCategory.PulseLongerT:
          newModes = modesPulseLongerT;
          break;
        case ComperatorModeSelectionCategory.PulseShorterT:
          newModes = modesPulseShorterT;
          break;
        case ComperatorModeSelectionCategory.EqualPulse:
          newModes = modesEqualPulse;
          break;
        case ComperatorModeSelectionCategory.NotEqualPulse:
          newModes = modesNotEqualPulse;
          break;
        case ComperatorModeSelectionCategory.LongDelay:
          newModes = modesLongDelay;
          break;
        case ComperatorModeSelectionCategory.ShortDelay:
          newModes = modesShortDelay;
          break;
        case ComperatorModeSelectionCategory.EqualDelay:
          newModes = modesEqualDelay;
          break;
        case ComperatorModeSelectionCategory.NotEqualDelay:
          newModes = modesNotEqualDelay;
          break;
        case ComperatorModeSelectionCategory.PeriodLongerT:
          newModes = modesPeriodLongerT;
          break;
        case ComperatorModeSelectionCategory.PeriodShorterT:
          newModes = modesPeriodShorterT;
          break;
        case ComperatorModeSelectionCategory.EqualPeriod:
          newModes = modesEqualPeriod;
          break;
        case ComperatorModeSelectionCategory.NotEqualPeriod:
          newModes = modesNotEqualPeriod;
          break;
        case ComperatorModeSelectionCategory.SlewRate:
          newModes = modesSlewRate;
          break;
        case ComperatorModeSelectionCategory.State:
          newModes = modesState;
          break;
      }

      // Clearing items and setting SelectedIndex fire SelectedIndexChanged; the raised counter
      // keeps those from raising ComparatorModeChangedByUser, and UpdateComperatorMode is called
      // once explicitly instead.
      ++ignoreChangeEvents;
      try
      {
        SuspendLayout();

        currentModes = newModes;
        int newSelectedIndex = -1;
        comboBoxCompMode.Items.Clear();
        comboBoxCompMode.Enabled = newModes.Length != 0;
        foreach (ModeSelection modeSelection in newModes)
        {
          // Items.Count before Add is the index the entry is about to get; if several entries
          // matched, the last one would win.
          if (comparatorMode.HasValue && comparatorMode.Value == modeSelection.Mode)
            newSelectedIndex = comboBoxCompMode.Items.Count;

          comboBoxCompMode.Items.Add(modeSelection.Text);
        }

        // Stays -1 when nothing matched, which clears the selection and leads UpdateComperatorMode
        // to null the mode.
        comboBoxCompMode.SelectedIndex = newSelectedIndex;
        UpdateComperatorMode();
      }
      finally
      {
        --ignoreChangeEvents;
        ResumeLayout();
      }
    }

    /// <summary>
    /// Makes comparatorMode follow the combo box; a real mode sets the hysteresis flag and picture
    /// and refreshes the values, while no selection or NoTrigger falls through to the cleared state
    /// below.
    /// </summary>
    private void UpdateComperatorMode()
    {
      if (comboBoxCompMode.SelectedIndex >= 0)
      {
        comparatorMode = currentModes[comboBoxCompMode.SelectedIndex].Mode;
        if (comparatorMode != CompMode.NoTrigger)
        {
          usingHysteresis = currentModes[comboBoxCompMode.SelectedIndex].UseHysteresis;
          System.Drawing.Bitmap image = currentModes[comboBoxCompMode.SelectedIndex].Image;
          if (comparatorMode == CompMode.StateAbove || comparatorMode == CompMode.StateBelow)
            labelImageCompMode.Image = image; // not colored
          else
            labelImageCompMode.Image = image; // not colored
          UpdateLevels();
          return;
        }
      }

      comparatorMode = null;
      usingHysteresis = false;
      // Only this picture is passed through ManipulatedBitmapCache with the foreground colour
      // manipulator.
      labelImageCompMode.Image = ManipulatedBitmapCache.GetBitmap(Resource1.TrigOff, imageManipulator);
      // Any exception from updating the labels is swallowed so the fields below are still cleared.
      try
      {
        UpdateLabelsAndVisibility();
      }
      catch (System.Exception)
      {
      }
      // Clears the texts after UpdateLabelsAndVisibility, so in the off state no label text
      // remains.
      labelValueQ.Text = String.Empty;
      upDownEditValueQ.Enabled = false;
      upDownEditValueQ.Text = string.Empty;
      labelValueR.Text = String.Empty;
      upDownEditValueR.Enabled = false;
      upDownEditValueR.Text = string.Empty;
      triggerLevelControl.Mode = CompMode.NoTrigger;
    }

    /// <summary>
    /// Chooses label texts and which controls are visible; the tests run in order SlewRate, State,
    /// hysteresis, then plain Level A/Level B, so a category test outranks the hysteresis flag.
    /// </summary>
    private void UpdateLabelsAndVisibility()
    {
      string unit = string.Empty;
      // A unit "V" gives the suffix " [V]"; a missing conversion or empty unit gives no suffix.
      if (unitConversion != null && !string.IsNullOrEmpty(unitConversion.Unit))
        unit = " [" + unitConversion.Unit + "]";

      if (comperatorModeSelectionCategory == ComperatorModeSelectionCategory.SlewRate)
      {
        labelValueQ.Text = "ΔY(Hyst.)" + unit; // special case
        labelValueR.Visible = false;
        upDownEditValueR.Visible = false;
        triggerLevelControl.Visible = false;
      }
      else if (comperatorModeSelectionCategory == ComperatorModeSelectionCategory.State)
      {
        // state "Level"
        labelValueQ.Text = ResTpcControls.Level + unit;
        labelValueR.Visible = false;
        upDownEditValueR.Visible = false;
        triggerLevelControl.Visible = true;
      }
      else if (usingHysteresis)
      {
        // normal: "Level" (labelValueQ) "Hysteresis" (labelValueR)
        labelValueQ.Text = ResTpcControls.Level + unit;
        labelValueR.Text = ResTpcControls.Hysteresis + unit;
        labelValueR.Visible = true;
        upDownEditValueR.Visible = true;
        triggerLevelControl.Visible = true;
      }
      else
      {
        // normal: "Level A" (labelValueQ) "Level B" (labelValueR)
        labelValueQ.Text = ResTpcControls.LevelA + unit;
        labelValueR.Text = ResTpcControls.LevelB + unit;
        labelValueR.Visible = true;
        upDownEditValueR.Visible = true;
        triggerLevelControl.Visible = true;
      }
    }

    /// <summary>
    /// Rebuilds both drop-down lists, then labels, then computes valueQ/valueR and their limits
    /// from the raw levels, and finally updates the trigger picture.
    /// </summary>
    private void UpdateLevels()
    {
      UpdateLevelQ();
      UpdateLevelR();

      try
      {
        UpdateLabelsAndVisibility();
      }
      catch (System.Exception)
      {
      }
      // Without a conversion nothing can be shown: both fields are disabled and emptied and the
      // trigger picture gets no levels.
      if (unitConversion == null)
      {
        upDownEditValueQ.Enabled = false;
        upDownEditValueQ.Text = string.Empty;
        upDownEditValueR.Enabled = false;
        upDownEditValueR.Text = string.Empty;
        triggerLevelControl.LevelA = null;
        triggerLevelControl.LevelB = null;
      }
      else
      {
        // Reset first so a missing level shows as empty text.
        valueQ = null;
        valueR = null;

        switch (comperatorModeSelectionCategory)
        {
          // One value ranging from 0 to the full span; valueR mirrors valueQ although its field is
          // hidden.
          case ComperatorModeSelectionCategory.SlewRate:
            valueQMin = 0d;
            valueQMax = fullScaleMax - fullScaleMin;
            if (levelA.HasValue)
              valueQ = valueR = unitConversion.Convert(levelA.Value);
            break;
          // Level B is fixed at the converted top of the span and only Level A is edited.
          case ComperatorModeSelectionCategory.State:
            valueRMin = valueQMin = fullScaleMin;
            valueRMax = valueQMax = fullScaleMax;
            valueR = unitConversion.Convert(valueRMax);
            if (levelA.HasValue)
              valueQ = unitConversion.Convert(levelA.Value);
            break;
          default:
            if (usingHysteresis)
            {
              valueQMin = fullScaleMin;
              valueQMax = fullScaleMax;
              valueRMin = 0; // hyst
              valueRMax = fullScaleMax - fullScaleMin;

              if (levelA.HasValue && levelB.HasValue)
              {
                valueQ = unitConversion.Convert(levelA.Value);
                valueR = unitConversion.Convert(levelB.Value);

                // Re-expresses the two converted levels as a common level q and a width r, the
                // inverse of SetNewCommonLevel.
                switch (comparatorMode.Value)
                {
                  // q is the upper level and r the gap: levels 2 and 5 give q = 5, r = 3; with
                  // fullScaleMin 0 the lower limit becomes 3 so q - r cannot go below the span.
                  case CompMode.PosSlope:
                    {
                      double q = Math.Max(valueQ.Value, valueR.Value);
                      valueR = q - Math.Min(valueQ.Value, valueR.Value);
                      valueQ = q;
                      valueQMin = fullScaleMin + valueR.Value;
                      break;
                    }
                  // q is the lower level: levels 2 and 5 give q = 2, r = 3, and the upper limit
                  // becomes fullScaleMax - 3.
                  case CompMode.NegSlope:
                    {
                      double q = Math.Min(valueQ.Value, valueR.Value);
                      valueR = Math.Max(valueQ.Value, valueR.Value) - q;
                      valueQ = q;
                      valueQMax = fullScaleMax - valueR.Value;
                      break;
                    }
                  // q is the midpoint: levels 2 and 5 give q = 3.5, r = 3, and both limits move
                  // inward by 1.5.
                  default:
                    {
                      double q = 0.5 * (valueQ.Value + valueR.Value);
                      valueR = Math.Abs(valueQ.Value - valueR.Value);
                      valueQ = q;
                      valueQMin = fullScaleMin + 0.5 * valueR.Value;
                      valueQMax = fullScaleMax - 0.5 * valueR.Value;
                      break;
                    }
                }
              }
            }
            else
            {
              // Without hysteresis both fields are independent levels, each limited to the full
              // span.
              valueQMin = valueRMin = fullScaleMin;
              valueQMax = valueRMax = fullScaleMax;

              if (levelA.HasValue)
                valueQ = unitConversion.Convert(levelA.Value);
              if (levelB.HasValue)
                valueR = unitConversion.Convert(levelB.Value);
            }
            break;
        }

        upDownEditValueQ.Enabled = true;
        // "g5" keeps five significant digits, e.g. 12.34567 is shown as "12.346".
        upDownEditValueQ.Text = valueQ == null ? "" : valueQ.Value.ToString("g5");

        upDownEditValueR.Enabled = true;
        upDownEditValueR.Text = valueR == null ? "" : valueR.Value.ToString("g5");

        // The trigger picture needs a mode, both levels and an offset; otherwise it shows
        // NoTrigger.
        if (comparatorMode != null && levelA != null && levelB != null && offset != null)
        {
          triggerLevelControl.Mode = comparatorMode.Value;

          // For such units each converted level is placed as a fraction of the span |ScaleMin| +
          // |ScaleMax|, counted from ScaleMin: with ScaleMin -100, ScaleMax 0 and a converted
          // level of -40, (-40 + 100) / 1 = 60 and LevelA becomes 0.6. The unswapped
          // ScaleMin/ScaleMax are used here.
          if (unitConversion.Unit.Contains("•"))
          {
            double? qq = unitConversion.Convert(levelA.Value);
            double? rr = unitConversion.Convert(levelB.Value);

            double floor = Math.Abs(unitConversion.ScaleMin);
            double? qdBm = qq + floor;
            double a = (Math.Abs(unitConversion.ScaleMin) + Math.Abs(unitConversion.ScaleMax)) / 100;
            double? qPercent = qdBm / a;
            floor = Math.Abs(unitConversion.ScaleMin);
            double? rdBm = rr + floor;
            a = (Math.Abs(unitConversion.ScaleMin) + Math.Abs(unitConversion.ScaleMax)) / 100;
            double? rPercent = rdBm / a;

            double? newqq = qPercent;
            double? newrr = rPercent;

            triggerLevelControl.LevelA = newqq / 100;
            triggerLevelControl.LevelB = newrr / 100;
          }

          else
          {
            // E.g. levelA 10 with offset 50 gives 0.6.
            triggerLevelControl.LevelA = (levelA.Value + offset.Value) / 100; // -50...50 range => 0...100
            triggerLevelControl.LevelB = (levelB.Value + offset.Value) / 100;
          }
        }
        else
        {
          triggerLevelControl.Mode = CompMode.NoTrigger;
        }
      }
    }

    /// <summary>
    /// Moves value by 5 % of the full span in the direction of sign and clamps to min..max; with a
    /// span of 0..10 one step is 0.5. Returns false when already at the bound in that direction or
    /// when clamping leaves the value unchanged. value.Value is read unconditionally, so callers
    /// only call this with a non-null value.
    /// </summary>
    private bool StepUpDown(UpDownEdit upDownEdit, ref double? value, double min, double max, int sign)
    {
      if (value != null)
      {
        if (sign > 0)
        {
          if (value.Value >= max)
            return false;
        }
        else
        {
          if (value.Value <= min)
            return false;
        }
      }

      double newValue = value.Value + 0.05 * (fullScaleMax - fullScaleMin) * sign;

      if (newValue > max)
        newValue = max;
      if (newValue < min)
        newValue = min;

      bool changed = newValue != value.Value;

      value = newValue;

      return changed;
    }

    /// <summary>
    /// Parses with the current culture and clamps to min..max; callers pass the whole double range,
    /// so no clamping happens for them. A null previous value counts as changed; unparseable text
    /// returns false and leaves value as it was.
    /// </summary>
    private static bool ValueFromText(string text, ref double? value, double min, double max)
    {
      double newValue;
      // use current locale
      if (Double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out newValue))
      {
        if (newValue > max)
          newValue = max;
        if (newValue < min)
          newValue = min;
        bool changed = newValue != value;
        value = newValue;
        return changed;
      }
      return false;
    }

    /// <summary>
    /// Turns a common level q and the current width into raw levels, mirroring the split in
    /// UpdateLevels: PosSlope with q = 5 and r = 3 converts back 2 and 5. Requires a non-null mode
    /// and conversion.
    /// </summary>
    private void SetNewCommonLevel(double q)
    {
      System.Diagnostics.Debug.Assert(valueR != null);

      double r = valueR.GetValueOrDefault();
      switch (comparatorMode.Value)
      {
        case CompMode.PosSlope:
          levelA = unitConversion.ConvertInverse(q - r);
          levelB = unitConversion.ConvertInverse(q);
          break;
        case CompMode.NegSlope:
          levelA = unitConversion.ConvertInverse(q);
          levelB = unitConversion.ConvertInverse(q + r);
          break;
        default:
          levelA = unitConversion.ConvertInverse(q - 0.5 * r);
          levelB = unitConversion.ConvertInverse(q + 0.5 * r);
          break;
      }
    }

    /// <summary>
    /// Keeps the common level and applies the new width r; with no common level it uses the middle
    /// of the span. For NegSlope, q = 2 and r = 4 convert back to levels from 2 and 6.
    /// </summary>
    private void SetNewHysteresis(double r)
    {
      double q = (valueQ != null) ? valueQ.Value : 0.5 * (fullScaleMin + fullScaleMax);
      bool linearRange = false;

      switch (comparatorMode.Value)
      {
        case CompMode.PosSlope:
          // | |
          // | |
          // A B
          if (q - r >= fullScaleMin || !linearRange)
          {
            levelA = unitConversion.ConvertInverse(q - r);
            levelB = unitConversion.ConvertInverse(q);
          }
          else
          {
            levelA = unitConversion.ConvertInverse(fullScaleMin);
            levelB = unitConversion.ConvertInverse(fullScaleMin + r);
          }
          break;
        case CompMode.NegSlope:
          // A B
          // | |
          // | |
          if (q + r <= fullScaleMax || !linearRange)
          {
            levelA = unitConversion.ConvertInverse(q);
            levelB = unitConversion.ConvertInverse(q + r);
          }
          else
          {
            levelA = unitConversion.ConvertInverse(fullScaleMax - r);
            levelB = unitConversion.ConvertInverse(fullScaleMax);
          }
          break;
        default:
          // A B
          // | |
          // | |
          if (q - 0.5 * r < fullScaleMin && linearRange)
          {
            levelA = unitConversion.ConvertInverse(fullScaleMin);
            levelB = unitConversion.ConvertInverse(fullScaleMin + r);
          }
          if (q + 0.5 * r > fullScaleMax && linearRange)
          {
            levelA = unitConversion.ConvertInverse(fullScaleMax - r);
            levelB = unitConversion.ConvertInverse(fullScaleMax);
          }
          else
          {
            levelA = unitConversion.ConvertInverse(q - 0.5 * r);
            levelB = unitConversion.ConvertInverse(q + 0.5 * r);
          }
          break;
      }
    }

    /// <summary>
    /// Refreshes all displayed values from the new raw levels, then raises the event unless a
    /// programmatic update is running.
    /// </summary>
    private void LevelsChanged()
    {
      UpdateLevels();

      if (ignoreChangeEvents == 0 && LevelsChangedByUser != null)
      {
        LevelsChangedByUser(this, noEventArgs);
      }
    }

    /// <summary>
    /// Without a conversion or offset there is nothing to edit, so the fields are just redrawn. If
    /// values are missing, both levels start at 50 - offset, e.g. offset 50 gives 0, which the
    /// trigger picture maps to 0.5.
    /// </summary>
    private void upDownEditValueQ_StepUpDown(object sender, Solrilor.Controls.UpDownClickEventArgs e)
    {
      if (unitConversion == null || offset == null)
      {
        UpdateLevels();
        return;
      }

      bool changed = false;
      if (usingHysteresis)
      {
        if (valueQ != null && levelA != null && levelB != null)
        {
          changed = StepUpDown(upDownEditValueQ, ref valueQ, valueQMin, valueQMax, e.sign);

          if (changed)
            SetNewCommonLevel(valueQ.Value);
        }
        else
        {
          levelA = levelB = (50.0 - offset.Value);
          changed = true;
        }
      }
      else
      {
        if (valueQ != null)
        {
          changed = StepUpDown(upDownEditValueQ, ref valueQ, valueQMin, valueQMax, e.sign);
          // Written back even when the step did not change the value, which simply rewrites the
          // same level.
          levelA = unitConversion.ConvertInverse(valueQ.Value);
        }
        else
        {
          levelA = 50.0 - offset.Value;
          changed = true;
        }
      }

      if (changed)
        LevelsChanged();
    }

    /// <summary>
    /// Ignored during programmatic updates; an accepted change writes the levels back, while bad or
    /// unchanged text triggers a redraw that restores the field from the stored levels.
    /// </summary>
    private void upDownEditValueQ_TextValidation(object sender, EventArgs e)
    {
      if (ignoreChangeEvents > 0)
        return;

      if (unitConversion == null || offset == null)
      {
        UpdateLevels();
        return;
      }

      if (ValueFromText(upDownEditValueQ.Text, ref valueQ, double.MinValue, double.MaxValue))
      {
        if (usingHysteresis)
        {
          SetNewCommonLevel(valueQ.Value);
        }
        else
        {
          levelA = unitConversion.ConvertInverse(valueQ.Value);
        }
        LevelsChanged();
      }
      else
      {
        UpdateLevels();
      }
    }

    /// <summary>
    /// Same flow as the Q handler, but the second value changes either the hysteresis width through
    /// SetNewHysteresis or Level B directly.
    /// </summary>
    private void upDownEditValueR_StepUpDown(object sender, Solrilor.Controls.UpDownClickEventArgs e)
    {
      if (unitConversion == null || offset == null)
      {
        UpdateLevels();
        return;
      }

      bool changed = false;
      if (usingHysteresis)
      {
        if (valueR != null && levelA != null && levelB != null)
        {
          changed = StepUpDown(upDownEditValueR, ref valueR, valueRMin, valueRMax, e.sign);

          if (changed)
            SetNewHysteresis(valueR.Value);
        }
        else
        {
          levelA = levelB = (50.0 - offset.Value);
          changed = true;
        }
      }
      else
      {
        if (valueR != null)
        {
          changed = StepUpDown(upDownEditValueR, ref valueR, valueRMin, valueRMax, e.sign);
          levelB = unitConversion.ConvertInverse(valueR.Value);
        }
        else
        {
          levelB = 50.0 - offset.Value;
          changed = true;
        }
      }

      if (changed)
        LevelsChanged();
    }

    /// <summary>
    /// Same pattern as upDownEditValueQ_TextValidation, applied to the width or Level B.
    /// </summary>
    private void upDownEditValueR_TextValidation(object sender, EventArgs e)
    {
      if (ignoreChangeEvents > 0)
        return;

      if (unitConversion == null || offset == null)
      {
        UpdateLevels();
        return;
      }

      if (ValueFromText(upDownEditValueR.Text, ref valueR, double.MinValue, double.MaxValue))
      {
        if (usingHysteresis)
          SetNewHysteresis(valueR.Value);
        else
          levelB = unitConversion.ConvertInverse(valueR.Value);
        LevelsChanged();
      }
      else
      {
        UpdateLevels();
      }
    }

    /// <summary>
    /// Lists 11 values from the top of the span down in tenths. pow10 = ceil(log10(|min + max| /
    /// span)): a span of 0..10 gives ceil(log10(1)) = 0, so values are rounded through
    /// AuxMath.RoundGeometric with renard; 1000..1001 gives ceil(log10(2001)) = 4, so values are
    /// rounded to multiples of 10^-4. Rounding can overshoot, hence the clamp afterwards.
    /// </summary>
    private void FillLevels(Solrilor.Controls.UpDownEdit upDownEdit)
    {
      upDownEdit.Items.Clear();
      if (unitConversion == null)
        return;

      double minU = fullScaleMin;
      double maxU = fullScaleMax;
      double diff = Math.Abs(maxU - minU);
      double baseDouble = Math.Min(maxU, minU);

      // 11 entries in a list: entry = base + step * diff / 10
      for (int step = 10; step >= 0; --step)
      {
        double val = baseDouble + diff * step / 10;

        int pow10 = (int)Math.Ceiling(Math.Log10(Math.Abs(minU + maxU) / diff));

        if (pow10 > 2)
        {
          double d = Math.Pow(10, -pow10);
          val = (Math.Round(val / d)) * d;
        }
        else
        {
          val = AuxMath.RoundGeometric(val, renard);
        }

        if (val > fullScaleMax)
          val = fullScaleMax;
        if (val < fullScaleMin)
          val = fullScaleMin;

        upDownEdit.Items.Add(val.ToString("g5"));
      }
    }

    /// <summary>
    /// Lists seven widths as 50 % down to 0.5 % of the span; a span of 10 gives 5, 2, 1, 0.5, 0.2,
    /// 0.1 and 0.05 before RoundGeometric is applied.
    /// </summary>
    private void FillHysteresis(Solrilor.Controls.UpDownEdit upDownEdit)
    {
      upDownEdit.Items.Clear();
      if (unitConversion == null)
        return;

      double minU = fullScaleMin;
      double maxU = fullScaleMax;
      double diff = Math.Abs(maxU - minU);

      foreach (double relHystPercent in new double[] { 50, 20, 10, 5, 2, 1, .5 })
      {
        double val = diff * relHystPercent / 100;

        val = AuxMath.RoundGeometric(val, renard);

        upDownEdit.Items.Add(val.ToString("g5"));
      }
    }

    /// <summary>
    /// Refills the list each time it is opened, so it matches the current span.
    /// </summary>
    private void upDownEditValueQ_ListButtonClicked(object sender, EventArgs e)
    {
      UpdateLevelQ();
    }

    /// <summary>
    /// Focuses the field, fills its list by category and preselects the entry whose text exactly
    /// equals the field text; both are "g5" strings, so equal values match.
    /// </summary>
    private void UpdateLevelQ()
    {
      SuspendLayout();
      try
      {
        upDownEditValueQ.Select();

        if (comperatorModeSelectionCategory == ComperatorModeSelectionCategory.SlewRate)
          FillHysteresis(upDownEditValueQ);
        else
          FillLevels(upDownEditValueQ);

        int index = upDownEditValueQ.Items.IndexOf(upDownEditValueQ.Text);
        if (index >= 0)
          upDownEditValueQ.SelectedIndex = index;
      }
      finally
      {
        ResumeLayout();
      }
    }

    private void upDownEditValueR_ListButtonClicked(object sender, EventArgs e)
    {
      UpdateLevelR();
    }

    /// <summary>
    /// Chooses the list by usingHysteresis rather than by category, so the second field offers
    /// widths in hysteresis modes and levels otherwise.
    /// </summary>
    private void UpdateLevelR()
    {
      SuspendLayout();
      try
      {
        upDownEditValueR.Select();

        if (usingHysteresis)
          FillHysteresis(upDownEditValueR);
        else
          FillLevels(upDownEditValueR);

        int index = upDownEditValueR.Items.IndexOf(upDownEditValueR.Text);
        if (index >= 0)
          upDownEditValueR.SelectedIndex = index;
      }
      finally
      {
        ResumeLayout();
      }
    }
  }
}
