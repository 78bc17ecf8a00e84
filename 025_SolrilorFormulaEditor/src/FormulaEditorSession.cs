using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Experiment;
using Solrilor.Utils.Collections;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Session of a calculation started in the formula editor: runs the text of one editor in the
    /// given calculations and reports the session's start, errors and end.
    /// </summary>
    public class FormulaEditorSession : ICalculationSession, IDisposable
    {
        /// <summary>
        /// The name of this kind of session.
        /// </summary>
        public const string SessionName = "FormulaEditor";

        private SingleFormelEditor _editor;
        private FormulaContext _context;
        private int _running;

        public FormulaEditorSession(string sessionName, List<FormulaCalculation> formulaCalculations, SingleFormelEditor editor, FormulaContext context)
        {
            Name = sessionName;
            _editor = editor;
            _context = context;
            FormulaCalculations.ListChanged += FormulaCalculations_ListChanged;
            foreach (var item in formulaCalculations)
            {
                FormulaCalculations.Add(item);
            }
        }

        public string Name { get; private set; }

        public string CalculationUnitName
        {
            get { return SessionName; }
        }

        public ListWithEvents<ICalculationUnit> FormulaCalculations { get; private set; } = new ListWithEvents<ICalculationUnit>();

        public bool IsCalculating
        {
            get { return FormulaCalculations.Any(item => item.IsCalculating); }
        }

        public bool IsDebug
        {
            get { return _context.EnableDebug; }
        }

        public bool ShowResults
        {
            get { return true; }
        }

        public bool ShowTraces
        {
            get { return true; }
        }

        public event EventHandler<CalculationSessionEventArgs> BeforeSessionStarting;
        public event EventHandler<CalculationSessionEventArgs> SessionStarting;
        public event EventHandler<CalculationSessionEventArgs> SessionFinished;
        public event EventHandler<InterpreterError> ErrorHappened;

        private void FormulaCalculations_ListChanged(object sender, ListChangedEventArgs<ICalculationUnit> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.AddItem:
                case ChangeType.InsertItem:
                case ChangeType.ChangedItem:
                    foreach (var item in e.Items)
                    {
                        item.StartingCalculation += Calculation_StartingCalculation;
                        item.CalculationFinished += Calculation_CalculationFinished;
                        item.ErrorHappened += Calculation_ErrorHappened;
                    }
                    break;
                case ChangeType.RemoveItem:
                case ChangeType.RemoveItemRange:
                case ChangeType.RemoveAll:
                case ChangeType.ClearItems:
                    foreach (var item in e.Items)
                    {
                        item.StartingCalculation -= Calculation_StartingCalculation;
                        item.CalculationFinished -= Calculation_CalculationFinished;
                        item.ErrorHappened -= Calculation_ErrorHappened;
                    }
                    break;
            }
        }

        /// <summary>
        /// The first calculation that starts starts the session.
        /// </summary>
        private void Calculation_StartingCalculation(object sender, EventArgs e)
        {
            if (System.Threading.Interlocked.Increment(ref _running) == 1)
            {
                SessionStarting?.Invoke(this, new CalculationSessionEventArgs(this));
            }
        }

        /// <summary>
        /// The last calculation that finishes ends the session.
        /// </summary>
        private void Calculation_CalculationFinished(object sender, EventArgs e)
        {
            if (System.Threading.Interlocked.Decrement(ref _running) == 0)
            {
                SessionFinished?.Invoke(this, new CalculationSessionEventArgs(this));
            }
        }

        private void Calculation_ErrorHappened(object sender, InterpreterError e)
        {
            ErrorHappened?.Invoke(sender, e);
        }

        /// <summary>
        /// Starts the editor's text in each calculation of the session; the first one that cannot
        /// start ends the start with its error.
        /// </summary>
        public SessionStartResult StartSession()
        {
            BeforeSessionStarting?.Invoke(this, new CalculationSessionEventArgs(this));
            foreach (var item in FormulaCalculations.OfType<FormulaCalculation>().ToList())
            {
                FormulaStartResult result = item.StartCalc(ExperimentHandle.ExperimentPath, null, _editor.FullFilepath, _editor.Text,
                    _editor.RuntimeVersion, _context.EnableDebug, false, _context.MemoryVariables);
                if (!result.Started || result.Error != null)
                {
                    return new SessionStartResult(false, result.Error);
                }
            }
            return new SessionStartResult(true);
        }

        public bool CanCalculate()
        {
            return FormulaCalculations.All(item => item.CanCalculate());
        }

        public bool CanStopCalculation()
        {
            return FormulaCalculations.Any(item => item.CanStopCalculation());
        }

        public bool CanEditValues()
        {
            return FormulaCalculations.Any(item => item.CanEditValues());
        }

        public void AbortSession()
        {
            foreach (var item in FormulaCalculations)
            {
                item.AbortCalculation();
            }
        }

        public void Join(FormulaCalculation formulaCalculation)
        {
            if (!FormulaCalculations.Contains(formulaCalculation))
            {
                FormulaCalculations.Add(formulaCalculation);
            }
        }

        public void Dispose()
        {
            FormulaCalculations.Clear();
            FormulaCalculations.ListChanged -= FormulaCalculations_ListChanged;
        }

        public override string ToString()
        {
            return Name + " (" + CalculationUnitName + ")";
        }
    }
}
