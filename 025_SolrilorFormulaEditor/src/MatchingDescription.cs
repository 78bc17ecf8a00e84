/*
 * Holds one match result, fixed at construction: whether it is a property access, the matched
 * text, and where the match starts and how long it is.
 */
namespace Solrilor.FormulaEditor
{
    public class MatchingDescription
    {
        private bool _isAccessProperty = false;

        public int Index { get; private set; } = -1;

        public int Length { get; private set; } = -1;

        public MatchingDescription(bool isAccessProperty, string value, int index, int length)
        {
            _isAccessProperty = isAccessProperty;
            Value = value;
            this.Index = index;
            Length = length;
        }

        public bool IsAccessProperty
        {
            get { return _isAccessProperty; }
        }

        public bool Success
        {
            // A match counts only when it has a start and at least one character, so index 0 with
            // length 0 reports false, and so does index -1.
            get { return ((Index >= 0) && (Length > 0)); }
        }

        public string Value { get; private set; }
    }
}
