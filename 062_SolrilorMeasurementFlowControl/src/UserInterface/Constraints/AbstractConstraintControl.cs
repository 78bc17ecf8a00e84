/*
 * Base class for WinForms editors of one constraint value. Subclasses override Value and LabelText
 * and call RaiseValueChangedEvent when their inner control changes, so code holding an
 * IConstraintControl can read Value and listen to ValueChanged. The constructor defaults ShowLabel
 * to true and SetPreferredWidth to false, and subclass constructors may override both.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    [TypeDescriptionProvider(typeof(Solrilor.Controls.AbstractControlDescriptionProvider<AbstractConstraintControl, UserControl>))]
    public abstract class AbstractConstraintControl : UserControl, IConstraintControl
    {
        public AbstractConstraintControl()
        {
            DoubleBuffered = true;
            ShowLabel = true;
            SetPreferredWidth = false;
        }

        public virtual IMfcExternals MpcExternals { get; set; }

        public virtual string LabelText { get; set; }

        public bool ShowLabel { get; set; }

        public virtual object Value { get; set; }

        public bool SetPreferredWidth { get; set; }

        public event EventHandler ValueChanged;

        /// <summary>
        /// Fires ValueChanged with this control as sender, or does nothing when no handler is
        /// attached.
        /// </summary>
        protected void RaiseValueChangedEvent()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AbstractConstraintControl
            // 
            this.Name = "AbstractConstraintControl";
            this.Size = new System.Drawing.Size(428, 453);
            this.ResumeLayout(false);
        }

        int IConstraintControl.Width
        {
            get { return this.Width; }
        }

        int IConstraintControl.Height
        {
            get { return this.Height; }
        }
    }
}
