/*
 * Main window of a waveform viewer. It hosts one WaveformDisplay inside panel1, swaps that display
 * with a startup page, and binds the ribbon controls to the display's view model. It stores the
 * layout as a view file, serialized on save and deserialized on load. Saving traces runs from a
 * dialog through CalculateSampleRangeToSave and HdfHelper.PrepareDataSourceJobs, which receives
 * CheckBlock to turn a time window into a sample range per block, and then through
 * HdfHelper.SaveFilesTPC5 with SaveProgressHandling as the progress callback. State shared across
 * methods includes _currentViewFile, which sets where imports go and what FormClosing saves, the
 * recent-files queue that Shown restores and FormClosing stores, and WfmHDFInfoList, which keeps
 * the last save choices per display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Solrilor.Controls.Overlays;
using Solrilor.DataSources;
using Solrilor.MeasurementMetaData;
using Solrilor.HdfFiles;
using Solrilor.Graph.Layout;
using Solrilor.Graph.Scales;
using Solrilor.Plots;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Win32.Dialog;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using System.Resources;
using System.Globalization;
using Solrilor.Experiment;
using Solrilor.SyroRen.StartupPage;
using AnchorStyles = System.Windows.Forms.AnchorStyles;
using DockStyle = System.Windows.Forms.DockStyle;

namespace Solrilor.SyroRen
{
    public partial class WaveformViewer : System.Windows.Forms.Form
    {
        /// <summary>
        /// Recent view files, capped at 15 by the queue. Shown fills it from settings, the
        /// CurrentViewFile setter adds to it, and FormClosing writes it back to settings.
        /// </summary>
        private FixedSizedQueue<string> _recentFiles = new FixedSizedQueue<string>(15);
        /// <summary>
        /// Remembers the last save and export choices per display. The constructor adds the entry
        /// for the hosted display, and SaveHdfDialog and SaveExport do nothing for a display
        /// without a matching entry.
        /// </summary>
        public List<WaveformDisplayHDFInfos> WfmHDFInfoList { get; set; } = new List<WaveformDisplayHDFInfos>();
        private bool _backgroundBefore;

        /// <summary>
        /// The one display this form hosts. It is created in the constructor and moved in and out
        /// of panel1 by ShowStartupPage.
        /// </summary>
        private WaveformDisplay _display;
        private IExternDisplayElements _externDisplayElements;

        /// <summary>
        /// Captured while the form is built, so TakeSnapshot can send work back to this context
        /// when it is called from another thread.
        /// </summary>
        SynchronizationContext _mainGuiCtx = null;

        /// <summary>
        /// The window placement taken when fullscreen starts, applied again when it ends.
        /// </summary>
        WindowPlacement _beforeFullscreen;

        /// <summary>
        /// Is used to store the CultureInfo in the beginning, because it is possible to change the execution language
        /// and it is important for the file export.
        /// </summary>
        private CultureInfo _CultureInfo = null;
        /// <summary>
        /// Save scope preselected in the FormSave dialog. It is updated only when that dialog
        /// closes with OK.
        /// </summary>
        private FileSaveType _lastFileSaveType = FileSaveType.All;

        /// <summary>
        /// Created once and kept for the form's lifetime; ShowStartupPage only moves it in and out
        /// of panel1.
        /// </summary>
        private MetroStartupPage _metroStartupPage = null;
        private Tpc5FileWriteHandle _writeHandle = null;

        public WaveformViewer()
        {
            // Must run first: panel1, the ribbon and the status panels used below are created
            // here.
            InitializeComponent();

            _mainGuiCtx = SynchronizationContext.Current;

            // The extern elements must exist before the display, which takes them in its
            // constructor.
            ExternDisplayElements = new ExternDisplayElements();

            _display = new WaveformDisplay(ExternDisplayElements);
            //subscribe event to update cursor A + B text on the startpage
            _display.CursorValueChanged += _display_CursorValueChanged;

            // Fill docking makes the display cover the panel. It starts inside panel1, and Shown
            // later decides whether the startup page replaces it.
            _display.Dock = DockStyle.Fill;
            panel1.Controls.Add(_display);
            _display.Click += new System.EventHandler(_display_Click);
            // The display raises this with a time window and its data sources; the handler writes
            // them into a trace or spectrum file.
            _display.SaveCurrentWaveforms += new EventHandler<WaveformDisplay.SliceWindowEventArgs>(_display_SaveCurrentWaveforms);

            //Die Standard-Drag'n'Drop-Aktionen des WaveformDisplays ueberschreiben
            _display.CustomDragOver = CustomDragOver;
            _display.CustomDragDrop = CustomDragDrop;

            _CultureInfo = Thread.CurrentThread.CurrentCulture;

            // add the SaveHdfDialog memory
            WfmHDFInfoList.Add(new WaveformDisplayHDFInfos(Display));

            // set the background color of the WaveformDisplay to white
            if (ApplicationSettings.AppzSettings.ARGBBackColor.Equals(Color.Black.ToArgb()))
                Display.MainDrawingBase.WhiteBackground = false;
            else
                Display.MainDrawingBase.WhiteBackground = true;

            // set the grid of the WaveformDisplay
            if (ApplicationSettings.AppzSettings.MinorGrid)
                Display.MainDrawingBase.GridType = GridType.Minor;
            else
                Display.MainDrawingBase.GridType = GridType.Major;

            // set the grid color of the WaveformDisplay
            Display.MainDrawingBase.GridColor = Color.FromArgb(ApplicationSettings.AppzSettings.ARGBGridColor);

            // The page is sized and centred here but not added to any parent until ShowStartupPage
            // is set to true.
            _metroStartupPage = new MetroStartupPage();
            _metroStartupPage.MainForm = this;
            _metroStartupPage.CloseButtonVisible = false;  //hide the X button because at start-up it can't be used to go back.
            _metroStartupPage.Dock = DockStyle.None;
            // Centres the page from the panel and page sizes: a 1000x600 panel and a 400x300 page
            // give location (300, 150). panel1_Resize repeats the same computation on every
            // resize.
            _metroStartupPage.Location = new Point(panel1.Width / 2 - _metroStartupPage.Size.Width / 2, panel1.Height / 2 - _metroStartupPage.Size.Height / 2);
            _metroStartupPage.Anchor = AnchorStyles.None;

            // Each tab paints the logo into its free right-hand area through RibbonTabLogo_Paint.
            foreach (RibbonTab tab in ribbon1.Tabs)
            {
                tab.Paint += new EventHandler<RibbonElementPaintEventArgs>(RibbonTabLogo_Paint);
            }

            //Set texts next to the AutoCursors to the values of the Waveformdisplay
            UpdateCursorTexts();
        }

        /// <summary>
        /// prueft beim DragEnter Ereignis ob es sich bei dem entsprechendem
        /// Dateityp um einen vorhanden Berechtigten Dateityp zum einlesen der Dateien handelt.
        /// Bei true wird ein DragDrop vom WaveformDisplay ausgeloest und es folgt das einlesen der Datei,
        /// bei falsche wird ein DragDrop nicht ausgeloest
        /// </summary>
        /// <param name="e">enthaelt die Daten des geoeffneten Dateien per Drag'n'Drop</param>
        /// <param name="ruler">nimmt die Ruler Koordinaten auf</param>
        /// <param name="isInTriggerStip">prueft ob der alles innerhalb der Triggerstip passiert</param>
        /// <param name="isInXRuler">prueft ob alles im X Ruler passiert</param>
        /// <returns>true leitet das DragDrop Ereignis ein, false bricht es ab</returns>
        private bool CustomDragOver(DragEventArgs e, Point ruler, bool isInTriggerStip, bool isInXRuler)
        {
            // Decides whether a drop is accepted. Only a file drop whose files all have an
            // importer is accepted; the position and strip flags are ignored.
            bool hasFilenameValidExtensions;
            string filenameExtension;
            Solrilor.FileImport.Ifc.IFileImport fi;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))                // ist Inhalt vom DragDrop Ereignis eine Datei?
            {
                string[] strFileNames = (string[])e.Data.GetData(DataFormats.FileDrop); // wenn ja in string Array reinschreibt
                // Starts true only when at least one file is dropped, so an empty list is
                // rejected. Each extension then ANDs in, so one unsupported file rejects the whole
                // drop: for two files where only the first has an importer, true & true & false
                // gives false.
                hasFilenameValidExtensions = (strFileNames.Length != 0);

                foreach (string fileName in strFileNames)                       // fuer jeden Dateiname im array der geoeffneten Dateien
                {
                    filenameExtension = Path.GetExtension(fileName);
                    hasFilenameValidExtensions &= Solrilor.FileImport.UserInterface.ImportFunctions.HasFileImport(filenameExtension, out fi);
                }

                if (hasFilenameValidExtensions)                                 // zu importierenden Dateien liegen im Array vom bekannten Datei-Typ
                {
                    // The copy effect lets the drop go ahead. In every other case e.Effect is left
                    // unchanged.
                    e.Effect = DragDropEffects.Copy;                            // lass Datei einlesen, DragDrop Ereignis wird ausgeloest
                    return true;
                }
            }
            
            // Reached for non-file data and for file lists that contain an unsupported extension.
            return false;                                                       // lass gerade importierte Datei unbehandelt, DragDrop Ereignis wird nicht ausgeloest
        }

        /// <summary>
        /// prueft beim DragDrop Ereignis ob es sich bei dem entsprechendem
        /// Dateityp um einen vorhanden Berechtigten Dateityp zum einlesen der Dateien handelt und liesst sie.
        /// </summary>
        /// <param name="e">enthaelt die Daten des geoeffneten Dateien per Drag'n'Drop</param>
        /// <param name="ruler">nimmt die Ruler Koordinaten auf</param>
        /// <param name="isInTriggerStip">prueft ob der alles innerhalb der Triggerstip passiert</param>
        /// <param name="isInXRuler">prueft ob alles im X Ruler passiert</param>
        /// <returns>true leitet das DragDrop Ereignis ein, false bricht es ab</returns>
        private bool CustomDragDrop(DragEventArgs e, Point ruler, bool isInTriggerStip, bool isInXRuler)
        {
            Dictionary<Solrilor.FileImport.Ifc.IFileImport, List<string>> ioimporter;
            string filenameExtension;
            Solrilor.FileImport.Ifc.IFileImport fi;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))                      // ist Inhalt vom DragDrop Ereignis eine Datei?
            {
                string[] strFileNames =
                    (string[])e.Data.GetData(DataFormats.FileDrop);             // string-Array fuer die Dateien

                // Groups the dropped files by importer, so each importer runs once over all of its
                // files.
                ioimporter = new Dictionary<Solrilor.FileImport.Ifc.IFileImport, List<string>>();
                foreach (string filename in strFileNames)
                {
                    filenameExtension = Path.GetExtension(filename);
                    // Unlike CustomDragOver, unsupported files are skipped here instead of
                    // rejecting the drop, so a mixed drop imports only the supported files.
                    if (!filenameExtension.Equals(".bdf", StringComparison.OrdinalIgnoreCase) &&        // because of the open BDF-Transmitter-File-Import, 
                        Solrilor.FileImport.UserInterface.ImportFunctions.HasFileImport(filenameExtension, out fi))  // who opens normal bdf-files.
                    {
                        // Files whose importers compare equal as dictionary keys share one list.
                        if (ioimporter.ContainsKey(fi))
                        {
                            ioimporter[fi].Add(filename);
                        }
                        else
                        {
                            ioimporter.Add(fi, new List<string>() { filename });
                        }
                    }                
                }
                foreach (Solrilor.FileImport.Ifc.IFileImport f in ioimporter.Keys)
                {
                    using (new Solrilor.FileImport.UserInterface.ImportWrapper(f))
                    {
                        List<string> lstr_files = ioimporter[f];
                        // Imported output goes to the data folder beside the current view file, so
                        // a view must be loaded. With CurrentViewFile null, GetDirectoryName
                        // returns null and Path.Combine throws.
                        f.Directory = Path.Combine(Path.GetDirectoryName(CurrentViewFile), @"data");
                        // The first file of each group names the output through the prefix.
                        f.FilenamePrefix = Path.GetFileNameWithoutExtension(lstr_files[0]);

                        var importProgress = new Solrilor.FileImport.UserInterface.ImportProgressDialog();
                        // The callback adds each produced file to the display, and only when the
                        // import reports success.
                        importProgress.DoFileSave(this, lstr_files.ToArray(), f,
                        (success, filesImport) =>               //method to execute after import was successful
                        {
                            if (success)
                            {
                                foreach (string path in filesImport)
                                {
                                    _display.AddFile(path);
                                }
                            }
                        });
                    }
                }
                // True when at least one file had an importer, whatever the outcome of the import
                // callbacks.
                return (ioimporter.Count > 0);
            }
            return false;                                                       // lass gerade importierte Datei unbehandelt
        }

        /// <summary>
        /// Property that returns the metro start page is visible, if its Parent is not null.
        /// 
        /// <para>Sets the visibility of the ribbon and the WaveformDisplay.
        /// If value is true, the metro start page is shown.
        /// Else it is invisible and the WaveformDisplay is shown.
        /// The ribbon is shown when metro start page is invisible.</para>
        /// 
        /// <para>
        /// The order of parent assignment is chanceable without any visual effect. (probably by memory economics of the form)
        /// If you want to set a control to its parents, in which method you are, you will need the controls in array form and execute
        /// the method after its value. Else the end result will be incorrect.
        /// </para>
        /// </summary>
        public bool ShowStartupPage
        {

            get
            {
                return _metroStartupPage.Parent != null;
            }
            set
            {
                // Returns when the requested state is already in effect, so repeated sets never
                // add a second copy of a control to panel1.
                if (_metroStartupPage.Parent != null && value) return;
                if (_metroStartupPage.Parent == null && !value) return;
                // Layout and ribbon updates are suspended so the swap repaints once. The finally
                // block resumes them even if a step throws.
                this.panel1.SuspendLayout();
                this.ribbon1.SuspendLayout();
                this.ribbon1.SuspendUpdating();
                try
                {
                    // The ribbon is hidden while the page is shown and visible while the display
                    // is shown.
                    ribbon1.Visible = !value;
                    if (value)
                    {
                        // The display and the page take turns as panel1's child. The getter checks
                        // the page's Parent to tell which one is in.
                        panel1.Controls.Remove(_display);
                        panel1.Controls.Add(_metroStartupPage);
                    }
                    else
                    {
                        panel1.Controls.Remove(_metroStartupPage);
                        panel1.Controls.Add(_display);
                    }

                    // Both data tabs follow the inverse of value, in the same way as the ribbon's
                    // visibility.
                    rtWaveformDisplay.Enabled = !value;
                    rtStoreData.Enabled = !value;
                }
                finally
                {
                    panel1.ResumeLayout();
                    ribbon1.ResumeUpdating();
                    this.ribbon1.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// The waveform display
        /// </summary>
        public WaveformDisplay Display
        {
            get { return _display; }
        }

        public IExternDisplayElements ExternDisplayElements
        {
            get { return _externDisplayElements; }
            set { _externDisplayElements = value; }
        }

        public SynchronizationContext MainGuiCtx
        {
            get { return _mainGuiCtx; }
        }

        public bool IsFullscreen
        {
            get
            {
                // Fullscreen is read from ControlBox, which only this setter turns off.
                return !ControlBox;
            }
            set
            {
                if (value)
                {
                    // The placement is captured before anything changes, so leaving fullscreen
                    // restores the earlier size and position.
                    _beforeFullscreen = FormPersistence.GetFormPlacement(this);
                    ControlBox = false;
                    // The window goes to Normal, loses its border, and is then maximized, so the
                    // maximize happens without a border instead of keeping bounds from an earlier
                    // bordered maximize.
                    this.WindowState = FormWindowState.Normal;
                    this.FormBorderStyle = FormBorderStyle.None;
                    this.WindowState = FormWindowState.Maximized;
                    // Minimizing the ribbon leaves more room for the waveform while fullscreen.
                    ribbon1.Minimized = true;
                }
                else
                {
                    // Leaving only acts from the borderless state. Setting false outside
                    // fullscreen changes nothing, and _beforeFullscreen is never applied before it
                    // has been captured.
                    if (this.FormBorderStyle == FormBorderStyle.None)
                    {
                        ControlBox = true;
                        this.WindowState = FormWindowState.Normal;
                        this.FormBorderStyle = FormBorderStyle.Sizable;
                        FormPersistence.SetFormPlacement(this, _beforeFullscreen);
                        ribbon1.Minimized = false;
                    }
                }
            }
        }

        /// <summary>
        /// List with recently added Files, ordered in a queue.
        /// </summary>
        public List<string> RecentExperimentFiles
        {
            get
            {
                // Returns a copy in the queue's array order, so callers cannot change the queue.
                return new List<string>(_recentFiles.ToArray());
            }
        }

        /// <summary>
        /// Sets the Metro start page in the center
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void panel1_Resize(object sender, EventArgs e)
        {
            // Guards against resize events raised before the constructor creates the page, for
            // example while InitializeComponent applies resources to panel1.
            if (_metroStartupPage != null)
            {
                _metroStartupPage.Location = new Point(panel1.Width / 2 - _metroStartupPage.Size.Width / 2, panel1.Height / 2 - _metroStartupPage.Size.Height / 2);
            }
        }

        private void _display_Click(object sender, EventArgs e)
        {
            // Clicking the display gives it keyboard focus.
            Display.Focus();
        }

        private void WaveformViewer_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The current view is written back on every close, including the close that
            // ChangeLanguage triggers. SaveView ignores a null or empty path, so nothing is
            // written when no view was opened.
            SaveView(_currentViewFile, false);
            // The recent list reaches settings only here, so new entries are kept only through a
            // regular close.
            ApplicationSettings.AppzSettings.RecentFiles = _recentFiles.ToArray();
        }

        private void WaveformViewer_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set on the form, so these keys arrive here even when a child control
            // has focus. F11 toggles by border style, and Escape only leaves fullscreen.
            if (e.KeyCode == Keys.F9) //F9 erstellt einen Snapshot
                Snapshot();
            else if (e.KeyCode == Keys.F11)
                IsFullscreen = this.FormBorderStyle == FormBorderStyle.None ? false : true;
            else if (e.KeyCode == Keys.Escape)
                if (this.FormBorderStyle == FormBorderStyle.None)
                    IsFullscreen = false;
        }

        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Wired to the orb menu's exit item. Closing runs FormClosing, which saves the view.
            Close();
        }

        /// <summary>
        /// Event Handler of shown method of form
        /// Add files to recent experiment file list from the settings.
        /// Load last view file or show the Metro startpage.
        /// This version of Metro frame does not support sizing from anchor element.
        /// It can lead to an unknown deadlock in sizing process.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WaveformViewer_Shown(object sender, EventArgs e)
        {
            //Add recent list to the dictionary
            string[] arr = ApplicationSettings.AppzSettings.RecentFiles;
            // The settings hold the list in queue order, so adding the entries in array order
            // rebuilds that order. Files that no longer exist are dropped by
            // AddFileToRecentExperimentFileList.
            for (int i = 0; i < arr.Length; i++)
                AddFileToRecentExperimentFileList(arr[i]);
            // The page's recent items are refreshed only after the list is complete.
            _metroStartupPage.UpdateRecentItems();

            // With online update on and an update server configured, the start page tells of a
            // newer version of this product, asked for as the update installer asks for itself.
            ApplicationSettingsSection config = ApplicationConfiguration.Config;
            if (config.OnlineUpdate && !string.IsNullOrEmpty(config.UpdateServerUrl) &&
                UpdateHelper.CheckForUpdate(config.UpdateServerUrl, Program.ExeName, ApplicationHelper.Is64BitProcess(), UpdateType.none, config.DevelopmentType,
                    AssemblyReader.FromEntryAssembly().AssemblyFileVersion, out _, out _, out _, out _, out Version newVersion))
            {
                _metroStartupPage.UpdateInfoText(string.Format("Version {0} is available", newVersion));
            }

            // Binds the ribbon before any view loads, so the ribbon controls follow the display's
            // view model from the start.
            this.SetWaveformDisplayRibbonTab(Display);
            // When the last view is to be loaded, the page is hidden first. LoadView shows it
            // again if the file cannot be read.
            this.ShowStartupPage = !ApplicationSettings.AppzSettings.LoadLastViewFile;
            if (ApplicationSettings.AppzSettings.LoadLastViewFile)
                LoadView(ApplicationSettings.AppzSettings.LastViewFile);
            this.UpdateCursorTexts();
        }


        /// <summary>
        /// The target display comes from the button Tag set in SetWaveformDisplayRibbonTab. Before
        /// that call the Tag is null, and the cast yields null.
        /// </summary>
        private void rbPreviousBlockItem_Click(object sender, EventArgs e)
        {
            (rbPreviousBlockItem.Tag as WaveformDisplay).ViewModel.JumpToPreviousBlock.Execute();
        }

        /// <summary>
        /// Reads the display from the previous-block button's Tag, which
        /// SetWaveformDisplayRibbonTab sets to the same display as this button's own Tag.
        /// </summary>
        private void rbNextBlockItem_Click(object sender, EventArgs e)
        {
            (rbPreviousBlockItem.Tag as WaveformDisplay).ViewModel.JumpToNextBlock.Execute();
        }

        /// <summary>
        /// Uses the same Tag as the two block-navigation handlers above.
        /// </summary>
        private void rbFitScreenToBlockItem_Click(object sender, EventArgs e)
        {
            (rbPreviousBlockItem.Tag as WaveformDisplay).ViewModel.FitBlockToScreen.Execute();
        }

        private void rbtLoadFile_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                int filterIndex;
                // CombineFileFilters builds the filter string and returns through filterIndex the
                // filter the dialog opens on.
                dlg.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndex,
                    "Trace File (*.tpc5)|*.tpc5", "Page File (*.tdp)|*.tdp", "BDF File (*.bdf)|*.bdf");
                dlg.FilterIndex = filterIndex;

                // The dialog starts in the folder of the current view file; with no view loaded
                // this is null.
                string initialDir = Path.GetDirectoryName(_currentViewFile);

                if (Solrilor.Utils.FileHelper.ShowDialog(dlg, "LoadTpc5File", initialDir) == DialogResult.OK)
                {
                    Display.AddFile(dlg.FileName);
                }

            }
        }

        private void rbPrintPreviewItem_Click(object sender, EventArgs e)
        {
            // Print preview and print make the same call and differ only in this first argument.
            Display.PrintAsShown(true, true);
        }

        private void rbPrintItem_Click(object sender, EventArgs e)
        {
            Display.PrintAsShown(false, true);
        }

        private void rbSnapshotItem_Click(object sender, EventArgs e)
        {
            Snapshot();
        }

        private void rbSnapshotItem_DropDownShowing(object sender, EventArgs e)
        {
            // Both checks are cleared, then exactly one is set from the setting each time the
            // drop-down opens, so the checks reflect changes made since the last opening.
            rbtEnableVectorImage.Checked = false;
            rbtEnableBitmapImage.Checked = false;

            if (ApplicationSettings.AppzSettings.UseVectorSnapshot)
            {
                rbtEnableVectorImage.Checked = true;
            }
            else
            {
                rbtEnableBitmapImage.Checked = true;
            }
        }

        private void rbtEnableVectorImage_Click(object sender, EventArgs e)
        {
            // Only the setting changes here. The next drop-down opening updates the checks, and
            // the next snapshot uses the new value.
            ApplicationSettings.AppzSettings.UseVectorSnapshot = true;
        }

        private void rbtEnableBitmapImage_Click(object sender, EventArgs e)
        {
            ApplicationSettings.AppzSettings.UseVectorSnapshot = false;
        }

        private void _display_SaveCurrentWaveforms(object sender, WaveformDisplay.SliceWindowEventArgs e)
        {
            // Collects the data sources opened while jobs are prepared, so the finally block
            // disposes them even when preparing or saving throws.
            List<IDisposable> openedWaveformDataSources = new List<IDisposable>();
            try
            {

                using (var dlg = new SaveFileDialog())
                {
                    // FFT displays save to the spectrum file type, and every other mode saves to
                    // the trace file type.
                    if (e.Display.Mode == WaveformDisplay.WfmSlaveMode.FFT)
                    {
                        dlg.Filter = @"Spectrum File (*.tps5)|*.tps5";
                    }
                    else
                    {
                        dlg.Filter = @"Trace File (*.tpc5)|*.tpc5";
                    }

                    string initialDir = Path.Combine(ExperimentHandle.ExperimentPath, @"data");

                    if (Solrilor.Utils.FileHelper.ShowDialog(dlg, "SaveCurrentWaveforms", initialDir) == DialogResult.OK)
                    {
                        // The window comes from the event arguments, not from
                        // CalculateSampleRangeToSave.
                        double tStart = e.Start;
                        double tEnd = e.End;

                        // The sources are copied into a List of object for PrepareDataSourceJobs.
                        var sources = new List<object>();
                        foreach (var dataSource in e.DataSources)
                        {
                            sources.Add(dataSource);
                        }

                        List<DataSourceJob> jobs = new List<DataSourceJob>();
                        // Reduction type None with factor 1 for both the signals and the event
                        // reductor signal.
                        DataReductionInfo reductionInfo = new DataReductionInfo(DataReductionType.None, 1);
                        DataReductionInfo reductionInfoEventReductorSignal = new DataReductionInfo(DataReductionType.None, 1);//1 default !if a signal is reduced!!!
                        // The display is put into the metadata under WaveformDisplay, where
                        // CheckBlock looks for it to get the x axis. No SaveType entry is set on
                        // this path, unlike in CreateJobsAndSaveToHdf.
                        MetaDataContainer metaData = new MetaDataContainer();
                        ((dynamic)metaData).WaveformDisplay = e.Display;

                        jobs = HdfHelper.PrepareDataSourceJobs(sources, openedWaveformDataSources,
                            tStart, tEnd, reductionInfo, reductionInfoEventReductorSignal, CheckBlock, metaData);

                        // Replaces the shared additional settings with six false entries before
                        // saving. This path therefore writes with all options off, and later
                        // FormSave dialogs start from that array.
                        TPC5FileSetting.TheSettings.AdditionalSettings = new bool[6];

                        bool[] additionalSettings = TPC5FileSetting.TheSettings.AdditionalSettings;
                        var path = dlg.FileName;
                        // SaveProgressHandling is called with the saver as sender.
                        HdfHelper.SaveFilesTPC5(jobs, path, null, false, ApplicationSettings.AppzSettings.HdfFormatVersion, additionalSettings, SaveProgressHandling, null);
                    }
                }
            }
            finally
            {
                foreach (IDisposable s in openedWaveformDataSources)
                {
                    s.Dispose();
                }
            }

        }

        private void rbSaveTpc5Item_Click(object sender, EventArgs e)
        {

            SaveHdfDialog();
        }

        private void rbtImportTraces_Click(object sender, EventArgs e)
        {
            ImportTraces(Display);
        }

        private void ImportTraces(WaveformDisplay display)
        {
            using (var dlg = new FileImport.ImportDialog())
            {
                // The dialog starts with the stored option, and the user's choice is written back
                // to the settings only after OK.
                dlg.OpenInNewWaveformDisplay = ApplicationSettings.AppzSettings.OpenImportedFilesInANewWaveform;
                dlg.StartPosition = FormStartPosition.CenterParent;

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    using (new Solrilor.FileImport.UserInterface.ImportWrapper(dlg.FileImport))
                    {
                        ApplicationSettings.AppzSettings.OpenImportedFilesInANewWaveform = dlg.OpenInNewWaveformDisplay;

                        var importProgress = new Solrilor.FileImport.UserInterface.ImportProgressDialog();
                        importProgress.DoFileSave(this, dlg.FilePaths, dlg.FileImport,
                        (success, files) =>                         //method to execute after import was successful
                        {
                            // Produced files are added only when the import succeeded and the
                            // option is on. The setting is read when the callback runs.
                            if (ApplicationSettings.AppzSettings.OpenImportedFilesInANewWaveform && success)
                            {
                                foreach (string path in files)
                                {
                                    display.AddFile(path);
                                }
                            }
                        });
                    }
                }
            }
        }

        private void rbExportItem_Click(object sender, EventArgs e)
        {
            SaveExport(Display);
        }


        private void romiStartupPage_Click(object sender, EventArgs e)
        {
            // Shows the start page. Its close button is visible only after a view has been set
            // through CurrentViewFile.
            ShowStartupPage = true;
        }

        private void romiNewView_Click(object sender, EventArgs e)
        {
            CreateNewView();
        }


        private void romiOpenView_Click(object sender, System.EventArgs e)
        {
            LoadView();
        }

        private void romiSaveView_Click(object sender, EventArgs e)
        {
            // Saves to the current view file; with none loaded, SaveView does nothing.
            SaveView(_currentViewFile, false);
        }

        /// <summary>
        /// Event Handler for RibbonOrb Opening.
        /// Fill menu items of the Quick start menu.
        /// </summary>
        /// <param name="sender">menu</param>
        /// <param name="e">clicked item in the menu</param>
        private void ribbon1_OrbDropDown_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The menu is rebuilt on every opening, so the recent items and enabled states match
            // the current state.
            PrepareRibbonOrbMenu();
        }

        /// <summary>
        /// Event handler for selecting one particular file in the recent item box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void label_Click(object sender, EventArgs e)
        {
            try
            {
                // The item's Tag holds the full path, while its text shows a truncated form. Any
                // exception thrown while loading is swallowed here.
                string path = ((RibbonOrbRecentItem)sender).Tag.ToString();
                LoadView(path);
            }
            catch (Exception) { }
        }

        private void rtbAbout_Click(object sender, EventArgs e)
        {
            using (var AboutBox = new AboutBox())
            {
                AboutBox.StartPosition = FormStartPosition.CenterParent;
                AboutBox.ShowDialog(this);
            }
        }

        /// <summary>
        /// Event-method that is called when the application background is drawn.
        /// 
        /// Creates the Solrilor logo and the logo is drawn in the ribbon tab to the top 
        /// above all the other elements in the tab.
        /// </summary>
        /// <param name="sender">the tab in the ribbon menu bar</param>
        /// <param name="e">clear background</param>
        private void RibbonTabLogo_Paint(object sender, RibbonElementPaintEventArgs e)
        {
            Graphics g = e.Graphics;
            RibbonTab tab = (RibbonTab)sender;

            {//Solrilor-Logo hinzufuegen

                // Only the active tab draws the logo, since only its content is on screen.
                if (tab.Active)
                {
                    Rectangle contentBounds = tab.TabContentBounds;

                    var img = Solrilor.SyroRen.Resource1.SolrilorLogoWithWebsite_Transparent;
                    // Spacing between the logo and the content border, used above and below the
                    // logo and twice on its right side.
                    DIP ToBorderSpacing = (DIP)10f;

                    // The logo keeps its aspect ratio. A 300x100 image in a content area 90 pixels
                    // high, with 10 pixels of spacing, gets a height of 70 and a width of 210.
                    float ratio = img.Width / ((float)img.Height);
                    int height = contentBounds.Height - (ToBorderSpacing.DIPValueInt * 2);
                    int width = (int)(height * ratio);

                    // The logo is pinned to the right border; minXOfLogo marks where the last
                    // panel ends plus the ribbon's item margin.
                    int minXOfLogo = tab.Panels[tab.Panels.Count - 1].ContentBounds.Right + ribbon1.ItemMargin.Right;
                    int maxXOfLogo = contentBounds.Right - width - ToBorderSpacing.DIPValueInt * 2;

                    RectangleF areaLogo = new RectangleF(maxXOfLogo,
                        contentBounds.Top + ToBorderSpacing.DIPValueInt,
                        width, height);

                    // The graphics state is saved so Restore removes the clip set below once
                    // drawing is done.
                    var oldGraphicsState = g.Save();

                    // The cleared area never starts left of the last panel. When the tab is too
                    // narrow, the fill stops at the panels, and the clipped logo shows only its
                    // right part instead of painting over them.
                    RectangleF areaClear =
                        new RectangleF(Math.Max(maxXOfLogo, minXOfLogo), areaLogo.Top,
                            areaLogo.Width, areaLogo.Height);

                    g.SetClip(areaClear);
                    using (var bg = new SolidBrush(tab.Owner.BackColor))
                    {
                        g.FillRectangle(bg, areaClear);
                    }

                    g.DrawImage(img, areaLogo);

                    g.Restore(oldGraphicsState);
                }
            }
        }

        /// <summary>
        /// External cursor positions changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _display_CursorValueChanged(object sender, EventArgs e)
        {
            //Update cursor A + B text on the startpage
            UpdateCursorTexts();
        }

        protected override void Dispose(bool disposing)
        {
            // Removes the cursor handler so the display keeps no reference to this form's method
            // after disposal. The designer components are disposed after that.
            if (disposing &&  _display != null)
            {
                //unsubscribe event
                _display.CursorValueChanged -= _display_CursorValueChanged;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void PrepareRibbonOrbMenu()
        {
            try
            {

                // Handlers are detached before Clear, so the removed items hold no reference back
                // to this form.
                foreach (RibbonItem item in ribbon1.OrbDropDown.RecentItems)
                {
                    item.Click -= this.label_Click;
                }

                ribbon1.OrbDropDown.RecentItems.Clear();

                string[] files = _recentFiles.ToArray();

                // Walks the queue's array in reverse, so the menu order is the reverse of the
                // stored order.
                for (int i = files.Length - 1; i >= 0; i--)
                {   // first one should be the last that had been used
                    string path = files[i];

                    // The text is truncated to the recent-items area width minus 10 pixels. The
                    // full path is kept in Tag for label_Click.
                    RibbonOrbRecentItem menuItem = new RibbonOrbRecentItem(FileHelper.TruncatePath(path, ribbon1.Font, ribbon1.OrbDropDown.ContentRecentItemsBounds.Width - 10));
                    menuItem.Tag = path;
                    menuItem.Click += new EventHandler(label_Click);
                    ribbon1.OrbDropDown.RecentItems.Add(menuItem);
                }

                // Save is enabled only once a view file is set, and the startup page item only
                // while the page is hidden. An exception anywhere above leaves the menu partly
                // built.
                romiSaveView.Enabled = !string.IsNullOrEmpty(_currentViewFile);
                romiStartupPage.Enabled = !ShowStartupPage;

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Set visibility and availability of the waveform special display tab of the ribbon, if a WaveformDisplay
        /// was successfully created.
        /// 
        /// <para>Data Source: http://msdn.microsoft.com/en-us/library/ms171619%28v=vs.110%29.aspx </para>
        /// Data Binding Source: http://msdn.microsoft.com/en-us/library/wew15kce%28v=vs.110%29.aspx
        /// BindingSource: http://msdn.microsoft.com/en-us/library/system.windows.forms.bindingsource%28v=vs.110%29.aspx
        /// BindingMemberInfo: http://msdn.microsoft.com/en-us/library/system.windows.forms.bindingmemberinfo%28v=vs.110%29.aspx
        /// </summary>
        /// <param name="wfm"></param>
        private void SetWaveformDisplayRibbonTab(WaveformDisplay wfm)
        {
            //Clear databindings
            try
            { //Remove Databindings
                // Old bindings are cleared first, because binding a second time to the same
                // control property throws. This lets the method run again for another display.
                rbPreviousBlockItem.DataBindings.Clear();
                rbNextBlockItem.DataBindings.Clear();
                rbLockJumpingCursors.DataBindings.Clear();
                rbLockCursorsItem.DataBindings.Clear();
                rbFitScreenToBlockItem.DataBindings.Clear();

                rcbShowCursors.DataBindings.Clear();
                rcbShowHCursors.DataBindings.Clear();
                rcbShowLegend.DataBindings.Clear();
                rcbShowGrid.DataBindings.Clear();
                rcbShowBlockNumbers.DataBindings.Clear();
                rcbShowTriggerLines.DataBindings.Clear();

                rudAreas.DataBindings.Clear();
                rudRulersLeft.DataBindings.Clear();
                rudRulersRight.DataBindings.Clear();
                rudNrOfCursors.DataBindings.Clear();


                //Ist die Waveform geloescht worden?
                if (wfm != null)
                {            

                    //Display the tab
                    rtWaveformDisplay.Visible = true;

                    // One BindingSource over the view model serves most of the bindings. The
                    // block-navigation buttons bind directly to each command's CanExecute.
                    BindingSource bind = new BindingSource(wfm.ViewModel, null);
                    // Enabled bindings follow the view model's capability properties.
                    // OnPropertyChanged pushes any change through right away.
                    rbLockJumpingCursors.DataBindings.Add("Enabled",
                        bind, "CanLockCursorsOnScreen", false, DataSourceUpdateMode.OnPropertyChanged);

                    rbLockCursorsItem.DataBindings.Add("Enabled",
                        bind, "CanMoveCursorSimultaneously", false, DataSourceUpdateMode.OnPropertyChanged);

                    rbPreviousBlockItem.DataBindings.Add("Enabled",
                        wfm.ViewModel.JumpToPreviousBlock, "CanExecute", false, DataSourceUpdateMode.OnPropertyChanged);

                    rbNextBlockItem.DataBindings.Add("Enabled",
                        wfm.ViewModel.JumpToNextBlock, "CanExecute", false, DataSourceUpdateMode.OnPropertyChanged);

                    rbFitScreenToBlockItem.DataBindings.Add("Enabled",
                        wfm.ViewModel.FitBlockToScreen, "CanExecute", false, DataSourceUpdateMode.OnPropertyChanged);

                    rcbShowCursors.DataBindings.Add("Enabled",
                        bind, "CanShowCursors", false, DataSourceUpdateMode.OnPropertyChanged);
                    rcbShowBlockNumbers.DataBindings.Add("Enabled",
                        bind, "CanShowBlockNumbers", false, DataSourceUpdateMode.OnPropertyChanged);
                    rcbShowTriggerLines.DataBindings.Add("Enabled",
                        bind, "CanShowTriggerLines", false, DataSourceUpdateMode.OnPropertyChanged);

                    // The Tags give the three click handlers their target display.
                    rbPreviousBlockItem.Tag = wfm;
                    rbNextBlockItem.Tag = wfm;
                    rbFitScreenToBlockItem.Tag = wfm;

                    // Checked bindings are two-way: clicking a CheckOnClick button or a check box
                    // sets the view model property at once.
                    rbLockJumpingCursors.DataBindings.Add("Checked",
                        bind, "LockCursorsOnScreen", false, DataSourceUpdateMode.OnPropertyChanged);

                    rbLockCursorsItem.DataBindings.Add("Checked",
                        bind, "MoveCursorSimultaneously", false, DataSourceUpdateMode.OnPropertyChanged);

                    rcbShowCursors.DataBindings.Add("Checked",
                        bind, "ShowCursors", false, DataSourceUpdateMode.OnPropertyChanged);

                    rcbShowHCursors.DataBindings.Add("Checked",
                        bind, "ShowHorizontalCursors", false, DataSourceUpdateMode.OnPropertyChanged);

                    rcbShowLegend.DataBindings.Add("Checked",
                        bind, "ShowLegend", false, DataSourceUpdateMode.OnPropertyChanged);

                    rcbShowGrid.DataBindings.Add("Checked",
                        bind, "ShowGrid", false, DataSourceUpdateMode.OnPropertyChanged);

                    rcbShowBlockNumbers.DataBindings.Add("Checked",
                        bind, "ShowBlockNumbers", false, DataSourceUpdateMode.OnPropertyChanged);

                    rcbShowTriggerLines.DataBindings.Add("Checked",
                        bind, "ShowTriggerLines", false, DataSourceUpdateMode.OnPropertyChanged);

                    // The up-down values bind to the view model counts within the designer limits:
                    // 1 to 16 areas, 1 to 12 left rulers, 0 to 12 right rulers, 0 to 24 cursors.
                    rudAreas.DataBindings.Add("NumberValue",
                        bind, "NrOfAreas", false, DataSourceUpdateMode.OnPropertyChanged);

                    rudRulersLeft.DataBindings.Add("NumberValue",
                        bind, "NrOfRulersLeft", false, DataSourceUpdateMode.OnPropertyChanged);

                    rudRulersRight.DataBindings.Add("NumberValue",
                        bind, "NrOfRulersRight", false, DataSourceUpdateMode.OnPropertyChanged);

                    rudNrOfCursors.DataBindings.Add("NumberValue",
                        bind, "NrOfCursors", false, DataSourceUpdateMode.OnPropertyChanged);
                }
                else
                {
                    // A null display hides the tab and leaves every binding cleared. A failure
                    // anywhere in the binding steps is swallowed, and the later bindings stay
                    // unset.
                    rtWaveformDisplay.Visible = false;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Gets from culture info the current used culture
        /// </summary>
        /// <returns>current used culture</returns>
        public CultureInfo GetCurrentCulture()
        {
            // Returns the culture captured in the constructor, not the thread's current culture,
            // which ChangeLanguage replaces.
            return _CultureInfo;
        }

        /// <summary>
        /// Converts typographic points (1/72 inch) using the form's horizontal DPI. At 96 DPI, 12
        /// points give 96 * 12 / 72 = 16 pixels; the cast truncates toward zero.
        /// </summary>
        public int PointsToPixel(double points)
        {
            Graphics g = this.CreateGraphics();
            int returnValue = (int)(g.DpiX * points / 72f);
            g.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Take Snapshot and save it in the data-Directory of the current experiment
        /// </summary>
        public void Snapshot()
        {
            // Writes a file named lastsnapshot into the experiment folder, as vector or bitmap
            // depending on the setting and at the configured DPI. Any exception is ignored, so F9
            // and the ribbon button report no error.
            try
            {
                // Metafile or Bitmap?
                bool Metafile = ApplicationSettings.AppzSettings.UseVectorSnapshot;
                //Snapshot-File
                string filename = Path.Combine(ExperimentHandle.ExperimentPath, "lastsnapshot");
                //Get WaveformDisplay
                WaveformDisplay wform = Display;
                //set background to white
                SetBackgroundColor(wform);
                //take snapshot and save it to file
                wform.MainDrawingBase.Snapshot(filename, -1, -1, ApplicationSettings.AppzSettings.BitmapDPI, Metafile, Color.White);
                //reset background to BackColor
                ClearBackgroundColor(wform);
            }
            catch (Exception)
            {
            }
        }

        public System.Drawing.Image TakeSnapshot()
        {
            // The overloads pass an empty name and then -1 for both sizes, ending in the
            // three-argument version.
            return TakeSnapshot("");
        }

        public System.Drawing.Image TakeSnapshot(string WindowName)
        {
            return TakeSnapshot(WindowName, -1, -1);
        }


        public System.Drawing.Image TakeSnapshot(string WindowName, int width, int height)
        {
            WaveformDisplay wfm = Display;
            // A negative width or height selects the GetSnapshot overload that takes no size. For
            // example, (800, -1) ignores the 800.
            bool IsNotDefined = width < 0 || height < 0;
            int dpi = ApplicationSettings.AppzSettings.BitmapDPI;
            bool useVector = ApplicationSettings.AppzSettings.UseVectorSnapshot;

            Image image = null;
            if (wfm != null)
            {
                // From another thread, Send runs the delegate on the captured UI context and
                // blocks until it finishes, so image is assigned before the return below.
                if (this.InvokeRequired)
                {
                    MainGuiCtx.Send(new SendOrPostCallback(
                        delegate
                        {
                            SetBackgroundColor(wfm);
                            image = IsNotDefined ? wfm.GetSnapshot(useVector, dpi) : wfm.GetSnapshot(width, height, dpi, useVector);
                            ClearBackgroundColor(wfm);
                        }
                    ), null);
                }
                else
                {
                    SetBackgroundColor(wfm);
                    image = IsNotDefined ? wfm.GetSnapshot(useVector, dpi) : wfm.GetSnapshot(width, height, dpi, useVector);
                    ClearBackgroundColor(wfm);
                }
            }
            // Null when the form has no display.
            return image;
        }

        // HDF
        public void SetBackgroundColor(WaveformDisplay display)
        {
            bool whiterBackGroundSetting = false;

            if (!whiterBackGroundSetting)
            {
                return;
            }

            _backgroundBefore = display.MainDrawingBase.WhiteBackground;
            display.MainDrawingBase.WhiteBackground = whiterBackGroundSetting;
        }

        public void ClearBackgroundColor(WaveformDisplay display)
        {
        }

        /// <summary>
        /// Passed to PrepareDataSourceJobs to decide whether a block is copied and which samples.
        /// With a display x axis and a non-FFT source, the time window is mapped to sample indices;
        /// otherwise the whole block is taken.
        /// </summary>
        public bool CheckBlock(WaveformDataSource dataSource, int blockNr, double tStart, double tEnd,
            out long startSample, out long endSample, dynamic metaData)
        {
            TransAsAxis xAxisTransformation = null;
            if (metaData != null)
            {
                // metaData is dynamic, so Contains is checked before each member is read. Without
                // a display entry the axis stays null, and the whole block is used.
                if (metaData.Contains("WaveformDisplay"))
                {
                    WaveformDisplay display = metaData.WaveformDisplay;
                    if (display != null && display.MainDrawing != null)
                        xAxisTransformation = display.MainDrawing.xAxis;
                }

                if (metaData.Contains("SaveType"))
                {
                    FileSaveType saveType = metaData.SaveType;
                }
            }

            if (xAxisTransformation != null && !WaveformDataSource.IsFFTSource(dataSource))
            {
                TimeMetaData timeMetaData = dataSource.GetTimeMetaData(blockNr);

                double zeroXaxis;
                double secondsPerSample;
                xAxisTransformation.GetXAxisScaling(timeMetaData,
                    out zeroXaxis, out secondsPerSample);

                double endTime = tEnd;
                double startTime = tStart;

                // Maps times to fractional sample positions. With zero at -0.001 s, 1e-6 s per
                // sample and a window from 0 to 0.002 s, startOfCopy is 1000 and endOfCopy is
                // 3000.
                double startOfCopy = (startTime - zeroXaxis) / secondsPerSample;
                double endOfCopy = (endTime - zeroXaxis) / secondsPerSample;

                // Blocks hidden in the global block configuration are skipped for file and input
                // sources. Other source types always count as shown.
                bool showBlock = true;
                if (dataSource is Tpc5FileDataSource)
                {
                    var tpc5 = (Tpc5FileDataSource)dataSource;
                    showBlock = GlobalBlockConf.GetShowBlockForFile(tpc5.FilePath, tpc5.MeasurementIndex, tpc5.ChannelIndex, blockNr);
                }
                else if (dataSource is TpcInputDataSource)
                {
                    showBlock = GlobalBlockConf.GetShowBlockForChannel(((TpcInputDataSource)dataSource).Input, blockNr);
                }

                // The block is copied when the window starts before the block's end and ends at or
                // after sample 0. Infinite bounds from a save-all pass this test.
                bool copyBlock = showBlock &&
                    startOfCopy < timeMetaData.BlockLength &&
                    endOfCopy >= 0d;

                if (copyBlock)
                {
                    // Clamping keeps the range inside the block, so -inf to +inf becomes 0 to
                    // BlockLength-1. Floor and Ceiling widen fractional bounds, so 10.2 to 20.7
                    // becomes 10 to 21.
                    if (startOfCopy < 0d) startOfCopy = 0d;
                    startSample = (long)Math.Floor(startOfCopy);
                    if (endOfCopy > timeMetaData.BlockLength - 1L) endOfCopy = timeMetaData.BlockLength - 1L;
                    endSample = (long)Math.Ceiling(endOfCopy);
                    return copyBlock;
                }
                else
                {
                    // An empty range returned with false tells the caller to leave the block out.
                    startSample = 0L;
                    endSample = 0L;
                    return copyBlock;
                }
            }
            else
            {
                // Without an axis, or for FFT sources, endSample is the block length itself rather
                // than the last index.
                startSample = 0L;
                endSample = dataSource.BlockLength(blockNr);
                return true;
            }
        }

        /// <summary>
        /// What should happen, if the save-thread recognizes an important state?
        /// E.g. an performed step or an error.
        /// </summary>
        /// <param name="sender">from where did the event come?<para><see cref="HdfFileSaver"/></para></param>
        /// <param name="e">Event arguments</param>
        public void SaveProgressHandling(object sender, EventArgs e)
        {
            // The sender must be the HdfFileSaver running the save, or this cast throws. The
            // progress dialog is disposed once DoFileSave returns.
            HdfFileSaver writeThread = (HdfFileSaver)sender;
            using (Solrilor.FileExport.UserInterface.ExportProgressDialog progressDialog = new Solrilor.FileExport.UserInterface.ExportProgressDialog())
            {
                progressDialog.StartPosition = FormStartPosition.CenterParent;
                progressDialog.DoFileSave(this, writeThread);
            }
        }

        /// <summary>
        /// Save the current traces into a calculated TPC5-file
        /// </summary>
        public void SaveHdfDialog()
        {
            WaveformDisplay display = this.Display;

            // Looks up the remembered choices for this display; without an entry no dialog is
            // shown.
            WaveformDisplayHDFInfos SaveHdfDialogInfo = WfmHDFInfoList.Find(item => (item.Display).Equals(display));
            if (SaveHdfDialogInfo == null)
            {
                return;
            }

            using (FormSave dlg = new FormSave())
            {
                dlg.WaveformDisplay = display;
                dlg.EnableCursors = display.MainDrawingBase.ShowCursors;
                dlg.SaveType = _lastFileSaveType;

                // Only waveforms backed by open files are offered. A Tpc5FileDataSource without a
                // channel is left out, while other data source types pass the check.
                foreach (var wfm in display.MainDrawingBase.GetWaveforms())
                {
                    var fileWfm = wfm as TpcFileWaveform;
                    if (fileWfm != null && fileWfm.File.IsOpen)
                    {
                        Tpc5FileDataSource fileDS = fileWfm.DataSource as Tpc5FileDataSource;
                        if (fileDS == null || fileDS.Channel != null)
                        {
                            Tpc5FileDef def = fileWfm.GetFileDef();
                            if (def != null)
                                dlg.AddFileItem(def);
                        }
                    }
                }

                // The previous selection, reduction settings, folder and prefix prefill the
                // dialog. An empty folder or prefix leaves the dialog's own value in place.
                if (SaveHdfDialogInfo.LastSaveSelection != null)
                    dlg.Preselect(SaveHdfDialogInfo.LastSaveSelection);

                dlg.DataReductionType = SaveHdfDialogInfo.LastReductionType;
                dlg.ReductionFactor = SaveHdfDialogInfo.LastReductionFactor;

                dlg.DataReductionTypeECREvents = SaveHdfDialogInfo.LastReductionTypeECREvents;
                dlg.ReductionFactorECREvents = SaveHdfDialogInfo.LastReductionFactorECREvents;
                dlg.ECREventsReductionActive = SaveHdfDialogInfo.LastECREventsReductionActive;

                if (SaveHdfDialogInfo.LastDir != "")
                    dlg.Directory = SaveHdfDialogInfo.LastDir;

                if (SaveHdfDialogInfo.LastFilename != "")
                    dlg.FilenamePrefix = SaveHdfDialogInfo.LastFilename;

                dlg.CompressionLevel = ApplicationSettings.AppzSettings.TPC5CompressionLevel;

                dlg.SettingsSaveOptions = TPC5FileSetting.TheSettings.AdditionalSettings; //actual setting
                dlg.StartPosition = FormStartPosition.CenterParent;
                DialogResult result = dlg.ShowDialog(this);

                // Compression and the additional options go to the shared TPC5 settings, and
                // folder and prefix to the display's entry, even when the dialog is cancelled.
                TPC5FileSetting.TheSettings.CompressionLevel = dlg.CompressionLevel;
                TPC5FileSetting.TheSettings.AdditionalSettings = dlg.SettingsSaveOptions;

                SaveHdfDialogInfo.LastDir = dlg.Directory;
                SaveHdfDialogInfo.LastFilename = dlg.FilenamePrefix;

                // Selection, reduction and save scope are kept only on OK.
                if (result == DialogResult.OK)
                {
                    SaveHdfDialogInfo.LastSaveSelection = dlg.GetSelectedItems();
                    SaveHdfDialogInfo.LastReductionType = dlg.DataReductionType;
                    SaveHdfDialogInfo.LastReductionFactor = dlg.ReductionFactor;
                    SaveHdfDialogInfo.LastECREventsReductionActive = dlg.ECREventsReductionActive;
                    _lastFileSaveType = dlg.SaveType;
                    // With event reduction off, the event settings copy the general ones, so the
                    // next dialog and CreateJobsAndSaveToHdf use the general reduction for events
                    // as well.
                    if (SaveHdfDialogInfo.LastECREventsReductionActive == true)
                    {
                        SaveHdfDialogInfo.LastReductionTypeECREvents = dlg.DataReductionTypeECREvents;
                        SaveHdfDialogInfo.LastReductionFactorECREvents = dlg.ReductionFactorECREvents;
                    }
                    else //if not active it should reflect the general state
                    {
                        SaveHdfDialogInfo.LastReductionTypeECREvents = dlg.DataReductionType;
                        SaveHdfDialogInfo.LastReductionFactorECREvents = dlg.ReductionFactor;
                    }

                    string tpc5FileName = dlg.Tpc5FileName;

                    string oldName = null;
                    // If the target is one of the selected source files, the save goes first to a
                    // random file in the same folder and is moved onto the target afterwards, so
                    // the source stays intact while the new file is written.
                    bool renameNecessary = CheckIfFileAlreadyExist(SaveHdfDialogInfo, tpc5FileName, "tpc5", out oldName);
                    if (renameNecessary)
                    {
                        tpc5FileName = oldName;
                    }

                    CreateJobsAndSaveToHdf(tpc5FileName, SaveHdfDialogInfo, dlg.SaveType, TPC5FileSetting.TheSettings.AdditionalSettings);
                    if (renameNecessary)
                    {
                        Solrilor.HdfFiles.Tpc5FileManager.MoveTempFile(oldName, dlg.Tpc5FileName);
                    }
                    // The compression level becomes the default only when the dialog asks to keep
                    // it.
                    if (dlg.SaveCompressionLevel)
                        ApplicationSettings.AppzSettings.TPC5CompressionLevel = dlg.CompressionLevel;

                }
            }
        }
        
        private void CreateJobsAndSaveToHdf(string FilePath, WaveformDisplayHDFInfos info, FileSaveType saveType, bool[] additionalSettings)
        {
            List<IDisposable> openedWaveformDataSources = new List<IDisposable>();
            try
            {

                double tStart;
                double tEnd;
                // The time window comes from the save type and the display, for example the cursor
                // span for DisplayedArea.
                CalculateSampleRangeToSave(saveType, out tStart, out tEnd, info.Display);

                var jobs = new List<DataSourceJob>();

                // The stored reduction factors are cast to int, which truncates: a factor of 2.9
                // becomes 2.
                DataReductionInfo reductionInfo = new DataReductionInfo(info.LastReductionType,
                    (int)info.LastReductionFactor);
                DataReductionInfo reductionInfoECREvents = new DataReductionInfo(info.LastReductionTypeECREvents,
                    (int)info.LastReductionFactorECREvents);

                // The display and the save type both go into the metadata; CheckBlock reads the
                // display to get its x axis.
                MetaDataContainer metaData = new MetaDataContainer();
                ((dynamic)metaData).WaveformDisplay = info.Display;
                ((dynamic)metaData).SaveType = saveType;

                jobs = HdfHelper.PrepareDataSourceJobs(info.LastSaveSelection, openedWaveformDataSources,
                    tStart, tEnd, reductionInfo, reductionInfoECREvents, CheckBlock, metaData);

                var path = FilePath;

                HdfHelper.SaveFilesTPC5(jobs, path, null, false, ApplicationSettings.AppzSettings.HdfFormatVersion, additionalSettings, SaveProgressHandling, null);
            }
            finally
            {
                foreach (IDisposable s in openedWaveformDataSources)
                {
                    s.Dispose();
                }
            }
        }

        private bool CheckIfFileAlreadyExist(WaveformDisplayHDFInfos info, string filePath,
                                             string fileExtensionWithoutDot, out string randomFilePath)
        {
            randomFilePath = null;
            // Compares the target with each selected file definition, resolving relative paths
            // against the experiment path. string.Equals is ordinal and case-sensitive, so paths
            // that differ only in letter case count as different files.
            for (int i = 0; i < info.LastSaveSelection.Count; i++)
            {
                Tpc5FileDef item = info.LastSaveSelection[i] as Tpc5FileDef;
                if (item != null)
                {
                    string fullPath;
                    if (Path.IsPathRooted(item.FilePath))
                    {
                        fullPath = item.FilePath;
                    }
                    else
                    {
                        fullPath = Path.Combine(Solrilor.Experiment.ExperimentHandle.ExperimentPath, item.FilePath);
                    }

                    if (fullPath.Equals(filePath))
                    {
                        string directory = Path.GetDirectoryName(filePath);
                        // The random name is created in the target's own folder, so the later move
                        // stays within one directory.
                        randomFilePath = Path.Combine(directory, FileHelper.GetRandomFileName(directory, fileExtensionWithoutDot));
                        return true;
                    }
                }
            }

            return false;
        }

        public void CalculateSampleRangeToSave(FileSaveType saveType, out double tStart, out double tEnd, WaveformDisplay display)
        {
            // DisplayedArea uses cursors A and B while cursors are shown, otherwise everything.
            // ZoomedOut uses the first and last values of the x scaling domain. Any other type
            // saves everything through infinite bounds.
            switch (saveType)
            {
                case FileSaveType.DisplayedArea:
                    if (display.MainDrawingBase.ShowCursors == false)
                    {
                        tStart = double.NegativeInfinity;
                        tEnd = double.PositiveInfinity;
                    }
                    else
                    {
                        tStart = display.MainDrawingBase.CrsA;
                        tEnd = display.MainDrawingBase.CrsB;
                    }
                    break;
                case FileSaveType.ZoomedOut:
                    tStart = display.MainDrawingBase.xScaling.Domain.First;
                    tEnd = display.MainDrawingBase.xScaling.Domain.Last;
                    break;
                default:
                    tStart = double.NegativeInfinity;
                    tEnd = double.PositiveInfinity;
                    break;
            }

            // Swapping makes the result independent of which cursor is on the left: A at 5 ms and
            // B at 2 ms give 2 to 5 ms.
            if (tEnd < tStart)
            {
                double tmp = tStart;
                tStart = tEnd;
                tEnd = tmp;
            }
        }

        private void SaveExport(WaveformDisplay display)
        {
            if (display == null) return;

            WaveformDisplayHDFInfos info = WfmHDFInfoList.Find(item => (item.Display).Equals(display));
            if (info == null)
            {
                return;
            }

            // The dialog's results are copied into locals, so the export runs after the dialog has
            // been disposed.
            bool dialogResult = false;
            Solrilor.FileExport.Ifc.IFileExport fileExport = null;
            FileSaveType saveType = FileSaveType.All;
            using (Solrilor.FileExport.UserInterface.FormFileExport dlg = new Solrilor.FileExport.UserInterface.FormFileExport())
            {
                dlg.ExternalExportElements = new ExternalExportElements();
                dlg.WaveformDisplay = display;
                dlg.EnableCursors = display.MainDrawingBase.ShowCursors;
                dlg.SaveType = FileSaveType.All;
                // The dialog opens with the ascii format selected and its item list cleared before
                // the file items are added.
                dlg.SelectedFileFormatExtension = @"ascii";
                dlg.ClearItems();

                foreach (var wfm in display.MainDrawingBase.GetWaveforms())
                {
                    var fileWfm = wfm as TpcFileWaveform;
                    if (fileWfm != null && fileWfm.File.IsOpen)
                    {
                        // Each file item records whether its data source holds raw data.
                        bool isRaw = wfm.DataSource.HasRawData();
                        Tpc5FileDef def = fileWfm.GetFileDef();
                        if (def != null)
                            dlg.AddFileItem(def, isRaw);
                    }
                }
                // FinishAddingItems is called after every AddFileItem and before Preselect applies
                // the remembered selection.
                dlg.FinishAddingItems();

                if (info.LastSaveSelection != null)
                    dlg.Preselect(info.LastSaveSelection);

                dlg.DataReductionType = info.LastReductionType;
                dlg.ReductionFactor = info.LastReductionFactor;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    info.LastSaveSelection = dlg.GetSelectedItems();
                    info.LastReductionType = dlg.DataReductionType;
                    info.LastReductionFactor = dlg.ReductionFactor;

                    dialogResult = true;
                    fileExport = dlg.FileExport;
                    saveType = dlg.SaveType;
                }
            }

            if (dialogResult)
            {
                ExportTraceData(fileExport, saveType, info.LastSaveSelection,
                                       info.LastReductionType, (int)info.LastReductionFactor, display);
            }
        }

        private void ExportTraceData(Solrilor.FileExport.Ifc.IFileExport fileExport, FileSaveType saveType, System.Collections.Generic.IList<object> selection, DataReductionType type, int factor, WaveformDisplay display)
        {
            using (FileSaving fileSave = new FileSaving())
            {
                double tStart;
                double tEnd;
                // The time window comes from the save type. The display's x axis is also passed to
                // FileSaving, and fileSave is disposed once DoSave returns.
                CalculateSampleRangeToSave(saveType, out tStart, out tEnd, display);

                fileSave.Initialize(selection, tStart, tEnd, type, factor, display.MainDrawing.xAxis);
                Solrilor.FileExport.UserInterface.FileExportingJob.DoSave(this, fileExport, fileSave);
            }
        }

        public void ChangeLanguage(string language)
        {
            // The language is stored in the settings before anything else, so it is kept even if
            // the culture name below is rejected.
            ApplicationSettings.AppzSettings.Language = language;
            ResourceManager AppResourceManager
                = new ResourceManager("Solrilor.SyroRen.Resource1", Assembly.GetExecutingAssembly());
            // An unknown culture name throws here, after the setting has been stored but before
            // the thread cultures change.
            CultureInfo AppCultureInfo = new CultureInfo(language);

            // The restart prompt is read in the new language, so the question appears in the
            // language just chosen.
            string message = AppResourceManager.GetString("LanguageChangedApplicationRestart", AppCultureInfo);
            string title = AppResourceManager.GetString("SettingsLanguage", AppCultureInfo);
            var dr = MsgBox.Show(message, title, MessageBoxButtons.YesNo);

            // The thread cultures change whatever the answer, while _CultureInfo keeps the culture
            // captured at start.
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(language);
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(language);

            if (dr == DialogResult.Yes)
            {
                // On Yes the flag is raised and the form closes, so FormClosing still saves the
                // view and the recent list.
                Program.ChangeLangFlag = true;
                this.Close();
            }

        }

        /// <summary>
        /// Method for adding a file at the end of the recent experiment file list.
        /// </summary>
        /// <param name="filepath">filepath to add to the recent experiment file list</param>
        public void AddFileToRecentExperimentFileList(string filepath)
        {
            // Paths that do not exist are ignored, which drops stale entries when Shown restores
            // the list. File.Exists returns false for null, so a null path is ignored too.
            if (System.IO.File.Exists(filepath)) _recentFiles.EnqueueToTopIfExist(filepath);
        }

        /// <summary>
        /// Saves current view to a user-defined file and loads it after this, or loads no file if the user presses cancel.
        /// </summary>
        public void CreateNewView()
        {
            // Asks for the new view file's name. Cancelling leaves the current view untouched.
            using (var dlg = new SaveFileDialog())
            {
                dlg.Filter = "View File (*.efv)|*.efv";
                dlg.InitialDirectory = Program.FileViewerPath;

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    string filepath = dlg.FileName;
                    CreateNewView(filepath);
                }
            }
        }

        private void CreateNewView(string filepath)
        {
            // Puts the view in a folder named after the file: C:\Views\Test.efv becomes
            // C:\Views\Test\Test.efv, with a data subfolder C:\Views\Test\data.
            string dir = Path.GetDirectoryName(filepath);
            string filename = Path.GetFileName(filepath);
            string expname = Path.GetFileNameWithoutExtension(filepath);
            string expdir = Path.Combine(dir, expname);
            string fullpath = Path.Combine(expdir, filename);

            if (!Directory.Exists(expdir))
            {
                Directory.CreateDirectory(expdir);
            }
            string subdir = Path.Combine(expdir, "data");
            if (!Directory.Exists(subdir))
            {
                Directory.CreateDirectory(subdir);
            }

            // The page is hidden, an empty view is written, which also clears the display, and the
            // file is then loaded, which sets CurrentViewFile.
            this.ShowStartupPage = false;
            SaveView(fullpath, true);
            LoadView(fullpath);
        }

        private string _currentViewFile;

        /// <summary>
        /// Gets CurrentViewFile, which represents the current view file (efv file) that is loaded.
        /// When setting a CurrentViewFile, its title will be set automatically and the Metro Startpage's close button is shown.
        /// </summary>
        public string CurrentViewFile
        {
            get
            {
                return _currentViewFile;
            }
            set
            {
                // The field is set first, because SetTitle and the recent list read it.
                _currentViewFile = value;
                SetTitle();
                _metroStartupPage.CloseButtonVisible = true;
                AddFileToRecentExperimentFileList(_currentViewFile); //Open file, should be the recent
                ApplicationSettings.AppzSettings.LastViewFile = _currentViewFile;
            }
        }

        /// <summary>
        /// Loads a view and shows the user a file dialog, where specific files (efv) for the user can be chosen.
        /// The view is loaded after doing that.
        /// </summary>
        public void LoadView()
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = "View File (*.efv)|*.efv";
                dlg.InitialDirectory = Program.FileViewerPath;

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    string filepath = dlg.FileName;
                    LoadView(filepath);
                }
            }
        }

        /// <summary>
        /// Loads a view from a filepath that is given to the method as a parameter.
        /// </summary>
        /// <param name="filepath">to the xml file (user-defined, because of FileSystem-Access-Rights)</param>
        public void LoadView(string filepath)
        {
            // A null result from deserialization counts as failure, whatever the cause.
            LayoutInfo li = ObjectHelper.DeserializeObjectFromFile<LayoutInfo>(filepath);
            if (li != null)
            {
                // On success, the view file, the experiment working directory and the window
                // placement are set before the display description is applied.
                this.CurrentViewFile = filepath;
                ExperimentHandle.SetWorkingDirectory(Path.GetDirectoryName(filepath));
                this.ShowStartupPage = false;
                // A view without placement leaves the window where it is.
                if(li.PositionAndSize != null) FormPersistence.SetFormPlacement(this, li.PositionAndSize);
                _display.SetPageDescription(li.WaveformViewDescription, false, true);
            }
            else
            {
                this.ShowStartupPage = true;
                // A file whose name ends in the template name fails quietly; any other failure
                // shows a message with the file name.
                if (!filepath.EndsWith("SolrilorTemplate.efv", StringComparison.OrdinalIgnoreCase))
                    MsgBox.Show(string.Format(Resource1.CoudNotLoadView, Path.GetFileName(filepath)), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Saves the view that is currently in use
        /// </summary>
        /// <param name="filepath">to save</param>
        /// <param name="createEmpty">if true, saves an empty view; else saves all the WaveformDisplays and its configuration
        /// as well as the size and the position of the whole program</param>
        public void SaveView(string filepath, bool createEmpty)
        {
            if (!string.IsNullOrEmpty(filepath))
            {
                LayoutInfo li;
                // The empty variant clears the display and writes a LayoutInfo with neither
                // placement nor description. It shows no overlay.
                if (createEmpty)
                {
                    _display.SetPageDescription(new WaveformViewDescription(), false, true);
                    li = new LayoutInfo();
                    ObjectHelper.SerializeObject(filepath, li, System.Text.Encoding.UTF8);
                    return;
                }
                WaveformViewDescription desc = _display.GetPageDescription();

                li = new LayoutInfo();
                // The full variant stores the window placement and the display description, then
                // shows a short saving overlay.
                li.PositionAndSize = FormPersistence.GetFormPlacement(this);
                li.WaveformViewDescription = desc;
                ObjectHelper.SerializeObject(filepath, li, System.Text.Encoding.UTF8);

                TextOverlay.CreateOverlay(new OverlaySettings(this, Resource1.SavingView, Resource1.Save_32x32));
            }
        }

        private void SetTitle()
        {
            // With no view file, GetFileName returns null and the title ends after the separator.
            this.Text = Program.ExeName + " - " + Path.GetFileName(_currentViewFile);
        }

        /// <summary>
        /// Sets the texts next to the Autocursors in the ribbon bar
        /// </summary>
        protected void UpdateCursorTexts()
        {
            // These prefix-only texts are used only when no display exists. The method runs from
            // the constructor, from Shown and on every CursorValueChanged.
            string stA = "TA: ";
            string stB = "TB: ";
            string stDif = "TB-TA: ";
            string stDifRec = "1/(TB-TA): ";

            if (_display != null)
            {
                stA = string.Format("TA: {0}", _display.GetCursorAText());
                stB = string.Format("TB: {0}", _display.GetCursorBText());
                stDif = string.Format("TB-TA: {0}", _display.GetCursorDiffText());
                stDifRec = string.Format("1/(TB-TA): {0}", _display.GetCursorDiffReciprocalText());
            }

            statusPanelCrsA.Text = stA;
            statusPanelCrsB.Text = stB;
            statusPanelCrsDiff.Text = stDif;
            statusPanelCrsDiffReciprocal.Text = stDifRec;
        }
    }
}
