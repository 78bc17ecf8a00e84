/*
 * Shows an editor for one input channel's amplifier settings (range, offset, coupling, name) and
 * its trigger comparator mode, and writes the edits back. The constructor fills the fixed lists
 * and subscribes to configuration changes. SetDialog then binds the control to an Input and
 * rebuilds the coupling choices. ReloadValues refreshes the name box and trigger selection from
 * that input whenever the system configuration changes. OK applies the trigger mode directly,
 * passes range, offset, coupling and name to the supplied delegate, and closes the panel. Cancel
 * only closes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Solrilor.TpcAccess;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.ControlPanel;
using Solrilor.Controls;

namespace Solrilor.Scope
{
  public class RangeOffsetControl : UserControl
  {
    /// <summary>
    /// The order of this list sets the order in the trigger combo box. GetTriggerMode returns these
    /// same instances, so assigning its result to SelectedItem matches an item already in the box.
    /// </summary>
    public List<TriggerCompMode> TriggerModeList = new List<TriggerCompMode>()
                                                    {
                                                      new TriggerCompMode(TriggerCompModeEnumeration.None),
                                                      new TriggerCompMode(TriggerCompModeEnumeration.SlopePositive),
                                                      new TriggerCompMode(TriggerCompModeEnumeration.SlopeNegative),
                                                      new TriggerCompMode(TriggerCompModeEnumeration.WindowIn),
                                                      new TriggerCompMode(TriggerCompModeEnumeration.WindowOut)
                                                    };

    #region class TriggerCompMode

    /// <summary>
    /// Wraps an enum value so the combo box shows readable text, since the box displays each item's
    /// ToString.
    /// </summary>
    public class TriggerCompMode
    {
      private TriggerCompModeEnumeration _mode;
      public TriggerCompMode(TriggerCompModeEnumeration mode)
      {
        _mode = mode;
      }
      public TriggerCompModeEnumeration TriggerMode
      {
        get
        {
          return _mode;
        }
      }
      /// <summary>
      /// The text per mode is fixed here, e.g. None shows "Off". An unlisted value yields null.
      /// </summary>
      public override string ToString()
      {
        switch (_mode)
        {
          case TriggerCompModeEnumeration.None:
            return "Off";
          case TriggerCompModeEnumeration.SlopePositive:
            return "Slope Positive";
          case TriggerCompModeEnumeration.SlopeNegative:
            return "Slope Negative";
          case TriggerCompModeEnumeration.WindowIn:
            return "Window In";
          case TriggerCompModeEnumeration.WindowOut:
            return "Window Out";
          default:
            return null;
        }
      }
    }

    #endregion // TriggerCompMode

    public enum TriggerCompModeEnumeration
    {
      None,
      SlopePositive,
      SlopeNegative,
      WindowOut,
      WindowIn
    }

    /// <summary>
    /// Null until SetDialog runs, so trigger refresh and name loading do nothing before then.
    /// </summary>
    private Input _input;

    private ChannelDialog _panel;
    private CallSetRangeAndOffset _function;

    /// <summary>
    /// InitializeComponent must run first because it creates the combo boxes that are filled below.
    /// ReloadValues runs before _input is set, so here it changes nothing. The system subscription
    /// is dropped again in Dispose.
    /// </summary>
    public RangeOffsetControl(ChannelDialog panel, CallSetRangeAndOffset function)
    {
      InitializeComponent();
      _panel = panel;
      _function = function;
      foreach (double range in InputAmplifierControl.InputRanges)
        cbRange.Items.Add(range);
      udeOffset.Items.AddRange(InputAmplifierControl.OffsetRanges);
      cbTriggerMode.Items.AddRange(TriggerModeList.ToArray());
      var system = TpcSystemHolder.TheTpcSystem;
      if (system != null)
        system.ConfigurationChanged += system_ConfigurationChanged;
      ReloadValues();
      udeOffset.StepUpDown += udeOffset_StepUpDown;
      udeOffset.TextValidation += udeOffset_TextValidation;
      btOK.Click += btOK_Click;
      btCancel.Click += btCancel_Click;
    }
    /// <summary>
    /// The coupling list is cleared first so repeated calls don't stack duplicates. ICP and the two
    /// 50 ohm entries appear only if the input reports support. These strings are also what OK
    /// passes on and what the Coupling setter selects by.
    /// </summary>
    public void SetDialog(Input input)
    {
      _input = input;
      cbCoupling.Items.Clear();
      cbCoupling.Items.Add("DC 1M");
      cbCoupling.Items.Add("AC 1M");
      bool isIcpSupported = input.Info.SupportsIcp;
      bool is50ohmSupported = input.Info.Supports50Ohm;
      if (isIcpSupported) cbCoupling.Items.Add("ICP");
      if (is50ohmSupported)
      {
        cbCoupling.Items.Add("DC 50");
        cbCoupling.Items.Add("AC 50");
      }
      string chName = input.GetAttribute("ChName");
      this.groupBox2.Text = string.Format(SolrilorScope.InputAmplifierTitle, chName);
      this.groupBox1.Text = string.Format(SolrilorScope.TriggerModeSettingsTitle, chName);
      ReloadValues();
    }

    /// <summary>
    /// Unsubscribes from the shared system event even when disposing is false, so later
    /// configuration changes stop calling ReloadValues on this control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      var system = TpcSystemHolder.TheTpcSystem;
      if (system != null)
        system.ConfigurationChanged -= system_ConfigurationChanged;

      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    void system_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
    {
      ReloadValues();
    }
    private void ReloadValues()
    {
      SetTriggerMode();
      if (_input != null)
        tbChannelName.Text = _input.GetAttribute("ChName");
    }

    /// <summary>
    /// Reads the number before the first space, so "25 %" gives 25. The setter writes back in that
    /// same "value %" form.
    /// </summary>
    public int Offset
    {
      get
      {
        return int.Parse(udeOffset.Text.Split(' ')[0]);
      }
      set
      {
        udeOffset.Text = value.ToString() + " %";
      }
    }

    public double Range
    {
      get
      {
        // The range list holds boxed doubles from InputRanges, so the selected item unboxes
        // directly. With no selection, the cast fails on null.
        return (double)cbRange.SelectedItem;
      }
      set
      {
        cbRange.SelectedItem = value;
      }
    }

    public InputCoupling Coupling
    {
      // Selects the coupling text by equality with the strings added in SetDialog. If that entry
      // wasn't added for this input, the selection stays unchanged.
      set
      {
        switch (value)
        {
          case InputCoupling.AC_1M: cbCoupling.SelectedItem = "AC 1M"; break;
          case InputCoupling.DC_1M: cbCoupling.SelectedItem = "DC 1M"; break;
          case InputCoupling.ICP: cbCoupling.SelectedItem = "ICP"; break;
          case InputCoupling.AC_50: cbCoupling.SelectedItem = "AC 50"; break;
          case InputCoupling.DC_50: cbCoupling.SelectedItem = "DC 50"; break;
        }
        cbRange.SelectedItem = value;
      }
    }
    private void btCopyToAllChannels_Click(object sender, EventArgs e)
    {
      // Sends a null channel name and true as the second argument, in place of the OK handler's
      // name and false.
      _function(null, true, false, _input, Range, Offset, cbCoupling.SelectedItem.ToString());
    }

    private void btCopyTriggerToAllChannels_Click(object sender, EventArgs e)
    {
      SetBasicTriggerMode(cbTriggerMode.SelectedItem as TriggerCompMode, true);
    }
    
    private float GetOffsetFromString(string offset)
    {
      return float.Parse(offset.Split(' ')[0]);
    }
    /// <summary>
    /// Steps the offset by the button's sign, rounds to a whole percent, then clamps to 0..100.
    /// Example: "37.6 %" plus 1 gives 38.6, which rounds to 39 and is shown as "39 %".
    /// </summary>
    private void udeOffset_StepUpDown(object sender, UpDownClickEventArgs e)
    {
      double offsetValue = GetOffsetFromString(udeOffset.Text);
      offsetValue += e.sign;
      offsetValue = Math.Round(offsetValue / 1.0) * 1.0;
      if (offsetValue < 0) offsetValue = 0;
      if (offsetValue > 100) offsetValue = 100;
      udeOffset.Text = offsetValue.ToString() + " %";
    }  
    /// <summary>
    /// If the typed text isn't a valid offset, the input's current offset percent is restored. This
    /// requires SetDialog to have set _input.
    /// </summary>
    private void udeOffset_TextValidation(object sender, System.EventArgs e)
    {
      if (InputAmplifierControl.StringToOffset(udeOffset.Text) == null)
        udeOffset.Text = InputAmplifierControl.OffsetToString(_input.AmplifierSettings.OffsetPercent);
    }

    /// <summary>
    /// The trigger mode is written to the input before the delegate is called with the amplifier
    /// values. The panel is removed last.
    /// </summary>
    private void btOK_Click(object sender, EventArgs e)
    {
      SetBasicTriggerMode(cbTriggerMode.SelectedItem as TriggerCompMode, false);
      _function(tbChannelName.Text, false, false, _input, Range,
                Offset, cbCoupling.SelectedItem.ToString());
      _panel.RemoveItself();
    }

    private void btCancel_Click(object sender, EventArgs e)
    {
      _panel.RemoveItself();
    }

    /// <summary>
    /// Takes the time base of the first board in cluster 0. Returns null when there is no system or
    /// that cluster has no boards.
    /// </summary>
    protected TimeBaseSettings GetTbSettings()
    {
      TimeBaseSettings result = null;
      var system = TpcSystemHolder.TheTpcSystem;
      if (system != null)
      {
        var boards = system.GetBoardsWithClusterNr(0);
        if (boards.Count > 0)
          result = boards[0].TimeBaseSettings;
      }
      return result;
    }
    /// <summary>
    /// Returns the first entry whose mode equals the argument, or null if none does.
    /// </summary>
    public TriggerCompMode GetTriggerMode(TriggerCompModeEnumeration mode)
    {
      return TriggerModeList.Find((obj) => obj.TriggerMode.Equals(mode));
    }
    /// <summary>
    /// A null mode is ignored. For all channels, inputs are visited device by device, board by
    /// board, and the count stops at 8. Once 8 is reached, every later inner loop breaks at once,
    /// so at most 8 inputs change. A TransPCException is swallowed, which can leave only some
    /// inputs changed. Either way, the combo box is then refreshed from this control's own input.
    /// </summary>
    private void SetBasicTriggerMode(TriggerCompMode mode, bool SetForAllChannels)
    {
      if (mode == null) return;
      try
      {
        if (SetForAllChannels)
        {
          var system = TpcSystemHolder.TheTpcSystem;
          if (system != null)
          {
            int inputsCount = 0;
            for (int devIndex = 0; devIndex < system.Devices.Count; devIndex++)
            {
              var device = system.Devices[devIndex];
              for (int brdIndex = 0; brdIndex < device.Boards.Count; brdIndex++)
              {
                var board = device.Boards[brdIndex];
                for (int inpIndex = 0; inpIndex < board.Inputs.Count; inpIndex++)
                {
                  if (inputsCount == 8) break;
                  var input = board.Inputs[inpIndex];
                  SetTriggerCompMode(mode, input);
                  inputsCount++;
                }
              }
            }
          }
          SetTriggerMode();
        }
        else
        {
          TriggerCompMode triggerMode = mode;
          SetTriggerCompMode(triggerMode, _input);
          SetTriggerMode();
        }
      }
      catch (TransPCException)
      {
      }
    }
    /// <summary>
    /// None only sets MasterDisable and keeps the existing trigger and comparator settings. Every
    /// other mode enables the trigger with Edge and picks the comparator, e.g. SlopeNegative maps
    /// to LevelLow.
    /// </summary>
    public static void SetTriggerCompMode(RangeOffsetControl.TriggerCompMode mode, Input input)
    {
      switch (mode.TriggerMode)
      {
        case RangeOffsetControl.TriggerCompModeEnumeration.None:
          input.TriggerSettings.MasterDisable = true;
          break;
        case RangeOffsetControl.TriggerCompModeEnumeration.SlopePositive:
          input.TriggerSettings.MasterDisable = false;
          input.TriggerSettings.TriggerMode = TriggerMode.Edge;
          input.TriggerSettings.ComparatorMode = ComparatorMode.LevelHigh;
          break;
        case RangeOffsetControl.TriggerCompModeEnumeration.SlopeNegative:
          input.TriggerSettings.MasterDisable = false;
          input.TriggerSettings.TriggerMode = TriggerMode.Edge;
          input.TriggerSettings.ComparatorMode = ComparatorMode.LevelLow;
          break;
        case RangeOffsetControl.TriggerCompModeEnumeration.WindowIn:
          input.TriggerSettings.MasterDisable = false;
          input.TriggerSettings.TriggerMode = TriggerMode.Edge;
          input.TriggerSettings.ComparatorMode = ComparatorMode.WindowIn;
          break;
        case RangeOffsetControl.TriggerCompModeEnumeration.WindowOut:
          input.TriggerSettings.MasterDisable = false;
          input.TriggerSettings.TriggerMode = TriggerMode.Edge;
          input.TriggerSettings.ComparatorMode = ComparatorMode.WindowOut;
          break;
      }
    }
    /// <summary>
    /// Inverse of SetTriggerCompMode. MasterDisable is checked first, so a disabled input always
    /// shows Off whatever its comparator. A non-Edge trigger or an unmatched comparator leaves the
    /// current selection unchanged, and any exception is swallowed.
    /// </summary>
    private void SetTriggerMode()
    {
      var tbSettings = GetTbSettings();
      
      try
      {
        if (this._input != null)
        {
          TriggerMode device = this._input.TriggerSettings.TriggerMode;
          ComparatorMode mode = this._input.TriggerSettings.ComparatorMode;
          if (this._input.TriggerSettings.MasterDisable) 
          {
            cbTriggerMode.SelectedItem = GetTriggerMode(TriggerCompModeEnumeration.None);
          }
          else if (device == TriggerMode.Edge && mode == ComparatorMode.LevelHigh)
          {
            cbTriggerMode.SelectedItem = GetTriggerMode(TriggerCompModeEnumeration.SlopePositive);
          }
          else if (device == TriggerMode.Edge && mode == ComparatorMode.LevelLow)
          {
            cbTriggerMode.SelectedItem = GetTriggerMode(TriggerCompModeEnumeration.SlopeNegative);
          }
          else if (device == TriggerMode.Edge && mode == ComparatorMode.WindowIn)
          {
            cbTriggerMode.SelectedItem = GetTriggerMode(TriggerCompModeEnumeration.WindowIn);
          }
          else if (device == TriggerMode.Edge && mode == ComparatorMode.WindowOut)
          {
            cbTriggerMode.SelectedItem = GetTriggerMode(TriggerCompModeEnumeration.WindowOut);
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Builds the child controls. Texts, positions and sizes come from the class's resources via
    /// ApplyResources, and the layout is suspended until every control has been added.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RangeOffsetControl));
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.cbTriggerMode = new System.Windows.Forms.ComboBox();
      this.btCancel = new System.Windows.Forms.Button();
      this.btOK = new System.Windows.Forms.Button();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.tbChannelName = new System.Windows.Forms.TextBox();
      this.lbChannelName = new System.Windows.Forms.Label();
      this.udeOffset = new Solrilor.Controls.UpDownEdit();
      this.cbCoupling = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.cbRange = new System.Windows.Forms.ComboBox();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.cbTriggerMode);
      this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.groupBox1.ForeColor = System.Drawing.Color.White;
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // cbTriggerMode
      // 
      this.cbTriggerMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbTriggerMode.FormattingEnabled = true;
      resources.ApplyResources(this.cbTriggerMode, "cbTriggerMode");
      this.cbTriggerMode.Name = "cbTriggerMode";
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.btCancel, "btCancel");
      this.btCancel.Name = "btCancel";
      this.btCancel.UseVisualStyleBackColor = true;
      // 
      // btOK
      // 
      resources.ApplyResources(this.btOK, "btOK");
      this.btOK.Name = "btOK";
      this.btOK.UseVisualStyleBackColor = true;
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.tbChannelName);
      this.groupBox2.Controls.Add(this.lbChannelName);
      this.groupBox2.Controls.Add(this.udeOffset);
      this.groupBox2.Controls.Add(this.cbCoupling);
      this.groupBox2.Controls.Add(this.label1);
      this.groupBox2.Controls.Add(this.label4);
      this.groupBox2.Controls.Add(this.label3);
      this.groupBox2.Controls.Add(this.cbRange);
      this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.groupBox2.ForeColor = System.Drawing.Color.White;
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      // 
      // tbChannelName
      // 
      resources.ApplyResources(this.tbChannelName, "tbChannelName");
      this.tbChannelName.Name = "tbChannelName";
      // 
      // lbChannelName
      // 
      resources.ApplyResources(this.lbChannelName, "lbChannelName");
      this.lbChannelName.Name = "lbChannelName";
      // 
      // udeOffset
      // 
      this.udeOffset.DropDownWidth = 90;
      this.udeOffset.EnabledDown = true;
      this.udeOffset.EnabledUp = true;
      this.udeOffset.ForeColor = System.Drawing.Color.Black;
      this.udeOffset.IsSuspended = false;
      resources.ApplyResources(this.udeOffset, "udeOffset");
      this.udeOffset.MinText = null;
      this.udeOffset.Name = "udeOffset";
      this.udeOffset.SelectedIndex = -1;
      this.udeOffset.SelectedItem = null;
      this.udeOffset.SuspendAutoSize = false;
      this.udeOffset.VisibleListButton = true;
      // 
      // cbCoupling
      // 
      this.cbCoupling.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbCoupling.FormattingEnabled = true;
      resources.ApplyResources(this.cbCoupling, "cbCoupling");
      this.cbCoupling.Name = "cbCoupling";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // cbRange
      // 
      this.cbRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbRange.FormattingEnabled = true;
      resources.ApplyResources(this.cbRange, "cbRange");
      this.cbRange.Name = "cbRange";
      // 
      // RangeOffsetControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.btCancel);
      this.Controls.Add(this.btOK);
      this.Controls.Add(this.groupBox2);
      this.Name = "RangeOffsetControl";
      this.groupBox1.ResumeLayout(false);
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.ResumeLayout(false);

    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.ComboBox cbTriggerMode;
    private System.Windows.Forms.Button btCancel;
    private System.Windows.Forms.Button btOK;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox cbRange;
    private System.Windows.Forms.ComboBox cbCoupling;
    private System.Windows.Forms.Label label1;
    private UpDownEdit udeOffset;
    private System.Windows.Forms.TextBox tbChannelName;
    private System.Windows.Forms.Label lbChannelName;
  }
}
