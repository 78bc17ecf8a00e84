using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// The content area of a CloseContainer or Expander. It can size itself to its children in one
    /// direction only: AutoSizeOnlyHorizontally takes the children's width and keeps the height it
    /// is given, AutoSizeOnlyVertically the other way round.
    /// </summary>
    public class ContentPanel : Panel
    {
        private bool _autoSizeOnlyHorizontally;
        private bool _autoSizeOnlyVertically;

        [Browsable(true)]
        [DefaultValue(false)]
        public bool AutoSizeOnlyHorizontally
        {
            get { return _autoSizeOnlyHorizontally; }
            set
            {
                _autoSizeOnlyHorizontally = value;
                UpdateAutoSize();
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool AutoSizeOnlyVertically
        {
            get { return _autoSizeOnlyVertically; }
            set
            {
                _autoSizeOnlyVertically = value;
                UpdateAutoSize();
            }
        }

        private void UpdateAutoSize()
        {
            if (_autoSizeOnlyHorizontally || _autoSizeOnlyVertically)
            {
                AutoSizeMode = AutoSizeMode.GrowAndShrink;
                AutoSize = true;
            }
            PerformLayout();
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size preferred = base.GetPreferredSize(proposedSize);
            if (_autoSizeOnlyHorizontally && !_autoSizeOnlyVertically)
                return new Size(preferred.Width, Height);
            if (_autoSizeOnlyVertically && !_autoSizeOnlyHorizontally)
                return new Size(Width, preferred.Height);
            return preferred;
        }
    }
}
