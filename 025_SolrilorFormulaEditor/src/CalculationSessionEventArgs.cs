/*
 * Event arguments that carry one calculation session, set in the constructor and read-only
 * afterwards, for the manager's session start and finish events.
 */
using System;

namespace Solrilor.FormulaEditor
{
    public class CalculationSessionEventArgs : EventArgs
    {
        #region Fields
        
        #endregion

        #region Properties
        public ICalculationSession Session { get; }
        #endregion

        #region Konstruktor
        public CalculationSessionEventArgs(ICalculationSession session)
        {
            this.Session = session;
        }
        #endregion
    }
}
