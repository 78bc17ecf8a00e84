using System;
using System.IO;
using System.Windows.Forms;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;

namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// A path setting checked only for invalid path characters and emptiness; whether the file
    /// exists is not checked.
    /// </summary>
    public class FilepathConstraint : Constraint
    {
        private IConstraintControl _control;

        public FilepathConstraint(string name, string filterExtension)
            : base(name)
        {
            FilterExtension = filterExtension;
        }

        public FilepathConstraint(string name, string filterExtension, bool showOpenDialog)
            : this(name, filterExtension)
        {
            ShowOpenDialog = showOpenDialog;
        }

        public override IConstraintControl Control
        {
            get { return _control; }
        }

        public string FilterExtension { get; set; }

        public bool ShowOpenDialog { get; set; }

        public override IConstraintControl CreateControl(TableLayoutPanel table, int rowIdx, int colIdx)
        {
            var control = new FilepathConstraintControl();
            // The settings are copied when the control is created; later changes to these
            // properties do not reach an existing control.
            control.FilterExtension = FilterExtension;
            control.ShowOpenDialog = ShowOpenDialog;
            _control = control;
            return Control;
        }

        public override void DisposeControl()
        {
            ((System.Windows.Forms.Control)Control).Dispose();
            _control = null;
        }

        public override bool Validate(string value, bool isOptional)
        {
            // An empty optional path counts as valid; assigning "" only changes the local copy, so
            // the caller still sees the original null or empty value.
            if (isOptional && string.IsNullOrEmpty(value))
            {
                value = "";
                return true;
            }

            // A null required value reaches IndexOfAny and throws instead of returning false.
            bool isValid = value.IndexOfAny(Path.GetInvalidPathChars()) == -1;
            // Without this an empty required path would pass, since it contains no invalid
            // characters.
            isValid &= !string.IsNullOrEmpty(value);
            return isValid;
        }

        public override bool Validate(string value, bool isOptional, out object result)
        {
            if (Validate(value, isOptional))
            {
                result = value;
                return true;
            }

            result = null;
            return false;
        }
    }
}
