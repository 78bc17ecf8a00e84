/*
 * Small OK/Cancel dialog around a dependent window control, which is initialized with the external
 * display elements and None as its only slave mode. The Display property reads and sets the
 * waveform display through that control.
 */
using System;
using System.Windows.Forms;

namespace Solrilor.DigitalAnalogReadouts
{
    public partial class DependentWindowDialog : Form
    {
        public DependentWindowDialog(Solrilor.Plots.IExternDisplayElements externElements)
        {
            InitializeComponent();             
            dependentWindowControl1.Initialize(externElements,new Solrilor.Plots.WaveformDisplay.WfmSlaveMode[]{Solrilor.Plots.WaveformDisplay.WfmSlaveMode.None},this);
        }

        public Solrilor.Plots.WaveformDisplay Display
        {
            get { return dependentWindowControl1.WfmDisplayInstance; }
            set { dependentWindowControl1.SetWfmDisplayInstance(value); }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes a modal form and returns OK; Cancel works through the
            // form's CancelButton.
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }
        
    }
}
