using Solrilor.FormulaInterface;
using Solrilor.MeasurementFlowControl.Sequences;

namespace Solrilor.MeasurementFlowControl.Operations
{
    /// <summary>
    /// Starts the calculation of the main formula of the application, and waits for its end when
    /// asked to.
    /// </summary>
    public class CalculateSequence : AbstractSequence
    {
        public const string WaitForCalculationParameter = "waitforcalculation";

        public CalculateSequence()
            : base("calculate", Resource.SeqCalculate)
        {

        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument wait = AddParameter(WaitForCalculationParameter, false, new BoolConstraint(WaitForCalculationParameter), false, false);
            wait.LabelText = Resource.SeqLbWaitForCalculation;
        }

        public override void Execute(TaskContext context)
        {
            CalculationError error = context.MpcExternals.StartCalculation(context, null);
            if (error != null)
            {
                ShowError(TaskContext.FormatError(error));
            }
            context.CalculateMainFormula = true;

            if (GetParameter(WaitForCalculationParameter).BoolValue)
            {
                WaitOnEndOfCalculationSequence.WaitForCalculation(context, this, false, false);
            }
        }
    }
}
