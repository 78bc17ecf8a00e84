/*
 * Wraps an ICalculationSession as an ICalculationUnit. It re-raises the session's before-start,
 * start, finish and error events with itself as sender, and forwards capability checks, abort and
 * join calls. It also keeps every formula calculation in the session on the same SessionName, both
 * when the name is set and when calculations are added, inserted or changed. Most members tolerate
 * a null session and then report false or empty values; Dispose unhooks the handlers and disposes
 * the session.
 */
using Solrilor.Utils.Collections;
using System;

namespace Solrilor.FormulaEditor
{
    internal class SessionCalculationUnit: ICalculationUnit, IDisposable
    {
        private ICalculationSession _session;
        /// <summary>
        /// Starts as an empty string, so calculations added before a name is set receive "".
        /// </summary>
        private string _sessionName = "";

        public SessionCalculationUnit(ICalculationSession session)
        {
            _session = session;
            if (_session != null)
            {
                _session.ErrorHappened += _session_ErrorHappened;
                _session.BeforeSessionStarting += _session_BeforeSessionStarting;
                _session.SessionStarting += _session_SessionStarting;
                _session.SessionFinished += _session_SessionFinished;
                _session.FormulaCalculations.ListChanged += FormulaCalculations_ListChanged;
            }
        }

        public string SessionName
        {
            get
            {
                return _sessionName;
            }
            // The new name is pushed down to each formula calculation already in the session;
            // later additions get it through FormulaCalculations_ListChanged.
            set
            {
                _sessionName = value;
                if (_session != null)
                {
                    foreach (ICalculationUnit c in _session.FormulaCalculations)
                        c.SessionName = _sessionName;
                }
            }
        }

        public string CalculationUnitName
        {
            get { return _session?.CalculationUnitName ?? ""; }
        }

        public bool IsCalculating
        {
            get { return _session != null && _session.IsCalculating; }
        }

        public ICalculationUnit FormulaCalculation
        {
            // Returns the first formula calculation of the session, or null when the session has
            // none.
            get
            {
                if (_session.FormulaCalculations.Count > 0)
                    return _session.FormulaCalculations[0];

                return null;
            }
        }

        public event EventHandler BeforeStartingCalculation;

        public event EventHandler StartingCalculation;

        public event EventHandler CalculationFinished;

        public event EventHandler<InterpreterError> ErrorHappened;

        /// <summary>
        /// The four session handlers pass the session's event arguments on unchanged; only the
        /// sender becomes this unit.
        /// </summary>
        private void _session_BeforeSessionStarting(object sender, CalculationSessionEventArgs e)
        {
            if (this.BeforeStartingCalculation != null)
                BeforeStartingCalculation(this, e);
        }

         private void _session_SessionStarting(object sender, CalculationSessionEventArgs e)
        {
            if (this.StartingCalculation != null)
                StartingCalculation(this, e);
        }

        private void _session_ErrorHappened(object sender, InterpreterError e)
        {
            if (this.ErrorHappened != null)
                ErrorHappened(this, e);
        }

        private void _session_SessionFinished(object sender, CalculationSessionEventArgs e)
        {
            if (this.CalculationFinished != null)
                CalculationFinished(this, e);
        }

        private void FormulaCalculations_ListChanged(object sender, ListChangedEventArgs<ICalculationUnit> e)
        {
            // Only additions, insertions and replaced items take on the session name; other change
            // types are ignored.
            switch (e.ChangeType)
            {
                case ChangeType.Added:
                case ChangeType.Inserted:
                case ChangeType.ChangedItem:
                    foreach (ICalculationUnit c in e.Items)
                        c.SessionName = SessionName;
                    break;
            }
        }

        /// <summary>
        /// Unhooks the same five handlers the constructor attached before disposing the session, so
        /// the disposed session no longer calls back into this unit.
        /// </summary>
        public void Dispose()
        {
            if (_session != null)
            {
                _session.ErrorHappened -= _session_ErrorHappened;
                _session.BeforeSessionStarting -= _session_BeforeSessionStarting;
                _session.SessionStarting -= _session_SessionStarting;
                _session.SessionFinished -= _session_SessionFinished;
                _session.FormulaCalculations.ListChanged -= FormulaCalculations_ListChanged;
                _session.Dispose();
            }
        }

        public bool CanCalculate()
        {
            return _session?.CanCalculate() ?? false;
        }

        public bool CanStopCalculation()
        {
            return _session?.CanStopCalculation() ?? false;
        }

        public bool CanEditValues()
        {
            return _session?.CanEditValues() ?? false;
        }

        /// <summary>
        /// Clears the last error on each formula calculation of the session.
        /// </summary>
        public void ClearLastError()
        {
            if (_session != null)
            {
                foreach (ICalculationUnit c in _session.FormulaCalculations)
                    c.ClearLastError();
            }
        }

        public void AbortCalculation()
        {
            if (_session != null)
                _session.AbortSession();
        }

        public void Join(FormulaCalculation formulaCalculation)
        {
            if (_session != null)
                _session.Join(formulaCalculation);
        }
    }
}
