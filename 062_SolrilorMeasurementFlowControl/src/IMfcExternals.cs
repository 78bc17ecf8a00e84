using System.ComponentModel;
using System.Windows.Forms;
using Solrilor.FormulaEditor;
using Solrilor.FormulaInterface;
using Solrilor.Utils.Command;
using Solrilor.Utils.Services;


namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Defines externals for Measurement Flow Control.
    /// </summary>
    public interface IMfcExternals : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the formula editor manager.
        /// </summary>
        FormulaEditorManager FormulaEditorManager { get; }

        /// <summary>
        /// Gets a command for the function browser window.
        /// </summary>
        ICommand FunctionBrowserCommand { get; }

        /// <summary>
        /// Gets a command for the traces console window.
        /// </summary>
        ICommand TracesCommand { get; }

        /// <summary>
        /// Gets a command for the results console window.
        /// </summary>
        ICommand ResultsCommand { get; }

        /// <summary>
        /// Gets a command for the help window.
        /// </summary>
        ICommand HelpCommand { get; }

        /// <summary>
        /// Gets a command for the error console window.
        /// </summary>
        ICommand ErrorsCommand { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the function browser window is currently visible.
        /// </summary>
        bool IsFunctionBrowserVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the traces console window is currently visible.
        /// </summary>
        bool IsTracesControlVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the results console window is currently visible.
        /// </summary>
        bool IsResultsControlVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the help window is currently visible.
        /// </summary>
        bool IsHelpControlVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the error console window is currently visible.
        /// </summary>
        bool IsErrorControlVisible { get; set; }

        /// <summary>
        /// Gets the main form of the application.
        /// </summary>
        Form MainForm { get; }

        /// <summary>
        /// Gets the Service dictionary.
        /// </summary>
        ServiceDictionary Services { get; }

        /// <summary>
        /// Gets the error message if the calculation could not be started.
        /// </summary>
        /// <param name="context">The context to check or null to check all.</param>
        /// <param name="services">Optional services to check.</param>
        /// <returns>The CalculationError or null, if the calculation can be started.</returns>
        CalculationError StartCalculation(TaskContext context, ServiceDictionary services);

        /// <summary>
        /// Aborts calculation that was started by the MFC.
        /// </summary>
        /// <param name="context">The context to use or null for all.</param>
        void AbortCalculation(TaskContext context);

        /// <summary>
        /// Extends an absolute path using the default required base path.
        /// </summary>
        /// <param name="path">The absolute path.</param>
        /// <returns>The string.</returns>
        string ExtendPath(string path);

        /// <summary>
        /// Quits the application.
        /// </summary>
        /// <param name="context">The TaskContext to use.</param>
        void QuitApplication(TaskContext context);

        /// <summary>
        /// Gets the current working directory.
        /// </summary>
        /// <returns>The string.</returns>
        string GetWorkingDirectory();

        /// <summary>
        /// Updates the Results console with a new result.
        /// </summary>
        /// <param name="id">The ID of the result.</param>
        /// <param name="tabText">The title.</param>
        /// <param name="context">The context to use.</param>
        void UpdateResults(string id, string tabText, IpContext context);

        /// <summary>
        /// Updates the Traces console with a new trace.
        /// </summary>
        /// <param name="id">The ID of the trace.</param>
        /// <param name="tabText">The title.</param>
        /// <param name="context">The context to use.</param>
        void UpdateTraces(string id, string tabText, IpContext context);

        /// <summary>
        /// Waits for calculations for Formula, ScalarTables or Harmonics for the given TaskContext.
        /// </summary>
        /// <param name="context">The task context to wait for.</param>
        /// <param name="error">An error message or empty.</param>
        /// <returns>True, if successful.</returns>
        bool WaitForCalculations(TaskContext context, out string error);

        /// <summary>
        /// Waits for calculations on Formula or ScalarTables or Harmonics for the given TaskContext, and more, if
        /// the "inner" flags are set.
        /// </summary>
        /// <param name="context">The task context to wait for.</param>
        /// <param name="waitForFormula">True, to wait for Formula calculation finished.</param>
        /// <param name="waitForScalarTables">True, to wait for ScalarTables calculation finished.</param>
        /// <param name="waitForHarmonics">True, to wait for Harmonics calculation finished.</param>
        /// <param name="error">Ane error message or empty.</param>
        /// <returns>True, if wait was successfull. False, if a timeout occured.</returns>
        bool WaitForCalculations(TaskContext context, bool waitForFormula, bool waitForScalarTables,
            bool waitForHarmonics, out string error);
    }
}
