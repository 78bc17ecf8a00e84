/*
 * Wraps a FormulaEditorManager for data binding, exposing its editor settings as properties and
 * its calculation and debugging actions as commands. The constructor subscribes to the manager's
 * change events, and InitializeCommands builds RelayCommands from manager actions and
 * FormulaCalculation predicates. Setting a property writes the manager property by name and raises
 * the view model's own name, while manager notifications come back through a handler that renames
 * them. ChangeFormulaCalculation later rebinds the existing command objects in place to a session
 * or calculation. Dispose reverses the subscription and disposes the commands.
 */
using System;
using System.ComponentModel;
using Solrilor.Utils;
using Solrilor.Utils.Command;

namespace Solrilor.FormulaEditor.ViewModel
{
    public class FormulaEditorViewModel : NotifyPropertyChangedBase, IDisposable
    {
        #region Members

        /// <summary>
        /// Every settings property reads through this manager and every command action calls into
        /// it, so it must be non-null from construction until Dispose.
        /// </summary>
        private FormulaEditorManager m_Manager;
        private ICommand _startCalculationCommand;
        private ICommand _stopCalculationCommand;
        private ICommand _startDebuggingCommand;
        private ICommand _nextBreakpointCommand;
        private ICommand _stepOverCommand;
        private ICommand _nextStepCommand;
        private ICommand _stepOutOfLoopCommand;
        private ICommand _functionBrowserCommand;
        private ICommand _editValuesCommand;

        #endregion //Members

        #region Construction

        /// <summary>
        /// The manager is dereferenced immediately, both by the event subscription and by reading
        /// FormulaCalculation for the command predicates, so passing null fails here.
        /// </summary>
        public FormulaEditorViewModel(FormulaEditorManager manager)
        {
            m_Manager = manager;
            InitializeCommands();
        }

        #endregion //Construction

        #region ICommand-Methods

        bool CanOpen()
        {
            return true;
        }

        #endregion ICommand-Methods


        #region Properties

        /// <summary>
        /// The command properties return the same instances for the object's lifetime.
        /// ChangeFormulaCalculation changes their behaviour in place rather than replacing them,
        /// and Dispose sets the fields to null, after which these getters return null.
        /// </summary>
        public ICommand StartCalculationCommand
        {
            get
            {
                return _startCalculationCommand;
            }
        }

        public ICommand StopCalculationCommand
        {
            get
            {
                return _stopCalculationCommand;
            }
        }

        public ICommand StartDebuggingCommand
        {
            get { return _startDebuggingCommand; }
        }

        public ICommand NextBreakpointCommand
        {
            get
            {
                return _nextBreakpointCommand;
            }
        }

        public ICommand StepOverCommand
        {
            get
            {
                return _stepOverCommand;
            }
        }

        public ICommand NextStepCommand
        {
            get
            {
                return _nextStepCommand;
            }
        }

        public ICommand StepOutOfLoopCommand
        {
            get
            {
                return _stepOutOfLoopCommand;
            }
        }

        public ICommand FunctionBrowserCommand
        {
            get
            {
                return _functionBrowserCommand;
            }
        }

        public ICommand EditValuesCommand
        {
            get
            {
                return _editValuesCommand;
            }
        }

        /// <summary>
        /// The getter always reads the manager, so the view model holds no copy of the setting. The
        /// setter passes the manager's property name, which differs from the view-model name, and
        /// then raises the view-model name. If the manager also raises its own event, the handler
        /// raises "AutoCalculate" a second time.
        /// </summary>
        public bool AutoCalculate
        {
            get
            {
                return m_Manager.EnableAutoCalculate;
            }
            set
            {
                SetPropertyWithSource(m_Manager, value, "EnableAutoCalculate");
                RaisePropertyChangedEvent("AutoCalculate");
            }
        }

        public bool AutoCompletion
        {
            get
            {
                return m_Manager.EnableAutoCompletion;
            }
            set
            {
                SetPropertyWithSource(m_Manager, value, "EnableAutoCompletion");
                RaisePropertyChangedEvent("AutoCompletion");
            }
        }

        public bool AutoFormatting
        {
            get
            {
                return m_Manager.EnableAutoCodeFormatting;
            }
            set
            {
                SetPropertyWithSource(m_Manager, value, "EnableAutoCodeFormatting");
                RaisePropertyChangedEvent("AutoFormatting");
            }
        }

        /// <summary>
        /// Here the manager property and the view-model property share the name "FontSize", so the
        /// same name is both written and raised.
        /// </summary>
        public double FontSize
        {
            get
            {
                return m_Manager.FontSize;
            }
            set
            {
                SetPropertyWithSource(m_Manager, value, "FontSize");
                RaisePropertyChangedEvent("FontSize");
            }
        }

        public Int32 IndentSize
        {
            get
            {
                return m_Manager.IndentSize;
            }
            set
            {
                SetPropertyWithSource(m_Manager, value, "IndentSize");
                RaisePropertyChangedEvent("IndentSize");
            }
        }

        /// <summary>
        /// The getter formats the manager's version with ToString(2). The setter first turns the
        /// text into a version value through FormulaUtils.ParseRuntimeVersion, and only that parsed
        /// value reaches the manager.
        /// </summary>
        public string RuntimeVersion
        {
            get
            {
                return m_Manager.RuntimeVersion.ToString(2);
            }
            set
            {
                var version = FormulaUtils.ParseRuntimeVersion(value);
                SetPropertyWithSource(m_Manager, version, "RuntimeVersion");
                RaisePropertyChangedEvent(nameof(RuntimeVersion));
            }
        }

        #endregion

        #region private Methods

        /// <summary>
        /// Translates manager property names into the names this view model raises, so bindings see
        /// the view-model names. For example, a manager "EnableAutoCodeFormatting" change is raised
        /// as "AutoFormatting". The FontSize, visibility and RuntimeVersion cases pass the same
        /// name through, just as the default branch does for any other name.
        /// </summary>
        void _formulaEditor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "FontSize":
                    RaisePropertyChangedEvent("FontSize");
                    break;
                case "EnableAutoCalculate":
                    RaisePropertyChangedEvent("AutoCalculate");
                    break;
                case "EnableAutoCodeFormatting":
                    RaisePropertyChangedEvent("AutoFormatting");
                    break;
                case "EnableAutoCompletion":
                    RaisePropertyChangedEvent("AutoCompletion");
                    break;
                case "IsFunctionBrowserVisible":
                    RaisePropertyChangedEvent("IsFunctionBrowserVisible");
                    break;
                case "IsTracesControlVisible":
                    RaisePropertyChangedEvent("IsTracesControlVisible");
                    break;
                case "IsResultsControlVisible":
                    RaisePropertyChangedEvent("IsResultsControlVisible");
                    break;
                case "IsHelpControlVisible":
                    RaisePropertyChangedEvent("IsHelpControlVisible");
                    break;
                case "IsErrorControlVisible":
                    RaisePropertyChangedEvent("IsErrorControlVisible");
                    break;
                case "RuntimeVersion":
                    RaisePropertyChangedEvent(nameof(RuntimeVersion));
                    break;
                default:
                    RaisePropertyChangedEvent(e.PropertyName);
                    break;
            }
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Unsubscribing first means the manager's event no longer holds a reference to this
        /// object. Each command is disposed only if it is a RelayCommand, and its field is then set
        /// to null. On a second call every field is null, the casts give null and nothing is
        /// disposed again, and removing a handler that is already gone has no effect.
        /// </summary>
        public void Dispose()
        {
            m_Manager.PropertyChanged -= _formulaEditor_PropertyChanged;

            var startCommand = _startCalculationCommand as RelayCommand;
            if (startCommand != null)
            {
                startCommand.Dispose();
                _startCalculationCommand = null;
            }
            var stopCommand = _stopCalculationCommand as RelayCommand;
            if (stopCommand != null)
            {
                stopCommand.Dispose();
                _stopCalculationCommand = null;
            }

            var startDebuggingCommand = _startDebuggingCommand as RelayCommand;
            if (startDebuggingCommand != null)
            {
                startDebuggingCommand.Dispose();
                _startDebuggingCommand = null;
            }

            var nextBreakpointCommand = _nextBreakpointCommand as RelayCommand;
            if (nextBreakpointCommand != null)
            {
                nextBreakpointCommand.Dispose();
                _nextBreakpointCommand = null;
            }

            var stepOverCommand = _stepOverCommand as RelayCommand;
            if (stepOverCommand != null)
            {
                stepOverCommand.Dispose();
                _stepOverCommand = null;
            }

            var nextStepCommand = _nextStepCommand as RelayCommand;
            if (nextStepCommand != null)
            {
                nextStepCommand.Dispose();
                _nextStepCommand = null;
            }

            var stepOutOfLoopCommand = _stepOutOfLoopCommand as RelayCommand;
            if (stepOutOfLoopCommand != null)
            {
                stepOutOfLoopCommand.Dispose();
                _stepOutOfLoopCommand = null;
            }

            var functionBrowserCommand = _functionBrowserCommand as RelayCommand;
            if (functionBrowserCommand != null)
            {
                functionBrowserCommand.Dispose();
                _functionBrowserCommand = null;
            }

            var editValuesCommand = _editValuesCommand as RelayCommand;
            if (editValuesCommand != null)
            {
                editValuesCommand.Dispose();
                _editValuesCommand = null;
            }

        }

        #endregion

        /// <summary>
        /// Both start and start-debugging are enabled by CanCalculate. Stop and the four stepping
        /// commands are enabled by CanStopCalculation, so stepping is only offered while a
        /// calculation can be stopped. The four stepping commands start with empty actions, and
        /// only ChangeFormulaCalculation with a session and a calculation gives them real ones.
        /// Method-group delegates capture the FormulaCalculation instance current at this moment,
        /// so a later change of the manager's FormulaCalculation is not seen until the commands are
        /// rebound.
        /// </summary>
        private void InitializeCommands()
        {
            m_Manager.PropertyChanged += new PropertyChangedEventHandler(_formulaEditor_PropertyChanged);

            _startCalculationCommand = new RelayCommand(new Action(m_Manager.Calculate),
                                                        new Func<Boolean>(m_Manager.FormulaCalculation.CanCalculate));
            _stopCalculationCommand = new RelayCommand(new Action(m_Manager.StopCalculation),
                                                       new Func<Boolean>(
                                                           m_Manager.FormulaCalculation.CanStopCalculation));

            _startDebuggingCommand = new RelayCommand(new Action(m_Manager.StartDebugging),
                                                       new Func<Boolean>(
                                                           m_Manager.FormulaCalculation.CanCalculate));

            // An empty action keeps the command executable without doing anything; only its
            // enabled state follows the calculation.
            _nextBreakpointCommand = new RelayCommand(new Action(() => { }),
                                                       new Func<Boolean>(m_Manager.FormulaCalculation.CanStopCalculation));
            _stepOverCommand = new RelayCommand(new Action(() => { }),
                                                       new Func<Boolean>(m_Manager.FormulaCalculation.CanStopCalculation));
            _nextStepCommand = new RelayCommand(new Action(() => { }),
                                                       new Func<Boolean>(m_Manager.FormulaCalculation.CanStopCalculation));
            _stepOutOfLoopCommand = new RelayCommand(new Action(() => { }),
                                                       new Func<Boolean>(m_Manager.FormulaCalculation.CanStopCalculation));



            _editValuesCommand = new RelayCommand(new Action(m_Manager.EditValues),
                                                        new Func<Boolean>(
                                                            m_Manager.FormulaCalculation.CanEditValues));

        }

        /// <summary>
        /// Rebinds every command to a new source without creating new command objects. With no
        /// session, the commands follow the given calculation, or the manager's current one if none
        /// is given, and stepping stays a no-op. With a session, run, debug, stop and edit follow
        /// the session. Stepping calls the session manager when a calculation is given and is
        /// always disabled when it is not. Example: a session with a null calculation leaves the
        /// four stepping commands permanently disabled until the next call.
        /// </summary>
        public void ChangeFormulaCalculation(ICalculationSession session, FormulaCalculation formulaCalculation)
        {
            if (session == null)
            {
                // A null calculation falls back to the manager's current one, so this branch never
                // leaves the commands bound to null predicates.
                if (formulaCalculation == null)
                {
                    formulaCalculation = m_Manager.FormulaCalculation;
                }
                ChangeFormulaCalculation(_startCalculationCommand, new Action(m_Manager.Calculate), new Func<Boolean>(formulaCalculation.CanCalculate));
                ChangeFormulaCalculation(_stopCalculationCommand, new Action(m_Manager.StopCalculation), new Func<Boolean>(formulaCalculation.CanStopCalculation));                
                ChangeFormulaCalculation(_startDebuggingCommand, new Action(m_Manager.StartDebugging), new Func<Boolean>(formulaCalculation.CanCalculate));

                ChangeFormulaCalculation(_nextBreakpointCommand, new Action(()=>{}), new Func<Boolean>(formulaCalculation.CanStopCalculation));
                ChangeFormulaCalculation(_stepOverCommand, new Action(() => { }), new Func<Boolean>(formulaCalculation.CanStopCalculation));
                ChangeFormulaCalculation(_nextStepCommand, new Action(() => { }), new Func<Boolean>(formulaCalculation.CanStopCalculation));
                ChangeFormulaCalculation(_stepOutOfLoopCommand, new Action(() => { }), new Func<Boolean>(formulaCalculation.CanStopCalculation));

                ChangeFormulaCalculation(_editValuesCommand, new Action(m_Manager.EditValues), new Func<Boolean>(formulaCalculation.CanEditValues));
            }
            else
            {
                ChangeFormulaCalculation(_startCalculationCommand, new Action(m_Manager.Calculate), new Func<Boolean>(session.CanCalculate));
                // The lambda captures the session and is evaluated on every CanExecute query.
                // Because of the short-circuit, the session is asked first and the type test runs
                // only when it says it can stop. Stop is therefore disabled for any session that
                // is not a FormulaEditorSession, even one that can stop.
                ChangeFormulaCalculation(_stopCalculationCommand, new Action(m_Manager.StopCalculation),
                    new Func<Boolean>(() => session.CanStopCalculation() && session is FormulaEditorSession));
                ChangeFormulaCalculation(_startDebuggingCommand, new Action(m_Manager.StartDebugging), new Func<Boolean>(session.CanCalculate));

                ChangeFormulaCalculation(_editValuesCommand, new Action(m_Manager.EditValues), new Func<Boolean>(session.CanEditValues));
                // The session drives whether stepping is possible, but its enabled state follows
                // the separate calculation passed in here.
                if (formulaCalculation != null)
                {
                    ChangeFormulaCalculation(_nextBreakpointCommand, new Action(m_Manager.SessionManager.NextBreakpoint), new Func<Boolean>(formulaCalculation.CanStopCalculation));
                    ChangeFormulaCalculation(_stepOverCommand, new Action(m_Manager.SessionManager.StepOver), new Func<Boolean>(formulaCalculation.CanStopCalculation));
                    ChangeFormulaCalculation(_nextStepCommand, new Action(m_Manager.SessionManager.StepInto), new Func<Boolean>(formulaCalculation.CanStopCalculation));
                    ChangeFormulaCalculation(_stepOutOfLoopCommand, new Action(m_Manager.SessionManager.StepOut), new Func<Boolean>(formulaCalculation.CanStopCalculation));
                }
                else
                {
                    // The constant false predicates keep these commands disabled regardless of any
                    // calculation state until a later rebinding.
                    ChangeFormulaCalculation(_nextBreakpointCommand, new Action(() => { }), new Func<Boolean>(() => { return false; }));
                    ChangeFormulaCalculation(_stepOverCommand, new Action(() => { }), new Func<Boolean>(() => { return false; }));
                    ChangeFormulaCalculation(_nextStepCommand, new Action(() => { }), new Func<Boolean>(() => { return false; }));
                    ChangeFormulaCalculation(_stepOutOfLoopCommand, new Action(() => { }), new Func<Boolean>(() => { return false; }));
                }
            }
        }

        /// <summary>
        /// Only RelayCommand instances are changed. A null command or any other ICommand
        /// implementation is skipped without error and keeps its previous behaviour. The execute
        /// delegate is replaced before the predicate, and the same object stays bound wherever the
        /// command property is used.
        /// </summary>
        private void ChangeFormulaCalculation(ICommand command, Action execute, Func<Boolean> canExecute)
        {
            if (command is RelayCommand)
            {
                RelayCommand relayCommand = (RelayCommand) command;
                relayCommand.ChangeExecute(execute);
                relayCommand.ChangeCanExecute(canExecute);
            }
        }
    }
}
