/*
 * A picture-box surface that hosts one ChannelBoxDialog and shows it as a popup over a parent
 * control. ShowDialog adds the surface to the parent, brings it to the front, sizes it, keeps it
 * inside the parent's right edge, and then passes the waveform to the inner dialog. RemoveItself
 * only hides it.
 */
using System.Drawing;
using System.Windows.Forms;

using Solrilor.Controls;
using Solrilor.Graph.Drawing;
using Solrilor.TransPC.ColorSystem;

namespace Solrilor.Scope
{
    public class ChannelDialog : DialogSurface
    {
        private ChannelBoxDialog _dialog;
        private Control _parent;
        private bool _initialized = false;

        public ChannelDialog()
            : base()
        {
            _dialog = new ChannelBoxDialog(this);
            _dialog.SetMargin(1);
            this.AddDrawingElement(_dialog);
            _dialog.PlaceControls();
            UpdateSize();
        }
        
        private void UpdateSize() {
            // The size is the range/offset control's preferred size plus a margin of 25 in each
            // direction, converted to pixels for the current font.
            this.Width = _dialog.RangeOffsetControl.PreferredSize.Width + Utils.GDI.DIP.ToFontWidthPixels(25);
            this.Height = _dialog.RangeOffsetControl.PreferredSize.Height + Utils.GDI.DIP.ToFontHeightPixels(25);
        }
        
        public void ShowDialog(Control parent, InputColorItem ytWaveform, int xPos, int yPos) {
            if (parent == null) {
                return;
            }

            //add Dialog to Parent
            if (!_initialized) {
                parent.Controls.Add(this);
                parent.Controls.SetChildIndex(this, 0);
            }
            
            UpdateSize();

            //align Dialog to parent
            if (xPos + this.Width > parent.ClientSize.Width) {
                xPos = parent.ClientSize.Width - this.Width;
            }

            this.Location = new Point(xPos, yPos);
            this.Visible = true;
            _parent = parent;
            _dialog.Waveform = ytWaveform;
        }

        public void RemoveItself() {
            this.Visible = false;
        }
    }
}
