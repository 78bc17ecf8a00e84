/*
 * Runs a formula script either on a worker or on the calling thread. StartCalc resolves and loads
 * the source, parses it, builds an IpContext from the parsed statements and a settings object, and
 * then either evaluates it at once or passes it to the worker. The worker's DoWork and
 * RunWorkerCompleted handlers lead into DoWork and WorkComplete. These notify the trace math
 * functions before and after evaluation, then turn the context's error or success state into
 * ErrorHappened, FormulaProgressChanged and CalculationFinished events. Each instance adds itself
 * to the FormulaCalculationManager list when constructed and must be disposed to leave it, unhook
 * its events and release the worker and context.
 */
using Solrilor.Experiment;
using Solrilor.FormulaInterface;
using Solrilor.MeasurementMetaData;
using Solrilor.Plots;
using Solrilor.Utils;
using Solrilor.Utils.Compression;
using Solrilor.Utils.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;


namespace Solrilor.FormulaEditor
{
    public class FormulaCalculation : ICalculationUnit, IDisposable
    {
        private IpContext _ctx = null;
        private IWorker _backgroundWorker;
        private ErrorItem _lastError = null;
        private IExternFormulaEditor _externFormulaElements;
        private IExternDisplayElements _externDisplayElements;
        private SynchronizationContext _syncCtx;
        private TraceMath _traceMath;
        /// <summary>
        /// Default memory variables, used when StartCalc gets none. DoWork resets their hit flags
        /// before each run, and after a successful run WorkComplete increments the fail count of
        /// every entry that was not hit.
        /// </summary>
        private Dictionary<string, FormulaMemoryObject> _memoryVariables = new Dictionary<string, FormulaMemoryObject>();
        /// <summary>
        /// True from the moment a new context is created in StartCalc until DoWork begins
        /// evaluating it.
        /// </summary>
        private bool _calculationStarting = false;
        private object _tag;
        private string _formulaId;

        #region Public properties and fields
        public bool ShowResults { get; set; } = true;
        /// <summary>
        /// Set to false only on the asynchronous path and back to true in RunWorkerCompleted; an
        /// immediate run never changes it.
        /// </summary>
        public bool IsBackgroundworkerComplete { get; private set; } = true;

        /// <summary>
        /// Subscribes the three worker handlers here. Dispose removes them with new delegates of
        /// the same method and target, which works because delegate removal compares by method and
        /// target rather than by instance.
        /// </summary>
        public FormulaCalculation(string formulaId, SynchronizationContext ctx, IWorker worker, TraceMath traceMath, IExternFormulaEditor externFormulaElements, IExternDisplayElements externDisplayElements)
        {
            FormulaId = formulaId;

            // Background Worker
            _backgroundWorker = worker;
            _backgroundWorker.DoWork += new EventHandler<DoWorkEventArgs>(backgroundWorker1_DoWork);
            _backgroundWorker.ProgressChanged += new EventHandler<ProgressChangedEventArgs>(backgroundWorker1_ProgressChanged);
            _backgroundWorker.RunWorkerCompleted += new EventHandler<RunWorkerCompletedEventArgs>(backgroundWorker1_RunWorkerCompleted);

            _externFormulaElements = externFormulaElements;
            _externDisplayElements = externDisplayElements;
            _syncCtx = ctx;
            TraceMath = traceMath;
            // add object in a static list
            FormulaCalculationManager.Instance.FormulaCalculations.Add(this);
        }

        /// <summary>
        /// Convenience overload that supplies a fresh BackWorker as the worker.
        /// </summary>
        public FormulaCalculation(string formulaId, SynchronizationContext ctx, TraceMath traceMath, IExternFormulaEditor externFormulaElements, IExternDisplayElements externDisplayElements) :
            this(formulaId, ctx, new BackWorker(), traceMath, externFormulaElements, externDisplayElements)
        {
        }

        public string CalculationUnitName
        {
            get {
                // Always an empty name.
                return "";
            }
        }

        public string FormulaId
        {
            get
            {
                return _formulaId;
            }
            set
            {
                // Assignments are silently ignored while the worker is busy or running, so the id
                // used for errors and the expression directory cannot change during a run.
                if (!IsCalculating)
                {
                    _formulaId = value;
                }
            }
        }

        public string TabText
        {
            get
            {
                // Example: with FilePath "C:\x\calc.frm", no extracted zip entry and FormulaId
                // "F1", the result is "calc.frm (F1)"; if a zip entry is extracted, the entry name
                // replaces the file name.
                string path = FilePath;
                if (!string.IsNullOrEmpty(path))
                {
                    string zipEntry;
                    ZipHelper.ExtractZipPathFromString(FilePath, out path, out zipEntry);
                    string result = string.IsNullOrEmpty(zipEntry) ? Path.GetFileName(path) : zipEntry;
                    // The id is appended only when the full path does not already contain it, so
                    // no suffix is added for a file named after its id.
                    if (FormulaId != null && !FilePath.Contains(FormulaId))
                    {
                        result += " (" + FormulaId + ")";
                    }

                    return result;
                }
                else
                {
                    // Without a file path the tab text is just the id, which may be null.
                    return FormulaId;
                }
            }
        }

        public string FilePath { get; private set; }


        public bool CalculationStarting
        {
            get
            {
                return _calculationStarting;
            }
            private set
            {
                _calculationStarting = value;
            }
        }

        public IExternFormulaEditor ExternFormulaElements
        {
            get
            {
                return _externFormulaElements;
            }
        }

        public IExternDisplayElements ExternDisplayElements
        {
            get
            {
                return _externDisplayElements;
            }
        }

        public SynchronizationContext SyncCtx
        {
            get
            {
                return _syncCtx;
            }
        }

        public TraceMath TraceMath
        {
            get
            {
                return _traceMath;
            }
            private set
            {
                _traceMath = value;
            }
        }

        public ErrorItem LastError
        {
            get
            {
                return _lastError;
            }
            private set
            {
                _lastError = value;
            }
        }

        public bool IsCalculating
        {
            get
            {
                // Counts as calculating when the worker reports either busy or running; a null
                // worker counts as idle.
                return  _backgroundWorker != null && (_backgroundWorker.IsBusy || _backgroundWorker.IsRunning);
            }
        }

        public IpContext Context
        {
            get
            {
                return _ctx;
            }
            private set
            {
                // Replacing the context first unhooks and disposes the old one, so every
                // successful StartCalc releases the previous run's context before storing the new
                // one.
                ClearContext();

                _ctx = value;
                if (_ctx != null)
                {
                    // Status messages from the context are relayed by ctx_StatusChanged as
                    // FormulaProgressChanged events.
                    _ctx.StatusChanged += ctx_StatusChanged;
                }
            }
        }
        #endregion

        public Dictionary<string, FormulaMemoryObject> MemoryVariables
        {
            get
            {
                return this._memoryVariables;
            }
            private set
            {
                _memoryVariables = value;
            }
        }

        /// <summary>
        /// A tag object to store any user information of the FormulaCalcualtion
        /// </summary>
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        #region Additional source description

        /// <summary>
        /// Set on each StartCalc from its additionalSourceDescription argument, or cleared when
        /// that is empty; it is read when errors are raised to fill in the source description.
        /// </summary>
        private Func<string> InjectAdditionalSourceDescription { get; set; }

        #endregion

        #region services

        /// <summary>
        /// Callback function which is called just before the ServiceDictionary is given to any Function.
        /// </summary>
        public Action<ServiceDictionary> InjectServices { get; set; }
        #endregion

        #region sessionName
        /// <summary>
        /// The name of the session. This property affects the 'AdditionalSourceDescription' of 'TPCData' 
        /// and 'addTPCData' functions and has effect only when no 'AdditionalSourceDescription' is given to 'StartCalc'
        /// </summary>
        public string SessionName { get; set; } 
        #endregion

        /// <summary>
        /// Frees ressources and removes itself from any global list
        /// </summary>
        public void Dispose()
        {
            // unregister all backgroundworker events
            _backgroundWorker.DoWork -= new EventHandler<DoWorkEventArgs>(backgroundWorker1_DoWork);
            _backgroundWorker.ProgressChanged -= new EventHandler<ProgressChangedEventArgs>(backgroundWorker1_ProgressChanged);
            _backgroundWorker.RunWorkerCompleted -= new EventHandler<RunWorkerCompletedEventArgs>(backgroundWorker1_RunWorkerCompleted);
            // The worker is cancelled and disposed before the context is cleared. Removing the
            // instance from the manager list afterwards means the manager stops referring to it.
            _backgroundWorker.CancelAsync();
            _backgroundWorker.Dispose();

            ClearContext();

            AbortCalculation();

            // remove object from static list
            FormulaCalculationManager.Instance.FormulaCalculations.Remove(this);
        }

        /// <summary>
        /// Updates the extern elements.
        /// </summary>
        /// <param name="externFormulaElements"></param>
        public void SetExternElements(IExternFormulaEditor externFormulaElements, IExternDisplayElements externDisplayElements)
        {
            this._externFormulaElements = externFormulaElements;
            this._externDisplayElements = externDisplayElements;
        }

        /// <summary>
        /// Determine whether or not calculation should be possible.
        /// </summary>
        /// <returns></returns>
        public bool CanCalculate()
        {
            // Calculation may start only while the worker is not busy; this does not check
            // IsRunning, unlike IsCalculating.
            return !_backgroundWorker.IsBusy;
        }

        /// <summary>
        /// Determine whether or not values can be edited.
        /// </summary>
        /// <returns></returns>
        public bool CanEditValues()
        {
            return _backgroundWorker.IsBusy;
        }

        /// <summary>
        /// Determine whether or not calculation should be stopped.
        /// </summary>
        /// <returns></returns>
        public bool CanStopCalculation()
        {
            return _backgroundWorker.IsBusy;
        }

        /// <summary>
        ///  Calls CancellAysync() on the calculation trace
        ///  the calc trace will stop working.
        /// </summary>
        public void AbortCalculation()
        {
            // Only requests cancellation; the run ends when the worker and context respond, and
            // WorkComplete then reports it.
            _backgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Deletes LastError.
        /// </summary>
        public void ClearLastError()
        {
            LastError = null;
        }

        public void Join(FormulaCalculation formulaCalculation)
        {

        }

        /// <param name="filepath">The file path.</param>
        /// <param name="enableDebug">Signals wether or not to start in debug mode.</param>
        public FormulaStartResult StartCalc(string workingDirectory, string filepath, bool enableDebug, bool calcImmediately)
        {
            // Passes null memory variables and services, so the instance's own MemoryVariables
            // dictionary is used and only InjectServices can supply services.
            return StartCalc(workingDirectory, filepath, enableDebug, calcImmediately, null, null);
        }
   
        public FormulaStartResult StartCalc(string workingDirectory, string filepath, bool enableDebug, bool calcImmediately, Dictionary<string, FormulaMemoryObject> memoryVariables, ServiceDictionary services)
        {
            // Relative paths are resolved against the working directory before any zip handling.
            if (!Path.IsPathRooted(filepath))
            {
                filepath = Path.Combine(workingDirectory, filepath);
            }

            // The combined string is kept, with any zip entry part, and passed on as sourcePath,
            // so that FilePath and TabText can extract the entry again.
            string origFile = filepath;
            // check if compressed file
            string zipEntry;
            ZipHelper.ExtractZipPathFromString(filepath, out filepath, out zipEntry);

            // A null load result is reported as a "Formula is empty" failure without any event
            // being raised.
            FormulaAttachement loadedFile = FormulaUtils.LoadFile(filepath, zipEntry, this.TraceMath);
            if (loadedFile != null)
            {
                Version Version;
                // A runtime version that cannot be parsed becomes null rather than causing a
                // failure.
                if (!Version.TryParse(loadedFile.RuntimeVersion,  out Version))
                {
                    Version = null;
                }
                // An empty expressionPath lets the final overload build the default expression
                // directory when a FormulaId is set.
                return StartCalc(workingDirectory, "", origFile, loadedFile.Attachement, Version, enableDebug, calcImmediately, memoryVariables, services);
            }
            else
            {
                return new FormulaStartResult(false, new FormulaInterface.CalculationError(FormulaId, "Formula is empty"));
            }
        }

        public FormulaStartResult StartCalc(string workingDirectory, string sourcePath, string formula, Version runtimeVersion, bool enableDebug)
        {
            // Runs asynchronously with the instance's own memory variables and no services.
            return this.StartCalc(workingDirectory, sourcePath, formula, runtimeVersion, enableDebug, false, null);
        }

        public FormulaStartResult StartCalc(string workingDirectory, string sourcePath, string formula, Version runtimeVersion, bool enableDebug, bool calcImmediateley, Dictionary<string, FormulaMemoryObject> memoryVariables)
        {
            return StartCalc(workingDirectory, "", sourcePath, formula, runtimeVersion, enableDebug, calcImmediateley, memoryVariables);
        }

        public FormulaStartResult StartCalc(string workingDirectory, string expressionPath, string sourcePath, string formula, Version runtimeVersion, bool enableDebug, bool calcImmediateley, Dictionary<string, FormulaMemoryObject> memoryVariables)
        {
            return StartCalc(workingDirectory, expressionPath, sourcePath, formula, runtimeVersion, enableDebug, calcImmediateley, memoryVariables, null);
        }

        public FormulaStartResult StartCalc(string workingDirectory, string expressionPath, string sourcePath, string formula, Version runtimeVersion, bool enableDebug, bool calcImmediateley, Dictionary<string, FormulaMemoryObject> memoryVariables, ServiceDictionary services)
        {
            return this.StartCalc(workingDirectory, expressionPath, sourcePath, formula, runtimeVersion, enableDebug, calcImmediateley, memoryVariables, services, null);
        }

        public FormulaStartResult StartCalc(string workingDirectory, string expressionPath, string sourcePath, string formula,
            Version runtimeVersion, bool enableDebug, bool calcImmediateley, Dictionary<string, FormulaMemoryObject> memoryVariables,
            ServiceDictionary services, string additionalSourceDescription)
        {
            return this.StartCalc(workingDirectory, expressionPath, sourcePath, formula, runtimeVersion, enableDebug, calcImmediateley,
                memoryVariables, services, additionalSourceDescription, null);
        }

        public FormulaStartResult StartCalc(string workingDirectory, string expressionPath, string sourcePath, string formula,
            Version runtimeVersion, bool enableDebug, bool calcImmediateley, Dictionary<string, FormulaMemoryObject> memoryVariables,
            ServiceDictionary services, string additionalSourceDescription, CancellationTokenSource tokenSource)
        {
            // LastError and FilePath are updated before the empty-formula check, so even a
            // rejected empty formula changes TabText.
            this.LastError = null;
            this.FilePath = sourcePath;
            // An empty formula returns a plain failure with no error object and no events.
            if (String.IsNullOrEmpty(formula))
            {
                return new FormulaStartResult(false);
            }

            if (!string.IsNullOrEmpty(this.FormulaId) && string.IsNullOrEmpty(expressionPath))
            {
                // Default expression directory: ExperimentPath\expr\TabText; for a TabText of
                // "calc.frm (F1)" this is the folder "calc.frm (F1)" under expr.
                expressionPath = Path.Combine(ExperimentHandle.ExperimentPath, "expr", this.TabText);

            }

            // Raised synchronously on the caller's thread, before parsing and before the busy
            // check, so subscribers see it even when the start is later refused.
            this.RaiseBeforeStartingCalculationEvent();

            // Setup object to inform us about an additional source description.

            if (string.IsNullOrEmpty(additionalSourceDescription))
            {
                InjectAdditionalSourceDescription = null;
            }
            else
            {
                // The lambda captures this call's string, so errors raised later during the run
                // report the description given to this StartCalc.
                InjectAdditionalSourceDescription = () =>
                {
                    return additionalSourceDescription;
                };
            }

            // Parse
            Parser.CancelEncryption.Clear();
            Parser p = new Parser(FormulaId, workingDirectory, TraceMath, ExternDisplayElements);
            // Parsing happens before the busy check, so a refused start still pays for a full
            // parse.
            Parser.TExprParseResult res = p.Parse0(sourcePath, formula);

            // If it wasn't the intention of the caller to immeadiatly execute the formula but there is already 
            // a Thread running, give out the message that there is already able Thread currently working
            if (!calcImmediateley && this._backgroundWorker.IsBusy)
            {
                // A queued start while the worker is busy is refused; an immediate start skips
                // this check and runs synchronously even while the worker is busy.
                this.RaiseFormulaProgressChangedEvent(FormulaEditor.AlreadyCalculating);
                return new FormulaStartResult(false, new FormulaInterface.CalculationError(FormulaId, FormulaEditor.AlreadyCalculating));
            }

            // start the calculation if there are no parser errors
            if (res.ErrNr == 0)
            {
                // Create a service dictionary if the invoker didn't give one and there are addtional services
                if (this.InjectServices != null)
                {
                    // InjectServices always receives a dictionary, creating an empty one when the
                    // caller gave none, so the callback may add services either way.
                    if (services == null)
                    {
                        services = new ServiceDictionary();
                    }
                    this.InjectServices(services);
                }

                if (calcImmediateley && tokenSource != null)
                {
                    // this hack is neded to be able to stop a calculating test calculation.
                    // the problem is, the calculation work happens synchronously, so ctx.Join()
                    // returns probably the last text to the stop command.
                    this._backgroundWorker.TokenSource = tokenSource;
                }
                // create new calc context object
                IpContextSettings settings = new IpContextSettings
                {
                    Worker = _backgroundWorker,
                    EnableDebug = enableDebug, 
                    MainSyncContext = SyncCtx,
                    ExternFormulaElements = ExternFormulaElements,
                    ExternDisplayElements = ExternDisplayElements,
                    TraceMath = TraceMath,
                    MemoryVariables = memoryVariables != null ? memoryVariables : MemoryVariables,
                    WorkingDirectory = workingDirectory,
                    ExpressionDirectory = expressionPath,
                    RuntimeVersion = runtimeVersion,
                    FormulaId = FormulaId,
                    Services = services,
                    SessionName = SessionName,
                };

                // Assigning through the Context property disposes any previous context and hooks
                // StatusChanged on the new one.
                this.Context = new IpContext(res.Statements, p.CallStack, settings);

                // be sure there will be no trash messages left
                RaiseFormulaProgressChangedEvent(null);

                // true when monitor is calculating.
                CalculationStarting = true;

                if (calcImmediateley)
                {
                    // Immediate mode evaluates and completes on the calling thread, so every
                    // event, including CalculationFinished, has been raised by the time StartCalc
                    // returns.
                    DoWork(this.Context);
                    WorkComplete();
                }
                else
                {
                    // start calculation (async.)
                    IsBackgroundworkerComplete = false;
                    // The context becomes the worker's argument; backgroundWorker1_DoWork casts it
                    // back and runs DoWork on the worker thread.
                    _backgroundWorker.StartAsync(Context, tokenSource);
                }
            }
            else
            { // parser error message       
                int pos = res.ErrPos;
                int len = res.ErrLen;
                // Parser errors are reported twice: as an ErrorHappened event (which also sets
                // LastError) and as the CalculationError in the returned result, both marked as
                // not stopped and not interpreter errors.
                this.RaiseErrorHappenedEvent(res.ErrDateTime, res.ErrLine, pos, len, res.ErrText, res.SourcePath, false, false, null);
                FormulaInterface.CalculationError calcError = new FormulaInterface.CalculationError(this.FormulaId, res.ErrDateTime, res.ErrLine, pos, len, res.ErrText, res.SourcePath, "", false);
                return new FormulaStartResult(false, calcError);
            }
            // Success here means only that the run was started; on the asynchronous path the
            // outcome arrives later through events.
            return new FormulaStartResult(true);

        }

        private void ClearContext()
        {
            if (_ctx != null)
            {
                // Unhooking before disposal keeps a disposed context from raising status messages
                // into this instance.
                _ctx.StatusChanged -= ctx_StatusChanged;
                _ctx.Dispose();
            }
        }

        #region Public events
        public event EventHandler BeforeStartingCalculation;
        public event EventHandler StartingCalculation;
        public event EventHandler<StatusMessageEvent> FormulaProgressChanged;
        public event EventHandler AfterContextEvaluation;
        public event EventHandler CalculationFinished;
        public event EventHandler<InterpreterError> ErrorHappened;
        #endregion

        #region Events handling

        protected void RaiseBeforeStartingCalculationEvent()
        {
            // Copying the delegate to a local keeps a handler removed on another thread from
            // turning the null check into a null call.
            EventHandler beforeCalc = this.BeforeStartingCalculation;
            if (beforeCalc != null)
            {
                beforeCalc(this, new EventArgs());
            }
        }

        protected void RaiseStartingCalculationEvent()
        {
            EventHandler handler = this.StartingCalculation;
            if (handler != null)
            {
                if (this.SyncCtx != null)
                {
                    // Send blocks the calling thread, often the worker, until the handler has run
                    // on the synchronization context, so subscribers finish before evaluation
                    // starts.
                    this.SyncCtx.Send((obj) =>
                    {
                        handler(this, new EventArgs());
                    }, null);
                }
                else
                {
                    handler(this, new EventArgs());
                }
                                    
            }
        }


        protected void RaiseFormulaProgressChangedEvent(string message)
        {
            EventHandler<StatusMessageEvent> handler = this.FormulaProgressChanged;
            if (handler != null)
            {
                handler(this, new StatusMessageEvent(message));
            }
        }

        private void RaiseAfterContextEvaluationEvent()
        {
            EventHandler handler = this.AfterContextEvaluation;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private void RaiseCalculationFinishedEvent()
        {
            EventHandler handler = this.CalculationFinished;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private void RaiseErrorHappenedEvent(DateTime dateTime, int lineNr, int pos, int len, string text, string sourcePath, bool formulaStopped, 
            bool isInterpreterError, Exception exception)
        {
            // LastError is set whether or not anyone subscribes; without an injected description
            // its source description is an empty string, while the event gets null.
            string sourceDescription = "";
            if (InjectAdditionalSourceDescription != null)
            {
                sourceDescription = InjectAdditionalSourceDescription();
            }

            this.LastError = new ErrorItem(dateTime, lineNr, pos, len, text, sourcePath, sourceDescription, isInterpreterError);

            EventHandler<InterpreterError> handler = this.ErrorHappened;
            if (handler != null)
            {
                string s = null;
                if (InjectAdditionalSourceDescription != null)
                {
                    s = InjectAdditionalSourceDescription();
                }
                handler(this, new InterpreterError(FormulaId, dateTime, lineNr, pos, len, text, sourcePath, s, formulaStopped));
            }
        }
        #endregion

        #region Progress methods
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // Marks the run as not complete again on the worker thread, covering starts where the
            // flag was not cleared beforehand.
            IsBackgroundworkerComplete = false;
            DoWork((IpContext)e.Argument);
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress reports carry no text; a null message tells listeners to clear the status
            // display.
            RaiseFormulaProgressChangedEvent(null);
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            WorkComplete();
            IsBackgroundworkerComplete = true;
        }

        private void ctx_StatusChanged(object sender, StatusMessageEvent e)
        {
            // status messages will be send from within IpContext. 
            if (SyncCtx != null)
            {
                // Post queues the event without blocking, so the context keeps evaluating while
                // the status is shown on the synchronization context's thread.
                SyncCtx.Post((obj) =>
                {
                    RaiseFormulaProgressChangedEvent(e.Message);
                }, null);
            }
            else
            {
                RaiseFormulaProgressChangedEvent(e.Message);
            }
        }

        private void DoWork(IpContext context)
        {
            // The starting phase ends here, just before StartingCalculation is raised.
            CalculationStarting = false;
            RaiseStartingCalculationEvent();

            // Set name of current Thread (usefull for debugging)
            if (string.IsNullOrEmpty(Thread.CurrentThread.Name))
            {
                // The name is set only when the thread has none, so an already named pool or
                // caller thread keeps its name.
                Thread.CurrentThread.Name = "FormulaWorker";
            }

            // Hit flags are cleared so that WorkComplete can tell which memory variables this run
            // actually used.
            foreach (string key in _memoryVariables.Keys)
            {
                FormulaMemoryObject mo = _memoryVariables[key];
                mo.ResetHit();
            }

            // notify math functions about beginn of calculation
            foreach (IMathFunction function in _traceMath.MathFunctions)
            {
                // Exceptions from each math function are swallowed, so a single failing function
                // neither skips the others nor blocks evaluation.
                try
                {
                    function.BeforeCalculation();
                }
                catch (Exception)
                {
                }
            }

            // Subscribed only for the duration of evaluation, so CalculationCanceled reaches the
            // math functions only for cancellations during a run.
            Context.Worker.CancelWork += new EventHandler(Worker_CancelWork);
            try
            {
                // Exceptions are swallowed here; WorkComplete reports errors from the context's
                // ErrorException and SuccessfulCompleted state instead.
                Context.EvaluateStatements();
            }
            catch (Exception)
            {

            }
            finally
            {
                Context.Worker.CancelWork -= new EventHandler(Worker_CancelWork);

                // Recording is switched off and AfterCalculation is called in finally, so both
                // happen even when evaluation throws.
                Functions.RecordingStarted = false;
                // notify math functions about end of calculation
                foreach (IMathFunction function in _traceMath.MathFunctions)
                {
                    try
                    {
                        function.AfterCalculation();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            RaiseAfterContextEvaluationEvent();
        }

        private void Worker_CancelWork(object sender, EventArgs e)
        {
            // notify math functions about cancellation of calculation
            foreach (IMathFunction function in _traceMath.MathFunctions)
            {
                try
                {
                    // Each function gets the running context, and a function's exception is
                    // swallowed so the rest are still notified.
                    function.CalculationCanceled(Context);
                }
                catch (Exception)
                {
                }
            }
        }


        private void WorkComplete()
        {
            // Without a context nothing was run, so no error, progress or finished event is
            // raised.
            if (_ctx == null)
            {
                return;
            }

            // if the current context holds the error, his is a calculations error, print it to details only
            Exception exception = _ctx != null ? _ctx.ErrorException : null;

            // In case of OperationCanceledException the stop button was clicked.
            bool isCanceled = exception is OperationCanceledException;

            // only in error case        
            if (exception != null)
            {
                // interpreter exception or other one?
                if (exception is Parser.EEvalError)
                {
                    Parser.EEvalError ex = (Parser.EEvalError)exception;
                    string errorMessage = isCanceled ? FormulaEditor.Cancelled : ex.ErrTxt;

                    this.RaiseErrorHappenedEvent(ex.DateTime, ex.LineNr, ex.ErrPos, ex.ErrLen, errorMessage, ex.SourcePath, isCanceled, true, exception);
                }
                else
                {
                    string errorMessage = isCanceled ? FormulaEditor.Cancelled : exception.Message;
                    // Errors that are not interpreter errors have no source position: line -1,
                    // position -1, length 0 and no source path.
                    this.RaiseErrorHappenedEvent(DateTime.Now, -1, -1, 0, errorMessage, null, isCanceled, true, exception);
                }
            }
            else if (_ctx != null && _ctx.SuccessfulCompleted)
            {
                List<string> removedKeys = new List<string>();

                // Only a successful run counts misses, so a failed or cancelled run never ages
                // memory variables.
                foreach (string key in _memoryVariables.Keys)
                {
                    FormulaMemoryObject mo = _memoryVariables[key];

                    if (!mo.WasHit)
                    {
                        mo.IncrementFailCount(); //will be removed automatically when fail count exceeds limit
                    }
                }

                // Remove obsolete memory variables from dictionary
                foreach (string key in removedKeys)
                {
                    // Removal happens in a second loop because a dictionary cannot be changed
                    // while its keys are being enumerated.
                    _memoryVariables.Remove(key);
                }

                // Display success message
                this.RaiseFormulaProgressChangedEvent(@"OK    (" + _ctx.MeasureRuntime.Elapsed.ToString() + @")");
            }
            else
            {
                // A run that neither threw nor completed successfully is reported with the
                // Cancelled text, marked as not an interpreter error.
                this.RaiseErrorHappenedEvent(DateTime.Now, -1, -1, 0, FormulaEditor.Cancelled, null, 
                    isCanceled, false, exception);
            }

            // Raised after every outcome once a context exists, so subscribers can rely on it to
            // end the run.
            RaiseCalculationFinishedEvent();
        }
        #endregion
    }

    
}
