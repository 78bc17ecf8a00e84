/*
 * Holds the state for running a parsed formula: a global symbol table, one current scope per
 * thread, debug stepping flags, a FormulaEnvironment, a service locator and the child calculations
 * started from the formula. The constructor copies IpContextSettings into fields, picks the
 * runtime version, builds the environment, registers services and subscribes to four
 * TpcSystemHolder measurement events. EvaluateStatements runs each statement's expression with the
 * global table as the calling thread's scope and records the first failure in ErrorException. It
 * then waits while any registered callback blocks the formula, cleans up disposables and sets
 * SuccessfulCompleted and IsCalculating. Calculate starts child formulas from files and tracks
 * them by id, and Dispose releases files, the environment and the event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Solrilor.AddIn;
using Solrilor.ExcelOpenXML;
using Solrilor.DataSources;
using Solrilor.Experiment;
using Solrilor.FFT;
using Solrilor.FileExport.Ifc;
using Solrilor.FileImport.Ifc;
using Solrilor.FormulaInterface;
using Solrilor.HdfFiles;
using Solrilor.Interfaces;
using Solrilor.Licenses;
using Solrilor.Mathematic;
using Solrilor.MeasurementMetaData;
using Solrilor.Plots;
using Solrilor.ScalarTables;
using Solrilor.SignalProcessing;
using Solrilor.TpcAccess;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Compression;
using Solrilor.Utils.Services;
using NAudio.Wave;
using static Solrilor.FormulaEditor.Parser;

namespace Solrilor.FormulaEditor {
    public partial class IpContext : MarshalByRefObject, IIpContext, IDisposable {
        /// <summary>
        /// Backing field of IsEvaluatingParameters.
        /// </summary>
        private bool _isEvaluatingUserFunction;
        private bool _shouldBreakStmt;
        private bool _enableDebug;
        private readonly List<Stmt> _stmts;
        private readonly IWorker _worker;
        private FormulaEnvironment _environment;
        /// <summary>
        /// Maps a managed thread id, written as a string, to that thread's current scope, so
        /// threads that run formula code in parallel each see their own scope; the CurrentScope
        /// setter only touches the entry of the calling thread.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<string, IScope<IpValue>> _currentScope = new System.Collections.Concurrent.ConcurrentDictionary<string, IScope<IpValue>>();
        /// <summary>
        /// Both EvaluateStatements overloads install this table as the calling thread's scope, and
        /// Calculate and GetCalculationResults read a child's results from the Symbols of its
        /// GlobalScope.
        /// </summary>
        private readonly GlobalScope<IpValue> _globalSymbolTable = new GlobalScope<IpValue>("globalScope");
        private string _status;
        private SynchronizationContext _mainSyncCtx;
        private Dictionary<string, FormulaMemoryObject> _memoryVariables;
        private string _expressionPath;
        private string _workingDirecotry;
        /// <summary>
        /// Throttles ReportProgress so that calls without ignoreWatch report at most once per 250
        /// ms.
        /// </summary>
        private Stopwatch _watchReportProgress = new Stopwatch();
        /// <summary>
        /// Exposed as IncrementedFiles and cleared at the start of the parameterless
        /// EvaluateStatements.
        /// </summary>
        private Dictionary<string, int> _fileList = new Dictionary<string, int>();
        /// <summary>
        /// Filled from the extern formula editor; in debug runs CheckForUpdate is called once per
        /// name before any statement is evaluated.
        /// </summary>
        private List<string> _updateVariables = new List<string>();
        private TIpTreeNode _currentTreeNode;
        private bool _evaluateFileExist;
        private bool _evaluateFileIndexExist;
        private ServiceLocator _serviceLocator = new ServiceLocator();
        private IExternFormulaEditor _externFormulaElements;
        private IExternDisplayElements _externDisplayElements;
        /// <summary>
        /// The same instance is registered as the DisposableManager service, so
        /// CloseInstancesFromDisposableManager empties its list after each run, while Dispose
        /// disposes the manager itself.
        /// </summary>
        private DisposableManager _disposableManager = new DisposableManager();
        private bool _hasCompleted;
        private Exception _errorException;
        private readonly Object _parallelLock = new Object();
        private Stopwatch _functionWatch = new Stopwatch();
        private Stopwatch _measureRuntime = new Stopwatch();
        private TraceMath _traceMath;
        private bool _mustStepOver;
        private TIpTreeNode _stepOverNode;
        private bool _firstBreakpointHit;
        private bool _stepInto;
        private bool _stepOver;
        private bool _mustStepOut;
        private TIpTreeNode _stepOutNode;
        private bool _stepOut;
        private bool _continueDebug;
        private List<TIpCallMethodNode> _callMethods = new List<TIpCallMethodNode>();
        /// <summary>
        /// Callbacks grouped by name; after the main statements have run, EvaluateStatements keeps
        /// the formula alive while any entry in any list has BlockFormula set.
        /// </summary>
        private Dictionary<string, List<FuncRecCallback>> _registeredCallbackFunctions = new Dictionary<string, List<FuncRecCallback>>();
        /// <summary>
        /// Checked after each statement of the parameterless EvaluateStatements; when set, the
        /// remaining statements are skipped without an error.
        /// </summary>
        private bool _shouldEndFormula;
        private Version _runtimeVersion = new Version(1, 0);
        private List<string> _memoryPaths = new List<string>();
        private bool _ignoreCancellation;
        /// <summary>
        /// Child calculations keyed by the formula id, or by the unextended file path when no id is
        /// given; a new Calculate under the same key replaces the entry.
        /// </summary>
        private Dictionary<string, FormulaCalculation> _calculations = new Dictionary<string, FormulaCalculation>();
        private TIpTryNode _firstTryNode;
        public string FormulaId { get; private set; } = "";
        private Dictionary<string, IScope<IpValue>> _savedScopes = new Dictionary<string, IScope<IpValue>>();
        private bool _editValues;
        private bool _isEditingValues;
        public bool IsCalculating { get; set; } = true;
        private List<BreakPointInfo> _breakPointList = new List<BreakPointInfo>();
        /// <summary>
        /// -1 means no debug thread is chosen, and CurrentDebugScope then falls back to the main
        /// thread's scope.
        /// </summary>
        private int _currentDebugThreadId = -1;
        /// <summary>
        /// Set to the calling thread's id at the start of both EvaluateStatements overloads.
        /// </summary>
        private int _mainId = -1;

        public readonly Object SyncObj = new Object();

        public string SessionName { get; }

        /// <summary>
        /// Set only by the parameterless EvaluateStatements and stays null until that runs.
        /// </summary>
        public DateTime? StartTime { get; private set; }

        /// <summary>
        /// Packs the separate arguments into IpContextSettings, taking the working directory from
        /// ExperimentHandle.ExperimentPath; no session name or extra services are supplied on this
        /// path.
        /// </summary>
        public IpContext(List<Stmt> stmts, string formulaId, Version runtimeVersion, IWorker worker, bool enableDebug, SynchronizationContext mainSyncCtx, IExternFormulaEditor externFormulaElements, IExternDisplayElements externDisplayElements, TraceMath traceMath, Dictionary<string, FormulaMemoryObject> memoryVariables, string expressionPath)
            : this(stmts, new IpContextSettings() {
                Worker = worker,
                RuntimeVersion = runtimeVersion,
                EnableDebug = enableDebug,
                MainSyncContext = mainSyncCtx,
                ExternDisplayElements = externDisplayElements,
                ExternFormulaElements = externFormulaElements,
                TraceMath = traceMath,
                MemoryVariables = memoryVariables,
                WorkingDirectory = ExperimentHandle.ExperimentPath,
                ExpressionDirectory = expressionPath,
                FormulaId = formulaId
            }) {
        }

        /// <summary>
        /// Passes null for the call methods, so _callMethods ends up null rather than the empty
        /// list from its initializer.
        /// </summary>
        public IpContext(List<Stmt> stmts, IpContextSettings settings)
            : this(stmts, null, settings) {
        }

        /// <summary>
        /// All other constructors end here; the values are only stored, and no statement is
        /// evaluated until EvaluateStatements is called.
        /// </summary>
        public IpContext(List<Stmt> stmts, List<TIpCallMethodNode> callMethods, IpContextSettings settings) {
            _stmts = stmts;
            // With no version given, the last entry of RuntimeVersions is taken and cut to major
            // and minor, so an entry 2.3.1 becomes 2.3.
            if (settings.RuntimeVersion == null) {
                var newestRuntime = RuntimeVersions[RuntimeVersions.Length - 1];
                RuntimeVersion = new Version(newestRuntime.Major, newestRuntime.Minor);
            }
            else {
                RuntimeVersion = settings.RuntimeVersion;
            }
            // This overwrites the field initializer, so the list may be null.
            _callMethods = callMethods;
            _worker = settings.Worker;
            _workingDirecotry = settings.WorkingDirectory;
            _expressionPath = settings.ExpressionDirectory;
            _enableDebug = settings.EnableDebug;
            _mainSyncCtx = settings.MainSyncContext;
            _externFormulaElements = settings.ExternFormulaElements;
            _externDisplayElements = settings.ExternDisplayElements;
            FormulaId = settings.FormulaId;

            SessionName = settings.SessionName;

            // Without an extern formula editor the update list stays the empty list from its
            // initializer.
            if (_externFormulaElements != null)
                _updateVariables = _externFormulaElements.GetUpdateVariables;

            // The environment gets a back reference to this context; the UpdateGuiChanged handler
            // attached here is removed again in Dispose.
            _environment = new FormulaEnvironment(this);
            _environment.UpdateGuiChanged += _environment_UpdateGuiChanged;
            _environment.GroupTypes = new List<string>() { "ExcelXML" };

            // Types are the keys; the DisposableManager registered here is looked up again through
            // ServiceProvider by CloseInstancesFromDisposableManager.
            _serviceLocator.RegisterService(typeof(IExternFormulaEditor), settings.ExternFormulaElements);
            _serviceLocator.RegisterService(typeof(IExternDisplayElements), settings.ExternDisplayElements);
            _serviceLocator.RegisterService(typeof(TraceMath), settings.TraceMath);
            _serviceLocator.RegisterService(typeof(DisposableManager), _disposableManager);
            _serviceLocator.RegisterServices(settings.Services);

            TraceMath = settings.TraceMath;

            _memoryVariables = settings.MemoryVariables;

            // These handlers stay attached until Dispose calls DeregisterSystemEvents.
            RegisterSystemEvents();
        }

        public IExternDisplayElements ExternDisplayElements {
            get {
                return _externDisplayElements;
            }
        }

        public bool SuccessfulCompleted {
            get {
                return _hasCompleted;
            }
            private set {
                _hasCompleted = value;
            }
        }

        /// <summary>
        /// Setting a ThreadAbortException stores an OperationCanceledException instead, so an
        /// aborted worker thread is reported the same way as a cancellation.
        /// </summary>
        public System.Exception ErrorException {
            get {
                return _errorException;
            }
            set {
                if (value is ThreadAbortException) {
                    value = new OperationCanceledException();
                }
                _errorException = value;
            }
        }

        public event EventHandler<StatusMessageEvent> StatusChanged;

        /// <summary>
        /// Only raises StatusChanged; the Status property reads _status, which this method leaves
        /// unchanged.
        /// </summary>
        public void SetStatus(string status) {
            if (StatusChanged != null)
                StatusChanged(this, new StatusMessageEvent(status));
        }

        public Dictionary<string, FormulaMemoryObject> MemoryVariables {
            get {
                return _memoryVariables;
            }
        }

        public TraceMath TraceMath {
            get {
                return _traceMath;
            }
            set {
                _traceMath = value;
            }
        }

        public bool UseMemory {
            get {
                return _environment.UseMemory;
            }
        }

        public string WorkingDirectory {
            get {
                return _workingDirecotry;
            }
        }

        /// <summary>
        /// Resolves to the data folder under WorkingDirectory and creates it on any read where it
        /// does not exist yet.
        /// </summary>
        public string DataDirectory {
            get {
                string path = Path.Combine(WorkingDirectory, "data");
                if (!Directory.Exists(path)) {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        /// <summary>
        /// Defaults to WorkingDirectory\expr; a relative _expressionPath is joined to
        /// WorkingDirectory, so "sub\x" under C:\exp gives C:\exp\sub\x, while a rooted path is
        /// used as it is. The folder is created if missing.
        /// </summary>
        public string ExpressionDirectory {
            get {
                string exprPath = Path.Combine(WorkingDirectory, "expr");
                if (!string.IsNullOrEmpty(_expressionPath)) {
                    if (!Path.IsPathRooted(_expressionPath)) {
                        exprPath = Path.Combine(WorkingDirectory, _expressionPath);
                    }
                    else {
                        exprPath = _expressionPath;
                    }
                }
                Directory.CreateDirectory(exprPath);
                return exprPath;
            }
        }

        public string Status {
            get {
                return _status;
            }
        }

        public bool IsDebug {
            get {
                return _enableDebug;
            }
        }

        public Dictionary<string, int> IncrementedFiles {
            get {
                return _fileList;
            }
        }

        public bool IsEvaluatingParameters {
            get {
                return _isEvaluatingUserFunction;
            }
            set {
                _isEvaluatingUserFunction = value;
            }
        }

        /// <summary>
        /// Returns the scope stored for the given thread id, or null when that thread has none.
        /// </summary>
        public IScope<IpValue> GetScope(int threadId) {
            var key = threadId.ToString();
            if (_currentScope.ContainsKey(key)) {
                return _currentScope[key];
            }

            return null;
        }

        /// <summary>
        /// Reads the debug thread's scope when one is set, otherwise the main thread's scope.
        /// </summary>
        public IScope<IpValue> CurrentDebugScope {
            get {
                return GetScope(_currentDebugThreadId >= 0 ? _currentDebugThreadId : _mainId);
            }
        }

        /// <summary>
        /// A thread with its own entry gets that scope. An STA thread without one gets the debug
        /// scope in debug mode or the main thread's scope otherwise. Any other thread gets null.
        /// </summary>
        public IScope<IpValue> CurrentScope {
            get {
                var threadId = Thread.CurrentThread.ManagedThreadId;
                var scope = GetScope(threadId);
                var state = Thread.CurrentThread.GetApartmentState();
                if (scope != null) {
                    return scope;
                }
                else if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA) {
                    if (IsDebug) {
                        return CurrentDebugScope;
                    }
                    else {
                        return GetScope(_mainId);
                    }
                }
                {
                    return null;
                }
            }
            // Null removes the calling thread's entry, and any other value adds or replaces it;
            // setting null for a thread without an entry does nothing.
            private set {
                var threadId = Thread.CurrentThread.ManagedThreadId;

                var key = threadId.ToString();

                var containsKey = _currentScope.ContainsKey(key);

                if (containsKey) {
                    if (value == null)
                        _currentScope.TryRemove(key, out _);
                    else
                        _currentScope[key] = value;
                    return;
                }

                if (value == null) return;

                _currentScope.TryAdd(key, value);
            }
        }

        public bool IsParallel { get; set; }

        public IScope<IpValue> GlobalScope {
            get {
                return _globalSymbolTable;
            }
        }

        public FormulaEnvironment FormulaEnvironment {
            get {
                return _environment;
            }
        }

        public Stopwatch MeasureRuntime {
            get {
                return _measureRuntime;
            }
        }

        public bool StepOver {
            get {
                return _stepOver;
            }
            set {
                _stepOver = value;
            }
        }

        public bool StepInto {
            get {
                return _stepInto;
            }
            set {
                _stepInto = value;
            }
        }

        public bool StepOut {
            get {
                return _stepOut;
            }
            set {
                _stepOut = value;
            }
        }

        public bool ContinueDebug {
            get {
                return _continueDebug;
            }
            set {
                _continueDebug = value;
            }
        }

        public IWorker Worker {
            get {
                return _worker;
            }
        }

        public SynchronizationContext MainSyncCtx {
            get {
                return _mainSyncCtx;
            }
        }

        public IExternFormulaEditor ExternFormulaElements {
            get {
                return _externFormulaElements;
            }
        }

        public IServiceProvider ServiceProvider {
            get {
                return _serviceLocator;
            }
        }

        public IReadOnlyCollection<string> MemoryPaths {
            // Wraps the live list rather than a snapshot, so readers see later additions and also
            // the clearing done in Dispose.
            get { return new ReadOnlyCollection<string>(this._memoryPaths); }
        }

        /// <summary>
        /// Private backing event for DebugStepInto, raised through RaiseDebugStepIntoEvent.
        /// </summary>
        private event EventHandler<NextStepEvent> _DebugStepInto;

        public event EventHandler<NextStepEvent> DebugStepInto {
            add { _DebugStepInto += value; }
            remove { _DebugStepInto -= value; }
        }

        /// <summary>
        /// Passes the name "MeasurementStarted" to CallFunction; the selector gives an empty
        /// argument array for registrations whose Parameters string is empty, and null for all
        /// others.
        /// </summary>
        private void TpcSystemHolder_NewMeasurementStarted(object sender, NewMeasurementStartedEventArgs e) {
            CallFunction("MeasurementStarted", eventRec => {
                if (eventRec.Parameters.Equals(string.Empty))
                    return new IpValue[] { };
                return null;
            });
        }

        /// <summary>
        /// Same pattern as the measurement-start handler, with the name "MeasurementStopped".
        /// </summary>
        private void TpcSystemHolder_MeasurementStopped(object sender, EventArgs e) {
            CallFunction("MeasurementStopped", eventRec => {
                if (eventRec.Parameters.Equals(string.Empty))
                    return new IpValue[] { };
                return null;
            });
        }

        /// <summary>
        /// Same pattern, with the name "NewDataAvailable"; the event arguments are not passed on.
        /// </summary>
        private void TpcSystemHolder_NewDataAvailable(object sender, NewDataAvailableEventArgs e) {
            CallFunction("NewDataAvailable", eventRec => {
                if (eventRec.Parameters.Equals(string.Empty))
                    return new IpValue[] { };
                return null;
            });
        }

        /// <summary>
        /// Same pattern, with the name "NewBlock".
        /// </summary>
        private void TpcSystemHolder_NewBlock(object sender, EventArgs e) {
            CallFunction("NewBlock", eventRec => {
                if (eventRec.Parameters.Equals(string.Empty))
                    return new IpValue[] { };
                return null;
            });
        }

        /// <summary>
        /// Starts a child calculation without a formula id, so the file path becomes its key.
        /// </summary>
        public CalculationResults Calculate(string filepath, bool waitForCalculation, bool showResults) {
            return Calculate(filepath, waitForCalculation, showResults, null);
        }

        public CalculationResults Calculate(string filepath, bool waitForCalculation, bool showResults, string formulaId) {
            return Calculate(filepath, waitForCalculation, showResults, formulaId, null);
        }

        /// <summary>
        /// Starts the formula in filepath as a separate FormulaCalculation. When waitForCalculation
        /// is set, it returns that calculation's global symbols; otherwise results are fetched
        /// later through GetCalculationResults with the same key.
        /// </summary>
        public CalculationResults Calculate(string filepath, bool waitForCalculation, bool showResults, string formulaId, Dictionary<object, IpValue> memoryVariables) {
            // The key is taken before ExtendFilePath changes the path, so callers can pass the
            // same string they used here to StopCalculation, IsCalculationActive and
            // GetCalculationResults.
            var id = (formulaId == null) ? filepath : formulaId;
            filepath = ExtendFilePath(filepath, false);

            // Check if the calculation is already calculating
            if (_calculations.ContainsKey(id) && _calculations[id].IsCalculating) {
                // A second start under a key that is still running is refused, and the running
                // calculation is left alone.
                return new CalculationResults(new CalculationError(filepath, "Already calculating"), new Dictionary<string, IpValue>());
            }

            // Each child gets its own TaskWorker but shares this context's synchronization
            // context, trace and extern display and editor elements.
            var calc = new FormulaCalculation(id, this.MainSyncCtx, new TaskWorker(), this.TraceMath, this.ExternFormulaElements, this.ExternDisplayElements);

            // Given memory variables are copied into the child; in that case null is passed as the
            // parent's memory variables to StartCalc, so the child does not also get this
            // context's.
            if (memoryVariables != null) {
                foreach (string key in memoryVariables.Keys) {
                    calc.MemoryVariables.CreateOrUpdate(key, new FormulaMemoryObject(memoryVariables[key]));
                }
            }

            calc.ShowResults = showResults;
            string zipFilePath, partPath;
            // Splits a path that points into a zip archive into the archive path and the part
            // inside it; for a plain file the part stays empty.
            var isZippedFormula = ZipHelper.ExtractZipPathFromString(filepath, out zipFilePath, out partPath);
            var strAttach = FormulaUtils.LoadFile(zipFilePath, partPath, this.TraceMath);



            // The latest calculation started under an id replaces the earlier entry in the
            // dictionary.
            _calculations[id] = calc;

            // The child's runtime version comes from the loaded file's attachment, not from this
            // context.
            var runtimeVersion = FormulaUtils.ParseRuntimeVersion(strAttach.RuntimeVersion);

            // The child receives a copy of this context's service dictionary.
            var serviceLocator = ServiceProvider as ServiceLocator;
            ServiceDictionary serviceDictionary = null;
            if (serviceLocator != null)
                serviceDictionary = serviceLocator.CopyServiceDictionary();

            // The display name is the file name, or the zip part when one exists, or the raw path
            // when no such file exists; with formula id "run1" and file calc.fx it becomes
            // "calc.fx (run1)".
            string name;
            if (File.Exists(filepath) || isZippedFormula) {
                name = String.IsNullOrEmpty(partPath) ? Path.GetFileName(filepath) : partPath;
            }
            else {
                name = filepath;
            }

            if (!String.IsNullOrEmpty(formulaId)) {
                name += " (" + formulaId + ")";
            }

            var calcStart = calc.StartCalc(this.WorkingDirectory, GetExpressionPath(name), filepath, strAttach.Attachement, runtimeVersion, this.IsDebug, false, memoryVariables == null ? this.MemoryVariables : null, serviceDictionary, FormulaId);

            var ipError = calcStart.Error;

            // Polls every 10 ms until the child stops or cancellation is requested on this
            // context's worker. The symbols are read before the child is disposed, and the
            // disposed child stays in _calculations.
            if (waitForCalculation) {
                while (calc.IsCalculating) {
                    Thread.Sleep(10);

                    if (Worker.IsCancellationRequested) {
                        break;
                    }
                }

                var symbols = calc.Context.GlobalScope.Symbols;

                calc.Dispose();

                return new CalculationResults(ipError, symbols, filepath);
            }

            // Without waiting, only the start error is returned; symbols are null.
            return new CalculationResults(ipError, null, filepath);
        }

        /// <summary>
        /// Aborts the child, spins in 1 ms steps until its background worker completes, then
        /// disposes it. Returns false for an unknown key, and the entry stays in the dictionary
        /// after stopping.
        /// </summary>
        public bool StopCalculation(string key) {
            if (_calculations.ContainsKey(key)) {
                var calc = _calculations[key];
                calc.AbortCalculation();
                while (!calc.IsBackgroundworkerComplete) {
                    Thread.Sleep(1);
                }
                calc.Dispose();

                return true;
            }
            return false;
        }

        public bool IsCalculationActive(string key) {
            if (_calculations.ContainsKey(key)) {
                var calc = _calculations[key];
                return calc.IsCalculating;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the child's last error as a CalculationError under the child's formula id and
        /// returns it with the current global symbols; unknown keys give null.
        /// </summary>
        public CalculationResults GetCalculationResults(string key) {
            if (_calculations.ContainsKey(key)) {
                var calc = _calculations[key];
                var symbols = calc.Context.GlobalScope.Symbols;
                CalculationError error = null;
                if (calc.LastError != null) {
                    error = new CalculationError(calc.FormulaId, calc.LastError.DateTime, calc.LastError.LineNr, calc.LastError.Start, calc.LastError.Length, calc.LastError.Message, calc.LastError.AbsoluteFilepath, calc.LastError.AdditionalSourceDescription, false);
                }

                return new CalculationResults(error, symbols, key);
            }

            return null;
        }

        /// <summary>
        /// Combines this context's own FormulaId with tabText. With an existing file C:\f\main.fx
        /// as FormulaId and tabText "sub.fx" the result is WorkingDirectory\expr\main.fx_sub.fx.
        /// Unlike ExpressionDirectory, it ignores _expressionPath and creates no folder.
        /// </summary>
        public string GetExpressionPath(string tabText) {
            string toMoveFolder;
            string zipPart = null;
            string name;
            if (File.Exists(FormulaId) || ZipHelper.ExtractZipPathFromString(FormulaId, out toMoveFolder, out zipPart)) {
                name = String.IsNullOrEmpty(zipPart) ? Path.GetFileName(FormulaId) : zipPart;
            }
            else {
                name = FormulaId;
            }

            return Path.Combine(WorkingDirectory, "expr", String.Format("{0}_{1}", name, tabText));
        }

        #region Parse runtime version
        /// <summary>
        /// Takes the last entry of RuntimeVersions, cut to major and minor, the same rule the
        /// constructor uses when no version is given.
        /// </summary>
        public static Version GetNewestRuntimeVersion() {
            var newestRuntime = RuntimeVersions[RuntimeVersions.Length-1];
            return new Version(newestRuntime.Major, newestRuntime.Minor);
        }
        #endregion

        /// <summary>
        /// Removes the memory files first and clears the list behind MemoryPaths, then deletes
        /// auxiliary trace files before the environment and disposables go. Detaching from the
        /// measurement events comes last.
        /// </summary>
        public void Dispose() {
            Tpc5FileManager.RemoveMemoryFiles(_memoryPaths);
            _memoryPaths.Clear();
            CleanAuxilaryVariables();
            FormulaEnvironment.IsWatchingMemoryConsumption = false;
            _environment.UpdateGuiChanged -= _environment_UpdateGuiChanged;
            _environment.Dispose();
            _disposableManager.Dispose();
            RemoveDisposables();
            StopSeparateCalculationThreads();

            DeregisterSystemEvents();
        }

        private void RegisterSystemEvents() {
            TpcSystemHolder.NewMeasurementStarted += TpcSystemHolder_NewMeasurementStarted;
            TpcSystemHolder.MeasurementStopped += TpcSystemHolder_MeasurementStopped;
            TpcSystemHolder.NewDataAvailable += TpcSystemHolder_NewDataAvailable;
            TpcSystemHolder.NewBlock += TpcSystemHolder_NewBlock;
        }

        private void DeregisterSystemEvents() {
            TpcSystemHolder.NewMeasurementStarted -= TpcSystemHolder_NewMeasurementStarted;
            TpcSystemHolder.MeasurementStopped -= TpcSystemHolder_MeasurementStopped;
            TpcSystemHolder.NewDataAvailable -= TpcSystemHolder_NewDataAvailable;
            TpcSystemHolder.NewBlock -= TpcSystemHolder_NewBlock;
        }

        /// <summary>
        /// Redraws all displays only while the environment's UpdateGui flag is set and an extern
        /// editor exists.
        /// </summary>
        private void _environment_UpdateGuiChanged(object sender, EventArgs e) {
            if (FormulaEnvironment.UpdateGui) {
                if (this._externFormulaElements != null) {
                    this._externFormulaElements.UpdateAllDisplays();
                }
            }
        }

        #region Auxillary variables
        /// <summary>
        /// For every global symbol that is both a trace file and an auxiliary variable, deletes the
        /// file named by its string value; failed deletions are ignored, and the symbols stay in
        /// the table.
        /// </summary>
        public void CleanAuxilaryVariables() {
            foreach (var key in this._globalSymbolTable.Symbols.Keys) {
                var value = this._globalSymbolTable.Symbols[key];

                if (value.IsTraceFile && value.IsAuxilaryVariable) {
                    try {
                        File.Delete(value.StringValue);
                    }
                    catch (Exception) {
                        // Ignore
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Raises DebugStepInto with the given line number when there are subscribers.
        /// </summary>
        private void RaiseDebugStepIntoEvent(int LineNr) {
            if (_DebugStepInto != null) {
                _DebugStepInto(this, new NextStepEvent(LineNr));
            }
        }

        private event EventHandler<NextStepEvent> _DebugStepOut;

        public event EventHandler<NextStepEvent> DebugStepOut {
            add { _DebugStepOut += value; }
            remove { _DebugStepOut -= value; }
        }

        /// <summary>
        /// Raises DebugStepOut with the given line number when there are subscribers.
        /// </summary>
        private void RaiseDebugStepOutEvent(int lineNr) {
            if (_DebugStepOut != null) {
                _DebugStepOut(this, new NextStepEvent(lineNr));
            }
        }

        /// <summary>
        /// With ignoreWatch it reports at once. Otherwise the first call starts the watch, and the
        /// first call at 250 ms or later reports and stops it, so the next call restarts timing
        /// from zero; calls at 0, 100 and 260 ms report once, at 260. The progress value is always
        /// 0, and exceptions from the worker are swallowed.
        /// </summary>
        public void ReportProgress(bool ignoreWatch) {
            if (ignoreWatch) {
                if (this.Worker == null)
                    return;
                try {
                    this.Worker.ReportProgress(0);
                }
                catch (Exception) { }
                return;
            }

            if (!_watchReportProgress.IsRunning) {
                _watchReportProgress.Reset();
                _watchReportProgress.Start();
            }

            if (_watchReportProgress.ElapsedMilliseconds >= 250) {
                try {
                    if (this.Worker != null) {
                        this.Worker.ReportProgress(0);
                    }
                }
                catch (Exception) { }
                _watchReportProgress.Stop();
            }
        }

        /// <summary>
        /// True only when both major and minor match exactly; build and revision are not compared.
        /// </summary>
        public bool IsRuntimeVersion(int major, int minor) {
            return RuntimeVersion.Major == major && RuntimeVersion.Minor == minor;
        }

        public bool IsRuntimeVersionOrGreater(int major, int minor) {
            // Compares major first and minor only when the majors are equal: with major 2 and
            // minor 5 requested, runtime 3.0 and 2.7 give true.
            return RuntimeVersion.Major > major || (RuntimeVersion.Major == major && RuntimeVersion.Minor >= minor);
        }

        #region Runtime-Version handling
        /// <summary>
        /// Checks this context's own version against the known list without a comparison to the
        /// main runtime.
        /// </summary>
        private bool CheckRuntimeVersion() {
            bool mixedRuntimes;
            return CheckRuntimeVersion(RuntimeVersion, false, out mixedRuntimes);
        }

        /// <summary>
        /// This will return false if the runtime is invalid or if compareToMainRuntime is true and the runtime is lower than the main runtime
        /// </summary>
        /// <param name="runtime"></param>
        /// <param name="compareToMainRuntime"></param>
        /// <returns></returns>
        public bool CheckRuntimeVersion(Version runtime, bool compareToMainRuntime, out bool mixedRuntimes) {
            // A version is known when some entry of RuntimeVersions matches its major and minor.
            var ret = false;
            mixedRuntimes = false;
            foreach (var rec in RuntimeVersions) {
                if (rec.Major == runtime.Major && rec.Minor == runtime.Minor) {
                    ret = true;
                    break;
                }
            }

            // Version.CompareTo compares every component the two versions hold, so 2.3 and 2.3.0
            // count as different here. mixedRuntimes is set whenever this comparison runs, which
            // lets a caller tell that a false result came from it rather than from the lookup.
            if (ret && compareToMainRuntime) {
                // Mixing runtimes not supported at the moment
                ret = RuntimeVersion.CompareTo(runtime) == 0;
                mixedRuntimes = true;
            }

            return ret;
        }

        /// <summary>
        /// A version missing from the list throws the "not supported" message with major.minor, and
        /// a known version that differs from this context's throws the mixed-runtimes message.
        /// </summary>
        public void ThrowIfRuntimeNotSupportedOrMixed(Version runtime) {
            bool mixedRuntimes;
            var result = CheckRuntimeVersion(runtime, true, out mixedRuntimes);
            if (!result) {
                if (mixedRuntimes) {
                    throw new NotSupportedException(FormulaEditor.MixedRuntimesNotSupported);
                }
                else {
                    throw new NotSupportedException(String.Format(FormulaEditor.RuntimeVersionNotSupported, runtime.ToString(2)));
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs the given statements one at a time through EvaluateStatement and stops at the first
        /// statement that leaves an error.
        /// </summary>
        public void EvaluateStatements(List<Stmt> stmts) {
            _mainId = Thread.CurrentThread.ManagedThreadId;
            ErrorException = null;

            if (ExternDisplayElements != null) {
                Thread.CurrentThread.CurrentUICulture = ExternDisplayElements.GetCurrentCulture;
                Thread.CurrentThread.CurrentCulture = ExternDisplayElements.GetCurrentCulture;
            }

            for (int i = 0; i < stmts.Count; i++) {
                var stmt = stmts[i];
                EvaluateStatement(stmt);
                if (ErrorException != null) {
                    break;
                }
            }
        }

        /// <summary>
        /// Rechecks the runtime version, evaluates one expression and cleans up after it. It sets
        /// SuccessfulCompleted and IsCalculating after every statement, not once per run.
        /// </summary>
        private void EvaluateStatement(Stmt stmt) {
            if (!this.CheckRuntimeVersion()) {
                ErrorException = new NotImplementedException(String.Format(FormulaEditor.RuntimeVersionNotSupported, this.RuntimeVersion.ToString(2)));
                SuccessfulCompleted = ErrorException == null;
                IsCalculating = false;
                return;
            }

            CurrentScope = this._globalSymbolTable;

            try {
                Evaluate(stmt.Expr);
                CheckForCancellation();
                // A successful statement clears any error left by an earlier one.
                ErrorException = null;
            }
            catch (EEvalError evalError) {
                ErrorException = evalError;
            }
            catch (Exception exception) {
                // Cancellations are stored as they are, with a thread abort turned into a
                // cancellation by the setter; any other exception is wrapped in an EEvalError
                // carrying the statement's line, position and source path.
                if (exception is OperationCanceledException || exception is ThreadAbortException) {
                    ErrorException = exception;
                }
                else {
                    this.ErrorException = new EEvalError(exception.Message, stmt.Expr.LineNr, stmt.Expr.NodeStart, stmt.Expr.NodeLength, stmt.Expr.SourcePath, exception);
                }
            }
            // Disposables and separate threads are released after each statement in this overload.
            RemoveDisposables();
            StopSeparateCalculationThreads();
            CloseInstancesFromDisposableManager();

            SuccessfulCompleted = ErrorException == null;
            IsCalculating = false;
        }

        /// <summary>
        /// Runs the statements given at construction, then waits for blocking callbacks, then
        /// cleans up and records the outcome.
        /// </summary>
        public void EvaluateStatements() {
            _mainId = Thread.CurrentThread.ManagedThreadId;
            StartTime = DateTime.Now;
            if (_updateVariables != null && IsDebug) {
                foreach (var name in _updateVariables) {
                    CheckForUpdate(name, null, "");
                }
            }

            if (ExternDisplayElements != null) {
                Thread.CurrentThread.CurrentUICulture = ExternDisplayElements.GetCurrentCulture;
                Thread.CurrentThread.CurrentCulture = ExternDisplayElements.GetCurrentCulture;
            }

            // Checked once before any statement; an unknown version ends the run at once with an
            // error.
            if (!this.CheckRuntimeVersion()) {
                ErrorException = new NotImplementedException(String.Format(FormulaEditor.RuntimeVersionNotSupported, this.RuntimeVersion.ToString(2)));
                SuccessfulCompleted = ErrorException == null;
                IsCalculating = false;
                return;
            }

            CurrentScope = _globalSymbolTable;
            // The runtime stopwatch is resumed, not reset, so repeated runs on one context add up
            // in MeasureRuntime.
            _fileList.Clear();
            _measureRuntime.Start();
            foreach (var stmt in _stmts) {
                try {
                    Evaluate(stmt.Expr);
                    CheckForCancellation();
                }
                catch (EEvalError evalError) {
                    ErrorException = evalError;
                    break;
                }
                catch (Exception exception) {
                    if (exception is OperationCanceledException || exception is ThreadAbortException) {
                        ErrorException = exception;
                    }
                    else {
                        this.ErrorException = new EEvalError(exception.Message, stmt.Expr.LineNr, stmt.Expr.NodeStart, stmt.Expr.NodeLength, stmt.Expr.SourcePath, exception);
                    }
                    break;
                }

                // Leaves the loop after the current statement; ErrorException stays null, so this
                // still counts as success.
                if (_shouldEndFormula)
                    break;
            }

            // Runs only after an error-free pass. It ends on cancellation or when no callback
            // blocks, and otherwise forces a progress report every 50 ms while the callbacks keep
            // the formula alive.
            while (ErrorException == null) {
                if (Worker != null && Worker.IsCancellationRequested)
                    break;

                // Check if there is any regsitered callback formula
                bool blockFormula = false;
                foreach (var key in _registeredCallbackFunctions.Keys) {
                    var liFunc = _registeredCallbackFunctions[key];
                    foreach (var funcRec in liFunc) {
                        blockFormula |= funcRec.BlockFormula;
                    }
                }

                // No callback function blocks the execution, exit loop
                if (!blockFormula)
                    break;

                ReportProgress(true);
                Thread.Sleep(50);
            }

            _measureRuntime.Stop();
            RemoveDisposables();
            StopSeparateCalculationThreads();
            CloseInstancesFromDisposableManager();

            // A cancellation that raised no exception still becomes an OperationCanceledException,
            // so SuccessfulCompleted ends false.
            if (ErrorException == null) {
                if (Worker != null && Worker.IsCancellationRequested) {
                    ErrorException = new OperationCanceledException();
                }
            }

            SuccessfulCompleted = ErrorException == null;
            IsCalculating = false;
        }

        /// <summary>
        /// Disposes every non-null entry of the DisposableManager found through ServiceProvider and
        /// then empties its list; if no such service is registered, nothing happens.
        /// </summary>
        private void CloseInstancesFromDisposableManager() {
            var disposableManager = ServiceProvider.GetService(typeof(DisposableManager)) as DisposableManager;
            if (disposableManager != null) {
                for (var i = 0; i < disposableManager.Disposables.Count; i++) {
                    var disposable = disposableManager.Disposables[i];
                    if (disposable != null) {
                        disposable.Dispose();
                    }
                }

                disposableManager.Disposables.Clear();
            }
        }
    }

}
