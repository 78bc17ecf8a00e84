using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Solrilor.Utils;

namespace Solrilor.SyroRen
{
    /// <summary>
    /// Logo, program name, version, company and copyright of the File Viewer.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            var ar = AssemblyReader.FromType<AboutBox>();
            var copyright = ar.GetAssemblyAttribute<AssemblyCopyrightAttribute>();

            Text = "About " + Program.ExeName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 190);

            var logo = new PictureBox { Image = Resource1.SolrilorLogoWithWebsite_Transparent, SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle(12, 12, 96, 96) };
            var labels = new Label
            {
                Name = "labelInfo",
                Bounds = new Rectangle(120, 12, 288, 120),
                Text = string.Format("File Viewer\r\nVersion {0}\r\n{1}\r\n{2}", ar.AssemblyFileVersion, ar.CompanyName, copyright != null ? copyright.Copyright : "")
            };
            var okButton = new Button { Name = "okButton", Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(333, 155, 75, 23) };
            Controls.AddRange(new Control[] { logo, labels, okButton });
            AcceptButton = okButton;
            CancelButton = okButton;
        }
    }
}
