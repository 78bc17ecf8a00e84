using System;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Event used for next step debug interface
    /// </summary>
    public class NextStepEvent : EventArgs
    {
        /// <summary>
        /// Line number where the debugger stopped.
        /// </summary>
        private int _LineNr;

        public NextStepEvent(int LineNr)
            : base()
        {
            _LineNr = LineNr;
        }

        public int LineNr
        {
            get { return _LineNr; }
        }
    }
}
