using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.TransPC.Devices.UserInterface
{
    /// <summary>
    /// A dialog around the device finder panel: it searches the network on opening and closes with
    /// OK once the user has connected the devices chosen.
    /// </summary>
    public class DeviceFinderDialog : Form
    {
        private readonly FinderUserControl _finder;

        public DeviceFinderDialog()
        {
            _finder = new FinderUserControl();
            _finder.Dock = DockStyle.Fill;
            _finder.Connect += Finder_Connect;
            Controls.Add(_finder);
            Text = "TransPC Device Finder";
            ClientSize = new Size(820, 400);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
        }

        private void Finder_Connect(object sender, DeviceEventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
    }
}
