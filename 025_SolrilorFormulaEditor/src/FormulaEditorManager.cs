/*
 * Connects a set of formula editor documents to the calculation engine behind them. The manager
 * owns the editor list, the shared TraceMath and FormulaCalculation, the session manager and the
 * side panels (function browser, errors, help, results, traces). It passes the editors' events on
 * as its own events. StartCalculation fills a FormulaContext and hands one session to the session
 * manager, while system and measurement events only set a pending flag that a timer polls when
 * auto-calculation is on. Settings are read and written as one FormulaEditorInfo, and Dispose
 * removes every subscription the constructor makes.
 */
using Solrilor.Utils;
using System;
using Solrilor.Plots;
using Solrilor.FormulaInterface;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using Solrilor.Help;
using Solrilor.TransPC.Devices;
using System.Windows;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Experiment;
using Solrilor.MeasurementMetaData;
using System.Text;
using Solrilor.Utils.Collections;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit;
using Solrilor.Utils.Compression;
using Solrilor.Controls.Overlays;
using System.Windows.Input;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Central object shared by the panels and editors: each of them receives this instance in its
    /// constructor, and it raises property-change notifications through NotifyPropertyChangedBase
    /// so bound views refresh.
    /// </summary>
    public class FormulaEditorManager : NotifyPropertyChangedBase, IDisposable
    {
        #region Members

        // private Members
        private FunctionBrowser _functionBrowser;
        /// <summary>
        /// Panels created in the constructor and disposed in Dispose; the public properties below
        /// hand them out.
        /// </summary>
        private ErrorControl _errorControl;
        private HelpControl _helpControl;
        private ResultBrowser _resultBrowser;
        private Traces _tracesControl;
        private SynchronizationContext _syncContext;
        /// <summary>
        /// Windows Forms timer that polls for pending auto-calculation; its Interval is never set
        /// here, so it keeps the library default, and it is switched on and off only through
        /// EnableAutoCalculate.
        /// </summary>
        private System.Windows.Forms.Timer _timer1;
        private TraceMath _traceMath;
        private Solrilor.FormulaEditor.ViewModel.FormulaEditorViewModel _viewModel;
       
        /// <summary>
        /// The one calculation object used for every session this manager starts; StartCalculation
        /// only changes its FormulaId to tell the main formula apart from other editors.
        /// </summary>
        private FormulaCalculation _formulaCalculation;
        private bool _enableAutoCalculate;
        private bool _enanbleAutoFormatting;
        /// <summary>
        /// Pending-recalculation flag: system, hardware and measurement events set it, a session
        /// start or a calculation error clears it, and the timer starts a calculation only while it
        /// is true.
        /// </summary>
        private bool _calculationNeeded;
        /// <summary>
        /// Backing field of ActiveEditor; it may be null, for example after the active editor is
        /// removed.
        /// </summary>
        private SingleFormelEditor _activeEditor;

        //externe Members
        private IExternDisplayElements _externDisplayElements;
        private global::Solrilor.ScalarTables.IExternScalarTableElements _externScalarElements;
        private IExternFormulaEditor _externFormulaElements;

        /// <summary>
        /// Runs the calculation sessions; its events drive _calculationNeeded and are passed on as
        /// CalculationFinished, CalculationErrorHappened and ActiveFormulaEditorChanged.
        /// </summary>
        private CalculationSessionManager _sessionManager;
        private ParserResult _syntaxResult = new ParserResult();
        private object _lockSyntaxParser = new object();
        private bool _enableAutoCompletion = true;
        /// <summary>
        /// Indentation width in spaces, applied to every open editor and used by IndentCharacter.
        /// </summary>
        private int _indentSize = 4;
        /// <summary>
        /// Default editor font size; the FontSize getter falls back to 14 whenever the stored value
        /// is below 8.
        /// </summary>
        private double _fontSize = 14;
        /// <summary>
        /// Progress text made of asterisks that ShowProgress grows by one per call when there is no
        /// real status text.
        /// </summary>
        private string _progressStatus = "";

        /// <summary>
        /// Editor list with change events; the handler _formelEditors_ListChanged adds or removes
        /// the per-editor event hooks as items come and go.
        /// </summary>
        private ListWithEvents<SingleFormelEditor> _formulaEditors = new ListWithEvents<SingleFormelEditor>();
        private List<TFuncRec> _userSpecificFunctionList = new List<TFuncRec>();
        private CalculationService _calculationService;

        #endregion

        #region Initializing

        /// <summary>
        /// Construction order matters: TraceMath must exist before FormulaCalculation and
        /// SetExternElements use it, _formulaCalculation and CalculationService must exist before
        /// SetExternElements forwards the extern elements to them, and the help control must exist
        /// before the function browser that receives it.
        /// </summary>
        public FormulaEditorManager(SynchronizationContext ctx, IExternDisplayElements externDisplayElements, global::Solrilor.ScalarTables.IExternScalarTableElements externScalarElements, IExternFormulaEditor externFormulaElements)
        {
            _traceMath = new TraceMath(false);
            _sessionManager = new CalculationSessionManager(this);
            _sessionManager.SessionStarting += new EventHandler<CalculationSessionEventArgs>(_sessionManager_SessionStarting);
            _sessionManager.ErrorHappened += new EventHandler<InterpreterError>(_sessionManager_ErrorHappened); //Auto-calc will be stopped when an error was happened
            _sessionManager.SessionFinished += new EventHandler<CalculationSessionEventArgs>(_sessionManager_SessionFinished);
            _sessionManager.ActiveFormulaEditorChanged += new EventHandler<ActiveFormulaEditorEvent>(_sessionManager_ActiveFormulaEditorChanged);
            // The calculation starts with an empty name and shares the context, TraceMath and
            // extern elements given here.
            _formulaCalculation = new FormulaCalculation("", ctx, TraceMath, externFormulaElements, externDisplayElements);
            _formulaCalculation.FormulaProgressChanged += new EventHandler<StatusMessageEvent>(_calculationManager_FormulaProgressChanged);
            // The service receives the extern elements again through the three-argument
            // SetExternElements on the next step.
            CalculationService = new CalculationService(this, ctx, TraceMath, _externFormulaElements, _externDisplayElements);

            // Besides storing the extern elements, this sets the display defaults (5 digits, all
            // number formats, unit shown, window sizes), which SetPageDescription later overrides.
            SetExternElements(externDisplayElements, externScalarElements, externFormulaElements);

            //init timer for recalculation
            _timer1 = new System.Windows.Forms.Timer();
            _timer1.Tick += new EventHandler(timer1_Tick);

            // All three system-level events share one handler, which only marks a recalculation as
            // needed; the typed event args fit because the handler takes plain EventArgs.
            TpcSystemHolder.TpcSystemChanged += new EventHandler(TpcSystemHolder_OnTpcSystemChanged);
            TpcSystemHolder.ErrorStatusChanged += new EventHandler<Solrilor.TransPC.Devices.Api2.ErrorStatusChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);
            TpcSystemHolder.InstalledHardwareChanged += new EventHandler<InstalledHardwareChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);

            // New measurements and new data also mark a recalculation, but only while
            // Functions.RecordingStarted is false.
            TpcSystemHolder.NewMeasurementStarted += new EventHandler<NewMeasurementStartedEventArgs>(TpcSystemHolder_OnNewMeasurementStarted);
            TpcSystemHolder.NewDataAvailable += new EventHandler<NewDataAvailableEventArgs>(TpcSystemHolder_OnNewDataAvailable);

            // The view model and panels are built after the calculation parts, because each
            // receives this manager and may read them.
            _viewModel = new ViewModel.FormulaEditorViewModel(this);
            _helpControl = new HelpControl();
            _functionBrowser = new FunctionBrowser(this, _helpControl);
            _errorControl = new ErrorControl(this);
            _tracesControl = new Traces(this);
            _resultBrowser = new ResultBrowser(this);
            _syncContext = ctx;

            // A new experiment set clears the memory variables of the shared calculation.
            ExperimentHandle.ExperimentSetChanged += new EventHandler<ExperimentSetEventArgs>(ExperimentHandle_ExperimentSetChanged);

            // From here on, editors added to or removed from _formulaEditors get their event hooks
            // managed by _formelEditors_ListChanged.
            _formulaEditors.SuspendableListChanged += new EventHandler<ListChangedEventArgs<SingleFormelEditor>>(_formelEditors_ListChanged);

            // Goes through the property so a change notification is raised, although the field
            // already starts as true.
            EnableAutoCompletion = true;
        }

        /// <summary>
        /// Forwards the session manager's request to show or open an editor as this manager's own
        /// ActiveFormulaEditorChanged event.
        /// </summary>
        void _sessionManager_ActiveFormulaEditorChanged(object sender, ActiveFormulaEditorEvent e)
        {
            RaiseActiveFormulaEditorChanged(e);
        }

        /// <summary>
        /// Removing handlers with newly created delegates works, because C# delegates compare equal
        /// when they have the same target and method. Each subscription made in the constructor is
        /// removed here before the owned objects are disposed.
        /// </summary>
        public void Dispose()
        {
            _traceMath.Dispose();

            _sessionManager.SessionStarting -= new EventHandler<CalculationSessionEventArgs>(_sessionManager_SessionStarting);
            _sessionManager.ErrorHappened -= new EventHandler<InterpreterError>(_sessionManager_ErrorHappened); //Auto-calc will be stopped when an error was happened
            _sessionManager.SessionFinished -= new EventHandler<CalculationSessionEventArgs>(_sessionManager_SessionFinished);
            _sessionManager.ActiveFormulaEditorChanged -= new EventHandler<ActiveFormulaEditorEvent>(_sessionManager_ActiveFormulaEditorChanged);
            _sessionManager.Dispose();

            // The Tick handler is removed and the timer stopped before it is disposed, so no tick
            // reaches the manager while it is being torn down.
            _timer1.Tick -= new EventHandler(timer1_Tick);
            _timer1.Stop();
            _timer1.Dispose();

            TpcSystemHolder.TpcSystemChanged -= new EventHandler(TpcSystemHolder_OnTpcSystemChanged);
            TpcSystemHolder.ErrorStatusChanged -= new EventHandler<Solrilor.TransPC.Devices.Api2.ErrorStatusChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);
            TpcSystemHolder.InstalledHardwareChanged -= new EventHandler<InstalledHardwareChangedEventArgs>(TpcSystemHolder_OnTpcSystemChanged);

            TpcSystemHolder.NewMeasurementStarted -= new EventHandler<NewMeasurementStartedEventArgs>(TpcSystemHolder_OnNewMeasurementStarted);
            TpcSystemHolder.NewDataAvailable -= new EventHandler<NewDataAvailableEventArgs>(TpcSystemHolder_OnNewDataAvailable);

            ExperimentHandle.ExperimentSetChanged -= new EventHandler<ExperimentSetEventArgs>(ExperimentHandle_ExperimentSetChanged);

            _formulaEditors.SuspendableListChanged -= new EventHandler<ListChangedEventArgs<SingleFormelEditor>>(_formelEditors_ListChanged);

            _formulaCalculation.FormulaProgressChanged -= new EventHandler<StatusMessageEvent>(_calculationManager_FormulaProgressChanged);
            _formulaCalculation.Dispose();

            // Disposes every calculation registered with the global FormulaCalculationManager, not
            // only the one created here; it iterates a copy so the loop does not depend on that
            // collection staying unchanged while each item is disposed.
            var list = new List<FormulaCalculation>(FormulaCalculationManager.Instance.FormulaCalculations);
            foreach (var calc in list)
            {
                calc.Dispose();
            }

            _viewModel.Dispose();
            _helpControl.Dispose();
            _functionBrowser.Dispose();
            _errorControl.Dispose();
            _tracesControl.Dispose();
            _resultBrowser.Dispose();           
        }
        #endregion

        #region Properties

        public CalculationSessionManager SessionManager
        {
            get
            {
                return _sessionManager;
            }
        }

        public TraceMath TraceMath
        {
            get
            {
                return _traceMath;
            }
        }

        public FunctionBrowser FunctionBrowser
        {
            get
            {
                return _functionBrowser;
            }
        }

        public ErrorControl ErrorControl
        {
            get
            {
                return _errorControl;
            }
        }

        public HelpControl HelpControl
        {
            get
            {
                return _helpControl;
            }
        }

        public ResultBrowser ResultBrowser
        {
            get
            {
                return _resultBrowser;
            }
        }

        /// <summary>
        /// Unlike the other panels, the traces panel can be replaced from outside;
        /// SortTracesAlphabetically and StopCalculation always use whatever panel is set here.
        /// </summary>
        public Traces TracesControl
        {
            get
            {
                return _tracesControl;
            }
            set
            {
                _tracesControl = value;
            }
        }      

        public FormulaCalculation FormulaCalculation
        {
            get { return _formulaCalculation; }
        }

        #region LastError
        /// <summary>
        /// LastError, IsCalculating and Context all read straight from the shared
        /// FormulaCalculation and keep no state of their own.
        /// </summary>
        public ErrorItem LastError
        {
            get
            {
                return FormulaCalculation.LastError;
            }
        }
        #endregion

        #region IsCalculating
        public bool IsCalculating
        {
            get
            {
                return FormulaCalculation.IsCalculating;
            }
        }
        #endregion

        #region Context
        /// <summary>
        /// Context may be null; ShowProgress checks it for null, but GetScalarRow does not.
        /// </summary>
        public IpContext Context
        {
            get { return FormulaCalculation.Context; }
        }
        #endregion

        #region ViewModel
        public Solrilor.FormulaEditor.ViewModel.FormulaEditorViewModel ViewModel
        {
            get { return _viewModel; }
        }
        #endregion

        #region SyncContext
        public SynchronizationContext SyncContext
        {
            get { return _syncContext; }
        }
        #endregion

        #region CalculationService
        public CalculationService CalculationService
        {
            get
            {
                return this._calculationService;
            }
            private set
            {
                this._calculationService = value;
            }
        }
        #endregion

        /// <summary>
        /// Saves a plain file path with no zip entry part.
        /// </summary>
        public void SaveFormula(string filepath)
        {
            SaveFormula(filepath, null);
        }

        /// <summary>
        /// Looks the editor up by path, joined with the zip entry name when one is given; if no
        /// open editor matches, nothing is saved.
        /// </summary>
        public void SaveFormula(string filepath, string zipFullname)
        {
            var editor = SearchEditor(filepath, zipFullname);
            SaveFormula(editor);
        }

        /// <summary>
        /// A null editor is ignored, so callers that searched without success need no extra check.
        /// </summary>
        public void SaveFormula(SingleFormelEditor singleEditor)
        {
            if (singleEditor == null)
                return;

            singleEditor.Save();
        }
            
        #endregion

        #region EventHandling
        #region Timer

        /// <summary>
        /// Runs on the UI thread because it is a Windows Forms timer; an ObjectDisposedException
        /// from a tick that arrives after parts were disposed is swallowed.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                if (EnableAutoCalculate)
                    CheckForAutocalculation();
            }
            catch (ObjectDisposedException)
            {}
        }

        /// <summary>
        /// Starts a calculation only when all three conditions hold: a recalculation is pending,
        /// none is running, and the system is not recording. For example, with the flag set but
        /// IsRecordingActive true, the tick does nothing and the flag stays set for a later tick.
        /// </summary>
        private void CheckForAutocalculation()
        {
            try
            {
                // keine refresh wenn während Messung
                bool isReading = false;
                // With no TPC system present, isReading stays false, so recording never blocks the
                // calculation.
                if (TpcSystemHolder.TheTpcSystem != null)
                {
                    isReading = TpcSystemHolder.TheTpcSystem.Status.IsRecordingActive;
                }

                if (_calculationNeeded && !FormulaCalculation.IsCalculating && !isReading)
                {
                    StartCalculation();
                }
            }
            catch (ObjectDisposedException)
            {}
        }
        #endregion

        #region TpcSystemHolder and SessionManager

        /// <summary>
        /// Only marks the need; the actual run happens on a later timer tick, and only if
        /// auto-calculation is enabled.
        /// </summary>
        private void TpcSystemHolder_OnTpcSystemChanged(object sender, EventArgs e)
        {
            _calculationNeeded = true;
        }

        private void TpcSystemHolder_OnNewMeasurementStarted(object sender, NewMeasurementStartedEventArgs e)
        {
            if (!Functions.RecordingStarted)
                _calculationNeeded = true;
        }

        private void TpcSystemHolder_OnNewDataAvailable(object sender, NewDataAvailableEventArgs e)
        {
            if (!Functions.RecordingStarted)
                _calculationNeeded = true;
        }

        #region CalculationSessionManager

        /// <summary>
        /// Clearing the flag at session start means that an event arriving during the run sets it
        /// again and causes exactly one more run after this one.
        /// </summary>
        private void _sessionManager_SessionStarting(object sender, CalculationSessionEventArgs e)
        {
            _calculationNeeded = false;
        }

        /// <summary>
        /// After an error the flag stays cleared, so the timer does not restart the failing formula
        /// on every tick until another system event sets it.
        /// </summary>
        private void _sessionManager_ErrorHappened(object sender, InterpreterError e)
        {
            _calculationNeeded = false;
            RaiseCalculationErrorHappened(e);
        }

        private void _sessionManager_SessionFinished(object sender, CalculationSessionEventArgs e)
        {
            RaiseCalculationFinishedEvent();
        }
        #endregion

        #endregion

        #region Calculation

        /// <summary>
        /// Progress reports from the shared calculation are passed to ShowProgress as status text.
        /// </summary>
        private void _calculationManager_FormulaProgressChanged(object sender, StatusMessageEvent e)
        {
            ShowProgress(e.Message);
        }

        /// <summary>
        /// Chooses the status text in this order: the context's own Status, then the given message,
        /// and otherwise a growing row of asterisks. Trace: "" does not start with "*" and becomes
        /// "*"; the next calls give "**", "***", and so on until 51 characters, after which the
        /// length check resets it to "*".
        /// </summary>
        public void ShowProgress(string message)
        {
            if (Context != null && !string.IsNullOrEmpty(Context.Status))
            {
                RaiseCalculationStatusChangedEvent(Context.Status);
            }
            else if (!string.IsNullOrEmpty(message))
            {
                RaiseCalculationStatusChangedEvent(message);
            }
            else if (!_progressStatus.StartsWith("*"))
            {
                _progressStatus = "*";
                RaiseCalculationStatusChangedEvent(_progressStatus);
            }
            else
            {
                if (_progressStatus.Length > 50)
                {
                    _progressStatus = "*";
                    RaiseCalculationStatusChangedEvent(_progressStatus);
                }
                else
                {
                    _progressStatus = _progressStatus + "*";
                    RaiseCalculationStatusChangedEvent(_progressStatus);
                }
            }
        }

        #endregion

        #region ErrorControl

        /// <summary>
        /// Matches the editor by exact, case-sensitive FullFilepath. If it is not open,
        /// SetActiveFormulaEditor raises an event so a listener can open it, and gives up if no
        /// editor appears. Any exception during selection is swallowed.
        /// </summary>
        public void SelectError(InterpreterError error)
        {
            if (error == null)
                return;
            try
            {
                SingleFormelEditor currentEditor = FormulaEditors.Find(item => item.FullFilepath.Equals(error.SourcePath));
                if (currentEditor == null)
                {
                    currentEditor = SetActiveFormulaEditor(error.SourcePath);
                    if (currentEditor == null)
                        return;
                }

                currentEditor.SelectError(error.Pos, error.Length);
            }
            catch (Exception){}
        }
        #endregion

        #region FormulaEditors

        #region Methods

        /// <summary>
        /// Compares paths ignoring case and skips editors with no path; it sets the flag only on
        /// the first match and does not clear it on other editors. Returns false when nothing
        /// matches.
        /// </summary>
        public bool SetMainFormula(string filepath)
        {
            foreach (var editor in FormulaEditors)
            {
                if (editor.FullFilepath != null)
                {
                    bool equals = editor.FullFilepath.Equals(filepath, StringComparison.OrdinalIgnoreCase);
                    if (equals)
                    {
                        editor.IsMainFormula = equals;
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Calculation

        /// <summary>
        /// Same as StartCalculation() with a fresh context; the returned error is discarded.
        /// </summary>
        public void Calculate()
        {
            StartCalculation();
        }

        /// <summary>
        /// Aktiviert die Wertebearbeitung im EditValues-Fenster für das aktive Session-Objekt
        /// </summary>
        public void EditValues()
        {
            // Forwards to the session manager, which acts on its active session.
            this.SessionManager.EditingValues();
        }

        /// <summary>
        /// Startet das Berechnen der Formel
        /// </summary>
        public CalculationError StartCalculation()
        {
            // A new context with MemoryVariables set to null; every other option keeps its
            // FormulaContext default.
            FormulaContext context = new FormulaContext();
            context.MemoryVariables = null;
            return StartCalculation(context);
        }

        /// <summary>
        /// Startet das Berechnen der Formel 'context.CurrentFormula'
        /// </summary>
        public CalculationError StartCalculation(FormulaContext context)
        {
            // Targets the main editor; when none is marked main, the next overload receives null
            // and returns null without starting anything.
            return StartCalculation(context, MainEditor);
        }

        /// <summary>
        /// Startet das Berechnen einer Formel
        /// </summary>
        public CalculationError StartCalculation(FormulaContext context, SingleFormelEditor editor)
        {
            // A null editor starts no session and returns null, which callers cannot tell apart
            // from a successful start with no error.
            if (editor == null)
                return null;

            // Sessions without a name share the name "FormulaEditorMain".
            if (string.IsNullOrEmpty(context.SessionName))
            {
                context.SessionName = "FormulaEditorMain";
            }
            
            // Clearing errors also resets the asterisk progress text, so the next ShowProgress
            // starts again at one asterisk.
            if (context.ClearErrors)
            {
                ErrorControl.ClearAllErrors();
                _progressStatus = "";
            }
            // Text overlays are turned off only while the experiment set is saved, and turned on
            // again afterwards.
            if (context.Save)
            {
                TextOverlay.DisableOverlay = true;
                ExperimentHandle.SaveExperimentSet();
                TextOverlay.DisableOverlay = false;
            }

            // The main formula runs with an empty FormulaId and any other editor with its full
            // path. If no main editor exists, Equals(null) is false, so the path is used.
            if (!editor.Equals(MainEditor))
            {
                FormulaCalculation.FormulaId = editor.FullFilepath;
            }else
            {
                FormulaCalculation.FormulaId = "";
            }

            // Every session gets a one-element list holding the shared FormulaCalculation; the
            // result's error is returned only if it is a CalculationError, otherwise null.
            var result = _sessionManager.StartSession(new FormulaEditorSession(context.SessionName, new List<FormulaCalculation>() { FormulaCalculation }, editor, context));
            return result.Error as CalculationError;
        }

        /// <summary>
        /// Stops the current calculation
        /// </summary>
        public void StopCalculation()
        {
            // Stops without clearing results or traces.
            StopCalculation(false);
        }

        /// <summary>
        /// Stops the current calculation
        /// </summary>
        public void StopCalculation(bool clearResultsAndTraces)
        {
            // The session is stopped with false before anything else; results and traces are
            // cleared only when the caller asks for it.
            _sessionManager.StopSession(false);

            if (clearResultsAndTraces)
            {
                this.ResultBrowser.ClearResults();
                this.TracesControl.ClearTraces();
            }
        }

        /// <summary>
        /// Startet das Berechnen der Formel im Debug-Modus
        /// </summary>
        public void StartDebugging()
        {
            // EnableDebug is set here and again by the three-argument overload, so both paths end
            // in a debug run.
            FormulaContext context = new FormulaContext();
            context.EnableDebug = true;
            context.MemoryVariables = null;
            StartDebugging(context);
        }

        /// <summary>
        /// Startet das Berechnen der Formel 'context.CurrentFormula' im Debug-Modus
        /// </summary>
        public void StartDebugging(FormulaContext context)
        {
            StartDebugging(context, MainEditor);
        }

        /// <summary>
        /// Startet das Berechnen einer Formel im Debug-Modus
        /// </summary>
        public void StartDebugging(FormulaContext context, SingleFormelEditor editor)
        {
            // A null context is replaced by a default one, a guard that the StartCalculation
            // overloads do not have.
            if (context == null)
                context = new FormulaContext();
            context.EnableDebug = true;
            StartCalculation(context, editor);
        }
        #endregion
        #region Settings

        /// <summary>
        /// Gathers all user settings into one FormulaEditorInfo; SetPageDescription reads the same
        /// fields back.
        /// </summary>
        public FormulaEditorInfo GetPageDescription()
        {
            var formulaEditorInfo = new FormulaEditorInfo();

            formulaEditorInfo.StateList = FunctionBrowser.SaveCurrentListBoxState();
            formulaEditorInfo.autoCompletion = EnableAutoCompletion;
            formulaEditorInfo.autoFormatting = EnableAutoCodeFormatting;
            formulaEditorInfo.IndentSize = IndentSize;
            formulaEditorInfo.autoCalculate = EnableAutoCalculate;
            formulaEditorInfo.FontSize = FontSize;
            formulaEditorInfo.NumberOfDigits = NumberOfDigits;
            formulaEditorInfo.ScalarValueFormat = NumberFormat;
            formulaEditorInfo.ShowUnit = ShowUnit;
            formulaEditorInfo.CompletionWindowSize = CompletionWindowSize;
            formulaEditorInfo.TooltipWindowSize = TooltipWindowSize;
            formulaEditorInfo.SortTracesAlphabetically = SortTracesAlphabetically;
            formulaEditorInfo.SortResultsAlphabetically = SortResultsAlphabetically;
            formulaEditorInfo.ResultsColumnWidth = this.ResultBrowser.ColumnWidths;

            return formulaEditorInfo;
        }

        /// <summary>
        /// The properties are assigned one after another inside one try, so an exception stops the
        /// rest silently. For example, a failure in IndentSize leaves auto-calculate, font and all
        /// later settings at their previous values.
        /// </summary>
        public void SetPageDescription(FormulaEditorInfo info)
        {
            try
            {
                if (info.StateList != null)
                {
                    FunctionBrowser.LoadCurrentListBoxState(info.StateList);
                }
                EnableAutoCompletion = info.autoCompletion;
                EnableAutoCodeFormatting = info.autoFormatting;
                // A negative stored IndentSize is rejected by the setter and the current size is
                // kept.
                IndentSize = info.IndentSize;
                // Setting auto-calculate also enables or disables the polling timer.
                EnableAutoCalculate = info.autoCalculate;
                // A stored font size below 8 is written to the editors, but the getter then
                // reports 14.
                FontSize = info.FontSize;

                NumberOfDigits = info.NumberOfDigits;
                NumberFormat = info.ScalarValueFormat;
                ShowUnit = info.ShowUnit;

                CompletionWindowSize = info.CompletionWindowSize;
                this.TooltipWindowSize = info.TooltipWindowSize;

                SortTracesAlphabetically = info.SortTracesAlphabetically;
                SortResultsAlphabetically = info.SortResultsAlphabetically;
                this.ResultBrowser.ColumnWidths = info.ResultsColumnWidth;
            }
            catch(Exception){}
        }
        #endregion
        #region others Properties

        /// <summary>
        /// Setting the same non-null editor again does nothing. Setting null skips SetActive but
        /// still raises the change event. Because the reference is stored before SetActive runs,
        /// handlers and SetActive already see the new ActiveEditor.
        /// </summary>
        public SingleFormelEditor ActiveEditor
        {
            get
            {
                return _activeEditor;
            }
            set
            {
                if ((_activeEditor != null) && (_activeEditor.Equals(value)))
                {
                    return;
                }
                _activeEditor = value;
                if (_activeEditor != null)
                    _activeEditor.SetActive();
                RaiseActiveEditorChangedEvent();
            }
        }  

        public event EventHandler ActiveEditorChanged;

        /// <summary>
        /// Also announces RuntimeVersion, because that property is read from the active editor and
        /// changes with it.
        /// </summary>
        protected void RaiseActiveEditorChangedEvent()
        {
            this.RaisePropertyChangedEvent("RuntimeVersion");
            EventHandler handler = ActiveEditorChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Linear scan that returns the first editor marked main, or null when none is marked.
        /// </summary>
        public SingleFormelEditor MainEditor
        {
            get
            {
                foreach (var editor in FormulaEditors)
                {
                    if (editor.IsMainFormula)
                        return editor;
                }
                return null;
            }
        }

        /// <summary>
        /// The timer follows this flag, so turning auto-calculation off also stops polling; a
        /// pending _calculationNeeded is kept for when it is turned on again.
        /// </summary>
        public bool EnableAutoCalculate
        {
            get
            {
                return _enableAutoCalculate;
            }
            set
            {
                _enableAutoCalculate = value;
                _timer1.Enabled = value;
                RaisePropertyChangedEvent("EnableAutoCalculate");
            }
        }   

        public bool EnableAutoCompletion
        {
            get
            {
                return _enableAutoCompletion;
            }
            set
            {
                _enableAutoCompletion = value;
                RaisePropertyChangedEvent("EnableAutoCompletion");
            }
        }

        public bool EnableAutoCodeFormatting
        {
            get
            {
                return _enanbleAutoFormatting;
            }
            set
            {
                _enanbleAutoFormatting = value;

                RaisePropertyChangedEvent("EnableAutoCodeFormatting");
            }
        }

        /// <summary>
        /// Negative values are ignored and zero is allowed. The new size is written into the
        /// AvalonEdit options of every open editor before the notification is raised.
        /// </summary>
        public int IndentSize
        {
            get
            {
                return _indentSize;
            }
            set
            {
                if (value < 0) return;

                _indentSize = value;
                foreach (var formelEditor in FormulaEditors)
                {
                    TextEditor editor = formelEditor.Editor;
                    editor.Options.IndentationSize = _indentSize;
                }
                RaisePropertyChangedEvent("IdentSize");
            }
        }

        /// <summary>
        /// The getter resets any stored value below 8 to 14, so a size of 0 read from incomplete
        /// settings comes back as 14; the setter writes the value to every open editor without a
        /// check.
        /// </summary>
        public double FontSize
        {
            get
            {
                if (_fontSize < 8)
                    _fontSize = 14;
                return _fontSize;
            }
            set
            {
                _fontSize = value;

                foreach (var formelEditor in FormulaEditors)
                {
                    TextEditor editor = formelEditor.Editor;
                    editor.FontSize = _fontSize;
                }

                RaisePropertyChangedEvent("FontSize");
            }
        }

        /// <summary>
        /// Builds one indentation unit of spaces only: an IndentSize of 4 gives four spaces, and 0
        /// gives an empty string.
        /// </summary>
        public string IndentCharacter
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < IndentSize; i++)
                {
                    sb.Append(" ");
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Two-element width and height arrays; SetExternElements sets them to 350 by 350 for
        /// completion and 400 by 400 for tooltips.
        /// </summary>
        public double[] CompletionWindowSize { get; set; }

        public double[] TooltipWindowSize { get; set; }

        /// <summary>
        /// Taken from the function browser on each read, so it is valid only while that panel
        /// exists.
        /// </summary>
        public IContentHelper ContentHelper
        {
            get
            {
                return FunctionBrowser.Helper;
            }
        }

        /// <summary>
        /// NumberFormat, NumberOfDigits and ShowUnit control how GetScalarRow turns numeric scalars
        /// into text.
        /// </summary>
        public NumberFormattingMode NumberFormat { get; set; }

        public int NumberOfDigits { get; set; }

        public bool ShowUnit { get; set; }

        /// <summary>
        /// No storage of its own; reads and writes go directly to the current traces panel, as
        /// SortResultsAlphabetically does for the result browser.
        /// </summary>
        public bool SortTracesAlphabetically
        {
            get
            {
                return TracesControl.SortAlphabetically;
            }
            set
            {
                TracesControl.SortAlphabetically = value;
            }
        }

        public bool SortResultsAlphabetically
        {
            get
            {
                return ResultBrowser.SortAlphabetically;
            }
            set
            {
                ResultBrowser.SortAlphabetically = value;
            }
        }        

        /// <summary>
        /// With no active editor, the getter reports the newest available runtime and the setter
        /// does nothing. An equal value is skipped, so the editor's RuntimeVersionChanged is not
        /// triggered needlessly.
        /// </summary>
        public Version RuntimeVersion
        {
            get
            {
                if (ActiveEditor == null)
                    return IpContext.GetNewestRuntimeVersion();
                return ActiveEditor.RuntimeVersion;
            }

            set
            {
                if (ActiveEditor != null)
                {
                    if (ActiveEditor.RuntimeVersion.Equals(value))
                        return;

                    ActiveEditor.RuntimeVersion = value;
                }
            }
        }
        #endregion
        #region Externe Members
        public IExternDisplayElements ExternDisplayElements
        {
            get { return _externDisplayElements; }
            set { _externDisplayElements = value; }
        }

        public global::Solrilor.ScalarTables.IExternScalarTableElements ExternScalarElements
        {
            get { return _externScalarElements; }
            set { _externScalarElements = value; }
        }

        public IExternFormulaEditor ExternFormulaElements
        {
            get { return _externFormulaElements; }
            set { _externFormulaElements = value; }
        }

        /// <summary>
        /// Each call also resets the display defaults below, so calling it again after settings
        /// were loaded overwrites those settings. The calculation receives the
        /// ExternFormulaElements property as it is now, not a parameter.
        /// </summary>
        public void SetExternElements(IExternDisplayElements externDisplayElements, global::Solrilor.ScalarTables.IExternScalarTableElements externScalarElements)
        {
            ExternDisplayElements = externDisplayElements;
            ExternScalarElements = externScalarElements;
            TraceMath.SetFormulaEditor(ExternDisplayElements, ExternScalarElements);
            NumberOfDigits = 5;
            NumberFormat = NumberFormattingMode.allFormats;
            ShowUnit = true;
            CompletionWindowSize = new double[] { 350, 350 };
            TooltipWindowSize = new double[] { 400, 400 };

            _formulaCalculation.SetExternElements(ExternFormulaElements, ExternDisplayElements);
        }

        /// <summary>
        /// The formula elements are stored first, so the two-argument overload already passes the
        /// new value to the shared calculation.
        /// </summary>
        public void SetExternElements(IExternDisplayElements externDisplayElements, global::Solrilor.ScalarTables.IExternScalarTableElements externScalarElements, IExternFormulaEditor externFormulaElements)
        {
            ExternFormulaElements = externFormulaElements;

            SetExternElements(externDisplayElements, externScalarElements);

            CalculationService.SetExternElements(externFormulaElements, externDisplayElements);
        }
        # endregion

        #region Events

        /// <summary>
        /// These events are how the hosting application learns about editor actions; most are
        /// raised by passing on the same event from a single editor.
        /// </summary>
        public event EventHandler<FormelEditorEventArgs> CloseEditor;

        public event EventHandler<RenamedEventArgs> Renamed;

        public event EventHandler SaveCurrentFile;

        public event EventHandler<FilepathChangedEventArgs> FormulaFilepathChanged;

        public event EventHandler<MainFormulaChangedEventArgs> MainFormulaChanged;

        public event EventHandler<EncryptedPasswordChangedEventArgs> EncryptedPasswordChanged;

        public event EventHandler<StatusMessageEvent> CalculationStatusChanged;

        public event EventHandler<InterpreterError> CalculationErrorHappened;

        public event EventHandler<ActiveFormulaEditorEvent> ActiveFormulaEditorChanged;

        public event EventHandler<KeyEventArgs> GlobalKeyDownFormulaEditor;

        public event EventHandler CalculationFinished;

        public event EventHandler FormelEditorCollectionChanged;

        #region RaiseEvents

        protected void RaiseCloseEditorEvent(FormelEditorEventArgs args)
        {
            // The handler is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null call; the other Raise methods follow the same
            // pattern.
            var handler = CloseEditor;
            if (handler != null)
                handler(this, args);
        }

        protected void RaiseRenamedEvent(RenamedEventArgs args)
        {
            var handler = Renamed;
            if (handler != null)
                handler(this, args);
        }

        protected void RaiseSaveCurrentFileEvent()
        {
            var handler = SaveCurrentFile;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected void RaiseFormulaFilepathChangedEvent(FilepathChangedEventArgs args)
        {
            var handler = FormulaFilepathChanged;
            if (handler != null)
                handler(this, args);
        }

        protected void RaiseMainFormulaChangedEvent(MainFormulaChangedEventArgs args)
        {
            var handler = MainFormulaChanged;
            if (handler != null)
                handler(this, args);
        }

        protected void RaiseEncryptedPasswordChangedEvent(EncryptedPasswordChangedEventArgs args)
        {
            var handler = EncryptedPasswordChanged;
            if (handler != null)
                handler(this, args);
        }

        protected void RaiseCalculationStatusChangedEvent(string message)
        {
            var handler = CalculationStatusChanged;
            if (handler != null)
                handler(this, new StatusMessageEvent(message));
        }

        protected void RaiseCalculationErrorHappened(InterpreterError error)
        {
            var handler = CalculationErrorHappened;
            if (handler != null)
                handler(this, error);
        }

        /// <summary>
        /// Shortcut for a request that names no editor object and no zip entry, used when a formula
        /// has to be opened by a listener.
        /// </summary>
        protected void RaiseActiveFormulaEditorChanged(string filepath, FormulaLoadSettings settings)
        {
            RaiseActiveFormulaEditorChanged(new ActiveFormulaEditorEvent(null, filepath, null, settings));
        }

        protected void RaiseActiveFormulaEditorChanged(SingleFormelEditor editor, string filepath, string fullname, FormulaLoadSettings settings)
        {
            var ev = new ActiveFormulaEditorEvent(editor, filepath, fullname, settings);
            RaiseActiveFormulaEditorChanged(ev);
        }

        protected void RaiseActiveFormulaEditorChanged(ActiveFormulaEditorEvent args)
        {
            var handler = ActiveFormulaEditorChanged;
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// Splits a combined path into the file path and zip entry, then raises the change event
        /// whether or not an editor was found, so a listener can open the file. If none was found
        /// before the event, it searches again so an editor created by a handler is returned.
        /// Otherwise the result is null.
        /// </summary>
        public SingleFormelEditor SetActiveFormulaEditor(string filepath)
        {
            string zipFullname;
            ZipHelper.ExtractZipPathFromString(filepath, out filepath, out zipFullname);

            var editor = SearchEditor(filepath, zipFullname);
            // A file that is not yet open is requested as not main.
            var isMain = editor != null ? editor.IsMainFormula : false;
            RaiseActiveFormulaEditorChanged(editor, filepath, zipFullname, new FormulaLoadSettings(isMain, false));
            if (editor == null)
                editor = SearchEditor(filepath, zipFullname);
            return editor;

        }

        protected void RaiseGlobalKeyDownEvent(KeyEventArgs args)
        {
            EventHandler<KeyEventArgs> handler = GlobalKeyDownFormulaEditor;
            if (handler != null)
                handler(this, args);
        }

        protected void RaiseCalculationFinishedEvent()
        {
            EventHandler handler = CalculationFinished;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void RaiseFormelEditorCollectionChangedEvent()
        {
            EventHandler handler = FormelEditorCollectionChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// A new experiment set invalidates stored values, so the shared calculation's memory
        /// variables are cleared.
        /// </summary>
        private void ExperimentHandle_ExperimentSetChanged(object sender, ExperimentSetEventArgs e)
        {
            _formulaCalculation.MemoryVariables.Clear();
        }

        /// <summary>
        /// Add, Insert and Set attach the four per-item handlers to the new items, and RemoveAt and
        /// RemoveRange detach them; any other change type leaves the hooks as they are.
        /// </summary>
        private void _formelEditors_ListChanged(object sender, ListChangedEventArgs<SingleFormelEditor> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Add:
                case ChangeType.Insert:
                case ChangeType.Set:
                    {
                        foreach (var item in e.Items)
                        {
                            item.SaveCurrentFile += Item_SaveCurrentFile;
                            item.Renamed += Item_Renamed;
                            item.CloseEditor += Item_CloseEditor;
                            item.RuntimeVersionChanged += Item_RuntimeVersionChanged;
                        }
                        break;
                    }
                case ChangeType.RemoveAt:
                case ChangeType.RemoveRange:
                    {
                        foreach (var item in e.Items)
                        {
                            item.SaveCurrentFile -= Item_SaveCurrentFile;
                            item.Renamed -= Item_Renamed;
                            item.CloseEditor -= Item_CloseEditor;
                            item.RuntimeVersionChanged -= Item_RuntimeVersionChanged;
                        }
                        break;
                    }
                default:
                    break;
            }        
        }

        private void Item_SaveCurrentFile(object sender, EventArgs e)
        {
            RaiseSaveCurrentFileEvent();
        }

        private void Item_Renamed(object sender, RenamedEventArgs e)
        {
            RaiseRenamedEvent(e);
        }
 
        private void Item_CloseEditor(object sender, FormelEditorEventArgs e)
        {
            RaiseCloseEditorEvent(e);
        }

        /// <summary>
        /// Passed on as a property change so bindings on RuntimeVersion refresh when the active
        /// editor's version changes.
        /// </summary>
        private void Item_RuntimeVersionChanged(object sender, EventArgs e)
        {
            this.RaisePropertyChangedEvent("RuntimeVersion");
        }

        #endregion
        #region FormelEditors

        #region Collection

        /// <summary>
        /// Each read creates a new read-only wrapper over the live list, not a copy, so changing
        /// the list while enumerating the wrapper throws.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<SingleFormelEditor> FormulaEditors
        {
            get
            {
                return new System.Collections.ObjectModel.ReadOnlyCollection<SingleFormelEditor>(_formulaEditors);
            }
        }

        #region FormulaEditor erstellen

        /// <summary>
        /// Creates a new FormulaEditor
        /// </summary>
        /// <returns></returns>
        public SingleFormelEditor CreateFormulaEditor()
        {
            // The editor's own events are hooked before it is added. Adding it also fires the list
            // change, which hooks the per-item events. The collection event is raised before the
            // main flag and active editor are decided.
            SingleFormelEditor newEditor;
            newEditor = new SingleFormelEditor(this);

            newEditor.FilepathChanged += editor_FilepathChanged;
            newEditor.MainFormulaChanged += editor_MainFormulaChanged;
            newEditor.EncryptedPasswordChanged += editor_EncryptedPasswordChanged;
            newEditor.OpenNewEditor += editor_OpenNewEditor;
            newEditor.GlobalKeyDownFormulaEditor += editor_GlobalKeyDownFormulaEditor;

             _formulaEditors.Add(newEditor);
            RaiseFormelEditorCollectionChangedEvent();

            // Check if a MainEditor was already defined
            bool isMain = false;
            // The new editor is already in the list, so its own initial flag counts in this check.
            // With an empty list, no editor is main and the new one becomes main.
            foreach (var editor in FormulaEditors)
            {
                isMain = isMain || editor.IsMainFormula;
            }

            //if no main is defined it is defined now
            newEditor.IsMainFormula = !isMain;

            // Only the first editor created while none is active becomes active; later ones leave
            // the active editor unchanged.
            if (ActiveEditor == null)
                ActiveEditor = newEditor;

            return newEditor;
        }

        /// <summary>
        /// Creates a new FormulaEditor and loads a formula from a .Zip file.
        /// </summary>
        /// <returns></returns>
        public SingleFormelEditor CreateFormulaEditor(string filepath, string zipFullname)
        {
            // Opens the experiment set file, reads the named string entry and builds the editor
            // from it; the set is disposed once the editor has been created.
            using (var set = ExperimentSet.OpenExperimentSet(filepath))
            {
                var contentFile = set.GetContentFile<string>(zipFullname);
                return CreateFormulaEditor(contentFile);
            }
        }

        /// <summary>
        /// Creates a new FormulaEditor and loads a formula from a formula File
        /// </summary>
        /// <returns></returns>
        public SingleFormelEditor CreateFormulaEditor(ZipContentFile<string> contentFile)
        {
            return CreateFormulaEditor(contentFile, false);
        }

        /// <summary>
        /// Creates a new FormulaEditor and loads a formula from a formula File
        /// </summary>
        /// <returns></returns>
        public SingleFormelEditor CreateFormulaEditor(ZipContentFile<string> contentFile, bool isMainEditor)
        {
            SingleFormelEditor editor = CreateFormulaEditor();

            // if the given file was no formula file editor is empty and returned
            if (contentFile == null)
                return editor;

            // For zip content, the main choice is passed to LoadFormula instead of being set on
            // the editor afterwards.
            editor.LoadFormula(contentFile, isMainEditor);

            return editor;
        }

        /// <summary>
        /// Creates a new FormulaEditor and loads a formula from a formula File
        /// </summary>
        /// <param name="filepath">Pfad zur Formeldatei</param>
        /// <returns></returns>
        public SingleFormelEditor CreateFormulaEditor(string filepath)
        {
            return CreateFormulaEditor(filepath, false);
        }

        /// <summary>
        /// Creates a new FormulaEditor and loads a formula from a formula File
        /// </summary>
        /// <param name="filepath">Pfad zur Formeldatei</param>
        /// <returns></returns>
        public SingleFormelEditor CreateFormulaEditor(string filepath, bool isMainEditor)
        {
            SingleFormelEditor editor = CreateFormulaEditor();
            editor.LoadFormula(filepath);
            // Assigned after loading, this overrides the automatic choice made by
            // CreateFormulaEditor(). For example, opening the first file with the default false
            // leaves no editor marked main.
            editor.IsMainFormula = isMainEditor;

            return editor;
        }

        private void editor_FilepathChanged(object sender, FilepathChangedEventArgs e)
        {
            RaiseFormulaFilepathChangedEvent(e);
        }

        /// <summary>
        /// When an editor reports that it became main, every other editor has its flag cleared and
        /// the previous main is remembered. The error views of both the old and the new main are
        /// then removed before the change is passed on.
        /// </summary>
        private void editor_MainFormulaChanged(object sender, MainFormulaChangedEventArgs e)
        {
            SingleFormelEditor oldMain = null;
            if (e.Editor.IsMainFormula)
            {
                foreach (SingleFormelEditor editor in FormulaEditors)
                {
                    if (!editor.Equals(e.Editor))
                    {
                        if (editor.IsMainFormula)
                            oldMain = editor;
                        editor.IsMainFormula = false;
                    }
                }
            }

            if (oldMain != null)
                this.ErrorControl.RemoveErrorView(oldMain.FullFilepath);

            this.ErrorControl.RemoveErrorView(e.Editor.FullFilepath);

            RaiseMainFormulaChangedEvent(e);
        }

        private void editor_EncryptedPasswordChanged(object sender, EncryptedPasswordChangedEventArgs e)
        {
            RaiseEncryptedPasswordChangedEvent(e);
        }

        private void editor_OpenNewEditor(object sender, ActiveFormulaEditorEvent e)
        {
            RaiseActiveFormulaEditorChanged(e);
        }

        private void editor_GlobalKeyDownFormulaEditor(object sender, KeyEventArgs e)
        {
            RaiseGlobalKeyDownEvent(e);
        }

        /// <summary>
        /// removes a FormulaEditor
        /// </summary>
        /// <param name="editor"></param>
        public void RemoveFormelEditor(SingleFormelEditor editor)
        {
            // Removing from the list first lets the list handler detach the per-item hooks.
            // Clearing ActiveEditor raises its change event; no other editor is chosen as active
            // or as main.
            _formulaEditors.Remove(editor);

            if ((ActiveEditor != null) && ActiveEditor.Equals(editor))
                ActiveEditor = null;

            editor.FilepathChanged -= editor_FilepathChanged;
            editor.MainFormulaChanged -= editor_MainFormulaChanged;
            editor.EncryptedPasswordChanged -= editor_EncryptedPasswordChanged;
            editor.OpenNewEditor -= editor_OpenNewEditor;
            editor.GlobalKeyDownFormulaEditor -= editor_GlobalKeyDownFormulaEditor;

            RaiseFormelEditorCollectionChangedEvent();
        }

        /// <summary>
        /// Loads a FormulaFile into the Main Editor.
        /// </summary>
        /// <param name="filepath"></param>
        public void LoadFormulaToMainEditor(string filepath)
        {
            // An existing main editor loads the file directly. Otherwise a listener is asked, with
            // LoadIntoMainFormula set, to open it.
            var mainEditor = MainEditor;
            if (mainEditor != null)
            {
                mainEditor.LoadFormula(filepath);
                return;
            }

            FormulaLoadSettings settings = new FormulaLoadSettings();
            settings.LoadIntoMainFormula = true;
            RaiseActiveFormulaEditorChanged(filepath, settings);
        }
 
        /// <summary>
        /// Only raises the request; opening the file is up to the listener.
        /// </summary>
        public void OpenFormulaEditor(string filepath, string fullname, FormulaLoadSettings settings)
        {
            RaiseActiveFormulaEditorChanged(null, filepath, fullname, settings);
        }

        /// <summary>
        /// A zip entry is joined to the archive path with Path.Combine, so "set.zip" and "a.frm"
        /// are looked up as "set.zip\a.frm", matching how FullFilepath is compared in the next
        /// overload.
        /// </summary>
        public SingleFormelEditor SearchEditor(string filepath, string zipFullname)
        {
            if (!string.IsNullOrEmpty(zipFullname))
            {
                return SearchEditor(Path.Combine(filepath, zipFullname));
            }
            else
            {
                return SearchEditor(filepath);
            }
        }

        /// <summary>
        /// An empty path returns null. Editors whose Filepath is empty are skipped, and
        /// FullFilepath is compared after lowercasing both sides, so letter case never matters.
        /// </summary>
        public SingleFormelEditor SearchEditor(string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
                return null;

            foreach (var editor in FormulaEditors)
            {
                if (!string.IsNullOrEmpty(editor.Filepath))
                {
                    if (editor.FullFilepath.ToLower().Equals(filepath.ToLower()))
                        return editor;
                }
            }

            return null;
        }

        #endregion

        #endregion

        /// <summary>
        /// Builds one delimited row for the given scalar names: index 0 gives the names and index 1
        /// the values, and any other index gives "". For example, names {"A","B"} with only A
        /// present, index 0 and ";" give "A;", because the null entry joins as empty.
        /// </summary>
        public string GetScalarRow(string[] names, int index, string delim)
        {
            if (index < 0 || index > 1)
                return "";

            string[] ret = new string[names.Length];
            // The scalar list is copied once; for each requested name every scalar is checked, so
            // a later scalar with the same name overwrites an earlier match.
            List<ScalarValueWrapper> scalarValues = new List<ScalarValueWrapper>(Context.ScalarValues());

            for (int i = 0; i < names.Length; i++)
            {
                for (int k = 0; k < scalarValues.Count; k++)
                {
                    var val = scalarValues[k];
                    if (val.Name.Equals(names[i]))
                    {
                        if (index == 0)
                        {
                            ret[i] = val.Name ?? "";
                        }
                        else if (val.DataType == TDataType.dtNumber)
                        {
                            // Numbers are formatted with the user's number format and digit count,
                            // and the unit is added after a space only when ShowUnit is on and a
                            // unit exists.
                            var value = StringUtils.NumberToString(val.DoubleValue, NumberFormat, NumberOfDigits, "NoUnit");
                            if (ShowUnit && !string.IsNullOrEmpty(val.Unit))
                            {
                                ret[i] = value +  " " + val.Unit;
                            }
                            else
                            {
                                ret[i] = value ?? "";
                            }
                        }
                        else if (val.DataType == TDataType.dtString)
                        {
                            // Scalars of any other data type leave their entry null, which becomes
                            // an empty field in the joined row.
                            ret[i] = val.Value.ToString() ?? "";
                        }
                    }
                }
            }

            return String.Join(delim, ret);
        }

        /// <summary>
        /// Reads the same kind of row from the result grid instead: index selects the column (0 or
        /// 1), and cells whose value is not a string become empty fields.
        /// </summary>
        public string GetScalarRow(int index, string delim)
        {
            if (index < 0 || index > 1)
                return "";

            int l = ResultBrowser.DataView.RowCount;
            string[] range = new string[l];
            for (int i = 0; i < l; i++)
            {
                range[i] = ResultBrowser.DataView.Rows[i].Cells[index].Value as string ?? "";
            }

            return String.Join(delim, range);
        }
        #endregion
        #endregion
        #endregion
    }
}
