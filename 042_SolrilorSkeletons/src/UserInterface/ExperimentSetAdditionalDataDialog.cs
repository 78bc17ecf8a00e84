using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Experiment;

namespace Solrilor.Skeletons.UserInterface
{
    /// <summary>
    /// Asks for the descriptions stored with an experiment set saved as template.
    /// </summary>
    public class ExperimentSetAdditionalDataDialog : Form
    {
        private ExperimentSetAdditonalData data;

        public ExperimentSetAdditionalDataDialog()
        {
            data = new ExperimentSetAdditonalData { Dock = DockStyle.Fill };
            Button btOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            btOK.Click += (s, e) => data.UpdateCurrentDescription();
            Button btCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(btCancel);
            buttons.Controls.Add(btOK);
            Controls.Add(data);
            Controls.Add(buttons);
            AcceptButton = btOK;
            CancelButton = btCancel;
            Text = SkeletonsResources.SaveExperimentSetAsTemplate;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(400, 200);
        }

        public List<LocalizableDescription> Descriptions
        {
            get { return data.Descriptions; }
        }
    }
}
