using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Docking;
using TGCloseRequestEventArgs = Crownwood.DotNetMagic.Controls.TGCloseRequestEventArgs;
using Solrilor.AddIn.Host;
using Solrilor.DataSources;
using Solrilor.Experiment;
using Solrilor.FormulaEditor;
using Solrilor.FormulaInterface;
using Solrilor.HdfFiles;
using Solrilor.Interfaces.Application;
using Solrilor.MeasurementFlowControl;
using Solrilor.MeasurementFlowControl.UserInterface;
using Solrilor.MeasurementFlowControl.ViewModel;
using Solrilor.Plots;
using Solrilor.Plots.UserInterface;
using Solrilor.ScalarTables;
using Solrilor.Skeletons;
using Solrilor.Skeletons.Layout;
using Solrilor.TransPC.ControlPanel;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Utils.Command;
using Solrilor.Utils.Services;

namespace Solrilor.TranAX
{
    /// <summary>
    /// Main window: the workspace of pages (TabbedSkeleton) with its experiment handling, the docked
    /// control panel of the recorders, the measurement flow control and a ribbon whose buttons call
    /// the workspace's and the experiment's commands.
    /// </summary>
    public partial class MainWindow : Form, ISaveLoadApplication, IExternControlPanel, IMfcExternals
    {
        private Ribbon _ribbon;
        private RibbonTab _pluginTab;
        private TabbedSkeleton _skeleton;
        private ExperimentHandleSaveLoad _saveLoad;
        private ControlPanel _controlPanel;
        private MFCControl _mfcControl;
        private ServiceDictionary _services = new ServiceDictionary();
        private AveragingControlInfo _averagingLayout;
        private SignalSourceBrowserDescription _signalSourceBrowserLayout = new SignalSourceBrowserDescription();

        public MainWindow()
        {
            Current = this;
            Text = ApplicationInfo.ProductName;
            ClientSize = new Size(1280, 800);

            _ribbon = new Ribbon { Dock = DockStyle.Top };
            // The plug-in tab is there before the workspace, whose plug-in scan may end on any idle.
            CreateRibbon();
            _skeleton = new TabbedSkeleton { Dock = DockStyle.Fill };
            _skeleton.SetExternElements(new ExternDisplayElements(_skeleton), new DefaultExternScalarElements());
            Controls.Add(_skeleton);
            Controls.Add(_ribbon);
            _skeleton.DockingManager = new DockingManager(this, VisualStyle.IDE);

            _saveLoad = new ExperimentHandleSaveLoad(this, _skeleton, this);
            _skeleton.InitializeFormulaEditor(this);
            _skeleton.PropertyChanged += (s, e) => PropertyChanged?.Invoke(this, e);

            _controlPanel = new ControlPanel(false, this);
            _controlPanel.AssignTransPCSystem(TpcSystemHolder.TheTpcSystem);
            _skeleton.CreateDockableWindow("controlPanel", "Control panel", _controlPanel, null, DockLocation.Left);

            _mfcControl = new MFCControl();
            _mfcControl.Manager.MpcExternals = this;
            _skeleton.CreateDockableWindow("measurementFlowControl", "Measurement flow control", _mfcControl, null, DockLocation.Bottom);
            _mfcControl.ExternalAutoSequences = this;
            _mfcControl.ViewModel = new MFCViewModel(_mfcControl.Manager);
            AddCommandButtons(_ribbon.Tabs[0], "Measurement flow",
                ("Start", _mfcControl.ViewModel.StartCalculationCommand),
                ("Debug", _mfcControl.ViewModel.StartDebuggingCommand),
                ("Stop", _mfcControl.ViewModel.StopCalculationCommand));

            // A layout without panel positions (a new experiment's) shows the control panel and the flow control.
            _saveLoad.InitializeDefaultContentSize = () =>
            {
                _skeleton.DockingManager.ShowContent(_skeleton.DockingManager.Contents.FindUniqueName("controlPanel"));
                _skeleton.DockingManager.ShowContent(_skeleton.DockingManager.Contents.FindUniqueName("measurementFlowControl"));
            };
            // So does a layout load's reset of all panels (it hides them), whatever is loaded after it: a missing file loads nothing.
            _skeleton.AllContentPositionsReseted += (s, e) => _saveLoad.InitializeDefaultContentSize();
        }

        private void CreateRibbon()
        {
            RibbonTab home = AddTab("Home");
            (string Text, Action Action)[] experiment =
            {
                ("New experiment", () => ExperimentHandle.CreateNewExperiment(this)),
                ("New experiment set", () => _saveLoad.NewExperimentSet()),
                ("Open experiment set", () => ExperimentHandle.LoadExperimentSet(this)),
                ("Save experiment set", () => ExperimentHandle.SaveExperimentSet()),
                ("Save experiment set as", () => ExperimentHandle.SaveExperimentSetAs()),
                ("Save as template", () => ExperimentHandle.SaveExperimentSetAsTemplate()),
                ("Save with externals", () => ExperimentHandle.FinalizeExperimentSet(new ExperimentSettings { IncludeDataFolder = true, IncludeExpressionFolder = true, IncludeFormulas = true, IncludeSystemInfos = true })),
                ("Load layout", () => _saveLoad.LoadFileWithDialog(ExperimentEventOptions.SaveLayout)),
                ("Save layout", () => _saveLoad.SaveWithDialog(ExperimentEventOptions.SaveLayout)),
            };
            AddButtons(home, "Experiment", experiment);
            // The File button: the experiment commands and Exit (the experiment keeps no list of recent sets).
            AddItems(_ribbon.OrbDropDown.MenuItems, experiment);
            _ribbon.OrbDropDown.MenuItems.Add(new RibbonSeparator());
            AddItems(_ribbon.OrbDropDown.MenuItems, ("Exit", Close));
            AddButtons(home, "Pages",
                ("New page", () => _skeleton.AddNewDisplayPage(true, null)),
                ("Waveform", () => _skeleton.AddNewWaveformPanel()),
                ("FFT", () => _skeleton.AddNewFFTWaveformDisplay()),
                ("Zoom", () => _skeleton.AddNewZoomWaveformDisplay()),
                ("XY", () => _skeleton.AddNewXYWaveformDisplay()),
                ("Marker", () => _skeleton.AddNewMarkerWaveformDisplay()),
                ("Scope", () => _skeleton.AddNewScopeDisplay()),
                ("Scalar table A", () => _skeleton.AddNewScalarFunctionTable_A()),
                ("Scalar table B", () => _skeleton.AddNewScalarFunctionTable_B()),
                ("Harmonics", () => _skeleton.AddNewHarmonicsTable()),
                ("Video", () => _skeleton.AddNewVideoWindow()),
                ("Documentation", () => _skeleton.AddNewDocumentationPaper()),
                ("Formula", () => _skeleton.AddNewFormulaPage("Formula", true)),
                ("Rename page", () => _skeleton.EditPageTitle()),
                ("Rename display", () => _skeleton.EditTitle()),
                ("Close page", () => { if (_skeleton.ActiveTabPage != null) _skeleton.AskIfUserWantsToCloseTab(new TGCloseRequestEventArgs(_skeleton.ActiveLeaf.TabControl, _skeleton.ActiveTabPage, false)); }));
            AddButtons(home, "Formula",
                ("Function browser", () => _skeleton.FunctionBrowserCommand.Execute()),
                ("Traces", () => _skeleton.TracesCommand.Execute()),
                ("Results", () => _skeleton.ResultsCommand.Execute()),
                ("Help", () => _skeleton.HelpCommand.Execute()),
                ("Errors", () => _skeleton.ErrorsCommand.Execute()));
            _pluginTab = AddTab("Plug-ins");
        }

        private RibbonTab AddTab(string text)
        {
            RibbonTab tab = new RibbonTab { Text = text };
            _ribbon.Tabs.Add(tab);
            return tab;
        }

        /// <summary>Adds a panel to tab with one button per (text, action).</summary>
        private static void AddButtons(RibbonTab tab, string panelText, params (string Text, Action Action)[] buttons)
        {
            RibbonPanel panel = new RibbonPanel { Text = panelText };
            tab.Panels.Add(panel);
            AddItems(panel.Items, buttons);
        }

        /// <summary>Adds one button per (text, action) to items.</summary>
        private static void AddItems(RibbonItemCollection items, params (string Text, Action Action)[] buttons)
        {
            foreach (var b in buttons)
            {
                RibbonButton button = new RibbonButton(b.Text);
                button.Click += (s, e) => b.Action();
                items.Add(button);
            }
        }

        /// <summary>Adds a panel to tab with one button per (text, command), enabled while its command can execute.</summary>
        private static void AddCommandButtons(RibbonTab tab, string panelText, params (string Text, ICommand Command)[] buttons)
        {
            RibbonPanel panel = new RibbonPanel { Text = panelText };
            tab.Panels.Add(panel);
            foreach (var b in buttons)
            {
                RibbonButton button = new RibbonButton(b.Text) { Enabled = b.Command.CanExecute };
                // Mono's bindings do not read a property again on INotifyPropertyChanged.
                ((INotifyPropertyChanged)b.Command).PropertyChanged += (s, e) => button.Enabled = b.Command.CanExecute;
                button.Click += (s, e) => b.Command.Execute();
                panel.Items.Add(button);
            }
        }

        /// <summary>
        /// The main window of this run (add-ins reach it through their host).
        /// </summary>
        public static MainWindow Current { get; private set; }

        public TabbedSkeleton Skeleton
        {
            get { return _skeleton; }
        }

        public ExperimentHandleSaveLoad SaveLoad
        {
            get { return _saveLoad; }
        }

        /// <summary>
        /// Connects the recorders of the last run, read with the device finder's settings (TpcFinder.xml).
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            _controlPanel.ConnectToDeviceFromSettings(new List<string>());
            base.OnLoad(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _saveLoad.Dispose();
                // Docked windows that are hidden have no parent here; the panel leaves the system's events.
                _controlPanel.Dispose();
                _mfcControl.Dispose();
            }
            base.Dispose(disposing);
        }

        #region ISaveLoadApplication

        public Form MainForm
        {
            get { return this; }
        }

        public bool IsViewerMode
        {
            get { return ApplicationVersion.Instance.VersionType == ApplicationVersionType.Viewer; }
        }

        public ControlPanel ControlPanel
        {
            get { return _controlPanel; }
        }

        public MnemonicData MnemonicData { get; set; } = new MnemonicData();

        public int Column0Width { get; set; }

        public Ribbon Ribbon
        {
            get { return _ribbon; }
        }

        public RibbonTab PluginTab
        {
            get { return _pluginTab; }
        }

        public bool ShowStartupPage { get; set; }

        public bool ShowCloseButtonOnStartupPage { get; set; }

        public HdfFormatVersion HdfBlockFormat
        {
            get { return HdfFormatVersion.Auto; }
        }

        public string GlobalColorSettingsFilepath
        {
            get
            {
                string path = Path.Combine(ApplicationInfo.ApplicationDataPath, "GlobalColors.xml");
                return File.Exists(path) ? path : null;
            }
        }

        public void SetAveragingLayout(AveragingControlInfo layout)
        {
            _averagingLayout = layout;
        }

        public AveragingControlInfo GetAveragingLayout()
        {
            return _averagingLayout;
        }

        public void AveragingControlSetDefaultLayout()
        {
            _averagingLayout = null;
        }

        public void UpdateAveragingState()
        {
        }

        public void SaveAutosequence(ExperimentSet set)
        {
            set.AutoSequence = _mfcControl.GetXmlLayout();
        }

        public void SaveAutosequence(string filepath)
        {
            File.WriteAllText(filepath, _mfcControl.GetXmlLayout());
        }

        public void LoadAutoSeq(string filePath, bool isText, bool isExternalMfcEnabled)
        {
            _mfcControl.SetXmlLayout(isText ? filePath : File.ReadAllText(filePath));
        }

        public void SetActiveTabControl(Control control)
        {
            ActiveControl = control;
        }

        public void BeforeLoadingLayout()
        {
            SuspendLayout();
        }

        public void AfterLoadingLayout()
        {
            ResumeLayout(true);
        }

        public SignalSourceBrowserDescription GetSignalSourceBrowserLayout()
        {
            return _signalSourceBrowserLayout;
        }

        public void SetSignalSourceBrowserLayout(SignalSourceBrowserDescription layout)
        {
            _signalSourceBrowserLayout = layout ?? new SignalSourceBrowserDescription();
        }

        public IReferenceObject GetReferenceObject(string referenceName)
        {
            return GetReferenceDescription().Find(r => r.Name == referenceName);
        }

        public List<ReferenceObject> GetReferenceDescription()
        {
            return _signalSourceBrowserLayout.ReferenceObjects ?? new List<ReferenceObject>();
        }

        #endregion

        #region IExternControlPanel

        public bool ShowTemperatureDialog { get; set; }

        #endregion

        #region IMfcExternals

        public event PropertyChangedEventHandler PropertyChanged;

        public FormulaEditorManager FormulaEditorManager
        {
            get { return _skeleton.FormulaEditorManager; }
        }

        public ICommand FunctionBrowserCommand
        {
            get { return _skeleton.FunctionBrowserCommand; }
        }

        public ICommand TracesCommand
        {
            get { return _skeleton.TracesCommand; }
        }

        public ICommand ResultsCommand
        {
            get { return _skeleton.ResultsCommand; }
        }

        public ICommand HelpCommand
        {
            get { return _skeleton.HelpCommand; }
        }

        public ICommand ErrorsCommand
        {
            get { return _skeleton.ErrorsCommand; }
        }

        public bool IsFunctionBrowserVisible
        {
            get { return _skeleton.IsFunctionBrowserVisible; }
            set { _skeleton.IsFunctionBrowserVisible = value; }
        }

        public bool IsTracesControlVisible
        {
            get { return _skeleton.IsTracesControlVisible; }
            set { _skeleton.IsTracesControlVisible = value; }
        }

        public bool IsResultsControlVisible
        {
            get { return _skeleton.IsResultsControlVisible; }
            set { _skeleton.IsResultsControlVisible = value; }
        }

        public bool IsHelpControlVisible
        {
            get { return _skeleton.IsHelpControlVisible; }
            set { _skeleton.IsHelpControlVisible = value; }
        }

        public bool IsErrorControlVisible
        {
            get { return _skeleton.IsErrorControlVisible; }
            set { _skeleton.IsErrorControlVisible = value; }
        }

        public ServiceDictionary Services
        {
            get { return _services; }
        }

        public CalculationError StartCalculation(TaskContext context, ServiceDictionary services)
        {
            return FormulaEditorManager.StartCalculation();
        }

        public void AbortCalculation(TaskContext context)
        {
            FormulaEditorManager.StopCalculation();
        }

        public string ExtendPath(string path)
        {
            return ExperimentHandle.ExtendFilePath(path);
        }

        public void QuitApplication(TaskContext context)
        {
            BeginInvoke(new Action(Close));
        }

        public string GetWorkingDirectory()
        {
            return ExperimentHandle.ExperimentPath;
        }

        public void UpdateResults(string id, string tabText, IpContext context)
        {
            FormulaEditorManager.ResultBrowser.UpdateResults(id, tabText, context);
        }

        public void UpdateTraces(string id, string tabText, IpContext context)
        {
            FormulaEditorManager.TracesControl.UpdateTraces(id, tabText, context);
        }

        public bool WaitForCalculations(TaskContext context, out string error)
        {
            return WaitForCalculations(context, true, false, false, out error);
        }

        /// <summary>
        /// True while the formula still calculates (the caller waits and asks again).
        /// </summary>
        public bool WaitForCalculations(TaskContext context, bool waitForFormula, bool waitForScalarTables,
            bool waitForHarmonics, out string error)
        {
            error = null;
            return waitForFormula && FormulaEditorManager.IsCalculating;
        }

        #endregion
    }
}
