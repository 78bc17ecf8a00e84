/*
 * Connects the static ExperimentHandle save, load, create and change events to the main window, so
 * experiment sets stored as zip packages are written from and restored into the live user
 * interface. Saving walks each flag set in the event options and writes formulas, layout,
 * autosequence, hardware settings, color settings and a window snapshot into a target set. Loading
 * reads the layout first, then the autosequence, hardware and colors. GetLayout gathers window
 * state into a LayoutInfo under the invariant culture, and SetLayout rebuilds the window from one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Linq;

using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Docking;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;
using PasswordDialog = Solrilor.Controls.PasswordDialog;

using Solrilor.Plots;
using Solrilor.DataSources;
using Solrilor.Plots.UserInterface;
using Solrilor.Controls;
using Solrilor.Controls.Overlays;
using Solrilor.FormulaEditor;
using Solrilor.MeasurementFlowControl;
using Solrilor.MeasurementFlowControl.UserInterface.Xml;
using Solrilor.Documentation.Layout;

using Solrilor.Experiment;
using Solrilor.HdfFiles;
using Solrilor.Skeletons.Layout;
using Solrilor.Skeletons.UserInterface;
using Solrilor.Interfaces.Layout;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;
using Solrilor.TransPC.ControlPanel;
using Solrilor.TransPC.ColorSystem;

using Solrilor.AddIn;
using Solrilor.AddIn.Layout;

using Solrilor.Utils;
using Solrilor.Utils.Compression;
using Solrilor.Utils.Win32.Dialog;

using Solrilor.VideoPlayer;


namespace Solrilor.Skeletons
{
    public class ExperimentHandleSaveLoad : IDisposable
    {
        /// <summary>
        /// Window used as owner for dialogs, as the source of snapshot bitmaps, and whose placement
        /// is stored in and restored from the layout.
        /// </summary>
        Form _mainForm;
        /// <summary>
        /// Hosts the docking manager, tab pages and formula editors whose state is written to and
        /// read from the layout.
        /// </summary>
        TabbedSkeleton _tabbedSkeleton;
        /// <summary>
        /// Application callbacks for autosequence, averaging, signal source browser, column width
        /// and viewer mode; many save and load steps delegate to it.
        /// </summary>
        ISaveLoadApplication _appHandle;
        /// <summary>
        /// Optional client callback invoked once per full set save, after all standard parts are
        /// written, with the save arguments and the still open target set.
        /// </summary>
        Action<SaveEventArgs, ExperimentSet> _addAdditionalExpSetSettings;

        /// <summary>
        /// Called by SetLayout only when the loaded layout carries no panel layout, so docked
        /// contents get their default size; may be left null, which skips that step.
        /// </summary>
        public Action InitializeDefaultContentSize;

        #region Constructors
        /// <summary>
        /// The skeleton is initialized with the application handle before any handler is attached.
        /// The events and the two delegate slots are static, so they are shared by the whole
        /// process; the events stay attached until Dispose runs, which detaches only the five
        /// events.
        /// </summary>
        public ExperimentHandleSaveLoad(Form mainForm, TabbedSkeleton tabbedSkeleton, ISaveLoadApplication appHandle)
        {
            _mainForm = mainForm;
            _tabbedSkeleton = tabbedSkeleton;
            _appHandle = appHandle;
            _tabbedSkeleton.Initialize(appHandle);

            // Plain assignment replaces any dialog callback set before, so the most recently
            // constructed instance provides it.
            ExperimentHandle.OpenCustomExperimentDialog = _OpenCustomExperimentDialog;
            ExperimentHandle.Load += new EventHandler<LoadEventArgs>(ExperimentHandle_Load);
            ExperimentHandle.Save += new EventHandler<SaveEventArgs>(ExperimentHandle_Save);
            ExperimentHandle.Create += new EventHandler<CreateEventArgs>(ExperimentHandle_Create);
            ExperimentHandle.CheckSaving += new EventHandler<CheckSavingEventArgs>(ExperimentHandle_CheckSaving);
            ExperimentHandle.ExperimentChanged += new EventHandler<ExperimentHandle.ExpChgdEventArgs>(ExperimentHandle_ExperimentChanged);

            // ExperimentSet calls this to fill a new zip entry with template or default content;
            // see CreateDefaultContent.
            ExperimentSet.CreateDefaultContent = CreateDefaultContent;
        }

        /// <summary>
        /// Setting null disables the extra client step at the end of a full set save.
        /// </summary>
        public Action<SaveEventArgs, ExperimentSet> AddAdditionalExpSetSettings
        {
            get { return _addAdditionalExpSetSettings; }
            set { _addAdditionalExpSetSettings = value; }
        }
        #endregion Constructors        
        #region Properties
        public Form MainForm
        {
            get { return _mainForm; }
        }
        public TabbedSkeleton TbMainTabbedPane
        {
            get
            {
                return _tabbedSkeleton;
            }
        }
        public Font Font
        {
            get { return TbMainTabbedPane.Font; }
        }
        public FormulaEditorManager FormulaEditorManager
        {
            get {return TbMainTabbedPane.FormulaEditorManager; }
        }
        /// <summary>
        /// May be null; GetLayout and SetLayout skip the control panel state in that case.
        /// </summary>
        public TransPC.ControlPanel.ControlPanel ControlPanel
        {
            get
            {
                return _appHandle.ControlPanel;
            }
        }
        /// <summary>
        /// Pass-through to the application handle; GetLayout stores it in the layout and SetLayout
        /// replaces it from the loaded one.
        /// </summary>
        public MnemonicData MnemonicData
        {
            get
            {
                return _appHandle.MnemonicData;
            }
            set
            {
                _appHandle.MnemonicData = value;
            }
        }
        #endregion Properties
        /// <summary>
        /// Runs when the active experiment changes. A path that is not an existing directory ends
        /// the handler with nothing changed.
        /// </summary>
        private void ExperimentHandle_ExperimentChanged(object sender, ExperimentHandle.ExpChgdEventArgs e)
        {
            if (!Directory.Exists(e.ExperimentPath))
            {//nothing to do
                return;
            }
            // For an experiment at D:\Exp\Run1 the folder D:\Exp\Run1\data is created;
            // CreateDirectory does nothing when it already exists.
            string dataFolder = Path.Combine(e.ExperimentPath, "data");

            Directory.CreateDirectory(dataFolder);//Do this in any case            
            // Forgets remembered dialog folders, then seeds the open-experiment dialog with the
            // parent folder, D:\Exp in the example above.
            FileHelper.ClearDialogDictionary();
            FileHelper.AddInitialPath("OpenExperiment", Path.GetDirectoryName(e.ExperimentPath));
        }
        private void ExperimentHandle_CheckSaving(object sender, CheckSavingEventArgs e)
        {
            // Cancel is true exactly when the application runs in viewer mode; in every other mode
            // the flag is set to false.
            e.Cancel = _appHandle.IsViewerMode;
        }
        public void Dispose()
        {
            // Each removal builds a new delegate instance; this still detaches the handler because
            // delegates compare equal when target and method match.
            ExperimentHandle.Load -= new EventHandler<LoadEventArgs>(ExperimentHandle_Load);
            ExperimentHandle.Save -= new EventHandler<SaveEventArgs>(ExperimentHandle_Save);
            ExperimentHandle.Create -= new EventHandler<CreateEventArgs>(ExperimentHandle_Create);
            ExperimentHandle.CheckSaving -= new EventHandler<CheckSavingEventArgs>(ExperimentHandle_CheckSaving);
            ExperimentHandle.ExperimentChanged -= new EventHandler<ExperimentHandle.ExpChgdEventArgs>(ExperimentHandle_ExperimentChanged);
        }

        /// <summary>
        /// Handles one save request whose Options may combine several flags. Enum.GetValues returns
        /// members sorted by value, so the flags are processed in that numeric order, not in the
        /// order of the cases below. Any exception ends the whole loop, shows its message, and
        /// leaves later flags unsaved.
        /// </summary>
        private void ExperimentHandle_Save(object sender, SaveEventArgs e)
        {
            try
            {
                Array allPossibleValues = Enum.GetValues(typeof(ExperimentEventOptions));
                foreach (ExperimentEventOptions value in allPossibleValues)
                {
                    // A member is handled when all of its bits are present in Options; for Options
                    // = SaveLayout | SaveColorSettings the SaveLayout and SaveColorSettings cases
                    // both run.
                    if ((e.Options & value) == value)
                    {
                        switch (value)
                        {
                            // Full set save in one of three modes: SaveAs to a caller-given or
                            // dialog-chosen set, optionally as template; IncludeExternals, which
                            // packs referenced external files into a new zip; or a plain save into
                            // e.ExperimentSet. newSet starts as the current set and is replaced in
                            // the first two modes.
                            case ExperimentEventOptions.SaveExperimentSetFile:
                                ExperimentSet newSet = e.ExperimentSet;
                                String saveFilepath = null;
                                PackageFinalizer finalizer = null;
                                String templateHintPath = null;

                                if (e.SaveAs)
                                {
                                    #region define target experiment set
                                    if (e.SaveAsTemplate)
                                    {
                                        // Templates go to an ExperimentTemplates folder below the
                                        // common application data path; it is created on first use
                                        // and serves as the dialog's start folder.
                                        String filepath = ApplicationInfo.CommonApplicationDataPath;
                                        filepath = Path.Combine(filepath, "ExperimentTemplates");

                                        if (!Directory.Exists(filepath))
                                        {
                                            Directory.CreateDirectory(filepath);
                                        }
                                        templateHintPath = filepath;
                                    }
                                    // A caller-supplied target set skips the dialog; because this
                                    // set belongs to the caller it is not disposed at the end of
                                    // the save.
                                    if (e.ExperimentSetAs != null)
                                    {//saving as template (used by the project manager)

                                        newSet = e.ExperimentSetAs;
                                        saveFilepath = e.ExperimentSetAs.Filepath;
                                    }
                                    else
                                    {
                                        //save with dialog
                                        using (SaveFileDialog dlg = new SaveFileDialog())
                                        {
                                            dlg.Filter = "Experiment Set (*.zip)|*.zip";
                                            DialogResult result;
                                            if (e.SaveAsTemplate)
                                            {
                                                // Separate dialog keys keep the remembered folder
                                                // for template saves apart from the one for normal
                                                // save-as.
                                                result = FileHelper.ShowDialog(dlg, "SaveExperimentSetAsTemplate", templateHintPath);
                                            }
                                            else
                                            {
                                                result = FileHelper.ShowDialog(dlg, "SaveExperimentSetAs", ExperimentHandle.ExperimentPath);
                                            }
                                            if (result == DialogResult.OK)
                                            {
                                                List<LocalizableDescription> descriptions = new List<LocalizableDescription>();
                                                List<EventDescription> evDescriptions = new List<EventDescription>();
                                                // Template metadata is collected before newSet is
                                                // replaced; at this point newSet is still
                                                // e.ExperimentSet, so the event descriptions are
                                                // copied from the current set. Cancelling the
                                                // description dialog leaves descriptions empty but
                                                // does not stop the save.
                                                if (e.SaveAsTemplate)
                                                {
                                                    using (ExperimentSetAdditionalDataDialog dialog = new ExperimentSetAdditionalDataDialog())
                                                    {
                                                        dialog.StartPosition = FormStartPosition.CenterParent;
                                                        result = dialog.ShowDialog(MainForm);
                                                        if (result == DialogResult.OK)
                                                        {
                                                            //get descriptions from dialog
                                                            descriptions = dialog.Descriptions;
                                                        }
                                                    }
                                                    //take the additional data as provided by client application
                                                    evDescriptions.AddRange(newSet.Settings.Events);
                                                }

                                                // From here newSet is the set at the chosen file;
                                                // its settings decide whether it may be overwritten.
                                                newSet = ExperimentSet.OpenExperimentSet(dlg.FileName);

                                                // A finalized target is never overwritten; the whole
                                                // save stops after the warning.
                                                if (newSet.Settings.IsFinalized)
                                                {
                                                    MsgBox.Show(SkeletonsResources.CanNotOverrideAFinalizedExperimentSet, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                    return;
                                                }
                                                // A protected target needs a Yes and the correct
                                                // password; on No or a wrong password the save
                                                // stops. On success protection is switched off in
                                                // the target's settings.
                                                if (newSet.Settings.IsProtected)
                                                {
                                                    result = MsgBox.Show(SkeletonsResources.OverrideProtectedExperimenSet, "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                                                    if (result == DialogResult.Yes)
                                                    {
                                                        bool wrongPassword = PasswordDialog.ShowPasswordDialog(this.MainForm, newSet.Settings.Password);
                                                        if (wrongPassword)
                                                        {
                                                            MsgBox.Show(SkeletonsResources.WrongPassword, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                                            return;
                                                        }//else { password was ok and IsProtect for file is now set to not protected when permitted by user }
                                                        newSet.Settings.IsProtected = false;
                                                    }
                                                    else
                                                    {
                                                        return;
                                                    }
                                                }
                                                // Non-empty lists replace the target's previous
                                                // lists and are persisted at once with SaveSettings;
                                                // empty lists leave the target's values untouched.
                                                if (descriptions.Count > 0)
                                                {
                                                    newSet.Settings.LocalizableDescriptions.Clear();
                                                    newSet.Settings.LocalizableDescriptions.AddRange(descriptions);
                                                    newSet.SaveSettings();
                                                }
                                                if (evDescriptions.Count > 0)
                                                {
                                                    newSet.Settings.Events.Clear();
                                                    newSet.Settings.Events.AddRange(evDescriptions);
                                                    newSet.SaveSettings();
                                                }
                                                // Kept so the new set can be loaded after writing in
                                                // the non-template case.
                                                saveFilepath = dlg.FileName;
                                            }
                                            else
                                            {//dialog canceled from user
                                                return;
                                            }
                                        }
                                    }
                                    #endregion define target experiment set
                                }
                                else if (e.IncludeExternals)
                                {
                                    //save with dialog
                                    using (SaveFileDialog dlg = new SaveFileDialog())
                                    {
                                        dlg.Filter = "Experiment Set (*.zip)|*.zip";
                                        // Finalizing writes to a user-chosen zip; cancelling ends
                                        // the save with nothing written.
                                        DialogResult result = FileHelper.ShowDialog(dlg, "FinalizeExperimentSet", ExperimentHandle.ExperimentPath);
                                        if (result == DialogResult.OK)
                                        {
                                            // An existing file is deleted first so the package is
                                            // built from an empty set rather than merged into old
                                            // content.
                                            if (File.Exists(dlg.FileName))
                                            {
                                                FileHelper.TryToDelete(dlg.FileName);
                                            }
                                            newSet = ExperimentSet.OpenExperimentSet(dlg.FileName);
                                            // The finalizer collects folders, formulas, system
                                            // information and jobs into newSet; the experiment
                                            // settings it receives choose which parts go in.
                                            finalizer = new PackageFinalizer(TbMainTabbedPane, newSet, e.ExperimentSettings);
                                        }
                                        else
                                        {//dialog canceled from user
                                            return;
                                        }
                                    }
                                }


                                if (e.SaveAs || e.IncludeExternals)
                                {//then copy all not saved event files (which are still in the source experiment set) into new set 
                                    // Copies the source set's .for and .fnc entries into the new
                                    // target before the open editors are saved into it, so entries
                                    // written by the editors come after this copy.
                                    newSet.CopyFrom(e.ExperimentSet, ".for", ".fnc");
                                }
                                if (e.IncludeExternals)
                                {
                                    // Brings in the data and expression folders and the formulas
                                    // as the experiment settings select, plus system information
                                    // when requested.
                                    finalizer.IncludeFolders(ExperimentHandle.ExperimentPath, e.ExperimentSettings.IncludeDataFolder, e.ExperimentSettings.IncludeExpressionFolder);
                                    finalizer.IncludeFormulas(e.ExperimentSettings.IncludeFormulas);
                                    if (e.ExperimentSettings.IncludeSystemInfos)
                                    {
                                        finalizer.IncludeSystemInfos();
                                    }
                                }


                                //save either in a new set or while finalizing an existing set but not while overriding an existing set
                                #region new/save all event files
                                if (e.SaveAs)
                                {
                                    // Formulas go into newSet while their links keep pointing to
                                    // the source set. withoutLoading is true for finalizing or
                                    // template saves; checkExistingFormulas false means each
                                    // editor is written again.
                                    SaveFormulasAs(e.ExperimentSet, newSet, e.IncludeExternals || e.SaveAsTemplate, false, e.FilesNotToSave);
                                }
                                else//not save as, so it is save or override
                                {
                                    // Plain save or finalize: each formula is written into newSet,
                                    // or into the foreign set its editor came from.
                                    SaveFormulas(newSet, e.IncludeExternals || e.SaveAsTemplate, e.FilesNotToSave);
                                }
                                // ShouldSaveFile lets the caller exclude single parts;
                                // e.FilesNotToSave plays the same role for formula files.
                                if (e.ShouldSaveFile(newSet.LayoutFilepathFull))
                                {
                                    // Passes saveAs and the finalizer so custom controls and views
                                    // can adjust paths for the target set.
                                    SaveLayout(newSet, e.SaveAs, finalizer);
                                }
                                if (e.ShouldSaveFile(newSet.AutoSequenceFilepathFull))
                                {
                                    _appHandle.SaveAutosequence(newSet);
                                }
                                if (e.ShouldSaveFile(newSet.HardwareSettingsFilepathFull))
                                {
                                    SaveHardwareSettings(newSet);
                                }
                                if (e.ShouldSaveFile(newSet.ColorSettingsFilepathFull))
                                {
                                    SaveColorSettings(newSet);
                                }

                                //last change layout and snapshot because file can be changed additional in formula and hardware settings
                                if (e.ShouldSaveFile(newSet.LayoutFilepathFull))
                                {
                                    // The snapshot is taken after the other parts and shares the
                                    // layout's gate, so excluding the layout also skips the image.
                                    // Protected sets never get a snapshot, see SaveSnapshot.
                                    SaveSnapshot(newSet);
                                }

                                // Called after all standard parts, while newSet is still open.
                                if (this.AddAdditionalExpSetSettings != null)
                                {
                                    this.AddAdditionalExpSetSettings(e, newSet);
                                }
                                #endregion new/save all event files

                                if (e.IncludeExternals)
                                {
                                    // The jobs step reads the layout just stored in newSet, so it
                                    // must follow SaveLayout.
                                    finalizer.SaveJobs();//uses the now saved layout!   
                                }
                                if (e.SaveAs)
                                {
                                    // Only sets opened here from the dialog are disposed; a
                                    // caller-given ExperimentSetAs stays open for its owner.
                                    if (e.ExperimentSetAs == null)
                                    {//only dispose if newSet is not the passed ExperimentSet... 
                                        newSet.Dispose();
                                    }

                                    if (e.SaveAsTemplate)
                                    {
                                        OverlaySettings settings = new OverlaySettings(MainForm, SkeletonsResources.SaveExperimentSetAsTemplate, SkeletonsResources.SaveExperimentSetTemplate_32x32);
                                        TextOverlay.CreateOverlay(settings);
                                    }
                                    else
                                    {
                                        OverlaySettings settings = new OverlaySettings(MainForm, SkeletonsResources.SaveExperimentSetAs, SkeletonsResources.SaveExperimentSet_32x32);
                                        TextOverlay.CreateOverlay(settings);
                                        // After a normal save-as the application switches to the
                                        // new set; template saves keep the current set open.
                                        ExperimentHandle.LoadExperimentSetWithoutSaving(saveFilepath);
                                    }
                                }
                                else if (e.IncludeExternals)
                                {
                                    // Flags are set before the package is disposed; IsFinalized
                                    // comes from the request, and a finalized set refuses later
                                    // save-as overwrites, see the check above.
                                    newSet.Settings.ExternalsIncluded = true;
                                    newSet.Settings.IsFinalized = e.IsFinalized;
                                    newSet.Dispose();
                                    if (e.IsFinalized)
                                    {
                                        OverlaySettings settings = new OverlaySettings(MainForm, SkeletonsResources.FinalizedExperimentSet, SkeletonsResources.SaveExperimentSet_32x32);
                                        TextOverlay.CreateOverlay(settings);
                                    }
                                    else
                                    {
                                        OverlaySettings settings = new OverlaySettings(MainForm, SkeletonsResources.ExternalsIncluded, SkeletonsResources.SaveExperimentSet_32x32);
                                        TextOverlay.CreateOverlay(settings);
                                    }
                                }
                                else
                                {
                                    // A plain save of a protected set shows no confirmation
                                    // overlay.
                                    if (!newSet.Settings.IsProtected)
                                    {//it wasn't an overrider and protect mode is off, so show standard message
                                        OverlaySettings settings = new OverlaySettings(MainForm, SkeletonsResources.SaveExperimentSet, SkeletonsResources.SaveExperimentSet_32x32);
                                        TextOverlay.CreateOverlay(settings);
                                    }
                                    else
                                    {
                                        //do not show any overlay in case of protected experiment set!
                                    }
                                }
                                break;
                            case ExperimentEventOptions.SaveLayout:
                                // Layout-only save writes into the current set and refreshes its
                                // snapshot.
                                SaveLayout(e.ExperimentSet);
                                SaveSnapshot(e.ExperimentSet);
                                break;
                            case ExperimentEventOptions.SaveAutosequence:
                                _appHandle.SaveAutosequence(e.ExperimentSet);
                                break;
                            case ExperimentEventOptions.SaveFormulas:
                                // withoutLoading is false; only the files listed in FilesNotToSave
                                // are skipped.
                                SaveFormulas(e.ExperimentSet, false, e.FilesNotToSave);
                                SaveSnapshot(e.ExperimentSet);
                                break;
                            case ExperimentEventOptions.SaveHardwareSettings:
                                SaveHardwareSettings(e.ExperimentSet);
                                break;
                            case ExperimentEventOptions.SaveColorSettings:
                                SaveColorSettings(e.ExperimentSet);
                                break;
                            case ExperimentEventOptions.SaveExperiment:
                                if (e.SaveAs)
                                {
                                    using (SaveFileDialog dlg = new SaveFileDialog())
                                    {
                                        // Creates a new experiment from the current one; the
                                        // dialog starts in the parent folder of the current
                                        // experiment path.
                                        dlg.Filter = "Experiment (*.exp)|*.exp";
                                        string result1 = Path.GetDirectoryName(ExperimentHandle.ExperimentPath);
                                        DialogResult result2 = FileHelper.ShowDialog(dlg, "SaveExperimentAs",
                                            result1);
                                        if (result2 == DialogResult.OK)
                                        {
                                            using (ExperimentSaveAsSettingsDialog saveDialog = new ExperimentSaveAsSettingsDialog())
                                            {
                                                saveDialog.StartPosition = FormStartPosition.CenterParent;
                                                result2 = saveDialog.ShowDialog(this._mainForm);
                                                if (result2 == DialogResult.OK)
                                                {
                                                    // With dlg.FileName D:\Work\Run1.exp that already
                                                    // exists, expSetDir becomes D:\Work, giving
                                                    // D:\Work\Run1.zip and D:\Work\Run1.exp. If it does
                                                    // not exist, expSetDir stays D:\Work\Run1.exp, so
                                                    // both paths are placed inside it:
                                                    // D:\Work\Run1.exp\Run1.zip and
                                                    // D:\Work\Run1.exp\Run1.exp.
                                                    string filepath = dlg.FileName;
                                                    string shortName = Path.GetFileNameWithoutExtension(filepath);
                                                    string expSetDir = filepath;
                                                    if (File.Exists(filepath))
                                                    {
                                                        expSetDir = Path.GetDirectoryName(filepath);
                                                    }
                                                    // get different filenames for zipped and unzipped versions.
                                                    string zipFilepath = Path.Combine(expSetDir, Path.ChangeExtension(shortName, ".zip"));
                                                    string unzipFilepath = Path.Combine(expSetDir, Path.GetFileName(filepath));
                                                    // Create new ExperimentSettings to get specified Settings from Dialog (Projects)
                                                    ExperimentSettings expSettings = new ExperimentSettings();
                                                    // Only the two folder choices from the dialog are
                                                    // passed on; other experiment settings keep their
                                                    // defaults.
                                                    expSettings.IncludeDataFolder = saveDialog.IncludeDataFolder;
                                                    expSettings.IncludeExpressionFolder = saveDialog.IncludeExpressionFolder;
                                                    ExperimentHandle.CreateNewExperiment(unzipFilepath, zipFilepath, null, expSettings, _mainForm);
                                                }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // Plain experiment save is not supported; the exception is
                                    // caught below and shown as an error message.
                                    throw new NotImplementedException("Can not save current experiment yet");
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reports the first failure; parts already written for earlier flags stay written.
                Solrilor.Utils.Win32.Dialog.MsgBox.Show("Error during saving: " + ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only full set creation is supported; SuccessfullyCreated reports whether the user
        /// completed the new-set dialog. Any other option throws to the code that raised Create.
        /// </summary>
        private void ExperimentHandle_Create(object sender, CreateEventArgs e)
        {
            ExperimentEventOptions options = e.Options;
            switch (options)
            {
                case ExperimentEventOptions.SaveExperimentSetFile:
                    e.SuccessfullyCreated = NewExperimentSet();
                    break;
                default:
                    throw new NotImplementedException("This create option is not implemented yet");
            }
        }

        /// <summary>
        /// Fills one zip entry of a new experiment set. Each template type takes its content from
        /// the template file when the template is valid, otherwise from an empty or default object;
        /// a null ContentFile leaves nothing to fill.
        /// </summary>
        private void CreateDefaultContent(DefaultContentConfiguration settings)
        {
            ZipContentFile<String> zipFile = settings.ContentFile;

            if (zipFile == null)
            {
                return;
            }

            switch (settings.TemplateType)
            {
                case ExperimentEventOptions.SaveLayout:
                    LayoutFile file = null;
                    // Template layouts are read from file; otherwise a new LayoutFile with an
                    // empty LayoutInfo is stored, so later loads find a LayoutInfo.
                    if (settings.IsValidTemplate)
                    {
                        file = LoadLayoutFrom(settings.TemplateFilepath, false);
                    }
                    else
                    {
                        file = new LayoutFile();
                        file.LayoutInfo = new LayoutInfo();
                    }

                    zipFile.Content = ObjectHelper.SerializeObject<LayoutFile>(file, System.Text.Encoding.UTF8);

                    break;
                case ExperimentEventOptions.SaveAutosequence:
                    string content = null;
                    if (settings.IsValidTemplate)
                    {
                        content = File.ReadAllText(settings.TemplateFilepath);
                        String ext = Path.GetExtension(settings.TemplateFilepath);
                        // .aut templates, matched case-insensitively, are converted before
                        // storing; other extensions are stored unchanged.
                        if (ext.Equals(".aut", StringComparison.OrdinalIgnoreCase))
                        {//convert aut content to mfc
                            content = ExperimentSet.ConvertContent(ExperimentEventOptions.SaveAutosequence, content);
                        }
                    }
                    else
                    {
                        // The default autosequence is an empty sequence manager, serialized with
                        // the overload that takes no encoding.
                        XmlSequenceManager sequenceFile = new XmlSequenceManager();
                        content = ObjectHelper.SerializeObject<XmlSequenceManager>(sequenceFile);
                    }

                    zipFile.Content = content;
                    break;
                case ExperimentEventOptions.SaveFormulas:
                    FormulaAttachement formula = null;

                    if (settings.IsValidTemplate)
                    {
                        // XML deserialization is tried first; a null result falls back to the
                        // formula loader using the editor manager's math engine.
                        formula = ObjectHelper.DeserializeObjectFromFile<FormulaAttachement>(settings.TemplateFilepath);
                        if (formula == null)
                        {
                            formula = FormulaUtils.LoadFile(settings.TemplateFilepath, FormulaEditorManager.TraceMath);
                        }
                    }
                    else
                    {
                        formula = new FormulaAttachement();
                    }

                    zipFile.Content = ObjectHelper.SerializeObject<FormulaAttachement>(formula, System.Text.Encoding.UTF8);
                    break;
                case ExperimentEventOptions.SaveHardwareSettings:
                    // Hardware has no default: without a valid template that deserializes, the
                    // entry's content is left as it was.
                    TpcSettings hardware = null;
                    if (settings.IsValidTemplate)
                    {
                        hardware = ObjectHelper.DeserializeObjectFromFile<TpcSettings>(settings.TemplateFilepath);
                    }
                    if (hardware != null)
                    {
                        zipFile.Content = ObjectHelper.SerializeObject<TpcSettings>(hardware, System.Text.Encoding.UTF8);
                    }
                    break;
                case ExperimentEventOptions.SaveColorSettings:
                    ColorFileAttachement color = null;
                    if (settings.IsValidTemplate)
                    {
                        color = ObjectHelper.DeserializeObjectFromFile<ColorFileAttachement>(settings.TemplateFilepath);
                    }
                    else
                    {
                        // Without a template the color engine supplies its default template.
                        color = ColorPickerEngine.Instance.CreateDefaultTemplate();
                    }

                    zipFile.Content = ObjectHelper.SerializeObject<ColorFileAttachement>(color, System.Text.Encoding.UTF8);
                    break;
            }
        }

        /// <summary>
        /// isXmlText selects how the string is read: true means the argument holds the serialized
        /// layout XML itself, false means it is a file path. Empty XML text yields null; a missing
        /// file throws FileNotFoundException from FileStream, which LoadLayout turns into an empty
        /// page.
        /// </summary>
        private LayoutFile LoadLayoutFrom(string filepath, bool isXmlText)
        {
            LayoutFile file = null;
            if (isXmlText)
            {
                if (!String.IsNullOrEmpty(filepath))
                {
                    using (TextReader strReader = new StringReader(filepath))
                    {
                        using (var reader = XmlReader.Create(strReader))
                        {
                            file = ObjectHelper.DeserializeObject<LayoutFile>(reader);
                        }
                    }
                }
            }
            else
            {
                // The file is opened read only and closed as soon as deserialization ends.
                using (Stream fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(LayoutFile));
                    file = (LayoutFile)serializer.Deserialize(fileStream);
                }
            }
            return file;
        }

        /// <summary>
        /// Convenience overloads: both end in the three-argument version with no save-as and no
        /// finalizer.
        /// </summary>
        void SaveLayout()
        {
            SaveLayout(ExperimentHandle.ExperimentSet);
        }
        void SaveLayout(ExperimentSet set)
        {
            SaveLayout(set, false, null);
        }

        /// <summary>
        /// Captures the live layout and stores it as UTF-8 XML in the set's Layout property. A null
        /// set is ignored. The set's file path is handed to custom controls so they can write paths
        /// for that set.
        /// </summary>
        void SaveLayout(ExperimentSet set, bool saveAs, PackageFinalizer finalizer)
        {
            if (set == null)
            {
                return;
            }

            LayoutInfo layout = GetLayout(set.Filepath, saveAs, finalizer);
            LayoutFile file = new LayoutFile(layout);
            set.Layout = ObjectHelper.SerializeObject<LayoutFile>(file, System.Text.Encoding.UTF8);
        }


        /// <summary>
        /// Gets the current layout with file headers info
        /// </summary>
        /// <returns>The current layout as LayoutFile-structure</returns>
        public LayoutFile GetLayoutFile()
        {
            // Goes through the parameterless GetLayout, so a current set with externals included
            // gets finalizer handling.
            return new LayoutFile(GetLayout());
        }
        public string GetLayoutXml()
        {
            LayoutFile file = GetLayoutFile();
            return ObjectHelper.SerializeObject<LayoutFile>(file, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Saves current TransPC-Layout-file with headerinfo and n layout-description
        /// in Layout Descriptor file
        /// </summary>
        /// <param name="filepath">Parameter "filepath" is the name of the Layoutfile, with filename and extensition </param>

        public LayoutFile SaveLayout(string filepath)
        {
            // Writes an indented file with entitized newlines, so line breaks inside values
            // survive a reload. Only UnauthorizedAccessException is handled, with a warning and a
            // null result; other write errors propagate to the caller.
            LayoutFile file = null;
            try
            {
                file = new LayoutFile(GetLayout());
                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.NewLineHandling = NewLineHandling.Entitize;
                xmlSettings.Indent = true;
                XmlSerializer serializer = new XmlSerializer(typeof(LayoutFile));
                using (XmlWriter writer = XmlWriter.Create(filepath, xmlSettings))
                {
                    serializer.Serialize(writer, file);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                MsgBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                file = null;
            }
            return file;
        }
        /// <summary>
        /// Requires a current experiment set, whose settings are read; when its externals are
        /// included a finalizer is built so view descriptions are rewritten as they are for a
        /// package.
        /// </summary>
        public LayoutInfo GetLayout()
        {
            PackageFinalizer finalizer = null;
            if (ExperimentHandle.ExperimentSet.Settings.ExternalsIncluded)
            {
                finalizer = new PackageFinalizer(TbMainTabbedPane, ExperimentHandle.ExperimentSet);
            }
            return GetLayout(null, false, finalizer);
        }
        /// <summary>
        /// Collects the whole window state. The thread culture is switched to invariant so values
        /// written by controls do not depend on the user locale, and it is restored in finally even
        /// on error. Add-in sections each sit in their own try, so one failing control drops only
        /// its section, possibly partly filled, without losing the rest.
        /// </summary>
        public LayoutInfo GetLayout(String filepath, bool saveAs, PackageFinalizer finalizer)
        {
            CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            LayoutInfo layout = new LayoutInfo();
            try
            {
                layout.PositionAndSize = FormPersistence.GetFormPlacement(_mainForm); ;
                layout.PanelLayout = TbMainTabbedPane.DockingManager.GetPanelLayout();
                layout.TabPagesLayout = TbMainTabbedPane.GetTabPagesLayout();
                try
                {
                    layout.ContentLayout = new List<ContentLayout>();
                    foreach (Content controlContent in TbMainTabbedPane.DockingManager.Contents)
                    {
                        // Only contents marked for saving are recorded. Add-in contents carry a
                        // CustomControlDescription in Tag and add their XML layout when the
                        // control supports it; other contents are recorded only when their control
                        // implements ICustomerLayout.
                        if (controlContent.SaveLayout)
                        {
                            if (controlContent.Tag is CustomControlDescription)
                            {
                                ContentLayout contLayout = new ContentLayout(controlContent.UniqueName, (CustomControlDescription)controlContent.Tag);
                                if (controlContent.Control is ICustomerLayout)
                                {
                                    ICustomerLayout contAsLayoutCustomer = (ICustomerLayout)controlContent.Control;
                                    String customLayout = contAsLayoutCustomer.GetXmlLayout(filepath, saveAs);
                                    contLayout.CustomControlDescription.XmlLayout = customLayout;
                                }
                                layout.ContentLayout.Add(contLayout);
                            }
                            else if (controlContent.Control is ICustomerLayout)
                            {
                                ICustomerLayout contAsLayoutCustomer = (ICustomerLayout)controlContent.Control;
                                String customLayout = contAsLayoutCustomer.GetXmlLayout(filepath, saveAs);
                                CustomControlDescription desc = new CustomControlDescription(controlContent.UniqueName);
                                desc.XmlLayout = customLayout;
                                ContentLayout contLayout = new ContentLayout(controlContent.UniqueName, desc);
                                layout.ContentLayout.Add(contLayout);
                            }
                        }
                    }
                }
                catch (Exception) { }
                try
                {
                    layout.FormsLayout = new List<FormsLayout>();

                    // Floating add-in forms: the form's first child control supplies the custom
                    // XML layout, and the form's placement is stored beside it.
                    foreach (Form f in TabbedSkeleton.Forms)
                    {
                        if (f.Tag is CustomControlDescription)
                        {
                            CustomControlDescription desc = (CustomControlDescription)f.Tag;
                            Control control = f.Controls[0];
                            if (control is ICustomerLayout)
                            {
                                ICustomerLayout custControl = (ICustomerLayout)control;
                                String customLayout = custControl.GetXmlLayout(filepath, saveAs);
                                desc.XmlLayout = customLayout;
                            }
                            layout.FormsLayout.Add(new FormsLayout(desc.UniqueNameControl, desc, FormPersistence.GetFormPlacement(f)));
                        }
                    }
                }
                catch (Exception) { /* No saving of addin layout */}

                try
                {
                    layout.CustomLayouts = new List<CustomControlDescription>();
                    // Custom layouts are keyed by their identifier string and restored by
                    // identifier, not by page or control name.
                    foreach (ICustomLayoutIdentifier identifier in _tabbedSkeleton.CustomIdentifierLayouts)
                    {
                        string customIdentifier = identifier.CustomLayoutIdentifier;
                        String xmlContent = identifier.GetXmlLayout(filepath, saveAs);
                        CustomControlDescription desc = new CustomControlDescription(customIdentifier);
                        /*Using identifier string instead of unique name of addin and control,
                        because these custom layouts were identified to be independent from 
                        display page tabbed groups */
                        desc.XmlLayout = xmlContent;
                        layout.CustomLayouts.Add(desc);
                    }
                }
                catch (Exception) { /* No saving of addin layout */}


                // A ControlPanelInfo is always written; its values stay at defaults when there is
                // no control panel.
                layout.controlPanelInfo = new ControlPanelInfo();
                if (ControlPanel != null)
                {
                    layout.controlPanelInfo.ColumnSizes = ControlPanel.GetColumnSizes();
                    layout.controlPanelInfo.IsDeviceExpanded = ControlPanel.DeviceExpander.IsExpanded;
                    layout.controlPanelInfo.IsClusterView = ControlPanel.IsClusterView;
                }
                if (MnemonicData != null)
                {
                    layout.MnemonicData = MnemonicData;
                }
                layout.TabPages = new List<DisplayPageInfo>();
                foreach (TabPage page in TbMainTabbedPane.GetTabPages())
                {
                    DisplayPageInfo info = new DisplayPageInfo();
                    info.UniqueName = page.UniqueName;
                    DisplayPageTabbedGroups documentControl = page.Control as DisplayPageTabbedGroups;
                    if (documentControl != null)
                    {
                        info.Description = documentControl.GetPageDescription(filepath, saveAs, this.GetTabDescription, finalizer);
                    }
                    // In finalize mode each view description on the page is passed to the
                    // finalizer after the page description is built.
                    if (finalizer != null && info.Description is PageDescription)
                    {
                        PageDescription pageDesc = (PageDescription)info.Description;
                        foreach (ViewInfo vInfo in pageDesc.TabPages)
                        {
                            finalizer.Finalize(vInfo.Description);
                        }
                    }
                    layout.TabPages.Add(info);
                }

                // Formula editor, averaging, column width, zoom histories and signal source
                // browser are not inside their own try, so a failure here ends GetLayout with the
                // exception after the culture is restored.
                layout.FormulaEditorLayout = FormulaEditorManager.GetPageDescription();
                layout.AveragingControlLayout = _appHandle.GetAveragingLayout();
                layout.AttrCol0Width = _appHandle.Column0Width;

                //save zoomhistory between changes of experiment sets. This is done to simplify comparison of different data.
                layout.xScalingHistory = WaveformDisplay.xScalingHistory;
                layout.yScalingHistory = WaveformDisplay.scalingHistory;

                layout.SignalSourceBrowserDesc = _appHandle.GetSignalSourceBrowserLayout();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oldCulture;
            }

            return layout;
        }

        /// <summary>
        /// Callback used by display pages while building their description. Only formula editors
        /// produce a TabDescription; other controls yield null. An editor whose file is the current
        /// set itself stores no FilePath; otherwise the experiment folder prefix is stripped, so
        /// with ExperimentPath D:\Exp and editor file D:\Exp\calc.for the stored path is calc.for.
        /// </summary>
        private TabDescription GetTabDescription(TabPage page, Control control, PackageFinalizer finalizer)
        {
            TabDescription desc = null;
            if (control is Solrilor.FormulaEditor.SingleFormelEditor)
            {
                Solrilor.FormulaEditor.SingleFormelEditor editor = (Solrilor.FormulaEditor.SingleFormelEditor)control;
                FormulaDescription description = new FormulaDescription();
                if (!String.IsNullOrEmpty(editor.Filepath) && !editor.Filepath.Equals(ExperimentHandle.ExperimentSet.Filepath, StringComparison.OrdinalIgnoreCase))
                {
                    description.FilePath = editor.Filepath.Replace(ExperimentHandle.ExperimentPath + Path.DirectorySeparatorChar, "");
                }
                // ZipFullname is empty for editors not backed by a zip entry.
                description.ZipFullname = editor.ZipContentFile != null ? editor.ZipContentFile.Fullname : "";
                description.IsMainFormula = editor.IsMainFormula;

                // External formulas get their description adjusted by the finalizer when packing.
                if (finalizer != null && editor.IsExternalFormula)
                {
                    finalizer.AlterFormulaDescription(description);
                }
                String content = ObjectHelper.SerializeObject<FormulaDescription>(description);
                desc = new TabDescription("formulaEditor", content);
            }
            return desc;
        }

        /// <summary>
        /// Saves the hardware settings into the current experiment set.
        /// </summary>
        public void SaveHardwareSettings()
        {
            SaveHardwareSettings(ExperimentHandle.ExperimentSet);
        }
        /// <summary>
        /// Saves the hardware settings into the specified experiment set.
        /// </summary>
        /// <param name="set">The ExperimentSet instance.</param>
        public void SaveHardwareSettings(ExperimentSet set)
        {
            // A null set is ignored. When the configuration cannot be read, giving null, or any
            // error occurs, the set keeps its previous hardware settings.
            if (set == null)
            {
                return;
            }
            try
            {
                String settings = GetHardwareSettingsXml();
                if (settings != null)
                {
                    set.HardwareSettings = settings;
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Method that returns the xml content of the TPS file.
        /// </summary>
        /// <returns>Returns null if the TPS file could not be loaded from the Digitizers/Device Options</returns>
        public String GetHardwareSettingsXml()
        {
            // Returns UTF-8 XML of the control panel configuration, or null when no TransPC system
            // exists, the configuration is null, or any exception occurs.
            try
            {
                TransPCSystem device = TpcSystemHolder.TheTpcSystem;
                if (device != null)
                {
                    TpcSettings settings = ControlPanel.GetConfiguration();
                    if (settings != null)
                    {
                        return ObjectHelper.SerializeObject<TpcSettings>(settings, System.Text.Encoding.UTF8);
                    }
                }
            }
            catch (Exception)
            { }
            return null;
        }
        public void SaveHardwareSettings(string filepath)
        {
            // Writes the configuration straight to a file; nothing happens without a TransPC
            // system, and errors are shown in a message box.
            TransPCSystem device = TpcSystemHolder.TheTpcSystem;
            if (device == null)
            {
                return;
            }
            try
            {
                ControlPanel.SaveConfiguration(filepath);
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message);
            }
        }
        public void SaveFormulaActive(String filepath, String extension)
        {
            // Only the active formula editor is written, after the path gets the given extension
            // and default folder; without an active editor nothing is written.
            filepath = ExperimentUtils.AddDefaultExtAndPath(filepath, extension);
            SingleFormelEditor editor = TbMainTabbedPane.GetActiveFormulaEditor();
            if (editor != null)
            {
                editor.SaveFileXml(filepath, false);
            }
        }

        /// <summary>
        /// Save (override) all formula pages in experiment set "set" - except those in filesNotToSave.
        /// </summary>
        /// <param name="set">experiment set in which the formulas must be saved</param>
        /// <param name="withoutLoading">true if the experiment set should not be reloaded</param>
        /// <param name="filesNotToSave">set of files in experiment set that should not be saved</param>
        public void SaveFormulas(ExperimentSet set, bool withoutLoading, HashSet<string> filesNotToSave)
        {
            // Same as SaveFormulasAs with no second target and checkExistingFormulas false.
            SaveFormulasAs(set, null, withoutLoading, false, filesNotToSave);
        }

        /// <summary>
        /// Save all formula pages in experiment set "set" with path of "set" - except those in filesNotToSave.
        /// If setAs is specified, expressions are saved into setAs but with paths of set.
        /// This means that formulas are saved in "setAs", but all links and references in the formulas point to "set".
        /// <param name="set">experiment set in which formulas are saved</param>
        /// <param name="setAs">experiment set in which formulas are also saved</param>
        /// <param name="withoutLoading">true if the experiment set should not be reloaded</param>
        /// <param name="checkExistingFormulas">if true, do not save the expression again if there is already a formula in "setAs"</param>
        /// <param name="filesNotToSave">set of files in experiment set that should not be saved</param>
        /// </summary>
        public void SaveFormulasAs(ExperimentSet set, ExperimentSet setAs, bool withoutLoading, bool checkExistingFormulas, HashSet<string> filesNotToSave)
        {
            // Per editor: files in filesNotToSave are skipped, so that set must not be null.
            // Zip-backed editors are written into a set: the given one, setAs, or the foreign set
            // they came from. Editors with no zip reference write their XML file at their own
            // path.
            if (FormulaEditorManager != null)
            {
                for (int i = 0; i < FormulaEditorManager.FormulaEditors.Count; i++)
                {
                    Solrilor.FormulaEditor.SingleFormelEditor editor = FormulaEditorManager.FormulaEditors[i];
                    TabPage page = TbMainTabbedPane.GetTabPage(editor);
                    if (!filesNotToSave.Contains(editor.FullFilepath))
                    {
                        if (editor.ZipContentFile != null || !String.IsNullOrEmpty(editor.ZipFullname))
                        {
                            ExperimentSet targetSet = set;
                            bool overridden = false;
                            // An editor whose archive differs from set is foreign: its set is
                            // opened, written and disposed here, and setAs is ignored for it. The
                            // first comparison ignores case, so paths differing only in case count
                            // as the same archive.
                            if (editor.ZipContentFile != null &&
                                !editor.ZipContentFile.ArchiveFilepath.Equals(set.Filepath, StringComparison.OrdinalIgnoreCase) &&
                                !set.Filepath.Equals(editor.ZipContentFile.ArchiveFilepath))
                            {
                                //formula is in a foreign experiment set, so open it and than save it there
                                targetSet = ExperimentSet.OpenExperimentSet(editor.ZipContentFile.ArchiveFilepath);
                                overridden = true;
                            }

                            // For an editor of the given set: with setAs the formula is written
                            // into setAs, else back into set.
                            if (!overridden && setAs != null)
                            {
                                //we want to save it as in a different experiment set
                                editor.SaveAs(setAs, withoutLoading, checkExistingFormulas);
                            }
                            else
                            {
                                //we just want to save it in the same experiment set
                                editor.SaveAs(targetSet, withoutLoading, checkExistingFormulas);
                            }
                            if (overridden)
                            {
                                targetSet.Dispose();
                            }
                        }
                        else
                        {
                            editor.SaveFileXml(editor.Filepath, true);
                        }
                    }
                }
            }
        }

        public void SaveColorSettings()
        {
            SaveColorSettings(ExperimentHandle.ExperimentSet);
        }
        public void SaveColorSettings(ExperimentSet set)
        {
            // A null set is ignored; otherwise the set's color settings are always overwritten
            // with the current color engine state.
            if (set == null)
            {
                return;
            }
            String settings = GetColorSettingsXml();
            set.ColorSettings = settings;
        }
        public String GetColorSettingsXml()
        {
            ColorFileAttachement tpcSet = new ColorFileAttachement();
            tpcSet.Attachement = ColorPickerEngine.Instance.ColorItemArray;//just copy the items into the ColorFileAttachment
            return ObjectHelper.SerializeObject<ColorFileAttachement>(tpcSet, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Stores a picture of the main window at its current size. Protected sets get no picture.
        /// The set must not be null, since its settings are read first. The bitmap is disposed
        /// after SaveImage returns.
        /// </summary>
        public void SaveSnapshot(ExperimentSet set)
        {
            if (!set.Settings.IsProtected)
            {
                using (Bitmap bitmap = new Bitmap(MainForm.Width, MainForm.Height))
                {
                    MainForm.DrawToBitmap(bitmap, new Rectangle(0, 0, MainForm.Width, MainForm.Height));
                    set.SaveImage(bitmap);
                }
            }
        }
        
        public void SaveColorSettings(string filepath)
        {
            // Writes the color engine's template to the file chosen by the caller.
            ColorPickerEngine.Instance.SaveTemplate(filepath);
        }


        /// <summary>
        /// Open SaveFileDialog to let the user choose a location where to store the data.
        /// </summary>
        /// <param name="option">The data to store.</param>
        public void SaveWithDialog(ExperimentEventOptions option)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // Options without a case here leave the filter empty and are not saved after the
                // dialog.
                switch (option)
                {
                    case ExperimentEventOptions.SaveLayout:
                        dlg.Filter = "Layout File (*.lay)|*.lay";
                        break;
                    case ExperimentEventOptions.SaveAutosequence:
                        dlg.Filter = "Measurement Flow Control (*.mfc)|*.mfc";
                        break;
                    case ExperimentEventOptions.SaveFormulas:
                        dlg.Filter = ExperimentHandle.CombineFileFilters("Formula File (*.for)|*.for", "Function File (*.fnc)|*.fnc");
                        break;
                    case ExperimentEventOptions.SaveHardwareSettings:
                        dlg.Filter = "Hardware Settings (*.tps.xml) | *.tps.xml";
                        break;
                    case ExperimentEventOptions.SaveColorSettings:
                        dlg.Filter = "Color Template File (*.ctf) | *.ctf";
                        break;
                }
                DialogResult result = FileHelper.ShowDialog(dlg, "SaveWithDialog", ExperimentHandle.ExperimentPath);
                if (result == DialogResult.OK)
                {
                    string filepath = dlg.FileName;
                    switch (option)
                    {
                        case ExperimentEventOptions.SaveLayout:
                            SaveLayout(filepath);
                            break;
                        case ExperimentEventOptions.SaveAutosequence:
                            _appHandle.SaveAutosequence(filepath);
                            break;
                        case ExperimentEventOptions.SaveFormulas:
                            // The extension picked in the dialog, .for or .fnc, is passed on so
                            // the active editor is written with that type.
                            String extension = Path.GetExtension(filepath);
                            SaveFormulaActive(filepath, extension);
                            break;
                        case ExperimentEventOptions.SaveHardwareSettings:
                            SaveHardwareSettings(filepath);
                            break;
                        case ExperimentEventOptions.SaveColorSettings:
                            SaveColorSettings(filepath);
                            break;
                    }
                }
            }
        }
        public void SaveMainFormula(String filepath)
        {
            // Writes the main formula editor, if any, to the given path as is; no extension or
            // folder is added.
            SingleFormelEditor editor = FormulaEditorManager.MainEditor;
            if (editor != null)
            {
                editor.SaveFileXml(filepath, false);
            }
        }

        public void SaveInputColors(String filepath)
        {
            // Like SaveColorSettings for the current set, but serialized with the overload that
            // takes no encoding; nothing happens without a current set.
            if (ExperimentHandle.ExperimentSet == null)
            {
                return;
            }
            ColorFileAttachement colorAtt = new ColorFileAttachement();
            colorAtt.Attachement = ColorPickerEngine.Instance.ColorItemArray;
            string content = ObjectHelper.SerializeObject<ColorFileAttachement>(colorAtt);
            ExperimentHandle.ExperimentSet.ColorSettings = content;
        }

        public bool NewExperimentSet()
        {
            // Copies the chosen template to InitialDirectory plus the entered file name, renames
            // its inner files after the new name, adds the dialog's descriptions, then loads the
            // new set. Returns false on cancel. File.Copy without overwrite throws IOException
            // when the target already exists, and that exception leaves this method.
            using (NewExperimentDialog dlg = new NewExperimentDialog())
            {
                dlg.LoadExperimentSet = true;
                dlg.StartPosition = FormStartPosition.CenterParent;
                String initialPath = ExperimentHandle.ExperimentPath;
                DialogResult result = FileHelper.ShowDialog(dlg, MainForm, "NewExperimentSetDialog", initialPath);
                if (result == DialogResult.OK)
                {
                    String filename = dlg.FileName;
                    String tempPath = dlg.FilepathTemplate;
                    String curDir = dlg.InitialDirectory;
                    String targetExpPath = Path.Combine(curDir, filename);

                    File.Copy(tempPath, targetExpPath);

                    ExperimentHandle.RenameExperimentSetFiles(targetExpPath, Path.GetFileName(filename));
                    //now open the created set to write the description to it
                    using (ExperimentSet set = ExperimentSet.OpenExperimentSet(targetExpPath))
                    {
                        // The set is disposed right after the descriptions are added, before
                        // LoadExperimentSet opens the same file again.
                        set.Settings.LocalizableDescriptions.AddRange(dlg.Descriptions);
                    }

                    //now load the set
                    ExperimentHandle.LoadExperimentSet(targetExpPath, false);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Walks the XML tree depth first and maps each Page element's UniqueName to its Title.
        /// Dictionary.Add throws ArgumentException when the same UniqueName appears twice, so the
        /// tab layout must hold one Page per unique name, each with both attributes.
        /// </summary>
        private void ResolveTabPageTitles(XmlNode node, Dictionary<string, string> resolve)
        {
            if (node.Name.Equals("Page"))
            {
                resolve.Add(node.Attributes["UniqueName"].Value, node.Attributes["Title"].Value);
            }
            foreach (XmlNode item in node.ChildNodes)
            {
                ResolveTabPageTitles(item, resolve);
            }
        }
        #region Load Handling

        /// <summary>
        /// Restores the requested parts from a load request. The startup page is hidden and its
        /// close button enabled first, for each load.
        /// </summary>
        void ExperimentHandle_Load(object sender, LoadEventArgs e)
        {
            //hide the startup page once an experiment is loaded
            _appHandle.ShowStartupPage = false;
            _appHandle.ShowCloseButtonOnStartupPage = true;

            // allSettingsFile tells whether the parts come from an experiment set, in which case
            // each part name is read from the set with ReadTextFile; otherwise the event carries
            // the content or path itself. For Options = SaveExperimentSetFile |
            // SaveHardwareSettings, allSettingsFile is true and option becomes
            // SaveHardwareSettings alone; for Options = SaveExperimentSetFile the full set case
            // runs.
            bool allSettingsFile = (e.Options & ExperimentEventOptions.SaveExperimentSetFile) == ExperimentEventOptions.SaveExperimentSetFile;
            ExperimentEventOptions option = e.Options == ExperimentEventOptions.SaveExperimentSetFile ?
                ExperimentEventOptions.SaveExperimentSetFile : e.Options & ~ExperimentEventOptions.SaveExperimentSetFile;

            Array allPossibleValues = Enum.GetValues(typeof(ExperimentEventOptions));
            String content = null;
            // Flags are processed in ascending enum value order; content is shared between cases
            // and reassigned before each use.
            foreach (ExperimentEventOptions value in allPossibleValues)
            {
                if ((option & value) == value)
                {
                    switch (value)
                    {
                        case ExperimentEventOptions.SaveExperimentSetFile:
                            ExperimentSet set = e.ExperimentSet;
                            PackageFinalizer finalizer = null;
                            // Packages with externals included need a finalizer so view paths are
                            // redirected to the unpacked files during SetLayout.
                            if (set.Settings.ExternalsIncluded)
                            {
                                finalizer = new PackageFinalizer(TbMainTabbedPane, set);
                            }
                            LayoutFile layoutFile;
                            // The layout is loaded before the autosequence because LoadAutoSeq
                            // reads ExternalAutosequenceEnabled from the returned layout. If
                            // LoadLayout returns null, for example on an empty or unreadable
                            // layout, the external autosequence is treated as disabled.
                            layoutFile = LoadLayout(set.Layout, true, true, finalizer);

                            _appHandle.LoadAutoSeq(set.AutoSequence, true, layoutFile != null && layoutFile.LayoutInfo != null && layoutFile.LayoutInfo.ExternalAutosequenceEnabled);
                            // Converted files with formulas open the first formula in a new
                            // formula page.
                            if (e.IsConvertedFile && set.Formulas.Keys.Count > 0)
                            {
                                TabPage page = TbMainTabbedPane.ActiveTabPage;
                                TbMainTabbedPane.AddNewFormulaPage(SkeletonsResources.FormulaPage, true, set.Filepath, set.Formulas.Keys.First(), true);
                                if (page != null)
                                {//Do this because AddNewFormulaPage selects this page automatically, but 
                                    //the measurement page should be selected after conversion
                                    page.Selected = true;
                                }
                            }
                            // The hardware load result is ignored here, unlike the hardware-only
                            // case, which accumulates it into LoadSuccessfull.
                            LoadHardwareSettings(set.HardwareSettings, true);
                            //Priorize global colors over local chanel colors if loading the all settings file
                            if (!String.IsNullOrEmpty(_appHandle.GlobalColorSettingsFilepath))
                            {
                                // The global file is read as a file path, isXmlText false; the
                                // set's own color XML is used only when no global file is
                                // configured.
                                this.LoadColorSettings(_appHandle.GlobalColorSettingsFilepath, false);
                            }
                            else
                            {
                                LoadColorSettings(set.ColorSettings, true);
                            }
                            break;
                        case ExperimentEventOptions.SaveLayout:
                            // A documentation load adds paper pages from the layout instead of
                            // applying it; the break skips normal layout loading.
                            if (e.LoadDocumentation)
                            {
                                //if documentation should be loaded, a docx file is generated according to the layout information
                                //then load each page document and put it into a seperate documentation page
                                LayoutFile file = LoadLayoutFrom(e.ExperimentSet.Layout, true);
                                List<KeyValuePair<String, PaperViewDescription>> docList = new List<KeyValuePair<string, PaperViewDescription>>();
                                foreach (DisplayPageInfo pageInfo in file.LayoutInfo.TabPages)
                                {
                                    if (pageInfo.Description is PageDescription)
                                    {
                                        PageDescription desc = (PageDescription)pageInfo.Description;
                                        // TabPagesLayout bytes are parsed as an XML document only
                                        // to map view unique names to their page titles.
                                        MemoryStream memStream = new MemoryStream(desc.TabPagesLayout);
                                        XmlDocument doc = new XmlDocument();
                                        doc.Load(memStream);
                                        Dictionary<String, String> nameResolve = new Dictionary<string, string>();
                                        ResolveTabPageTitles(doc, nameResolve);
                                        foreach (ViewInfo info in desc.TabPages)
                                        {
                                            if (info.Description is PaperViewDescription)
                                            {
                                                PaperViewDescription paperDescr = (PaperViewDescription)info.Description;
                                                // Views whose name has no Page title are listed
                                                // under their unique name.
                                                if (nameResolve.ContainsKey(info.UniqueName))
                                                {
                                                    docList.Add(new KeyValuePair<string, PaperViewDescription>(nameResolve[info.UniqueName], paperDescr));
                                                }
                                                else
                                                {
                                                    docList.Add(new KeyValuePair<string, PaperViewDescription>(info.UniqueName, paperDescr));
                                                }
                                            }
                                        }
                                    }
                                }
                                // One paper view is added directly, several let the user tick
                                // which ones to add, and none adds nothing.
                                if (docList.Count == 1)
                                {//only one page found - no selection needed
                                    TbMainTabbedPane.AddNewDocumentationPaper(docList[0].Value);
                                }
                                else if (docList.Count > 1)
                                {
                                    //if the file contains more than one documentation, let the user select which one to load

                                    using (DocumentationSelectionDialog dlg = new DocumentationSelectionDialog())
                                    {
                                        dlg.StartPosition = FormStartPosition.CenterParent;
                                        foreach (var pair in docList)
                                        {
                                            dlg.AddItem(pair.Key, pair.Value);
                                        }
                                        DialogResult result = dlg.ShowDialog(this.MainForm);
                                        if (result == DialogResult.OK)
                                        {
                                            foreach (PaperViewDescription paperDescr in dlg.CheckedItems)
                                            {
                                                TbMainTabbedPane.AddNewDocumentationPaper(paperDescr);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    //prevent "add new page" if no documentation exists
                                }
                                break;
                            }
                            // For a set, e.Layout is the entry name and its text is read from the
                            // set; otherwise it is a layout file path that LoadLayout reads as a
                            // file.
                            if (allSettingsFile)
                            {
                                content = e.ExperimentSet.ReadTextFile(e.Layout);
                            }
                            else
                            {
                                content = e.Layout;
                            }
                            LoadLayout(content, allSettingsFile, true);
                            break;
                        case ExperimentEventOptions.SaveAutosequence:
                            if (allSettingsFile)
                            {
                                content = e.ExperimentSet.ReadTextFile(e.Autosequence);
                            }
                            else
                            {
                                content = e.Autosequence;
                            }
                            // false: the external autosequence flag from a layout is honored only
                            // when a full set is loaded.
                            _appHandle.LoadAutoSeq(content, allSettingsFile, false);
                            break;
                        case ExperimentEventOptions.SaveFormulas:
                            FormulaLoadSettings settings = new FormulaLoadSettings();
                            // Placement options come from e.Data when present, otherwise the
                            // FormulaLoadSettings defaults apply.
                            if (e.Data != null)
                            {
                                settings.IsMainFormula = e.Data.IsMainEditor;
                                settings.LoadIntoMainFormula = e.Data.LoadIntoMainEditor;
                                settings.LoadIntoSeparateFormulaPage = e.Data.LoadIntoSeparateFormulaPage;
                            }
                            // From a set, each formula is opened by set path plus entry name;
                            // otherwise each entry is a file path with no zip entry.
                            if (allSettingsFile)
                            {
                                foreach (String formula in e.Formulas)
                                {
                                    LoadFormula(e.ExperimentSet.Filepath, formula, settings);
                                }
                            }
                            else
                            {
                                foreach (String formula in e.Formulas)
                                {
                                    LoadFormula(formula, null, settings);
                                }
                            }
                            break;
                        case ExperimentEventOptions.SaveHardwareSettings:
                            if (allSettingsFile)
                            {
                                content = e.ExperimentSet.ReadTextFile(e.HardwareSettings);
                            }
                            else
                            {
                                content = e.HardwareSettings;
                            }
                            // The compound assignment keeps LoadSuccessfull false once any
                            // hardware load has failed.
                            e.LoadSuccessfull &= LoadHardwareSettings(content, allSettingsFile);
                            break;
                        case ExperimentEventOptions.SaveColorSettings:
                            if (allSettingsFile)
                            {
                                content = e.ExperimentSet.ReadTextFile(e.ColorSettings);
                            }
                            else
                            {
                                content = e.ColorSettings;
                            }
                            LoadColorSettings(content, allSettingsFile);
                            break;
                    }
                }
            }
        }
        public void LoadLayout(String filepath, bool isXmlText, bool resetContentControls)
        {
            // Overload without a finalizer; the returned LayoutFile is discarded.
            LoadLayout(filepath, isXmlText, resetContentControls, null);
        }
        public Skeletons.Layout.LayoutFile LoadLayout(String filePath, bool isXmlText, bool resetContentControls, PackageFinalizer finalizer)
        {
            // Videos and formula calculation are stopped before the window is rebuilt.
            StopAllVideos();
            StopFormulaCalculation();
            LayoutFile file = null;

            if (resetContentControls)
            {
                //make sure that all content controls are shown in the default position
                TbMainTabbedPane.ResetAllContentPositions();
            }

            try
            {
                // Empty input keeps the current pages and only resets averaging to default; a
                // missing file, when not XML text, replaces all pages with one empty page. Any
                // other failure is swallowed and null is returned, which callers read as no
                // layout.
                if (!string.IsNullOrEmpty(filePath))
                {
                    if (!isXmlText && !File.Exists(filePath))
                    {//if the file doesn't exist create the empty page
                        CreateEmptyPage();
                        _appHandle.AveragingControlSetDefaultLayout();
                    }
                    else
                    {
                        file = LoadLayoutFrom(filePath, isXmlText);
                        // SetLayout receives the input string; when isXmlText is true that is XML
                        // text rather than a path.
                        this.SetLayout(filePath, file.LayoutInfo, finalizer);
                        _appHandle.UpdateAveragingState();
                    }
                }
                else
                {
                    _appHandle.AveragingControlSetDefaultLayout();
                }

            }
            catch (FileNotFoundException)
            {
                // A file that disappears between the existence check and the read also ends in an
                // empty page.
                CreateEmptyPage();
            }
            catch (Exception)
            {
            }

            return file;
        }

        public bool LoadHardwareSettings(String filepath, bool isXmlText)
        {
            // Returns false without a TransPC system, for empty input, on any exception, or when
            // the user refuses to abort a running recording. isXmlText true means filepath holds
            // the serialized settings.
            TransPCSystem device = TpcSystemHolder.TheTpcSystem;
            if (device == null)
            {
                return false;
            }
            bool retValue = false;
            if (String.IsNullOrEmpty(filepath))
            {

                return retValue;
            }
            bool measurementAborted = false;
            try
            {
                // The prompt appears only while a recording runs and the live configuration
                // differs from the current set's stored hardware settings; equal settings load
                // without asking.
                if (device.Status.IsRecordingActive ||
                    device.IsRecording(10, 25, null))
                {
                    // Builds the name shown in the warning: the set's file name joined with its
                    // hardware entry path, or just the file name when loading from a file.
                    String hardFileToLoad = Path.Combine(Path.GetFileName(ExperimentHandle.ExperimentSet.Filepath), ExperimentHandle.ExperimentSet.HardwareSettingsFilepath);
                    String hardFileName = GetHardwareSettingsXml();
                    if (!isXmlText)
                    {
                        hardFileToLoad = Path.GetFileName(filepath);
                    }
                    if (!StringHelper.CompareString(hardFileName, ExperimentHandle.ExperimentSet.HardwareSettings))
                    {
                        DialogResult result = MsgBox.Show(MainForm,
                            String.Format(SkeletonsResources.LoadingMeasurementSettings, hardFileToLoad), SkeletonsResources.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                        {
                            // Aborts, waits two seconds on the calling thread before refreshing
                            // the status, and remembers the abort for the failure message below.
                            device.AbortMeasurement();
                            Thread.Sleep(2000);
                            device.UpdateStatusManually();
                            measurementAborted = true;
                        }
                        else
                        {
                            //User canceled load hardware settings, cancel load of_experiment file, because of missing compatibility
                            return false;
                        }
                    }
                }
                // XML text is deserialized and applied as an object; otherwise the device reads
                // the file itself.
                if (isXmlText)
                {
                    TpcSettings newSettings = ObjectHelper.DeserializeObject<TpcSettings>(filepath);
                    retValue = device.LoadConfiguration(newSettings);
                }
                else
                {
                    retValue = device.LoadConfiguration(filepath);
                }
            }
            catch (Exception)
            {
                return false;
            }
            // The failure message appears only after a recording was aborted; otherwise a false
            // result is silent.
            if (measurementAborted && !retValue)
            {
                MsgBox.Show(MainForm, SkeletonsResources.CouldNotLoadHardwareSettings, SkeletonsResources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return retValue;
        }

        public void LoadColorSettings(String filePath, bool isXmlText)
        {
            // Empty input does nothing. A string naming an entry inside a zip is resolved by
            // opening that set and taking its color XML, with the entry name not used; then the
            // color engine loads either text or a file.
            if (String.IsNullOrEmpty(filePath))
            {
                return;
            }
            String zipItemName;
            if (ZipHelper.ExtractZipPathFromString(filePath, out filePath, out zipItemName))
            {
                using (ExperimentSet set = ExperimentSet.OpenExperimentSet(filePath))
                {
                    filePath = set.ColorSettings;
                    isXmlText = true;
                }
            }
            ColorPickerEngine.Instance.LoadTemplate(filePath, isXmlText);
        }

        private void LoadFormula(String filepath, String fullname, FormulaLoadSettings settings)
        {
            // Does nothing without a formula editor manager. Relative paths get the default folder
            // and .for extension; files that do not exist are skipped silently. fullname is the
            // entry inside the set, or null for a loose file.
            if (FormulaEditorManager == null)
            {
                return;
            }
            if (!Path.IsPathRooted(filepath))
            {
                filepath = ExperimentUtils.AddDefaultExtAndPath(filepath, ".for");
            }
            if (File.Exists(filepath))
            {
                FormulaEditorManager.OpenFormulaEditor(filepath, fullname, settings);
            }
        }
        #endregion Load Handling

        #region Layout Handling

        private void CreateEmptyPage()
        {
            // Replaces all pages with one new display page; errors are swallowed so a failed reset
            // does not stop loading.
            try
            {
                TbMainTabbedPane.CloseAllPages();
                TbMainTabbedPane.AddNewDisplayPage(true, null);
            }
            catch (Exception)//suppress error here, to prevent restarting whole application
            {
            }
        }
        private void StopAllVideos()
        {
            // Each video player is told to stop before the layout load closes or replaces its
            // page.
            foreach (var videoPlayer in TbMainTabbedPane.GetAllVideoPlayers())
            {
                videoPlayer.InvokeStopVideo();
            }
        }
        private void StopFormulaCalculation()
        {
            // Called before each layout load, so no calculation runs while editors and pages are
            // rebuilt.
            FormulaEditorManager.StopCalculation(true);
        }

        public void SetLayout(LayoutInfo layoutInfo)
        {
            // Applies a layout with no file path and no finalizer.
            SetLayout(null, layoutInfo, null);
        }
        public void SetLayout(String filepath, LayoutInfo layoutInfo, PackageFinalizer finalizer)
        {
            // Rebuilds the window from layoutInfo under the invariant culture, matching GetLayout,
            // with the tab pane's layout suspended and the application notified before and after.
            // A failure in the main block stops the rest of the restore silently; finally always
            // restores the culture, resumes layout and calls AfterLoadingLayout, and the active
            // page is set afterwards in any case.
            String controlUniqueName;
            CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            TbMainTabbedPane.SuspendLayout();
            _appHandle.BeforeLoadingLayout();
            try
            {
                MnemonicData = layoutInfo.MnemonicData;

                if (layoutInfo.PositionAndSize != null)
                {
                    FormPersistence.SetFormPlacement(MainForm, layoutInfo.PositionAndSize);
                }
                // A stored docking layout wins; only when it is missing is the default content
                // size callback used, if set.
                if (layoutInfo.PanelLayout != null)
                {
                    TbMainTabbedPane.DockingManager.LoadConfigFromArray(layoutInfo.PanelLayout);
                }
                else if (InitializeDefaultContentSize != null)
                {
                    InitializeDefaultContentSize();
                }
                if (layoutInfo.controlPanelInfo != null && ControlPanel != null)
                {
                    if (layoutInfo.controlPanelInfo.ColumnSizes != null)
                    {
                        ControlPanel.SetColumnSizes(layoutInfo.controlPanelInfo.ColumnSizes);
                    }
                    ControlPanel.DeviceExpander.IsExpanded = layoutInfo.controlPanelInfo.IsDeviceExpanded;
                    ControlPanel.IsClusterView = layoutInfo.controlPanelInfo.IsClusterView;
                }
                MnemonicData = layoutInfo.MnemonicData;
                SignalSourceBrowserDescription signalDesc = layoutInfo.SignalSourceBrowserDesc;
                _appHandle.SetSignalSourceBrowserLayout(signalDesc);

                // All pages are closed before the stored tab configuration is loaded, even when
                // the layout holds no tab configuration.
                TbMainTabbedPane.CloseAllPages();
                if (layoutInfo.TabPagesLayout != null)
                {
                    // View descriptions are pointed at the unpacked files before the tab
                    // configuration is loaded and the pages are restored from them.
                    if (finalizer != null && finalizer.Set.Settings.ExternalsIncluded)
                    {
                        //update the path information of all views to the unpacked locations
                        foreach (DisplayPageInfo table in layoutInfo.TabPages)
                        {
                            if (table.Description is PageDescription)
                            {
                                PageDescription desc = (PageDescription)table.Description;
                                foreach (ViewInfo vInfo in desc.TabPages)
                                {
                                    finalizer.SetZipFilepath(vInfo.Description);
                                }
                            }
                        }
                    }
                    TbMainTabbedPane.LoadConfigFromArray(layoutInfo.TabPagesLayout);
                    //reset the custom control numbers after the layout has been loaded
                    //otherwise the numbering is not consistent after panels are closed
                    //and the application is exited and a new layout is loaded
                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Viewer)
                    {
                        DisplayPageTabbedGroups.CountWaveformDisplays = 0;
                        DisplayPageTabbedGroups.CountScopeDisplays = 0;
                        DisplayPageTabbedGroups.CountZoomDisplays = 0;
                    }

                    if (layoutInfo.TabPages != null)
                    {
                        TbMainTabbedPane.RestoreDisplayPageContent(filepath, layoutInfo.TabPages);
                        //we need to check all viewers for their split read mode
                        TbMainTabbedPane.FinishSetDependentWindow();
                        foreach (WaveformDisplay split in TbMainTabbedPane.GetAllWaveformDisplays(true))
                        {
                            split.InitializeSplitSaveInfo();
                        }
                    }

                    // Add-in restore has its own try, so failing plug-ins stop only this part
                    // while formula, averaging and zoom settings still load.
                    try
                    {
                        List<Content> notFoundAddInContents = new List<Content>();
                        foreach (ContentLayout info in layoutInfo.ContentLayout)
                        {
                            // Contents are matched by unique name; add-ins that cannot be created
                            // are collected and reported together by NoPluginFound.
                            Content content = TbMainTabbedPane.DockingManager.Contents.FindUniqueName(info.UnqiueName);
                            if (content != null && info.CustomControlDescription != null)
                            {
                                CustomControlDescription descr = info.CustomControlDescription;
                                TbMainTabbedPane.CreateCustomControl(filepath, content, descr, notFoundAddInContents);
                            }
                        }
                        TbMainTabbedPane.NoPluginFound(notFoundAddInContents);
                        // Contents left without a control after restoring are handed to the
                        // skeleton for removal.
                        List<Content> removeContents = new List<Content>();
                        foreach (Content content in TbMainTabbedPane.DockingManager.Contents)
                        {
                            if (content.Control == null)
                            {
                                removeContents.Add(content);
                            }
                        }
                        TbMainTabbedPane.RemovePluginContent(removeContents);

                        // Floating add-in windows are recreated from their plug-in; only controls
                        // that are Forms are shown, with placement and custom layout restored.
                        // Missing plug-ins are skipped without notice.
                        foreach (FormsLayout info in layoutInfo.FormsLayout)
                        {
                            CustomControlDescription descr = info.CustomControlDescription;
                            IAddIn iAddInByUniqueName = TbMainTabbedPane.MefCore.FindPlugin(descr.UniqueNameAddIn);
                            if (iAddInByUniqueName != null)
                            {
                                Control control = iAddInByUniqueName.CreateControl(descr.UniqueNameControl, out controlUniqueName);
                                if (control is Form)
                                {
                                    TbMainTabbedPane.CreateWindow(controlUniqueName, control, false, descr);

                                    FormPersistence.SetFormPlacement((Form)control, info.WindowPlacement);
                                    if (control is ICustomerLayout)
                                    {
                                        ICustomerLayout custControl = (ICustomerLayout)control;
                                        custControl.SetXmlLayout(filepath, info.CustomControlDescription.XmlLayout);
                                    }
                                }
                            }
                        }

                        if (layoutInfo.CustomLayouts != null)
                        {
                            foreach (CustomControlDescription desc in layoutInfo.CustomLayouts)
                            {
                                // Case-insensitive identifier match; each registered identifier
                                // with that name receives the same XML.
                                IList<ICustomLayoutIdentifier> identifiers = _tabbedSkeleton.CustomIdentifierLayouts.FindAll(delegate(ICustomLayoutIdentifier item)
                                {
                                    return item.CustomLayoutIdentifier.Equals(desc.Identifier, StringComparison.OrdinalIgnoreCase);
                                });
                                foreach (ICustomLayoutIdentifier identifier in identifiers)
                                {
                                    identifier.SetXmlLayout(filepath, desc.XmlLayout);
                                }
                            }
                        }

                    }
                    catch (Exception)
                    { /* No warning, because its an operating system error */}
                }

                if (layoutInfo.FormulaEditorLayout != null)
                {
                    FormulaEditorManager.SetPageDescription(layoutInfo.FormulaEditorLayout);
                }
                if (layoutInfo.AveragingControlLayout != null)
                {
                    _appHandle.SetAveragingLayout(layoutInfo.AveragingControlLayout);
                }
                else
                {//averaging panel is not available, so set it by default
                    _appHandle.AveragingControlSetDefaultLayout();
                }

                Int32 col0Width = layoutInfo.AttrCol0Width;
                // Column width is applied only above 5; a stored 0, as in a layout without this
                // value, keeps the current width.
                if (col0Width > 5)
                {
                    _appHandle.Column0Width = col0Width;
                }

                if (layoutInfo.xScalingHistory != null)
                {
                    WaveformDisplay.xScalingHistory = layoutInfo.xScalingHistory;
                }
                if (layoutInfo.yScalingHistory != null)
                {
                    WaveformDisplay.scalingHistory = layoutInfo.yScalingHistory;
                }

                // Cursor layouts are handed out in display order, one per display; extra layouts
                // are dropped and displays beyond the list keep their cursors. The copy lets
                // RemoveAt consume entries without changing layoutInfo.
                if (layoutInfo.cursorLayouts != null)
                {
                    List<VerticalCursorLayout[]> desc = new List<VerticalCursorLayout[]>(layoutInfo.cursorLayouts);
                    foreach (WaveformDisplay display in TbMainTabbedPane.GetAllWaveformDisplays(false))
                    {
                        if (desc.Count > 0)
                        {
                            display.MainDrawingBase.SetCursorLayout(desc[0]);
                            desc.RemoveAt(0);
                        }
                    }
                }

                // Final sweep removes any docking content still without a control, directly from
                // the docking manager. Removal runs in a second loop because the collection cannot
                // change while it is enumerated.
                List<Content> removeContent = new List<Content>();
                foreach (Content content in TbMainTabbedPane.DockingManager.Contents)
                {
                    if (content.Control == null)
                    {
                        removeContent.Add(content);
                    }
                }
                foreach (Content content in removeContent)
                {
                    TbMainTabbedPane.DockingManager.Contents.Remove(content);
                }
            }
            catch (Exception)
            {/*Maybe the layout is incompatible! But we do not want to show a warning and for now also not to reset the layout
                to the default settings!
                */
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oldCulture;
                TbMainTabbedPane.ResumeLayout();
                _appHandle.AfterLoadingLayout();
            }
            //now set the active one if the active layout has not been loaded
            TbMainTabbedPane.SetActivePage();
        }

        public void LoadFileWithDialog(ExperimentEventOptions option)
        {
            // Asks for a file for one part and loads it through ExperimentHandle.LoadFile. For a
            // zip, the part's entry name inside the set is passed on; for formulas the user picks
            // entries. The filter index comes from CombineFileFilters, and the dialog does not
            // validate names.
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                String curPath = ExperimentHandle.ExperimentPath;
                String key = "";
                int filterIndex = 1;
                switch (option)
                {
                    case ExperimentEventOptions.SaveLayout:
                        dlg.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndex,
                            "Layout File (*.lay)|*.lay", "Experiment Set (*.zip)|*.zip");
                        key = "LoadLayout";
                        break;
                    case ExperimentEventOptions.SaveAutosequence:
                        dlg.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndex,
                            "Measurement Flow Control (*.mfc)|*.mfc", "Autosequence (*.aut)|*.aut", "Experiment Set (*.zip)|*.zip");
                        key = "LoadAutosequence";
                        break;
                    case ExperimentEventOptions.SaveFormulas:
                        dlg.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndex,
                            "Formula File (*.for)|*.for", "Function File (*.fnc)|*.fnc", "Experiment Set (*.zip)|*.zip");
                        key = "LoadFormula";
                        break;
                    case ExperimentEventOptions.SaveHardwareSettings:
                        dlg.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndex,
                            "Hardware Settings (*.tps.xml) | *.tps.xml", "Experiment Set (*.zip)|*.zip");
                        key = "LoadHardwareSettings";
                        break;
                    case ExperimentEventOptions.SaveColorSettings:
                        dlg.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndex,
                            "Color Template File (*.ctf) | *.ctf", "Experiment Set (*.zip)|*.zip");
                        key = "LoadColorSettings";
                        break;
                    case ExperimentEventOptions.SaveExperimentSetFile:
                        dlg.Filter = ExperimentHandle.CombineFileFilters(true, out filterIndex,
                            "All Settings (*.all)|*.all", "Layout File (*.lay)|*.lay");
                        key = "LoadAllSettings";
                        break;
                    case ExperimentEventOptions.LoadDocumentation:
                        dlg.Filter = ExperimentHandle.CombineFileFilters(false, out filterIndex, "Experiment Set (*.zip)|*.zip");
                        key = "LoadDocumentation";
                        break;
                }

                dlg.FilterIndex = filterIndex;
                dlg.ValidateNames = false;
                DialogResult result = FileHelper.ShowDialog(dlg, key, curPath);
                if (result == DialogResult.OK)
                {
                    String filepath = dlg.FileName;

                    List<string> contentFilenames = new List<string>();

                    // An existing zip with the same base name as the chosen all-settings file
                    // triggers an overwrite question; No cancels the load.
                    if (option == ExperimentEventOptions.SaveExperimentSetFile)
                    {
                        string zipFilepath = Path.ChangeExtension(filepath, ".zip");
                        if (File.Exists(zipFilepath))
                        {
                            DialogResult warningResult = MsgBox.Show(String.Format(SkeletonsResources.OverwriteExperimentSet,
                                Path.GetFileName(zipFilepath)), "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                            if (warningResult == DialogResult.No)
                            {//do not override existing file, so cancel operation
                                return;
                            }
                        }
                    }

                    string fileExtension = Path.GetExtension(filepath);
                    if (fileExtension.Equals(".zip"))
                    {
                        using (ExperimentSet set = ExperimentSet.OpenExperimentSet(filepath))
                        {
                            switch (option)
                            {
                                case ExperimentEventOptions.SaveLayout:
                                    contentFilenames.Add(set.LayoutFilepath);
                                    break;
                                case ExperimentEventOptions.SaveAutosequence:
                                    contentFilenames.Add(set.AutoSequenceFilepath);
                                    break;
                                case ExperimentEventOptions.SaveHardwareSettings:
                                    contentFilenames.Add(set.HardwareSettingsFilepath);
                                    break;
                                case ExperimentEventOptions.SaveColorSettings:
                                    contentFilenames.Add(set.ColorSettingsFilepath);
                                    break;
                                case ExperimentEventOptions.LoadDocumentation:
                                    // Documentation comes from an entry named like the layout
                                    // entry with the extension tdocx.
                                    contentFilenames.Add(Path.ChangeExtension(set.LayoutFilepath, "tdocx"));
                                    break;
                                case ExperimentEventOptions.SaveFormulas:
                                    using (FormulaSelectionDialog dlg2 = new FormulaSelectionDialog())
                                    {
                                        dlg2.ArchiveFilepath = filepath;
                                        dlg2.StartPosition = FormStartPosition.CenterParent;
                                        DialogResult result2 = dlg2.ShowDialog(this.MainForm);
                                        if (result2 == DialogResult.OK)
                                        {
                                            foreach (String formula in dlg2.CheckedFormulas)
                                            {
                                                contentFilenames.Add(formula);
                                            }
                                        }
                                        else
                                        {
                                            //user cancelled, do not load this file and then return
                                            return;
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                    LoadSettings settings = new LoadSettings();
                    // A .lay file chosen as all settings is marked as an old all-settings file.
                    if (option == ExperimentEventOptions.SaveExperimentSetFile && filepath.EndsWith(".lay", StringComparison.OrdinalIgnoreCase))
                    {
                        //old allsetting file, this is the only file where experiment set should not be controlled
                        settings.OldAllSettings = true;
                    }
                    bool successful;
                    // null instead of an empty array when no entry names were collected, as for
                    // loose files.
                    successful = ExperimentHandle.LoadFile(filepath, settings, false, contentFilenames.Count > 0 ? contentFilenames.ToArray() : null);
                    // Only hardware failures are reported to the user here.
                    if (!successful && option == ExperimentEventOptions.SaveHardwareSettings)
                    {
                        MsgBox.Show(SkeletonsResources.CouldNotLoadHardwareSettings, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }
        #endregion Layout Handling

        /// <summary>
        /// Shows the new experiment dialog for ExperimentHandle. The out values are filled from the
        /// dialog whatever the result, so callers must check the returned DialogResult before using
        /// them.
        /// </summary>
        DialogResult _OpenCustomExperimentDialog(string initialPath, out string filename, out string templateExperimentPath, out List<LocalizableDescription> descriptions)
        {
            using (NewExperimentDialog dlg = new NewExperimentDialog())
            {
                dlg.StartPosition = FormStartPosition.CenterParent;
                DialogResult result = FileHelper.ShowDialog(dlg, _mainForm, "NewExperimentDialog", initialPath);
                filename = dlg.FileName;
                templateExperimentPath = dlg.FilepathTemplate;
                descriptions = new List<LocalizableDescription>();
                descriptions.AddRange(dlg.Descriptions);
                return result;
            }
        }
    }
}
