/*
 * Describes a channel-list argument kept as comma-separated text: any text is accepted, and
 * Validate with a result splits it into a list of strings. GetStringRepresantation joins an
 * argument's StringList back with commas through ConstraintHelper. The EnableReduction flag is
 * fixed at construction and copied onto each control that CreateControl builds.
 */
using System.Windows.Forms;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;

namespace Solrilor.MeasurementFlowControl
{
    public class ChannelConstraint : Constraint
    {
        private IConstraintControl _control;
        private bool _enableReduction = true;

        public ChannelConstraint(string name)
            : base(name)
        {
            EnableReduction = true;
        }

        /// <summary>
        /// Runs the one-argument constructor first, which sets EnableReduction to true, then
        /// overwrites it with the given value.
        /// </summary>
        public ChannelConstraint(string name, bool enableReduction)
            : this(name)
        {
            EnableReduction = enableReduction;  
        }

        public override IConstraintControl Control
        {
            get { return _control; }
        }

        public bool EnableReduction
        {
            get { return _enableReduction; }
            private set
            {
                _enableReduction = value;
            }
        }

        public override IConstraintControl CreateControl(TableLayoutPanel table, int rowIdx, int colIdx)
        {
            _control = new ChannelConstraintControl();
            (_control as ChannelConstraintControl).EnableReduction = EnableReduction;
            return _control;
        }

        public override void DisposeControl()
        {
            ((System.Windows.Forms.Control)_control).Dispose();
            _control = null;
        }

        public override bool Validate(string value, bool isOptional)
        {
            return true;
        }

        public override bool Validate(string value, bool isOptional, out object result)
        {
            // Example: "Ch1,Ch2" gives the list ["Ch1", "Ch2"]; an empty string gives a list with
            // one empty item, and it is still reported valid.
            result = ConstraintHelper.GetStringList(value);
            return true;
        }

        public override string GetStringRepresantation(SequenceArgument arg)
        {
            return ConstraintHelper.GetValue(arg);
        }
    }
}
