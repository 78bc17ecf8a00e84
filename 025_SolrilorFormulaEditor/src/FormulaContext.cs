using System.Collections.Generic;
using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Options of one start of a formula calculation in the editor (see
    /// FormulaEditorManager.StartCalculation).
    /// </summary>
    public class FormulaContext
    {
        /// <summary>
        /// Name of the calculation session; empty gives "FormulaEditorMain".
        /// </summary>
        public string SessionName { get; set; }

        /// <summary>
        /// Runs the formula in the debugger (breakpoints, stepping).
        /// </summary>
        public bool EnableDebug { get; set; }

        /// <summary>
        /// Memory variables for the run; null keeps those of the calculation.
        /// </summary>
        public Dictionary<string, FormulaMemoryObject> MemoryVariables { get; set; }

        /// <summary>
        /// Clears the error list before the run.
        /// </summary>
        public bool ClearErrors { get; set; } = true;

        /// <summary>
        /// Saves the experiment set before the run.
        /// </summary>
        public bool Save { get; set; }
    }
}
