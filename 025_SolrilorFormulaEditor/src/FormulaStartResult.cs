using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Outcome of starting a formula calculation (FormulaCalculation.StartCalc).
    /// </summary>
    public class FormulaStartResult
    {
        public FormulaStartResult(bool started)
        {
            Started = started;
        }

        public FormulaStartResult(bool started, CalculationError error) : this(started)
        {
            Error = error;
        }

        public bool Started { get; }

        /// <summary>
        /// Why the calculation did not start; null when there is none.
        /// </summary>
        public CalculationError Error { get; }
    }
}
