/*
 * Hosts a formula editor inside a constraint control and drives its toolbar from shared commands.
 * Assigning MpcExternals is the entry point: it remembers the manager's current main editor,
 * creates a new editor marked as main, docks it into panel1 and then binds the toolbar buttons.
 * Value reads the editor's attachment and writes by processing an attachment before loading it, so
 * MpcExternals must be set before Value is used. Disposal stops calculation, marks the remembered
 * editor as main again and disposes the hosted one.
 */
using Solrilor.FormulaEditor;
using Solrilor.FormulaEditor.ViewModel;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    public partial class FormulaConstraintControl : AbstractConstraintControl
    {
        /// <summary>
        /// Created when MpcExternals is assigned and null before that, so Value throws a
        /// NullReferenceException until then.
        /// </summary>
        private SingleFormelEditor _editor;
        /// <summary>
        /// The manager's main editor as read before this control's editor is created; Dispose sets
        /// its IsMainFormula back to true, because the hosted editor also sets IsMainFormula to
        /// true.
        /// </summary>
        private SingleFormelEditor _cachedMainEditor;

        public FormulaConstraintControl()
        {
            InitializeComponent();

            SetPreferredWidth = true;
        }

        public override IMfcExternals MpcExternals
        {
            get
            {
                return base.MpcExternals;
            }
            set
            {
                // The value is stored first and then read back through base.MpcExternals, so a
                // null value throws on the next line. Each assignment creates another editor, adds
                // it to panel1 and adds the toolbar bindings and Click handlers again.
                base.MpcExternals = value;
                // Read before CreateFormulaEditor runs, so it holds whichever editor was main
                // until now.
                _cachedMainEditor = base.MpcExternals.FormulaEditorManager.MainEditor;
                _editor = base.MpcExternals.FormulaEditorManager.CreateFormulaEditor();
                _editor.EnableSaveCurrentFile = false;
                _editor.IsMainFormula = true;
                _editor.Dock = DockStyle.Fill;
                panel1.Controls.Add(_editor);

                // Runs last, because the bindings read commands and flags from the externals just
                // stored.
                InitializeFormulaEditorViewModel();
            }
        }

        public override object Value
        {
            get
            {
                return _editor.GetAttachement(false);
            }
            set
            {
                // A non-null value of another type throws InvalidCastException; null is accepted
                // and leaves the editor's formula as it was.
                FormulaAttachement attachement = (FormulaAttachement)value;
                if (attachement != null)
                {
                    // The editor loads the processed result, not the object passed in; trace math
                    // comes from the editor's own manager.
                    attachement = FormulaUtils.ProcessFormulaAttachement("", attachement, _editor.Manager.TraceMath);
                    _editor.LoadFormula(attachement);
                }
            }
        }

        #region Methods

        /// <summary>
        /// When disposing, calculation is stopped first, then the main flag is handed back to the
        /// cached editor, then the hosted editor is disposed; the null checks let a control that
        /// never got externals be disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (MpcExternals != null)
                {
                    MpcExternals.FormulaEditorManager.StopCalculation();
                }
                if (_cachedMainEditor != null)
                {
                    _cachedMainEditor.IsMainFormula = true;
                }
                if (_editor != null)
                {
                    _editor.Dispose();
                }
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every button gets Enabled bound to a command's CanExecute and a Click that runs that
        /// command; the five panel buttons also bind Checked to a visibility flag on MpcExternals.
        /// The debug handlers capture vm once, while the panel handlers read MpcExternals again at
        /// click time.
        /// </summary>
        private void InitializeFormulaEditorViewModel()
        {
            if (MpcExternals == null)
                return;

            FormulaEditorViewModel vm = 
                MpcExternals.FormulaEditorManager.ViewModel;

            tsbtStartDebug.DataBindings.Add("Enabled",
                vm.StartDebuggingCommand, "CanExecute", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtStartDebug.Click += (a, c) =>
                {
                    vm.StartDebuggingCommand.Execute();
                };

            tsbtNextBreakpoint.DataBindings.Add("Enabled",
                vm.NextBreakpointCommand, "CanExecute", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtNextBreakpoint.Click += (a, c) =>
            {
                vm.NextBreakpointCommand.Execute();
            };

            tsbtStepOver.DataBindings.Add("Enabled",
                vm.StepOverCommand, "CanExecute", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtStepOver.Click += (a, c) =>
            {
                vm.StepOverCommand.Execute();
            };

            // The Step Into button runs NextStepCommand.
            tsbtNextStep.DataBindings.Add("Enabled",
                vm.NextStepCommand, "CanExecute", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtNextStep.Click += (a, c) =>
            {
                vm.NextStepCommand.Execute();
            };

            // The Step Out button runs StepOutOfLoopCommand.
            tsbtStepOut.DataBindings.Add("Enabled",
                vm.StepOutOfLoopCommand, "CanExecute", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtStepOut.Click += (a, c) =>
            {
                vm.StepOutOfLoopCommand.Execute();
            };


            tsbtFunctionBrowser.DataBindings.Add("Enabled",
                    MpcExternals.FunctionBrowserCommand, "CanExecute", false,
                    DataSourceUpdateMode.OnPropertyChanged);
            // With OnPropertyChanged, a change to the button's Checked is pushed back to
            // IsFunctionBrowserVisible as well as read from it; the Checked bindings below work
            // the same way.
            tsbtFunctionBrowser.DataBindings.Add("Checked",
                    MpcExternals, "IsFunctionBrowserVisible", false,
                    DataSourceUpdateMode.OnPropertyChanged);
            tsbtFunctionBrowser.Click += (a, c) =>
            {
                MpcExternals.FunctionBrowserCommand.Execute();
            };

            tsbtTraces.DataBindings.Add("Enabled",
                MpcExternals.TracesCommand, "CanExecute", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtTraces.DataBindings.Add("Checked",
                MpcExternals, "IsTracesControlVisible", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtTraces.Click += (a, c) =>
            {
                MpcExternals.TracesCommand.Execute();
            };

            tsbtResults.DataBindings.Add("Enabled",
                    MpcExternals.ResultsCommand, "CanExecute", false,
                    DataSourceUpdateMode.OnPropertyChanged);
            tsbtResults.DataBindings.Add("Checked",
                MpcExternals, "IsResultsControlVisible", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtResults.Click += (a, c) =>
            {
                MpcExternals.ResultsCommand.Execute();
            };

            tsbtHelp.DataBindings.Add("Enabled",
                MpcExternals.HelpCommand, "CanExecute", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtHelp.DataBindings.Add("Checked",
                MpcExternals, "IsHelpControlVisible", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtHelp.Click += (a, c) =>
            {
                MpcExternals.HelpCommand.Execute();
            };

            tsbtErrors.DataBindings.Add("Enabled",
                MpcExternals.ErrorsCommand, "CanExecute", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtErrors.DataBindings.Add("Checked",
                MpcExternals, "IsErrorControlVisible", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tsbtErrors.Click += (a, c) =>
            {
                MpcExternals.ErrorsCommand.Execute();
            };


        }

        #endregion


    }
}
