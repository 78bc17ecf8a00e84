using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Documentation.Layout;

namespace Solrilor.Skeletons.UserInterface
{
    /// <summary>
    /// Lets the user pick which of several documentation papers of a layout are loaded.
    /// </summary>
    public class DocumentationSelectionDialog : Form
    {
        private CheckedListBox lbPapers;
        private List<PaperViewDescription> _papers = new List<PaperViewDescription>();

        public DocumentationSelectionDialog()
        {
            lbPapers = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
            Button btOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button btCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(btCancel);
            buttons.Controls.Add(btOK);
            Controls.Add(lbPapers);
            Controls.Add(buttons);
            AcceptButton = btOK;
            CancelButton = btCancel;
            Text = SkeletonsResources.DocumentationPaper;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(300, 200);
        }

        public void AddItem(string name, PaperViewDescription paper)
        {
            lbPapers.Items.Add(name, true);
            _papers.Add(paper);
        }

        public IEnumerable<PaperViewDescription> CheckedItems
        {
            get { return lbPapers.CheckedIndices.Cast<int>().Select(i => _papers[i]).ToList(); }
        }
    }
}
