using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Solrilor.FormulaInterface
{
    /// <summary>
    /// This service provides functionality to start a calculation (Runtime5 formula)
    /// and different events the main GUI can subscribe to for example to do ui updates
    /// or after a calculation is finished.
    /// </summary>
    public interface ICalculationService : IDisposable
    {
        /// <summary>
        /// Results of the last calculation.
        /// </summary>
        CalculationResults Results { get; }
        /// <summary>
        /// True if a calculation is running, false otherwiese
        /// </summary>
        bool IsCalculating { get; }

        /// <summary>
        /// called before a calculation starts
        /// </summary>
        event EventHandler StartingCalculation;
        /// <summary>
        /// called after a calcualtion finishes
        /// </summary>
        event EventHandler CalculationFinished;
        /// <summary>
        /// called in case the runtime aborts with an exception
        /// </summary>
        event EventHandler<CalculationErrorEventArgs> ErrorHappened;

        /// <summary>
        /// Start a formula calculation
        /// </summary>
        /// <param name="filepath">path to the formula expression file</param>
        /// <param name="enableDebug">formula in debug mode?</param>
        /// <param name="memoryVariables">optional inject variables to the formula</param>
        void StartCalculation( string filepath, bool enableDebug, Dictionary<string, IpValue> memoryVariables);
        /// <summary>
        /// Start a calculation and return a awaitable result
        /// </summary>
        /// <param name="filepath">path to the formula expression file</param>
        /// <param name="memoryVariables">Optional memory variables injected into the formula</param>
        /// <param name="tokenSource">Optional Cancellation source for the formula</param>
        /// <returns>Awaitable results of the calculation</returns>
        Task<CalculationResults> StartCalculationTask(string filepath, Dictionary<string, IpValue> memoryVariables, CancellationTokenSource tokenSource);
        /// <summary>
        /// Full fleged call to start a calcualtion
        /// </summary>
        /// <param name="filepath">path to the formula expression file</param>
        /// <param name="workingDirectory">Directory for this calculation</param>
        /// <param name="expressionPath">Directory of the expression file</param>
        /// <param name="memoryVariables">Optional memory variables injected into the formula</param>
        /// <param name="tokenSource">Optional Cancellation source for the formula</param>
        /// <returns>Awaitable results of the calculation</returns>
        Task<CalculationResults> StartCalculationTask(string filepath, string workingDirectory, string expressionPath, Dictionary<string, IpValue> memoryVariables, CancellationTokenSource tokenSource);
    }
}
