/*
 * Validates a string value against either a regular expression or a character-count range and owns
 * the user interface control that edits it. A regex set by the constructor takes precedence, so
 * the length limits are then ignored. The emptiness check runs before either test. A control made
 * by CreateControl is kept so that Control can return it and DisposeControl can release it.
 */
using System.Text.RegularExpressions;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl
{
    public class StringConstraint : Constraint
    {

        private Regex _regex;

        private IConstraintControl _control;

        /// <summary>
        /// -1 means no limit. If either bound is -1, Validate skips the whole length test.
        /// </summary>
        private int _minCharacterCount = -1;
        private int _maxCharacterCount = -1;

        private bool _canBeEmpty = true;


        public StringConstraint(string name)
            :base(name)
        { }

        public StringConstraint(string name, int minCharacterCount, int maxCharacterCount)
            : this(name)
        {
            MinCharacterCount = minCharacterCount;
            MaxCharacterCount = maxCharacterCount;
        }

        public StringConstraint(string name, string regexPattern)
            : this(name)
        {
            _regex = new Regex(regexPattern);
        }

        public bool CanBeEmpty
        {
            get { return _canBeEmpty; }
            set { _canBeEmpty = value; }
        }


        public int MaxCharacterCount
        {
            get { return _maxCharacterCount; }
            set { _maxCharacterCount = value; }
        }

        public int MinCharacterCount
        {
            get { return _minCharacterCount; }
            set { _minCharacterCount = value; }
        }

        public override IConstraintControl Control
        {
            get { return _control; }
        }

        /// <summary>
        /// Replaces the stored control with a new StringConstraintControl on each call and returns
        /// that same instance through Control.
        /// </summary>
        public override IConstraintControl CreateControl(TableLayoutPanel table, int rowIdx, int colIdx)
        {
            _control = new StringConstraintControl();
            return Control;
        }

        /// <summary>
        /// Expects CreateControl to have run first, because the stored control is cast to a
        /// WinForms Control before being disposed.
        /// </summary>
        public override void DisposeControl()
        {
            ((System.Windows.Forms.Control)Control).Dispose();
            _control = null;
        }


        public override bool Validate(string value, bool isOptional)
        {

            if (!CanBeEmpty && string.IsNullOrEmpty(value))
                return false;


            // A match anywhere in the value succeeds unless the pattern itself is anchored.
            if (_regex != null)
            {
                var m = _regex.Match(value);
                return m.Success;
            }
            else
            {
                // With min 2 and max 5, "abc" (length 3) passes and "abcdef" (length 6) fails.
                // Both bounds are inclusive.
                return MinCharacterCount == -1 || MaxCharacterCount == -1 ||
                        (MinCharacterCount <= value.Length && value.Length <= MaxCharacterCount);
            }
        }

        /// <summary>
        /// On success the validated string itself becomes the result. On failure the result is
        /// null.
        /// </summary>
        public override bool Validate(string value, bool isOptional, out object result)
        {
            if (this.Validate(value, isOptional))
            {
                result = value;
                return true;
            }
            result = null;
            return false;
        }
    }
}
