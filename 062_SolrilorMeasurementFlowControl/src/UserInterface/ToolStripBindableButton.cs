using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    /// <summary>
    /// A tool strip button whose properties (Enabled, Checked ...) can be data-bound like those of
    /// a control.
    /// </summary>
    public class ToolStripBindableButton : ToolStripButton, IBindableComponent
    {
        private ControlBindingsCollection _dataBindings;
        private BindingContext _bindingContext;

        public ControlBindingsCollection DataBindings
        {
            get
            {
                if (_dataBindings == null)
                {
                    _dataBindings = new ControlBindingsCollection(this);
                }
                return _dataBindings;
            }
        }

        public BindingContext BindingContext
        {
            get
            {
                if (_bindingContext == null)
                {
                    _bindingContext = new BindingContext();
                }
                return _bindingContext;
            }
            set { _bindingContext = value; }
        }
    }
}
