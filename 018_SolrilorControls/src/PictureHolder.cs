using System.Windows.Forms;

namespace Solrilor.Controls
{
    /// <summary>
    /// Picture box for previews: the image is scaled to fit, keeping its aspect ratio, and centred.
    /// </summary>
    public class PictureHolder : PictureBox
    {
        public PictureHolder()
        {
            SizeMode = PictureBoxSizeMode.Zoom;
        }
    }
}
