using System.ComponentModel;
using System.Windows.Forms.Design;
using Solrilor.Controls.Containers;

namespace Solrilor.Controls.Designers
{
    /// <summary>
    /// Design-time support for CloseContainer: controls dropped on it go into its content panel.
    /// </summary>
    public class CloseContainerDesigner : ParentControlDesigner
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            CloseContainer container = component as CloseContainer;
            if (container != null)
                EnableDesignMode(container.Content, "Content");
        }
    }
}
