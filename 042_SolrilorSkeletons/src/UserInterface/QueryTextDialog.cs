using System.Windows.Forms;

namespace Solrilor.Skeletons.UserInterface
{
    /// <summary>
    /// Asks for one line of text (e.g. a new page title).
    /// </summary>
    public class QueryTextDialog : Form
    {
        public Label label1;
        private TextBox tbText;

        public QueryTextDialog()
        {
            label1 = new Label { Text = SkeletonsResources.SetTitle, AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(4) };
            tbText = new TextBox { Dock = DockStyle.Top };
            Button btOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            Button btCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(btCancel);
            buttons.Controls.Add(btOK);
            Controls.Add(tbText);
            Controls.Add(label1);
            Controls.Add(buttons);
            AcceptButton = btOK;
            CancelButton = btCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(360, 100);
        }

        public string TextString
        {
            get { return tbText.Text; }
            set { tbText.Text = value; }
        }
    }
}
