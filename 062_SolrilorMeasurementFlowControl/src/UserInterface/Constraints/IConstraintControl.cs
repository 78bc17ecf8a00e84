using System;


namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    /// <summary>
    /// This interface defines what a constraint control should implement
    /// to be usefull as a constraint input control.
    /// </summary>
    public interface IConstraintControl
    {
        /// <summary>
        /// Gives the control access to the host application, for example its main form and
        /// services.
        /// </summary>
        IMfcExternals MpcExternals { get; set; }

        string LabelText { get; set; }

        bool ShowLabel { get; set; }

        /// <summary>
        /// Setting Value in code may also raise ValueChanged, so handlers should not assume user
        /// input.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// When true, the control is expected to size itself; Width and Height report the resulting
        /// size.
        /// </summary>
        bool SetPreferredWidth { get; set; }

        int Width { get; }

        int Height { get; }

        /// <summary>
        /// This event is fired whenever the value of the input control has
        /// been changed. Note that this is not necessarily because of user
        /// interaction.
        /// </summary>
        event EventHandler ValueChanged;
    }
}
