/*
 * Event data describing one interpreter error: formula id, time, line number, position, length,
 * message text, source path, an extra description and whether the formula was stopped. The
 * constructor sets every value once, and read-only properties expose them.
 */
using System;

namespace Solrilor.FormulaEditor
{
    public class InterpreterError : EventArgs
    {
        private string _text;
        private string _sourcePath;
        private bool _formulaStopped;
        /// <summary>
        /// The constructor always replaces the -1 and empty-string initializers, so these fields
        /// hold whatever the caller passed, null included.
        /// </summary>
        private int _pos = -1;
        private int _length = -1;
        private string _additionalSourceDescription = "";

        /// <summary>
        /// Creates a new instance of InterpreterError.
        /// </summary>
        public InterpreterError(string formulaId, DateTime dateTime, int lineNr, int pos, int length, string text, 
            string sourcePath, string additionalSourceDescription, bool formulaStopped)
        {
            FormulaId = formulaId;
            DateTime = dateTime;
            LineNr = lineNr;
            _pos = pos;
            _length = length;
            _text = text;
            _sourcePath = sourcePath;
            _additionalSourceDescription = additionalSourceDescription;
            _formulaStopped = formulaStopped;
        }

        /// <summary>
        /// The setters are private and only the constructor assigns them, so an instance does not
        /// change after creation.
        /// </summary>
        public string FormulaId { get; private set; }

        public DateTime DateTime { get; private set; }

        /// <summary>
        /// The line number.
        /// </summary>
        public int LineNr { get; private set; }

        public int Pos
        {
            get { return _pos; }
        }

        public int Length
        {
            get { return _length; }
        }

        public string Text
        {
            get { return _text; }
        }

        /// <summary>
        /// The path of the print function where the error attempted output to
        /// </summary>
        public string SourcePath
        {
            get { return _sourcePath; }
        }

        public string AdditionalSourceDescription
        {
            get
            {
                return _additionalSourceDescription;
            }
        }

        public bool FormulaStopped
        {
            get { return _formulaStopped; }
        }
    }
}
