/*
 * Lets the user pick a trace from a waveform display and give it a baseline and a hysteresis, each
 * either typed in or marked automatic. InitControls must run first: it fills the combo box, and
 * only then can SetTraceDescription find and select the saved trace. GetTraceDescription reads the
 * choice back, using NaN for any automatic value. Every change of the selected trace raises
 * OnTraceChanged.
 */
using System;
using System.Windows.Forms;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.ScalarTableB {
	/// <summary>
	/// Summary description for TraceSelectionControl.
	/// </summary>
	public partial class TraceSelectionControl : UserControl {
		public TraceSelectionControl() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public System.Windows.Forms.ComboBox TraceComboBox {
			get { return cmbBoxTrace; }
		}

		public System.Windows.Forms.CheckBox DualPartComboBox {
			get { return cbDualPart; }
		}

		public bool TraceSelected() {
			if(cmbBoxTrace.SelectedItem == null)
				return false;

			return true;
		}

		/// <summary>
		/// With a null display nothing is added or loaded. Otherwise waveforms with ShowColorBox
		/// set are appended to any items already in the list.
		/// </summary>
		public void InitControls(WaveformDisplay referenceWaveformDisplay, TraceDescription traceDesc) {
			if(referenceWaveformDisplay == null)
				return;

			foreach(TpcWaveformBase wf in referenceWaveformDisplay.GetWaveforms()) {
				if(wf.ShowColorBox)
					cmbBoxTrace.Items.Add(wf);
			}

			SetTraceDescription(traceDesc);
		}

		public bool ShowBaseLineAndHyst {
			set {
				// When hidden, both automatic boxes are checked, so GetTraceDescription reports
				// NaN for baseline and hysteresis whatever the hidden text boxes hold.
				if(!value) {
					Height = 25;
					Width = 195;
					lblTrace.Visible = false;

					tBoxBaseLine.Text = "0.0";
					tBoxBaseLine.Visible = false;
					chkAutomaticBaseLine.Checked = true;
					chkAutomaticBaseLine.Visible = false;
					lblBaseLine.Visible = false;

					tBoxHysteresis.Text = "0.1";
					tBoxHysteresis.Visible = false;
					chkAutomaticHysteresis.Checked = true;
					chkAutomaticHysteresis.Visible = false;
					lblHysteresis.Visible = false;
				}
				else {
					Height = 75;
					Width = 250;

					lblTrace.Visible = true;
					tBoxBaseLine.Visible = true;
					lblBaseLine.Visible = true;
					chkAutomaticBaseLine.Visible = true;
					tBoxHysteresis.Visible = true;
					lblHysteresis.Visible = true;
					chkAutomaticHysteresis.Visible = true;
				}
			}
		}

		public bool ShowDualPart {
			get { return cbDualPart.Checked; }
			set { cbDualPart.Checked = value; }
		}

		public bool CheckControls() {
			double d;
			// Each value passes if its text parses or its automatic box is checked. For example,
			// baseline "abc" with automatic checked and hysteresis "0.2" gives true.
			bool errFlag = Double.TryParse(tBoxBaseLine.Text, out d) || chkAutomaticBaseLine.Checked;
			errFlag &= Double.TryParse(tBoxHysteresis.Text, out d) || chkAutomaticHysteresis.Checked;
			return errFlag;
		}

		public TraceDescription GetTraceDescription() {
			TpcWaveformBase trace = cmbBoxTrace.SelectedItem as TpcWaveformBase;

			// NaN marks an automatic value. If CheckControls fails, both stay NaN even when one
			// box is valid: baseline "1.5" and hysteresis "x", neither automatic, yield NaN and
			// NaN.
			double baseLine = double.NaN;
			double hyst = double.NaN;

			if(CheckControls()) {
				if(!chkAutomaticBaseLine.Checked)
					baseLine = Double.Parse(tBoxBaseLine.Text);
				if(!chkAutomaticHysteresis.Checked)
					hyst = Double.Parse(tBoxHysteresis.Text);
			}

			// The values above are computed first, but without a selected trace the result is
			// null.
			if(trace == null)
				return null;
			
			return new TraceDescription(trace.GetDescription(), baseLine, hyst);
		}

		/// <summary>
		/// A NaN value checks its automatic box and shows a default of 0.0 or 0.1; any other value
		/// is shown and unchecks the box. The first item is selected first, then replaced by a
		/// match if one is found. Each SelectedIndex change can raise OnTraceChanged.
		/// </summary>
		public void SetTraceDescription(TraceDescription desc) {
			//baseline:
			if(Double.IsNaN(desc.BaseLine)) {
				tBoxBaseLine.Text = "0.0";
				chkAutomaticBaseLine.Checked = true;
			}
			else {
				tBoxBaseLine.Text = desc.BaseLine.ToString();
				chkAutomaticBaseLine.Checked = false;
			}

			//hysteresis:
			if(Double.IsNaN(desc.Hysteresis)) {
				tBoxHysteresis.Text = "0.1";
				chkAutomaticHysteresis.Checked = true;
			}
			else {
				tBoxHysteresis.Text = desc.Hysteresis.ToString();
				chkAutomaticHysteresis.Checked = false;
			}

			//ComboBox:
			if(cmbBoxTrace.Items.Count > 0)
				cmbBoxTrace.SelectedIndex = 0;

			if(desc.TraceDesc == null)
				return;

			// The first item whose description equals the saved one wins; if none matches, index 0
			// stays selected.
			for(int i = 0; i < cmbBoxTrace.Items.Count; ++i) {
				TpcWaveformBase wf = cmbBoxTrace.Items[i] as TpcWaveformBase;

				if(desc.TraceDesc.Equals(wf.GetDescription())) {
					cmbBoxTrace.SelectedIndex = i;
					break;
				}
			}
		}

		/// <summary>
		/// An empty string clears the error icon.
		/// </summary>
		private void tBoxBaseLine_TextChanged(object sender, System.EventArgs e) {
			double d;
			if(Double.TryParse(tBoxBaseLine.Text, out d))
				errorProvider1.SetError(tBoxBaseLine, "");
			else
				errorProvider1.SetError(tBoxBaseLine, ResScalarFunctions.InvalidValue);
		}

		private void tBoxHysteresis_TextChanged(object sender, System.EventArgs e) {
			double d;
			if(Double.TryParse(tBoxHysteresis.Text, out d))
				errorProvider1.SetError(tBoxHysteresis, "");
			else
				errorProvider1.SetError(tBoxHysteresis, ResScalarFunctions.InvalidValue);
		}

		/// <summary>
		/// Disabling keeps the typed text, but GetTraceDescription ignores it while the box is
		/// checked.
		/// </summary>
		private void chkAutomaticBaseLine_CheckedChanged(object sender, System.EventArgs e) {
			tBoxBaseLine.Enabled = !chkAutomaticBaseLine.Checked;
		}
		
		private void chkAutomaticHysteresis_CheckedChanged(object sender, System.EventArgs e) {
			tBoxHysteresis.Enabled = !chkAutomaticHysteresis.Checked;
		}

		public event System.EventHandler OnTraceChanged;

		/// <summary>
		/// This also fires for selections made in code, such as those in SetTraceDescription.
		/// </summary>
		private void cmbBoxTrace_SelectedValueChanged(object sender, System.EventArgs e) {
			if(OnTraceChanged != null)
				OnTraceChanged(this, new EventArgs());
		}
	}
}
