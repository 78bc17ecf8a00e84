using System;
using System.IO;
using System.Windows.Forms;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;

namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Like FilepathConstraint, but it also carries a file type and filter index for the dialog,
    /// and the open dialog is on by default.
    /// </summary>
    public class FilepathExpConstraint : Constraint
    {
        private IConstraintControl _control;

        public FilepathExpConstraint(string name, string filterExtension, FileConstraintType fileType)
            : base(name)
        {
            // Set before the other properties so it defaults to true for both constructors;
            // callers may change it afterwards.
            ShowOpenFileDialog = true;
            FilterExtension = filterExtension;
            FileType = fileType;
        }

        public FilepathExpConstraint(string name, string filterExtension, int filterIndex, FileConstraintType fileType)
            : this(name, filterExtension, fileType)
        {
            // Used only by this constructor; otherwise the filter index keeps the int default of
            // zero.
            FilterIndex = filterIndex;
        }

        public override IConstraintControl Control
        {
            get { return _control; }
        }

        public bool ShowOpenFileDialog { get; set; }

        public string FilterExtension { get; set; }

        public int FilterIndex { get; set; }

        public FileConstraintType FileType { get; set; }

        public override IConstraintControl CreateControl(TableLayoutPanel table, int rowIdx, int colIdx)
        {
            var control = new FilepathExpConstraintControl();
            control.ShowOpenDialog = ShowOpenFileDialog;
            control.FilterExtension = FilterExtension;
            control.FilterIndex = FilterIndex;
            control.FileType = FileType;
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
            // The same rules as FilepathConstraint: an empty optional value passes, and a null
            // required value throws.
            if (isOptional && string.IsNullOrEmpty(value))
            {
                value = "";
                return true;
            }

            bool isValid = value.IndexOfAny(Path.GetInvalidPathChars()) == -1;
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
