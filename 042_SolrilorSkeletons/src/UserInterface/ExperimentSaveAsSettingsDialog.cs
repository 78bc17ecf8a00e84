using System.Windows.Forms;

namespace Solrilor.Skeletons.UserInterface
{
    /// <summary>
    /// Asks which folders go along when the experiment is saved under a new name.
    /// </summary>
    public class ExperimentSaveAsSettingsDialog : Form
    {
        private CheckBox cbDataFolder;
        private CheckBox cbExpressionFolder;

        public ExperimentSaveAsSettingsDialog()
        {
            cbDataFolder = new CheckBox { Text = "Include data folder", AutoSize = true };
            cbExpressionFolder = new CheckBox { Text = "Include expression folder", AutoSize = true };
            Button btOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button btCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(8) };
            panel.Controls.Add(cbDataFolder);
            panel.Controls.Add(cbExpressionFolder);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(btCancel);
            buttons.Controls.Add(btOK);
            Controls.Add(panel);
            Controls.Add(buttons);
            AcceptButton = btOK;
            CancelButton = btCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(300, 110);
        }

        public bool IncludeDataFolder
        {
            get { return cbDataFolder.Checked; }
        }

        public bool IncludeExpressionFolder
        {
            get { return cbExpressionFolder.Checked; }
        }
    }
}
