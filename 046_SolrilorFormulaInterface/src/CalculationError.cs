/*
 * Holds one formula calculation error: which formula failed, when, where in the source, the
 * message, and whether the formula stopped. CalculationErrorEventArgs wraps such an error so it
 * can be passed to event handlers. All values are set once through a constructor, and every
 * property is read-only afterwards.
 */
using System;

namespace Solrilor.FormulaInterface
{
    public class CalculationError
    {
        private string _text;

        private string _sourcePath;

        private bool _formulaStopped;

        /// <summary>
        /// For errors with no known location, this passes -1 for line, position and length, uses
        /// the current local time, leaves both source strings empty, and marks the formula as not
        /// stopped.
        /// </summary>
        public CalculationError(string formulaId, string text) : this(formulaId, DateTime.Now, -1, -1, -1, text, "", "", false) { }

        /// <summary>
        /// These initializers are always overwritten, because the short constructor also runs the
        /// full one.
        /// </summary>
        private int _pos = -1;
        private int _length = -1;
        private string _additionalSourceDescription = "";

        /// <summary>
        /// Pos and Length mark the span within line lineNr. -1 means unknown.
        /// </summary>
        public CalculationError(string formulaId, DateTime dateTime, int lineNr, int pos, int length, string text,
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

        public string FormulaId { get; private set; }

        public DateTime DateTime { get; private set; }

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

        public string SourcePath
        {
            get { return _sourcePath; }
        }

        public string AdditionalSourceDescription
        {
            get { return _additionalSourceDescription; }
        }

        public bool FormulaStopped
        {
            get { return _formulaStopped; }
        }
    }

    public class CalculationErrorEventArgs : EventArgs
    {
        public CalculationErrorEventArgs(CalculationError calculationError)
        {
            Error = calculationError;
        }

        public CalculationError Error { get; private set; }
    }
}
