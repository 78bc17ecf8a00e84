/*
 * Runs one sequence task and keeps its state. It steps through child sequences, checking for
 * cancellation before and after each one. It drives loops that a nested sequence can leave through
 * ExitLoop, and runs lock blocks on named semaphores from the shared global context. Formula
 * calculations are cached per sequence. After each evaluation, their event handler pushes results
 * and traces to the externals and merges the formula's variables into Variables, which later
 * condition evaluations read. Dispose and AbortCalculations tear these cached calculations down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.FormulaEditor;
using System.IO;
using Solrilor.Utils;
using Solrilor.Utils.Services;
using System.Threading;
using Solrilor.FormulaInterface;
using Solrilor.Plots;
using System.Diagnostics;
using Solrilor.TransPC.Devices;
using Solrilor.MeasurementFlowControl.Sequences;

namespace Solrilor.MeasurementFlowControl
{
    public class TaskContext : IDisposable
    {
        #region Fields

        private SequenceTask _task;
        private IWorker _worker;
        private GlobalSequenceContext _globalContext;


        /// <summary>
        /// Set once by Dispose. It stops a second teardown and makes late AfterContextEvaluation
        /// callbacks do nothing.
        /// </summary>
        private bool _disposed;

        private bool _suspendCalculation;

        /// <summary>
        /// Set from inside the assembly to leave the innermost While loop. While clears it again so
        /// that outer loops keep running.
        /// </summary>
        private bool _exitLoop;

        /// <summary>
        /// Makes AbortCalculations do its work only on the first call.
        /// </summary>
        private bool _calculationAborted;

        //Variables
        private Dictionary<string, IpValue> _variables = new Dictionary<string, IpValue>();

        /// <summary>
        /// Holds one FormulaCalculation per sequence. It is created on that sequence's first
        /// CalculateFormula call and reused on later calls, and its errors and running state feed
        /// the properties below.
        /// </summary>
        private Dictionary<AbstractSequence, FormulaCalculation> _calculations = new Dictionary<AbstractSequence, FormulaCalculation>();

        #endregion

        public TaskContext(SequenceTask task, IWorker worker, GlobalSequenceContext globalContext)
        {
            this.Task = task;
            this.Worker = worker;
            this.GlobalContext = globalContext;
        }

        #region Properties

        public string Id
        {
            get
            {
                return Task.Id;
            }
        }

        public string Name
        {
            get
            {
                return Task.Name;
            }
        }


        public SequenceTask Task
        {
            get { return _task; }
            private set { _task = value; }
        }

        public GlobalSequenceContext GlobalContext
        {
            get { return _globalContext; }
            private set { _globalContext = value; }
        }

        /// <summary>
        /// ServiceDictionary which is transfered to the next formula calculations.
        /// </summary>
        public System.IServiceProvider ServiceProvider
        {
            get { return GlobalContext.ServiceProvider; }
        }

        public IWorker Worker
        {
            get { return _worker; }
            private set { _worker = value; }
        }



        public Parser Parser
        {
            get { return Task.Parser; }
        }


        public TraceMath TraceMath
        {
            get { return Task.TraceMath; }
        }

        public SynchronizationContext SynchronizationContext
        {
            get { return GlobalContext.SynchronizationContext; }
        }



        public IExternFormulaEditor ExternFormula
        {
            get { return GlobalContext.ExternFormula; }
        }

        public IExternDisplayElements ExternDisplay
        {
            get { return GlobalContext.ExternDisplay; }
        }


        public Dictionary<string, IpValue> Variables
        {
            get { return _variables; }
            private set { _variables = value; }
        }

        /// <summary>
        /// Returns a snapshot list of the current keys. Variables added later do not appear in a
        /// list that was taken earlier.
        /// </summary>
        public List<string> VariableNames
        {
            get
            {
                return Variables.Keys.ToList();
            }
        }


        public IMfcExternals MpcExternals
        {
            get { return GlobalContext.MfcExternals; }
        }


        public Dictionary<string, FormulaMemoryObject> MemoryVariables
        {
            get { return GlobalContext.MemoryVariables; }
        }

        public bool CalculateMainFormula { get; internal set; }

        /// <summary>
        /// True as soon as any cached calculation is either starting or still calculating.
        /// </summary>
        public bool IsCalculatingAnyFormula
        {
            get
            {
                foreach (var s in _calculations.Keys)
                {
                    var calculation = _calculations[s];
                    if (calculation.CalculationStarting || calculation.IsCalculating)
                        return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Builds a new list on every read with the LastError of each cached calculation.
        /// Calculations without an error are skipped.
        /// </summary>
        public List<ErrorItem> CalculationErrors
        {
            get
            {
                var lst = new List<ErrorItem>();
                foreach (var s in _calculations.Keys)
                {
                    var calculation = _calculations[s];
                    if (calculation.LastError != null)
                        lst.Add(calculation.LastError);
                }
                return lst;
            }
        }


        public bool SuspendCalculation
        {
            get { return _suspendCalculation; }
            set { _suspendCalculation = value; }
        }

        public bool ExitLoop
        {
            get { return _exitLoop; }
            internal set { _exitLoop = value; }
        }


        /// <summary>
        /// Either the worker's own cancellation or the task's StopInitAndTerminate flag counts as a
        /// cancellation request.
        /// </summary>
        public bool IsCancellationRequested
        {
            get { return _worker.IsCancellationRequested || Task.StopInitAndTerminate; }
        }


        /// <summary>
        /// Ajuests when the MFC engine runs in Debug mode.
        /// </summary>
        public bool EnableDebug
        {
            get { return GlobalContext.EnableDebug; }
        }

        #endregion

        #region Events

        public event EventHandler<SequenceEventArgs> NextSequence;

        public event EventHandler<SequenceEventArgs> RefreshView;

        #endregion

        #region Methods

        protected void RaiseNextSequenceEvent(AbstractSequence sequence)
        {
            if (NextSequence != null)
            {
                NextSequence(this, new SequenceEventArgs(this, sequence));
            }
        }

        /// <summary>
        /// Suppressed entirely when the global context runs in RunFast mode.
        /// </summary>
        public void RaiseRefreshViewEvent(AbstractSequence sequence)
        {
            if (!GlobalContext.RunFast && RefreshView != null)
            {
                RefreshView(this, new SequenceEventArgs(this, sequence));
            }
        }


        /// <summary>
        /// Each calculation is aborted and unsubscribed before it is disposed, so that the handler
        /// cannot merge results from a dying calculation. The dictionary is then cleared.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                foreach (var s in _calculations.Keys)
                {
                    _calculations[s].AbortCalculation();
                    _calculations[s].AfterContextEvaluation -= calcManager_AfterContextEvaluation;
                    _calculations[s].Dispose();
                }
                _calculations.Clear();
            }
        }


        /// <summary>
        /// For example, working directory "work", task name "Task1" and tab text "calc" give
        /// work\expr\Task1_calc.
        /// </summary>
        public string GetExpressionPath(string tabText)
        {

            var path = Path.Combine(GlobalContext.MfcExternals.GetWorkingDirectory(), "expr", string.Format("{0}_{1}", Name, tabText));

            return path;
        }


        /// <summary>
        /// Fügt die interen Variablen der Ip-Formel dem Varaiblen-Kontext hinzu
        /// </summary>
        /// <param name="ipCtx"></param>
        public void AddVariables(IpContext ipCtx)
        {
            // Existing entries are overwritten. Memory variables are merged after the global
            // symbols, so a memory variable wins over a global symbol with the same name.
            foreach (var key in ipCtx.GlobalScope.Symbols.Keys)
            {
                if (Variables.ContainsKey(key))
                {
                    Variables[key] = ipCtx.GlobalScope.Symbols[key];
                }
                else
                {
                    Variables.Add(key, ipCtx.GlobalScope.Symbols[key]);
                }
            }


            foreach (var key in ipCtx.MemoryVariables.Keys)
            {
                if (Variables.ContainsKey(key))
                {
                    Variables[key] = ipCtx.MemoryVariables[key].MemoryObject;
                }
                else
                {
                    Variables.Add(key, ipCtx.MemoryVariables[key].MemoryObject);
                }
            }
        }



        public void StopCalculation()
        {
            _worker.CancelAsync();
        }

        /// <summary>
        /// The worker may throw first. If it does not, for instance when only StopInitAndTerminate
        /// is set, the explicit throw still ends execution with OperationCanceledException.
        /// </summary>
        public void CheckForCancellation()
        {
            if (IsCancellationRequested)
            {
                _worker.ThrowIfCancellationRequested();
                throw new OperationCanceledException();
            }
        }


        /// <summary>
        /// Führt die übergebene Sequence aus. Es Wird vor Beendigung überprüft, ob die MFC Berrechnung abgebrochen wurde.
        /// </summary>
        /// <param name="sequence"></param>
        public void ExectueSequence(AbstractSequence sequence)
        {
            // Cancellation and SequenceException pass through unchanged. Any other failure is
            // wrapped in a SequenceException that carries the sequence that was running. A null
            // sequence still raises NextSequence before it is skipped.
            try
            {
                CheckForCancellation();


                RaiseNextSequenceEvent(sequence);

                if (sequence != null)
                {
                    sequence.Execute(this);
                    //Overlap measurements show not precice there status.
                    //Therefore we wait 100ms until the method
                    //ExecuteAllLoopActivities returns true the first time.
                    if (!GlobalContext.RunFast)
                        Sleep100ms();
                }
                CheckForCancellation();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (SequenceException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new SequenceException(ex.Message, sequence);
            }
            CheckForCancellation();
        }

        /// <summary>
        /// Starts at the parent, not at the sequence itself, and climbs until a loop is found.
        /// Returns null when no ancestor is a loop.
        /// </summary>
        public AbstractSequence GetSequenceLoop(AbstractSequence sequence)
        {
            var parent = sequence.Parent;
            while (parent != null && !parent.IsLoop)
                parent = parent.Parent;

            return parent;
        }

        /// <summary>
        /// Führt die Anzahl von Wiederholungen von Sequences aus.
        /// </summary>
        /// <param name="blockItem"></param>
        /// <param name="repetition"></param>
        /// <param name="whileExpression"></param>
        public void While(AbstractSequence blockItem, int repetition, Func<int, bool> whileExpression)
        {
            // whileExpression receives the remaining count, which drops by one per pass and then
            // stays at 0. With repetition 3 it sees 3, 2, 1, then 0 on every later pass, so ending
            // the loop at 0 is up to the expression.
            while (whileExpression(repetition))
            {
                foreach (var sequence in blockItem.Children)
                {
                    ExectueSequence(sequence);
                    // Leaves the child loop at once so that later children of this pass are not
                    // executed.
                    if (ExitLoop)
                        break;
                }

                if (ExitLoop)
                {
                    ExitLoop = false;
                    return;
                }


                if (repetition > 0)
                    repetition--;
                CheckForCancellation();
            }
        }

        /// <summary>
        /// The named lock variable must already exist in the global context, otherwise an
        /// ArgumentException is thrown. All child sequences run while the semaphore is held.
        /// </summary>
        public void Lock(AbstractSequence sequence, string variable)
        {
            if (!GlobalContext.ContainsLockVariable(variable))
                throw new ArgumentException("This lock variable is not available");

            var locker = GlobalContext.GetLockVariable(variable);
            bool lockTaken = false;

            try
            {

                // Waits with the worker's token, so that a stopped task does not block forever on
                // a lock held by another task.
                locker.Wait(Worker.TokenSource.Token);
                lockTaken = true;

                foreach (var activity in sequence.Children)
                {
                    ExectueSequence(activity);
                    CheckForCancellation();
                }
            }
            catch (OperationCanceledException)
            {
                // A cancelled wait propagates only through CheckForCancellation. So the exception
                // leaves this method only when IsCancellationRequested is true.
                CheckForCancellation();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Releases only when this task acquired the lock, so a lock whose wait was
                // cancelled is not released on behalf of another task.
                if (lockTaken)
                    locker.Release();
            }
        }




        /// <summary>
        /// An empty condition is reported on the sequence through ShowError. The condition is
        /// parsed against the context's variable names and evaluated against this context's
        /// Variables.
        /// </summary>
        public bool EvaluateCondition(TaskContext context, AbstractSequence sequence, string condition)
        {
            if (string.IsNullOrEmpty(condition))
            {
                sequence.ShowError(Resource.ConditionCanNotBeEmpty);
            }

            var varNames = context.VariableNames;


            var node = Parser.ParseCondition(condition, varNames);

            // A temporary IpContext used only to evaluate the condition. It shares the global
            // memory variables.
            var ipContext = new IpContext(null, "", null, null, false, SynchronizationContext, ExternFormula, ExternDisplay, TraceMath, context.GlobalContext.MemoryVariables, null);

            var result = ipContext.EvaluateCondition(node, Variables);

            return result;

        }

        /// <summary>
        /// The original string is kept in tmpPath and used as the calculation id. filepath is
        /// reassigned to the archive path, and the entry name goes to attachement.
        /// </summary>
        public void CalculateFormulaFromFile(AbstractSequence sequence, string filepath)
        {
            var tmpPath = filepath;
            string attachement;
            Solrilor.Utils.Compression.ZipHelper.ExtractZipPathFromString(filepath, out filepath, out attachement);

            var ipAttachement = FormulaUtils.LoadFile(filepath, attachement, TraceMath);

            if (ipAttachement == null)
            {
                // Strips the working directory prefix for the message. With working directory
                // D:\mfc, the path D:\mfc\f\x.ip is shown as f\x.ip.
                var path = tmpPath.Replace(MpcExternals.GetWorkingDirectory() + "\\", "");
                throw new ArgumentException(string.Format(Resource.CouldNotLoadFormula, path));
            }
            else
            {
                // The entry name becomes the tab text when one exists. Otherwise the file name is
                // used.
                var tabText = !string.IsNullOrEmpty(attachement) ? attachement : Path.GetFileName(filepath);
                CalculateFormula(sequence, tmpPath, tabText, ipAttachement);
            }
        }

        /// <summary>
        /// The id doubles as the tab text. If deserialization yields null, the overload below
        /// throws ArgumentException.
        /// </summary>
        public void CalculateFormula(AbstractSequence sequence, string id, string xmlValue)
        {
            var ipAttachement = Solrilor.Utils.ObjectHelper.TryDeserializeObject<FormulaAttachement>(xmlValue);
            CalculateFormula(sequence, id, id, ipAttachement);
        }


        public void CalculateFormula(AbstractSequence sequence, string id, string tabText, FormulaAttachement attachement)
        {
            if (attachement != null)
            {
                var content = attachement.Attachement;

                var parseResult = Parser.Parse0(id, content);

                if (!string.IsNullOrEmpty(parseResult.ErrText))
                {
                    // A parse error is shown on the sequence, and execution continues to the
                    // calculation below.
                    sequence.ShowError(FormatError(new CalculationError(id, DateTime.Now, parseResult.ErrLine, parseResult.ErrPos, parseResult.ErrLen, parseResult.ErrText, parseResult.SourcePath, string.Empty, false)));
                }

                FormulaCalculation cal = null;

                // Reusing the cached calculation keeps its subscription and its ResultMetaData tag
                // from the first call.
                if (_calculations.ContainsKey(sequence))
                {
                    cal = _calculations[sequence];
                }
                else
                {
                    var sessionManager = GlobalContext.MfcExternals.FormulaEditorManager.SessionManager;
                    cal = new FormulaCalculation(id, SynchronizationContext, new TaskWorker(), TraceMath, ExternFormula, ExternDisplay);

                    cal.AfterContextEvaluation += calcManager_AfterContextEvaluation;
                    cal.Tag = new ResultMetaData(id, tabText);

                    // New calculations join the "MFC" session of the formula editor's session
                    // manager.
                    sessionManager.JoinSession(cal, "MFC");
                }
                var runtimeVersion = FormulaUtils.ParseRuntimeVersion(attachement.RuntimeVersion);

                // Services are copied into the calculation only when the provider is a
                // ServiceLocator. Otherwise null is passed on.
                var myServiceProvider = this.ServiceProvider as ServiceLocator;
                ServiceDictionary addServiceToMemoryVariables = null;

                if (myServiceProvider != null)
                {
                    addServiceToMemoryVariables = myServiceProvider.CopyServiceDictionary();
                }


                //Start new Calculation
                var calculationResult = cal.StartCalc(
                                                        MpcExternals.GetWorkingDirectory(),
                                                        GetExpressionPath(tabText),
                                                        id, //source file
                                                        attachement.Attachement,
                                                        runtimeVersion,
                                                        GlobalContext.EnableDebug,
                                                        false,
                                                        GlobalContext.MemoryVariables, //automatically load the memory variables, which has been used in the last formula calculation
                                                        addServiceToMemoryVariables, 
                                                        Task.Name);

                var error = calculationResult.Error;


                // The calculation is registered only after StartCalc has run, and from then on it
                // counts for abort, dispose and error reporting.
                if (!_calculations.ContainsKey(sequence))
                {
                    _calculations.Add(sequence, cal);
                }


                if (error != null)
                {
                    sequence.ShowError(FormatError(error));
                }
            }
            else
            {
                throw new ArgumentException(Resource.CouldNotLoadFormulaAttachement);
            }
        }

        public static string FormatError(CalculationError error)
        {
            return string.Format("{0} (Line: {1}, Col: {2}, Date: {3}) -> {4}", Resource.ErrorInFormula, error.LineNr, error.Pos, error.DateTime.ToString(), error.Text);
        }

        /// <summary>
        /// The Tag set in CalculateFormula tells the externals under which id and tab the results
        /// and traces belong. The formula's variables are then merged for later conditions.
        /// </summary>
        private void calcManager_AfterContextEvaluation(object sender, EventArgs e)
        {
            if (!_disposed)
            {
                var calculation = (FormulaCalculation)sender;
                var tag = (ResultMetaData)calculation.Tag;
                var ext = GlobalContext.MfcExternals;
                ext.UpdateResults(tag.Id, tag.TabText, calculation.Context);
                ext.UpdateTraces(tag.Id, tag.TabText, calculation.Context);

                AddVariables(calculation.Context);
            }
        }



        public void AbortCalculations()
        {

            // A second call does nothing, even if new calculations were added after the first
            // call.
            if (!_calculationAborted)
            {
                //This method also stops the calculations of all foreign tasks, which has stop calculations in this task.
                GlobalContext.MfcExternals.AbortCalculation(this);


                foreach (var s in _calculations.Keys)
                {
                    var calculation = _calculations[s];
                    calculation.AbortCalculation();
                }

                _calculationAborted = true;
            }
        }

        /// <summary>
        /// These helpers block the calling thread and do not check for cancellation.
        /// </summary>
        public void Sleep5ms()
        {
            Thread.Sleep(5);
        }

        public void Sleep10ms()
        {
            Thread.Sleep(10);
        }

        public void Sleep50ms()
        {
            Thread.Sleep(50);
        }

        public void Sleep100ms()
        {
            Thread.Sleep(100);
        }

        #endregion


        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Stored as FormulaCalculation.Tag so that the evaluation handler can route the results.
    /// </summary>
    class ResultMetaData
    {
        public ResultMetaData(string id, string tabText)
        {
            this.Id = id;
            this.TabText = tabText;
        }

        public string Id { get; set; }

        public string TabText { get; set; }
    }
}
