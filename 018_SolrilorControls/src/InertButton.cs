/*
 * A button with the Selectable style turned off, so it cannot receive focus.
 */
using System.Windows.Forms;

namespace Solrilor.Controls
{
    public class InertButton : Button
    {
        public InertButton()
        {
            this.SetStyle(ControlStyles.Selectable, false);
        }
    }
}
