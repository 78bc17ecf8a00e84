// Stand-in for System.Windows.Forms.RibbonItem: the base of everything placed on a ribbon panel
// or in the orb menu. Items are components that can be data bound (Enabled, Checked, ...); the
// ribbon shows each through a WinForms control that it keeps in step with the item.
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public abstract class RibbonItem : Component, IBindableComponent
    {
        private string _text;
        private Image _image;
        private Image _smallImage;
        private bool _enabled = true;
        private string _toolTip;
        private ControlBindingsCollection _dataBindings;
        private BindingContext _bindingContext;

        /// <summary>The control that shows this item while the ribbon shows it.</summary>
        internal Control HostControl { get; set; }

        /// <summary>The ribbon the item is shown on.</summary>
        internal Ribbon Owner { get; set; }

        public event EventHandler Click;

        [Localizable(true)]
        public virtual string Text
        {
            get { return _text; }
            set { _text = value; UpdateHostControl(); Owner?.Relayout(); }
        }

        public virtual Image Image
        {
            get { return _image; }
            set { _image = value; UpdateHostControl(); Owner?.Relayout(); }
        }

        public virtual Image SmallImage
        {
            get { return _smallImage; }
            set { _smallImage = value; UpdateHostControl(); }
        }

        public virtual bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                UpdateHostControl();
            }
        }

        [Localizable(true)]
        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; Owner?.SetToolTip(this); }
        }

        public Image ToolTipImage { get; set; }

        /// <summary>Kept as set; the items here are enabled through Enabled alone.</summary>
        public bool? CancelEnable { get; set; }

        public object Tag { get; set; }

        public ControlBindingsCollection DataBindings
        {
            get { return _dataBindings ?? (_dataBindings = new ControlBindingsCollection(this)); }
        }

        public BindingContext BindingContext
        {
            get { return _bindingContext ?? (_bindingContext = new BindingContext()); }
            set { _bindingContext = value; }
        }

        /// <summary>Raises Click as a user's click on the item does.</summary>
        internal virtual void PerformClick()
        {
            if (Enabled)
                OnClick(EventArgs.Empty);
        }

        protected virtual void OnClick(EventArgs e)
        {
            Click?.Invoke(this, e);
        }

        /// <summary>Creates the control that shows this item on a ribbon panel.</summary>
        internal abstract Control CreateHostControl();

        /// <summary>Brings the host control in step with the item's properties.</summary>
        internal virtual void UpdateHostControl()
        {
            if (HostControl == null)
                return;
            HostControl.Enabled = _enabled;
            HostControl.Invalidate();
        }
    }
}
