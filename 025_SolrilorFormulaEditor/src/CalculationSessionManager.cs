/*
 * Keeps at most one current calculation session and ties it to the formula editors and their
 * debugger. A session that arrives while another runs is either joined into the running one as a
 * SessionCalculationUnit or disposed. The session's own events are marshalled onto the
 * ResultBrowser's UI thread, where the manager registers each calculation unit's start and finish
 * events and, once a unit is running, its interpreter context's debug events. Debug commands act
 * on the context last reported through SetActiveDebugPageEvent by setting a flag on it, and
 * breakpoints are copied from the editors' debug margins into the context. When the session
 * finishes, results and traces are pushed, markers are cleared, listeners are notified and the
 * session is released through the Session setter.
 */
using ICSharpCode.AvalonEdit.Document;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Solrilor.FormulaEditor
{
    public class CalculationSessionManager : IDisposable
    {
        #region Felder
        /// <summary>
        /// Supplies the UI SyncContext, the open editors, the result and trace controls, the view
        /// model and the currently selected FormulaCalculation.
        /// </summary>
        private FormulaEditorManager _manager;
        /// <summary>
        /// Backing field of Session; read and written only under _lockSessionObj.
        /// </summary>
        private ICalculationSession _calculationSession;
        /// <summary>
        /// Editor whose debug margin shows the current position; it is replaced in
        /// SetActiveFormulaEditor after the old editor's marker is cleared.
        /// </summary>
        private SingleFormelEditor _currentDebuggingEditor;
        /// <summary>
        /// Guards only single reads and writes of the session field; methods that read Session
        /// several times can see different instances between reads.
        /// </summary>
        private readonly Object _lockSessionObj = new Object();
        #endregion

        #region Ereignisse
        /// <summary>
        /// SessionStarting, ErrorHappened and SessionFinished are raised on the ResultBrowser's
        /// thread after marshalling, with the session's original sender.
        /// </summary>
        public event EventHandler<CalculationSessionEventArgs> SessionStarting;
        public event EventHandler<InterpreterError> ErrorHappened;
        public event EventHandler<CalculationSessionEventArgs> SessionFinished;
        /// <summary>
        /// DebugNextStep follows a step-into report from the interpreter context; DebugStepOver
        /// follows a step-out report, which a step over also produces.
        /// </summary>
        public event EventHandler<NextStepEvent> DebugNextStep;
        public event EventHandler<NextStepEvent> DebugStepOver;
        public event EventHandler<ActiveFormulaEditorEvent> ActiveFormulaEditorChanged;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot cause a null invocation.
        /// </summary>
        private void RaiseDebugNextStepEvent(NextStepEvent e)
        {
            EventHandler<NextStepEvent> handler = DebugNextStep;
            if (handler != null)
                handler(this, e);
        }

        private void RaiseDebugStepOverEvent(NextStepEvent e)
        {
            EventHandler<NextStepEvent> handler = DebugStepOver;
            if (handler != null)
                handler(this, e);
        }        

        /// <summary>
        /// Builds the event arguments and forwards them to the overload that raises the event.
        /// </summary>
        protected void RaiseActiveFormulaEditorChanged(SingleFormelEditor editor,
            string filepath, string fullname, FormulaLoadSettings settings)
        {
            ActiveFormulaEditorEvent args = new ActiveFormulaEditorEvent(editor, filepath,
                fullname, settings);
            RaiseActiveFormulaEditorChanged(args);
        }

        protected void RaiseActiveFormulaEditorChanged(ActiveFormulaEditorEvent args)
        {
            var handler = ActiveFormulaEditorChanged;
            if (handler != null)
                handler(this, args);
        }

        #endregion

        #region Eigenschaften
        public ICalculationSession Session
        {
            get
            {
                lock (_lockSessionObj)
                {
                    return _calculationSession;
                }
            }

            // Replacing the session tears the old one down in this order: its calculations are
            // cleared, its four handlers are removed, then it is disposed. Assigning null only
            // performs the teardown.
            private set
            {
                lock (_lockSessionObj)
                {
                    // Session vorhanden, dann abräumen
                    if (_calculationSession != null)
                    {
                        // Alte Berechnungen löschen
                        if (_calculationSession.FormulaCalculations != null)
                        {
                            // The ListChanged handler added in _calculationSession_SessionStarting
                            // is still attached here, so if the list reports the clear,
                            // DeregisterFormulaCalculations unsubscribes the units.
                            _calculationSession.FormulaCalculations.Clear();
                        }
                        // Session Ereignisse löschen
                        _calculationSession.BeforeSessionStarting -= _calculationSession_BeforeSessionStarting;
                        _calculationSession.SessionStarting -= _calculationSession_SessionStarting;
                        _calculationSession.ErrorHappened -= _calculationSession_ErrorHappened;
                        _calculationSession.SessionFinished -= _calculationSession_SessionFinished;
                        // zum Schluss freigeben
                        _calculationSession.Dispose();
                    }

                    // Stored before any handler is attached, so the new session can only raise its
                    // events to this manager after this point.
                    _calculationSession = value;
                    if (_calculationSession != null)
                    {
                        // Session Ereignisse registrieren
                        _calculationSession.BeforeSessionStarting += _calculationSession_BeforeSessionStarting;
                        _calculationSession.SessionStarting += _calculationSession_SessionStarting;
                        _calculationSession.ErrorHappened += _calculationSession_ErrorHappened;
                        _calculationSession.SessionFinished += _calculationSession_SessionFinished;
                        // Session Namen setzen
                        foreach (var item in _calculationSession.FormulaCalculations)
                        {
                            item.SessionName = _calculationSession.Name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Der Editor, der im Debugmodus ist
        /// </summary>
        public SingleFormelEditor CurrentDebuggingEditor
        {
            get
            {
                return _currentDebuggingEditor;
            }
            private set
            {
                _currentDebuggingEditor=value;
            }
        }

        /// <summary>
        /// Set by context_SetActiveDebugPageEvent; NextBreakpoint and the step commands do nothing
        /// while it is null.
        /// </summary>
        public IpContext CurrentContext { get; private set; }
        #endregion

        /// <summary>
        /// No session exists until StartSession assigns one.
        /// </summary>
        public CalculationSessionManager(FormulaEditorManager formulaEditorManager)
        {            
            _manager = formulaEditorManager;            
        }

        /// <summary>
        /// Assigning null runs the setter's teardown, which disposes any current session.
        /// </summary>
        public void Dispose()
        {
            Session = null;
        }

        /// <summary>
        /// A null session yields a not-started result. With a session already running, the new one
        /// is joined instead of started and only the join outcome is reported. Otherwise the
        /// session becomes current and is started; a result that is not started or carries an Error
        /// releases it again, while a null result leaves it current.
        /// </summary>
        public SessionStartResult StartSession(ICalculationSession session)
        {
            if (session == null)
            {
                return new SessionStartResult(false);
            }
            else
            {
                // Session schon vorhanden, dann joinen
                if (Session != null)
                {
                    // The returned SessionStartResult holds only the join flag, without an error.
                    bool joined=JoinSession(session);
                    return new SessionStartResult(joined);
                }
                else   // neue Session
                {
                    Session = session;
                    // Started only after assignment, so the handlers attached in the setter
                    // already receive the session's BeforeSessionStarting and SessionStarting.
                    SessionStartResult result = Session.StartSession();
                    if (result != null)
                    {
                        if (!result.Started || result.Error != null)
                        {
                            // Releasing through the setter also disposes the failed session and
                            // removes its handlers.
                            Session = null;          // Session freigeben
                        }
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Joint eine Session, indem die SessionCalculationUnit als CalculationUnit der aktuellen Session zugefügt wird
        /// </summary>
        private bool JoinSession(ICalculationSession session)
        {
            // es läuft schon eine Session
            if (Session != null)
            {
                // anderer Name, neue verwerfen
                if (!Utils.StringHelper.CompareString(Session.Name, session.Name))
                {                    
                    // A session whose name differs from the running one by
                    // StringHelper.CompareString is disposed here and reported as not joined.
                    session.Dispose();
                    return false;
                }
                // beide von gleichem Typ, neue verwerfen
                if (session.GetType() == Session.GetType())
                {                    
                    // The same runtime type is rejected as well, so only a same-named session of a
                    // different type is joined; for example, with a running session of type X
                    // named A, a type Y session named A joins while another type X session named A
                    // is disposed.
                    session.Dispose();
                    return false;
                }
                // The joined session is wrapped and added to the running session's list; if the
                // list reports the addition, FormulaCalculations_ListChanged registers the
                // wrapper's events.
                Session.FormulaCalculations.Add(new SessionCalculationUnit(session));

                // The result of this start call is not inspected; the join counts as successful
                // once the wrapper is added.
                session.StartSession();    // Ereignisse der CalculationUnits eintragen (StopWatch, etc.)
                return true;
            }
            // Reached only if the session became null between the caller's check and the check
            // here.
            return false;
        }        

        /// <summary>
        /// Fügt eine virtuellen DCM, AMM oder PCM Sessioncalculation hinzu. Um diese dann später aufrufen zu können
        /// (ohne Fremdprojekt neu laden zu müssen).
        /// </summary>
        public void JoinSession(FormulaCalculation formulaCalculation, string calculationUnitName="")
        {            
            // Without a running session or a calculation, the call does nothing.
            if(Session != null && formulaCalculation != null)
            {
                if (!string.IsNullOrEmpty(calculationUnitName))
                {
                    // The unit name is matched case-insensitively; a matching unit receives the
                    // calculation through its own Join instead of the session list.
                    ICalculationUnit cu=Session.FormulaCalculations.Find(item => item.CalculationUnitName.Equals(calculationUnitName,StringComparison.OrdinalIgnoreCase));
                    if (cu != null)
                        cu.Join(formulaCalculation);
                    else
                    {
                        // The Contains check keeps a calculation from being listed twice when the
                        // same one is joined repeatedly; with no matching unit it is added
                        // directly.
                        if (!Session.FormulaCalculations.Contains(formulaCalculation))
                            Session.FormulaCalculations.Add(formulaCalculation);
                    }
                }
                else
                {
                    // Without a unit name the calculation goes straight into the session list,
                    // again at most once.
                    if(!Session.FormulaCalculations.Contains(formulaCalculation))
                        Session.FormulaCalculations.Add(formulaCalculation);
                }
            }
        }

        /// <summary>
        /// Session mit allen Berechnungen stoppen
        /// </summary>
        /// <param name="waitForCalculation">Wenn true, über maximal 5 Sec. auf das ende einer Berechnung warten</param>
        public void StopSession(bool waitForCalculation=false)
        {
            // Any exception from aborting or polling is swallowed, so StopSession never throws to
            // its caller.
            try
            {
                if (Session != null)
                {
                    // zuerst alle kalkulationen abbrechen
                    foreach (var item in Session.FormulaCalculations)
                    {
                        // Only units still reporting IsCalculating are asked to abort.
                        if (item.IsCalculating)    // läuft noch?
                            item.AbortCalculation(); 
                    }
                    // auf Thread warten
                    if(waitForCalculation)
                    {
                        // Polls all units every 10 ms until none reports IsCalculating or 5000 ms
                        // have passed; after the timeout it returns even if units are still
                        // running.
                        Stopwatch stopWatch = new Stopwatch();
                        stopWatch.Start();
                        bool calculating;
                        do
                        {
                            // Reset each pass and OR-ed over all units, so a single running unit
                            // keeps the loop going.
                            calculating = false;
                            foreach (var item in Session.FormulaCalculations)
                            {
                                calculating |= item.IsCalculating;
                            }
                            // The sleep also runs on the pass that finds nothing calculating, so a
                            // wait lasts at least 10 ms.
                            Thread.Sleep(10);
                        } while (calculating && (stopWatch.ElapsedMilliseconds < 5 * 1000));
                        stopWatch.Stop();
                    }
                }
            }
            catch(Exception ex)
            {
                // Thread kann schon beendet worden sein
            }
        }

        /// <summary>
        /// Den Einstiegspunkt im Debug übergehen. Die Werte gleich editieren. Nützlich falls implizit
        /// veränderbare Variablen vorhanden sind: Z.B. Sent-Puffer, Recv-Puffer etc.
        /// </summary>
        public void EditingValues()
        {
            // A local copy keeps the null check and the later lookup on the same session even if
            // Session is replaced meanwhile.
            var session=Session;
            if (session != null)
            {
                // Value editing is only started while the session is calculating.
                if (session.IsCalculating)
                {
                    // The unit equal to the manager's currently selected FormulaCalculation is the
                    // one whose context is edited.
                    var calc = (FormulaCalculation)session.FormulaCalculations.Find(item => item.Equals(_manager.FormulaCalculation));
                    // Skipped while the context is already processing an edit, so the one-shot
                    // handler is not attached twice.
                    if (!calc.Context.ProcessEditValues)
                    {
                        try 
                        {
                            // The handler is attached before DoEditValues so that the context's
                            // EditingValues notification reaches Context_EditingValues; exceptions
                            // from either call are ignored.
                            calc.Context.EditingValues += Context_EditingValues;
                            calc.Context.DoEditValues();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler für Session und Formelobjekt.
        /// </summary>
        private void Context_EditingValues(object sender, EventArgs e)
        {
            // Works on a local copy of Session, so a concurrent replacement does not change the
            // instance between check and lookup.
            var session = Session;
            if (session!=null)
            {
                var calc = (FormulaCalculation)session.FormulaCalculations.Find(item => item.Equals(_manager.FormulaCalculation));
                // Removes itself first, so each edit needs a fresh subscription from
                // EditingValues.
                calc.Context.EditingValues -= Context_EditingValues;

                // Send runs the dialog synchronously on the UI context, so the thread raising
                // EditingValues blocks until the dialog for the context's current scope is closed.
                _manager.SyncContext.Send(item => 
                {
                    using (var dlg = new EditValuesDialog { EditScope = calc.Context.CurrentScope,
                                                            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent})
                    {
                        dlg.ShowDialog();
                    }
                }, null);
                
                // Zeile als Haltepunkt markieren
                if(CurrentDebuggingEditor != null)
                {
                    // Runs only after the dialog has closed, because Send returns only then.
                    CurrentDebuggingEditor.UpdateDebugProcess(calc, -1);
                }
            }
        }

        /// <summary>
        /// A null list registers every unit of the session; otherwise only the given units, such as
        /// the items of a ListChanged change.
        /// </summary>
        private void RegisterFormulaCalculations(ICalculationSession session, IList<ICalculationUnit> calculationUnits = null)
        {
            // alle berechnungsteilnehmer
            if (calculationUnits == null)
            {
                foreach (ICalculationUnit calculation in session.FormulaCalculations)
                {
                    RegisterFormulaCalculationUnit(session, calculation);                    
                }
            }// nur ein übergebenes Item
            else
            {
                foreach (ICalculationUnit calculation in calculationUnits)
                {
                    RegisterFormulaCalculationUnit(session, calculation);
                }
            }
        }

        /// <summary>
        /// Each call adds the three handlers again; C# events keep duplicates, so a unit registered
        /// twice receives each notification twice.
        /// </summary>
        private void RegisterFormulaCalculationUnit(ICalculationSession session, ICalculationUnit calculation)
        {
            calculation.SessionName = session.Name;
            calculation.ClearLastError();
            calculation.BeforeStartingCalculation += Calculation_BeforeStartingCalculation;
            calculation.StartingCalculation += Calculation_StartingCalculation;
            calculation.CalculationFinished += Calculation_CalculationFinished;
            
            // Units that are not FormulaCalculation, such as SessionCalculationUnit wrappers, pass
            // null and get no debug registration here; their inner calculation is registered when
            // it starts.
            RegisterDebug(calculation as FormulaCalculation);
            
        }

        private void RegisterDebug(FormulaCalculation calculation)
        {
            if(calculation != null)
            {
                // Only a running calculation with a context is registered, which is why
                // Calculation_StartingCalculation repeats this call once a unit starts.
                if (calculation.IsCalculating && calculation.Context != null)
                {
                    var context = calculation.Context;
                    // Step events are attached only in debug mode, whereas the active-page event
                    // and the breakpoint copy apply to any running context.
                    if (context != null && context.IsDebug)
                    {
                        // auswerten des debugs
                        context.DebugStepInto += context_DebugStepInto;
                        context.DebugStepOut += context_DebugStepOut;        // beim Step over wird auch ein Step-Out ausgelöst
                    }

                    context.SetActiveDebugPageEvent += context_SetActiveDebugPageEvent;

                    // Copies the editors' current breakpoints into the context as soon as it is
                    // registered.
                    UpdateBreakpointsInContext(context);
                }
            }
        }

        /// <summary>
        /// Unlike RegisterDebug there is no IsCalculating check, so finished calculations are
        /// detached too; removing a handler that was never attached leaves a C# event unchanged.
        /// </summary>
        private void DeregisterDebug(FormulaCalculation calculation)
        {
            if(calculation != null)
            {
                if (calculation.Context != null)
                {
                    var context = calculation.Context;
                    if (context != null)
                    {
                        context.DebugStepInto -= context_DebugStepInto;
                        context.DebugStepOut -= context_DebugStepOut;       // beim Step over wird auch ein Step-Out ausgelöst
                        context.SetActiveDebugPageEvent -= context_SetActiveDebugPageEvent;

                        // The breakpoint list is rebuilt from the editors on deregistration as
                        // well.
                        UpdateBreakpointsInContext(context);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the three unit handlers that RegisterFormulaCalculationUnit added.
        /// </summary>
        private void DeregisterFormulaCalculations(IList<ICalculationUnit> calculations)
        {
            foreach (ICalculationUnit calculation in calculations)
            {
                calculation.BeforeStartingCalculation -= Calculation_BeforeStartingCalculation;
                calculation.StartingCalculation -= Calculation_StartingCalculation;
                calculation.CalculationFinished -= Calculation_CalculationFinished;
                
                // Only SessionCalculationUnit wrappers, which JoinSession creates, are disposed;
                // plain FormulaCalculation units are left undisposed.
                if (calculation is SessionCalculationUnit)
                {
                    calculation.Dispose();
                }
            }
        }

        /// <summary>
        /// Zum nächsten Haltepunkt
        /// </summary>
        public void NextBreakpoint()
        {
            // Only direct FormulaCalculation entries are searched; a calculation inside a
            // SessionCalculationUnit wrapper is not found by this lookup.
            if (CurrentContext != null)
            {
                var calculation=Session.FormulaCalculations.Find(item => item is FormulaCalculation && ((FormulaCalculation)item).Context.Equals(CurrentContext)) as FormulaCalculation;
                // The editor is updated with -1 before ContinueDebug is set, so this update
                // happens before the context is released to run on.
                this.CurrentDebuggingEditor.UpdateDebugProcess(calculation, -1);
                CurrentContext.ContinueDebug = true;
            }
        }

        /// <summary>
        /// Step over
        /// </summary>
        public void StepOver()
        {
            // Same sequence as NextBreakpoint, with the StepOver flag set on the current context.
            if (CurrentContext != null)
            {
                var calculation = Session.FormulaCalculations.Find(item => item is FormulaCalculation && ((FormulaCalculation)item).Context.Equals(CurrentContext)) as FormulaCalculation;
                this.CurrentDebuggingEditor.UpdateDebugProcess(calculation,-1);
                CurrentContext.StepOver = true;
            }
        }

        /// <summary>
        /// Step into
        /// </summary>
        public void StepInto()
        {
            // Same sequence as NextBreakpoint, with the StepInto flag set on the current context.
            if (CurrentContext != null)
            {
                var calculation = Session.FormulaCalculations.Find(item => item is FormulaCalculation && ((FormulaCalculation)item).Context.Equals(CurrentContext)) as FormulaCalculation;
                this.CurrentDebuggingEditor.UpdateDebugProcess(calculation,-1);
                CurrentContext.StepInto = true;
            }
        }

        /// <summary>
        /// Step out of
        /// </summary>
        public void StepOut()
        {
            // Same sequence as NextBreakpoint, with the StepOut flag set on the current context.
            if (CurrentContext != null)
            {
                var calculation = Session.FormulaCalculations.Find(item => item is FormulaCalculation && ((FormulaCalculation)item).Context.Equals(CurrentContext)) as FormulaCalculation;
                this.CurrentDebuggingEditor.UpdateDebugProcess(calculation,-1);
                CurrentContext.StepOut = true;
            }
        }

        /// <summary>
        /// Returns the first DebugMargin among the editor's left margins, or null for a null editor
        /// or one without such a margin.
        /// </summary>
        private AvalonEdit.AddIn.DebugMargin GetDebugMargin(ICSharpCode.AvalonEdit.TextEditor editor)
        {
            if (editor == null)
                return null;

            foreach (var item in editor.TextArea.LeftMargins)
            {
                if (item is Solrilor.FormulaEditor.AvalonEdit.AddIn.DebugMargin)
                {
                    return (Solrilor.FormulaEditor.AvalonEdit.AddIn.DebugMargin)item;
                }
            }
            return null;
        }

        /// <summary>
        /// The calculation's FilePath is split into a file path and a zip entry name so that the
        /// editor can be found even for a file inside an archive; its marker is then set to -1.
        /// </summary>
        private void ClearDebugMarker(FormulaCalculation formulaCalculation)
        {
            string filepath, zipFullname;
            Utils.Compression.ZipHelper.ExtractZipPathFromString(formulaCalculation.FilePath, out filepath, out zipFullname);
            
            var singleEditor =_manager.SearchEditor(filepath,zipFullname);
            if (singleEditor != null)
            {
                AvalonEdit.AddIn.DebugMargin debugMargin = GetDebugMargin(singleEditor.Editor);
                if (debugMargin != null)
                {
                    debugMargin.SetDebugMarker(-1);
                }
            }
        }

        /// <summary>
        /// Same marker reset, applied to the editor currently used for debugging.
        /// </summary>
        private void ClearDebugMarker()
        {            
            if (CurrentDebuggingEditor == null)
                return;

            AvalonEdit.AddIn.DebugMargin debugMargin = GetDebugMargin(CurrentDebuggingEditor.Editor);
            if (debugMargin != null)
            {
                debugMargin.SetDebugMarker(-1);
            }
        }

        /// <summary>
        /// Covers every calculation known to FormulaCalculationManager.Instance, not only those of
        /// the current session.
        /// </summary>
        public void UpdateBreadkpointsInContexts()
        {
            foreach (var item in FormulaCalculationManager.Instance.FormulaCalculations)
            {
                UpdateBreakpointsInContext(item.Context);
            }
        }

        /// <summary>
        /// Gesetzte Haltepunkte aktualisieren
        /// zusätzlich Haltepunkte können während des Editierens von Variablen gesetzt werden.
        /// während der Edition können jedoch keine Änderungen an den Variablen vorgenommen werden.
        /// </summary>
        /// <param name="context">Der Context der berechneten Formel (zugleich auch das hinterlegte Objekt im Projektbaum)</param>
        public void UpdateBreakpointsInContext(IpContext context)
        {
            // Runs synchronously on the UI context because the debug margins belong to the
            // editors; the context's list is rebuilt under context.SyncObj.
            _manager.SyncContext.Send(obj => 
            {
                // Exceptions are swallowed, which can leave the list partly filled.
                try
                {
                    if (context != null)
                    {
                        lock (context.SyncObj)
                        {
                            context.BreakPointList.Clear();
                            foreach (var singleEditor in _manager.FormulaEditors)
                            {
                                AvalonEdit.AddIn.DebugMargin debugMargin = GetDebugMargin(singleEditor.Editor);
                                // An editor without a DebugMargin is skipped; the following
                                // editors still add their breakpoints.
                                if (debugMargin == null)
                                    continue;

                                var bpList = debugMargin.BreakpointList;
                                foreach (var item in bpList)
                                {
                                    context.BreakPointList.Add(new IpContext.BreakPointInfo(item.LineNr, item.SourcePath));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }, null);
        }

        /// <summary>
        /// Den Editor aktiv setzen, der im Ereignis IpContext.SetActiveDebugPageEvent angegeben wird. Dadurch wird der Editor in den Vordern gesetzt
        /// und die Zeile angemarkert, die gerade berechnet wird.
        /// </summary>
        /// <param name="filepath">Der Pfad der Datei. Kann gleich das Fremdprojekt.axz sein</param>
        private void SetActiveFormulaEditor(string filepath)
        {
            // The filepath parameter is reused as the out argument, so afterwards it holds only
            // the file part and zipFullname holds the entry name.
            string zipFullname;
            Utils.Compression.ZipHelper.ExtractZipPathFromString(filepath, out filepath, out zipFullname);

            _manager.SyncContext.Send(obj => 
            {
                try
                {
                    var singleEditor = _manager.SearchEditor(filepath, zipFullname);
                    if (singleEditor != null)
                    {
                        // The change is announced first; the marker is then cleared on the
                        // previous debugging editor, and only afterwards is the found editor made
                        // current, so the clear never hits the new editor.
                        RaiseActiveFormulaEditorChanged(singleEditor, filepath, zipFullname, new FormulaLoadSettings(singleEditor.IsMainFormula, false));
                        ClearDebugMarker();
                        CurrentDebuggingEditor = singleEditor;
                    }
                }
                catch(Exception ex)
                {
                    
                }
            },null);
        }

        /// <summary>
        /// Vor dem Start der Berechnung den letzten Fehler löschen
        /// </summary>
        private void Calculation_BeforeStartingCalculation(object sender, EventArgs e)
        {
            // Clears the unit's last error before each run, so errors from an earlier run do not
            // remain attached.
            var calculation = (ICalculationUnit)sender;
            calculation.ClearLastError();
        }
        
        /// <summary>
        /// Die Berechnung wird gestartet
        /// </summary>
        private void Calculation_StartingCalculation(object sender, EventArgs e)
        {
            // A wrapper's inner calculation is registered instead of the wrapper; registration
            // happens here because RegisterDebug requires IsCalculating to be true.
            if (sender is SessionCalculationUnit)
            {
                var seessionCalculation = (SessionCalculationUnit)sender;
                RegisterDebug(seessionCalculation.FormulaCalculation as FormulaCalculation);
            }
            else
                RegisterDebug(sender as FormulaCalculation);
        }

        /// <summary>
        /// Mirrors the start handler: the wrapper's inner calculation, or the calculation itself,
        /// is detached from the debug events.
        /// </summary>
        private void Calculation_CalculationFinished(object sender, EventArgs e)
        {
            if (sender is SessionCalculationUnit)
            {
                var seessionCalculation = (SessionCalculationUnit)sender;
                DeregisterDebug(seessionCalculation.FormulaCalculation as FormulaCalculation);
            }
            else
                DeregisterDebug(sender as FormulaCalculation);
        }
        
        private void FormulaCalculations_ListChanged(object sender, Utils.Collections.ListChangedEventArgs<ICalculationUnit> e)
        {
            switch (e.ChangeType)
            {
                case Utils.Collections.ChangeType.AddItem:
                case Utils.Collections.ChangeType.InsertItem:
                case Utils.Collections.ChangeType.ChangedItem:
                    // Additions, insertions and changes register only the reported items with the
                    // current session.
                    RegisterFormulaCalculations(this.Session, e.Items);
                    break;
                case Utils.Collections.ChangeType.ClearItems:
                case Utils.Collections.ChangeType.RemoveItem:
                case Utils.Collections.ChangeType.RemoveItemRange:
                    // Clears and removals deregister the reported items; other change types are
                    // ignored.
                    DeregisterFormulaCalculations(e.Items);
                    break;
                default:
                    break;
            }
        }

        private void context_DebugStepInto(object sender, NextStepEvent e)
        {
            // The sender is cast directly, so this handler expects to be attached only to
            // IpContext events.
            var context = (IpContext)sender;
            // Calculation des übergebenen Formelkontexts suchen
            var calculation = Session.FormulaCalculations.Find(
                item => item is FormulaCalculation &&
                        ((FormulaCalculation)item).Context.Equals(context)) as FormulaCalculation;

            // A local copy keeps the null check and the call on the same editor.
            var debuggingEditor = CurrentDebuggingEditor;
            if (debuggingEditor != null)
                debuggingEditor.UpdateDebugProcess(calculation, e.LineNr);
            // Listeners are notified after the editor has been updated with the reported line.
            RaiseDebugNextStepEvent(e);
        }

        /// <summary>
        /// Mirrors the step-into handler, but reports through DebugStepOver.
        /// </summary>
        private void context_DebugStepOut(object sender, NextStepEvent e)
        {
            var context = (IpContext)sender;
            var calculation = Session.FormulaCalculations.Find(
                item => item is FormulaCalculation &&
                        ((FormulaCalculation)item).Context.Equals(context)) as FormulaCalculation;

            // Calculation des übergebenen Formelkontexts suchen
            var debuggingEditor = CurrentDebuggingEditor;
            if (debuggingEditor != null)
                debuggingEditor.UpdateDebugProcess(calculation, e.LineNr);
            RaiseDebugStepOverEvent(e);
        }

        private void context_SetActiveDebugPageEvent(object sender, IpContext.TIpTreeNodeEventArgs e)
        {
            var node = e.Node;
            var context = (IpContext)sender;
            // Recorded so that NextBreakpoint and the step commands act on the context that
            // reported this position.
            CurrentContext = context;

            var srcPath = node.SourcePath;
            // A relative source path is resolved against the experiment path; a rooted path is
            // used as it is.
            if (!Path.IsPathRooted(srcPath))
            {
                srcPath = Path.Combine(Experiment.ExperimentHandle.ExperimentPath, node.SourcePath);
            }
            // Each unit is mapped to its FormulaCalculation, unwrapping SessionCalculationUnit,
            // and kept only if its context equals the sender; all other units map to null.
            var items = from item in Session.FormulaCalculations
                        let calc = (item is FormulaCalculation) ? (FormulaCalculation)item : item is SessionCalculationUnit ? (((SessionCalculationUnit)item).FormulaCalculation as FormulaCalculation) : null
                        select (calc != null && calc.Context.Equals(context)) ? calc : null;

            // The first match is taken, or null if no unit belongs to this context.
            var calculation = items.FirstOrDefault(item => item != null);

            this.ViewModelChanged(Session, calculation);
            
            // Zug. Editor finden und zum Vordergrund machen
            SetActiveFormulaEditor(srcPath);

            //zusätzlich Haltepunkte während der Variablenedition
            if (CurrentDebuggingEditor != null)
            {
                // Only while values are being edited is the position pushed to the editor here;
                // ordinary step positions arrive through DebugStepInto and DebugStepOut.
                if(context.IsEditingValues)
                    CurrentDebuggingEditor.UpdateDebugProcess(calculation, node.LineNr);

            }
        }

        /// <summary>
        /// Ereigniss zur Berechnung einer Session
        /// </summary>
        private void _calculationSession_BeforeSessionStarting(object sender, CalculationSessionEventArgs e)
        {
            // Called off the UI thread, it re-invokes itself synchronously on the ResultBrowser's
            // thread; on that thread it has nothing further to do.
            if(this._manager.ResultBrowser.InvokeRequired)
            {
                _manager.ResultBrowser.Invoke(new Action<object, CalculationSessionEventArgs>(_calculationSession_BeforeSessionStarting), new object[] { sender, e });
            }
        }

        /// <summary>
        /// Ereigniss zur Berechnung einer Session
        /// </summary>
        private void _calculationSession_SessionStarting(object sender, CalculationSessionEventArgs e)
        {
            // Marshals to the ResultBrowser's thread and returns, so the work below always runs
            // there exactly once.
            if (this._manager.ResultBrowser.InvokeRequired)
            {
                _manager.ResultBrowser.Invoke(new Action<object, CalculationSessionEventArgs>(_calculationSession_SessionStarting), new object[] { sender, e });
                return;
            }

            var session = e.Session;

            // Debug registrieren
            RegisterFormulaCalculations(session, session.FormulaCalculations);
            // From now on, units added to the list are registered through
            // FormulaCalculations_ListChanged.
            session.FormulaCalculations.ListChanged += FormulaCalculations_ListChanged;
            
            // Buttons anpassen
            this.ViewModelChanged(session, null);
            
            if (SessionStarting != null)
            {
                SessionStarting(sender, e);
            }
        }
        /// <summary>
        /// Forwards the interpreter error to ErrorHappened on the UI thread, keeping the session as
        /// sender.
        /// </summary>
        private void _calculationSession_ErrorHappened(object sender, InterpreterError e)
        {
            if (this._manager.ResultBrowser.InvokeRequired)
            {
                _manager.ResultBrowser.Invoke(new Action<object, InterpreterError>(_calculationSession_ErrorHappened), new object[] { sender, e });
                return;
            }
            if (ErrorHappened != null)
            {
                ErrorHappened(sender, e);
            }
        }

        /// <summary>
        /// Ereigniss zur Berechnung einer Session
        /// </summary>
        private void _calculationSession_SessionFinished(object sender, CalculationSessionEventArgs e)
        {
            // Same marshalling; everything after this check runs on the ResultBrowser's thread.
            if (this._manager.ResultBrowser.InvokeRequired)
            {
                _manager.ResultBrowser.Invoke(new Action<object, CalculationSessionEventArgs>(_calculationSession_SessionFinished), new object[] { sender, e });
                return;
            }

            var session = e.Session;
            if (session != null)
            {
                // Each unit is unwrapped to its FormulaCalculation; units of any other kind are
                // skipped.
                foreach (ICalculationUnit item in session.FormulaCalculations)
                {
                    FormulaCalculation calculation = null;
                    if (item is SessionCalculationUnit)
                    {
                        SessionCalculationUnit sessionItem = ((SessionCalculationUnit)item);
                        calculation = sessionItem.FormulaCalculation as FormulaCalculation;
                    }
                    else if (item is FormulaCalculation)
                        calculation = (FormulaCalculation)item;

                    if (calculation != null)
                    {
                        // Results and traces are pushed only when the session's ShowResults or
                        // ShowTraces flag asks for them.
                        if (session.ShowResults)
                        {
                            _manager.ResultBrowser.UpdateResults(calculation.FormulaId, calculation.TabText , calculation.Context);
                        }
                        if (session.ShowTraces)
                        {
                            _manager.TracesControl.UpdateTraces(calculation.FormulaId , calculation.TabText , calculation.Context);
                        }

                        // The debug marker of each calculation's own editor is cleared, not only
                        // that of the current debugging editor.
                        ClearDebugMarker(calculation);
                    }
                }
                // The view model returns to the manager's selected calculation, and the debug
                // commands are re-evaluated even outside debug mode.
                this.ViewModelChanged(null, this._manager.FormulaCalculation, true);

                if (this.SessionFinished != null)
                {
                    this.SessionFinished(sender, e);
                }
            }
            // Reached even when the event carries no session, so the current session is always
            // released and disposed through the setter here.
            Session = null;
        }

        /// <summary>
        /// The four run and edit commands are always re-evaluated; the four debug commands only
        /// when a calculation is given and its context is in debug mode or resetDebugButtons is
        /// true.
        /// </summary>
        private void ViewModelChanged(ICalculationSession session, FormulaCalculation formulaCalculation, bool resetDebugButtons=false)
        {
            var vm = _manager.ViewModel;            
            if (vm != null)
            {                
                vm.ChangeFormulaCalculation(session, formulaCalculation);

                vm.StartCalculationCommand.CanExecuteChanged();
                vm.StopCalculationCommand.CanExecuteChanged();
                vm.StartDebuggingCommand.CanExecuteChanged();                
                vm.EditValuesCommand.CanExecuteChanged();

                if (formulaCalculation != null)
                {
                    IpContext context = formulaCalculation.Context;
                    if ((context != null && context.IsDebug) || resetDebugButtons)
                    {        
                        vm.NextBreakpointCommand.CanExecuteChanged();
                        vm.NextStepCommand.CanExecuteChanged();
                        vm.StepOutOfLoopCommand.CanExecuteChanged();
                        vm.StepOverCommand.CanExecuteChanged();
                    }
                }
            }
        }
    }
}
