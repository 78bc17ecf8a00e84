// Stand-in for WRM.Windows.Forms.PropertyPane: one page of a PropertyTree; its Text is the node
// text in the tree, its controls are shown when the node is selected.
using System.ComponentModel;
using System.Windows.Forms;

namespace WRM.Windows.Forms
{
    public class PropertyPane : Panel, ISupportInitialize
    {
        public int ImageIndex { get; set; } = -1;

        public int SelectedImageIndex { get; set; } = -1;

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
