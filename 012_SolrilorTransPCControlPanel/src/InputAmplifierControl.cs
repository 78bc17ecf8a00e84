/*
 * Shows and edits the amplifier settings of one or more selected inputs: input mode, coupling, ICP
 * current, range, offset, inversion, filter mode and frequency, plus marker and channel names.
 * ReloadValues reads each setting across the selected inputs into nullable fields
 * (ReloadVirtualValues fills them from named parameter lists instead), and UpdateControls pushes
 * those fields into the controls, showing a missing value as no selection, empty text or an
 * indeterminate check box. Edits flow back through event handlers that call SetAllInputsParameter
 * with a delegate that writes one input and returns the value read back. SetNewInputs moves the
 * event subscriptions to the current system, so configuration or error-status changes trigger a
 * reload. While lists and selections are filled by code, ignoreChangeEvents is raised so the range
 * combo's handler does not write displayed values back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;
using Parameter = Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Parameter;
using Solrilor.Utils;
using Solrilor.VirtualSystem.Interfaces;
using Api2 = Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.ControlPanel
{
  /// <summary>
  /// Provides access to the amplifier settings of the selected inputs.
  /// </summary>
  public partial class InputAmplifierControl: MultipleInputControlBase
  {
    /// <summary>
    /// Nesting counter rather than a flag: UpdateControls raises it and then reaches
    /// SetInputRanges, which raises it again, so the inner decrement must not end the suppression
    /// early. comboBoxRange_SelectedIndexChanged returns while it is above zero, so item rebuilding
    /// and programmatic selection are not written to the inputs.
    /// </summary>
    int ignoreChangeEvents;

    /// <summary>
    /// Each nullable field caches one setting as read by GetAllInputsParameter or from virtual
    /// parameters; UpdateControls turns a missing value into no selection, empty text or
    /// Indeterminate, and the edit handlers pass the field by ref into SetAllInputsParameter.
    /// </summary>
    bool? supportsOffsetFullRange;
    bool? hasFilterModuleType1;
    InputMode? inputMode;
    InputCoupling? coupling;
    double? icpCurrent;
    double? range;
    double? offset;
    bool? invert;
    AveragingMode? averaging;
    FilterMode? filterMode;
    double? filterFreq;
    bool? extClock;
    bool _IsVirtual;
    bool? invertMarker1;
    bool? invertMarker2;
    List<Parameter> _InputParameters;
    private bool triggerLevelsPhysicalUnit = true;

    /// <summary>
    /// When set, UpdateControls skips the hardware capability queries, disables the Diff radio
    /// button and offers all five coupling entries.
    /// </summary>
    public bool IsVirtual
    {
      get
      {
        return _IsVirtual;
      }
      set
      {
        _IsVirtual = value;
      }
    }

    public bool TriggerLevelsPhysicalUnit
    {
      get
      {
        return triggerLevelsPhysicalUnit;
      }

      set
      {
        if (value != triggerLevelsPhysicalUnit)
        {
          triggerLevelsPhysicalUnit = value;
        }
      }
    }

    /// <summary>
    /// Acts only when exactly one input is selected; the text is written as the "ChName" attribute
    /// and then read back, so the box shows what the input actually stored. The work runs inside
    /// TpcTryBlock.
    /// </summary>
    private void SetChannelName()
    {
      TpcTryBlock(() =>
        {
          var inputs = Inputs;
          if (inputs != null && inputs.Count == 1)
          {
            inputs[0].SetAttribute("ChName", textBoxChName.Text);
            textBoxChName.Text = inputs[0].GetAttribute("ChName");
          }
        }
      );
    }

    /// <summary>
    /// An input or device that is not OK, or any selected marker input, empties and disables every
    /// control instead of showing values; otherwise every setting is read across the selected
    /// inputs and UpdateControls displays the result.
    /// </summary>
    private void ReloadValues()
    {
      if (!AllInputsAndDevicesOk || HasMarkersSelected)
      {
        DisableControls();
        return;
      }

      supportsOffsetFullRange = GetAllInputsParameter<bool>(input => input.Info.SupportsOffsetFullRange);
      hasFilterModuleType1 = GetAllInputsParameter<bool>(input => input.Info.HasFilterModuleType1);
      inputMode = GetAllInputsParameter<InputMode>(input => input.AmplifierSettings.InputMode);
      coupling = GetAllInputsParameter<InputCoupling>(input => input.AmplifierSettings.InputCoupling);
      icpCurrent = GetAllInputsParameter<double>(input => input.AmplifierSettings.IcpCurrent);
      range = GetAllInputsParameter<double>(input => input.AmplifierSettings.RangeVolt);
      offset = GetAllInputsParameter<double>(input => input.AmplifierSettings.OffsetPercent);
      invert = GetAllInputsParameter<bool>(input => input.AmplifierSettings.InvertAnalog);
      averaging = GetAllInputsParameter<AveragingMode>(input => input.AmplifierSettings.AveragingMode);
      filterMode = GetAllInputsParameter<FilterMode>(input => input.AmplifierSettings.FilterMode);
      // The filter frequency is read only in E10000T1 mode; in any other mode it is cleared, so
      // the frequency combo ends up with no selection.
      if (filterMode.HasValue && (filterMode.Value == FilterMode.E10000T1))
      {
        filterFreq = GetAllInputsParameter<double>(input => input.AmplifierSettings.FilterFreq);
      }
      else
      {
        filterFreq = null;
      }

      extClock = GetAllInputsParameter<bool>(input => input.Board.TimeBaseSettings.TimeBaseSource == TimeBaseSource.External);
      invertMarker1 = GetAllInputsParameter<bool>(input => input.AmplifierSettings.InvertMarker1);
      invertMarker2 = GetAllInputsParameter<bool>(input => input.AmplifierSettings.InvertMarker2);

      UpdateControls();
    }

    /// <summary>
    /// Fills the cached fields from named entries of the two lists instead of from hardware inputs.
    /// Enum values arrive as doubles and are cast through int; invert counts as set only when the
    /// value is exactly 1.0. The ICP current, marker inversion and capability fields are not
    /// touched here and keep their previous values.
    /// </summary>
    public void ReloadVirtualValues(List<Parameter> timebaseParameter, List<Parameter> inputParameters)
    {
      _InputParameters = inputParameters;

      inputMode = (InputMode)(int)ControlPanel.GetParameterValue(inputParameters, "InputMode");
      coupling = (InputCoupling)(int)ControlPanel.GetParameterValue(inputParameters, "InputCoupling");
      range = ControlPanel.GetParameterValue(inputParameters, "Range");
      offset = ControlPanel.GetParameterValue(inputParameters, "Offset");
      invert = ControlPanel.GetParameterValue(inputParameters, "Invert") == 1.0;
      averaging = (AveragingMode)(int)ControlPanel.GetParameterValue(inputParameters, "AveragingMode");
      filterMode = (FilterMode)(int)ControlPanel.GetParameterValue(inputParameters, "FilterMode");
      if (filterMode.HasValue && (filterMode.Value == FilterMode.E10000T1))
      {
        filterFreq = ControlPanel.GetParameterValue(inputParameters, "FilterFreq");
      }
      else
      {
        filterFreq = null;
      }

      // The time base source comes from the separate time base list and is compared as an integer
      // with External.
      extClock = (int)ControlPanel.GetParameterValue(timebaseParameter, "TimebaseSource") == (int)TimeBaseSource.External;

      UpdateControls();
    }

    /// <summary>
    /// Switches the mode group, coupling, filter, frequency, range, offset and invert controls
    /// together; the name boxes, marker check boxes and ICP current field are left as they are.
    /// </summary>
    public void SetEnabled(bool isEnabled)
    {
      groupBox3.Enabled = isEnabled;
      comboBoxCoupling.Enabled = isEnabled;

      comboBoxFilterMode.Enabled = isEnabled;
      comboBoxFreq.Enabled = isEnabled;

      comboBoxRange.Enabled = isEnabled;
      upDownEditOffset.Enabled = isEnabled;
      checkBoxInvert.Enabled = isEnabled;
    }

    /// <summary>
    /// Handles both ConfigurationChanged and ErrorStatusChanged, so either change re-reads every
    /// setting and may switch the control into its disabled state.
    /// </summary>
    private void TransPCSystem_Changed(object sender, EventArgs e)
    {
      ReloadValues();
    }

    /// <summary>
    /// Handlers are removed from the previous system before the new one is stored, so a replaced
    /// system no longer triggers reloads and the same system is not subscribed twice. The averaging
    /// child control receives the same input list.
    /// </summary>
    protected override void SetNewInputs(
      Api2.TransPCSystem newSystem, IList<Api2.Input> newInputs, List<MarkerInput> newMarkerInputs)
    {
      if (system != null)
      {
        system.ConfigurationChanged -= TransPCSystem_Changed;
        system.ErrorStatusChanged -= TransPCSystem_Changed;
        system = null;
      }

      system = newSystem;
      inputs = newInputs;
      markerInputs = newMarkerInputs;
      inputAveragingControl1.Inputs = inputs;

      if (system != null)
      {
        // The system to watch is taken from the first input, or from the first marker input when
        // no plain inputs are given; that path needs markerInputs to hold at least one entry.
        Api2.Input input = (newInputs != null && newInputs.Count > 0)
                             ? newInputs[0]
                             : markerInputs[0].Input;
        system = input.TransPCSystem;
        system.ConfigurationChanged += TransPCSystem_Changed;
        system.ErrorStatusChanged += TransPCSystem_Changed;
      }

      // The reload runs in every case, so the controls follow the new selection.
      ReloadValues();
    }

    /// <summary>
    /// Resets every editable control to an empty, disabled state; the frequency combo and the ICP
    /// current field are also hidden and return only when UpdateControls finds the matching filter
    /// mode or coupling.
    /// </summary>
    private void DisableControls()
    {
      comboBoxCoupling.SelectedIndex = -1;
      comboBoxCoupling.Enabled = false;

      upDownEditOffset.Enabled = false;
      upDownEditOffset.Text = "";

      checkBoxInvert.Enabled = false;
      checkBoxInvert.Checked = false;

      comboBoxRange.Enabled = false;
      comboBoxRange.SelectedIndex = -1;

      radioButtonOff.Enabled = false;
      radioButtonOff.Checked = false;
      radioButtonSE.Enabled = false;
      radioButtonSE.Checked = false;
      radioButtonDiff.Enabled = false;
      radioButtonDiff.Checked = false;

      comboBoxFilterMode.Enabled = false;
      comboBoxFilterMode.SelectedIndex = -1;

      comboBoxFreq.Enabled = false;
      comboBoxFreq.SelectedIndex = -1;
      comboBoxFreq.Visible = false;

      labelRange.Text = "";

      textBoxMarkerName1.Enabled = false;
      textBoxMarkerName2.Enabled = false;
      chkInvertMarker1.Enabled = false;
      chkInvertMarker1.Checked = false;
      chkInvertMarker2.Enabled = false;
      chkInvertMarker2.Checked = false;
      textBoxChName.Enabled = false;
      textBoxChName.Text = "";
      lbIcpCurrent.Visible = false;
      ntbIcpCurrent.Visible = false;
    }

    /// <summary>
    /// Layout of the main settings table is suspended and ignoreChangeEvents raised for the whole
    /// update; the finally block undoes both even if a step throws.
    /// </summary>
    protected override void UpdateControls()
    {
      tableLayoutPanel3.SuspendLayout();

      ++ignoreChangeEvents;
      try
      {
        // Names are editable only for a single selected input; with several inputs or none the
        // boxes are cleared and disabled.
        if (Inputs != null && Inputs.Count == 1)
        {
          textBoxChName.Enabled = true;

          textBoxMarkerName1.Enabled = true;
          textBoxMarkerName2.Enabled = true;
          try
          {
            textBoxChName.Text = Inputs[0].GetAttribute("ChName");
            string name1 = Inputs[0].GetAttribute("MrkName1");
            // An empty marker name or a lone backslash is replaced by the default M1, written back
            // to the input and read again, so the box shows the stored value.
            if (string.IsNullOrEmpty(name1) || name1 == "\\")
            {
              Inputs[0].SetAttribute("MrkName1", "M1");
              name1 = Inputs[0].GetAttribute("MrkName1");
            }

            // For an inverted marker whose name contains a backslash, the final character is
            // dropped before display, so a stored M1\ shows as M1.
            if (Inputs[0].AmplifierSettings.InvertMarker1 && name1.Contains("\\"))
            {
              name1 = name1.Substring(0, name1.Length - 1);
            }

            textBoxMarkerName1.Text = name1;

            string name2 = Inputs[0].GetAttribute("MrkName2");
            if (string.IsNullOrEmpty(name2) || name2 == "\\")
            {
              Inputs[0].SetAttribute("MrkName2", "M2");
              name2 = Inputs[0].GetAttribute("MrkName2");
            }

            if (Inputs[0].AmplifierSettings.InvertMarker2 && name2.Contains("\\"))
            {
              name2 = name2.Substring(0, name2.Length - 1);
            }

            textBoxMarkerName2.Text = name2;
          }
          catch (Exception)
          {
            // Any failure while reading or writing the name attributes leaves all three name boxes
            // cleared and disabled rather than half filled.
            textBoxMarkerName1.Enabled = false;
            textBoxMarkerName1.Text = "";
            textBoxMarkerName2.Enabled = false;
            textBoxMarkerName2.Text = "";
            textBoxChName.Enabled = false;
            textBoxChName.Text = "";
          }
        }
        else
        {
          textBoxMarkerName1.Enabled = false;
          textBoxMarkerName1.Text = "";
          textBoxMarkerName2.Enabled = false;
          textBoxMarkerName2.Text = "";
          textBoxChName.Enabled = false;
          textBoxChName.Text = "";
        }

        // The marker inversion boxes are enabled for any selection; a missing common value shows
        // as Indeterminate.
        chkInvertMarker1.Enabled = true;
        if (invertMarker1.HasValue)
        {
          chkInvertMarker1.CheckState = invertMarker1.Value ? CheckState.Checked : CheckState.Unchecked;
        }
        else
        {
          chkInvertMarker1.CheckState = CheckState.Indeterminate;
        }

        chkInvertMarker2.Enabled = true;
        if (invertMarker2.HasValue)
        {
          chkInvertMarker2.CheckState = invertMarker2.Value ? CheckState.Checked : CheckState.Unchecked;
        }
        else
        {
          chkInvertMarker2.CheckState = CheckState.Indeterminate;
        }

        bool? sameOdd = null;
        bool? sameEven = null;

        if (!_IsVirtual)
        {
          // sameOdd holds for an input that has the differential module type or sits at an even
          // InputIndex.
          sameOdd = GetAllInputsParameter<bool>(input =>
            input.Info.HasDifferentialModuleType1 || ((input.InputIndex % 2) == 0));
          // sameEven holds for an input without that module whose preceding input on the same
          // board is in DIFF mode; InputIndex > 0 is tested first so index 0 never looks up index
          // -1.
          sameEven = GetAllInputsParameter<bool>(input =>
            !input.Info.HasDifferentialModuleType1
            && input.InputIndex > 0
            && input.Board.Inputs[input.InputIndex - 1].AmplifierSettings.InputMode == InputMode.DIFF);
        }
        else
        {
          sameOdd = false;
          sameEven = false;
        }

        // All three radios are disabled only when sameEven has the value true; Diff additionally
        // needs sameOdd to be true or without a value. Example: a single input at index 1 without
        // the module, with input 0 in SE, gives sameEven false and sameOdd false, so Off and SE
        // stay enabled and Diff is disabled; with input 0 in DIFF all three are disabled.
        bool allModesEnabled = !sameEven.GetValueOrDefault();
        radioButtonOff.Enabled = allModesEnabled;
        radioButtonSE.Enabled = allModesEnabled;
        radioButtonDiff.Enabled = allModesEnabled && (sameOdd.HasValue ? sameOdd.GetValueOrDefault() : true);

        // A missing mode leaves all three radios unchecked.
        radioButtonOff.Checked = (inputMode.HasValue && (inputMode.Value == InputMode.OFF));
        radioButtonSE.Checked = (inputMode.HasValue && (inputMode.Value == InputMode.SE));
        radioButtonDiff.Checked = (inputMode.HasValue && (inputMode.Value == InputMode.DIFF));

        // These answers decide which coupling entries exist; in virtual mode sameSupportsIcpProg
        // stays without a value, so the ICP current field is never shown there.
        bool? sameSupportsIcp = null;
        bool? sameSupports50Ohm = null;
        bool? sameSupportsIcpProg = null;

        if (!_IsVirtual)
        {
          sameSupportsIcp = GetAllInputsParameter<bool>(input => input.Info.SupportsIcp);
          sameSupports50Ohm = GetAllInputsParameter<bool>(input => input.Info.Supports50Ohm);
          sameSupportsIcpProg = GetAllInputsParameter<bool>(input => input.Info.SupportsIcpProg);
        }
        else
        {
          sameSupportsIcp = false;
          sameSupports50Ohm = false;
        }

        // The item list is rebuilt on every update. nextItem holds the index of the last entry
        // before the 50 ohm pair: 1 without ICP, 2 with it.
        comboBoxCoupling.Enabled = true;
        comboBoxCoupling.Items.Clear();
        comboBoxCoupling.Items.Add("DC 1M");
        comboBoxCoupling.Items.Add("AC 1M");
        int nextItem = 1;
        if (IsVirtual)
        {
          comboBoxCoupling.Items.Add("ICP");
          comboBoxCoupling.Items.Add("DC 50");
          comboBoxCoupling.Items.Add("AC 50");
          nextItem = 2;
        }
        else
        {
          if ((sameSupportsIcp.HasValue && sameSupportsIcp.Value) || (sameSupportsIcpProg.HasValue && sameSupportsIcpProg.Value))
          {
            comboBoxCoupling.Items.Add("ICP");
            nextItem = 2;
          }
          if (sameSupports50Ohm.HasValue && sameSupports50Ohm.Value)
          {
            comboBoxCoupling.Items.Add("DC 50");
            comboBoxCoupling.Items.Add("AC 50");
          }
        }

        lblWarningPicture.Visible = false;
        lbIcpCurrent.Visible = false;
        ntbIcpCurrent.Visible = false;

        // Maps the cached coupling to a list index. Example: without ICP the list is DC 1M, AC 1M,
        // DC 50, AC 50, so DC50 selects index 2 and AC50 index 3; with ICP they move to 3 and 4.
        // Both 50 ohm choices also show the warning label.
        if (coupling.HasValue && (coupling.Value == InputCoupling.DC1M))
        {
          comboBoxCoupling.SelectedIndex = 0;
        }
        else if (coupling.HasValue && (coupling.Value == InputCoupling.AC1M))
        {
          comboBoxCoupling.SelectedIndex = 1;
        }
        else if (coupling.HasValue && (coupling.Value == InputCoupling.ICP))
        {
          comboBoxCoupling.SelectedIndex = 2;
          // The ICP current field appears only when sameSupportsIcpProg is true; a current without
          // a common value shows as empty.
          if (sameSupportsIcpProg.HasValue && sameSupportsIcpProg.Value)
          {
            lbIcpCurrent.Visible = true;
            ntbIcpCurrent.Visible = true;
            if (icpCurrent.HasValue)
            {
              ntbIcpCurrent.Value = icpCurrent.Value;
            }
            else
            {
              ntbIcpCurrent.SetEmpty();
            }
          }
        }
        else if (coupling.HasValue && (coupling.Value == InputCoupling.DC50))
        {
          comboBoxCoupling.SelectedIndex = (nextItem + 1);
          lblWarningPicture.Visible = true;
        }
        else if (coupling.HasValue && (coupling.Value == InputCoupling.AC50))
        {
          comboBoxCoupling.SelectedIndex = (nextItem + 2);
          lblWarningPicture.Visible = true;
        }
        else
        {
          comboBoxCoupling.SelectedIndex = -1;
        }

        // The range list is rebuilt from the ranges shared by all inputs before the cached range
        // is looked up; a range missing from that list gives index -1, that is no selection. The
        // selection is assigned only when it differs.
        comboBoxRange.Enabled = true;
        UpdateInputRange();
        if (!range.HasValue)
        {
          comboBoxRange.SelectedIndex = -1;
        }
        else
        {
          int newIndex = comboBoxRange.Items.IndexOf(new RangeItem(range.Value));
          if (comboBoxRange.SelectedIndex != newIndex)
          {
            comboBoxRange.SelectedIndex = newIndex;
          }
        }

        upDownEditOffset.Enabled = true;
        // When full-range offset is known to be unsupported, only the 50 % preset is offered; a
        // true or missing answer offers the eleven OffsetRanges presets.
        if (!supportsOffsetFullRange.GetValueOrDefault() && supportsOffsetFullRange.HasValue)
        {
          if (upDownEditOffset.Items.Count != 2)
          {
            upDownEditOffset.Items.Clear();
            upDownEditOffset.Items.AddRange(new object[] {"50.0 %"});
          }
        }
        else if (upDownEditOffset.Items.Count != 11)
        {
          upDownEditOffset.Items.Clear();
          upDownEditOffset.Items.AddRange(OffsetRanges);
        }

        upDownEditOffset.Text = OffsetToString(offset);

        checkBoxInvert.Enabled = true;
        if (invert.HasValue)
        {
          checkBoxInvert.CheckState = invert.Value ? CheckState.Checked : CheckState.Unchecked;
        }
        else
        {
          checkBoxInvert.CheckState = CheckState.Indeterminate;
        }

        // The label shows the span covered by offset and range. Example: offset 20 % and range 10
        // V give minVal -2 and maxVal 8, each divided by the scale of the prefix FindPrefix
        // returns for that span.
        if (!range.HasValue || !offset.HasValue)
        {
          labelRange.Text = "";
        }
        else
        {
		      double minVal = -offset.Value / 100 * range.Value;
		      double maxVal = minVal + range.Value;
          PhysicalUnit unit = PhysicalUnit.SIUnit("V", 1e-3, 1.0);
          PhysicalUnitPrefix labelPrefix = unit.FindPrefix(minVal, maxVal);
          labelRange.Text = string.Format("{0} .. {1} {2}", minVal / labelPrefix.Scale, maxVal / labelPrefix.Scale, labelPrefix.Symbol);
        }

        // The fourth filter entry, index 3, stands for E10000T1. It is removed when the inputs are
        // known to lack filter module type 1 and are not already in that mode, and appended when
        // missing in every other case, so the switch below can select index 3 whenever that mode
        // is active.
        if ((!hasFilterModuleType1.GetValueOrDefault() && hasFilterModuleType1.HasValue) && (!filterMode.HasValue || (filterMode.Value != FilterMode.E10000T1)))
        {
          if (comboBoxFilterMode.Items.Count == 4)
          {
            comboBoxFilterMode.Items.RemoveAt(3);
          }
        }
        else if (comboBoxFilterMode.Items.Count != 4)
        {
          comboBoxFilterMode.Items.Add("AA-Filter");
        }

        comboBoxFilterMode.Enabled = true;
        if (filterMode.HasValue)
        {
          switch (filterMode.Value)
          {
            case FilterMode.OFF:
              comboBoxFilterMode.SelectedIndex = 0;
              break;

            case FilterMode.E50T12:
              comboBoxFilterMode.SelectedIndex = 1;
              break;

            case FilterMode.E1000T2:
              comboBoxFilterMode.SelectedIndex = 2;
              break;

            case FilterMode.E10000T1:
              comboBoxFilterMode.SelectedIndex = 3;
              break;

            default:
              comboBoxFilterMode.SelectedIndex = -1;
              break;
          }
        }
        else
        {
          comboBoxFilterMode.SelectedIndex = -1;
        }

        // The frequency combo is visible only in E10000T1 mode; a frequency not in the fixed list
        // selects nothing.
        comboBoxFreq.Visible = (filterMode.HasValue && (filterMode.Value == FilterMode.E10000T1));
        comboBoxFreq.Enabled = true;
        if (filterFreq.HasValue)
        {
          comboBoxFreq.SelectedIndex = comboBoxFreq.Items.IndexOf(new FilterFreqItem(filterFreq.Value));
        }
        else
        {
          comboBoxFreq.SelectedIndex = -1;
        }
      }
      finally
      {
        --ignoreChangeEvents;
        tableLayoutPanel3.ResumeLayout();
      }
    }

    /// <summary>
    /// Also returns true for an empty array, which makes UpdateInputRange fall back to the default
    /// ranges.
    /// </summary>
    private bool CheckAllValuesZero(double[] values)
    { 
      foreach (double val in values)
      {
        if (val != 0)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Each input contributes its device's range table for its board, or InputRanges when that
    /// table is null or all zero; zero entries are skipped. Every value is counted once per
    /// occurrence, and only values whose count equals the number of inputs are kept, sorted from
    /// largest to smallest. Example: inputs offering {10, 5, 2} and {10, 5, 1} count 10 and 5 twice
    /// and the others once, giving 10, 5. Without inputs the list is empty.
    /// </summary>
    private void UpdateInputRange()
    {
      List<double> listOfRanges = new List<double>();
      List<ValuePair> usedValues = new List<ValuePair>();
      if (Inputs != null)
      {
        foreach (Api2.Input input in Inputs)
        {
          double[] tpcInputRanges = input.Device.Info.GetInputRange(input.Board.BoardAddress - 0x41);
          if (tpcInputRanges != null && !CheckAllValuesZero(tpcInputRanges))
          {
            foreach (double val in tpcInputRanges)
            {
              if (val != 0)
              {
                ValuePair vp = usedValues.Find(item => item.Value == val);
              
                if (vp != null)
                {
                  ++vp.Count;
                }
                else
                {
                  usedValues.Add(new ValuePair(val, 1));
                }
              }
            }
          }
          else
          {
            foreach (double val in InputRanges)
            {
              if (val != 0)
              {
                ValuePair vp = usedValues.Find(item => item.Value == val);
                
                if (vp != null)
                {
                  ++vp.Count;
                }
                else
                {
                  usedValues.Add(new ValuePair(val, 1));
                }
              }
            }
          }
        }

        // Removal goes through a second list because usedValues cannot change while it is being
        // enumerated.
        List<ValuePair> removeValuePair = new List<ValuePair>();

        foreach (ValuePair vp in usedValues)
        {
          if (vp.Count != Inputs.Count)
          {
            removeValuePair.Add(vp);
          }
        }

        foreach (ValuePair vp in removeValuePair)
        {
          usedValues.Remove(vp);
        }

        foreach (ValuePair vp in usedValues)
        {
          listOfRanges.Add(vp.Value);
        }

        listOfRanges.Sort();
        listOfRanges.Reverse();
      }

      SetInputRanges(listOfRanges.ToArray());
    }

    /// <summary>
    /// Compares the new values with the current items in order using exact equality and rebuilds
    /// the combo only when the length or any value differs, so an unchanged list keeps its
    /// selection.
    /// </summary>
    private void SetInputRanges(double[] listOfRanges)
    {
      ++ignoreChangeEvents;
      try
      {
        bool setNew = true;

        if (listOfRanges.Length == (comboBoxRange.Items.Count))
        {
          setNew = false;

          for (int i = 0; i < comboBoxRange.Items.Count; ++i)
          {
            RangeItem ri = (RangeItem)(comboBoxRange.Items[i]);
            if (ri.Range == listOfRanges[i])
            {
              continue;
            }

            setNew = true;
            break;
          }
        }

        if (setNew)
        {
          comboBoxRange.Items.Clear();
          foreach (double range in listOfRanges)
          {
            comboBoxRange.Items.Add(new RangeItem(range));
          }
        }
      }
      finally
      {
        --ignoreChangeEvents;
      }
    }

    /// <summary>
    /// Replaces all frequency entries; the constructor calls it once with a fixed list from 5 MHz
    /// down to 200 Hz.
    /// </summary>
    void SetFilterFrequencies(double[] listOfFrequencies)
    {
      ++ignoreChangeEvents;
      try
      {
        comboBoxFreq.SuspendLayout();
        comboBoxFreq.Items.Clear();
        foreach (double freq in listOfFrequencies)
        {
          comboBoxFreq.Items.Add(new FilterFreqItem(freq));
        }
      }
      finally
      {
        --ignoreChangeEvents;
        comboBoxFreq.ResumeLayout();
      }
    }

    /// <summary>
    /// Formats with one decimal place in the current culture, so 20 becomes "20.0 %"; a null offset
    /// gives empty text, leaving the offset box blank.
    /// </summary>
    [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider",
      MessageId = "System.Double.ToString")]
    public static string OffsetToString(double? offset)
    {
      if (!offset.HasValue)
      {
        return "";
      }

      // Expected format: "20.0 %"
      return String.Format("{0:F1} %", offset.Value);
    }

    /// <summary>
    /// Example: "20.0 %" yields 20. Returns null when neither parse succeeds, for example for empty
    /// text; upDownEditOffset_TextValidation then redraws the controls instead of writing.
    /// </summary>
    public static double? StringToOffset(string str)
    {
      // Expected format: "20.0 %"
      str = str.Replace("%", "");
      str = str.Trim();
      double parsedOffset;
      // Parsed with the current culture to match OffsetToString, then with the invariant culture
      // for the preset entries; the percent sign and spaces are removed first.
      bool result = Double.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out parsedOffset)
        || Double.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsedOffset);
      if (result)
      {
        return parsedOffset;
      }

      return null;
    }

    /// <summary>
    /// The list of available input offset values.
    /// </summary>
    public static object[] OffsetRanges =
      new object[] { "100.0 %", "90.0 %", "80.0 %", "70.0 %", "60.0 %", "50.0 %",
                     "40.0 %", "30.0 %", "20.0 %", "10.0 %", "0.0 %" };

    /// <summary>
    /// The list of available input ranges in volt.
    /// </summary>
    public static double[] InputRanges =
      new double[] { 100.0, 50.0, 20.0, 10.0, 5.0, 2.0, 1.0, 0.5, 0.2, 0.1 };

    /// <summary>
    /// Holds a range value and how many times UpdateInputRange met it while walking the inputs.
    /// </summary>
    public class ValuePair
    {
      public double Value;
      public int Count;

      public ValuePair(double value, int count)
      {
        Value = value;
        Count = count;
      }
    }

    /// <summary>
    /// Combo entry for one range in volts. Equality uses AuxMath.AreEqual with a tolerance of
    /// 1e-12, which Items.IndexOf relies on when UpdateControls looks up the cached range.
    /// </summary>
    class RangeItem
    {
      private double rangeVolt;

      public double Range
      {
        get { return rangeVolt; }
      }

      public RangeItem(double rangeVolt)
      {
        this.rangeVolt = rangeVolt;
      }

      [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider",
        MessageId = "System.String.Format(System.String,System.Object)")]
      public override string ToString()
      {
        // Values below 1 V are shown in millivolts: 0.5 becomes "500 mV", while 5 becomes "5 V".
        if (rangeVolt < 1.0)
        {
          return String.Format("{0} mV", (rangeVolt * 1000.0));
        }
        else
        {
          return String.Format("{0} V", rangeVolt);
        }
      }

      public static bool operator==(RangeItem lhs, RangeItem rhs)
      {
        if (Object.ReferenceEquals(lhs, rhs))
        {
          return true;
        }
        
        if (Object.ReferenceEquals(lhs, null))
        {
          return false;
        }

        if (Object.ReferenceEquals(rhs, null))
        {
          return false;
        }

        return AuxMath.AreEqual(lhs.rangeVolt, rhs.rangeVolt, 1e-12);
      }

      public static bool operator!=(RangeItem lhs, RangeItem rhs)
      {
        return !(lhs == rhs);
      }

      public override bool Equals(object obj)
      {
        if (Object.ReferenceEquals(obj, null))
        {
          return false;
        }

        if (!(obj is RangeItem))
        {
          return false;
        }

        return this == (RangeItem)obj;
      }

      public override int GetHashCode()
      {
        return rangeVolt.GetHashCode();
      }
    }

    /// <summary>
    /// Combo entry for one filter frequency in hertz, compared with the same tolerance as RangeItem
    /// so IndexOf can find the cached frequency.
    /// </summary>
    class FilterFreqItem
    {
      private double filterFreq;

      public double FilterFreq
      {
        get { return filterFreq; }
      }

      public FilterFreqItem(double filterFreq)
      {
        this.filterFreq = filterFreq;
      }

      [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider",
        MessageId = "System.String.Format(System.String,System.Object)")]
      public override string ToString()
      {
        // Picks the unit by size: 200 shows as "200 Hz", 1500 as "1.5 kHz" and 2000000 as "2 MHz".
        if (filterFreq < 1000.0)
        {
          return String.Format("{0} Hz", filterFreq);
        }
        else if (filterFreq < 1000000.0)
        {
          return String.Format("{0} kHz", (filterFreq / 1000.0));
        }
        else
        {
          return String.Format("{0} MHz", (filterFreq / 1000000.0));
        }
      }

      public static bool operator ==(FilterFreqItem lhs, FilterFreqItem rhs)
      {
        if (Object.ReferenceEquals(lhs, rhs))
        {
          return true;
        }

        if (Object.ReferenceEquals(lhs, null))
        {
          return false;
        }

        if (Object.ReferenceEquals(rhs, null))
        {
          return false;
        }

        return AuxMath.AreEqual(lhs.filterFreq, rhs.filterFreq, 1e-12);
      }

      public static bool operator !=(FilterFreqItem lhs, FilterFreqItem rhs)
      {
        return !(lhs == rhs);
      }

      public override bool Equals(object obj)
      {
        if (Object.ReferenceEquals(obj, null))
        {
          return false;
        }

        if (!(obj is FilterFreqItem))
        {
          return false;
        }

        return this == (FilterFreqItem)obj;
      }

      public override int GetHashCode()
      {
        return filterFreq.GetHashCode();
      }
    }


    /// <summary>
    /// Derives the mode from whichever radio is checked, falling back to OFF; the delegate returns
    /// the mode read back from the input.
    /// </summary>
    private void radioButtonMode_Click(object sender, EventArgs e)
    {
      InputMode mode = InputMode.OFF;
      if (radioButtonSE.Checked)
      {
        mode = InputMode.SE;
      }
      else if (radioButtonDiff.Checked)
      {
        mode = InputMode.DIFF;
      }

      SetAllInputsParameter<InputMode>(ref inputMode, mode, delegate(Api2.Input input, InputMode newValue)
      {
        input.AmplifierSettings.InputMode = newValue;
        return input.AmplifierSettings.InputMode;
      });
    }

    /// <summary>
    /// An empty selection is ignored. The item text, not the index, picks the coupling, because the
    /// index of the 50 ohm entries depends on whether ICP is listed.
    /// </summary>
    private void comboBoxCoupling_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (comboBoxCoupling.SelectedItem == null)
      {
        return;
      }

      InputCoupling coupling = InputCoupling.DC1M;
      switch (comboBoxCoupling.SelectedItem.ToString())
      {
        case "DC 1M":
          coupling = InputCoupling.DC1M;
          break;
        case "AC 1M":
          coupling = InputCoupling.AC1M;
          break;
        case "ICP":
          coupling = InputCoupling.ICP;
          break;
        case "DC 50":
          coupling = InputCoupling.DC50;
          break;
        case "AC 50":
          coupling = InputCoupling.AC50;
          break;
      }

      SetAllInputsParameter<InputCoupling>(ref this.coupling, coupling, delegate(Api2.Input input, InputCoupling newValue)
      {
        input.AmplifierSettings.InputCoupling = newValue;
        return input.AmplifierSettings.InputCoupling;
      });
    }

    /// <summary>
    /// Besides the range, each input's trigger levels A and B and its slew-rate hysteresis are
    /// multiplied by old range / new range, so their product with the range stays the same.
    /// Example: going from 10 V to 5 V turns a level of 20 into 40, and 20 × 10 equals 40 × 5.
    /// </summary>
    private void comboBoxRange_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (ignoreChangeEvents > 0)
      {
        return;
      }

      RangeItem item = (RangeItem)comboBoxRange.SelectedItem;
      if (item != null)
      {
        SetAllInputsParameter<double>(ref this.range, item.Range, delegate(Api2.Input input, double newValue)
        {
          double oldRange = input.AmplifierSettings.RangeVolt;
          input.AmplifierSettings.RangeVolt = newValue;

          double rangeScale = oldRange / newValue;
          input.TriggerSettings.LevelA *= rangeScale;
          input.TriggerSettings.LevelB *= rangeScale;
          input.TriggerSettings.SlewRateHysteresis *= rangeScale;

          return input.AmplifierSettings.RangeVolt;
        });
      }
    }

    private double CalculateMultiplierScale(double range1, double offset1, double factor1,
                                            double range2, double offset2, double factor2)
    {
      double physicalUnitScale1 = range1 / 100.0;
      double physicalUnitScale2 = range2 / 100.0;
      if (triggerLevelsPhysicalUnit)
      {
        physicalUnitScale1 = range1 * factor1 / 100.0;
        physicalUnitScale2 = range2 * factor2 / 100.0;
      }

      double minFactor1 = physicalUnitScale1 * (0.0 - offset1);
      double maxFactor1 = physicalUnitScale1 * (100.0 - offset1);
      double minFactor2 = physicalUnitScale2 * (0.0 - offset2);
      double maxFactor2 = physicalUnitScale2 * (100.0 - offset2);

      double minProduct = minFactor1 * minFactor2;
      double maxProduct = minFactor1 * maxFactor2;
      double minProduct2 = maxFactor1 * minFactor2;
      double maxProduct2 = maxFactor1 * maxFactor2;

      double minOfAll = Min(minProduct, maxProduct, minProduct2, maxProduct2);
      double maxOfAll = Max(minProduct, maxProduct, minProduct2, maxProduct2);

      double multiplierScale = Math.Abs(minOfAll) + Math.Abs(maxOfAll);

      return multiplierScale;
    }

    /// <summary>
    /// Ignored while the offset has no common value. With full-range offset known to be
    /// unsupported, a positive sign goes to 50 and any other to 0; otherwise e.sign is added, the
    /// result rounded to a whole percent and clamped to 0..100. Example: 20.4 with a sign of 1
    /// gives 21.4, stored as 21.
    /// </summary>
    private void upDownEditOffset_StepUpDown(object sender, UpDownClickEventArgs e)
    {
      if (!offset.HasValue)
      {
        return;
      }

      double newOffset;
      if (!supportsOffsetFullRange.GetValueOrDefault() && supportsOffsetFullRange.HasValue)
      {
				newOffset = (e.sign > 0) ? 50.0 : 0.0;
      }
      else
      {
				newOffset = offset.Value + e.sign;
				newOffset = Math.Round(newOffset / 1.0) * 1.0;
				if (newOffset < 0.0)
				{
					newOffset = 0.0;
				}
				if (newOffset > 100.0)
				{
					newOffset = 100.0;
				}
      }

      SetAllInputsParameter<double>(ref this.offset, newOffset, delegate(Api2.Input input, double newValue)
      {
        input.AmplifierSettings.OffsetPercent = newValue;
        return input.AmplifierSettings.OffsetPercent;
      });
    }

    /// <summary>
    /// Text that StringToOffset cannot parse is not written; UpdateControls instead restores the
    /// displayed offset from the cached value.
    /// </summary>
    private void upDownEditOffset_TextValidation(object sender, EventArgs e)
    {
      double? newOffset = StringToOffset(upDownEditOffset.Text);
      if (newOffset.HasValue)
      {
        SetAllInputsParameter<double>(ref this.offset, newOffset.Value, delegate(Api2.Input input, double newValue)
        {
          input.AmplifierSettings.OffsetPercent = newValue;
          return input.AmplifierSettings.OffsetPercent;
        });
      }
      else
      {
        UpdateControls();
      }
    }

    /// <summary>
    /// The check state after the click is sent through SetAllInputsParameter, so an Indeterminate
    /// box becomes one definite value.
    /// </summary>
    private void checkBoxInvert_Click(object sender, EventArgs e)
    {
      SetAllInputsParameter<bool>(ref this.invert, checkBoxInvert.Checked, delegate(Api2.Input input, bool newValue)
      {
        input.AmplifierSettings.InvertAnalog = newValue;
        return input.AmplifierSettings.InvertAnalog;
      });
    }

    /// <summary>
    /// Indexes 0 to 3 map to OFF, E50T12, E1000T2 and E10000T1, the same order UpdateControls
    /// selects; only E10000T1 shows the frequency combo. Index -1 just hides it and writes nothing.
    /// </summary>
    private void comboBoxFilterMode_SelectedIndexChanged(object sender, EventArgs e)
    {
      FilterMode selectedMode;
      switch (comboBoxFilterMode.SelectedIndex)
      {
        case 0:
          selectedMode = FilterMode.OFF;
          comboBoxFreq.Visible = false;
          break;

        case 1:
          selectedMode = FilterMode.E50T12;
          comboBoxFreq.Visible = false;
          break;

        case 2:
          selectedMode = FilterMode.E1000T2;
          comboBoxFreq.Visible = false;
          break;

        case 3:
          selectedMode = FilterMode.E10000T1;
          comboBoxFreq.Visible = true;
          break;

        default:
          comboBoxFreq.Visible = false;
          return;
      }

      SetAllInputsParameter<FilterMode>(ref this.filterMode, selectedMode, delegate(Api2.Input input, FilterMode newValue)
      {
        input.AmplifierSettings.FilterMode = newValue;
        return input.AmplifierSettings.FilterMode;
      });
    }

    /// <summary>
    /// No selection writes nothing.
    /// </summary>
    private void comboBoxFreq_SelectedIndexChanged(object sender, EventArgs e)
    {
      FilterFreqItem item = (FilterFreqItem)comboBoxFreq.SelectedItem;
      if (item != null)
      {
        SetAllInputsParameter<double>(ref this.filterFreq, item.FilterFreq, delegate(Api2.Input input, double newValue)
        {
          input.AmplifierSettings.FilterFreq = newValue;
          return input.AmplifierSettings.FilterFreq;
        });
      }
    }

    private double Max(params double[] products)
    {
      double maxProduct = Double.MinValue;

      foreach (double val in products)
      {
        maxProduct = Math.Max(maxProduct, val);
      }

      return maxProduct;
    }

    private double Min(params double[] products)
    {
      double minProduct = Double.MaxValue;

      foreach (double val in products)
      {
        minProduct = Math.Min(minProduct, val);
      }

      return minProduct;
    }

    /// <summary>
    /// Writes both marker names whichever box lost focus; empty text stores the default M1 or M2.
    /// Only a single selected input is changed.
    /// </summary>
    private void SetMarkerName()
    {
      TpcTryBlock(() =>
        {
          var inputs = Inputs;
          if (inputs != null && inputs.Count == 1)
          {
            string name1 = (string.IsNullOrEmpty(textBoxMarkerName1.Text)) ? "M1" : textBoxMarkerName1.Text;
            string name2 = (string.IsNullOrEmpty(textBoxMarkerName2.Text)) ? "M2" : textBoxMarkerName2.Text;
            inputs[0].SetAttribute("MrkName1", name1);
            inputs[0].SetAttribute("MrkName2", name2);
          }
        }
      );
    }

    private void textBoxMarkerName1_Leave(object sender, EventArgs e)
    {
      SetMarkerName();
    }

    private void textBoxMarkerName2_Leave(object sender, EventArgs e)
    {
      SetMarkerName();
    }

    /// <summary>
    /// Enter (character 13) commits the name at once and marks the key handled so the text box does
    /// not process it further.
    /// </summary>
    private void textBoxMarkerName1_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == (char)13)
      {
        SetMarkerName();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Same Enter handling for the second marker name.
    /// </summary>
    private void textBoxMarkerName2_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == (char)13)
      {
        SetMarkerName();
        e.Handled = true;
      }
    }

    private void chkInvertMarker1_Click(object sender, EventArgs e)
    {
      SetAllInputsParameter<bool>(ref invertMarker1, chkInvertMarker1.Checked, delegate(Api2.Input input, bool newValue)
      {
        input.AmplifierSettings.InvertMarker1 = newValue;
        return input.AmplifierSettings.InvertMarker1;
      });
    }

    private void chkInvertMarker2_Click(object sender, EventArgs e)
    {
      SetAllInputsParameter<bool>(ref invertMarker2, chkInvertMarker2.Checked, delegate(Api2.Input input, bool newValue)
      {
        input.AmplifierSettings.InvertMarker2 = newValue;
        return input.AmplifierSettings.InvertMarker2;
      });
    }

    /// <summary>
    /// Enter commits the channel name, as in the marker boxes.
    /// </summary>
    private void textBoxChName_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == (char)13)
      {
        SetChannelName();
        e.Handled = true;
      }
    }

    private void textBoxChName_Leave(object sender, EventArgs e)
    {
      SetChannelName();
    }

    private void NtbIcpCurrent_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == (char)13)
      {
        SetIcpCurrent();
        e.Handled = true;
      }
    }

    private void NtbIcpCurrent_Leave(object sender, EventArgs e)
    {
      SetIcpCurrent();
    }

    /// <summary>
    /// Called on Enter and on leaving the field; the current value of ntbIcpCurrent is written and
    /// the delegate returns the current read back from the input.
    /// </summary>
    private void SetIcpCurrent()
    {
      double newIcpCurrent = ntbIcpCurrent.Value;

      SetAllInputsParameter<double>(ref this.icpCurrent, newIcpCurrent, delegate(Api2.Input input, double newValue)
      {
        input.AmplifierSettings.IcpCurrent = newValue;
        return input.AmplifierSettings.IcpCurrent;
      });
    }

    /// <summary>
    /// InitializeComponent must run first because the controls it creates are filled next: the
    /// range combo gets the default InputRanges and the frequency combo its fixed list before any
    /// inputs are assigned.
    /// </summary>
    public InputAmplifierControl() : base()
    {
      InitializeComponent();
      SetInputRanges(InputRanges);
      SetFilterFrequencies(new double[] {
        5000000.0, 2000000.0, 1000000.0, 500000.0, 200000.0, 100000.0,
        70000.0, 50000.0, 30000.0, 20000.0, 15000.0, 10000.0, 7000.0,
        5000.0, 3000.0, 2000.0, 1500.0, 1000.0, 700.0, 500.0, 300.0, 200.0});
    }

    /// <summary>
    /// Unsubscribes from the watched system's events so it no longer calls into a disposed control,
    /// then releases the designer components.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (system != null)
        {
          system.ConfigurationChanged -= TransPCSystem_Changed;
          system.ErrorStatusChanged -= TransPCSystem_Changed;
          system = null;
        }

        if (components != null)
        {
          components.Dispose();
        }
      }

      base.Dispose(disposing);
    }
  }
}
