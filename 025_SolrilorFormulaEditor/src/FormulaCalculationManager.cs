using System;
using Solrilor.Utils.Collections;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Knows every FormulaCalculation alive (each adds itself when created and removes itself when
    /// disposed) and passes on their CalculationFinished and ErrorHappened events, so the result,
    /// trace and error views hear of every calculation, whoever started it.
    /// </summary>
    public class FormulaCalculationManager
    {
        private static readonly FormulaCalculationManager _instance = new FormulaCalculationManager();

        private FormulaCalculationManager()
        {
            FormulaCalculations = new ListWithEvents<FormulaCalculation>();
            FormulaCalculations.ListChanged += FormulaCalculations_ListChanged;
        }

        public static FormulaCalculationManager Instance
        {
            get { return _instance; }
        }

        public ListWithEvents<FormulaCalculation> FormulaCalculations { get; private set; }

        /// <summary>
        /// A calculation finished; the sender is the FormulaCalculation.
        /// </summary>
        public event EventHandler CalculationFinished;

        /// <summary>
        /// A calculation reported an error; the sender is the FormulaCalculation.
        /// </summary>
        public event EventHandler<InterpreterError> ErrorHappened;

        private void FormulaCalculations_ListChanged(object sender, ListChangedEventArgs<FormulaCalculation> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.AddItem:
                case ChangeType.AddItemRange:
                case ChangeType.InsertItem:
                case ChangeType.InsertItemRange:
                    foreach (FormulaCalculation item in e.Items)
                    {
                        item.CalculationFinished += Calculation_CalculationFinished;
                        item.ErrorHappened += Calculation_ErrorHappened;
                    }
                    break;
                case ChangeType.RemoveItem:
                case ChangeType.RemoveItemRange:
                case ChangeType.RemoveAll:
                case ChangeType.ClearItems:
                    foreach (FormulaCalculation item in e.Items)
                    {
                        item.CalculationFinished -= Calculation_CalculationFinished;
                        item.ErrorHappened -= Calculation_ErrorHappened;
                    }
                    break;
            }
        }

        private void Calculation_CalculationFinished(object sender, EventArgs e)
        {
            CalculationFinished?.Invoke(sender, e);
        }

        private void Calculation_ErrorHappened(object sender, InterpreterError e)
        {
            ErrorHappened?.Invoke(sender, e);
        }
    }
}
