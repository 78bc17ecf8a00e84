/*
 * Gives the accordion design-time support by listening to its expander list. Each newly added
 * expander becomes a design-enabled child named Expander plus its list index, so it can be
 * selected and edited on the form. CanParent accepts any non-null control, or any designer that
 * has a control.
 */
using System;
using Solrilor.Utils.Collections;
using Solrilor.Controls.Containers;

namespace Solrilor.Controls.Accordion
{
    public class AccordionDesigner : System.Windows.Forms.Design.ParentControlDesigner
    {

        AccordionControl _accordion;

        public override void Initialize(System.ComponentModel.IComponent component)
        {
            base.Initialize(component);

            // For any other component, _accordion stays null and no list handler is attached.
            if (this.Control is AccordionControl)
            {
                _accordion = (AccordionControl)Control;
                _accordion.Expanders.SuspendableListChanged += Expanders_ListChanged;
            }

        }

        void Expanders_ListChanged(object sender, ListChangedEventArgs<Expander> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.ItemAdded:
                    var itemArgs = (ItemEventArgs<Expander>)e;
                    EnableDesignMode(itemArgs.Item, "Expander" + itemArgs.Index.ToString());
                    break;
            }
        }

        public override bool CanParent(System.Windows.Forms.Control control)
        {
            return true ? control != null : false;
        }

        public override bool CanParent(System.Windows.Forms.Design.ControlDesigner controlDesigner)
        {
            return true ? controlDesigner != null && controlDesigner.Control != null : false;
        }

    }
}
