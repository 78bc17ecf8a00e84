/*
 * Constraint for pause-dialog settings, whose values travel as serialized PauseData text. The
 * three-argument Validate turns that text back into a PauseData object, and
 * GetStringRepresantation produces the text from an argument. A PauseConstraintUserControl is
 * created when CreateControl is called.
 */
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;
using System.Windows.Forms;
using Solrilor.Utils;

namespace Solrilor.MeasurementFlowControl
{
    public class PauseConstraint : Constraint
    {
        private IConstraintControl _control;

        public PauseConstraint(string name)
            : base(name)
        {
        }

        public override IConstraintControl Control
        {
            get { return _control; }
        }

        public override IConstraintControl CreateControl(TableLayoutPanel table, int rowIdx, int colIdx)
        {
            _control = new PauseConstraintUserControl();
            return _control;
        }

        public override void DisposeControl()
        {
            ((PauseConstraintUserControl)_control).Dispose();
        }

        public override bool Validate(string value, bool isOptional)
        {
            // Accepts every string, so the three-argument overload always goes on to
            // deserialization and does not reject malformed text here.
            return true;
        }

        public override bool Validate(string value, bool isOptional, out object result)
        {
            if (this.Validate(value, isOptional))
            {
                result = ObjectHelper.DeserializeObject<PauseData>(value);
                return true;
            }

            result = null;
            return false;
        }

        public override string GetStringRepresantation(SequenceArgument arg)
        {
            // The argument's Value must be a PauseData, otherwise the cast throws
            // InvalidCastException.
            return ObjectHelper.SerializeObjectUTF8((PauseData)arg.Value);
        }
    }
}
