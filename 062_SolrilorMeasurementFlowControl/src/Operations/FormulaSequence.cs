using Solrilor.FormulaEditor;

namespace Solrilor.MeasurementFlowControl.Operations
{
    /// <summary>
    /// Calculate(name): calculates the formula held in the step and waits for its end, so the
    /// following steps see its variables.
    /// </summary>
    public class FormulaSequence : AbstractSequence
    {
        public const string NameParameter = "name";
        public const string FormulaParameter = "formula";

        public FormulaSequence()
            : base("formula", Resource.SeqFormula)
        {

        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument name = AddParameter(NameParameter, "Formula", new StringConstraint(NameParameter, 1, int.MaxValue));
            name.LabelText = Resource.FormulaName;

            SequenceArgument formula = AddParameter(FormulaParameter, new SequenceArgument(new FormulaAttachement()), new FormulaConstraint(FormulaParameter), false, false);
            formula.LabelText = Resource.Formula;
        }

        public override string RenderParameters()
        {
            return GetParameter(NameParameter).StringValue;
        }

        /// <summary>
        /// A stop request aborts the calculation; an error of the calculation is the error of
        /// this step.
        /// </summary>
        public override void Execute(TaskContext context)
        {
            string name = GetParameter(NameParameter).StringValue;
            context.CalculateFormula(this, name, name, (FormulaAttachement)GetParameter(FormulaParameter).Value);

            while (context.IsCalculatingAnyFormula)
            {
                if (context.IsCancellationRequested)
                {
                    context.AbortCalculations();
                }
                context.Sleep10ms();
            }
            context.CheckForCancellation();

            foreach (ErrorItem error in context.CalculationErrors)
            {
                ShowError(string.Format("{0} (Line: {1}) -> {2}", string.Format(Resource.ErrorInFormula, name), error.LineNr, error.Message));
            }
        }
    }
}
