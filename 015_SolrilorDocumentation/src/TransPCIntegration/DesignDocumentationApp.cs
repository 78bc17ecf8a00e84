using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Documentation.TransPCIntegration
{
    /// <summary>
    /// Main window of the standalone documentation designer: one DesignDocumentation whose paper
    /// gets its Extern* adapters without a host behind them (they answer their defaults), and a
    /// File menu to open, save and print the layout.
    /// </summary>
    public class DesignDocumentationApp : Form
    {
        private const string LayoutFilter = "Documentation layout (*.xml)|*.xml";

        private DesignDocumentation _documentation;

        public DesignDocumentationApp()
        {
            _documentation = new DesignDocumentation();
            _documentation.Dock = DockStyle.Fill;
            _documentation.PaperView.SetExternElements(null, null);

            ToolStripMenuItem file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Open...", null, OpenLayout_Click);
            file.DropDownItems.Add("&Save...", null, SaveLayout_Click);
            file.DropDownItems.Add("&Print...", null, (s, e) => _documentation.Print(true));
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            MenuStrip menu = new MenuStrip();
            menu.Items.Add(file);

            Controls.Add(_documentation);
            Controls.Add(menu);
            MainMenuStrip = menu;
            Text = "Solrilor Documentation";
            ClientSize = new Size(1200, 800);
            StartPosition = FormStartPosition.CenterScreen;
        }

        public DesignDocumentation Documentation
        {
            get { return _documentation; }
        }

        private void OpenLayout_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = LayoutFilter;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    _documentation.LoadLayout(dlg.FileName);
            }
        }

        private void SaveLayout_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = LayoutFilter;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    _documentation.SaveLayout(dlg.FileName);
            }
        }
    }
}
