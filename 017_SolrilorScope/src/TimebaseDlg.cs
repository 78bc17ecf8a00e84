using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Solrilor.Scope
{
    /// <summary>
    /// Drawing surface for dialog controls with a DrawingControl.
    /// </summary>
    public class TimebaseDlg : DialogSurface
    {
        private TimebaseDialog _dialog;
        private Control _parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimebaseDlg"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        public TimebaseDlg(TimebaseInfos info)
        {
            // The margin is set before the dialog is added and its controls are placed, so the
            // layout already accounts for it.
            _dialog = new TimebaseDialog(info);
            _dialog.SetMargin(1f);
            this.AddDrawingElement(_dialog);
            _dialog.PlaceControls();
            UpdateSize();
        }

        /// <summary>
        /// Gets the dialog.
        /// </summary>
        /// <value>The dialog.</value>
        public TimebaseDialog Dialog
        {
            get { return _dialog; }
        }

        /// <summary>
        /// The surface is sized from the sample-rate control's preferred size plus 25 font-scaled
        /// units of padding in each direction.
        /// </summary>
        private void UpdateSize()
        {
            this.Width = _dialog.SampleRateControl.PreferredSize.Width + Utils.GDI.DIP.ToFontWidthPixels(25);
            this.Height = _dialog.SampleRateControl.PreferredSize.Height + Utils.GDI.DIP.ToFontHeightPixels(25);
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="xPos">The X pos.</param>
        /// <param name="yPos">The Y pos.</param>
        public void ShowDialog(Control parent, int xPos, int yPos)
        {
            if (parent == null)
                return;

            parent.Controls.Add(this);
            // Index 0 puts this surface in front of the parent's other child controls.
            parent.Controls.SetChildIndex(this, 0);

            UpdateSize();

            // If the dialog would run past the parent's right edge, it is shifted left so its
            // right edge lines up with that edge.
            if (xPos + Width > parent.ClientSize.Width)
                xPos = parent.ClientSize.Width - Width;

            Location = new System.Drawing.Point(xPos, yPos);
            this._parent = parent;
        }

        /// <summary>
        /// Removes from parent.
        /// </summary>
        public void RemoveItself()
        {
            if (_parent != null)
                _parent.Controls.Remove(this);
            _parent = null;
        }
    }
}
