/*
 * Declares contracts for running formula calculations. These are completion kinds for the editor,
 * a calculation unit, and a session that holds units in a ListWithEvents. A translator renders
 * data types and conditions as strings and names a math library.
 */
using System;

namespace Solrilor.FormulaEditor
{
    public enum CompletionType
    {
        none, function, variable, channel, constvariable
    }

    public interface ICalculationUnit : IDisposable
    {
        string SessionName { get; set; }
        string CalculationUnitName { get; }
        bool IsCalculating { get; }

        /// <summary>
        /// These three lifecycle events share one EventHandler declaration. Failures arrive
        /// separately through ErrorHappened with an InterpreterError payload.
        /// </summary>
        event EventHandler 
            BeforeStartingCalculation, StartingCalculation, 
            CalculationFinished;
        event EventHandler<InterpreterError> ErrorHappened;

        /// <summary>
        /// The Can queries let callers check whether starting, stopping or editing values is
        /// allowed before they try it.
        /// </summary>
        bool CanCalculate();
        bool CanStopCalculation();
        bool CanEditValues();
        void ClearLastError();
        void AbortCalculation();
        void Join(FormulaCalculation formulaCalculation);
    }

    public interface ICalculationSession : IDisposable
    {
        string Name { get; }
        string CalculationUnitName { get; }
        Solrilor.Utils.Collections.ListWithEvents<ICalculationUnit> FormulaCalculations { get; }
        bool IsCalculating { get; }
        bool IsDebug { get; }
        bool ShowResults { get; }
        bool ShowTraces { get; }

        event EventHandler<CalculationSessionEventArgs>
            BeforeSessionStarting, SessionStarting, SessionFinished;
        event EventHandler<InterpreterError> ErrorHappened;

        /// <summary>
        /// A session is started directly and returns a SessionStartResult, while a unit has no
        /// start method here.
        /// </summary>
        SessionStartResult StartSession();
        bool CanCalculate();
        bool CanStopCalculation();
        bool CanEditValues();
        void AbortSession();
        void Join(FormulaCalculation formulaCalculation);
    }

    public interface ITranslator
    {
        string RenderDataType(Solrilor.FormulaInterface.TDataType dataType);
        string RenderConditionType(string condition);
        bool IsArithmeticOperation(string operation);
        string MathLibrary { get; }
    }
}
