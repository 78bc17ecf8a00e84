using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls.Overlays
{
    /// <summary>
    /// What a TextOverlay shows and over which control.
    /// </summary>
    public class OverlaySettings
    {
        public OverlaySettings(Control owner, string text, Image image)
        {
            Owner = owner;
            Text = text;
            Image = image;
        }

        public Control Owner { get; }

        public string Text { get; }

        public Image Image { get; }
    }
}
