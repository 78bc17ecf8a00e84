/*
 * Gives callers two ways to calculate formulas. The synchronous way drives the FormulaCalculation
 * held by FormulaEditorManager: the constructor subscribes to its start, finish and error events
 * and raises them again as this service's events. Results snapshots that calculation's global
 * symbols and last error. The task way resolves a formula file, reuses or creates one
 * FormulaCalculation per resolved path in _calcManagers, and runs it on the thread pool. Missing
 * files, load failures and start errors come back inside CalculationResults. Dispose detaches from
 * the shared calculation and disposes every per-file one it created.
 */
using Solrilor.DataSources;
using Solrilor.Experiment;
using Solrilor.FormulaInterface;
using Solrilor.FormulaEditor;
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Compression;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Solrilor.FormulaEditor {
    public class CalculationService : ICalculationService, IDisposable {

        bool _disposed;
        TraceMath _traceMath;
        readonly SynchronizationContext _syncContext;
        /// <summary>
        /// Per-file calculations keyed by the resolved file path. Only StartCalculationTask adds
        /// entries, and only Dispose removes them, both under a lock on this dictionary.
        /// </summary>
        readonly Dictionary<string, FormulaCalculation> _calcManagers = new Dictionary<string, FormulaCalculation>();
        /// <summary>
        /// These references are handed to each FormulaCalculation when it is created.
        /// SetExternElements changes only what later ones receive, because cached managers were
        /// built with the earlier values.
        /// </summary>
        IExternFormulaEditor _externFormula;
        IExternDisplayElements _externDisplay;
        FormulaEditorManager _formulaEditorManager;

        /// <summary>
        /// Subscribes to the FormulaCalculation the manager holds at this moment. Dispose removes
        /// the same three handlers from it.
        /// </summary>
        public CalculationService(FormulaEditorManager formulaEditorManager, SynchronizationContext context, TraceMath traceMath, IExternFormulaEditor externFormula, IExternDisplayElements externDisplay) {
            _formulaEditorManager = formulaEditorManager;
            _formulaEditorManager.FormulaCalculation.StartingCalculation += CalculationService_StartingCalculation;
            _formulaEditorManager.FormulaCalculation.CalculationFinished += CalculationService_CalculationFinished;
            _formulaEditorManager.FormulaCalculation.ErrorHappened += FormulaCalculation_ErrorHappened;

            _syncContext = context;
            this.TraceMath = traceMath;
            _externFormula = externFormula;
            _externDisplay = externDisplay;
        }

        /// <summary>
        /// Builds a new dictionary from the global scope entries on each read, and it is empty
        /// while no Context exists. The last error is converted with an empty formula id and the
        /// stopped flag set to false.
        /// </summary>
        public Solrilor.FormulaInterface.CalculationResults Results {
            get {
                Dictionary<string, IpValue> symbols = new Dictionary<string, IpValue>();
                if(_formulaEditorManager.FormulaCalculation.Context != null) {
                    IIpContext ctx = _formulaEditorManager.FormulaCalculation.Context;
                    foreach(string key in ctx.GlobalScope.Symbols.Keys)
                        symbols.Add(key, ctx.GlobalScope.Symbols[key]);
                }

                ErrorItem error = _formulaEditorManager.LastError;
                CalculationError calcError = null;
                if(error != null)
                    calcError = new CalculationError("", error.DateTime, error.LineNr, error.Start, error.Length, error.Message, error.AbsoluteFilepath,error.AdditionalSourceDescription, false);

                return new CalculationResults(calcError, symbols);
            }
        }
        public bool IsCalculating {
            get { return _formulaEditorManager.FormulaCalculation.IsCalculating; }
        }
        public TraceMath TraceMath {
            get { return _traceMath; }
            private set { _traceMath = value; }
        }

        public event EventHandler CalculationFinished;
        public event EventHandler StartingCalculation;
        public event EventHandler<CalculationErrorEventArgs> ErrorHappened;

        void CalculationService_StartingCalculation(object sender, EventArgs e) {
            RaiseStartingCalculationEvent();
        }
        void CalculationService_CalculationFinished(object sender, EventArgs e) {
            RaiseCalculationFinishedEvent();
        }
        void FormulaCalculation_ErrorHappened(object sender, InterpreterError e) {
            RaiseErrorHappenedEvent(e);
        }
        protected void RaiseStartingCalculationEvent() {
            if (StartingCalculation != null)
                StartingCalculation(this, EventArgs.Empty);
        }
        protected void RaiseCalculationFinishedEvent() {
            if(CalculationFinished != null)
                CalculationFinished(this, EventArgs.Empty);
        }
        /// <summary>
        /// The CalculationError is built only when a handler is attached. Unlike Results, it keeps
        /// the formula id and the stopped flag of the interpreter error.
        /// </summary>
        protected void RaiseErrorHappenedEvent(InterpreterError e) {
            if(ErrorHappened != null) {
                CalculationError error = new CalculationError(e.FormulaId, e.DateTime, e.LineNr, e.Pos, e.Length, e.Text, e.SourcePath, e.AdditionalSourceDescription, e.FormulaStopped);
                ErrorHappened(this, new CalculationErrorEventArgs(error));
            }
        }

        public void SetExternElements(IExternFormulaEditor externFormulaElements, IExternDisplayElements externDisplayElements) {
            _externFormula = externFormulaElements;
            _externDisplay = externDisplayElements;
        }

        /// <summary>
        /// Does nothing when SetMainFormula returns false. Memory variables go into the manager's
        /// MemoryVariables store through CreateOrUpdate, so an existing name is replaced. The
        /// context's own MemoryVariables stays null, and the debug flag chooses StartDebugging over
        /// StartCalculation.
        /// </summary>
        public void StartCalculation(string filepath, bool enableDebug, Dictionary<string, IpValue> memoryVariables) {
            if(_formulaEditorManager.SetMainFormula(filepath)) {
                FormulaContext context = new FormulaContext();
                context.EnableDebug = enableDebug;
                context.MemoryVariables = null;

                if(memoryVariables != null) {
                    FormulaCalculation manager = _formulaEditorManager.FormulaCalculation;
                    foreach(string key in memoryVariables.Keys)
                        manager.MemoryVariables.CreateOrUpdate(key, new FormulaMemoryObject(memoryVariables[key]));
                }

                if(enableDebug)
                    _formulaEditorManager.StartDebugging(context);
                else
                    _formulaEditorManager.StartCalculation(context);


            }
        }
        /// <summary>
        /// Uses the experiment path as the working directory and its "expr" subfolder as the
        /// expression path.
        /// </summary>
        public Task<CalculationResults> StartCalculationTask(string filepath, Dictionary<string, IpValue> memoryVariables, CancellationTokenSource tokenSource) {
            return StartCalculationTask(filepath, ExperimentHandle.ExperimentPath, Path.Combine(ExperimentHandle.ExperimentPath, "expr"), memoryVariables, tokenSource);
        }
        public Task<CalculationResults> StartCalculationTask(string filepath, string workingDirectory, string expressionPath, Dictionary<string, IpValue> memoryVariables, CancellationTokenSource tokenSource) {
            
            // The actual calculation task is started here
            Func<CalculationResults> actionFunc = new Func<CalculationResults>(() => { 
                // The path is translated first. A path that is still relative is then joined to
                // workingDirectory, so "f" with working directory "w" becomes "w/f" on a system
                // that uses / as separator.
                filepath = EnvironmentPathManager.Instance.Translate(filepath);

                if(!Path.IsPathRooted(filepath)) {
                    filepath = Path.Combine(workingDirectory, filepath);
                }

                // Extract zip path if it's a zip
                string zipInternalPath;
                // From here on, filepath is the value written back by ExtractZipPathFromString.
                // That value, not zipInternalPath, is what File.Exists checks and what keys
                // _calcManagers.
                ZipHelper.ExtractZipPathFromString(filepath, out filepath, out zipInternalPath);

                // A missing file returns an error with line, position and length of -1 and an
                // empty symbol set. No manager is created or cached.
                if(string.IsNullOrEmpty(filepath) || !File.Exists(filepath)) {
                    CalculationError calcError2 = new CalculationError("", DateTime.Now, -1, -1, -1, "File '" + filepath + "' does not exist", filepath, "", false);
                    return new CalculationResults(calcError2, new Dictionary<string, IpValue>());
                }

                // Load or create calculation manager
                FormulaCalculation calcManager = null;
                // _calcManagers is a plain Dictionary, so tasks only read and write it under its
                // lock, and one manager is reused for every run of the same file.
                lock(_calcManagers) {
                    if(_calcManagers.ContainsKey(filepath)) {
                        calcManager = _calcManagers[filepath];
                    } else {
                        calcManager = new FormulaCalculation(filepath, _syncContext, new TaskWorker(), TraceMath, _externFormula, _externDisplay);
                        _calcManagers.Add(filepath, calcManager);
                    }
                }

                // Load formula attachement and store in file string
                FormulaAttachement attachment = FormulaUtils.LoadFile(filepath, zipInternalPath, TraceMath);

                // Start calculation
                if(attachment != null) {
                    // A fresh memory-variable dictionary is built for each run, so runs of a
                    // cached manager do not share the caller's dictionary.
                    Dictionary<string, FormulaMemoryObject> memVars = CreateMemoryVariables(memoryVariables);
                    Version runtimeVersion = FormulaUtils.ParseRuntimeVersion(attachment.RuntimeVersion);
                    // The cancellation source reaches the calculation only through this call.
                    // Task.Run is given no token, so the task itself always starts.
                    FormulaStartResult result = calcManager.StartCalc(workingDirectory, expressionPath, filepath, attachment.Attachement, runtimeVersion, false, true, memVars, null, "", tokenSource);
                    // A start error is returned as it is, and LastError is not consulted in that
                    // case.
                    if(result.Error != null) {
                        // Calculation could not be started. Return with error.
                        return new CalculationResults(result.Error, new Dictionary<string, IpValue>());
                    }

                    CalculationError calcError = null;
                    // LastError is read once StartCalc has returned and is converted like the one
                    // in Results.
                    if((calcManager.LastError != null)) {
                        ErrorItem error = calcManager.LastError;
                        calcError = new CalculationError("", error.DateTime, error.LineNr, error.Start, error.Length, error.Message, error.AbsoluteFilepath, error.AdditionalSourceDescription, false);
                    }
                    // Passes the context's symbol dictionary itself to CalculationResults, whereas
                    // Results builds a new dictionary.
                    return new CalculationResults(calcError, calcManager.Context.GlobalScope.Symbols);
                } else {
                    // A load failure is reported with the manager's FormulaId, and the manager
                    // stays cached for later calls.
                    CalculationError calcError1 = new CalculationError(calcManager.FormulaId, DateTime.Now, -1, -1, -1, "Could not load formula", filepath, "", false);
                    return new CalculationResults(calcError1, new Dictionary<string, IpValue>());
                }
            });

            // Any exception thrown inside the function surfaces through the returned task.
            Task<CalculationResults> task = Task.Run(actionFunc);

            return task;
        }


        /// <summary>
        /// Wraps each value in a FormulaMemoryObject under the same key. Null input gives an empty
        /// dictionary.
        /// </summary>
        Dictionary<string, FormulaMemoryObject> CreateMemoryVariables(Dictionary<string, IpValue> memoryVariables) {
            Dictionary<string, FormulaMemoryObject> memVars = new Dictionary<string, FormulaMemoryObject>();
            if(memoryVariables != null) {
                foreach(string key in memoryVariables.Keys) {
                    if(memVars.ContainsKey(key))
                        memVars[key] = new FormulaMemoryObject(memoryVariables[key]);
                    else
                        memVars.Add(key, new FormulaMemoryObject(memoryVariables[key]));
                }
            }
            return memVars;
        }

        void calcManager_CalculationFinished(object sender, EventArgs e) {
            if(!_disposed) {
                FormulaCalculation calcMgr = (FormulaCalculation)sender;
            }
        }
        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. The shared FormulaCalculation is
        /// only unsubscribed, while the per-file managers this service created are also disposed.
        /// </summary>
        public void Dispose() {
            if(!_disposed) {
                _disposed = true;
                _formulaEditorManager.FormulaCalculation.StartingCalculation -= CalculationService_StartingCalculation;
                _formulaEditorManager.FormulaCalculation.CalculationFinished -= CalculationService_CalculationFinished;
                _formulaEditorManager.FormulaCalculation.ErrorHappened -= FormulaCalculation_ErrorHappened;

                lock(_calcManagers) {
                    foreach(string formulaPath in _calcManagers.Keys) {
                        FormulaCalculation calcman = _calcManagers[formulaPath];
                        calcman.CalculationFinished -= calcManager_CalculationFinished;
                        calcman.Dispose();
                    }
                    // Cleared after the loop, because the dictionary cannot be changed while its
                    // keys are being enumerated.
                    _calcManagers.Clear();
                }
            }
        }
    }
}
