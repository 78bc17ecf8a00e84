using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;

using Solrilor.Utils;
using Solrilor.SignalProcessing.Waveform;

namespace Solrilor.FormulaInterface
{
    /// <summary>
    /// This interface implements the runtime environment for a formula.
    /// It is used by the RuntimeV5 implementation of a formula.
    /// </summary>
    public interface IIpContext : IDisposable
    {
        #region Properties
        /// <summary>
        /// Name of the calling session.
        /// </summary>
        String SessionName { get; }

        /// <summary>
        /// Id of the main GUI thread.
        /// </summary>
        SynchronizationContext MainSyncCtx { get; }

        /// <summary>
        /// Root of all scopes. Variables in this scope are only cleaned up
        /// after the calculation.
        /// </summary>
        IScope<IpValue> GlobalScope { get; }

        /// <summary>
        /// Scope where variables are registered to when they are created by the
        /// calculation.
        /// </summary>
        IScope<IpValue> CurrentScope { get; }

        /// <summary>
        /// True when a lot of data should be read to and written from memory.
        /// </summary>
        Boolean UseMemory { get; }

        /// <summary>
        /// Properties controlling the behaviour of the calculation.
        /// </summary>
        FormulaEnvironment FormulaEnvironment { get; }

        /// <summary>
        /// Directory where the automatically generated code is executed.
        /// For example \Solrilor\eDAQLite\Projects\BodeAnalyser_DEMO
        /// </summary>
        String WorkingDirectory { get; }

        /// <summary>
        /// Directory where the formula source is located in.
        /// For example \Solrilor\eDAQLite\Projects\Formula
        /// </summary>
        String ExpressionDirectory { get; }

        /// <summary>
        /// Directory where the measurement data is located in.
        /// </summary>
        String DataDirectory { get; }

        /// <summary>
        /// Provides access to a global ServiceContainer.
        /// </summary>
        IServiceProvider ServiceProvider { get; }

        /// <summary>
        /// Worker object for this calculation.
        /// </summary>
        IWorker Worker { get; }

        /// <summary>
        /// A collection of defined memory objects.
        /// </summary>
        Dictionary<string, FormulaMemoryObject> MemoryVariables { get; }

        /// <summary>
        /// Flag which enables the debug mode in a calculation. 
        /// When debug is set to true some additional debug information
        /// is written to disk, which allows strict calculation step
        /// checking in V3 runtimes.
        /// </summary>
        Boolean IsDebug { get; }

        /// <summary>
        /// Id of the running formula.
        /// </summary>
        string FormulaId { get; }

        /// <summary>
        /// TimeStamp when the formula started executing.
        /// When the calculation is not running = (null).
        /// When the calculation has ended = (last execution time stamp)
        /// Otherwise the time stamp is set.
        /// </summary>
        /// <remarks>
        /// Cleared in StopFormulaCore
        /// </remarks>
        DateTime? StartTime { get; }

        /// <summary>
        /// The version of the RuntimeV5_DotNet_x.y.z.jar for this calculation.
        /// </summary>
        Version RuntimeVersion { get; }

        /// <summary>
        /// The File IO class keeps track of the original names of
        /// the renamed config and data files. The number shows how many
        /// times a file was renamed (within functions/setparameters calls).
        /// </summary>
        Dictionary<string, int> IncrementedFiles { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Called from inside the formula to check whether a cancellation
        /// of the calculation was requested.
        /// </summary>
        /// <exception cref="OperationCanceledException">
        /// Thrown when the calculation has been canceled.
        /// </exception>
        void CheckForCancellation();

        /// <summary>
        /// Called from inside the formula to abort with an error message.
        /// </summary>
        /// <param name="error"></param>
        /// <exception cref="FormulaAbortException">
        /// Thrown when the calculation aborts with an expression or runtime error.
        /// </exception>
        void AbortFormula(string error);

        /// <summary>
        /// Allows a formula the check the calculation status.
        /// </summary>
        /// <returns>False for release configurations, True for Debug configurations</returns>
        /// <remarks>
        /// Used to activate step checking for V3 runtimes.
        /// </remarks>
        bool CheckDebugSteps();

        /// <summary>
        /// Called from inside the formula to report progress.
        /// </summary>
        /// <param name="ignoreWatch"></param>
        void ReportProgress(bool ignoreWatch);

        /// <summary>
        /// Tries to open a file either from disk or memory when
        /// UseMemory is true.
        /// </summary>
        /// <param name="filePath">Path to the file to load</param>
        /// <param name="measurement">Unused</param>
        /// <param name="channel">Channel to load</param>
        /// <param name="block">Block to load</param>
        /// <param name="markerIdx">Unused</param>
        /// <returns>Waveform object when the file exists or null.</returns>
        Waveform OpenFile(
            string filePath, 
            int measurement, 
            int channel, 
            int block, 
            int markerIdx);
        
        /// <summary>
        /// Tries to open a FFT file
        /// </summary>
        /// <param name="filePath">Path to the file on disk</param>
        /// <returns>Waveform object when the file exists or null</returns>
        WaveformFFT OpenFFTFile(string filePath);

        /// <summary>
        /// Tries to open a FFT file
        /// </summary>
        /// <param name="filepath">path to the file on disk</param>
        /// <param name="scaling">Scaling of the data</param>
        /// <param name="isDbScaled">Is the data db scaled</param>
        /// <returns>Waveform object when the file exists or null</returns>
        WaveformFFT OpenFFTFile( string filepath, AmplitudeScaling scaling, bool isDbScaled);

        /// <summary>
        /// Write an IpValue object to memory or disk when UseMemory is true.
        /// Data is saved to hdf5 file format.
        /// </summary>
        /// <param name="waveform">the value to write</param>
        /// <param name="filename">full path to the file</param>
        /// <param name="variableNameFromIpValue">Always use the variable name of the IpValue object as ch name</param>
        /// <returns>True for success, false otherwise</returns>
        bool SaveAsTpc5(IpValue waveform, string filename, bool variableNameFromIpValue);
        
        /// <summary>
        /// Not yet implemented.
        /// </summary>
        bool SaveAsTpc5(List<IpValue> waveforms, string filename, bool VariableNameFromIpValue, bool tmerge, bool useMemory);

        /// <summary>
        ///  Not yet implemented.
        /// </summary>
        bool SaveAsTpc5(List<IpValue> waveforms, string filename, bool variableNameFromIpValue, bool tmerge, bool continuousMerging, bool insertSamples, bool useMemory);

        /// <summary>
        /// Write a spectrum/cepstrum to FFT file on disk or memory if UseMemory is true.
        /// </summary>
        /// <param name="name">variable name</param>
        /// <param name="path">full path to FFT file</param>
        /// <param name="amplitude">array of amplitudes</param>
        /// <param name="phase">array of phases</param>
        /// <param name="frequencyStep">physical step</param>
        /// <param name="useMemory">write directly to memory</param>
        /// <returns>True for success or False otherwise</returns>
        bool SaveAsTps5(string name, string path, double[] amplitude, double[] phase, double frequencyStep, bool useMemory);
        
        /// <summary>
        /// Generates a file path for a given variable.
        /// </summary>
        /// <param name="varName">variable name</param>
        /// <param name="isSpectrum">path to the FFT file</param>
        /// <returns>The new file path</returns>
        string GetFilePathForVariable(String varName, Boolean isSpectrum);

        /// <summary>
        /// Update the status of a calculation in the GUI (taskbar)
        /// </summary>
        /// <param name="status">The new status text</param>
        void SetStatus(string status);

        /// <summary>
        /// Make a full path to tpc5 file
        /// </summary>
        /// <param name="filename">input file path</param>
        /// <returns>Full path</returns>
        string GetRootedTpc5FilePath(string filename);

        /// <summary>
        /// Extend a given file path with .tpc5 extension and make it full path
        /// </summary>
        /// <param name="filename">Given file path</param>
        /// <param name="attachDefaultExtension">Add .tpc5 extension when true</param>
        /// <returns></returns>
        string ExtendFilePath(string filename, bool attachDefaultExtension);

        /// <summary>
        /// Check the status of a channel in a mx device
        /// </summary>
        /// <param name="deviceIndex">Index of the mx device</param>
        /// <param name="boardIndex">Index of the module</param>
        /// <param name="inputIndex">Input index</param>
        /// <param name="throwError">Throw eDAQlite expression error or return false on failure</param>
        /// <returns>True if the channel is AC/DC and online</returns>
        bool CheckChannelStatus(int deviceIndex, int boardIndex, int inputIndex, bool throwError);

        /// <summary>
        /// Inject data into the global formula scope
        /// </summary>
        /// <param name="variableName">Variable name</param>
        /// <param name="value">Actual values</param>
        /// <exception cref="FormulaAbortException">
        /// Thrown when the calculation aborts with an expression or runtime error.
        /// </exception>
        void InjectGlobalData(string variableName, object value);

        /// <summary>
        /// Get an IpValue from hardware
        /// </summary>
        /// <param name="deviceNr">Index of the device</param>
        /// <param name="board">Module character</param>
        /// <param name="inputNr">Input index</param>
        /// <param name="blockNr">Block index</param>
        /// <param name="markerNr">Marker Index</param>
        /// <param name="calculationType">Calculation type</param>
        /// <returns>IpValue waveform</returns>
        IpValue GetHardwareChannel(
            int deviceNr, 
            char board, 
            int inputNr, 
            int blockNr, 
            int markerNr, 
            int calculationType
            );

        /// <summary>
        /// Get a reference from a TEDS enabled channel
        /// </summary>
        /// <param name="referenceName">Name of the reference</param>
        /// <param name="channelIndex">Index of the channel</param>
        /// <param name="blockNr">Block of the data</param>
        /// <param name="markerNr">Unused</param>
        /// <returns>IpValue with 1 point waveform</returns>
        IpValue OpenReference(
            string referenceName, 
            int channelIndex,
            int blockNr, 
            int markerNr
            );
        
        /// <summary>
        /// Start internal calculation timer
        /// </summary>
        void StartWatch();
        /// <summary>
        /// Get time in miliseconds since StartWatch was called.
        /// </summary>
        /// <returns>Elapsed time in miliseconds</returns>
        double ElapsedWatch();
        /// <summary>
        /// Stop and reset internal calculation timer.
        /// </summary>
        /// <returns>Elapsed time in miliseconds</returns>
        double StopWatch();

        /// <summary>
        /// Unused legacy function
        /// </summary>
        IpValue EvaluateExpressionResultType(IpValue value, string var, string unit );

        /// <summary>
        /// Check whether the given version of the runtime is the same as
        /// the one used for the formula
        /// </summary>
        /// <param name="runtime">Runtime version</param>
        /// <param name="compareToMainRuntime">If the runtimes do not match, should they be compared to the main runtime</param>
        /// <param name="mixedRuntimes">Out parameter set if the runtime versions are mixed</param>
        /// <returns>True if the versions are equal, false otherwise</returns>
        bool CheckRuntimeVersion(Version runtime, bool compareToMainRuntime, out bool mixedRuntimes);

        /// <summary>
        /// Check for correct runtime version and throw an exception if it missmatches
        /// </summary>
        /// <param name="runtime">Runtime version</param>
        /// <exception cref="FormulaAbortException">
        /// Thrown when the calculation aborts with an expression or runtime error.
        /// </exception>
        void ThrowIfRuntimeNotSupportedOrMixed(Version runtime);
        
        /// <summary>
        /// Called from inside the formula.
        /// </summary>
        /// <param name="variable"></param>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        void CheckForUpdate(string variable, object value, string unit);
        
        /// <summary>
        /// Start a new calculation. The new formula is not managed by this
        /// instance of the calculation, the GUI has to care about.
        /// </summary>
        /// <param name="filepath">full path to formula expression file</param>
        /// <param name="waitForCalculation">wait for calculation inside this function or return immediately when false.</param>
        /// <param name="showResults">Forward formula results to the gui</param>
        /// <returns>Calculation results when wait is false, otherwise null</returns>
        CalculationResults Calculate(string filepath, bool waitForCalculation, bool showResults);
        /// <summary>
        /// Start a new calculation. The new formula is not managed by this
        /// instance of the calculation, the GUI has to care about.
        /// </summary>
        CalculationResults Calculate(string filepath, bool waitForCalculation, bool showResults, string formulaId);
        /// <summary>
        /// Start a new calculation. The new formula is not managed by this
        /// instance of the calculation, the GUI has to care about.
        /// </summary>
        CalculationResults Calculate(string filepath, bool waitForCalculation, bool showResults, string formulaId, Dictionary<object, IpValue> memoryVariables);

        /// <summary>
        /// Stop a calculation with a given name (= formula id)
        /// </summary>
        /// <param name="key">unique calculation/formula id</param>
        /// <returns>True if the calcualtion was found and stopped, false if the calculation was found but is still running</returns>
        bool StopCalculation(string key);
        
        /// <summary>
        /// Check if a calculations is still running
        /// </summary>
        /// <param name="key">unique calculation/formula id</param>
        /// <returns>True if the calcualtion is still running, false otherwise</returns>
        bool IsCalculationActive(string key);
        
        /// <summary>
        /// Check the results of a calculation
        /// </summary>
        /// <param name="key">unique calculation/formula id</param>
        /// <returns>Results object or null if the calcualtion could not be found</returns>
        CalculationResults GetCalculationResults(string key);

        /// <summary>
        /// Create a new local scope from the global scope
        /// </summary>
        /// <param name="scopeName">Unique name for the scope</param>
        /// <param name="includeCurrentScope">Scopes can be appended instead of overwritten</param>
        /// <param name="assignToCurrentScope">Assign the new scope to the current scope</param>
        /// <returns>New scope instance</returns>
        IScope<IpValue> CreateLocalScope(string scopeName, bool includeCurrentScope, bool assignToCurrentScope);
        /// <summary>
        /// Save a working scope object to a well known scope variable. Mostly used
        /// in function calls, so that formula variables can be injected/exported into/from
        /// functions without interfering with the global state of the calculation.
        /// Framework functions should not call this method!
        /// </summary>
        /// <param name="scopeName">Name of the target scope object</param>
        void SaveCurrentScope([CallerMemberName] string scopeName = null);
        /// <summary>
        /// Restores a well known scope from which variables are imported into the
        /// working scope. Mostly used inside functions. Framework functions
        /// should not call this method!
        /// </summary>
        /// <param name="scopeName">Source scope name</param>
        void RestoreSavedScope([CallerMemberName] string scopeName = null);
        #endregion
    }
}
