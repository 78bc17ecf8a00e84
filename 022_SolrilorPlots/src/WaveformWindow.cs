/*
 * Dialog that lists waveforms by their legend text and lets the user pick one. AddWaveforms fills
 * the list with WaveformItem wrappers, SelectedWaveform reads or presets the choice, and the
 * select button closes the dialog with OK.
 */
using System;
using System.Windows.Forms;

namespace Solrilor.Plots {
    public partial class WaveformWindow : Form {
        public WaveformWindow() {
            InitializeComponent();
        }

        public void AddWaveforms(System.Collections.Generic.List<TpcWaveformBase> list) {
            foreach (TpcWaveformBase wfm in list) {
                listBox1.Items.Add(new WaveformItem(wfm));
            }
        }

        public TpcWaveformBase SelectedWaveform {
            get {
                // Reads the current selection; returns null when no item is selected.
                WaveformItem wfmItem = listBox1.SelectedItem as WaveformItem;
                return wfmItem == null ? null : wfmItem.Waveform;
            }
            // Selects the first item whose waveform Equals the value; with no match the previous
            // selection stays. Each item is expected to be a WaveformItem from AddWaveforms.
            set {
                for (int i=0; i<listBox1.Items.Count; i++)
                {
                    WaveformItem wfmItem = listBox1.Items[i] as WaveformItem;
                    if (wfmItem.Waveform.Equals(value)) {
                        listBox1.SelectedIndex = i;
                        return;
                    }
                }
            }
        }

        private void btSelect_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.OK;
        }
    }


    /// <summary>
    /// Wraps a waveform so the list box shows its LegendText through ToString.
    /// </summary>
    public class WaveformItem
    {
        private TpcWaveformBase _waveform;
        public TpcWaveformBase Waveform {
            get { return _waveform; }
        }

        public WaveformItem(TpcWaveformBase waveform) {
            _waveform = waveform;
        }

        public override string ToString()
        {
            return _waveform.LegendText;
        }
    }
}
