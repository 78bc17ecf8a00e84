/*
 * Waits until workspace calculations finish, optionally including scalar and harmonic tables. The
 * work is done by a static helper that other code can call with its own sequence and callback.
 */
using System;

namespace Solrilor.MeasurementFlowControl.Sequences
{
    public class WaitOnEndOfCalculationSequence : AbstractSequence
    {
        public const string WaitForScalarTablesParameter = "waitforscalartables";
        public const string WaitForHarmonicTablesParameter = "waitforharmonictables";

        public WaitOnEndOfCalculationSequence()
            : base("waitonendofcalculation", "Wait for Calculations")
        {
            
        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument ws = AddParameter(WaitForScalarTablesParameter, true, new BoolConstraint(WaitForScalarTablesParameter), false, false);
            ws.LabelText = Resource.WaitForScalarTables;

            SequenceArgument wh = AddParameter(WaitForHarmonicTablesParameter, true, new BoolConstraint(WaitForHarmonicTablesParameter), false, false);
            wh.LabelText = Resource.WaitForHarmonicTables;
        }

        public override void Execute(TaskContext context)
        {
            bool waitForScalarTables = GetParameter(WaitForScalarTablesParameter).BoolValue;
            bool waitForHarmonicTables = GetParameter(WaitForHarmonicTablesParameter).BoolValue;

            WaitForCalculation(context, this, waitForScalarTables, waitForHarmonicTables);
        }

        /// <summary>
        /// Returns false at once for a null context; otherwise it returns whether any pass saw
        /// calculations running. Example: passes reporting true, true, false call
        /// waitForCalcCalledOnce once, on the first pass, and return true. A first pass reporting
        /// false returns false without calling it.
        /// </summary>
        public static bool WaitForCalculation(TaskContext context, AbstractSequence sequence, bool waitForScalarTables, bool waitForHarmonicTables, Action waitForCalcCalledOnce = null)
        {
            if (context == null)
            {
                return false;
            }

            bool waitedAtLeastOnce = false;
            bool calculatingWorkspaces;
            string errorLog;
            bool calleWaitForCalcCalledOnceSent = false;
            do
            {
                // Sleeps before the first query, so even an idle workspace costs 50 ms.
                context.Sleep50ms();

                calculatingWorkspaces = context.MpcExternals.WaitForCalculations(context, true, waitForScalarTables, waitForHarmonicTables, out errorLog);
                if (calculatingWorkspaces)
                {
                    waitedAtLeastOnce = true;
                }

                // Cancellation aborts the calculations, but the loop still ends only when
                // WaitForCalculations reports nothing running.
                if (context.IsCancellationRequested)
                {
                    context.AbortCalculations();
                }

                if (waitForCalcCalledOnce != null
                    && calculatingWorkspaces == true
                    && calleWaitForCalcCalledOnceSent == false)
                {
                    calleWaitForCalcCalledOnceSent = true;
                    waitForCalcCalledOnce();
                }
            }
            while (calculatingWorkspaces);

            // After the wait, formula editor variables are copied into the task context and
            // CalculateMainFormula is cleared. Only the error log of the last pass is shown.
            FormulaEditor.FormulaEditorManager femgr = context.MpcExternals.FormulaEditorManager;
            if (femgr.Context != null)
            {
                context.AddVariables(femgr.Context);
            }

            context.CalculateMainFormula = false;
            if (sequence != null && !string.IsNullOrEmpty(errorLog))
            {
                sequence.ShowError(errorLog);
            }
            return waitedAtLeastOnce;
        }
    }

}
