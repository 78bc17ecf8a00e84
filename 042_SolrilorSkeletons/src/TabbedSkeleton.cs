using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Docking;
using Solrilor.AddIn;
using Solrilor.AddIn.Host;
using Solrilor.AddIn.Layout;
using Solrilor.Controls;
using Solrilor.Controls.Overlays;
using Solrilor.Documentation;
using Solrilor.Documentation.Design;
using Solrilor.Documentation.Elements;
using Solrilor.Documentation.Layout;
using Solrilor.Documentation.ResizingComponents;
using Solrilor.Experiment;
using Solrilor.FormulaEditor;
using Solrilor.FormulaInterface;
using Solrilor.Graph.MainDrawings;
using Solrilor.Interfaces.Layout;
using Solrilor.Plots;
using Solrilor.Scope;
using Solrilor.ScalarTables;
using Solrilor.ScalarTables.Common;
using Solrilor.ScalarTables.ScalarTableA;
using Solrilor.ScalarTables.ScalarTableB;
using Solrilor.Skeletons.AddIn;
using Solrilor.Skeletons.Layout;
using Solrilor.Skeletons.UserInterface;
using Solrilor.Utils;
using Solrilor.Utils.Command;
using Solrilor.Utils.Compression;
using Solrilor.Utils.GDI;
using Win32Dialogs = Solrilor.Utils.Win32.Dialog;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;
using TabControl = Crownwood.DotNetMagic.Controls.TabControl;
using RenamedEventArgs = Solrilor.FormulaEditor.RenamedEventArgs;

namespace Solrilor.Skeletons
{
    /// <summary>
    /// INotifyPropertyChanged is used only by the five Is…Visible properties further down, which
    /// raise PropertyChanged with their own property name whenever the setter actually changes a
    /// window's visibility.
    /// </summary>
    public class TabbedSkeleton : ExtTabbedGroups, INotifyPropertyChanged
    {
        /// <summary>
        /// Passed unchanged into every display, scope, table, video player, documentation paper and
        /// formula editor manager this class creates, so it must be set (constructor,
        /// SetExternElements or property) before those Add methods run; nothing here checks it for
        /// null.
        /// </summary>
        private IExternDisplayElements _externDisplayElements;

        /// <summary>
        /// Scalar-table counterpart of _externDisplayElements, handed to new
        /// DisplayPageTabbedGroups, scalar tables, documentation papers and the formula editor
        /// manager.
        /// </summary>
        private IExternScalarTableElements _externScalarTableElements;

        /// <summary>
        /// Backing store for the virtual DockingManager property; reset, dockable-window,
        /// plugin-content and formula-window code all dereference it through that property.
        /// </summary>
        private DockingManager _dockingManager;

        /// <summary>
        /// Holds one WaveformDisplayHDFInfos per display passed to IntegrateNewWaveformDisplay;
        /// WaveformDisplay_OnDisposed removes the matching entry, so the list tracks the displays
        /// that are still alive.
        /// </summary>
        private List<WaveformDisplayHDFInfos> _wfmHDFInfoList = new List<WaveformDisplayHDFInfos>();

        /// <summary>
        /// Only stored and exposed through CustomIdentifierLayouts; nothing in this class reads it.
        /// </summary>
        private List<ICustomLayoutIdentifier> _customIdentifierLayouts = new List<ICustomLayoutIdentifier>();

        /// <summary>
        /// Set by Initialize; while it is null, EnablePluginRibbonTab and SetActivePage return
        /// without touching the application.
        /// </summary>
        private ISaveLoadApplication _appHandle;

        /// <summary>
        /// Created in the constructor, disposed in Dispose, and used for plugin lookup in
        /// CreateCustomControl and CreateCustomTabPageControl.
        /// </summary>
        private MefCore _mefCore = null;

        /// <summary>
        /// When false, neither the outer-page nor the inner-page context menu offers the Create
        /// Documentation entry.
        /// </summary>
        public bool EnableDocumentationWindow { get; set; } = true;

        public TabbedSkeleton()
            : base()
        {
            // The created and loaded notifications run the matching experiment set event scripts
            // through CallExperimentSetEvent, while the loading notification forces plugin
            // integration before a set is loaded.
            ExperimentHandle.NewExperimentSetCreated += ExperimentHandle_NewExperimentSetCreated;
            ExperimentHandle.ExperimentSetLoading += ExperimentHandle_ExperimentSetLoading;
            ExperimentHandle.ExperimentSetLoaded += ExperimentHandle_ExperimentSetLoaded;

            // Both events re-run SetImages so the tab icon follows the control type even when a
            // page's control is swapped later, as RestoreDisplayPageContent does.
            this.TabPageCreated += new EventHandler<Crownwood.DotNetMagic.Controls.TabPage.TabPageEvent>(TabbedSkeleton_TabPageCreated);
            this.TabPageControlChanged += new EventHandler<Crownwood.DotNetMagic.Controls.TabPage.TabPageEvent>(TabbedSkeleton_TabPageControlChanged);

            // Removing or clearing top-level children can leave the skeleton empty; both handlers
            // go through OnRaiseTabbedGroupEmpty, which fires only when no child is left.
            this.RootSequence.Children.Removed += Children_Removed;
            this.RootSequence.Children.Cleared += Children_Cleared;

            // The handler may prompt the user for a new save location and fill the event args with
            // how to continue.
            ZipContainerManager.ErrorHappened += ZipContainerManager_ErrorHappened;
            base.PageContextMenu += TabbedSkeleton_PageContextMenu;
            this.PageDoubleClick += TabbedSkeleton_PageDoubleClick;

            // The core exists before the Idle subscription, so IntegratePlugins always has a core
            // to work with; the actual load starts only outside design time.
            _mefCore = new MefCore();
            Application.Idle += Application_Idle;

            // At design time no load task is created, so TaskLoadingPlugins stays null and every
            // Idle call to IntegratePlugins returns without doing anything.
            if(!ControlHelper.DesignTime)
                TaskLoadingPlugins = _mefCore.LoadPluginsAsync(new List<String>());
        }

        /// <summary>
        /// Application.Idle fires whenever the message queue empties; IntegratePlugins unsubscribes
        /// this handler after its first successful run.
        /// </summary>
        private void Application_Idle(object sender, System.EventArgs e)
        {
            IntegratePlugins();
        }

        /// <summary>
        /// Integration happens once per assigned load task: the first caller, whether the Idle
        /// tick, an experiment set load or external code, waits for the task and initializes the
        /// plugins, and later callers see a null task and return.
        /// </summary>
        public void IntegratePlugins()
        {
            if (TaskLoadingPlugins != null)
            {
                // Blocks the calling thread until plugin loading ends; if the task faulted,
                // Task.Wait rethrows its exception wrapped in an AggregateException here, before
                // the task is cleared.
                TaskLoadingPlugins.Wait();
                // Cleared before InitializeLoadedPlugins so that an Idle tick or
                // ExperimentSetLoading raised while plugins initialize finds null and cannot start
                // a second initialization.
                TaskLoadingPlugins = null;

                InitializeLoadedPlugins();

                // Once plugins are integrated, the Idle handler is detached so it stops firing on
                // every idle tick.
                Application.Idle -= Application_Idle;
            }
        }

        /// <summary>
        /// Guarantees plugin integration happens before an experiment set load proceeds, even when
        /// no idle tick has occurred since startup.
        /// </summary>
        private void ExperimentHandle_ExperimentSetLoading(object sender, EventArgs e)
        {
            IntegratePlugins();
        }

        /// <summary>
        /// Runs every event description of the loaded set whose identifiers include
        /// "ExperimentSetLoaded".
        /// </summary>
        private void ExperimentHandle_ExperimentSetLoaded(object sender, ExperimentSetEventArgs e)
        {
            CallExperimentSetEvent("ExperimentSetLoaded");
        }

        /// <summary>
        /// Runs every event description of the new set whose identifiers include
        /// "ExperimentSetCreated".
        /// </summary>
        private void ExperimentHandle_NewExperimentSetCreated(object sender, System.EventArgs e)
        {
            CallExperimentSetEvent("ExperimentSetCreated");
        }

        /// <summary>
        /// Executes the scripts configured in the current experiment set for one event identifier;
        /// it does nothing when no set is open.
        /// </summary>
        private void CallExperimentSetEvent(string eventIdentifier)
        {
            ExperimentSet set = ExperimentHandle.ExperimentSet;
            if (set != null)
            {
                // List.FindAll keeps the configured order, so the matching scripts start in the
                // order they appear in Settings.Events.
                List<EventDescription> descs = set.Settings.Events.FindAll(item => item.EventIdentifiers.Contains(eventIdentifier));
                foreach (var desc in descs)
                {
                    // Each description runs inside its own try, so a bad path or a failing batch
                    // is swallowed and the remaining descriptions still run.
                    try
                    {
                        string filepath = desc.Filepath;
                        if (!string.IsNullOrEmpty(filepath))
                        {
                            // The stored path first goes through EnvironmentPathManager.Translate,
                            // and only the translated result is checked for being rooted.
                            filepath = EnvironmentPathManager.Instance.Translate(filepath);
                            // A relative path is resolved against the experiment folder, for
                            // example "scripts/run.for" becomes ExperimentPath combined with
                            // "scripts/run.for".
                            if (!Path.IsPathRooted(filepath))
                            {
                                filepath = Path.Combine(ExperimentHandle.ExperimentPath, filepath);
                            }

                            // The comparison below is ordinal and case-sensitive, so "RUN.FOR"
                            // does not count as ".for" and, without XmlData, would be handed to
                            // CallBatch instead.
                            string ext = Path.GetExtension(filepath);
                            // With XmlData present, only ".for" formula files start a calculation
                            // and any other extension is skipped; without XmlData, non-formula
                            // files are run through ApplicationHelper.CallBatch with the stored
                            // arguments.
                            if (desc.XmlData != null)
                            {
                                if (ext.Equals(".for"))
                                    FormulaEditorManager.CalculationService.StartCalculationTask(filepath, null, null);
                            }
                            else
                            {
                                if (ext.Equals(".for"))
                                    FormulaEditorManager.CalculationService.StartCalculationTask(filepath, null, null);
                                else
                                    ApplicationHelper.CallBatch(filepath, desc.Arguments);
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Raised once at the end of ResetAllContentPositions, after every known window has been
        /// reset.
        /// </summary>
        public event EventHandler AllContentPositionsReseted;

        /// <summary>
        /// Raised by ResetContentLocationAndSize for each content it resets; the sender is the
        /// Content itself, not this skeleton.
        /// </summary>
        public event DockingManager.ContentHandler ContentPositionReseted;

        /// <summary>
        /// Raises with this skeleton as sender and empty args; nothing happens without subscribers.
        /// </summary>
        protected void RaiseAllContentPositionsResetedEvent()
        {
            if (AllContentPositionsReseted != null)
                AllContentPositionsReseted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passes the reset Content as the event sender so that handlers can tell which window
        /// moved.
        /// </summary>
        protected void RaiseContentPositionResetedEvent(Content content)
        {
            if (ContentPositionReseted != null)
                ContentPositionReseted(content, EventArgs.Empty);
        }

        /// <summary>
        /// Sets the icon as soon as a page is created, based on the control it carries at that
        /// moment.
        /// </summary>
        private void TabbedSkeleton_TabPageCreated(object sender, Crownwood.DotNetMagic.Controls.TabPage.TabPageEvent e)
        {
            SetImages(e.TabPage);
        }

        /// <summary>
        /// Re-evaluates the icon when a page's control is replaced after creation.
        /// </summary>
        private void TabbedSkeleton_TabPageControlChanged(object sender, Crownwood.DotNetMagic.Controls.TabPage.TabPageEvent e)
        {
            SetImages(e.TabPage);
        }

        /// <summary>
        /// Handles a failed save of the zip container: shows the error, then asks for a new zip
        /// location and fills the event args with how the save should continue.
        /// </summary>
        private void ZipContainerManager_ErrorHappened(object sender, Utils.Compression.ZipContainerErrorEventArgs e)
        {
            MessageBox.Show(this.ParentForm, string.Format(SkeletonsResources.SaveExperimentSetError, e.Exception.Message), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Starts as Cancel so that anything other than an OK from the dialog takes the cancel
            // branch.
            DialogResult result = DialogResult.Cancel;
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Experiment Set (*.zip)|*.zip";
                result = FileHelper.ShowDialog(dialog, this.ParentForm, "saveFileDialogZipContainerErrorHappened", ExperimentHandle.ExperimentPath);
                if (result == DialogResult.OK)
                {
                    e.NewFilepath = dialog.FileName;
                    e.Reopen = false;
                    // The delegate receives the chosen zip path and creates a new experiment next
                    // to it; for "folder/run.zip" it creates "folder/run.exp/run.exp" with its
                    // container at "folder/run.exp/run.zip".
                    e.LoadDelegate = (filepath) =>
                    {
                        string dir = Path.GetDirectoryName(filepath);
                        string name = Path.GetFileNameWithoutExtension(filepath);
                        string newDir = Path.Combine(dir, name + ".exp");
                        string zipName = string.Format("{0}.{1}", name, "zip");

                        string zipPath = Path.Combine(newDir, zipName);
                        string newFilepath = Path.Combine(newDir, name + ".exp");
                        ExperimentHandle.CreateNewExperiment(newFilepath, zipPath, null);
                    };
                }
                else
                {
                    // Declining the dialog sets Cancel, which tells the raiser to abandon the
                    // faulty save.
                    Win32Dialogs.MsgBox.Show(SkeletonsResources.CancelledFaultySaveProcess, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Extends the context menu of outer pages, whose control is a DisplayPageTabbedGroups,
        /// with title editing and, if enabled, documentation creation.
        /// </summary>
        private void TabbedSkeleton_PageContextMenu(Crownwood.DotNetMagic.Controls.TabbedGroups tg, Crownwood.DotNetMagic.Controls.TGContextMenuEventArgs e)
        {
            // Here Set Title renames the outer page through EditPageTitle, while the inner-page
            // menu built in Groups_OnPageContextMenu uses EditTitle, which renames the inner tab.
            ToolStripMenuItem translateTitle = new ToolStripMenuItem(SkeletonsResources.SetTitle, null, (object sender, EventArgs que) =>
            {
                EditPageTitle();
            });

            e.ContextMenuStrip.Items.Add("-");
            e.ContextMenuStrip.Items.Add(translateTitle);

            // Create Documentation from an outer page calls CreateDocumentationPage(true), which
            // lays out every selected inner control of the active page on one paper.
            if (EnableDocumentationWindow)
            {
                ToolStripMenuItem documentation = new ToolStripMenuItem(SkeletonsResources.CreateDocumentation, null, (object sender, EventArgs que) =>
                {
                    CreateDocumentationPage(true);
                });

                e.ContextMenuStrip.Items.Add("-");
                e.ContextMenuStrip.Items.Add(documentation);
            }
        }

        /// <summary>
        /// Detaches the handlers that the constructor attached, disposes the plugin core and shuts
        /// down the formula editor manager, then lets the base class dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The core is disposed before the handlers are detached.
                if (_mefCore != null)
                    _mefCore.Dispose();

                // Removes the experiment created and loaded handlers so those notifications no
                // longer reach this disposed control.
                ExperimentHandle.NewExperimentSetCreated -= ExperimentHandle_NewExperimentSetCreated;
                ExperimentHandle.ExperimentSetLoaded -= ExperimentHandle_ExperimentSetLoaded;

                // Removing a freshly created delegate works because delegates compare equal when
                // their target and method match.
                this.TabPageCreated -= new EventHandler<Crownwood.DotNetMagic.Controls.TabPage.TabPageEvent>(TabbedSkeleton_TabPageCreated);
                this.TabPageControlChanged -= new EventHandler<Crownwood.DotNetMagic.Controls.TabPage.TabPageEvent>(TabbedSkeleton_TabPageControlChanged);

                this.RootSequence.Children.Removed -= Children_Removed;
                this.RootSequence.Children.Cleared -= Children_Cleared;

                ZipContainerManager.ErrorHappened -= ZipContainerManager_ErrorHappened;
                base.PageContextMenu -= TabbedSkeleton_PageContextMenu;
                this.PageDoubleClick -= TabbedSkeleton_PageDoubleClick;

                // Detaches the formula editor manager's handlers and disposes it; this does
                // nothing if InitializeFormulaEditor never ran.
                DisposeFormulaEditorManager();
            }

            base.Dispose(disposing);
        }

        #region content positions (content:=collection of dockable windows)

        /// <summary>
        /// Restores the default dock side and sizes of the application's known tool windows, found
        /// by unique name; a name with no registered content is skipped by the null check in
        /// ResetContentLocationAndSize.
        /// </summary>
        public void ResetAllContentPositions()
        {
            // Hide everything
            DockingManager.HideAllContents();

            // Now position them back as we want them
            Content contentTraceLog = DockingManager.Contents.FindUniqueName("traceLogPanel");
            // The three sizes are the docked, floating and auto-hide sizes, given in DIP units and
            // converted with DIP.ToPixels; the trace log uses 750 by 250 for all three and returns
            // to the bottom dock.
            ResetContentLocationAndSize(contentTraceLog, Solrilor.Utils.GDI.DIP.ToPixels(new Size(750, 250)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(750, 250)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(750, 250)), State.DockBottom);

            Content cp = DockingManager.Contents.FindUniqueName("controlPanel");
            // The control panel shares the bottom dock with the trace log, with a taller 750 by
            // 400 size.
            ResetContentLocationAndSize(cp, Solrilor.Utils.GDI.DIP.ToPixels(new Size(750, 400)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(750, 400)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(750, 400)), State.DockBottom);

            Content contentAveragingControl = DockingManager.Contents.FindUniqueName("averagingControl");
            // The averaging, record log and attributes windows go to the left dock with narrow
            // 250-wide sizes.
            ResetContentLocationAndSize(contentAveragingControl, Solrilor.Utils.GDI.DIP.ToPixels(new Size(250, 240)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(250, 240)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(250, 240)), State.DockLeft);

            Content contentRecLogPanel = DockingManager.Contents.FindUniqueName("recordLogPanel");
            ResetContentLocationAndSize(contentRecLogPanel, Solrilor.Utils.GDI.DIP.ToPixels(new Size(250, 400)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(250, 400)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(250, 400)), State.DockLeft);

            Content contentAttributesPanel = DockingManager.Contents.FindUniqueName("attributesPanel");
            ResetContentLocationAndSize(contentAttributesPanel, Solrilor.Utils.GDI.DIP.ToPixels(new Size(250, 400)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(250, 400)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(250, 400)), State.DockLeft);

            Content contentSignalSourceBrowserPanel = DockingManager.Contents.FindUniqueName("signalSourceBrowserPanel");
            // The signal source browser is the only left window sized 350 by 200 in all three
            // modes.
            ResetContentLocationAndSize(contentSignalSourceBrowserPanel, Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 200)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 200)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 200)), State.DockLeft);

            Content contentMeasFlowControl = DockingManager.Contents.FindUniqueName("measurementFlowControl");
            // From here on, the docked, floating and auto-hide heights differ (200, 450 and 350),
            // so a floating or auto-hidden window opens taller than its docked form.
            ResetContentLocationAndSize(contentMeasFlowControl, Solrilor.Utils.GDI.DIP.ToPixels(new Size(480, 200)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(480, 450)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(480, 350)), State.DockLeft);

            Content functionBrowserControl = DockingManager.Contents.FindUniqueName("FunctionBrowserControl");
            // These five unique names are the formula editor windows registered in
            // InitializeFormulaEditor; they are reset only if that method has run.
            ResetContentLocationAndSize(functionBrowserControl, Solrilor.Utils.GDI.DIP.ToPixels(new Size(400, 200)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(400, 450)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(400, 350)), State.DockLeft);

            Content helpControl = DockingManager.Contents.FindUniqueName("HelpControl");
            ResetContentLocationAndSize(helpControl, Solrilor.Utils.GDI.DIP.ToPixels(new Size(400, 200)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(400, 450)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(400, 350)), State.DockLeft);

            Content tracesControl = DockingManager.Contents.FindUniqueName("TracesControl");
            ResetContentLocationAndSize(tracesControl, Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 200)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 450)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 350)), State.DockLeft);

            Content resultBrowser = DockingManager.Contents.FindUniqueName("ResultBrowser");
            ResetContentLocationAndSize(resultBrowser, Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 200)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 450)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 350)), State.DockLeft);

            Content errorBrowser = DockingManager.Contents.FindUniqueName("ErrorControl");
            ResetContentLocationAndSize(errorBrowser, Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 200)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 450)), Solrilor.Utils.GDI.DIP.ToPixels(new Size(350, 350)), State.DockLeft);

            // Fired once after every per-window ContentPositionReseted event has been raised.
            RaiseAllContentPositionsResetedEvent();
        }

        /// <summary>
        /// Applies the sizes and dock state to one content and reports it; a null content, such as
        /// a name that was never registered, is ignored.
        /// </summary>
        public void ResetContentLocationAndSize(Content content, Size displaySize, Size floatingSize, Size autoHideSize, State state)
        {
            if (content == null)
                return;

            content.DisplaySize = displaySize;
            content.FloatingSize = floatingSize;         
            // Clears any maximized floating state so the floating size just set is actually used.
            content.IsFloatingMaximized = false;
            content.AutoHideSize = autoHideSize;

            // The state is applied through SetHiddenState and no ShowContent call follows, so
            // nothing here makes the content visible again after HideAllContents.
            this.DockingManager.SetHiddenState(content, state);

            // Raised for each content that was actually reset, so listeners never see a null
            // content.
            RaiseContentPositionResetedEvent(content);
        }

        #endregion

        #region add icons

        /// <summary>
        /// Picks a 16x16 tab icon by control type; a control matching none of the checks, or a
        /// display in an unlisted mode, leaves the page's current image unchanged.
        /// </summary>
        private void SetImages(Crownwood.DotNetMagic.Controls.TabPage tabPage)
        {
            Control control = tabPage.Control;
            // The checks run in order and the first match wins, so an outer page holding
            // DisplayPageTabbedGroups always gets the plain page icon.
            if (control is DisplayPageTabbedGroups)
            {
                tabPage.Image = SkeletonsResources.Page_16x16;
            }
            else if (control is WaveformDisplay)
            {
                WaveformDisplay display = (WaveformDisplay)control;
                // Each slave mode has its own icon; the default branch keeps any existing image.
                switch (display.Mode)
                {
                    case (WaveformDisplay.WfmSlaveMode.Time):
                        tabPage.Image = SkeletonsResources.YTDisplayPage_16x16;
                        break;
                    case (WaveformDisplay.WfmSlaveMode.FFT):
                        tabPage.Image = SkeletonsResources.FFTDisplayPage_16x16;
                        break;
                    case (WaveformDisplay.WfmSlaveMode.ZoomTime):
                        tabPage.Image = SkeletonsResources.ZoomDisplayPage_16x16;
                        break;
                    case (WaveformDisplay.WfmSlaveMode.XY):
                        tabPage.Image = SkeletonsResources.XYDisplayPage_16x16;
                        break;
                    case (WaveformDisplay.WfmSlaveMode.MarkerTime):
                        tabPage.Image = SkeletonsResources.MarkerDisplayPage_16x16;
                        break;
                    case (WaveformDisplay.WfmSlaveMode.MarkerPlus):
                        tabPage.Image = SkeletonsResources.MarkerPlusPage_16x16;
                        break;
                    default:
                        break;
                }
            }
            else if (control is ScalarFunctionTable_A)
            {
                tabPage.Image = SkeletonsResources.ScalarTableAPage_16x16;
            }
            else if (control is ScalarFunctionTable_B)
            {
                tabPage.Image = SkeletonsResources.ScalarTableBPage_16x16;
            }
            else if (control is HarmonicsTable)
            {
                tabPage.Image = SkeletonsResources.HarmonicsTablePage_16x16;
            }
            else if (control is Solrilor.VideoPlayer.EmguPlayerControl)
            {
                tabPage.Image = SkeletonsResources.MovieDisplayPage_16x16;
            }
            else if (control is DesignDocumentation)
            {
                tabPage.Image = SkeletonsResources.DocumentationPage_16x16;
            }
            else if (control is SingleFormelEditor)
            {
                tabPage.Image = SkeletonsResources.FormulaPage_16x16;
            }
            else if (control is Scope.Scope)
            {
                tabPage.Image = SkeletonsResources.Scope_16x16;
            }
        }

        #endregion

        #region constructor

        /// <summary>
        /// Chains to the parameterless constructor first, so all event wiring and the plugin load
        /// already happen before the extern elements are stored.
        /// </summary>
        public TabbedSkeleton(IExternDisplayElements externDisplayElements, IExternScalarTableElements externScalarTableElements)
            : this()
        {
            SetExternElements(externDisplayElements, externScalarTableElements);
        }

        /// <summary>
        /// Only stores the references; controls created earlier keep the elements they were given.
        /// </summary>
        public void SetExternElements(IExternDisplayElements externDisplayElements, IExternScalarTableElements externScalarTableElements)
        {
            this._externDisplayElements = externDisplayElements;
            this._externScalarTableElements = externScalarTableElements;
        }

        /// <summary>
        /// Lets the host apply its common display settings through the GlobalSettings hook; does
        /// nothing while the hook is null.
        /// </summary>
        protected void SetGlobalSettings(WaveformDisplay display)
        {
            if (GlobalSettings != null)
            {
                GlobalSettings(display);
            }
        }

        #endregion

        #region addin

        /// <summary>
        /// Hidden from the designer's property grid; it returns the core created in the
        /// constructor.
        /// </summary>
        [Browsable(false)]
        public MefCore MefCore
        {
            get
            {
                return _mefCore;
            }
        }

        /// <summary>
        /// Set by the constructor to the asynchronous plugin load and nulled by IntegratePlugins
        /// once it has been awaited; external code may assign another task for IntegratePlugins to
        /// wait on.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Task TaskLoadingPlugins { get; set; }

        /// <summary>
        /// A plain get/set wrapper over _externDisplayElements; changing it affects only controls
        /// created afterwards.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IExternDisplayElements ExternDisplayElements
        {
            get { return _externDisplayElements; }
            set
            {
                _externDisplayElements = value;
            }
        }

        /// <summary>
        /// Wrapper over _externScalarTableElements with the same rule: only later creations see a
        /// new value.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IExternScalarTableElements ExternScalarTableElements
        {
            get { return _externScalarTableElements; }
            set
            {
                _externScalarTableElements = value;
            }
        }

        /// <summary>
        /// Initializes the control with the handle
        /// to the application.
        /// </summary>
        /// <param name="appHandle"></param>
        public void Initialize(ISaveLoadApplication appHandle)
        {
            // This handle is what lets EnablePluginRibbonTab and SetActivePage reach the
            // application; both skip their work while it is unset.
            _appHandle = appHandle;
        }

        /// <summary>
        /// Executes the Initialize method for all
        /// loaded plugins.
        /// </summary>        
        public void InitializeLoadedPlugins()
        {
            // Without a core there is nothing to initialize, and the finally block below is
            // skipped as well, because it belongs to the try that follows.
            if (_mefCore == null)
                return;

            // The outer try catches failures in the loop as a whole, such as enumerating the
            // control list or removing add-ins, and traces them.
            try
            {
                // With a null control list, no plugin is loaded or removed, but the finally block
                // still updates the ribbon tab and the formula paths.
                if (_mefCore.ControlList != null)
                {
                    _mefCore.Tracer.Trace(System.Diagnostics.TraceEventType.Information, "Initialize loaded plugins...");

                    // Unsupported plugins are collected here and removed only after the loop, so
                    // _mefCore.ControlList is not changed while it is being enumerated.
                    List<System.Lazy<IAddIn, IAddInMetaData>> controlRemoveList = new List<System.Lazy<IAddIn, IAddInMetaData>>();

                    foreach (System.Lazy<IAddIn, IAddInMetaData> control in _mefCore.ControlList)
                    {
                        // Keeps a placeholder name so the error trace can still name the plugin if
                        // reading Value itself throws.
                        string typeName = "NoClassName";
                        try
                        {
                            // Reading control.Value creates the plugin instance, since these are
                            // Lazy entries.
                            typeName = (control.Value != null) ? control.Value.GetType().FullName : "NoClassName";
                            _mefCore.Tracer.Trace(System.Diagnostics.TraceEventType.Information, "Try to load '" + typeName + "'");
                            IAddInMetaData metaData = control.Metadata;
                            // The host product name and file version come from the entry assembly
                            // and are compared against each plugin's metadata.
                            AssemblyReader assemblyReader = AssemblyReader.FromEntryAssembly();
                            if (metaData != null)
                            {
                                _mefCore.Tracer.Trace(System.Diagnostics.TraceEventType.Information, "MetaData information for '" + typeName + "' => " + "Name: " + metaData.Name + ", ProductNames: " + metaData.ProductName + ", Min Version: " + metaData.MinVersion + ", Max Version: " + metaData.MaxVersion);
                                // ProductName may list several products separated by commas; for
                                // example, "Alpha, Beta" yields "Alpha" and " Beta", and the Trim
                                // below makes the second match "beta" in any letter case.
                                string[] productNames = metaData.ProductName.Split(',');
                                bool isSupported = false;
                                foreach (string productName in productNames)
                                {
                                    string pn = productName.Trim();
                                    // The first product name that matches decides the plugin's
                                    // fate, and every path inside this block ends the loop with
                                    // break.
                                    if (assemblyReader.ProductName.Equals(pn, StringComparison.OrdinalIgnoreCase))
                                    {
                                        isSupported = true;

                                        // An unparsable or empty version string leaves the Version
                                        // null, and a null bound is not checked, so a plugin with
                                        // no MinVersion accepts any older host.
                                        Version minVersion;
                                        Version.TryParse(metaData.MinVersion, out minVersion);
                                        Version maxVersion;
                                        Version.TryParse(metaData.MaxVersion, out maxVersion);
                                        Version currentVersion = assemblyReader.AssemblyFileVersion;
                                        // Example: with MinVersion "2.0" and a host at 1.9, the
                                        // plugin is queued for removal and never loaded.
                                        if (minVersion != null && currentVersion < minVersion)
                                        {
                                            controlRemoveList.Add(control);
                                            break;
                                        }
                                        // Example: with MaxVersion "3.0" and a host at 3.1,
                                        // maxVersion < currentVersion holds and the plugin is
                                        // removed.
                                        if (maxVersion != null && maxVersion < currentVersion)
                                        {
                                            controlRemoveList.Add(control);
                                            break;
                                        }

                                        _mefCore.Tracer.Trace(System.Diagnostics.TraceEventType.Information, "Load AddIn '" + typeName + "'");
                                        // Only a plugin whose product matches and whose version is
                                        // in range is loaded.
                                        control.Value.LoadAddIn();
                                        break;
                                    }
                                }

                                // Reached only when no listed product matches the host; plugins
                                // removed for their version were already added and are not added
                                // twice.
                                if (!isSupported)
                                {
                                    controlRemoveList.Add(control);
                                }
                            }
                            else
                            {
                                // A plugin without metadata is neither loaded nor removed; it
                                // stays in the control list untouched.
                                _mefCore.Tracer.Trace(System.Diagnostics.TraceEventType.Information, "No MetaData for '" + typeName + "'");
                            }
                        }
                        catch (Exception ex)
                        {
                            // A throwing plugin is only traced: it is not added to the removal
                            // list, so it stays in the control list.
                            _mefCore.Tracer.Trace(System.Diagnostics.TraceEventType.Error, "Error initializing plugin '" + typeName + "': " + ex.Message + "," + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                        }
                    }

                    // Removes all plugins that failed the product or version checks in one call.
                    _mefCore.RemoveAddIn(controlRemoveList);
                }

            }
            catch (Exception ex)
            {
                // Tracing uses the core's tracer, so errors here never reach the caller.
                _mefCore.Tracer.Trace(System.Diagnostics.TraceEventType.Error, "Error during initializing plugins: " + ex.Message + "," + Environment.NewLine + "StackTrace: " + ex.StackTrace);
            }
            finally
            {
                // Check if we need to show or not the menu entry of the plugin tab
                EnablePluginRibbonTab();

                // Add the plugin path for the formula editor formulas
                Solrilor.FormulaEditor.PluginFormelMethods.AddRange(_mefCore.PluginPaths);

                // Runs after the plugin paths have been added to PluginFormelMethods, so external
                // formulas supplied by plugins are included.
                FormulaEditorManager.TraceMath.LoadAllExternalFormulas();
            }
        }

        /// <summary>
        /// Shows the plugin ribbon tab only when at least one of its panels has items; for example,
        /// two panels with 0 and 3 items make it visible.
        /// </summary>
        private void EnablePluginRibbonTab()
        {
            if (_appHandle == null)
                return;

            RibbonTab tab = _appHandle.PluginTab;
            bool enablePlugin = false;
            foreach (RibbonPanel panel in tab.Panels)
            {
                // The OR accumulation means a single non-empty panel is enough; with no panels at
                // all, the tab stays hidden.
                enablePlugin |= (panel.Items.Count > 0);
            }

            tab.Visible = enablePlugin;
        }
        #endregion

        #region pages

        /// <summary>
        /// Virtual so that derived skeletons can supply their own manager; the base version only
        /// stores what it is given and never creates one.
        /// </summary>
        [Browsable(false)]
        public virtual DockingManager DockingManager
        {
            get
            {
                return _dockingManager;
            }
            set
            {
                _dockingManager = value;
            }
        }

        /// <summary>
        /// Returns the live list, so callers see additions and removals made as displays are
        /// integrated and disposed.
        /// </summary>
        [Browsable(false)]
        public List<WaveformDisplayHDFInfos> WfmHDFInfoList
        {
            get
            {
                return _wfmHDFInfoList;
            }
        }

        /// <summary>
        /// Returns the control of the inner tab that is active within the active outer page, or
        /// null at any missing level; unlike GetActiveWaveformDisplay, it does not require the page
        /// to be selected.
        /// </summary>
        [Browsable(false)]
        public Control ActivePageControl
        {
            get
            {
                TabPage page = this.ActiveTabPage;
                if (page == null)
                    return null;

                DisplayPageTabbedGroups group = page.Control as DisplayPageTabbedGroups;
                if (group == null)
                    return null;

                TabPage innerPage = group.ActiveTabPage;
                if (innerPage != null)
                    return innerPage.Control;
                else
                    return null;
            }
        }

        /// <summary>
        /// Raised at the end of IntegrateNewWaveformDisplay, which covers new displays, scope
        /// displays and restored displays.
        /// </summary>
        public event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayCreated;

        /// <summary>
        /// The event args wrap the affected display; nothing happens without subscribers.
        /// </summary>
        private void RaiseWfmDisplayCreatedEvent(WaveformDisplay wfmDisplay)
        {
            if (this.WfmDisplayCreated != null)
                this.WfmDisplayCreated(this, new WfmDisplayChangedEventArgs(wfmDisplay));
        }

        public event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayRenamed;

        /// <summary>
        /// EditTitle raises this even when the renamed control is neither a display nor a scope,
        /// and then the args carry a null display.
        /// </summary>
        private void RaiseWfmDisplayRenamedEvent(WaveformDisplay wfmDisplay)
        {
            if (this.WfmDisplayRenamed != null)
                this.WfmDisplayRenamed(this, new WfmDisplayChangedEventArgs(wfmDisplay));
        }

        public event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayDeleted;

        /// <summary>
        /// Raised from WaveformDisplay_OnDisposed before that handler detaches the display's
        /// events.
        /// </summary>
        private void RaiseWfmDisplayDeletedEvent(WaveformDisplay wfmDisplay)
        {
            if (this.WfmDisplayDeleted != null)
                this.WfmDisplayDeleted(this, new WfmDisplayChangedEventArgs(wfmDisplay));
        }

        /// <summary>
        /// Finds a current name which hasn't yet been chosen
        /// on pages with DisplayPageTabbedGroups as control.
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public string GetNewPageName(string prefix)
        {
            // Only outer page titles are compared; for prefix "Page " with "Page 1" and "Page 2"
            // present, the loop tries 1, then 2, then returns "Page 3".
            int iterationCounter = 1;
            while (true)
            {
                string title = prefix + iterationCounter.ToString();
                bool nameExists = false;
                // Any match increments the counter and restarts the scan from the first page,
                // since the foreach is restarted by the while loop.
                foreach (TabPage page in this.GetTabPages())
                {
                    if (page.Title == title)
                    {
                        iterationCounter++;
                        nameExists = true;
                        break;
                    }
                }

                if (!nameExists)
                    return title;
            }
        }

        /// <summary>
        /// Finds a current name which hasn't yet been chosen.
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public override string GetNewTabPageName(String prefix)
        {
            // Checks inner tab titles through GetTabPageByName, which compares exactly; "Spectrum
            // 1" taken but "Spectrum 2" free gives "Spectrum 2". The prefix is used as given, so
            // callers add the trailing space.
            int iterationCounter = 1;
            while (true)
            {
                string title = prefix + iterationCounter.ToString();
                TabPage page = this.GetTabPageByName(title);
                if (page == null)
                {
                    return title;
                }

                iterationCounter++;
            }
        }

        /// <summary>
        /// Returns the tabPage of the group which contains the title.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public TabPage GetTabPageWhichStartsByName(string name)
        {
            // Returns the first inner tab whose title starts with the name, using the
            // culture-sensitive string.StartsWith overload; GetNewTabPageFormulaFileName uses it
            // so that "Formula 1.for (Main)" also counts as taken.
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage inner in groups.GetTabPages())
                    {
                        if (inner.Title.StartsWith(name))
                            return inner;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Exact, case-sensitive match on inner tab titles; the first match in outer-page order
        /// wins, so a duplicate title on a later page is never found.
        /// </summary>
        public TabPage GetTabPageByName(string name)
        {
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage inner in groups.GetTabPages())
                    {
                        if (inner.Title == name)
                            return inner;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Lazily yields inner tabs holding a WaveformDisplay or a Scope; a scope is judged by its
        /// Display's mode, and without withSlaves only Time-mode displays are yielded.
        /// </summary>
        public IEnumerable<TabPage> GetAllWaveformDisplayTabPages(bool withSlaves)
        {
            TabPage page = null;
            DisplayPageTabbedGroups groups = null;

            foreach (TabPage page1 in this.GetTabPages())
            {
                page = page1;
                groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage innerPage in groups.GetTabPages())
                    {
                        WaveformDisplay display = innerPage.Control as WaveformDisplay;
                        // A scope is represented by its embedded display, so later checks treat
                        // scopes and plain displays alike.
                        Scope.Scope scope = innerPage.Control as Scope.Scope;
                        if (scope != null)
                            display = scope.Display;
                        if (display != null)
                            if (withSlaves || display.Mode == WaveformDisplay.WfmSlaveMode.Time)
                                yield return innerPage;
                    }
                }
            }
        }

        /// <summary>
        /// Colours of the Time-mode displays, scopes included; being lazy, it reads them at the
        /// moment the color generator enumerates the sequence.
        /// </summary>
        private IEnumerable<Color> ExistingWaveformDisplayColors()
        {
            foreach (WaveformDisplay display in GetAllWaveformDisplays(false))
            {
                yield return display.DistinctiveColor;
            }
        }

        /// <summary>
        /// Every display, whether new, restored or inside a scope, must pass through here once: it
        /// gets a colour, font and tooltip, is hooked to this skeleton's events, is recorded in
        /// WfmHDFInfoList, and is announced through WfmDisplayCreated.
        /// </summary>
        public void IntegrateNewWaveformDisplay(WaveformDisplay waveformDisplay)
        {
            IEnumerable<Color> displayColors = ExistingWaveformDisplayColors();
            // Callers add the tab page before calling here, so a Time-mode display being
            // integrated is itself part of the enumerated colours, with whatever colour it carried
            // before this assignment.
            Color nextColor = ColorGenerator.GetNewContrastingColor(displayColors, Color.Black);
            waveformDisplay.DistinctiveColor = nextColor;

            // Font and tooltip come from the skeleton; the tooltip is null while the WfmTooltip
            // hook is unset.
            waveformDisplay.Font = this.Font;
            waveformDisplay.ToolTip = this.GetWfmTooltip();

            // These subscriptions are mirrored one for one in WaveformDisplay_OnDisposed; a
            // handler added here must also be removed there.
            waveformDisplay.SetTitle += WaveformDisplay_OnSetTitle;
            waveformDisplay.CursorValueChanged += WaveformDisplay_CursorValueChanged;
            waveformDisplay.AddRecLogEvent += WaveformDisplay_OnAddRecLogEvent;
            waveformDisplay.EditRecLogEvent += waveformDisplay_EditRecLogEvent;
            waveformDisplay.RemoveRecLogEvent += waveformDisplay_RemoveRecLogEvent;
            waveformDisplay.SaveCurrentWaveforms += waveformDisplay_SaveCurrentWaveforms;
            waveformDisplay.Disposed += WaveformDisplay_OnDisposed;

            // The entry is matched back to the display by Equals when the display is disposed.
            WaveformDisplayHDFInfos wfmInfo = new WaveformDisplayHDFInfos(waveformDisplay);
            WfmHDFInfoList.Add(wfmInfo);

            // Raised last, so subscribers see a fully wired display that is already in
            // WfmHDFInfoList.
            RaiseWfmDisplayCreatedEvent(waveformDisplay);
        }

        /// <summary>
        /// Asks the host for a tooltip through WfmTooltip; each call invokes the hook again, so the
        /// host decides whether displays share one instance.
        /// </summary>
        protected ToolTip GetWfmTooltip()
        {
            if (this.WfmTooltip != null)
            {
                return WfmTooltip();
            }

            return null;
        }

        /// <summary>
        /// Reverses IntegrateNewWaveformDisplay for a display that is being disposed.
        /// </summary>
        private void WaveformDisplay_OnDisposed(object sender, EventArgs e)
        {
            WaveformDisplay wfd = sender as WaveformDisplay;

            // Equals with the display as argument finds the entry that was created for exactly
            // this display.
            WaveformDisplayHDFInfos info = this.WfmHDFInfoList.Find(delegate(WaveformDisplayHDFInfos item) { return item.Display.Equals(wfd); });
            if (info != null)
                WfmHDFInfoList.Remove(info);

            // Listeners are told before the handlers are detached, while the display reference is
            // still valid.
            RaiseWfmDisplayDeletedEvent(wfd);

            // Detaching every handler, including Disposed itself, releases this skeleton's hold on
            // the display.
            wfd.SetTitle -= WaveformDisplay_OnSetTitle;
            wfd.CursorValueChanged -= WaveformDisplay_CursorValueChanged;
            wfd.AddRecLogEvent -= WaveformDisplay_OnAddRecLogEvent;
            wfd.EditRecLogEvent -= waveformDisplay_EditRecLogEvent;
            wfd.RemoveRecLogEvent -= waveformDisplay_RemoveRecLogEvent;
            wfd.SaveCurrentWaveforms -= waveformDisplay_SaveCurrentWaveforms;
            wfd.Disposed -= WaveformDisplay_OnDisposed;
        }

        /// <summary>
        /// A display's own set-title request reuses the inner-tab rename dialog, which works on the
        /// active inner tab.
        /// </summary>
        private void WaveformDisplay_OnSetTitle(object sender, EventArgs e)
        {
            this.EditTitle();
        }

        /// <summary>
        /// Renames a formula file through RenameDialog; the result kind decides whether only the
        /// provisional zip name changes or the editor reloads from the new location.
        /// </summary>
        public void RenameFormula(SingleFormelEditor editor)
        {
            if (editor == null)
                return;

            string oldFullname = editor.FullFilepath;
            // A formula that has not been saved yet is addressed as the experiment set path
            // combined with its zip entry name, so the dialog can offer a location inside the
            // container.
            if (editor.IsProvisionalZipFile)
                oldFullname = Path.Combine(ExperimentHandle.ExperimentSetFilepath, editor.ZipFullname);

            RenameResult result;
            // Returns the chosen location as a string, and reports through the out result how it
            // was chosen.
            string url = RenameDialog.Rename(this, oldFullname, false, null, out result);
            // For a zip result, only the folder part extracted from the url becomes the editor's
            // new provisional name, and no file is loaded.
            if (result == RenameResult.Zip)
            {
                string zipFilepath;
                string zipFolder;
                if (ZipHelper.ExtractZipPathFromString(url, out zipFilepath, out zipFolder))
                {
                    editor.SetProvisionalZipFullname(zipFolder);
                }
            }
            else if(result == RenameResult.Dialog)
            {
                // After a dialog result, the editor reloads from the url only when its current
                // path is not a zip path; a zip-backed editor is left as it is.
                string zipFilepath;
                string zipFolder;
                if(!ZipHelper.ExtractZipPathFromString(editor.FullFilepath, out zipFilepath, out zipFolder))
                    editor.LoadFormula(url);
            }
        }

        /// <summary>
        /// Renames the active inner tab; formula editors are handed to RenameFormula instead, so
        /// their tab title keeps following their file name.
        /// </summary>
        public void EditTitle()
        {
            TabPage activePage = this.ActiveTabPage;
            if (activePage == null)
                return;

            DisplayPageTabbedGroups pages = activePage.Control as DisplayPageTabbedGroups;
            if (pages == null)
                return;

            TabPage innerActivePage = pages.ActiveTabPage;
            if (innerActivePage == null)
                return;

            // Formula editors never reach the text dialog.
            if (innerActivePage.Control is SingleFormelEditor)
            {
                RenameFormula((SingleFormelEditor)innerActivePage.Control);
                return;
            }

            // The dialog reopens with the last entered text until the user enters a name that is
            // unique within the page or cancels.
            string title = innerActivePage.Title;
            while (true)
            {
                QueryTextDialog dlg = new QueryTextDialog();
                dlg.TextString = title;
                dlg.StartPosition = FormStartPosition.CenterParent;
                DialogResult result = dlg.ShowDialog(this);
                if (result == DialogResult.Cancel)
                    return;

                title = dlg.TextString;
                // Uniqueness is checked only within the active outer page, ignoring the tab being
                // renamed; identical names on other pages are allowed.
                if (pages.IsTabPageNameUnique(title, innerActivePage))
                    break;

                // The warning is shown for each non-unique attempt before the loop shows the text
                // dialog again; its result is not used.
                var askResult = Win32Dialogs.MsgBox.Show(SkeletonsResources.ThisNameIsNotUniqueForSomeApplicationsItIsBetterToGiveDifferentNamesToEachWaveformPanelDoYouWantToContinueAndUseThisDuplicateName, SkeletonsResources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
     
            // Cancelling at any round returns before this line, so the title changes only after a
            // unique name has been accepted.
            innerActivePage.Title = title;

            // For a scope, the embedded display is the one reported as renamed.
            WaveformDisplay wfd = innerActivePage.Control as WaveformDisplay;
            if (wfd == null)
            {
                Scope.Scope scope = innerActivePage.Control as Scope.Scope;
                if (scope != null)
                    wfd = scope.Display;
            }
            this.RaiseWfmDisplayRenamedEvent(wfd);
        }

        /// <summary>
        /// Renames the active outer page; unlike EditTitle, it neither checks uniqueness nor loops.
        /// </summary>
        public void EditPageTitle()
        {
            TabPage activePage = this.ActiveTabPage;
            if (activePage == null)
                return;

            string title = activePage.Title;

            // The dialog label is replaced with the page-specific prompt.
            QueryTextDialog dlg = new QueryTextDialog();
            dlg.label1.Text = SkeletonsResources.PleaseEnterANewTitleForTheDisplayPage;
            dlg.TextString = title;
            // Shown without an owner, unlike EditTitle, which passes this as the owner.
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.Cancel)
                return;

            title = dlg.TextString;
            activePage.Title = title;
        }

        /// <summary>
        /// Adds a scope as a new inner tab of the active page, creating a first page if none
        /// exists.
        /// </summary>
        public void AddNewScopeDisplay()
        {
            // After this, an active page exists unless the Presentation limit stopped
            // AddNewDisplayPage.
            AddPageIfNoneExisting();

            TabPage page = this.ActiveTabPage;
            DisplayPageTabbedGroups group = page.Control as DisplayPageTabbedGroups;
            if (group == null)
                return;

            // Presentation builds allow at most one scope; any scope in any page blocks another.
            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
            {
                int numberOfScopes = this.GetAllScopeDisplays().Count;
                if (numberOfScopes >= 1)
                {
                    return;
                }
            }

            // Always true here, so scope titles are numbered ("Scope 1", "Scope 2", …) through
            // GetNewTabPageName.
            bool countUpNumber = true;

            string title = string.Format("{0} ", SkeletonsResources.Scope);

            string tabPageTitle = (countUpNumber) ? GetNewTabPageName(title) : title;

            Drawing drawing = new Drawing();
            // The scope gets a fresh Drawing and the skeleton's extern display elements.
            Scope.Scope scope = new Scope.Scope(drawing, this.ExternDisplayElements);
            group.AddTabPage(scope, tabPageTitle);
            TabPage newTabPage = group.ActiveTabPage;

            // Only the embedded display is integrated, giving the scope a colour, handlers and an
            // HDF entry.
            this.IntegrateNewWaveformDisplay(scope.Display);
            this.SetGlobalSettings(scope.Display);
        }

        /// <summary>
        /// Returns the unique name of the new page, or null when the page could not be created;
        /// with NewWaveformPanel set, a Time display is added as well.
        /// </summary>
        public string AddNewDisplayPage(bool NewWaveformPanel, string title)
        {
            string dummy = "";
            // Despite its name, dummy receives the new page's UniqueName through the out
            // parameter.
            AddNewDisplayPage(title, out dummy);

            // Null here means the Presentation limit blocked the page, and the optional panel is
            // then not added either.
            if (string.IsNullOrEmpty(dummy))
                return null;

            // AddNewWaveformPanel targets whatever page is active after the new page was added.
            if (NewWaveformPanel)
            {
                AddNewWaveformPanel();
            }

            return dummy;
        }

        /// <summary>
        /// Creates an outer page holding a fresh DisplayPageTabbedGroups and wires its events; in
        /// Presentation builds, it returns null and sets the out name to null once any page exists.
        /// </summary>
        public DisplayPageTabbedGroups AddNewDisplayPage(string title, out string UniqueNamePage)
        {
            // The numbered default title, for example "Page 2", is computed even when a title is
            // passed, but it is used only when the title is null or empty.
            string newTitle = this.GetNewPageName(SkeletonsResources.PageTabTitle + " ");
            DisplayPageTabbedGroups groups = new DisplayPageTabbedGroups(ExternDisplayElements, ExternScalarTableElements);
            // The groups object is already constructed when the Presentation limit returns null;
            // it is then simply not added.
            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
            {
                if (GetTabPages().Count >= 1)
                {
                    UniqueNamePage = null;
                    return null;
                }
            }
            // A caller-supplied title is used as given, without numbering or uniqueness checks.
            if (!string.IsNullOrEmpty(title))
            {
                UniqueNamePage = AddTabPage(groups, title).UniqueName;
            }
            else
            {
                UniqueNamePage = AddTabPage(groups, newTitle).UniqueName;
            }

            this.IntegrateNewPage(groups);
            return groups;
        }

        /// <summary>
        /// Like AddNewDisplayPage, but the title is always numbered and no unique name is returned.
        /// </summary>
        public DisplayPageTabbedGroups AddNewPage(string title)
        {
            // GetNewTabPageName checks inner tab titles, so "Formula" becomes "Formula 1" unless
            // an inner tab already uses that name.
            title = GetNewTabPageName(title + " ");
            DisplayPageTabbedGroups groups = new DisplayPageTabbedGroups(ExternDisplayElements, ExternScalarTableElements);
            // Presentation builds allow a single outer page.
            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
            {
                if (GetTabPages().Count >= 1)
                {
                    return null;
                }
            }
            // The numbered title is never null, so the page is always added at this point.
            if (title != null)
            {
                AddTabPage(groups, title);
            }

            // Wires page change, click, close, context menu, double-click and disposal events of
            // the new groups.
            this.IntegrateNewPage(groups);
            return groups;
        }

        /// <summary>
        /// Adds the control to the currently active outer page.
        /// </summary>
        public void AddNewTabPage(string title, Control control, bool iterateNr)
        {
            AddNewTabPage(this.ActiveTabPage, title, control, iterateNr);
        }

        /// <summary>
        /// Does nothing when the page is null or does not hold a DisplayPageTabbedGroups.
        /// </summary>
        public void AddNewTabPage(TabPage tabPage, string title, Control control, bool iterateNr)
        {
            if (tabPage != null)
            {
                DisplayPageTabbedGroups groups = tabPage.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return;

                // With iterateNr, the title is numbered through GetNewTabPageName exactly as
                // passed, so the caller supplies any trailing space.
                string titleToUse = (iterateNr) ? GetNewTabPageName(title) : title;
                groups.AddTabPage(control, titleToUse);
            }
        }

        /// <summary>
        /// Every DisplayPageTabbedGroups that becomes an outer page's control must be passed here,
        /// so its inner-tab events reach this skeleton's handlers and hooks.
        /// </summary>
        public void IntegrateNewPage(DisplayPageTabbedGroups groups)
        {
            groups.PageChanged += new PageChangeHandler(Groups_OnPageChanged);
            groups.PageClicked += new PageChangeHandler(Groups_OnPageClicked);
            groups.PageCloseRequest += new PageCloseRequestHandler(Groups_OnPageCloseRequest);
            groups.PageContextMenu += new PageContextMenuHandler(Groups_OnPageContextMenu);
            groups.PageDoubleClick += Groups_PageDoubleClick;
            // Disposal triggers DeregisterEvents, which removes all of these subscriptions again.
            groups.Disposed += this.groups_Disposed;
        }

        /// <summary>
        /// The sender is the groups object being disposed.
        /// </summary>
        private void groups_Disposed(object sender, EventArgs e)
        {
            DeregisterEvents(sender as DisplayPageTabbedGroups);
        }

        /// <summary>
        /// Mirrors IntegrateNewPage one for one; removing new delegate instances works because
        /// delegates with the same target and method compare equal.
        /// </summary>
        private void DeregisterEvents(DisplayPageTabbedGroups groups)
        {
            groups.PageChanged -= new PageChangeHandler(Groups_OnPageChanged);
            groups.PageClicked -= new PageChangeHandler(Groups_OnPageClicked);
            groups.PageCloseRequest -= new PageCloseRequestHandler(Groups_OnPageCloseRequest);
            groups.PageContextMenu -= new PageContextMenuHandler(Groups_OnPageContextMenu);
            groups.PageDoubleClick -= Groups_PageDoubleClick;
            groups.Disposed -= this.groups_Disposed;
        }

        /// <summary>
        /// With page true, lays out every selected inner control of the active page on one
        /// documentation paper; with page false, it places only the active inner control on a new
        /// paper.
        /// </summary>
        private void CreateDocumentationPage(bool page)
        {
            if (page)
            {
                TabPage tabPage = this.ActiveTabPage;
                if (tabPage == null)
                    return;

                Control control = tabPage.Control;
                // Only outer pages that hold tab groups can be laid out.
                if (control is DisplayPageTabbedGroups)
                {
                    DesignPageDescription desc = new DesignPageDescription();

                    DisplayPageTabbedGroups groups = (DisplayPageTabbedGroups)control;
                    // The layout walk starts at the root sequence of the active page's groups.
                    TabGroupSequence sequence = groups.RootSequence;

                    // This value is set in the designer by default
                    RectangleF bounds = new Rectangle(0, 0, 975, 628);
                    List<PosClass> posList = new List<PosClass>();
                    // Fills posList with one pixel rectangle per leaf that has a selected page,
                    // relative to the 975 by 628 area.
                    CreatePositionList(sequence, ref bounds, posList, LayoutDirection.Horizontal);

                    foreach (PosClass posClass in posList)
                    {
                        // Each pixel coordinate goes through GraphicsHelper.PixeltoMM with a fixed
                        // 96 as the first argument before it becomes a paper position.
                        float xPos = GraphicsHelper.PixeltoMM(96, posClass.XPos);
                        float yPos = GraphicsHelper.PixeltoMM(96, posClass.YPos);
                        float width = GraphicsHelper.PixeltoMM(96, posClass.Width);
                        float height = GraphicsHelper.PixeltoMM(96, posClass.Height);
                        // Controls without a description, such as video players or formula
                        // editors, yield null and are left off the paper.
                        ResizableDescription rdesc = this.GetResizableDescription(posClass.Control, xPos, yPos, width, height);
                        if (rdesc != null)
                            desc.ResizableItems.Add(rdesc);
                    }

                    // The paper goes into a freshly added outer page rather than the page being
                    // documented.
                    this.AddNewDisplayPage(false, null);

                    // Null in Presentation builds or when no active page holds groups, in which
                    // case the gathered layout is dropped.
                    DesignDocumentation doc = AddNewDocumentationPaper();
                    if (doc == null)
                        return;
                    // Exactly one paper page is requested, and the whole layout is applied to its
                    // first paper control.
                    doc.PaperView.NrOfPages = 1;
                    PaperView view = doc.PaperView;
                    PaperControl control1 = view.PaperControls[0];
                    UnitRectangle r = control1.GetPaperMarginSize();

                    // The description built from posList is applied to the content panel of that
                    // paper control.
                    control1.ContentPanel.SetPageDescription(desc);
                }
            }
            else
            {
                TabPage tabPage = this.ActiveTabPage;
                if (tabPage == null)
                    return;

                DisplayPageTabbedGroups groups = tabPage.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return;

                // Without an active inner tab, there is nothing to document.
                TabPage innerPage = groups.ActiveTabPage;
                if (innerPage == null)
                    return;

                Control control = innerPage.Control;

                // In this branch, the paper is added to the currently active page, next to the
                // documented control.
                DesignDocumentation doc = AddNewDocumentationPaper();
                if (doc == null)
                    return;
                DesignPageDescription page1 = new DesignPageDescription();

                float xPos;
                float yPos;
                float width1;
                float height;
                // FitToPage returns the position and size that fill the first paper page, and the
                // single element is placed with them.
                doc.PaperView.PaperControls[0].FitToPage(out xPos, out yPos, out width1, out height);
                ResizableDescription rdesc = this.GetResizableDescription(control, xPos, yPos, width1, height);
                if (rdesc != null)
                    page1.ResizableItems.Add(rdesc);

                // The one-element description is loaded as the paper's only page.
                doc.LoadOnePage(page1);
            }
        }

        /// <summary>
        /// Builds a paper element at the given position for displays, A and B scalar tables and
        /// harmonics tables, embedding each control's own page description; any other control type
        /// gives null.
        /// </summary>
        private ResizableDescription GetResizableDescription(Control control, float xPos, float yPos, float width, float height)
        {
            ResizableDescription rdesc = new ResizableDescription(xPos, yPos, width, height);
            if (control is WaveformDisplay)
            {
                WaveformDisplay wfd = (WaveformDisplay)control;

                rdesc.ViewInfo = new ElementViewInfo();
                rdesc.ViewInfo.Description = wfd.GetPageDescription();
            }
            else if (control is ScalarFunctionTable_A)
            {
                ScalarFunctionTable_A table = (ScalarFunctionTable_A)control;

                rdesc.ViewInfo = new ElementViewInfo();
                rdesc.ViewInfo.Description = table.GetPageDescription();
            }
            else if (control is ScalarFunctionTable_B)
            {
                ScalarFunctionTable_B table = (ScalarFunctionTable_B)control;

                rdesc.ViewInfo = new ElementViewInfo();
                rdesc.ViewInfo.Description = table.GetPageDescription();
            }
            else if (control is HarmonicsTable)
            {
                HarmonicsTable table = (HarmonicsTable)control;

                rdesc.ViewInfo = new ElementViewInfo();
                rdesc.ViewInfo.Description = table.GetPageDescription();
            }
            else
            {
                // A null result tells both callers in CreateDocumentationPage to skip the control.
                rdesc = null;
            }

            return rdesc;
        }

        /// <summary>
        /// One entry of the layout list: a rectangle truncated to whole pixels, plus the control
        /// shown in that leaf.
        /// </summary>
        internal class PosClass
        {
            public int XPos;
            public int YPos;
            public int Width;
            public int Height;
            public Control Control;

            public PosClass(int xPos, int yPos, int width, int height, Control control)
            {
                this.XPos = xPos;
                this.YPos = yPos;
                this.Width = width;
                this.Height = height;
                this.Control = control;
            }
        }

        /// <summary>
        /// This method creates a matrix of rectangles, which lie next to each other so that
        /// they produce a two or multidimensional matrix.
        /// The rectangles are created in the paper coordinates. 
        /// Be sure to set the paper coordinates right before calling this method.
        /// </summary>
        /// <param name="groupBase"></param>
        /// <param name="bounds"></param>
        /// <param name="list"></param>
        /// <param name="layoutDirection"></param>
        private void CreatePositionList(TabGroupBase groupBase, ref RectangleF bounds, List<PosClass> list, LayoutDirection layoutDirection = LayoutDirection.Horizontal)
        {
            // A sequence splits its area among its children; a leaf emits a rectangle for its
            // selected page.
            if (groupBase.IsSequence)
            {
                TabGroupSequence sequence = (TabGroupSequence)groupBase;

                // Children are laid out along the sequence's own direction, so a leaf's direction
                // is always its parent's.
                layoutDirection = sequence.Direction;
                // newBounds carries forward between children because each leaf advances its X or
                // Y, which places the next child right after the previous one.
                RectangleF newBounds = bounds;
                for (int i = 0; i < sequence.Children.Count; i++)
                {
                    // In a horizontal sequence, each child keeps the full width, and its height is
                    // scaled by the sequence's Space percentage; leaf widths are then cut from
                    // that full width.
                    if (sequence.Direction == LayoutDirection.Horizontal)
                        newBounds = new RectangleF(newBounds.X, newBounds.Y, bounds.Width, bounds.Height * (float)sequence.Space / 100);
                    else
                        newBounds = new RectangleF(newBounds.X, newBounds.Y, bounds.Width * (float)sequence.Space / 100, bounds.Height);

                    TabGroupBase temp = sequence.Children[i];
                    // Example: 975 by 628 with Space 100 and two leaves of Space 50. The first
                    // leaf gets x 0 and width 487, and newBounds becomes x 487.5; the second leaf
                    // gets x 487 and width 487.
                    CreatePositionList(temp, ref newBounds, list, layoutDirection);
                }


                // Afterwards the caller's bounds are shifted by this sequence's extent: with
                // height 628 and Space 100, the caller's Y moves from 0 to 628.
                if (sequence.Direction == LayoutDirection.Horizontal)
                {
                    float height = bounds.Height * (float)sequence.Space / 100;
                    bounds = new RectangleF(bounds.X, bounds.Y + height, bounds.Width, bounds.Height);
                }
                else
                {
                    float width = bounds.Width * (float)sequence.Space / 100;
                    bounds = new RectangleF(bounds.X + width, bounds.Y, bounds.Width, bounds.Height);
                }
            }
            else
            {
                // Only the selected page of a leaf is documented; a leaf with no selected page
                // adds no entry and does not advance bounds.
                TabGroupLeaf leaf = (TabGroupLeaf)groupBase;
                TabPage test = null;
                // If several pages report Selected, the first one in the leaf's order wins.
                foreach (TabPage page in leaf.TabPages)
                {
                    if (page.Selected)
                    {
                        test = page;
                        break;
                    }
                }

                if (test != null)
                {
                    // The leaf's Space is treated as a percentage of the current bounds.
                    float xFactor = (float)leaf.Space;
                    if (layoutDirection == LayoutDirection.Horizontal)
                    {
                        // Horizontally, a leaf with Space 40 in a 975-wide area takes width 390,
                        // and the remaining bounds start at x + 390 with width 585.
                        float width = bounds.Width * xFactor / 100;

                        PosClass posClass3 = new PosClass((int)bounds.X, (int)bounds.Y, (int)width, (int)bounds.Height, test.Control);
                        list.Add(posClass3);
                        // Shrinking the width keeps later leaves inside what is left of this
                        // sequence's area.
                        bounds = new RectangleF(bounds.X + width, bounds.Y, bounds.Width - width, bounds.Height);
                    }
                    else
                    {
                        // Vertically, the same cut is made along the height, for example 40
                        // percent of 628 gives 251.2, truncated to 251 in the entry.
                        float height = bounds.Height * xFactor / 100;

                        PosClass posClass3 = new PosClass((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)height, test.Control);
                        list.Add(posClass3);
                        bounds = new RectangleF(bounds.X, bounds.Y + height, bounds.Width, bounds.Height - height);
                    }
                }                
            }
        }

        /// <summary>
        /// Most Add methods call this first, so a new control always has an outer page to go to; in
        /// Presentation builds, creation can still fail and leave none.
        /// </summary>
        public void AddPageIfNoneExisting()
        {
            if (this.GetTabPages().Count == 0)
            {
                this.AddNewDisplayPage(false, null);
            }
        }

        /// <summary>
        /// Adds a Time display titled with the waveform tab prefix and a number, for example
        /// "Waveform 1".
        /// </summary>
        public WaveformDisplay AddNewWaveformPanel()
        {
            return AddNewWaveformPanel(SkeletonsResources.WaveformTabTitle + " ", true);
        }

        /// <summary>
        /// Adds a Time-mode display as an inner tab of the active page and integrates it; returns
        /// null when no groups page is active or the Presentation limit is reached.
        /// </summary>
        public WaveformDisplay AddNewWaveformPanel(string title, bool IterateNr)
        {
            AddPageIfNoneExisting();

            TabPage page = this.ActiveTabPage;
            if (page != null)
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return null;

                // Presentation builds count only Time displays outside scopes, because withScopes
                // is false, and allow one.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
                {
                    int nrOfWaveformDisplays = GetAllWaveformDisplays(false, false).Count();
                    if (nrOfWaveformDisplays >= 1)
                        return null;
                }
                // With IterateNr false, the title is used verbatim and may duplicate an existing
                // tab title.
                string title1 = (IterateNr) ? GetNewTabPageName(title) : title;
                WaveformDisplay display = new WaveformDisplay(WaveformDisplay.WfmSlaveMode.Time, ExternDisplayElements);
                groups.AddTabPage(display, title1);
                TabPage newTabPage = groups.ActiveTabPage;

                // Integration before the global settings, so the hook sees a display with its
                // final colour and handlers.
                this.IntegrateNewWaveformDisplay(display);
                this.SetGlobalSettings(display);
                return display;
            }
            return null;
        }

        /// <summary>
        /// Creates an FFT WaveformDisplay by changing the page,
        /// setting the new display in the master mode and changing
        /// back the page to the active one.
        /// </summary>
        public void AddNewFFTWaveformDisplay()
        {
            // Follows the pattern of the slave-display Add methods: the new display is placed next
            // to its master's tab, bound to it, and the previous selection is then restored.
            this.AddPageIfNoneExisting();

            // The master is the Time or MarkerPlus display that is active, or the master of the
            // active slave or table; the result is null when none can be found.
            string nrPage = this.GetDefaultMasterPage(false);

            TabPage page = this.ActiveTabPage;
            if (page != null)
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return;

                // Presentation builds allow one FFT display in total.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
                {
                    int nrOfWaveformDisplays = GetAllWaveformDisplays(WaveformDisplay.WfmSlaveMode.FFT).Count();
                    if (nrOfWaveformDisplays >= 1)
                        return;
                }
                // Activating the master's leaf makes AddTabPage put the new tab into that leaf, so
                // the split below happens beside the master.
                TabGroupLeaf backup = groups.LeafForPage(this.GetTabPageByName(nrPage));
                if (backup != null)
                    groups.ActiveLeaf = backup;

                string title = GetNewTabPageName(SkeletonsResources.Spectrum + " ");
                WaveformDisplay display = new WaveformDisplay(WaveformDisplay.WfmSlaveMode.FFT, ExternDisplayElements);

                // Remembers the page that was showing in that leaf and the active tab, so they can
                // be shown again after the new tab took focus.
                TabPage lastPageStandHere = GetActivePageFromLeaf(groups.ActiveLeaf);
                TabGroupLeaf activeLeaf = groups.ActiveLeaf;
                TabPage standingHere = groups.ActiveTabPage;
                // After this call, groups.ActiveLeaf and ActiveTabPage are taken to be the new
                // tab's leaf and page, which the next lines rely on.
                groups.AddTabPage(display, title);
                TabPage newTabPage = groups.ActiveTabPage;
                this.IntegrateNewWaveformDisplay(display);
                // Splits the leaf holding the new tab according to the host's FFT placement, which
                // defaults to Bottom.
                this.ArrangeNewTabPage(groups.ActiveLeaf, GetFFTPlacement());
                // Binds the FFT display to the master page by title; with a null title from
                // GetDefaultMasterPage, it gets a null master name.
                display.SetMasterPage(nrPage, true);
                this.SetGlobalSettings(display);

                // Shows the master's page again in the original leaf, since adding the tab
                // switched that leaf to the new page.
                if (activeLeaf != null && activeLeaf.TabControl != null && lastPageStandHere != null)
                    activeLeaf.TabControl.SelectedTab = lastPageStandHere;
                // Reselects the tab that was active before, moving focus away from the new
                // display.
                if (standingHere != null)
                    standingHere.Selected = true;
            }
        }

        /// <summary>
        /// The host's FFTPlacement hook overrides the Bottom default.
        /// </summary>
        protected TabWindowPlacements.Placement GetFFTPlacement()
        {
            if (this.FFTPlacement != null)
                return this.FFTPlacement();

            return TabWindowPlacements.Placement.Bottom;
        }

        /// <summary>
        /// Top and Bottom split with a new vertical group, and Left and Right with a new horizontal
        /// one; the bool is true for Top and Left. An unlisted placement leaves the layout unsplit.
        /// </summary>
        protected void ArrangeNewTabPage(TabGroupLeaf activeLeaf, TabWindowPlacements.Placement placement)
        {
            switch (placement)
            {
                case (TabWindowPlacements.Placement.Top):   activeLeaf.NewVerticalGroup(activeLeaf, true);                    
                                                            break;
                case (TabWindowPlacements.Placement.Bottom):activeLeaf.NewVerticalGroup(activeLeaf, false);                    
                                                            break;
                case (TabWindowPlacements.Placement.Left):  activeLeaf.NewHorizontalGroup(activeLeaf, true);                   
                                                            break;
                case (TabWindowPlacements.Placement.Right): activeLeaf.NewHorizontalGroup(activeLeaf, false);
                                                            break;
                default:                                    break;
            }
        }

        /// <summary>
        /// Adds an A scalar table bound to the master display, sized to its data, and preset for
        /// MarkerPlus masters; returns null when no groups page is active or the Presentation limit
        /// applies.
        /// </summary>
        public ScalarFunctionTable_A AddNewScalarFunctionTable_A()
        {
            AddPageIfNoneExisting();

            // Passing true also accepts an active FFT display as the table's master.
            string page = this.GetDefaultMasterPage(true);

            TabPage active = this.ActiveTabPage;
            if (active != null)
            {
                DisplayPageTabbedGroups groups = active.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return null;

                // The count includes tables on documentation pages only when its argument is true;
                // here it is false, so only tab-level tables count.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
                {
                    int nrOfTables = GetAllScalarFunctionTables_A(false).Count();
                    if (nrOfTables >= 1)
                        return null;
                }

                // selectPage is kept because its control decides the MarkerPlus preset below.
                TabPage selectPage = this.GetTabPageByName(page);
                TabGroupLeaf activeLeaf = groups.LeafForPage(selectPage);
                if (activeLeaf != null)
                    groups.ActiveLeaf = activeLeaf;
                string title = GetNewTabPageName(SkeletonsResources.TableTabTitle + "_A ");

                ScalarFunctionTable_A table = new ScalarFunctionTable_A(ExternDisplayElements, ExternScalarTableElements);
                // The table gets its font and main form before it is bound and filled, unlike the
                // B table, which is never passed through IntegrateNewScalarTable.
                this.IntegrateNewScalarTable(table);
                table.SetWfmDisplayInstanceName(page, true);
                // Default columns are set first and may be replaced below for MarkerPlus masters.
                table.SetDefaultValuesToColumns();

                // The visible page of the target leaf and the active tab are saved before
                // AddTabPage switches both to the new table.
                TabPage firstPage = this.GetActivePageFromLeaf(groups.ActiveLeaf);
                TabGroupLeaf lastActiveLeaf = groups.ActiveLeaf;
                TabPage standingHere = groups.ActiveTabPage;
                groups.AddTabPage(table, title);

                TabWindowPlacements.Placement placement = GetScalarAPlacement();
                // Left and Right placements create a side-by-side split, so the table's width, not
                // its height, determines the new leaf's pixel length.
                bool isHorizontal = placement == TabWindowPlacements.Placement.Left || placement == TabWindowPlacements.Placement.Right;
                this.ArrangeNewTabPage(groups.ActiveLeaf, placement);

                if (groups.ActiveLeaf != null)
                {
                    Size tableSize = table.GetDataTableSize();
                    // Sizes the new leaf to the table's data: for example, a data size of 300 by
                    // 150 gives 300 for a side split and 150 for a top or bottom split.
                    groups.ActiveLeaf.SetPixelLength(isHorizontal ? tableSize.Width : tableSize.Height);
                }

                if (lastActiveLeaf != null && lastActiveLeaf.TabControl != null && firstPage != null)
                    lastActiveLeaf.TabControl.SelectedTab = firstPage;
                if (standingHere != null)
                    standingHere.Selected = true;

                // The preset applies only when the master tab holds a plain WaveformDisplay; for a
                // scope master, the default columns stay.
                if (selectPage != null && selectPage.Control is WaveformDisplay)
                {
                    WaveformDisplay activeWfm = (WaveformDisplay)selectPage.Control;
                    // A MarkerPlus master gets three fixed columns with 'A'/'B' parameters and a
                    // 0.5 baseline on every row.
                    if (activeWfm.Mode == WaveformDisplay.WfmSlaveMode.MarkerPlus)
                    {
                        ScalarFunctionViewDescription desc = table.TableData.Description;
                        // The default columns are dropped; the rows are kept and only their
                        // baselines change.
                        desc.Columns.Clear();
                        ColDescr first = new ColDescr(SFuncID.BestFitWithMarkerPlusAndStartLine0);
                        first.Params[0] = 'A';
                        first.Params[1] = 'B';
                        ColDescr second = new ColDescr(SFuncID.BestFitWithMarkerPlusAndStartLine100);
                        second.Params[0] = 'B';
                        second.Params[1] = 'A';
                        ColDescr third = new ColDescr(SFuncID.addition);
                        third.Params[0] = 'A';
                        third.Params[1] = 'B';
                        desc.Columns.Add(first);
                        desc.Columns.Add(second);
                        desc.Columns.Add(third);
                        foreach (RowDescr row in desc.Rows)
                        {
                            // Every existing row gets the same 0.5 baseline.
                            row.BaseLine = 0.5;
                        }

                        // Applies the changed description to the table's visible rows and columns.
                        table.UpdateRowsAndColumns();
                    }
                }

                return table;
            }

            return null;
        }

        /// <summary>
        /// The host's ScalarAPlacement hook overrides the Right default.
        /// </summary>
        protected TabWindowPlacements.Placement GetScalarAPlacement()
        {
            if (this.ScalarAPlacement != null)
                return this.ScalarAPlacement();            

            return TabWindowPlacements.Placement.Right;
        }

        /// <summary>
        /// Adds a B scalar table beside the master display's leaf with a fixed pixel length; it
        /// follows the same null and Presentation rules as the A table.
        /// </summary>
        public ScalarFunctionTable_B AddNewScalarFunctionTable_B()
        {
            AddPageIfNoneExisting();

            string page = this.GetDefaultMasterPage(true);
            TabPage active = this.ActiveTabPage;
            if (active != null)
            {
                DisplayPageTabbedGroups groups = active.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return null;

                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
                {
                    int nrOfTables = GetAllScalarFunctionTables_B(false).Count();
                    if (nrOfTables >= 1)
                        return null;
                }

                TabPage selectPage = this.GetTabPageByName(page);
                TabGroupLeaf activeLeaf = groups.LeafForPage(selectPage);
                if (activeLeaf != null)
                    groups.ActiveLeaf = activeLeaf;
                string title = GetNewTabPageName(SkeletonsResources.TableTabTitle + "_B ");

                // The placement is read before construction because the B table is built for
                // either horizontal or vertical orientation.
                TabWindowPlacements.Placement placement = GetScalarBPlacement();
                bool isHorizontal = placement == TabWindowPlacements.Placement.Left || placement == TabWindowPlacements.Placement.Right;
                // Built with the orientation derived from the placement, so a Right placement
                // gives a horizontal table.
                ScalarFunctionTable_B table = new ScalarFunctionTable_B(isHorizontal, ExternDisplayElements, ExternScalarTableElements);

                TabPage lastPageStandHere = this.GetActivePageFromLeaf(groups.ActiveLeaf);
                TabGroupLeaf lastActiveLeaf = groups.ActiveLeaf;
                TabPage standingHere = groups.ActiveTabPage;
                groups.AddTabPage(table, title);
                this.ArrangeNewTabPage(groups.ActiveLeaf, placement);

                if (groups.ActiveLeaf != null)
                {
                    // Fixed sizes instead of a data-based size: 220 pixels for a side-by-side
                    // split, 120 for a top or bottom split.
                    groups.ActiveLeaf.SetPixelLength(isHorizontal ? 220 : 120);
                }

                // Bound to the master only after it has been arranged, the reverse of the order
                // used for the A table.
                table.SetWfmDisplayInstanceName(page, true);

                if (lastActiveLeaf != null && lastActiveLeaf.TabControl != null && lastPageStandHere != null)
                    lastActiveLeaf.TabControl.SelectedTab = lastPageStandHere;
                if (standingHere != null)
                    standingHere.Selected = true;
                return table;
            }

            return null;
        }

        /// <summary>
        /// The host's ScalarBPlacement hook overrides the Right default.
        /// </summary>
        protected TabWindowPlacements.Placement GetScalarBPlacement()
        {
            if (this.ScalarBPlacement != null)
                return this.ScalarBPlacement();

            return TabWindowPlacements.Placement.Right;
        }

        /// <summary>
        /// Shared by new and restored A tables: the skeleton's font, plus the scalar-table elements
        /// as the table's main form.
        /// </summary>
        public void IntegrateNewScalarTable(ScalarFunctionTable_A table)
        {
            table.Font = this.Font;
            table.SetMainform(this.ExternScalarTableElements);
        }

        /// <summary>
        /// Adds a video player next to the master display and opens its file dialog at once; any
        /// exception, including one from the dialog, is swallowed.
        /// </summary>
        public void AddNewVideoWindow()
        {
            // Because the whole body is in the try, a failure partway can leave a tab that was
            // added but not set up.
            try
            {
                this.AddPageIfNoneExisting();

                string nrPage = this.GetDefaultMasterPage(true);

                TabPage page = this.ActiveTabPage;
                if (page != null)
                {
                    DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                    if (groups == null)
                        return;

                    // Presentation builds never get video windows, regardless of how many already
                    // exist.
                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation) return;

                    TabGroupLeaf selectedLeaf = groups.LeafForPage(this.GetTabPageByName(nrPage));
                    if (selectedLeaf != null)
                        groups.ActiveLeaf = selectedLeaf;
                    string title = GetNewTabPageName(SkeletonsResources.MovieTabTitle + " ");

                    Solrilor.VideoPlayer.EmguPlayerControl player = new Solrilor.VideoPlayer.EmguPlayerControl();
                    // The player receives the display elements it uses to look up the display it
                    // depends on.
                    player.SetExternElements(ExternDisplayElements);

                    TabPage lastPage = this.GetActivePageFromLeaf(groups.ActiveLeaf);
                    TabGroupLeaf activeLeaf = groups.ActiveLeaf;
                    groups.AddTabPage(player, title);
                    TabWindowPlacements.Placement placement = GetVideoPlacement();
                    this.ArrangeNewTabPage(groups.ActiveLeaf, placement);

                    TabPage newTabPage = groups.ActiveTabPage;

                    // The player's dependent window is bound to the master display by tab title.
                    player.DependentWindow.SetWfmDisplayInstanceByName(nrPage);

                    if (activeLeaf != null && activeLeaf.TabControl != null && lastPage != null)
                        activeLeaf.TabControl.SelectedTab = lastPage;

                    // Opens the dialog only after the previous leaf selection has been restored;
                    // the previously active tab is not reselected here, unlike in the display
                    // methods.
                    player.OpenVideoDialog();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The host's VideoPlacement hook overrides the Right default.
        /// </summary>
        protected TabWindowPlacements.Placement GetVideoPlacement()
        {
            if (this.VideoPlacement != null)
                return this.VideoPlacement();

            return TabWindowPlacements.Placement.Right;
        }

        /// <summary>
        /// Creates an ZoomTime WaveformDisplay by changing the page,
        /// setting the new display in the master mode and changing
        /// back the page to the active one.
        /// </summary>
        public void AddNewZoomWaveformDisplay()
        {
            this.AddPageIfNoneExisting();

            // A zoom display uses the same master rules as the other slave displays, so an FFT
            // display cannot be its master.
            string nrPage = this.GetDefaultMasterPage(false);

            TabPage lastPage = this.ActiveTabPage;
            if (lastPage != null)
            {
                DisplayPageTabbedGroups groups = lastPage.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return;

                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
                {
                    // The Presentation count covers ZoomTime displays on all pages, including
                    // slaves.
                    int nrOfWaveformDisplays = GetAllZoomWaveformDisplays().Count();
                    if (nrOfWaveformDisplays >= 1)
                        return;
                }

                TabGroupLeaf selectedLeaf = groups.LeafForPage(this.GetTabPageByName(nrPage));
                if (selectedLeaf != null)
                    groups.ActiveLeaf = selectedLeaf;
                string title = this.GetNewTabPageName(SkeletonsResources.Zoom + " ");
                WaveformDisplay display = new WaveformDisplay(WaveformDisplay.WfmSlaveMode.ZoomTime, ExternDisplayElements);

                TabPage lastPageStandHere = GetActivePageFromLeaf(groups.ActiveLeaf);
                TabGroupLeaf activeLeaf = groups.ActiveLeaf;
                TabPage standingHere = groups.ActiveTabPage;
                groups.AddTabPage(display, title);
                TabPage newTabPage = groups.ActiveTabPage;
                this.IntegrateNewWaveformDisplay(display);
                TabWindowPlacements.Placement placement = GetZoomDisplayPlacement();
                this.ArrangeNewTabPage(groups.ActiveLeaf, placement);
                if (groups.ActiveLeaf != null)
                {
                    // The new leaf is sized to 70 percent of its parent group's height, for
                    // example 350 pixels when that control is 500 high.
                    groups.ActiveLeaf.SetPixelLength((int)(groups.ActiveLeaf.Parent.GroupControl.Height*0.7));
                }
                
                display.SetMasterPage(nrPage, true);
                this.SetGlobalSettings(display);

                if (activeLeaf != null && activeLeaf.TabControl != null && lastPageStandHere != null)
                    activeLeaf.TabControl.SelectedTab = lastPageStandHere;
                if (standingHere != null)
                    standingHere.Selected = true;
            }
        }

        /// <summary>
        /// Creates an empty documentation paper; the description is null.
        /// </summary>
        public DesignDocumentation AddNewDocumentationPaper()
        {
            return AddNewDocumentationPaper(null);
        }

        /// <summary>
        /// Adds a documentation paper to the active page and wires its selection events; returns
        /// null in Presentation builds or when no groups page is active.
        /// </summary>
        public DesignDocumentation AddNewDocumentationPaper(PaperViewDescription desc)
        {
            this.AddPageIfNoneExisting();

            // Checked before anything is looked up, so Presentation builds never create papers,
            // even when pages exist.
            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
                return null;

            TabPage lastPage = this.ActiveTabPage;
            if (lastPage != null)
            {
                DisplayPageTabbedGroups groups = lastPage.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return null;

                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
                    return null;
                string title = GetNewTabPageName(SkeletonsResources.DocumentationPaper + " ");
                DesignDocumentation documentation = new DesignDocumentation();
                // Wired before the paper is added, so element selection changes are forwarded as
                // soon as it is shown.
                this.IntegrateDesignDocumentation(documentation);
                documentation.PaperView.SetExternElements(ExternDisplayElements, ExternScalarTableElements);
                // A null description comes from the parameterless overload.
                documentation.SetPaperViewDescription(desc);
                groups.AddTabPage(documentation, title);

                return documentation;
            }

            return null;
        }

        /// <summary>
        /// Forwards element selection changes of a paper to the
        /// OnElementDesignDocumentationSelectionChanged hook; the subscription is removed again
        /// when the paper is disposed.
        /// </summary>
        private void IntegrateDesignDocumentation(DesignDocumentation designDocumentation)
        {
            designDocumentation.PaperView.ElementSelection.ActiveElementChanged += ElementSelection_ActiveElementChanged;

            designDocumentation.Disposed += DesignDocumentation_Disposed;
        }

        /// <summary>
        /// The sender is the paper being disposed, and both subscriptions made in
        /// IntegrateDesignDocumentation are removed.
        /// </summary>
        private void DesignDocumentation_Disposed(object sender, EventArgs e)
        {
            DesignDocumentation doc = (DesignDocumentation)sender;
            doc.PaperView.ElementSelection.ActiveElementChanged -= ElementSelection_ActiveElementChanged;

            doc.Disposed -= DesignDocumentation_Disposed;
        }

        /// <summary>
        /// Reports the control that is now selected on a paper to the host hook.
        /// </summary>
        private void ElementSelection_ActiveElementChanged(object sender, SelectionEventArgs e)
        {
            Control c = null;
            // A resizable element stands for an embedded control such as a display or table, and
            // that child control is reported.
            if (e.ActiveElement is ResizableSelection)
            {
                ResizableSelection select = (ResizableSelection)e.ActiveElement;
                c = select.ChildControl;
            }
            else
            {
                // Any other selection reports the paper itself.
                c = e.DesignDocumentation;
            }

            this.RaiseElementDesignDocumentationSelectionChangedEvent(c);
        }

        /// <summary>
        /// The host's ZoomDisplayPlacement hook overrides the Right default.
        /// </summary>
        protected TabWindowPlacements.Placement GetZoomDisplayPlacement()
        {
            if (this.ZoomDisplayPlacement != null)
                return this.ZoomDisplayPlacement();

            return TabWindowPlacements.Placement.Right;
        }

        /// <summary>
        /// Creates an MarkerTime WaveformDisplay by changing the page,
        /// setting the new display in the master mode and changing
        /// back the page to the active one.
        /// </summary>
        public void AddNewMarkerWaveformDisplay()
        {
            this.AddPageIfNoneExisting();

            // Placed and bound like the other slave displays, with the marker placement hook,
            // which defaults to Bottom.
            string nrPage = this.GetDefaultMasterPage(false);

            TabPage lastPage = this.ActiveTabPage;
            if (lastPage != null)
            {
                DisplayPageTabbedGroups groups = lastPage.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return;

                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
                {
                    // Presentation builds allow one MarkerTime display in total; MarkerPlus
                    // displays are not counted.
                    int nrOfWaveformDisplays = GetAllWaveformDisplays(WaveformDisplay.WfmSlaveMode.MarkerTime).Count();
                    if (nrOfWaveformDisplays >= 1)
                        return;
                }

                TabGroupLeaf selectedLeaf = groups.LeafForPage(this.GetTabPageByName(nrPage));
                if (selectedLeaf != null)
                    groups.ActiveLeaf = selectedLeaf;
                string title = GetNewTabPageName(SkeletonsResources.Marker + " ");
                WaveformDisplay display = new WaveformDisplay(WaveformDisplay.WfmSlaveMode.MarkerTime, ExternDisplayElements);

                TabPage lastPageStandHere = GetActivePageFromLeaf(groups.ActiveLeaf);
                TabGroupLeaf activeLeaf = groups.ActiveLeaf;
                TabPage standingHere = groups.ActiveTabPage;
                groups.AddTabPage(display, title);
                TabPage newTabPage = groups.ActiveTabPage;
                this.IntegrateNewWaveformDisplay(display);
                // The marker placement is also the one used by AddNewWaveformDisplay.
                TabWindowPlacements.Placement placement = GetMarkerDisplayPlacement();
                this.ArrangeNewTabPage(groups.ActiveLeaf, placement);
                display.SetMasterPage(nrPage, true);
                this.SetGlobalSettings(display);

                if (activeLeaf != null && activeLeaf.TabControl != null && lastPageStandHere != null)
                    activeLeaf.TabControl.SelectedTab = lastPageStandHere;
                if (standingHere != null)
                    standingHere.Selected = true;
            }
        }

        /// <summary>
        /// Creates a display in any listed mode next to the master's leaf and returns it; used by
        /// Duplicate in the inner-page context menu. No Presentation limit is applied here.
        /// </summary>
        public WaveformDisplay AddNewWaveformDisplay(WaveformDisplay.WfmSlaveMode mode)
        {
            this.AddPageIfNoneExisting();

            string nrPage = this.GetDefaultMasterPage(false);

            TabPage lastPage = this.ActiveTabPage;
            if (lastPage != null)
            {
                DisplayPageTabbedGroups groups = lastPage.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return null;

                // The master's leaf is activated before the mode is validated, so an unlisted mode
                // throws after the active leaf has already changed.
                TabGroupLeaf selectedLeaf = groups.LeafForPage(this.GetTabPageByName(nrPage));
                if (selectedLeaf != null)
                    groups.ActiveLeaf = selectedLeaf;
                string title = null;
                // Each mode maps to its localized tab prefix; XY uses a resource here, while
                // AddNewXYWaveformDisplay uses the literal "XY ".
                switch (mode)
                {
                    case (WaveformDisplay.WfmSlaveMode.Time):
                        title = SkeletonsResources.WaveformTabTitle;
                        break;
                    case (WaveformDisplay.WfmSlaveMode.ZoomTime):
                        title = SkeletonsResources.Zoom;
                        break;
                    case (WaveformDisplay.WfmSlaveMode.FFT):
                        title = SkeletonsResources.Spectrum;
                        break;
                    case (WaveformDisplay.WfmSlaveMode.MarkerTime):
                        title = SkeletonsResources.Marker;
                        break;
                    case (WaveformDisplay.WfmSlaveMode.MarkerPlus):
                        title = SkeletonsResources.MarkerPlus;
                        break;
                    case (WaveformDisplay.WfmSlaveMode.XY):
                        title = SkeletonsResources.XY;
                        break;
                    default:
                        // Any mode outside the six listed ones is rejected with
                        // NotImplementedException.
                        throw new NotImplementedException("Display mode not implemented yet");
                }

                title = GetNewTabPageName(title + " ");
                WaveformDisplay display = new WaveformDisplay(mode, ExternDisplayElements);

                // Store current active page to keep it visible
                TabPage lastPageStandHere = GetActivePageFromLeaf(groups.ActiveLeaf);

                TabGroupLeaf activeLeaf = groups.ActiveLeaf;
                TabPage standingHere = groups.ActiveTabPage;
                groups.AddTabPage(display, title);
                TabPage newTabPage = groups.ActiveTabPage;
                this.IntegrateNewWaveformDisplay(display);

                // Every mode is placed with the marker display placement, Bottom by default,
                // whichever mode was requested.
                TabWindowPlacements.Placement placement = GetMarkerDisplayPlacement();
                this.ArrangeNewTabPage(groups.ActiveLeaf, placement);

                // Time and MarkerPlus displays act as masters themselves, as GetDefaultMasterPage
                // shows, so only the four slave modes are bound to the master page.
                if (mode == WaveformDisplay.WfmSlaveMode.ZoomTime
                    || mode == WaveformDisplay.WfmSlaveMode.XY
                    || mode == WaveformDisplay.WfmSlaveMode.FFT
                    || mode == WaveformDisplay.WfmSlaveMode.MarkerTime)
                {
                    display.SetMasterPage(nrPage, true);
                }

                this.SetGlobalSettings(display);

                if (activeLeaf != null && activeLeaf.TabControl != null && lastPageStandHere != null)
                    activeLeaf.TabControl.SelectedTab = lastPageStandHere;
                if (standingHere != null)
                    standingHere.Selected = true;

                return display;
            }

            return null;
        }

        /// <summary>
        /// Virtual, so derived skeletons can override it; the host's MarkerDisplayPlacement hook
        /// otherwise overrides the Bottom default.
        /// </summary>
        protected virtual TabWindowPlacements.Placement GetMarkerDisplayPlacement()
        {
            if (this.MarkerDisplayPlacement != null)
                return this.MarkerDisplayPlacement();

            return TabWindowPlacements.Placement.Bottom;
        }

        /// <summary>
        /// Adds an XY display placed next to the master's leaf and bound to it; Presentation builds
        /// do not get one at all.
        /// </summary>
        public void AddNewXYWaveformDisplay()
        {
            this.AddPageIfNoneExisting();

            string nrPage = this.GetDefaultMasterPage(false);

            TabPage lastPage = this.ActiveTabPage;
            if (lastPage != null)
            {
                DisplayPageTabbedGroups groups = lastPage.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return;

                // Unlike FFT or zoom, which are limited to one, XY displays are refused outright
                // in Presentation builds.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
                    return;

                TabGroupLeaf selectedLeaf = groups.LeafForPage(this.GetTabPageByName(nrPage));
                if (selectedLeaf != null)
                    groups.ActiveLeaf = selectedLeaf;
                // Uses a literal "XY " prefix, so titles read "XY 1", "XY 2" and so on.
                string title = this.GetNewTabPageName("XY ");
                WaveformDisplay display = new WaveformDisplay(WaveformDisplay.WfmSlaveMode.XY, ExternDisplayElements);

                // Store current active page to keep it visible
                TabPage lastPageStandHere = GetActivePageFromLeaf(groups.ActiveLeaf);

                TabGroupLeaf activeLeaf = groups.ActiveLeaf;
                TabPage standingHere = groups.ActiveTabPage;
                groups.AddTabPage(display, title);
                TabPage newTabPage = groups.ActiveTabPage;
                this.IntegrateNewWaveformDisplay(display);

                TabWindowPlacements.Placement placement = GetXYDisplayPlacement();
                this.ArrangeNewTabPage(groups.ActiveLeaf, placement);

                display.SetMasterPage(nrPage, true);
                this.SetGlobalSettings(display);

                if (activeLeaf != null && activeLeaf.TabControl != null && lastPageStandHere != null)
                    activeLeaf.TabControl.SelectedTab = lastPageStandHere;
                if (standingHere != null)
                    standingHere.Selected = true;
            }
        }

        /// <summary>
        /// The host's XYDisplayPlacement hook overrides the Right default.
        /// </summary>
        protected TabWindowPlacements.Placement GetXYDisplayPlacement()
        {
            if (this.XYDisplayPlacement != null)
                return this.XYDisplayPlacement();

            return TabWindowPlacements.Placement.Right;
        }

        /// <summary>
        /// Adds a harmonics table beside the master display's leaf, sized to its on-screen width;
        /// returns silently when no groups page is active or the Presentation limit applies.
        /// </summary>
        public void AddNewHarmonicsTable()
        {
            this.AddPageIfNoneExisting();

            string nrPage = this.GetDefaultMasterPage(false);

            TabPage last = this.ActiveTabPage;
            if (last != null)
            {
                DisplayPageTabbedGroups groups = last.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return;

                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Presentation)
                {
                    int nrOfHarmonicTables = this.GetAllHarmonicTables(false).Count();
                    if (nrOfHarmonicTables >= 1)
                        return;
                }

                TabGroupLeaf selectedLeaf = groups.LeafForPage(this.GetTabPageByName(nrPage));
                if (selectedLeaf != null)
                    groups.ActiveLeaf = selectedLeaf;
                string title = this.GetNewTabPageName(SkeletonsResources.Harmonics + " ");
                HarmonicsTable display = new HarmonicsTable(ExternDisplayElements);

                TabPage lastPageStandHere = GetActivePageFromLeaf(groups.ActiveLeaf);
                TabGroupLeaf activeLeaf = groups.ActiveLeaf;
                TabPage standingHere = groups.ActiveTabPage;
                groups.AddTabPage(display, title);
                TabWindowPlacements.Placement placement = GetHarmonicTablePlacement();
                this.ArrangeNewTabPage(groups.ActiveLeaf, placement);
                if (groups.ActiveLeaf != null)
                {
                    // The leaf gets the table's current on-screen width plus 20 pixels, for
                    // example 320 for a 300-wide table, whatever the placement.
                    groups.ActiveLeaf.SetPixelLength((int)display.CurrentSizeOnScreen.Width + 20);
                }
                // Bound to the master by tab title after it has been arranged.
                display.SetWfmDisplayInstanceName(nrPage);

                if (activeLeaf != null && activeLeaf.TabControl != null && lastPageStandHere != null)
                    activeLeaf.TabControl.SelectedTab = lastPageStandHere;
                if (standingHere != null)
                    standingHere.Selected = true;
            }
        }

        /// <summary>
        /// Default placement where to place the HarmonicTable window inside the TabbedSkeleton
        /// </summary>
        /// <returns></returns>
        protected virtual TabWindowPlacements.Placement GetHarmonicTablePlacement()
        {
            // The host's HarmonicTablePlacement hook overrides the Right default; the method is
            // virtual, so derived skeletons can override it too.
            if (this.HarmonicTablePlacement != null)
                return this.HarmonicTablePlacement();

            return TabWindowPlacements.Placement.Right;
        }

        /// <summary>
        /// Returns the first page in the leaf whose control reports Visible; the Add methods select
        /// this page again after adding a tab. Returns null for a null leaf or when no control is
        /// visible.
        /// </summary>
        protected TabPage GetActivePageFromLeaf(TabGroupLeaf leaf)
        {
            if (leaf == null)
                return null;
            TabPage retVal = null;
            // Pages without a control are skipped.
            foreach (TabPage page in leaf.TabPages)
            {
                if (page.Control != null)
                {
                    if (page.Control.Visible)
                    {
                        retVal = page;
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the title of the inner tab that new slaves and tables should bind to, or null
        /// when the active inner control has no usable master; any exception also yields null.
        /// </summary>
        protected string GetDefaultMasterPage(bool CreateNewScalarTableA_B)
        {
            try
            {
                // Works on the active inner tab of the active outer page, so the master is always
                // derived from what the user is looking at.
                TabPage page = this.GetActiveTabPage();
                if (page == null)
                    return null;

                Control c = page.Control;
                // A scope is judged by its embedded display, so a Time-mode scope can be a master.
                Scope.Scope scope = page.Control as Scope.Scope;
                if (scope != null)
                    c = scope.Display;

                if (c is WaveformDisplay)
                {
                    WaveformDisplay wfm = c as WaveformDisplay;
                    // Time and MarkerPlus displays are masters themselves; for example, with the
                    // active tab "Waveform 1" in Time mode, the result is "Waveform 1".
                    if (wfm.Mode == WaveformDisplay.WfmSlaveMode.Time || wfm.Mode == WaveformDisplay.WfmSlaveMode.MarkerPlus)
                    {
                        return page.Title;
                    }
                    else if (CreateNewScalarTableA_B && wfm.Mode == WaveformDisplay.WfmSlaveMode.FFT)
                    {
                        // Only table creation (the flag) accepts an FFT display as its own master.
                        return page.Title;
                    }
                    else
                    {
                        // Any other slave defers to the tab of its master display; a slave without
                        // a master falls through the table checks and returns null.
                        if (wfm.Master != null)
                        {
                            TabPage tabPage = this.GetTabPage(wfm.Master);
                            return tabPage.Title;
                        }
                    }
                }

                // Tables defer to the display they are bound to.
                if (c is ScalarFunctionTable_A)
                {
                    ScalarFunctionTable_A sfunc = c as ScalarFunctionTable_A;
                    if (sfunc != null && sfunc.WfmDisplayInstance != null)
                    {
                        TabPage tabPage = this.GetTabPage(sfunc.WfmDisplayInstance);
                        return tabPage.Title;
                    }
                }

                if (c is ScalarFunctionTable_B)
                {
                    ScalarFunctionTable_B sfunc = c as ScalarFunctionTable_B;
                    if (sfunc != null && sfunc.WfmDisplayInstance != null)
                    {
                        TabPage tabPage = this.GetTabPage(sfunc.WfmDisplayInstance);
                        return tabPage.Title;
                    }
                }

                if (c is HarmonicsTable)
                {
                    HarmonicsTable sfunc = c as HarmonicsTable;
                    if (sfunc != null && sfunc.WfmDisplayInstance != null)
                    {
                        TabPage tabPage = this.GetTabPage(sfunc.WfmDisplayInstance);
                        return tabPage.Title;
                    }
                }

                // Reached for video players, formula editors, documentation papers and unbound
                // controls.
                return null;
            }
            catch (Exception)
            {
                    // A failed lookup, such as a master display whose tab is no longer found, is
                    // treated as having no master.
                    return null;
            }
        }

        /// <summary>
        /// Returns the tabPage control which contains the focus
        /// </summary>
        /// <returns></returns>
        public TabPage GetActivePage()
        {
            // Picks the outer page whose groups currently contain the keyboard focus, unlike
            // ActiveTabPage, which follows tab selection.
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;

                // Assumes every outer page holds a DisplayPageTabbedGroups, since there is no null
                // check before ContainsFocus is read.
                if (groups.ContainsFocus)
                    return page;
            }

            return null;
        }

        /// <summary>
        /// Despite its name, it returns the active inner TabPage of the active outer page, or null.
        /// </summary>
        public TabPage GetActiveTabControl()
        {
            TabPage page = this.ActiveTabPage;

            if (page != null)
            {
                DisplayPageTabbedGroups activeGroups = page.Control as DisplayPageTabbedGroups;
                if (activeGroups != null)
                {
                    return activeGroups.ActiveTabPage;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the display in the active inner tab, or the display selected on an active
        /// documentation paper; null otherwise, including when the inner tab is not Selected.
        /// </summary>
        public WaveformDisplay GetActiveWaveformDisplay()
        {
            TabPage page = this.GetActiveTabPage();
            // The Selected check makes a tab that is active but not selected yield null.
            if (page != null && page.Selected)
            {
                if (page.Control is WaveformDisplay)
                    return (WaveformDisplay)page.Control;

                // A display embedded in a paper counts as active only while its element is the
                // paper's active selection.
                if (page.Control is DesignDocumentation)
                {
                    DesignDocumentation doc = (DesignDocumentation)page.Control;
                    ResizableSelection select = doc.PaperView.ElementSelection.ActiveElement as ResizableSelection;
                    if (select != null)
                        return select.ChildControl as WaveformDisplay;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the page for this passed control
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public TabPage GetPageFromControl(Control control)
        {
            if (control == null)
                return null;

            // Returns the outer page containing the control, not the inner tab;
            // GetTabPage(Control) returns the inner one.
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage innerPage in groups.GetTabPages())
                    {
                        // Uses the control's Equals, so an inner tab with a null control throws
                        // here; callers pass controls that live in inner tabs.
                        if (innerPage.Control.Equals(control))
                            return page;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Method returns all table and wfmDisplay TabPages associated with this passed
        /// WaveformDisplay
        /// </summary>
        /// <param name="assoc"></param>
        /// <returns></returns>
        public IEnumerable<TabPage> GetAllAssociatedTabPages(WaveformDisplay assoc)
        {
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage innerPage in groups.GetTabPages())
                    {
                        ScalarFunctionTable_A tableA = innerPage.Control as ScalarFunctionTable_A;
                        ScalarFunctionTable_B tableB = innerPage.Control as ScalarFunctionTable_B;
                        HarmonicsTable harmTable = innerPage.Control as HarmonicsTable;
                        // A table counts as associated when it is bound to the given display
                        // instance by reference; displays themselves are never yielded.
                        bool isAssoc = tableA != null && tableA.WfmDisplayInstance == assoc;
                        isAssoc |= tableB != null && tableB.WfmDisplayInstance == assoc;
                        isAssoc |= harmTable != null && harmTable.WfmDisplayInstance == assoc;
                        if (isAssoc)
                            yield return innerPage;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the active tab page of the multipage
        /// </summary>
        /// <returns></returns>
        public TabPage GetActiveTabPage(out string pageTitle)
        {
            TabPage page = this.ActiveTabPage;
            // The out title is the outer page's title, or empty when no page is active, while the
            // returned page is the inner one.
            pageTitle = "";
            if (page != null)
                pageTitle = page.Title;

            // The outer page is read a second time inside the call; the two reads agree unless
            // selection changes in between.
            return this.GetActiveTabPage();
        }

        /// <summary>
        /// Returns the active inner tab of the active outer page, or null at any missing level.
        /// </summary>
        public TabPage GetActiveTabPage()
        {
            TabPage page = this.ActiveTabPage;
            if (page != null)
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    TabPage innerPage = groups.ActiveTabPage;
                    if (innerPage != null)
                        return innerPage;
                }
            }
            return null;
        }

        /// <summary>
        /// Activates an inner tab by title, optionally qualified as "Page|Tab", for example "Page
        /// 1|Waveform 2"; comparisons ignore case. Returns false when nothing matches or any step
        /// throws, including for a null name.
        /// </summary>
        public bool SetActiveTabPage(string name)
        {
            try
            {
                // Without '|', the whole name is the tab title and every outer page is searched.
                int pos = name.IndexOf('|');
                string pageTitle = "";
                string tabTitle = name;

                if (pos >= 0)
                {
                    // Get the two strings splitted by |
                    string[] tempString = name.Split('|');

                    // Only the first two parts are used, so "A|B|C" looks for page "A" and tab
                    // "B".
                    pageTitle = tempString[0];
                    tabTitle = tempString[1];
                }

                foreach (TabPage page in this.AllTabPages)
                {
                    // If no page is available, and we just have a tab
                    // title, we just search all tags fitting the name
                    // und set this resulting page active
                    if (string.IsNullOrEmpty(pageTitle))
                    {
                        DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                        if (groups != null)
                        {
                            foreach (TabPage inner in groups.AllTabPages)
                            {
                                if (inner.Title.Equals(tabTitle, StringComparison.OrdinalIgnoreCase))
                                {
                                    // The outer page is selected in its own leaf before the inner
                                    // tab, so the inner tab becomes visible.
                                    TabGroupLeaf leaf = this.LeafForPage(page);
                                    leaf.TabControl.SelectedTab = page;
                                    TabGroupLeaf innerLeaf = groups.LeafForPage(inner);
                                    innerLeaf.TabControl.SelectedTab = inner;
                                    // Focus goes to the tab's control, so focus-based lookups such
                                    // as GetActivePage then find this page.
                                    inner.Control.Focus();
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // If page has been passed, first search for the page, and then
                        // for the inner tab title
                        if (page.Title.Equals(pageTitle, StringComparison.OrdinalIgnoreCase))
                        {
                            DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                            if (groups != null)
                            {
                                foreach (TabPage inner in groups.AllTabPages)
                                {
                                    if (inner.Title.Equals(tabTitle, StringComparison.OrdinalIgnoreCase))
                                    {
                                        TabGroupLeaf leaf = this.LeafForPage(page);
                                        leaf.TabControl.SelectedTab = page;
                                        TabGroupLeaf innerLeaf = groups.LeafForPage(inner);
                                        innerLeaf.TabControl.SelectedTab = inner;
                                        inner.Control.Focus();
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached when no page and tab pair matched, or after a swallowed exception.
            return false;
        }

        /// <summary>
        /// Returns the inner tab holding the display, matched by reference, either directly or as a
        /// scope's embedded display; slaves are included.
        /// </summary>
        public TabPage GetTabPage(WaveformDisplay wfm)
        {
            foreach (TabPage page in this.GetAllWaveformDisplayTabPages(true))
            {
                WaveformDisplay resultWfm = page.Control as WaveformDisplay;

                Scope.Scope resultScope = page.Control as Scope.Scope;
                if (resultScope != null)
                {
                    resultWfm = resultScope.Display;
                }

                if (resultWfm == wfm)
                    return page;
            }

            return null;
        }

        /// <summary>
        /// Reference match over all inner tabs of all outer pages; null for a null control or when
        /// none matches.
        /// </summary>
        public TabPage GetTabPage(Control control)
        {
            if (control == null)
                return null;

            foreach (TabPage page in this.GetAllTabPages())
            {
                if (page.Control == control)
                    return page;
            }

            return null;
        }

        /// <summary>
        /// Finds a display by tab title, ignoring case, including slaves and scope displays; a
        /// "Doc|Name" form looks for a documentation tab titled Doc and asks its paper for the
        /// display called Name.
        /// </summary>
        public WaveformDisplay GetWaveformDisplayByName(string name)
        {
            foreach (TabPage page in this.GetAllWaveformDisplayTabPages(true))
            {
                WaveformDisplay wfm = page.Control as WaveformDisplay;

                Scope.Scope scope = page.Control as Scope.Scope;
                if (scope != null)
                    wfm = scope.Display;

                string title = page.Title;
                // The plain title is tried first, so a tab titled exactly "A|B" wins over the
                // paper lookup.
                if (title.ToLower().Equals(name.ToLower()))
                {
                    return wfm;
                }
            }

            // Check if we have something like Page + TabTitle, in this case search within
            // a page for the correct display
            string[] splitting = name.Split('|');
            // A name without '|' gives a single part and skips the paper lookup.
            if (splitting.Length >= 2)
            {
                string potentialPage = splitting[0];
                string inPage = splitting[1];

                foreach(TabPage page in this.GetTabPages())
                {
                    DisplayPageTabbedGroups gr = page.Control as DisplayPageTabbedGroups;
                    if (gr != null)
                    {
                        foreach(TabPage tp in gr.GetTabPages())
                        {
                            // Only the documentation tab's title is compared here; tabs of other
                            // types with that title are passed over.
                            if (tp.Title.Equals(potentialPage, StringComparison.OrdinalIgnoreCase))
                            {
                                // Check if it is a Documentation element
                                if (tp.Control is DesignDocumentation)
                                {
                                    DesignDocumentation doc = (DesignDocumentation)tp.Control;
                                    // Returns the paper's answer, including null, without trying
                                    // later tabs.
                                    return doc.PaperView.ExternDisplayElements.GetWaveformDisplayByName(inPage);
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only tabs whose control is itself a WaveformDisplay are compared; the comparison is
        /// ordinal and case-sensitive.
        /// </summary>
        public WaveformDisplay GetWaveformDisplayByReferenceID(string ReferenceID)
        {
            foreach (TabPage page in this.GetAllWaveformDisplayTabPages(true))
            {
                WaveformDisplay wfm = page.Control as WaveformDisplay;
                if (wfm != null && wfm.ReferenceID == ReferenceID) return wfm;
            }

            return null;
        }

        /// <summary>
        /// Matches A and B scalar table tabs by title, ignoring case; harmonics tables and
        /// documentation are not searched.
        /// </summary>
        public TabPage GetScalarFunctionTabPageByName(string name)
        {
            foreach (TabPage page in this.GetAllScalarFunctionTabPages(false))
            {
                string title = page.Title;
                if (title.ToLower().Equals(name.ToLower()))
                {
                    return page;
                }
            }

            return null;
        }

        /// <summary>
        /// The first A table whose tab title matches, ignoring case; B tables are skipped.
        /// </summary>
        public ScalarFunctionTable_A GetScalarFunctionTableAByName(string name)
        {
            foreach(TabPage page in this.GetAllScalarFunctionTabPages(false))
            {
                if (page.Control is ScalarFunctionTable_A)
                {
                    string title = page.Title;
                    if (title.ToLower().Equals(name.ToLower()))
                    {
                        return (ScalarFunctionTable_A)page.Control;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Harmonics tables are matched by their own tab title, ignoring case.
        /// </summary>
        public HarmonicsTable GetHarmonicTableByName(string name)
        {
            foreach (TabPage page in this.GetAllHarmonicTabPages())
            {
                if (page.Control is HarmonicsTable)
                {
                    string title = page.Title;
                    if (title.ToLower().Equals(name.ToLower()))
                    {
                        return (HarmonicsTable)page.Control;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The first B table whose tab title matches, ignoring case.
        /// </summary>
        public ScalarFunctionTable_B GetScalarFunctionTableBByName(string name)
        {
            foreach (TabPage page in this.GetAllScalarFunctionTabPages(false))
            {
                if (page.Control is ScalarFunctionTable_B)
                {
                    string title = page.Title;
                    if (title.ToLower().Equals(name.ToLower()))
                    {
                        return (ScalarFunctionTable_B)page.Control;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Yields only A tables in ordinary tabs; A tables embedded in documentation papers are not
        /// included.
        /// </summary>
        public IEnumerable<ScalarFunctionTable_A> GetAllScalarFunctionTables()
        {
            ScalarFunctionTable_A result = null;
            foreach (TabPage page in this.GetAllScalarFunctionTabPages(false))
            {
                if (page.Control is ScalarFunctionTable_A)
                {
                    result = (ScalarFunctionTable_A)page.Control;
                    yield return result;
                }
            }
        }

        /// <summary>
        /// With documentation true, also yields every A table embedded in documentation papers, so
        /// the Presentation count and refreshes can include them.
        /// </summary>
        public IEnumerable<ScalarFunctionTable_A> GetAllScalarFunctionTables_A(bool documentation)
        {
            foreach (TabPage page in this.GetAllScalarFunctionTabPages(documentation))
            {
                if (page.Control is ScalarFunctionTable_A)
                {
                    yield return (ScalarFunctionTable_A)(page.Control);
                }
                else if (page.Control is DesignDocumentation)
                {
                    DesignDocumentation doc = (DesignDocumentation)(page.Control);
                    foreach (ScalarFunctionTable_A content in doc.PaperView.GetAllScalarFunctionTableA())
                        yield return content;
                }
            }
        }

        /// <summary>
        /// Same as the A variant, but for B tables; UpdateControlStatus passes true, so embedded B
        /// tables are refreshed as well.
        /// </summary>
        public IEnumerable<ScalarFunctionTable_B> GetAllScalarFunctionTables_B(bool documentation)
        {
            foreach (TabPage page in this.GetAllScalarFunctionTabPages(documentation))
            {
                if (page.Control is ScalarFunctionTable_B)
                {
                    yield return (ScalarFunctionTable_B)(page.Control);
                }
                else if (page.Control is DesignDocumentation)
                {
                    DesignDocumentation doc = (DesignDocumentation)(page.Control);
                    foreach (ScalarFunctionTable_B content in doc.PaperView.GetAllScalarFunctionTableB())
                        yield return content;
                }
            }
        }

        /// <summary>
        /// Yields inner tabs holding A or B tables and, when asked, documentation tabs, which the
        /// callers then expand.
        /// </summary>
        public IEnumerable<TabPage> GetAllScalarFunctionTabPages(bool documentation)
        {
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage resulting in groups.GetTabPages())
                    {
                        if (resulting.Control is ScalarFunctionTable_A || resulting.Control is ScalarFunctionTable_B)
                        {
                            yield return resulting;
                        }
                        else if (documentation && resulting.Control is DesignDocumentation)
                            yield return resulting;
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields every documentation paper found directly in inner tabs.
        /// </summary>
        public IEnumerable<DesignDocumentation> GetAllDocumentationPages()
        {
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    List<TabPage> tabPages = groups.GetTabPages();
                    foreach (TabPage resulting in tabPages)
                    {
                        if (resulting.Control is DesignDocumentation)
                        {
                            yield return (DesignDocumentation)resulting.Control;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Harmonics tables in ordinary tabs, plus, when documentation is true, those embedded in
        /// papers.
        /// </summary>
        public IEnumerable<HarmonicsTable> GetAllHarmonicTables(bool documentation)
        {
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    List<TabPage> tabPages = groups.GetTabPages();
                    foreach (TabPage resulting in tabPages)
                    {
                        if (resulting.Control is HarmonicsTable)
                        {
                            yield return (HarmonicsTable)resulting.Control;
                        }
                        else if (documentation && resulting.Control is DesignDocumentation)
                        {
                            DesignDocumentation doc = (DesignDocumentation)resulting.Control;
                            foreach (HarmonicsTable harm in doc.PaperView.GetAllHarmonicTables())
                                yield return harm;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tabs whose control is a HarmonicsTable; used by GetHarmonicTableByName.
        /// </summary>
        public IEnumerable<TabPage> GetAllHarmonicTabPages()
        {
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage resulting in groups.GetTabPages())
                    {
                        if (resulting.Control is HarmonicsTable)
                        {
                            yield return resulting;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields every inner tab whose control implements IGenericScalarTable, whatever its
        /// concrete type.
        /// </summary>
        public IEnumerable<TabPage> GetAllScalarTablePages()
        {
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage resulting in groups.GetTabPages())
                    {
                        if (resulting.Control is IGenericScalarTable)
                        {
                            yield return resulting;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields plain displays whose mode is among the given ones; scopes are not included.
        /// </summary>
        public IEnumerable<WaveformDisplay> GetAllWaveformDisplays(params WaveformDisplay.WfmSlaveMode[] modes)
        {
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage innerPage in groups.GetTabPages())
                    {
                        WaveformDisplay wfm = innerPage.Control as WaveformDisplay;

                        if (wfm != null)
                        {
                            // A display is yielded once for each matching entry, so repeating a
                            // mode yields duplicates, and an empty mode list yields nothing.
                            foreach (WaveformDisplay.WfmSlaveMode mode in modes)
                            {
                                if (wfm.Mode == mode)
                                    yield return wfm;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scopes are included, documentation is not.
        /// </summary>
        public IEnumerable<WaveformDisplay> GetAllWaveformDisplays(bool withSlaves)
        {
            return GetAllWaveformDisplays(withSlaves, true);
        }

        /// <summary>
        /// Documentation-embedded displays are excluded.
        /// </summary>
        public IEnumerable<WaveformDisplay> GetAllWaveformDisplays(bool withSlaves, bool withScopes)
        {
            return GetAllWaveformDisplays(withSlaves, withScopes, false);
        }

        /// <summary>
        /// Combines tab displays, scopes when requested, and displays embedded in documentation
        /// papers when requested.
        /// </summary>
        public IEnumerable<WaveformDisplay> GetAllWaveformDisplays(bool withSlaves, bool withScopes, bool withDocumentation)
        {
            foreach (TabPage page in this.GetAllWaveformDisplayTabPages(withSlaves))
            {
                Scope.Scope scope = page.Control as Scope.Scope;
                if (scope != null)
                {
                    if (withScopes)
                        yield return scope.Display;
                }
                else
                {
                    // The cast holds because GetAllWaveformDisplayTabPages yields only tabs whose
                    // control is a WaveformDisplay or a Scope.
                    yield return (WaveformDisplay)page.Control;
                }
            }

            // Papers are searched after all tabs, and their slaves are always included, whatever
            // withSlaves says.
            if (withDocumentation)
            {
                IEnumerable<DesignDocumentation> query = GetAllDocumentationPages();
                foreach (DesignDocumentation doc in query)
                {
                    foreach (WaveformDisplay wfm in doc.PaperView.ExternDisplayElements.GetAllWaveformDisplays(true))
                    {
                        yield return wfm;
                    }
                }
            }
        }

        /// <summary>
        /// Flattens the waveforms of every display that GetAllWaveformDisplays(withSlaves) yields,
        /// scopes included.
        /// </summary>
        public IEnumerable<TpcWaveformBase> GetAllWaveforms(bool withSlaves)
        {
            foreach (WaveformDisplay display in GetAllWaveformDisplays(withSlaves))
            {
                foreach (TpcWaveformBase wfm in display.GetWaveforms())
                {
                    yield return wfm;
                }
            }
        }

        public IEnumerable<TpcWaveformBase> GetAllWaveforms(string reference, bool withSlaves)
        {
            foreach (WaveformDisplay display in GetAllWaveformDisplays(withSlaves))
            {
                foreach (TpcWaveformBase wfm in display.GetWaveforms())
                {
                    // Keeps only waveforms whose Reference equals the given string exactly.
                    if (wfm.Reference.Equals(reference))
                        yield return wfm;
                }
            }
        }

        /// <summary>
        /// Returns a new, fully built list of the scopes, not a lazy sequence.
        /// </summary>
        public List<Scope.Scope> GetAllScopeDisplays()
        {
            List<Scope.Scope> scopes = new List<Scope.Scope>();
            foreach (TabPage page in this.GetAllWaveformDisplayTabPages(true))
            {
                Scope.Scope scope = page.Control as Scope.Scope;
                if (scope != null)
                {
                    scopes.Add(scope);
                }
            }

            return scopes;
        }

        /// <summary>
        /// Finds a scope's inner tab by reference; null when the scope is not in any tab.
        /// </summary>
        public TabPage GetScopeTabPage(Scope.Scope sourceScope)
        {
            foreach (TabPage page in this.GetAllWaveformDisplayTabPages(true))
            {
                Scope.Scope scope = page.Control as Scope.Scope;
                if (scope != null)
                {
                    if (scope == sourceScope)
                        return page;
                }
            }

            return null;
        }

        /// <summary>
        /// Only plain displays in ZoomTime mode; a zoom scope is not counted.
        /// </summary>
        public IEnumerable<WaveformDisplay> GetAllZoomWaveformDisplays()
        {
            foreach (TabPage page in this.GetAllWaveformDisplayTabPages(true))
            {
                WaveformDisplay wfm = page.Control as WaveformDisplay;
                if (wfm != null)
                {
                    if (wfm.Mode == WaveformDisplay.WfmSlaveMode.ZoomTime)
                        yield return (WaveformDisplay)page.Control;
                }
            }
        }

        /// <summary>
        /// The controls of GetAllScalarTablePages, cast back to IGenericScalarTable.
        /// </summary>
        public IEnumerable<IGenericScalarTable> GetScalarTables()
        {
            foreach (TabPage page in this.GetAllScalarTablePages())
            {
                IGenericScalarTable scTable = page.Control as IGenericScalarTable;
                if (scTable != null)
                {
                    yield return scTable;
                }
            }
        }

        /// <summary>
        /// A/B scalar tables are searched before harmonics tables, so a scalar table wins when both
        /// share the title.
        /// </summary>
        public IGenericScalarTable GetScalarTablesOrHarmonicTableByName(string name)
        {
            TabPage page = this.GetScalarFunctionTabPageByName(name);
            if (page != null)
                return page.Control as IGenericScalarTable;

            HarmonicsTable harm = this.GetHarmonicTableByName(name);
            if (harm != null)
                return harm;

            return null;
        }

        /// <summary>
        /// Returns wfms of the tab where the controls are located.
        /// </summary>
        /// <param name="modes"></param>
        /// <param name="control"></param>
        /// <returns></returns>
        public IEnumerable<WaveformDisplay> GetWaveformDisplaysFromTab(WaveformDisplay.WfmSlaveMode[] modes, Control control)
        {
            // groups keeps the last outer page that was examined; the loop stops at the page
            // containing the control.
            DisplayPageTabbedGroups groups = null;
            foreach (TabPage page in this.GetTabPages())
            {
                groups = page.Control as DisplayPageTabbedGroups;

                bool equalPage = false;
                if (groups != null)
                {
                    foreach (TabPage innerPage in groups.GetTabPages())
                    {
                        if (innerPage.Control != null && innerPage.Control.Equals(control))
                        {
                            equalPage = true;
                            break;
                        }
                    }
                }

                // When no page contains the control, groups ends as the last outer page's groups,
                // and the displays of that page are returned.
                if (equalPage)
                    break;
            }

            // Yields the displays and scope displays of the chosen page.
            if (groups != null)
            {
                foreach (TabPage page in groups.GetTabPages())
                {
                    WaveformDisplay wfm = page.Control as WaveformDisplay;

                    Scope.Scope scope = page.Control as Scope.Scope;
                    if (scope != null)
                        wfm = scope.Display;

                    if (wfm != null)
                    {
                        // A null mode array means every display on that page, while an empty array
                        // yields nothing.
                        if (modes == null)
                            yield return wfm;
                        else
                        {
                            foreach (WaveformDisplay.WfmSlaveMode mode in modes)
                            {
                                if (wfm.Mode == mode)
                                    yield return wfm;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the player in the active, selected inner tab, or the player selected on an
        /// active paper; null otherwise.
        /// </summary>
        public Solrilor.VideoPlayer.EmguPlayerControl GetActiveVideoPlayer()
        {
            TabPage page = this.GetActiveTabPage();
            if (page != null && page.Selected)
            {
                if (page.Control is Solrilor.VideoPlayer.EmguPlayerControl)
                    return (Solrilor.VideoPlayer.EmguPlayerControl)page.Control;

                if (page.Control is DesignDocumentation)
                {
                    DesignDocumentation doc = (DesignDocumentation)page.Control;
                    ResizableSelection select = doc.PaperView.ElementSelection.ActiveElement as ResizableSelection;
                    if (select != null)
                        return select.ChildControl as Solrilor.VideoPlayer.EmguPlayerControl;
                }
            }
            return null;
        }

        /// <summary>
        /// Yields players in ordinary tabs only; players embedded in papers are not included.
        /// </summary>
        public IEnumerable<Solrilor.VideoPlayer.EmguPlayerControl> GetAllVideoPlayers()
        {
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage innerPage in groups.GetTabPages())
                    {
                        Solrilor.VideoPlayer.EmguPlayerControl player = innerPage.Control as Solrilor.VideoPlayer.EmguPlayerControl;
                        if (player != null)
                        {
                            yield return player;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flattens every inner tab of every outer page in tab order; outer pages without groups
        /// are skipped.
        /// </summary>
        public IEnumerable<TabPage> GetAllTabPages()
        {
            DisplayPageTabbedGroups groups = null;
            foreach (TabPage page in this.GetTabPages())
            {
                groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage innerPage in groups.GetTabPages())
                    {
                        yield return innerPage;
                    }
                }
            }
        }

        /// <summary>
        /// Called once per restored page description after the common restoration, so derived
        /// skeletons can restore their own data; it does nothing here.
        /// </summary>
        protected virtual void RestoreSpecialPageContent(DisplayPageInfo tabPage)
        {
        }

        /// <summary>
        /// Rebuilds the control of every outer page whose unique name matches a saved page
        /// description, then integrates every restored control as if it had just been created.
        /// </summary>
        public void RestoreDisplayPageContent(string filepath, List<DisplayPageInfo> tabPages)
        {
            if (tabPages == null)
                return;

            foreach (DisplayPageInfo tabPage in tabPages)
            {
                // Find the specified tabpage
                foreach (TabPage page in this.GetTabPages())
                {
                    // Only descriptions that hold a PageDescription are restored; other
                    // descriptions still reach RestoreSpecialPageContent.
                    if (page.UniqueName == tabPage.UniqueName && tabPage.Description is PageDescription)
                    {
                        PageDescription desc = (PageDescription)tabPage.Description;
                        // A brand-new groups object replaces the page's control, so stale inner
                        // tabs are not reused.
                        DisplayPageTabbedGroups groups = new DisplayPageTabbedGroups(ExternDisplayElements, ExternScalarTableElements);
                        this.IntegrateNewPage(groups);
                        // The groups object is wired and set as the page control before its
                        // content is loaded, so tabs it creates raise the handlers right away.
                        page.Control = groups;
                        // The two callbacks rebuild plugin controls and formula editors for tabs
                        // that the groups cannot create themselves.
                        groups.SetPageDescription(filepath, desc, true, this.CreateCustomTabPageControl, this.CreateTabPageControl);

                        // Each control type gets the integration its Add method would have given
                        // it; B and harmonics tables only get the font.
                        foreach (TabPage page1 in groups.GetTabPages())
                        {
                            if (page1.Control is WaveformDisplay)
                            {
                                WaveformDisplay display = (WaveformDisplay)page1.Control;
                                this.IntegrateNewWaveformDisplay(display);
                            }
                            if (page1.Control is ScalarFunctionTable_A)
                            {
                                ScalarFunctionTable_A sfunc = (ScalarFunctionTable_A)page1.Control;
                                this.IntegrateNewScalarTable(sfunc);
                            }
                            if (page1.Control is ScalarFunctionTable_B)
                            {
                                ScalarFunctionTable_B sfunc = (ScalarFunctionTable_B)page1.Control;
                                sfunc.Font = this.Font;
                            }
                            if (page1.Control is HarmonicsTable)
                            {
                                HarmonicsTable tab = (HarmonicsTable)page1.Control;
                                tab.Font = this.Font;
                            }
                            if (page1.Control is Scope.Scope)
                            {
                                Scope.Scope scope = (Scope.Scope)page1.Control;
                                this.IntegrateNewWaveformDisplay(scope.Display);
                            }
                            if (page1.Control is DesignDocumentation)
                            {
                                DesignDocumentation doc = (DesignDocumentation)page1.Control;
                                IntegrateDesignDocumentation(doc);
                            }
                        }
                    }
                }

                // Runs for every saved description, even one that matched no page.
                RestoreSpecialPageContent(tabPage);
            }
        }


        /// <summary>
        /// Must be called after restoring wfm displays and tables. Sets the dependent window for each
        /// table and wfm display and the display names of each wfm, table and harm table
        /// </summary>
        public void FinishSetDependentWindow()
        {
            // Run after all pages are restored, so names and data sources are resolved only once
            // every display they may refer to exists.
            foreach (TabPage page in this.GetTabPages())
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    foreach (TabPage page1 in groups.GetTabPages())
                    {
                        if (page1.Control is WaveformDisplay)
                        {
                            WaveformDisplay display = (WaveformDisplay)page1.Control;
                            display.FinishSetDisplayName();
                            //Need the XY DataSources only in case the the "rescue" procedure occured
                            display.FinishSetXYDataSources();
                        }
                        if (page1.Control is ScalarFunctionTable_A)
                        {
                            ScalarFunctionTable_A sfunc = (ScalarFunctionTable_A)page1.Control;
                            sfunc.FinishSetDisplayName();
                            
                        }
                        if (page1.Control is Solrilor.ScalarTables.ScalarTableB.ScalarFunctionTable_B)
                        {
                            Solrilor.ScalarTables.ScalarTableB.ScalarFunctionTable_B sfunc = (Solrilor.ScalarTables.ScalarTableB.ScalarFunctionTable_B)page1.Control;
                            sfunc.FinishSetDisplayName();
                        }
                        if (page1.Control is HarmonicsTable)
                        {
                            HarmonicsTable tab = (HarmonicsTable)page1.Control;
                            tab.FinishSetDisplayName();
                        }
                        if (page1.Control is Solrilor.VideoPlayer.EmguPlayerControl)
                        {
                            Solrilor.VideoPlayer.EmguPlayerControl player = (Solrilor.VideoPlayer.EmguPlayerControl)page1.Control;
                            player.FinishSetDisplayName();
                        }
                        if (page1.Control is Scope.Scope)
                        {
                            Scope.Scope scope = (Scope.Scope)page1.Control;
                            scope.FinishSetDisplayName();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a control to the active page under a numbered title, where the prefix gets a
        /// trailing space, and attaches the tag; it does nothing without an active groups page.
        /// </summary>
        public void CreateTabPage(string title, Control control, object tag)
        {
            TabPage activePage = this.ActiveTabPage;
            if (activePage != null)
            {
                DisplayPageTabbedGroups groups = activePage.Control as DisplayPageTabbedGroups;
                if (groups == null)
                    return;

                TabPage newTabPage = groups.AddTabPage(control, GetNewTabPageName(title + " "));
                newTabPage.Tag = tag;
            }
        }

        #endregion

        #region control dependent

        #region controls (addins)

        /// <summary>
        /// The control's unique name from the description becomes the window's unique name, so
        /// calling again with the same description toggles that window.
        /// </summary>
        public string CreateSingleDockableWindow(string title, Control control, CustomControlDescription desc, DockLocation dockLocation)
        {
            return CreateDockableWindow(desc.UniqueNameControl, title, control, desc, dockLocation);
        }

        /// <summary>
        /// A new GUID is used as the unique name, so every call creates a separate window.
        /// </summary>
        public string CreateDockableWindow(string title, Control control, object tag, DockLocation dockLocation)
        {
            return CreateDockableWindow(Guid.NewGuid().ToString(), title, control, tag, dockLocation);
        }

        /// <summary>
        /// Creates and shows a docking window with the given unique name; if one already exists, it
        /// is toggled between shown and hidden instead. Returns the unique name in both cases.
        /// </summary>
        public string CreateDockableWindow(string uniqueName, string title, Control control, object tag, DockLocation dockLocation)
        {
            // The lookup by unique name is what makes repeated calls toggle a window instead of
            // duplicating it.
            Content existing = this.DockingManager.Contents.FindUniqueName(uniqueName);
            if (existing != null)
            {
                // A visible window is hidden, and a hidden one is shown again.
                if (existing.Visible)
                {
                    this.DockingManager.HideContent(existing);
                }
                else
                {
                    this.DockingManager.ShowContent(existing);
                }

                return uniqueName;
            }

            // The tag is kept on the content, so layout code can later read the window's
            // description from it.
            Content content = DockingManager.Contents.Add(control, title);
            content.Tag = tag;
            content.UniqueName = uniqueName;
            // The window takes part in layout saving.
            content.SaveLayout = true;
            // All three sizes default to 750 by 240, converted by DIP.ToPixels.
            content.DisplaySize = Solrilor.Utils.GDI.DIP.ToPixels(new Size(750, 240));
            content.FloatingSize = Solrilor.Utils.GDI.DIP.ToPixels(new Size(750, 240));
            content.AutoHideSize = Solrilor.Utils.GDI.DIP.ToPixels(new Size(750, 240));
            ScrollableControl floatingWindow = null;
            // Right is both the initial value and the result for an unlisted dock location.
            State s = State.DockRight;
            switch (dockLocation)
            {
                case (DockLocation.Left): s = State.DockLeft;
                    break;
                case (DockLocation.Right): s = State.DockRight;
                    break;
                case (DockLocation.Top): s = State.DockTop;
                    break;
                case (DockLocation.Bottom): s = State.DockBottom;
                    break;
                case (DockLocation.Floating): s = State.Floating;
                    break;
                default:
                    break;
            }
            // The floating window returned through ref is not used afterwards.
            DockingManager.AddContentWithState(content, s, ref floatingWindow);

            // The handler is whatever C_OnPropertyChanged holds at this moment: null attaches
            // nothing, and a later assignment does not reach contents created earlier.
            content.PropertyChanged += C_OnPropertyChanged;
            this.DockingManager.ShowContent(content);
            return uniqueName;
        }

        /// <summary>
        /// Static, so all skeletons share the list of non-modal windows opened by CreateWindow.
        /// </summary>
        public static List<Form> Forms { get { return _forms; } }
        /// <summary>
        /// Entries are added in CreateWindow and removed in form_FormClosing.
        /// </summary>
        static List<Form> _forms = new List<Form>();

        /// <summary>
        /// The setter replaces the whole list.
        /// </summary>
        public List<ICustomLayoutIdentifier> CustomIdentifierLayouts
        {
            get { return _customIdentifierLayouts; }
            set { _customIdentifierLayouts = value; }
        }        

        /// <summary>
        /// Generates a GUID unique name for the window.
        /// </summary>
        public Form CreateWindow(string title, Control control, bool modal, CustomControlDescription desc)
        {
            return CreateWindow(Guid.NewGuid().ToString(), title, control, modal, desc);
        }

        /// <summary>
        /// Wraps a control in a new Form; a modal form is shown and closed before the method
        /// returns null, while a non-modal form is tracked in Forms and returned.
        /// </summary>
        public Form CreateWindow(string uniqueName, string title, Control control, bool modal, CustomControlDescription desc)
        {
            string newUniqueName = uniqueName;
            int i = 0;
            // Appends a counter while an open form already has the name: "tool" becomes "tool0",
            // then "tool1".
            while (FindWindow(uniqueName))
            {
                uniqueName = newUniqueName + i.ToString();
                i++;
            }

            Form form = new Form();
            form.Name = uniqueName;
            control.Dock = DockStyle.Fill;
            // A Form passed as the control is turned into a borderless child form, so it can be
            // hosted inside the new form.
            if (control is Form)
            {
                Form test = (Form)control;
                test.TopLevel = false;
                test.FormBorderStyle = FormBorderStyle.None;
                test.Visible = true;
            }
            form.Controls.Add(control);
            form.StartPosition = FormStartPosition.CenterParent;
            form.Text = title;
            // A modal form blocks until it is closed; it is never added to Forms and never gets
            // the description.
            if (modal)
            {
                form.ShowDialog();
                return null;
            }
            else
            {
                // The description on the form's Tag lets layout code identify tracked windows
                // later.
                form.Tag = desc;
                Forms.Add(form);
                form.FormClosing += form_FormClosing;
                form.Show();
                return form;
            }
        }

        /// <summary>
        /// Static to match the static list; it unsubscribes first, so a form is handled at most
        /// once.
        /// </summary>
        private static void form_FormClosing(object sender, FormClosingEventArgs e)
        {
            Form form = (Form)sender;
            form.FormClosing -= form_FormClosing;
            // Forms closing together with their owner stay in Forms; any other close removes them.
            if (e.CloseReason != CloseReason.FormOwnerClosing)
            {
                TabbedSkeleton.Forms.Remove(form);
            }
        }

        /// <summary>
        /// Looks at every form the application has open, not only those made by CreateWindow; the
        /// name comparison is exact and case-sensitive.
        /// </summary>
        public bool FindWindow(string uniqueName)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Name.Equals(uniqueName))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the inner tab whose control equals the editor; null when the editor is not in any
        /// tab.
        /// </summary>
        public TabPage FindFormelEditorTabPage(SingleFormelEditor editor)
        {
            foreach (TabPage page in this.GetAllTabPages())
            {
                if (page.Control != null && page.Control.Equals(editor))
                    return page;
            }

            return null;
        }

        /// <summary>
        /// A forced close skips the confirmation dialog; otherwise closing needs a Yes, and
        /// anything else cancels.
        /// </summary>
        public void AskIfUserWantsToCloseTab(TGCloseRequestEventArgs e)
        {
            // Forced closes still save formula editors, because autoSave is passed as true in both
            // paths.
            if (e.ForceClosing)
            {
                CloseTab(e, true);
                return;
            }

            DialogResult result = Win32Dialogs.MsgBox.Show(SkeletonsResources.CloseThisPanel, SkeletonsResources.Confirmation, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result != DialogResult.Yes)
            {
                e.Cancel = true;
                return;
            }

            CloseTab(e, true);
        }

        /// <summary>
        /// Removes and disposes a tab itself, after saving a formula editor when autoSave is set.
        /// </summary>
        private void CloseTab(TGCloseRequestEventArgs e, bool autoSave)
        {
            if (autoSave)
            {
                if (e.TabPage.Control is SingleFormelEditor)
                {
                    SingleFormelEditor editor = (SingleFormelEditor)e.TabPage.Control;
                    FormulaEditorManager.SaveFormula(editor);
                }
            }

            // Cancel is set on purpose: the tab is removed and disposed right here, so the
            // framework's own close handling must not run as well.
            e.Cancel = true;
            e.TabControl.TabPages.Remove(e.TabPage);
            // The control is disposed first, which raises its Disposed handlers, for example
            // WaveformDisplay_OnDisposed, and then the page itself.
            if (e.TabPage.Control != null)
                e.TabPage.Control.Dispose();
            e.TabPage.Dispose();            
        }

        /// <summary>
        /// Fills a restored docking content with the control described in the layout: a plugin
        /// control, a hint label when the plugin is missing, or just a layout refresh for built-in
        /// controls. Exceptions are swallowed, and the description always ends up on the Tag.
        /// </summary>
        public void CreateCustomControl(string filepath, Content content, CustomControlDescription desc, List<Content> noPluginFound)
        {
            // Both inputs are required; a null list returns before anything is changed.
            if (content == null || noPluginFound == null)
                return;


            try
            {
                // Without a plugin name, the content keeps its existing control, and only an
                // ICustomerLayout control receives the saved XML layout.
                if (string.IsNullOrEmpty(desc.UniqueNameAddIn))
                {
                    if (content.Control is ICustomerLayout)
                    {
                        ICustomerLayout ctrl = (ICustomerLayout)content.Control;
                        ctrl.SetXmlLayout(filepath, desc.XmlLayout);
                    }
                }
                else
                {
                    // The plugin is looked up by the add-in's unique name in the core's loaded
                    // plugins.
                    IAddIn plugin = MefCore.FindPlugin(desc.UniqueNameAddIn);
                    if (plugin == null)
                    {
                        // Plugin not found, store the description in a list so 
                        // that we can inform the user about that later on
                        if (content.Visible)
                            noPluginFound.Add(content);

                        // Only contents that were visible are reported to the user later, but
                        // every content with a missing plugin gets the hint label.
                        content.Control = GetLabel(string.Format(SkeletonsResources.PluginNotFoundOrDeactivated, Path.GetFileName(desc.DllPath)));
                    }
                    else
                    {
                        // The discard receives a second output that is not used here.
                        Control externControl = plugin.CreateControl(desc.UniqueNameControl, out var _, desc.XmlLayout);
                        if (externControl == null)
                        {
                            // Plugin not found, store the description in a list so 
                            // that we can inform the user about that later on
                            if (content.Visible)
                                noPluginFound.Add(content);

                            content.Control = GetLabel(string.Format(SkeletonsResources.PluginControlCouldNotBeCreated, Path.GetFileName(desc.DllPath)));
                        }

                        externControl.Dock = DockStyle.Fill;
                        content.Control = externControl;
                        // Plugin controls get their Office 2003 background colour turned off, so
                        // their own colours are kept.
                        content.Office2003BackColor = Office2003Color.Disable;
                        if (content.Control is ICustomerLayout)
                        {
                            ICustomerLayout ctrl = (ICustomerLayout)content.Control;
                            ctrl.SetXmlLayout(filepath, desc.XmlLayout);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs even after a swallowed exception, so later layout saves can still read the
                // description from the Tag.
                content.Tag = desc;
            }
        }

        /// <summary>
        /// Restores the control for the passed tab with the information of the description
        /// </summary>
        /// <param name="page"></param>
        /// <param name="desc"></param>
        public void CreateCustomTabPageControl(string filepath, TabPage page, CustomControlDescription desc)
        {
            // Everything runs under a catch-all, so a failing plugin never interrupts the page
            // restoration that called this.
            try
            {
                // Looks the add-in up by unique name first; the Identifier is used only when no
                // plugin with that name is loaded.
                IAddIn plugin = MefCore.FindPlugin(desc.UniqueNameAddIn);
                if (plugin == null)
                {
                    // Alternative search for identifiers
                    bool sucess = false;
                    if (!String.IsNullOrEmpty(desc.Identifier))
                    {
                        // Searches every assembly loaded in the AppDomain, so types from
                        // assemblies not loaded as plugins can be found too.
                        Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                        foreach (Assembly ass in allAssemblies)
                        {
                            // Only types compatible with ICustomerLayout, as reported by
                            // InspectorTools, are considered.
                            IList<Type> customLayoutTypeResults = Plugin.Utils.InspectorTools.SearchCompatibleTypes(ass, typeof(ICustomerLayout));
                            foreach (Type t in customLayoutTypeResults)
                            {
                                // A type matches when one of its GuidAttributes has a Value equal
                                // to the saved Identifier; the comparison is ordinal and
                                // case-sensitive.
                                object[] guids = t.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), true);
                                foreach (System.Runtime.InteropServices.GuidAttribute att in guids)
                                {
                                    // The first matching type in assembly order wins, and the
                                    // three breaks below stop every loop.
                                    if (desc.Identifier.Equals(att.Value))
                                    {
                                        // Activator.CreateInstance needs a public parameterless
                                        // constructor; one that is missing throws and ends in the
                                        // catch below.
                                        object obj = Activator.CreateInstance(t);
                                        if (obj is Control)
                                        {
                                            page.Control = (Control)obj;
                                            if (page.Control is ICustomerLayout)
                                                ((ICustomerLayout)page.Control).SetXmlLayout(filepath, desc.XmlLayout);
                                            sucess = true;
                                            break;
                                        }
                                    }
                                }
                                if (sucess)
                                    break;
                            }
                            if (sucess)
                                break;
                        }
                    }

                    // No plugin and no matching type: the page shows a hint naming the expected
                    // DLL file instead of an empty area.
                    if (!sucess)
                    {
                        // Plugin not found, show a hint instead of the control
                        page.Control = GetLabel(string.Format(SkeletonsResources.PluginNotFoundOrDeactivated, Path.GetFileName(desc.DllPath)));
                    }
                }
                else
                {
                    // A plugin that returns null for this control name also gets a hint label.
                    Control externControl = plugin.CreateControl(desc.UniqueNameControl, out var _, desc.XmlLayout);
                    if (externControl == null)
                        page.Control = GetLabel(string.Format(SkeletonsResources.PluginControlCouldNotBeCreated, Path.GetFileName(desc.DllPath)));
                    else
                        page.Control = externControl;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The description is always stored on the page's Tag, even after a failure.
                page.Tag = desc;
            }
        }

        /// <summary>
        /// Builds the full-size centred hint label shown in place of a missing plugin control.
        /// </summary>
        private Label GetLabel(string text)
        {
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.AutoSize = false;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Text = text;
            // Keeps the default font family and sets the size to 12 points.
            label.Font = new System.Drawing.Font(label.Font.Name, 12);

            return label;
        }

        /// <summary>
        /// Restores the control for the passed tab with the information of the description
        /// </summary>
        /// <param name="page"></param>
        /// <param name="desc"></param>
        public void CreateTabPageControl(TabPage page, TabDescription desc)
        {
            // Only the two formula editor identifiers are handled here; any other identifier
            // leaves the page unchanged.
            if (desc.ControlIdentifier.Equals("formelEditor") || desc.ControlIdentifier.Equals("formulaEditor"))
            {
                // The saved XML layout holds the formula's file path, its zip entry name and
                // whether it is the main formula.
                FormulaDescription formulaDesc = ObjectHelper.DeserializeObject<FormulaDescription>(desc.XmlLayout);

                string filepath = formulaDesc.FilePath;
                string zipFullname = formulaDesc.ZipFullname;

                // Without a saved path, the experiment set's own file is used, which suits
                // formulas stored inside the set.
                if (string.IsNullOrEmpty(filepath))
                {
                    filepath = ExperimentHandle.ExperimentSet.Filepath;
                }

                // A relative path is resolved against the experiment folder; if that file is
                // missing, the experiment set file is used again, for example "calc.for" with no
                // such file falls back to the set.
                if (!Path.IsPathRooted(filepath))
                {
                    filepath = Path.Combine(ExperimentHandle.ExperimentPath, filepath);
                    if (!File.Exists(filepath))
                    {
                        filepath = ExperimentHandle.ExperimentSet.Filepath;
                    }
                }

                string ext = Path.GetExtension(filepath).ToLower();
                // A zip entry name together with a path that is not a ".zip" means the path is
                // wrong for the entry, so the experiment set path is used instead.
                if (!string.IsNullOrEmpty(zipFullname) && !ext.Equals(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    filepath = ExperimentHandle.ExperimentSetFilepath;
                }

                ext = Path.GetExtension(filepath).ToLower();
                // If the file or the entry inside it is missing, the tab is closed rather than
                // restored empty.
                if (!ZipHelper.FileExists(filepath, zipFullname))
                {
                    page.Close(true);
                    return;
                }

                // The editor comes from the manager, so it is part of the manager's editor list.
                SingleFormelEditor editor = FormulaEditorManager.CreateFormulaEditor();

                // If the experiment set is set to include externals at first, we need to set the special event
                // to change the path to the pass on the externals
                if (ExperimentHandle.ExperimentSet != null && ExperimentHandle.ExperimentSet.Settings.ExternalsIncluded)
                {
                    // When externals are included in the set, each loaded formula text is passed
                    // through PackageFinalizer so that references point at the packaged copies.
                    editor.FormulaLoaded = (formelEditor) =>
                    {
                        PackageFinalizer finalizer = new PackageFinalizer(this, ExperimentHandle.ExperimentSet);
                        formelEditor.Text = finalizer.ParseFormulaStatements(formelEditor.Text);
                    };
                }

                // Three cases: a plain file path, an entry read from an opened zip set, or only a
                // provisional zip name that has not been loaded yet.
                if (string.IsNullOrEmpty(zipFullname))
                {
                    editor.LoadFormula(filepath, formulaDesc.IsMainFormula);
                }
                else if (ext.Equals(".zip"))
                {
                    // The set is opened only for reading the entry and is disposed as soon as the
                    // editor has loaded it.
                    using (ExperimentSet set = ExperimentSet.OpenExperimentSet(filepath))
                    {
                        ZipContentFile<string> contentFile = set.GetContentFile<string>(zipFullname);
                        editor.LoadFormula(contentFile, formulaDesc.IsMainFormula);
                    }
                }
                else
                {
                    // Reached when an entry name is present but the path is not a zip; only the
                    // provisional name is recorded.
                    editor.SetProvisionalZipFullname(zipFullname);
                }

                page.Control = editor;
                // The title is derived from the editor's file or zip name, as everywhere else for
                // formula tabs.
                SetTabPageTitle(page, editor);
            }
        }

        /// <summary>
        /// Asks whether to remove docking windows whose plugin is missing, with a singular or
        /// plural message; an empty list shows nothing.
        /// </summary>
        public void NoPluginFound(List<Content> noPluginFound)
        {
            if (noPluginFound == null)
                return;


            // One missing plugin and several missing plugins get different wording, but both lead
            // to the same removal.
            if (noPluginFound.Count == 1)
            {
                DialogResult res = Win32Dialogs.MsgBox.Show(SkeletonsResources.PluginNotFound, SkeletonsResources.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (res == DialogResult.Yes)
                {
                    this.RemovePluginContent(noPluginFound);
                }
            }
            else if (noPluginFound.Count > 1)
            {
                DialogResult res = Win32Dialogs.MsgBox.Show(SkeletonsResources.PluginsNotFound, SkeletonsResources.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (res == DialogResult.Yes)
                {
                    RemovePluginContent(noPluginFound);
                }
            }
        }

        /// <summary>
        /// Removes every listed content from the docking manager without any further check.
        /// </summary>
        public void RemovePluginContent(List<Content> plugins)
        {
            foreach (Content content in plugins)
            {
                DockingManager.Contents.Remove(content);
            }
        }

        /// <summary>
        /// Tells the application which control is active, meaning the active inner tab's control or
        /// null, and does nothing while no handle has been set.
        /// </summary>
        public void SetActivePage()
        {
            Control control = null;
            TabPage page = this.ActiveTabPage;
            if (page != null)
            {
                DisplayPageTabbedGroups groups = page.Control as DisplayPageTabbedGroups;
                if (groups != null)
                {
                    TabPage innerPage = groups.ActiveTabPage;
                    if (innerPage != null)
                        control = innerPage.Control;
                }
            }

            // Null is passed on as well, so the application also learns when no inner control is
            // active.
            if (this._appHandle != null)
                this._appHandle.SetActiveTabControl(control);
        }

        private void InitializeComponent()
        {
            ((ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            this.Name = "TabbedSkeleton";
            this.Size = new Size(576, 299);
            ((ISupportInitialize)this).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #endregion

        #region formula editor

        /// <summary>
        /// Null until InitializeFormulaEditor runs; members that use it assume that method has
        /// already been called.
        /// </summary>
        FormulaEditorManager _formulaEditorManager;

        /// <summary>
        /// The private setter means only InitializeFormulaEditor replaces the manager.
        /// </summary>
        public FormulaEditorManager FormulaEditorManager
        {
            get { return _formulaEditorManager; }
            private set { _formulaEditorManager = value; }
        }

        /// <summary>
        /// Created by InitializeFormulaEditor and handed to the formula editor manager; its
        /// Updating event refreshes all displays and tables.
        /// </summary>
        private ExternFormulaElements _externFormulaElements;

        /// <summary>
        /// Grands access to the extern formula elements and thus the server side of the new functions
        /// </summary>
        public IExternFormulaEditor ExternFormulaElements
        {
            // Reads through the manager, so using it before InitializeFormulaEditor fails on a
            // null manager.
            get { return FormulaEditorManager.ExternFormulaElements; }
        }

        #region commands
        /// <summary>
        /// These five commands are created at the end of InitializeFormulaEditor; until then the
        /// command properties return null.
        /// </summary>
        private ICommand _functionBrowserCommand;
        private ICommand _tracesCommand;
        private ICommand _resultsCommand;
        private ICommand _helpCommand;
        private ICommand _errorsCommand;
        /// <summary>
        /// Raised only by the visibility setters below.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with the given name; nothing happens without subscribers.
        /// </summary>
        private void RaisePropertyChangedEvent(string propertyChanged)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChanged));
        }
        #endregion
        /// <summary>
        /// Updates the formula's tab title after the manager reports a rename; editors without a
        /// tab are ignored.
        /// </summary>
        private void FormulaEditorManager_RenamedEventArgs(object sender, RenamedEventArgs e)
        {
            TabPage page = this.FindFormelEditorTabPage(e.FormelEditor);
            if (page != null)
                SetTabPageTitle(page, e.FormelEditor);
        }

        /// <summary>
        /// The manager's close request closes the editor's tab through the page itself.
        /// </summary>
        private void FormulaEditorManager_CloseEditor(object sender, FormelEditorEventArgs e)
        {
            TabPage page = this.FindFormelEditorTabPage(e.Editor);
            if (page == null)
                return;

            // Passes true to Close, as CreateTabPageControl does when closing a tab whose file is
            // missing.
            page.Close(true);
        }

        /// <summary>
        /// A save request from the manager saves whatever the active tab holds, formula or layout.
        /// </summary>
        private void _formulaEditorManager_SaveCurrentFile(object sender, EventArgs e)
        {
            this.SaveSpecificFile();
        }

        /// <summary>
        /// After a calculation, tables, displays and documentation are refreshed.
        /// </summary>
        private void _FormulaEditor_CalculationFinished(object sender, EventArgs e)
        {
            this.UpdateControlStatus();
        }

        /// <summary>
        /// Debug steps may be reported from another thread, so the call is marshalled to the UI
        /// thread with Invoke before controls are refreshed.
        /// </summary>
        private void FormulaEditor_DebugNextStep(object sender, NextStepEvent e)
        {
            // Invoke blocks the reporting thread until the UI has finished refreshing.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<object, NextStepEvent>(FormulaEditor_DebugNextStep), new object[] { sender, e });
                return;
            }
            this.UpdateControlStatus();
        }

        /// <summary>
        /// Step-over uses the same marshal-then-refresh approach as next-step.
        /// </summary>
        private void FormulaEditor_DebugStepOver(object sender, NextStepEvent e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<object, NextStepEvent>(FormulaEditor_DebugStepOver), new object[] { sender, e });
                return;
            }
            this.UpdateControlStatus();
        }

        /// <summary>
        /// Sets up the formula editor manager and its five tool windows; it needs DockingManager to
        /// be assigned, and it must run before the formula members and visibility properties are
        /// used.
        /// </summary>
        public void InitializeFormulaEditor(ISaveLoadApplication appHandle)
        {
            // The extern formula elements get this skeleton and the application handle, and their
            // Updating event refreshes controls.
            _externFormulaElements = new ExternFormulaElements(this, appHandle);
            _externFormulaElements.Updating += externFormulaElements_Updating;
            // The manager captures the calling thread's SynchronizationContext, so this method
            // should run on the UI thread.
            this.FormulaEditorManager = new FormulaEditorManager(SynchronizationContext.Current, this.ExternDisplayElements, this.ExternScalarTableElements, _externFormulaElements);
            this.FormulaEditorManager.FormulaFilepathChanged += _formulaEditorManager_FormulaFilepathChanged;
            this.FormulaEditorManager.MainFormulaChanged += _formulaEditorManager_MainFormulaChanged;
            this.FormulaEditorManager.ActiveFormulaEditorChanged += _formulaEditorManager_ActiveFormulaEditorChanged;
            this.FormulaEditorManager.CalculationFinished += _FormulaEditor_CalculationFinished;
            this.FormulaEditorManager.SessionManager.DebugNextStep += FormulaEditor_DebugNextStep;
            this.FormulaEditorManager.SessionManager.DebugStepOver += FormulaEditor_DebugStepOver;
            this.FormulaEditorManager.SaveCurrentFile += _formulaEditorManager_SaveCurrentFile;
            this.FormulaEditorManager.Renamed += FormulaEditorManager_RenamedEventArgs;
            this.FormulaEditorManager.CloseEditor += FormulaEditorManager_CloseEditor;
            // The extern elements are passed again after construction, together with the formula
            // elements.
            this.FormulaEditorManager.SetExternElements(this.ExternDisplayElements, this.ExternScalarTableElements, _externFormulaElements);

            // Each formula tool window is registered with a fixed unique name;
            // ResetAllContentPositions and the Is…Visible properties look them up by that name.
            FunctionBrowser fbrow = FormulaEditorManager.FunctionBrowser;
            fbrow.Font = this.Font;
            Content content = DockingManager.Contents.Add(fbrow, SkeletonsResources.FunctionBrowserWindow);
            content.UniqueName = "FunctionBrowserControl";
            // Docked on the left, then hidden at once, so the windows start closed until a command
            // shows them.
            DockingManager.AddContentWithState(content, State.DockLeft);
            // Hiding right after adding lets the window's dock state be stored while it stays out
            // of view.
            DockingManager.HideContent(content);

            HelpControl hpcontrol = FormulaEditorManager.HelpControl;
            hpcontrol.Font = this.Font;
            content = DockingManager.Contents.Add(hpcontrol, SkeletonsResources.HelpWindow);
            content.UniqueName = "HelpControl";
            DockingManager.AddContentWithState(content, State.DockLeft);
            DockingManager.HideContent(content);

            Traces trControl = FormulaEditorManager.TracesControl;
            trControl.Font = this.Font;
            content = DockingManager.Contents.Add(trControl, SkeletonsResources.TracesWindow);
            content.UniqueName = "TracesControl";
            DockingManager.AddContentWithState(content, State.DockLeft);
            DockingManager.HideContent(content);

            ResultBrowser resBrow = FormulaEditorManager.ResultBrowser;
            resBrow.Font = this.Font;
            content = DockingManager.Contents.Add(resBrow, SkeletonsResources.ResultsWindow);
            content.UniqueName = "ResultBrowser";
            DockingManager.AddContentWithState(content, State.DockLeft);
            DockingManager.HideContent(content);

            ErrorControl errControl = FormulaEditorManager.ErrorControl;
            errControl.Font = this.Font;
            content = DockingManager.Contents.Add(errControl, SkeletonsResources.ErrorWindow);
            content.UniqueName = "ErrorControl";
            DockingManager.AddContentWithState(content, State.DockLeft);
            DockingManager.HideContent(content);

            // Each command flips the matching visibility property, and CanOpen always allows
            // execution.
            _functionBrowserCommand = new Solrilor.Utils.Command.RelayCommand(new Action(() => { IsFunctionBrowserVisible = !IsFunctionBrowserVisible; }), CanOpen);
            _tracesCommand = new Solrilor.Utils.Command.RelayCommand(new Action(() => { IsTracesControlVisible = !IsTracesControlVisible; }), CanOpen);
            _resultsCommand = new Solrilor.Utils.Command.RelayCommand(new Action(() => { IsResultsControlVisible = !IsResultsControlVisible; }), CanOpen);
            _helpCommand = new Solrilor.Utils.Command.RelayCommand(new Action(() => { IsHelpControlVisible = !IsHelpControlVisible; }), CanOpen);
            _errorsCommand = new Solrilor.Utils.Command.RelayCommand(new Action(() => { IsErrorControlVisible = !IsErrorControlVisible; }), CanOpen);
        }

        /// <summary>
        /// Mentions all scalar tables to update their content.
        /// Should be called after an external event has been executed.
        /// </summary>
        public void UpdateControlStatus()
        {
            // A tables are invalidated only in ordinary tabs, since GetAllScalarFunctionTables
            // skips documentation.
            foreach (ScalarFunctionTable_A scfunc in GetAllScalarFunctionTables())
                scfunc.InvalidateAll();

            // B tables, including those embedded in papers, redraw their grids before their values
            // are updated.
            foreach (ScalarFunctionTable_B scfunc in GetAllScalarFunctionTables_B(true))
                scfunc.InvalidateDataGridView();

            // Runs a second enumeration of B tables, this time to update values.
            UpdateScalarTableValues();

            // Every display is refreshed at once, including slaves, scope displays and displays
            // inside papers.
            foreach (WaveformDisplay display in GetAllWaveformDisplays(true, true, true))
            {
                display.RefreshImmediately();
            }

            // Next up, sign documentations as dirty
            foreach (DesignDocumentation doc in GetAllDocumentationPages())
            {
                // Text editor elements on papers refresh their document variables, so computed
                // values appear in the text.
                List<DesignPanel> panelList = doc.PaperView.GetDesignPanels();
                foreach (DesignPanel panel in panelList)
                {
                    foreach (ResizableSelection r in panel.ResizableItems)
                    {
                        if (r.ChildControl is TextEditorElement)
                        {
                            TextEditorElement ed = (TextEditorElement)r.ChildControl;
                            ed.UpdateDocumentVariables();
                        }
                    }
                }

                // The flag marks the paper as needing an update, and it is set for every paper
                // whether or not it has text elements.
                doc.PaperView.NeedsUpdate = true;
            }
        }

        /// <summary>
        /// Updates the values of every B table, including those embedded in papers.
        /// </summary>
        private void UpdateScalarTableValues()
        {
            foreach (ScalarFunctionTable_B scfunc in GetAllScalarFunctionTables_B(true))
                scfunc.UpdateValues();
        }

        /// <summary>
        /// Detaches the handlers that InitializeFormulaEditor attached and disposes the manager; it
        /// does nothing if the manager was never created.
        /// </summary>
        private void DisposeFormulaEditorManager()
        {
            if(_externFormulaElements!=null)
                _externFormulaElements.Updating -= externFormulaElements_Updating;

            if (FormulaEditorManager != null)
            {
                this.FormulaEditorManager.FormulaFilepathChanged -= _formulaEditorManager_FormulaFilepathChanged;
                this.FormulaEditorManager.MainFormulaChanged -= _formulaEditorManager_MainFormulaChanged;
                this.FormulaEditorManager.ActiveFormulaEditorChanged -= _formulaEditorManager_ActiveFormulaEditorChanged;
                this.FormulaEditorManager.CalculationFinished -= _FormulaEditor_CalculationFinished;
                this.FormulaEditorManager.SessionManager.DebugNextStep -= FormulaEditor_DebugNextStep;
                this.FormulaEditorManager.SessionManager.DebugStepOver -= FormulaEditor_DebugStepOver;

                this.FormulaEditorManager.Dispose();
            }
        }

        /// <summary>
        /// A known editor is brought to the front by selecting its tab; with no editor, the file is
        /// loaded into a new tab through LoadNewFormulaEditorIntoTab.
        /// </summary>
        private void _formulaEditorManager_ActiveFormulaEditorChanged(object sender, ActiveFormulaEditorEvent e)
        {
            if (e.Editor != null)
            {
                foreach (TabPage page in this.GetAllTabPages())
                {
                    if (page.Control != null && page.Control.Equals(e.Editor))
                    {
                        page.Selected = true;
                    }
                }
            }
            else
            {
                // The event's path, zip name and load settings are passed straight on.
                LoadNewFormulaEditorIntoTab(e.Filepath, e.FullName, e.Settings);
            }
        }        

        /// <summary>
        /// Double-clicking selects the stored last interpreter error in the formula editor manager.
        /// </summary>
        private void statusPanelFormulaEditor_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            _formulaEditorManager.SelectError(_lastInterpreterError);
        }

        /// <summary>
        /// Passed to SelectError in the double-click handler.
        /// </summary>
        InterpreterError _lastInterpreterError;

        #region commands
        /// <summary>
        /// Always allows the toggle commands to run.
        /// </summary>
        private bool CanOpen()
        {
            return true;
        }

        /// <summary>
        /// Null until InitializeFormulaEditor has created the commands.
        /// </summary>
        public ICommand FunctionBrowserCommand
        {
            get { return _functionBrowserCommand; }
        }

        public ICommand TracesCommand
        {
            get { return _tracesCommand; }
        }

        public ICommand ResultsCommand
        {
            get { return _resultsCommand; }
        }

        public ICommand HelpCommand
        {
            get { return _helpCommand; }
        }

        public ICommand ErrorsCommand
        {
            get { return _errorsCommand; }
        }
        #endregion

        /// <summary>
        /// Builds a formula tab title and tooltip, for example "calc.for - Zip (Main)" for a main
        /// formula loaded from a zip entry, with " | " and the external-formula text appended for
        /// external formulas.
        /// </summary>
        private void SetTabPageTitle(TabPage tabPage, SingleFormelEditor editor)
        {
            StringBuilder sb = new StringBuilder();

            // A zip entry name takes priority over the file name; " - Zip" is added only when the
            // content file is actually loaded.
            if (!string.IsNullOrEmpty(editor.ZipFullname))
            {
                sb.Append(editor.ZipFullname);
                if (editor.ZipContentFile != null)
                {
                    sb.Append(" - Zip");
                }
            }
            else
            {
                sb.Append(Path.GetFileName(editor.Filepath));
            }

            // The main formula is marked with " (Main)" after the name.
            if (editor.IsMainFormula)
            {
                sb.Append(" (Main)");
            }

            // Only external formulas get their full path as tooltip, and all others have it
            // cleared.
            if (editor.IsExternalFormula)
            {
                sb.AppendFormat(" | {0}", SkeletonsResources.ExternalFormula);
                tabPage.ToolTip = editor.FullFilepath;
            }
            else
            {
                tabPage.ToolTip = "";
            }

            // Assigning the title also replaces any title the user set by hand.
            tabPage.Title = sb.ToString();
        }

        /// <summary>
        /// Refreshes the title of every tab holding the editor whose main-formula flag changed.
        /// </summary>
        private void _formulaEditorManager_MainFormulaChanged(object sender, MainFormulaChangedEventArgs e)
        {
            foreach (TabPage page in this.GetAllTabPages())
            {
                if (page.Control != null && page.Control.Equals(e.Editor))
                {
                    SetTabPageTitle(page, e.Editor);
                }
            }
        }

        /// <summary>
        /// Refreshes the title of the editor's tab after its file path changed, for example after
        /// Save As.
        /// </summary>
        private void _formulaEditorManager_FormulaFilepathChanged(object sender, FilepathChangedEventArgs e)
        {
            foreach (TabPage page in this.GetAllTabPages())
            {
                if (page.Control != null && page.Control.Equals(e.Editor))
                {
                    SetTabPageTitle(page, e.Editor);
                }
            }
        }

        /// <summary>
        /// The Updating event may come from another thread; the refresh is marshalled to the UI
        /// thread with a blocking Invoke.
        /// </summary>
        private void externFormulaElements_Updating(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<object, EventArgs>(externFormulaElements_Updating), new object[] { sender, e });
                return;
            }
            this.UpdateControlStatus();
        }

        /// <summary>
        /// Adds a numbered page and an empty new formula editor on it.
        /// </summary>
        public void AddNewFormulaPage(string title, bool newFormulaEditor)
        {
            AddNewFormulaPage(title, newFormulaEditor, null, null, false);
        }

        /// <summary>
        /// The page title is numbered by AddNewPage; the editor then goes to whichever page is
        /// active afterwards.
        /// </summary>
        public void AddNewFormulaPage(string title, bool newFormulaEditor, string filepath, string zipFullname, bool isMainEditor)
        {
            this.AddNewPage(title);

            // The editor prefix is always "Formula ", whatever page title was passed.
            if (newFormulaEditor)
                this.AddNewFormulaEditor("Formula ", filepath, zipFullname, isMainEditor);
        }

        /// <summary>
        /// Adds a new, unsaved formula editor with a generated file name.
        /// </summary>
        public void AddNewFormulaEditor(string title)
        {
            this.AddNewFormulaEditor(title, null, null, false);
        }

        /// <summary>
        /// Three cases: no file gives a new editor with a free name, a file gives an editor for it,
        /// and a file with a zip entry gives an editor loaded from the set's entry.
        /// </summary>
        public void AddNewFormulaEditor(string title, string filepath, string zipFullname, bool isMainEditor)
        {
            string newTabPageTitle = "";

            ExperimentSet set = ExperimentHandle.ExperimentSet;
            // Example: prefix "Formula " with "Formula 1.for" already in the set gives "Formula
            // 2.for" as both provisional name and tab title.
            if (string.IsNullOrEmpty(filepath))
            {
                newTabPageTitle = GetNewTabPageFormulaFileName(title, set);

                this.AddPageIfNoneExisting();
                SingleFormelEditor editor = FormulaEditorManager.CreateFormulaEditor();
                // The generated name is only provisional; nothing is written to the set at this
                // point.
                editor.SetProvisionalZipFullname(newTabPageTitle);
                AddNewTabPage(newTabPageTitle, editor, false);
            }
            else if (string.IsNullOrEmpty(zipFullname))
            {
                // An editor for an existing file is created before a page is ensured; the tab
                // title stays the empty string set above.
                SingleFormelEditor editor = FormulaEditorManager.CreateFormulaEditor(filepath, isMainEditor);
                this.AddPageIfNoneExisting();
                AddNewTabPage(newTabPageTitle, editor, false);
            }
            else
            {
                // The entry is read from the current experiment set; an unknown entry adds
                // nothing.
                ZipContentFile<string> zipFile = set.GetContentFile<string>(zipFullname);
                if (zipFile != null)
                {
                    SingleFormelEditor editor = FormulaEditorManager.CreateFormulaEditor(zipFile, isMainEditor);
                    this.AddPageIfNoneExisting();
                    AddNewTabPage(newTabPageTitle, editor, false);
                }
            }
        }

        /// <summary>
        /// Checks the names of the the pages and the formulas quickly. 
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public string GetNewTabPageFormulaFileName(string prefix, ExperimentSet set)
        {
            int i = 1;
            string title = null;

            // Increments from 1 until a name is neither the prefix of any inner tab title nor a
            // formula key in the set; a name matching either check is skipped.
            do
            {
                //Check the formula editors
                title = prefix + i.ToString() + ".for";
                i++;
            }
            while (GetTabPageWhichStartsByName(title) != null || set.Formulas.ContainsKey(title));

            return title;
        }

        /// <summary>
        /// Opens a formula file or zip entry in an editor tab, reuses an existing editor or the
        /// main editor when asked, and then applies the main flag and jumps to a function. A
        /// missing file or entry returns silently.
        /// </summary>
        public void LoadNewFormulaEditorIntoTab(string filepath, string zipFullname, FormulaLoadSettings settings)
        {
            // The file must exist on disk, even when the formula lives inside a zip.
            if (!File.Exists(filepath))
                return;

            // Check if we need to check if zip path exists
            if (!string.IsNullOrEmpty(zipFullname))
            {
                // The set is opened only to check the entry and is closed again before loading.
                using (ExperimentSet set = ExperimentSet.OpenExperimentSet(filepath))
                {
                    if (!set.Find(zipFullname))
                        return;
                }
            }

            // The title uses the entry name for zip formulas and the file name otherwise; for
            // example "calc.for" in a zip becomes "calc.for - Zip".
            string title;
            if (string.IsNullOrEmpty(zipFullname))
                title = Path.GetFileName(filepath);
            else
                title = Path.GetFileName(zipFullname);

            if (!string.IsNullOrEmpty(zipFullname))
            {
                title += " - Zip";
            }

            // An editor already showing this file and entry is reused by selecting its tab, and
            // nothing is reloaded.
            SingleFormelEditor editor = FormulaEditorManager.SearchEditor(filepath, zipFullname);
            if (editor != null)
            {
                foreach (TabPage page in this.GetAllTabPages())
                {
                    if (page.Control != null && page.Control.Equals(editor))
                    {
                        page.Selected = true;
                    }
                }
            }
            else
            {
                // The very first editor is titled as the main formula.
                if (FormulaEditorManager.FormulaEditors.Count == 0)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(title);
                    sb.Append(" (Main)");
                    title = sb.ToString();
                }

                SingleFormelEditor main = null;
                // Loading into the main formula reuses the main editor and never adds a tab; if no
                // main editor exists, main stays null and a new editor with its own tab is created
                // instead.
                if (settings.LoadIntoMainFormula)
                {
                    main = FormulaEditorManager.MainEditor;
                    editor = main;
                }

                // An existing target editor reloads the file; otherwise a new editor is created
                // for it.
                if (string.IsNullOrEmpty(zipFullname))
                {
                    if (editor != null)
                    {
                        editor.LoadFormula(filepath);
                    }
                    else
                    {
                        editor = FormulaEditorManager.CreateFormulaEditor(filepath);
                    }
                }
                else
                {
                    if (editor != null)
                    {
                        editor.LoadFormula(filepath, zipFullname);
                    }
                    else
                    {
                        editor = FormulaEditorManager.CreateFormulaEditor(filepath, zipFullname);
                    }
                }

                // A separate formula page is used only for editors that are not the main one;
                // otherwise the active page receives the tab.
                if (settings.LoadIntoSeparateFormulaPage && main == null)
                {
                    TabPage page = GetOrCreateFormulaPage();
                    AddNewTabPage(page, title, editor, false);
                }
                else if(main==null)
                {
                    this.AddPageIfNoneExisting();
                    AddNewTabPage(title, editor, false);
                }
            }

            // The main flag is set when either setting asks for it, after the tab exists, so title
            // updates can reach it.
            editor.IsMainFormula = settings.IsMainFormula || settings.LoadIntoMainFormula;

            // Jumps to the requested function in the editor that was selected, loaded or created.
            editor.GoToFunction(settings.GoToFunctionName);
        }

        /// <summary>
        /// Returns the page that receives formulas loaded into a separate page, creating a "Formula
        /// Page" when none qualifies.
        /// </summary>
        public TabPage GetOrCreateFormulaPage()
        {
            TabPage dummy = null;
            // The result follows the last page examined: a page counts when all its tabs are
            // formula editors or when it is titled "Formula Page".
            foreach (TabPage page in GetTabPages())
            {
                DisplayPageTabbedGroups group = page.Control as DisplayPageTabbedGroups;
                if (group != null)
                {
                    List<TabPage> pages = group.GetTabPages();
                    foreach (TabPage p in pages)
                    {
                        // A page whose tabs are all editors is chosen, but a later page with any
                        // other tab sets the choice back to null.
                        if (p.Control is SingleFormelEditor)
                        {
                            dummy = page;
                        }
                        else
                        {
                            // A page whose inner tabs are all editors is chosen, but a later page
                            // holding any other tab sets the choice back to null.
                            dummy = null;
                            break;
                        }
                    }

                    // The title check comes after the tab check, so a page named "Formula Page"
                    // qualifies whatever it holds.
                    if (page.Title.Equals("Formula Page", StringComparison.OrdinalIgnoreCase))
                    {
                        dummy = page;
                    }
                }
            }

            // When nothing qualifies, the new page takes the fixed title "Formula Page".
            if (dummy == null)
            {
                TabPage oldActive = this.ActiveTabPage;
                this.AddNewDisplayPage(false, "Formula Page");
                // The active page after the add is taken as the new one, and then the previously
                // active page is selected again.
                dummy = this.ActiveTabPage;
                if (oldActive != null)
                {
                    oldActive.Selected = true;
                }
            }

            return dummy;
        }

        /// <summary>
        /// Reflects and controls the Function Browser window through its unique name; with no
        /// docking manager it reads false and ignores writes.
        /// </summary>
        public bool IsFunctionBrowserVisible
        {
            get
            {
                // The getter returns false before the docking manager exists and otherwise reads
                // the window's Visible flag.
                if (DockingManager == null)
                    return false;
                Content c = DockingManager.Contents.FindUniqueName("FunctionBrowserControl");

                return c.Visible;
            }
            set
            {
                if (DockingManager == null)
                    return;

                Content c = DockingManager.Contents.FindUniqueName("FunctionBrowserControl");

                // Writing the current value is a no-op and raises no PropertyChanged.
                if (c.Visible == value)
                    return;

                if (value)
                {
                    DockingManager.ShowContent(c);
                    // A window that is shown is also brought to the front, so it becomes visible
                    // among windows sharing its dock.
                    c.BringToFront();
                }
                else
                {
                    DockingManager.HideContent(c);
                }

                // The property name is passed as a literal, so renaming the property requires
                // changing this string.
                this.RaisePropertyChangedEvent("IsFunctionBrowserVisible");
            }
        }

        /// <summary>
        /// Same toggle logic, for the "ErrorControl" window.
        /// </summary>
        public bool IsErrorControlVisible
        {
            get
            {
                if (DockingManager == null)
                    return false;
                Content c = DockingManager.Contents.FindUniqueName("ErrorControl");

                return c.Visible;
            }
            set
            {
                if (DockingManager == null)
                    return;

                Content c = DockingManager.Contents.FindUniqueName("ErrorControl");

                if (c.Visible == value)
                    return;

                if (value)
                {
                    DockingManager.ShowContent(c);
                    c.BringToFront();
                }
                else
                {
                    DockingManager.HideContent(c);
                }

                this.RaisePropertyChangedEvent("IsErrorControlVisible");
            }
        }

        /// <summary>
        /// Same toggle logic, for the "TracesControl" window.
        /// </summary>
        public bool IsTracesControlVisible
        {
            get
            {
                if (DockingManager == null)
                    return false;
                Content c = DockingManager.Contents.FindUniqueName("TracesControl");

                return c.Visible;
            }
            set
            {
                if (DockingManager == null)
                    return;

                Content c = DockingManager.Contents.FindUniqueName("TracesControl");

                if (c.Visible == value)
                    return;

                if (value)
                {
                    DockingManager.ShowContent(c);
                    c.BringToFront();
                }
                else
                {
                    DockingManager.HideContent(c);
                }

                this.RaisePropertyChangedEvent("IsTracesControlVisible");
            }
        }

        /// <summary>
        /// Same toggle logic, for the "ResultBrowser" window.
        /// </summary>
        public bool IsResultsControlVisible
        {
            get
            {
                if (DockingManager == null)
                    return false;
                Content c = DockingManager.Contents.FindUniqueName("ResultBrowser");

                return c.Visible;
            }
            set
            {
                if (DockingManager == null)
                    return;

                Content c = DockingManager.Contents.FindUniqueName("ResultBrowser");

                if (c.Visible == value)
                    return;

                if (value)
                {
                    DockingManager.ShowContent(c);
                    c.BringToFront();
                }
                else
                {
                    DockingManager.HideContent(c);
                }

                this.RaisePropertyChangedEvent("IsResultsControlVisible");
            }
        }

        /// <summary>
        /// Same toggle logic, for the "HelpControl" window.
        /// </summary>
        public bool IsHelpControlVisible
        {
            get
            {
                if (DockingManager == null)
                    return false;
                Content c = DockingManager.Contents.FindUniqueName("HelpControl");

                return c.Visible;
            }
            set
            {
                if (DockingManager == null)
                    return;

                Content c = DockingManager.Contents.FindUniqueName("HelpControl");

                if (c.Visible == value)
                    return;

                if (value)
                {
                    DockingManager.ShowContent(c);
                    c.BringToFront();
                }
                else
                {
                    DockingManager.HideContent(c);
                }

                this.RaisePropertyChangedEvent("IsHelpControlVisible");
            }
        }

        /// <summary>
        /// Saves what the active inner tab holds: a formula editor's file or zip entry, otherwise
        /// the experiment layout. Protected sets are never saved, and every exception is swallowed.
        /// </summary>
        public void SaveSpecificFile()
        {
            try
            {
                // A protected experiment set blocks every save path below.
                if (ExperimentHandle.ExperimentSet != null)
                    if (ExperimentHandle.ExperimentSet.Settings.IsProtected)
                        return;

                string filepath = null;
                string zipEntry = null;

                // Only the active inner tab of the active outer page is considered, regardless of
                // where the focus is.
                TabPage page = this.ActiveTabPage;
                SingleFormelEditor editor = null;
                if (page != null)
                {
                    DisplayPageTabbedGroups pages = page.Control as DisplayPageTabbedGroups;
                    if (pages != null)
                    {
                        page = pages.ActiveTabPage;
                        // For a non-formula tab, the layout file is what gets saved.
                        if (page != null && page.Control is SingleFormelEditor)
                        {
                            SingleFormelEditor formEditor = (SingleFormelEditor)page.Control;
                            filepath = formEditor.Filepath;
                            zipEntry = formEditor.ZipFullname;
                            editor = formEditor;
                        }
                        else
                            filepath = ExperimentHandle.ExperimentSet.LayoutFilepath;
                    }
                }

                // An editor without any file path, for example a new unsaved formula, saves itself
                // through editor.Save with the saving overlay shown.
                if (string.IsNullOrEmpty(filepath))
                {
                    if (editor != null)
                    {
                        OverlaySettings set = new OverlaySettings(this.ParentForm, SkeletonsResources.SavingFormula, SkeletonsResources.SaveFormula_32x32);
                        TextOverlay.CreateOverlay(set);

                        editor.Save();
                    }
                    return;
                }

                // A zip entry's extension takes priority; for example, entry "calc.for" inside
                // "set.zip" gives ".for".
                string ext = Path.GetExtension(filepath).ToLower();
                if (!string.IsNullOrEmpty(zipEntry))
                    ext = Path.GetExtension(zipEntry).ToLower();

                // A path without an extension saves nothing.
                if (string.IsNullOrEmpty(ext))
                    return;

                // Formula (".for") and function (".fnc") files are saved through the manager with
                // their zip entry.
                if (ext.Equals(".for", StringComparison.OrdinalIgnoreCase) || ext.Equals(".fnc", StringComparison.OrdinalIgnoreCase))
                {
                    OverlaySettings set = new OverlaySettings(this.ParentForm, SkeletonsResources.SavingFormula, SkeletonsResources.SaveFormula_32x32);
                    TextOverlay.CreateOverlay(set);
                    _formulaEditorManager.SaveFormula(filepath, zipEntry);
                }
                else if (ext.Equals(".lay", StringComparison.OrdinalIgnoreCase))
                {
                    // Layout files are saved through the experiment handle.
                    OverlaySettings set = new OverlaySettings(this.ParentForm, SkeletonsResources.SavingLayout, SkeletonsResources.SaveLayout_32x32);
                    TextOverlay.CreateOverlay(set);

                    // Only ".lay" paths reach this save; any other extension falls through without
                    // saving.
                    ExperimentHandle.SaveLayout();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the active editor if any, otherwise null
        /// </summary>
        /// <returns></returns>
        public SingleFormelEditor GetActiveFormulaEditor()
        {
            // Uses the focus-based GetActivePage, so it returns an editor only when the focus is
            // inside that outer page.
            TabPage page = this.GetActivePage();
            if (page != null)
            {
                DisplayPageTabbedGroups pages = page.Control as DisplayPageTabbedGroups;
                if (pages != null)
                {
                    TabPage innerPage = pages.ActiveTabPage;
                    if (innerPage != null)
                    {
                        return innerPage.Control as SingleFormelEditor;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Lazily yields every formula editor in inner tabs of all pages.
        /// </summary>
        public IEnumerable<SingleFormelEditor> GetAllFormulaEditors()
        {
            DisplayPageTabbedGroups pages = null;
            foreach (TabPage page in this.GetTabPages())
            {
                pages = page.Control as DisplayPageTabbedGroups;
                if (pages != null)
                {
                    foreach (TabPage innerPage in pages.GetTabPages())
                    {
                        if (innerPage.Control is SingleFormelEditor)
                        {
                            SingleFormelEditor editor = innerPage.Control as SingleFormelEditor;
                            yield return editor;
                        }
                    }
                }
            }
        }

        #endregion

        #region events

        #region experiment set

        /// <summary>
        /// Host hook that applies common settings to each new display; SetGlobalSettings calls it
        /// after integration.
        /// </summary>
        public Action<WaveformDisplay> GlobalSettings;

        #endregion

        #region waveform display

        /// <summary>
        /// Called whenever any integrated display reports a changed cursor value.
        /// </summary>
        public Action UpdateCursorText;
        /// <summary>
        /// Receives the timestamp of a record log entry that a display wants to add.
        /// </summary>
        public Action<DateTime> OnAddRecLogEvent;
        /// <summary>
        /// Forwarded from any display's EditRecLogEvent, with the original sender.
        /// </summary>
        public Action<object, WaveformDisplay.RecLogEventArgs> EditRecLogEvent;
        public Action<object, WaveformDisplay.RecLogEventArgs> RemoveRecLogEvent;
        /// <summary>
        /// Forwarded through the virtual waveformDisplay_SaveCurrentWaveforms, which derived
        /// skeletons can override.
        /// </summary>
        public Action<object, WaveformDisplay.SliceWindowEventArgs> SaveCurrentWaveforms;

        #endregion

        #region documentation

        /// <summary>
        /// Receives the selected paper element's child control, or the paper itself.
        /// </summary>
        public Action<Control> OnElementDesignDocumentationSelectionChanged;

        #endregion

        #region tabbed group

        /// <summary>
        /// Page and close hooks for inner tabs, called by the Groups_ handlers after this class has
        /// done its own work.
        /// </summary>
        public Action<TabbedGroups, TabPage> OnPageChangedHappened;
        public Action<TabbedGroups, TabPage> OnPageClicked;
        /// <summary>
        /// Called when the last top-level child of the skeleton has been removed or cleared.
        /// </summary>
        public Action OnTabbedGroupEmpty;
        /// <summary>
        /// By the time this hook runs, the tab has already been removed or the close declined, and
        /// e.Cancel is true in both cases.
        /// </summary>
        public Action<TabbedGroups, TGCloseRequestEventArgs> OnPageCloseRequest;
        /// <summary>
        /// Runs after this class has added its own items, so the host can append to or change the
        /// menu.
        /// </summary>
        public Action<TabbedGroups, TGContextMenuEventArgs> OnPageContextMenuOpenend;
        /// <summary>
        /// Supplies a tooltip for each newly integrated display; when null, displays get no
        /// tooltip.
        /// </summary>
        public Func<ToolTip> WfmTooltip;

        /// <summary>
        /// Placement hooks for new windows; when null, each getter falls back to its default of
        /// Right or Bottom.
        /// </summary>
        public Func<TabWindowPlacements.Placement> FFTPlacement;
        public Func<TabWindowPlacements.Placement> ScalarAPlacement;
        public Func<TabWindowPlacements.Placement> ScalarBPlacement;
        public Func<TabWindowPlacements.Placement> VideoPlacement;
        public Func<TabWindowPlacements.Placement> ZoomDisplayPlacement;
        public Func<TabWindowPlacements.Placement> MarkerDisplayPlacement;
        public Func<TabWindowPlacements.Placement> XYDisplayPlacement;
        public Func<TabWindowPlacements.Placement> HarmonicTablePlacement;

        #endregion

        #region dockable window

        /// <summary>
        /// Attached to each dockable window when CreateDockableWindow creates it; assign it before
        /// creating windows.
        /// </summary>
        public Content.PropChangeHandler C_OnPropertyChanged;

        #endregion

        /// <summary>
        /// Any integrated display's cursor change triggers one host text update.
        /// </summary>
        private void WaveformDisplay_CursorValueChanged(object sender, EventArgs e)
        {
            this.SetUpdateCursorTexts();
        }

        /// <summary>
        /// Calls the host's cursor-text hook if one is set.
        /// </summary>
        protected void SetUpdateCursorTexts()
        {
            if (UpdateCursorText != null)
            {
                UpdateCursorText();
            }
        }

        /// <summary>
        /// Forwards the timestamp unchanged; nothing happens without a hook.
        /// </summary>
        protected void WaveformDisplay_OnAddRecLogEvent(DateTime dt)
        {
            if (OnAddRecLogEvent != null)
            {
                OnAddRecLogEvent(dt);
            }
        }

        protected void waveformDisplay_EditRecLogEvent(object sender, WaveformDisplay.RecLogEventArgs e)
        {
            if (EditRecLogEvent != null)
            {
                EditRecLogEvent(sender, e);
            }
        }

        protected void waveformDisplay_RemoveRecLogEvent(object sender, WaveformDisplay.RecLogEventArgs e)
        {
            if (RemoveRecLogEvent != null)
            {
                RemoveRecLogEvent(sender, e);
            }
        }

        /// <summary>
        /// Virtual, so derived skeletons can handle saving themselves; the base only forwards to
        /// the hook.
        /// </summary>
        protected virtual void waveformDisplay_SaveCurrentWaveforms(object sender, WaveformDisplay.SliceWindowEventArgs e)
        {
            if (SaveCurrentWaveforms != null)
                SaveCurrentWaveforms(sender, e);
        }

        /// <summary>
        /// Calls the host hook with the selected control; nothing happens without a hook.
        /// </summary>
        protected void RaiseElementDesignDocumentationSelectionChangedEvent(Control control)
        {
            if (OnElementDesignDocumentationSelectionChanged != null)
            {
                OnElementDesignDocumentationSelectionChanged(control);
            }
        }

        /// <summary>
        /// Forwards inner page changes from any wired groups to the host.
        /// </summary>
        protected void Groups_OnPageChanged(TabbedGroups tg, TabPage tp)
        {
            if (OnPageChangedHappened != null)
            {
                OnPageChangedHappened(tg, tp);
            }
        }

        protected void Groups_OnPageClicked(TabbedGroups tg, TabPage tp)
        {
            if (OnPageClicked != null)
                OnPageClicked(tg, tp);
        }

        /// <summary>
        /// Checks for the empty state only when a hook is set, and fires only when the root
        /// sequence has no children left.
        /// </summary>
        private void OnRaiseTabbedGroupEmpty()
        {
            if (OnTabbedGroupEmpty == null)
                return;

            // Removing one of several children leaves a non-zero count, so the hook does not fire.
            if (this.RootSequence.Children.Count == 0)
            {
                OnTabbedGroupEmpty();
            }
        }

        /// <summary>
        /// Clearing always ends with zero children, so the hook fires whenever it is set.
        /// </summary>
        private void Children_Cleared(object[] values)
        {
            OnRaiseTabbedGroupEmpty();
        }

        /// <summary>
        /// Fires the hook only if this removal took away the last child.
        /// </summary>
        private void Children_Removed(int index, object value)
        {
            OnRaiseTabbedGroupEmpty();
        }

        /// <summary>
        /// Is called if someone closes a page inside a Group
        /// </summary>
        /// <param name="tg"></param>
        /// <param name="e"></param>
        protected void Groups_OnPageCloseRequest(TabbedGroups tg, TGCloseRequestEventArgs e)
        {
            // Confirms and, if accepted, removes the tab first; afterwards e.Cancel is always
            // true, because both the refusal and CloseTab set it.
            AskIfUserWantsToCloseTab(e);

            // The host sees the request only after the tab has been handled.
            if (OnPageCloseRequest != null)
            {
                OnPageCloseRequest(tg, e);
            }
        }

        /// <summary>
        /// Builds the inner-tab context menu: formula actions for formula editors, and title,
        /// duplicate and documentation entries for other controls; the host hook runs last.
        /// </summary>
        protected void Groups_OnPageContextMenu(TabbedGroups tg, TGContextMenuEventArgs e)
        {
            TabPage page = e.TabPage;
            // Formula editors get set-main, rename, include, calculate and debug entries instead
            // of the title entry.
            if (page.Control is SingleFormelEditor)
            {
                var formulaEditor = (SingleFormelEditor)page.Control;

                e.ContextMenuStrip.Items.Add("-");

                // The lambdas capture this editor, so each menu acts on the tab it was opened for.
                ToolStripMenuItem setMainFormel = new ToolStripMenuItem(SkeletonsResources.SetMainFormula, null, (object sender, EventArgs args) =>
                {
                    formulaEditor.IsMainFormula = true;
                });

                ToolStripMenuItem renameFormula = new ToolStripMenuItem(SkeletonsResources.RenameFormula, null, (object sender, EventArgs args) =>
                {
                    RenameFormula(formulaEditor);
                });

                e.ContextMenuStrip.Items.Add(setMainFormel);
                e.ContextMenuStrip.Items.Add(renameFormula);
                
                // Include is offered only for external formulas, which live outside the experiment
                // set.
                if (formulaEditor.IsExternalFormula)
                {
                    ToolStripMenuItem copyFormula = new ToolStripMenuItem(SkeletonsResources.IncludeFormula, null, (object sender, EventArgs args) =>
                    {
                        ExperimentSet set = ExperimentHandle.ExperimentSet;
                        DialogResult res = Win32Dialogs.MsgBox.Show(string.Format(SkeletonsResources.ProceedingIncludingFormula, Path.GetFileName(set.Filepath)), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (res == DialogResult.Yes)
                        {
                            // Copy to current experiment set
                            string fileName = Path.GetFileName(formulaEditor.FullFilepath);
                            // CheckFormulaName may change the file name to avoid a clash in the
                            // set before the copy.
                            fileName = set.CheckFormulaName(fileName);
                            set.CopyFileTo(formulaEditor.FullFilepath, fileName);
                            set.UpdateFormulas();
                            // After copying, the editor reloads from the set, so it edits the
                            // included copy and no longer the external file.
                            formulaEditor.LoadFormula(ExperimentHandle.ExperimentSetFilepath, fileName);
                        }
                    });
                    e.ContextMenuStrip.Items.Add(copyFormula);
                }

                e.ContextMenuStrip.Items.Add("-");

                // Calculate and debug both start with a fresh FormulaContext for this editor.
                ToolStripMenuItem calccurrent = new ToolStripMenuItem(SkeletonsResources.CalculateCurrentFormula, null, (object sender, EventArgs args) =>
                {
                    FormulaEditorManager.StartCalculation(new FormulaContext(), formulaEditor);
                });
                e.ContextMenuStrip.Items.Add(calccurrent);

                ToolStripMenuItem debugcurrent = new ToolStripMenuItem(SkeletonsResources.DebugCurrentFormula, null, (object sender, EventArgs args) =>
                {
                    FormulaEditorManager.StartDebugging(new FormulaContext(), formulaEditor);
                });
                e.ContextMenuStrip.Items.Add(debugcurrent);
            }
            else
            {
                // For other controls, Set Title renames the inner tab through EditTitle.
                ToolStripMenuItem translateTitle = new ToolStripMenuItem(SkeletonsResources.SetTitle, null, (object sender, EventArgs que) =>
                {
                    this.EditTitle();
                });

                e.ContextMenuStrip.Items.Add("-");
                e.ContextMenuStrip.Items.Add(translateTitle);

                // Duplicate is offered only for plain displays; scopes and tables do not get it.
                if (page.Control is WaveformDisplay)
                {
                    ToolStripMenuItem duplicate = new ToolStripMenuItem(SkeletonsResources.DuplicateWaveformDisplay, null, (object sender, EventArgs que) =>
                    {
                        WaveformDisplay display = (WaveformDisplay)page.Control;
                        WaveformViewDescription desc = display.GetPageDescription();
                        // The copy is created in the saved mode next to the master of the current
                        // active tab, through AddNewWaveformDisplay.
                        WaveformDisplay newDisplay = this.AddNewWaveformDisplay((WaveformDisplay.WfmSlaveMode)desc.DisplayMode);
                        // The original's page description is applied to the copy, so its settings
                        // are duplicated.
                        newDisplay.SetPageDescription(desc, false, true);
                    });

                    e.ContextMenuStrip.Items.Add("-");
                    e.ContextMenuStrip.Items.Add(duplicate);
                }
                // Documentation here captures only this tab's control, through
                // CreateDocumentationPage(false).
                if (EnableDocumentationWindow)
                {
                    ToolStripMenuItem documentation = new ToolStripMenuItem(SkeletonsResources.CreateDocumentation, null, (object sender, EventArgs que) =>
                    {
                        this.CreateDocumentationPage(false);
                    });
                    e.ContextMenuStrip.Items.Add(documentation);
                }
            }

            // Host items are added after the built-in ones.
            if (this.OnPageContextMenuOpenend != null)
            {
                this.OnPageContextMenuOpenend(tg, e);
            }
        }

        /// <summary>
        /// Is called for a region in a Group when the mouse is double clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="page"></param>
        private void Groups_PageDoubleClick(TabControl sender, TabPage page)
        {
            // Double-clicking an inner tab opens the same rename flow as the inner Set Title menu
            // entry.
            this.EditTitle();
        }

        /// <summary>
        /// Is called for a region in the TabbedSkeleton when the mouse is double clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="page"></param>
        private void TabbedSkeleton_PageDoubleClick(TabControl sender, TabPage page)
        {
            // Double-clicking an outer tab renames the page itself, with no uniqueness check.
            this.EditPageTitle();
        }
        #endregion
    }
}
