using System.Windows.Forms;
using Solrilor.Utils.Collections;

namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// The view modes in which one child of a viewer panel is shown. It starts with the mode the
    /// panel had when the child was added.
    /// </summary>
    public class ControlViewMode
    {
        public ControlViewMode(Control control, string viewMode)
        {
            Control = control;
            ViewModes.Add(viewMode);
        }

        public Control Control { get; }

        public ListWithEvents<string> ViewModes { get; } = new ListWithEvents<string>();
    }
}
