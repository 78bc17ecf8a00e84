using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Solrilor.Controls
{
    internal class ExtComboBoxDesinger : ParentControlDesigner
    {
        private ExtComboBox _comboBox;
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            if (this.Control is ExtComboBox)
            {
                _comboBox = (ExtComboBox)this.Control;
            }
        }

        public override bool CanParent(Control control)
        {
            return control != null;
        }

        public override bool CanParent(ControlDesigner controlDesigner)
        {
            if (controlDesigner != null && controlDesigner.Control != null)
            {
                return true;
            }
            return false;
        }

        public override SelectionRules SelectionRules
        {
            get
            {
                if (_comboBox.AutoSize)
                {
                    return SelectionRules.Moveable | SelectionRules.Locked;
                }
                return SelectionRules.Moveable | SelectionRules.RightSizeable;
            }

        }
    }

}
