/*
 * Keeps a count box for the number of blocks in step with the time base settings. The mode picks
 * the field: BLOCK_STORE, MULTIPLE_ACQ and FIFO use BlkNumberOfBlocks, other modes use
 * EcrMaximumNumberOfBlocks. ReloadValues and ReloadVirtualValues fill maxNrOfBlocks and
 * timeBaseMode, and SetValuesToControls shows them. A user edit runs through
 * countControlMaxNrOfBlocks_ValueChanged into SetMaxNrOfBlocks, which writes the settings, reads
 * the value back and refreshes the box. The ignoreChangeEvents counter keeps these updates from
 * writing the value back again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;
using Parameter = Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Parameter;
using Solrilor.TpcAccess;
using Solrilor.Utils;
using Solrilor.TpcAccess.Enumerations;


namespace Solrilor.TransPC.ControlPanel
{
	/// <summary>
	/// Summary description for NumberOfBlocksControl.
	/// </summary>
	public class NumberOfBlocksControl : Solrilor.TransPC.ControlPanel.TimeBaseControl
	{
		System.Windows.Forms.Label label1;
		private CountControl _CountControlMaxNrOfBlocks;

		private System.ComponentModel.Container components = null;
		private TimeBaseMode timeBaseMode;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private long maxNrOfBlocks;

		public void SetMaxNrOfBlocks(long value)
		{
			TimeBaseSettings tb = this.GetTbSettings();
			try
			{
				if (tb != null)
				{
					if (timeBaseMode == TimeBaseMode.BLOCK_STORE || timeBaseMode == TimeBaseMode.MULTIPLE_ACQ || timeBaseMode == TimeBaseMode.FIFO)
					{
						// The block count is an int; the count control allows values up to
						// 4294967295, so larger values are clipped to int.MaxValue.
						tb.BlkNumberOfBlocks = (int)Math.Min(value, int.MaxValue);
						// The cached value is read back from the settings, so it holds what was
						// stored, such as the clipped int.
						maxNrOfBlocks = tb.BlkNumberOfBlocks;
					}
					else
					{
						tb.EcrMaximumNumberOfBlocks = value;
						maxNrOfBlocks = tb.EcrMaximumNumberOfBlocks;
					}
					SetValuesToControls();
				}
			}
			catch (TransPCException exc)
			{
				// An error the base handler does not accept is rethrown.
				if (!this.HandleSetParamError(exc)) throw;
			}
		}

		protected override void ReloadValues(TimeBaseSettings tb)
		{
			this.timeBaseMode = tb.TimeBaseMode;
			if (this.timeBaseMode == TimeBaseMode.BLOCK_STORE || this.timeBaseMode == TimeBaseMode.MULTIPLE_ACQ || this.timeBaseMode == TimeBaseMode.FIFO)
			{
				this.maxNrOfBlocks = tb.BlkNumberOfBlocks;
			}
			else
			{
				this.maxNrOfBlocks = tb.EcrMaximumNumberOfBlocks;
			}
		}
		public void ReloadVirtualValues(List<Parameter> timebaseParameters)
		{
			this.timeBaseMode = (TimeBaseMode)(int)ControlPanel.GetParameterValue(timebaseParameters, "OperationMode");
			if (this.timeBaseMode == TimeBaseMode.BLOCK_STORE || this.timeBaseMode == TimeBaseMode.MULTIPLE_ACQ || this.timeBaseMode == TimeBaseMode.FIFO)
			{
				this.maxNrOfBlocks = (long)ControlPanel.GetParameterValue(timebaseParameters, "BlkNumberOfBlocks");
			}
			else
			{
				this.maxNrOfBlocks = (long)ControlPanel.GetParameterValue(timebaseParameters, "EcrMaximumNumberOfBlocks");
			}
			this.SetValuesToControls();
		}

		protected override void EnableControls(bool enabled)
		{
			// A counter rather than a flag lets SetValuesToControls raise it again and lower it
			// without clearing this method's hold before the finally block.
			++this.ignoreChangeEvents;
			try
			{
				if (enabled)
				{
					this.SetValuesToControls();
				}
				else
				{
					this._CountControlMaxNrOfBlocks.Enabled = false;
					this._CountControlMaxNrOfBlocks.Value = null;
				}
			}
			finally
			{
				--this.ignoreChangeEvents;
			}
		}
		
		public void SetVirtualControlsEnabled(bool enabled)
		{
			this._CountControlMaxNrOfBlocks.Enabled = enabled;
		}

		protected override void SetValuesToControls()
		{
			// While disabled the box keeps the null value set by EnableControls(false).
			if (!this.isEnabled)
			{
				return;
			}
			++this.ignoreChangeEvents;
			try
			{
                // These modes show a fixed 1 in a disabled box, even though maxNrOfBlocks may hold
                // a different BlkNumberOfBlocks.
                if (timeBaseMode == TimeBaseMode.MULTIPLE_ACQ || timeBaseMode == TimeBaseMode.FIFO)
				{
					this._CountControlMaxNrOfBlocks.Enabled = false;
					this._CountControlMaxNrOfBlocks.Value = 1;
				}
				else if (timeBaseMode == TimeBaseMode.BLOCK_STORE)
				{
					this._CountControlMaxNrOfBlocks.Enabled = true;
					this._CountControlMaxNrOfBlocks.Value = maxNrOfBlocks;
				}
				else if (IsECRMode(timeBaseMode))
				{
					this._CountControlMaxNrOfBlocks.Enabled = true;
					this._CountControlMaxNrOfBlocks.Value = this.maxNrOfBlocks;
				}
				else
				{
					// In any other mode the box is disabled and keeps its last value.
					this._CountControlMaxNrOfBlocks.Enabled = false;
				}
			}
			finally
			{
				--this.ignoreChangeEvents;
			}
		}

		public NumberOfBlocksControl()
		{
			this.InitializeComponent();
			// The box starts disabled and empty until settings are loaded.
			this.EnableControls(false);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NumberOfBlocksControl));
			this._CountControlMaxNrOfBlocks = new CountControl();
			this.label1 = new System.Windows.Forms.Label();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _CountControlMaxNrOfBlocks
			// 
			resources.ApplyResources(this._CountControlMaxNrOfBlocks, "_CountControlMaxNrOfBlocks");
			this._CountControlMaxNrOfBlocks.MaxValue = 4294967295;
			this._CountControlMaxNrOfBlocks.MaxValueChoose = 1000;
			this._CountControlMaxNrOfBlocks.MinText = "10000";
			this._CountControlMaxNrOfBlocks.MinValue = 1;
			this._CountControlMaxNrOfBlocks.MinValueChoose = 1;
			this._CountControlMaxNrOfBlocks.Name = "_CountControlMaxNrOfBlocks";
			this._CountControlMaxNrOfBlocks.Value = null;
			this._CountControlMaxNrOfBlocks.ValueChanged += new System.EventHandler(this.countControlMaxNrOfBlocks_ValueChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._CountControlMaxNrOfBlocks, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// NumberOfBlocksControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "NumberOfBlocksControl";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void countControlMaxNrOfBlocks_ValueChanged(object sender, System.EventArgs e)
		{
			if (this.ignoreChangeEvents>0) return;
			// A null value, as set when the control is disabled, is not written.
			if (_CountControlMaxNrOfBlocks.Value.HasValue)
			{
				this.maxNrOfBlocks = _CountControlMaxNrOfBlocks.Value.Value;
				// SetMaxNrOfBlocks replaces maxNrOfBlocks with the value read back from the
				// settings.
				this.SetMaxNrOfBlocks(this.maxNrOfBlocks);
			}
		}
	}
}
