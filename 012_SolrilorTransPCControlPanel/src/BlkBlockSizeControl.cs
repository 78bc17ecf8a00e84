/*
 * Lets the user pick the acquisition block length in samples and shows the time window that length
 * covers. The user can choose from a drop-down of repeated halvings of the maximum length, type
 * text, or step up and down. Values come in through ReloadValues from time-base settings or
 * through ReloadVirtualValues from a parameter list, and are cached in fields. SetValuesToControls
 * then pushes the cached values to the edit and the label. User input is parsed or stepped,
 * clamped to 1024..maxBlockLength, written through SetBlockSize and read back, then reported with
 * OnChangedByUser.
 */
using Solrilor.Controls;
using Solrilor.TransPC.Devices.Api2;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.Utils;
using Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;

namespace Solrilor.TransPC.ControlPanel
{
	public class BlkBlockSizeControl : TimeBaseControl
	{
    private int blockSize;
    private int maxBlockLength;
    private double samplingFrequency;

    private TableLayoutPanel tableLayoutPanel1;
    /// <summary>
    /// True in scope mode; it decides whether ScopeBlockLength or BlkBlockLength is both read and
    /// written.
    /// </summary>
    private bool isScopeMode;
    private Label label2;
    private Label label4;
    private UpDownEdit upDownEdit1;
    private Label labelTimeWindow;
    private Container components;

		/// <summary>
		/// List item wrapper whose Equals matches another item or a boxed int of the same size, and
		/// whose text is the formatted size.
		/// </summary>
		private class BlockSizeItem
		{
			private readonly int blockSize;

			public BlockSizeItem(int blockSize)
			{
				this.blockSize = blockSize;
			}

			public override string ToString()
			{
				return BlkBlockSizeControl.BlockSizeToString(blockSize);
			}

			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}
				else if (obj is BlockSizeItem)
				{
					return ((BlockSizeItem)obj).blockSize == this.blockSize;
				}
				else if (obj is Int32)
				{
					return ((Int32)obj) == this.blockSize;
				}
				else
				{
					return false;
				}
			}

			public override int GetHashCode()
			{
				return blockSize.GetHashCode();
			}
		}

		protected override void ReloadValues(TimeBaseSettings tb)
		{
      isScopeMode = (tb.TimeBaseMode == TimeBaseMode.SCOPEMODE);
			samplingFrequency = tb.ActualSamplingFrequency;
      blockSize = isScopeMode ? tb.ScopeBlockLength : tb.BlkBlockLength;
			maxBlockLength = tb.GetMaximumBlockLength();
		}

    public void ReloadVirtualValues(List<Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Parameter> timebaseParameters) {
      // OperationMode 0 means scope mode. With TimebaseSource 0 the sampling frequency is used
      // directly, otherwise the external clock frequency divided by its divisor.
      isScopeMode = ((int)ControlPanel.GetParameterValue(timebaseParameters, "OperationMode") == 0);

      double mainClockFrequency = (int)ControlPanel.GetParameterValue(timebaseParameters, "TimebaseSource") == 0
        ? ControlPanel.GetParameterValue(timebaseParameters, "SamplingFrequency")
        : ControlPanel.GetParameterValue(timebaseParameters, "ExternalClockSamplingFrequency") / ControlPanel.GetParameterValue(timebaseParameters, "ExternalClockDivisor");

      samplingFrequency = mainClockFrequency;
      blockSize = isScopeMode ? (int)ControlPanel.GetParameterValue(timebaseParameters, "ScopeBlockLength") : (int)ControlPanel.GetParameterValue(timebaseParameters, "BlkBlockLength");
      SetValuesToControls();
    }

		protected override void EnableControls(bool enabled)
		{
			// ignoreChangeEvents is a counter, raised around programmatic changes and lowered in
			// finally so an exception cannot leave it raised. Nested raises, such as
			// FillBlockSizes inside SetValuesToControls, do not end the outer one.
			this.ignoreChangeEvents++;

			try
			{
				this.upDownEdit1.Enabled = enabled;

				if (enabled)
				{
          SetValuesToControls();
				}
				else
				{
					// A disabled control shows no selection and an empty time window.
					this.upDownEdit1.SelectedIndex = -1;
					this.labelTimeWindow.Text = "";
				}
			}
			finally
			{
				this.ignoreChangeEvents--;
			}
		}

    /// <summary>
    /// Only toggles the edit; unlike EnableControls it neither refills nor clears the shown values.
    /// </summary>
    public void SetVirtualControlEnabled(bool enabled) {
      this.upDownEdit1.Enabled = enabled;
    }

		protected override void SetValuesToControls()
		{
			this.ignoreChangeEvents++;

			try
			{
				FillBlockSizes();

				int selectedItem = this.upDownEdit1.Items.IndexOf(new BlockSizeItem(blockSize));

				if (this.upDownEdit1.SelectedIndex != selectedItem)
				{
					this.upDownEdit1.SelectedIndex = selectedItem;
				}

				// Text is set explicitly so the edit shows the current size even when no list item
				// was selected.
				this.upDownEdit1.Text = BlockSizeToString(blockSize);
			}
			finally
			{
				this.ignoreChangeEvents--;
			}

			this.CalculateRecTime();
		}

		public void SetBlockSize(int value)
		{
			// An unchanged value is not written again; without a settings object nothing is
			// stored.
			if (blockSize == value)
			{
				return;
			}

			TimeBaseSettings tb = GetTbSettings();

			if (tb != null)
			{
				try
				{
          if (isScopeMode) {
            tb.ScopeBlockLength = value;
            // Reads the value back so the field holds what the settings accepted, which may differ
            // from the request.
            blockSize = tb.ScopeBlockLength;
          } else {
            tb.BlkBlockLength = value;
            blockSize = tb.BlkBlockLength;
          }
          
					SetValuesToControls();
				}
				catch (TransPCException error)
				{
					// Errors the base handler does not accept are rethrown with their original
					// stack.
					if (!base.HandleSetParamError(error))
					{
						throw;
					}
				}
			}
		}
		
		/// <summary>
		/// Integer division truncates: 1536 gives "1 kS", 3145728 gives "3 MS", and 1000 gives
		/// "1000 S".
		/// </summary>
		public static string BlockSizeToString(int blockSize) 
		{
			if (blockSize >= 1024 * 1024)
			{
				return (blockSize / (1024 * 1024)).ToString() + " MS";
			}
			else if (blockSize >= 1024)
			{
				return (blockSize / 1024).ToString() + " kS";
			}
			else
			{
				return blockSize.ToString() + " S";
			}
		}

		private void FillBlockSizes()
		{
			this.ignoreChangeEvents++;

			try
			{
				List<string> blockSizes = new List<string>();

				// Halves from the maximum down to 1024, so a maximum of 8192 gives 8 kS, 4 kS, 2
				// kS and 1 kS. A maximum below 1024 gives an empty list.
				for (
					int bl = maxBlockLength; 
					bl >= 1024;
					bl = bl / 2)
				{
					blockSizes.Add(BlockSizeToString(bl));
				}


				bool sameList;
				if (upDownEdit1.Items.Count != blockSizes.Count)
				{
					sameList = false;
				}
				else
				{
					sameList = true;
					for (int index = 0; index < blockSizes.Count; ++index)
					{
						if (blockSizes[index] != (string)this.upDownEdit1.Items[index])
						{
							sameList = false;
							break;
						}
					}
				}

				// Items are replaced only when some label differs; an identical list is left
				// untouched.
				if (!sameList)
				{
			    this.upDownEdit1.Items.Clear();
					this.upDownEdit1.Items.AddRange(blockSizes.ToArray());
				}

				int indexToSelect = this.upDownEdit1.Items.IndexOf(new BlockSizeItem(blockSize));

				if (indexToSelect >= 0)
				{
					this.upDownEdit1.SelectedIndex = indexToSelect;
				}
			}
			finally
			{
				this.ignoreChangeEvents--;
			}
		}

		private void CalculateRecTime()
		{
			// Samples divided by rate, e.g. 4096 / 1,000,000 = 0.004096 s, formatted with five
			// significant digits.
			double timeWindow = blockSize / samplingFrequency;
			this.labelTimeWindow.Text = PhysicalUnit.Seconds.NumberToString(timeWindow, "g5");
		}

		private static double StringToBlkSize(string str)
		{
			// Takes the first run of digits, then an optional K or M and an optional S, ignoring
			// case, with no anchoring. "16k" gives 16384, "2 MS" gives 2097152, and "500" gives
			// 500.
			System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(
				@"(?<1>[0-9]+)\s*(?<2>[MK]?S?)", RegexOptions.IgnoreCase);
			System.Text.RegularExpressions.Match m = r.Match(str);

			if (!m.Success)
			{
				return double.NaN;
			}
			else
			{
				string g1 = m.Groups[1].ToString();
				string g2 = m.Groups[2].ToString().ToUpper();

				double dLen = double.Parse(g1);

				if ((g2 == "KS") || (g2 == "K"))
				{
					dLen = dLen * 1024;
				}
				if ((g2 == "MS") || (g2 == "M"))
				{
					dLen = dLen * 1024 * 1024;
				}
				return dLen;
			}
		}

		private bool CheckText()
		{
			double bs = StringToBlkSize(this.upDownEdit1.Text);

			// Text with no digits is overwritten with the current value and no change is reported.
			if (double.IsNaN(bs))
			{
				SetValuesToControls();

				return false;
			}

			// The value is clamped, not rounded: "100" becomes 1024, while "3k" stays 3072 before
			// SetBlockSize.
			if (bs< 1024)
			{
				bs = 1024;
			}

			if (bs > maxBlockLength)
			{
				bs = maxBlockLength;
			}

			SetBlockSize((int)bs);
			// Returns true even when SetBlockSize found the size unchanged.
			return true;
		}

		private bool Step(int sign)
		{
			double blSize;

			if (sign > 0)
			{
				blSize = this.blockSize * 2;
			}
			else
			{
				// Integer halving, so 1536 steps down to 768 before the clamp raises it to 1024.
				blSize = this.blockSize / 2;
			}

			if (blSize < 1024)
			{
				blSize = 1024;
			}

			if (blSize > maxBlockLength)
			{
				blSize = maxBlockLength;
			}

			// At either limit the clamped value equals the current one, so nothing is set and
			// false suppresses the change notification.
			if (blSize != blockSize)
			{
				SetBlockSize((int)blSize);
				return true;
			}
			else
			{
				return false;
			}
		}

		public BlkBlockSizeControl()
		{
			InitializeComponent();
			// Starts with the edit disabled and both selection and label empty until values are
			// loaded.
			EnableControls(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				AssignTransPCSystem(null);

        if (components != null) {
          components.Dispose();
        }
			}
			base.Dispose (disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlkBlockSizeControl));
      this.label2 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.labelTimeWindow = new System.Windows.Forms.Label();
      this.upDownEdit1 = new Solrilor.Controls.UpDownEdit();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      resources.ApplyResources(this.labelTimeWindow, "labelTimeWindow");
      this.labelTimeWindow.Name = "labelTimeWindow";
      resources.ApplyResources(this.upDownEdit1, "upDownEdit1");
      this.upDownEdit1.DropDownWidth = 84;
      this.upDownEdit1.EnabledDown = true;
      this.upDownEdit1.EnabledUp = true;
      this.upDownEdit1.IsSuspended = false;
      this.upDownEdit1.MaxDropDownItems = 20;
      this.upDownEdit1.MinText = null;
      this.upDownEdit1.Name = "upDownEdit1";
      this.upDownEdit1.SelectedIndex = -1;
      this.upDownEdit1.SelectedItem = null;
      this.upDownEdit1.SuspendAutoSize = false;
      this.upDownEdit1.VisibleListButton = true;
      this.upDownEdit1.VisibleUpDownButtons = false;
      this.upDownEdit1.StepUpDown += new Solrilor.Controls.UpDownEdit.UpDownEventHandler(this.upDownEdit1_StepUpDown);
      this.upDownEdit1.ItemSelected += new System.EventHandler(this.upDownEdit1_ItemSelected);
      this.upDownEdit1.TextValidation += new Solrilor.Controls.UpDownEdit.TextValidationEventHandler(this.upDownEdit1_TextValidation);
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.labelTimeWindow, 0, 3);
      this.tableLayoutPanel1.Controls.Add(this.upDownEdit1, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.label4, 0, 2);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      resources.ApplyResources(this, "$this");
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "BlkBlockSizeControl";
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

		}
		#endregion

		private void upDownEdit1_StepUpDown(object sender, UpDownClickEventArgs e)
		{
			if (Step(e.sign))
			{
				base.OnChangedByUser();
			}
		}

		private void upDownEdit1_TextValidation(object sender, EventArgs e)
		{
			if (CheckText())
			{
				base.OnChangedByUser();
			}
		}

		private void upDownEdit1_ItemSelected(object sender, EventArgs e)
		{
			// A selected item goes through the same text parsing as typed input.
			if (CheckText())
			{
				base.OnChangedByUser();
			}
		}
	}
}
