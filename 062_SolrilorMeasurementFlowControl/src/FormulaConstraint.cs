using Solrilor.Experiment;
using System.Windows.Forms;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;
using Solrilor.FormulaEditor;
using Solrilor.Utils;

namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Its argument is a formula object stored as serialized text; the edit control fills all
    /// remaining height of the table.
    /// </summary>
    public class FormulaConstraint : Constraint
    {
        private IConstraintControl _control;

        public FormulaConstraint(string name) : base(name)
        {
            
        }

        public override IConstraintControl Control
        {
            get { return _control; }
        }

        public override IConstraintControl CreateControl(TableLayoutPanel table, int rowIdx, int colIdx)
        {
            _control = new FormulaConstraintControl();
            // Makes this row take the spare height of the panel so the formula editor can grow;
            // rowIdx must already have a row style or this throws.
            table.RowStyles[rowIdx].SizeType = SizeType.Percent;
            table.RowStyles[rowIdx].Height = 100;
            (_control as FormulaConstraintControl).Dock = DockStyle.Fill;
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
            // Validation always reports success; text that cannot be deserialized is not caught
            // here, and what this returns on such text depends on DeserializeObject.
            result = value.DeserializeObject<FormulaAttachement>();
            return true;
        }

        public override string GetStringRepresantation(SequenceArgument arg)
        {
            // The inverse of Validate: the object is serialized back to text so it can be stored
            // and parsed again.
            return ((FormulaAttachement)arg.Value).SerializeObjectUTF8();
        }
    }
}
