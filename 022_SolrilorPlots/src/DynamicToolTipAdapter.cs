/*
 * Sets a tooltip caption on a control and tracks, in a three-state flag, whether the tooltip has
 * popped up since the current caption cycle began. Null means idle, false means a Popup handler is
 * waiting, and true means the handler has fired and unhooked itself. While the handler is waiting,
 * each new caption first clears the old one before it is set.
 */
using System.Windows.Forms;

namespace Solrilor.Plots
{
    class DynamicToolTipAdapter
    {
        System.Windows.Forms.ToolTip toolTip;
        bool? visible;
       
        void toolTip_Popup(object sender, PopupEventArgs e)
        {
            visible = true;
            toolTip.Popup -= new PopupEventHandler(toolTip_Popup);
        }

        public ToolTip ToolTip
        {
            get
            {
                return toolTip;
            }
            set
            {
                if(toolTip != null)
                {
                    if(visible == false)
                        toolTip.Popup -= new PopupEventHandler(toolTip_Popup);
                }
                toolTip = value;
                visible = null;
            }
        }

        public void SetToolTip(Control control, string caption)
        {
            if (toolTip == null)
                return;

            // An unchanged caption returns early, so repeated calls do not reset the tooltip.
            if(caption == toolTip.GetToolTip(control))
                return;

            if (caption == null)
            {
                if (visible == false)
                    toolTip.Popup -= new PopupEventHandler(toolTip_Popup);

                visible = null;
                toolTip.SetToolTip(control, null);
                return;
            }

            if(!visible.HasValue)
            {
                toolTip.Popup += new PopupEventHandler(toolTip_Popup);
                visible = false;
            }
            
            if(visible == false)
                toolTip.SetToolTip(control, null);
            toolTip.SetToolTip(control, caption);
        }
    }
}
