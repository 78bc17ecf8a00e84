/*
 * Builds a dialog whose only content is a SampleRateControl, created from the dialog and the given
 * TimebaseInfos and docked to fill, and exposes that control through a read-only property.
 */
#region using statements
using System.Collections.Generic;

using Solrilor.Graph;
using System.Windows.Forms;
using Solrilor.TpcAccess.Enumerations;
using System.Drawing;
using Solrilor.Scope;
using Solrilor.Graph.Layout;
using Solrilor.Graph.Drawing;
using Solrilor.TransPC.ControlPanel;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices;
using Solrilor.Controls;
#endregion
namespace Solrilor.Scope
{
    public class TimebaseDialog:DialogDrawing
    {
        SampleRateControl _SampleRateControl;
        /// <summary>
        /// The auto block size flag is copied once here; later changes to
        /// timebaseInfo.AutoBlockSize do not reach the control.
        /// </summary>
        public TimebaseDialog(TimebaseInfos timebaseInfo)
        {
            this.Width = 70;
            this.Height = 50;
            
            _SampleRateControl = new SampleRateControl(this, timebaseInfo);
            _SampleRateControl.AutoBlocksize = timebaseInfo.AutoBlockSize;
            _SampleRateControl.BackColor = Color.Black;
            // Anchored at origin (0,0) and docked to fill the dialog.
            this.Controls.Add(new KeyValuePair<System.Windows.Forms.Control, ControlInfo>(_SampleRateControl, new ControlInfo(new PointF(0, 0), Solrilor.Graph.Layout.DockStyle.Fill, 10)));
        }
        public SampleRateControl SampleRateControl
        {
            get
            {
                return _SampleRateControl;
            }
        }
    }

}
