using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// Scrolling panel that stretches its children in one direction: with Horizontally every child
    /// is at least as wide as the panel (it may grow wider and scroll), with Vertically at least as
    /// high. A child that sizes itself to its content keeps doing so, the panel only raises its
    /// minimum size when content or panel change.
    /// </summary>
    public class ExtendedPanel : Panel
    {
        private StretchingMode _stretching = StretchingMode.None;

        public ExtendedPanel()
        {
            AutoScroll = true;
        }

        [DefaultValue(StretchingMode.None)]
        public StretchingMode Stretching
        {
            get { return _stretching; }
            set
            {
                _stretching = value;
                PerformLayout();
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            Size client = ClientSize;
            foreach (Control child in Controls)
            {
                if (_stretching == StretchingMode.Horizontally)
                    child.MinimumSize = new Size(client.Width - child.Margin.Horizontal, 0);
                else if (_stretching == StretchingMode.Vertically)
                    child.MinimumSize = new Size(0, client.Height - child.Margin.Vertical);
            }
            base.OnLayout(levent);
        }
    }
}
