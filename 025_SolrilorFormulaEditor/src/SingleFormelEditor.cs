/*
 * A WinForms user control that hosts an AvalonEdit text editor in an ElementHost to edit one
 * formula. The formula comes either from a standalone XML file or from an entry of an
 * experiment-set zip archive. Edits and document updates restart a delayed DispatcherTimer, and
 * its tick hands a snapshot of the text to a background TaskWorker that parses syntax and folding
 * blocks. The completion handler stores a copied ParserResult in _cachedSyntaxResults, which then
 * drives error markers, the manager's error list, folding, completion lists, insight tooltips and
 * every mouse-hover lookup. Mouse movement records what lies under the pointer in fields that a
 * right click reads to pick a context menu. Saving turns text, foldings, attachments, breakpoints
 * and optional encryption into a FormulaAttachement, and loading applies the same pieces back in a
 * fixed order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Serialization;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Indentation;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit.Search;
using ICSharpCode.AvalonEdit.Highlighting;
using Solrilor.AddIn;
using Solrilor.AddIn.Layout;
using Solrilor.Controls;
using Solrilor.DataSources;
using Solrilor.Experiment;
using Solrilor.FormulaEditor.AvalonEdit.AddIn;
using Solrilor.FormulaEditor.Parsers;
using Solrilor.FormulaInterface;
using Solrilor.HdfFiles;
using Solrilor.Interfaces.Application;
using Solrilor.Interfaces.Layout;
using Solrilor.Plots;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Compression;
using Solrilor.Utils.Win32.Dialog;
using Solrilor.Interfaces.Gdi;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// The constructor subscribes to the manager, to ApplicationVersion.Instance and to
    /// ExperimentHandle, so Dispose must run to detach those handlers and to remove the editor from
    /// FormulaEditorManager; otherwise the manager and the static events keep the control alive.
    /// </summary>
    public class SingleFormelEditor : System.Windows.Forms.UserControl, IControlDrawing
    {
        /// <summary>
        /// File name of the highlighting definition; GetHighlightingDefinition looks for it in the
        /// folder of the running executable.
        /// </summary>
        public const string SchemeFile = "TranAX#.xshd";
        /// <summary>
        /// Line comment prefix used by the comment and uncomment commands and by the context menu
        /// test that decides which of the two entries is enabled.
        /// </summary>
        private const string _CommentCharacter = ";";
        /// <summary>
        /// Interval of DelayTimer; the syntax parse runs when the timer ticks, not on every
        /// keystroke.
        /// </summary>
        private const int _delayMs = 1000;
        /// <summary>
        /// Created in CreateTextEditor with the manager, installed as the TextArea indentation
        /// strategy and reused by FormatCode for manual formatting.
        /// </summary>
        private FormulaIndentationStrategy _formulaIndentationStrategy;
        /// <summary>
        /// Receives block nodes from the folding parser and updates the FoldingManager that
        /// CreateTextEditor installed on the TextArea.
        /// </summary>
        private FoldingFormulaEditor _foldingStrategy;
        /// <summary>
        /// Null whenever no completion list is open; ShowCompletionItems sets it and the window's
        /// Closed handler clears it, and several handlers test it to decide between closing the
        /// list and opening a new one.
        /// </summary>
        private CompletionWebBrowser _completionWindow;
        /// <summary>
        /// Replaced by a new instance on every background parse in UpdateDocumentParser.
        /// </summary>
        private FoldingParser _foldingParser;
        private DispatcherTimer _delayTimer;
        private FormulaEditorManager _manager;
        private TextEditor _editor;
        /// <summary>
        /// Path of a standalone formula file. Filepath ignores it while an archive entry is bound.
        /// </summary>
        private string _filepath;
        /// <summary>
        /// Entry name that an editor carries before it has a real archive entry; ZipFullname falls
        /// back to it, and a successful archive load clears it.
        /// </summary>
        private string _zipFullnameProvisional;
        /// <summary>
        /// Archive entry the editor is bound to, or null for a standalone file; only SetZipContent
        /// changes it, and it moves the entry's event handlers with it.
        /// </summary>
        private ZipContentFile<string> _contentFile;
        /// <summary>
        /// Set once the bound entry is removed from its archive; SaveAs then returns without
        /// writing.
        /// </summary>
        private bool _contentRemoved;
        private bool _isMainFormula;
        private string _EncryptedPassword;
        private string _EncryptedDeveloperPassword;
        /// <summary>
        /// Attachment segments created against the editor document, so their offsets move with
        /// insertions and deletions made in front of them.
        /// </summary>
        private TextSegmentCollection<AttachedData> _attachedDataInfos;
        /// <summary>
        /// Set by the completion window's Closed handler so that the next mouse move leaves the
        /// insight tooltip open; that mouse move resets it.
        /// </summary>
        private bool _completionWindowJustClosed;
        /// <summary>
        /// Starts at 1.0; the constructor then sets the newest runtime version, and LoadFormula
        /// replaces it with the version stored in the file.
        /// </summary>
        private Version _runtimeVersion = new Version(1, 0);

        #region Constructors

        public SingleFormelEditor(FormulaEditorManager manager)
        {
            // InitializeComponent must come first because CreateTextEditor puts the editor into
            // elementHost1. Manager must be set before CreateTextEditor because that method reads
            // Manager.FontSize and IndentSize.
            InitializeComponent();

            ApplicationVersion.Instance.ApplicationVersionTypeChanged += Instance_ApplicationVersionTypeChanged;
            ParentChanged += SingleFormelEditor_ParentChanged;
            Manager = manager;
            Manager.MainFormulaChanged += Manager_MainFormulaChanged;
            Editor = CreateTextEditor();
            // The segment collection is bound to the document of the editor created just above, so
            // the editor has to exist first.
            _attachedDataInfos = new TextSegmentCollection<AttachedData>(Editor.Document);

            // Each UpdateSyntax call starts this timer, and TimerTick stops it before parsing, so
            // one tick yields one parse.
            DelayTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(_delayMs) };
            DelayTimer.Tick += TimerTick;

            _highlightWorker.DoWork += _highlightWorker_DoWork;
            _highlightWorker.RunWorkerCompleted += _highlightWorker_RunWorkerCompleted;
            ExperimentHandle.SettingsChanged += ExperimentHandle_SettingsChanged;
            // The RuntimeVersion setter raises RuntimeVersionChanged here already, before any
            // outside subscriber can be attached.
            RuntimeVersion = IpContext.GetNewestRuntimeVersion();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// When false, Ctrl+S no longer raises SaveCurrentFile.
        /// </summary>
        public bool EnableSaveCurrentFile { get; set; } = true;

        public DispatcherTimer DelayTimer
        {
            get { return _delayTimer; }
            private set { _delayTimer = value; }
        }

        public FormulaEditorManager Manager
        {
            get { return _manager; }
            private set { _manager = value; }
        }

        public IExternFormulaEditor ExternFormulaElements
        {
            get { return Manager.ExternFormulaElements; }
        }

        public TextEditor Editor
        {
            get { return _editor; }
            private set { _editor = value; }
        }

        /// <summary>
        /// Reads and replaces the whole document text of the hosted editor.
        /// </summary>
        public string Text
        {
            get { return Editor.Text; }
            set { Editor.Text = value; }
        }

        /// <summary>
        /// Returns the archive path while an archive entry is bound and the standalone path
        /// otherwise. For example, a bound entry in C:\exp\set.zip yields C:\exp\set.zip, however
        /// _filepath is set.
        /// </summary>
        public string Filepath
        {
            get
            {
                if (ZipContentFile != null)
                {
                    return ZipContentFile.ArchiveFilepath;
                }
                return _filepath;
            }
        }

        /// <summary>
        /// True in two cases. A standalone file has a path and no entry name, for example
        /// C:\x\a.for. Or the combined full path is rooted and does not start with the current
        /// experiment set path, compared case-insensitively. For example, D:\other.zip\f.for is
        /// external when the experiment set is C:\exp\set.zip.
        /// </summary>
        public bool IsExternalFormula
        {
            get
            {
                return (!string.IsNullOrEmpty(Filepath) && string.IsNullOrEmpty(ZipFullname)) ||
                       (!string.IsNullOrEmpty(FullFilepath) && Path.IsPathRooted(FullFilepath) && !FullFilepath.StartsWith(ExperimentHandle.ExperimentSetFilepath, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Joins the archive path and the entry name when both exist. For example, C:\exp\set.zip
        /// and f.for become C:\exp\set.zip\f.for. When only a provisional name exists, that name
        /// alone is returned. Otherwise the result is Filepath, which may be null.
        /// </summary>
        public string FullFilepath
        {
            get
            {
                string result = Filepath;
                if (!string.IsNullOrEmpty(result) && !string.IsNullOrEmpty(ZipFullname))
                {
                    result = Path.Combine(result, ZipFullname);
                }
                else if (!string.IsNullOrEmpty(ZipFullname))
                {
                    result = ZipFullname;
                }
                return result;
            }
        }

        /// <summary>
        /// True only while a provisional name stands in for a real archive entry.
        /// </summary>
        public bool IsProvisionalZipFile
        {
            get { return !String.IsNullOrEmpty(_zipFullnameProvisional); }
        }

        /// <summary>
        /// Does nothing when StringHelper.CompareString reports the names as equal; otherwise it
        /// stores the name and raises Renamed so listeners can read the new ZipFullname.
        /// </summary>
        public void SetProvisionalZipFullname(string zipFullname)
        {
            if (StringHelper.CompareString(_zipFullnameProvisional, zipFullname))
                return;

            _zipFullnameProvisional = zipFullname;
            RaiseRenamedEvent();
        }

        /// <summary>
        /// Precedence is the bound entry's Fullname, then the provisional name, then null.
        /// </summary>
        public string ZipFullname
        {
            get
            {
                if (ZipContentFile != null)
                {
                    return ZipContentFile.Fullname;
                }
                if (!String.IsNullOrEmpty(_zipFullnameProvisional))
                {
                    return _zipFullnameProvisional;
                }
                return null;
            }
        }

        public ZipContentFile<string> ZipContentFile
        {
            get { return _contentFile; }
        }

        public bool IsMainFormula
        {
            get { return _isMainFormula; }
            // Setting the current value does nothing. Clearing the flag is refused while the
            // manager holds at most one editor. A real change raises MainFormulaChanged and then
            // Renamed.
            set
            {
                if (value == _isMainFormula)
                    return;
                if (!value && (Manager.FormulaEditors.Count <= 1))
                    return;

                _isMainFormula = value;
                RaiseMainFormulaChangedEvent();
                RaiseRenamedEvent();
            }
        }

        public string EncryptedPassword
        {
            get { return _EncryptedPassword; }
            // Raises EncryptedPasswordChanged only when StringHelper.CompareString reports a
            // different value. A non-empty value makes GetAttachement store the formula text
            // encrypted.
            set
            {
                if (StringHelper.CompareString(value, _EncryptedPassword))
                    return;

                _EncryptedPassword = value;
                RaiseEncryptedPasswordChangedEvent();
            }
        }

        /// <summary>
        /// Has no setter; only LoadFormula assigns the field, and saving writes it back unchanged.
        /// </summary>
        public string EncryptedDeveloperPassword
        {
            get { return _EncryptedDeveloperPassword; }
        }

        public Version RuntimeVersion
        {
            get { return _runtimeVersion; }
            // An equal non-null version is ignored. A null value is not filtered, so it is stored
            // and the change event is raised.
            set
            {
                if (value != null && value.Equals(_runtimeVersion))
                    return;

                _runtimeVersion = value;
                RaiseRuntimeVersionChangedEvent();
            }
        }

        #endregion

        #region Events

        public event EventHandler<FilepathChangedEventArgs> FilepathChanged;
        public event EventHandler<MainFormulaChangedEventArgs> MainFormulaChanged;
        public event EventHandler<EncryptedPasswordChangedEventArgs> EncryptedPasswordChanged;
        public event EventHandler<ActiveFormulaEditorEvent> OpenNewEditor;
        public event EventHandler<FormelEditorEventArgs> CloseEditor;
        public event EventHandler<RenamedEventArgs> Renamed;
        public event EventHandler RuntimeVersionChanged;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Reparses at once through CheckSyntaxErrors instead of waiting for the delay timer.
        /// </summary>
        void Instance_ApplicationVersionTypeChanged(object sender, ApplicationEventArgs e)
        {
            CheckSyntaxErrors(Editor);
        }

        void ExperimentHandle_SettingsChanged(object sender, ExperimentSetEventArgs eventArgs)
        {
        }

        /// <summary>
        /// A new parent can change how listeners present this editor, so Renamed is raised.
        /// </summary>
        private void SingleFormelEditor_ParentChanged(object sender, EventArgs e)
        {
            RaiseRenamedEvent();
        }

        /// <summary>
        /// Errors are filed under a null formula id for the main formula and under the FormulaId
        /// otherwise, so this editor is reparsed when its own main status changes, which moves its
        /// errors to the right key.
        /// </summary>
        private void Manager_MainFormulaChanged(object sender, MainFormulaChangedEventArgs e)
        {
            if ((e.Editor != null) && e.Editor.Equals(this))
            {
                CheckSyntaxErrors(Editor);
            }
        }

        protected void RaiseFilepathChangedEvent()
        {
            // Copying the delegate to a local means an unsubscribe on another thread between the
            // null test and the call cannot cause a null invocation.
            var evt = FilepathChanged;
            if (evt != null)
            {
                evt.Invoke(this, new FilepathChangedEventArgs(this, Filepath));
            }
        }

        protected void RaiseMainFormulaChangedEvent()
        {
            var evt = MainFormulaChanged;
            if (evt != null)
            {
                evt.Invoke(this, new MainFormulaChangedEventArgs(this, IsMainFormula));
            }
        }

        protected void RaiseEncryptedPasswordChangedEvent()
        {
            var evt = EncryptedPasswordChanged;
            if (evt != null)
            {
                evt.Invoke(this, new EncryptedPasswordChangedEventArgs(this, EncryptedPassword));
            }
        }

        protected void RaiseOpenNewEditorEvent(string filepath)
        {
            RaiseOpenNewEditorEvent(filepath, null);
        }

        /// <summary>
        /// The function name travels in FormulaLoadSettings.GoToFunctionName so that the editor
        /// which opens the file can jump to it; the event carries no editor and an empty third
        /// argument.
        /// </summary>
        protected void RaiseOpenNewEditorEvent(string filepath, string functionName)
        {
            var evt = OpenNewEditor;
            if (evt != null)
            {
                FormulaLoadSettings settings = new FormulaLoadSettings();
                settings.GoToFunctionName = functionName;
                evt.Invoke(this, new ActiveFormulaEditorEvent(null, filepath, "", settings));
            }
        }

        #region ZipfileEvents

        /// <summary>
        /// Only the handlers are detached. _contentFile keeps the disposed entry, so SaveAs can
        /// later detect IsDisposed and reopen the archive.
        /// </summary>
        private void _contentFile_Disposed(object sender, EventArgs e)
        {
            RemoveEvents(_contentFile);
        }

        /// <summary>
        /// The removed entry is unbound without loading anything, which also raises Renamed.
        /// CloseEditor then asks the owner to close this editor, and _contentRemoved blocks any
        /// further SaveAs.
        /// </summary>
        private void _contentFile_Removed(object sender, ZipContentArgs e)
        {
            _contentRemoved = true;
            SetZipContent(null, true);
            RaiseCloseEditorEvent();
        }

        protected void RaiseCloseEditorEvent()
        {
            var evt = CloseEditor;
            if (evt != null)
            {
                evt.Invoke(this, new FormelEditorEventArgs(this));
            }
        }

        /// <summary>
        /// A renamed archive entry changes ZipFullname and FullFilepath, so listeners are told
        /// through Renamed.
        /// </summary>
        private void _contentFile_NameChanged(object sender, ZipContentNameArgs e)
        {
            RaiseRenamedEvent(new RenamedEventArgs(this));
        }

        protected void RaiseRenamedEvent()
        {
            RaiseRenamedEvent(new RenamedEventArgs(this));
        }

        protected void RaiseRenamedEvent(RenamedEventArgs args)
        {
            var evt = Renamed;
            if (evt != null)
            {
                evt.Invoke(this, args);
            }
        }

        #endregion

        protected void RaiseRuntimeVersionChangedEvent()
        {
            var evt = RuntimeVersionChanged;
            if (evt != null)
            {
                evt.Invoke(this, EventArgs.Empty);
            }
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Stopping first makes the timer one-shot, so a parse happens only once per burst of
            // UpdateSyntax calls.
            DelayTimer.Stop();
            CheckSyntaxErrors(Editor);
        }

        #endregion

        #region Windows Castrated

        #region Dispose

        /// <summary>
        /// Teardown order matters. Handlers are detached, the main-formula flag is handed on, and
        /// the timer is stopped and cleared before the manager drops this editor and the editor
        /// events are removed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseCompletionWindow();
                #region Dispose-Events
                ApplicationVersion.Instance.ApplicationVersionTypeChanged -= Instance_ApplicationVersionTypeChanged;
                ParentChanged -= SingleFormelEditor_ParentChanged;
                #endregion
                // This editor still appears in FormulaEditors at this point, so the loop skips it
                // and sets IsMainFormula on each other editor.
                if (IsMainFormula && Manager.FormulaEditors.Count > 0)
                {
                    foreach (SingleFormelEditor editor in Manager.FormulaEditors)
                    {
                        if (!editor.Equals(this))
                        {
                            editor.IsMainFormula = true;
                        }
                    }
                }

                DelayTimer.Stop();
                DelayTimer.Tick -= TimerTick;
                // With DelayTimer null, UpdateSyntax and StopUpdatingSyntax become no-ops for
                // document events that arrive late.
                DelayTimer = null;
                _highlightWorker.DoWork -= _highlightWorker_DoWork;
                _highlightWorker.RunWorkerCompleted -= _highlightWorker_RunWorkerCompleted;
                Manager.MainFormulaChanged -= Manager_MainFormulaChanged;
                Manager.RemoveFormelEditor(this);
                Manager = null;
                ExperimentHandle.SettingsChanged -= ExperimentHandle_SettingsChanged;
                // Removes every handler that CreateTextEditor attached, including those on the
                // debug margin.
                DisposeTextEditor(Editor);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #endregion

        #region Public Functions

        #region ZipContentFile

        public void SetActive()
        {
            Editor.Focus();
            // The shared search target follows the manager's active editor, which may be a
            // different editor or null, not necessarily this one.
            TextEditorUtils.ActiveSearchEditor = Manager?.ActiveEditor?.Editor ?? null;
            // Queues a delayed reparse so errors and folding are refreshed for the editor that was
            // just activated.
            UpdateSyntax();
        }

        /// <summary>
        /// Switches the archive entry this editor is bound to. Event handlers move from the old
        /// entry to the new one. With loadingFormula the entry's content is deserialized and loaded
        /// into the editor. A load error is shown and the previous entry is bound again.
        /// </summary>
        private void SetZipContent(ZipContentFile<string> value, bool loadingFormula)
        {
            // Binding the same entry again is a full no-op, with no reload and no Renamed event. A
            // null value passes this test and unbinds.
            if ((_contentFile != null) && _contentFile.Equals(value))
                return;

            // Kept so that the previous binding and its handlers can be restored if loading the
            // new entry throws.
            ZipContentFile<string> previousContentFile = _contentFile;
            RemoveEvents(_contentFile);
            _contentFile = value;
            AddEvents(_contentFile);

            if (loadingFormula )
            {
                try
                {
                    if (_contentFile != null)
                    {
                        // When the content does not deserialize to an attachment, the method
                        // returns early; the new entry stays bound and Renamed is not raised.
                        FormulaAttachement attachement = _contentFile.Content.DeserializeObject<FormulaAttachement>();
                        if (null == attachement)
                            return;
                        string fullFilepath = "";
                        if (value != null)
                        {
                            // The full path joins archive and entry, for example C:\exp\set.zip
                            // and f.for give C:\exp\set.zip\f.for, and is passed on to
                            // ProcessFormulaAttachement.
                            fullFilepath = System.IO.Path.Combine(value.ArchiveFilepath, value.Fullname);
                        }
                        attachement = FormulaUtils.ProcessFormulaAttachement(fullFilepath, attachement, Manager.TraceMath);
                        LoadFormula(attachement, Editor);
                        RaiseFilepathChangedEvent();
                        // The provisional name is cleared only after a successful load, because
                        // ZipFullname now comes from the bound entry.
                        _zipFullnameProvisional = null;
                    }
                }
                catch (Exception ex)
                {
                    // Rolls back to the previous entry with its handlers and shows the error
                    // message. The editor text keeps whatever LoadFormula managed to apply before
                    // the exception.
                    RemoveEvents(_contentFile);
                    _contentFile = previousContentFile;
                    AddEvents(_contentFile);
                    MsgBox.Show(ex.Message, "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }

            RaiseRenamedEvent();
        }

        /// <summary>
        /// Subscribes to name, removal and dispose notifications of the entry currently held in
        /// _contentFile; nothing happens when it is null.
        /// </summary>
        private void AddEvents(ZipContentFile<string> contentFile)
        {
            if (_contentFile != null)
            {
                _contentFile.NameChanged += _contentFile_NameChanged;
                _contentFile.Removed += _contentFile_Removed;
                _contentFile.Disposed += _contentFile_Disposed;
            }
        }

        /// <summary>
        /// Detaches the three notification handlers. A null entry is ignored.
        /// </summary>
        private void RemoveEvents(ZipContentFile<string> contentFile)
        {
            if (contentFile != null)
            {
                contentFile.NameChanged -= _contentFile_NameChanged;
                contentFile.Removed -= _contentFile_Removed;
                _contentFile.Disposed -= _contentFile_Disposed;
            }
        }

        #endregion

        /// <summary>
        /// Picks the save target in three ways. With an entry name and an archive path, the
        /// experiment set is opened from Filepath, written to and disposed. With only an entry name
        /// and no path, the formula goes into the current ExperimentHandle set. Without an entry
        /// name, the XML file at Filepath is written.
        /// </summary>
        public void Save()
        {
            if (!string.IsNullOrEmpty(ZipFullname))
            {
                if (!string.IsNullOrEmpty(Filepath))
                {
                    using (ExperimentSet experimentSet = ExperimentSet.OpenExperimentSet(Filepath))
                    {
                        SaveAs(experimentSet);
                        
                    }
                }
                else
                {
                    SaveAs(ExperimentHandle.ExperimentSet);
                    return;
                }
            }
            else
            {
                SaveFileXml();
            }
        }

        public void SaveAs(ExperimentSet set)
        {
            SaveAs(set, false, true);
        }
        /// <summary>
        /// Serializes a snapshot of the current editor state, built with saveAs set to true, as
        /// UTF-8 XML.
        /// </summary>
        public string GetFormulaXml()
        {
            FormulaAttachement attachement = GetAttachement(true);
            return attachement.SerializeObject(Encoding.UTF8);
        }

        /// <summary>
        /// Writes the formula XML into an experiment set. When the target is the archive of the
        /// bound entry, the entry content is overwritten in place. Otherwise the XML is stored in
        /// set.Formulas under the entry's file name and, unless withoutLoading is set, the editor
        /// is rebound to that entry.
        /// </summary>
        public void SaveAs(ExperimentSet set, bool withoutLoading, bool checkExistingFormulas)
        {
            // After the bound entry was removed from its archive there is nothing to save to.
            if (_contentRemoved)
                return;

            // Was the ZipContentFile disposed?
            ExperimentSet experimentSet = null;
            // A disposed entry is rebound from a freshly opened copy of its archive without
            // reloading the text; the finally block disposes that copy.
            if (ZipContentFile != null && ZipContentFile.IsDisposed)
            {
                experimentSet = ExperimentSet.OpenExperimentSet(ZipContentFile.ArchiveFilepath);
                SetZipContent(experimentSet.GetContentFile<string>(ZipContentFile.Fullname), false);
            }

            try
            {
                string fileName;
                if (!string.IsNullOrEmpty(ZipFullname))
                {
                    // Only the last path segment is used as the key, for example sub/a.for gives
                    // a.for.
                    fileName = Path.GetFileName(ZipFullname);
                }
                else
                {
                    fileName = Path.GetFileName(Filepath);
                }

                string dataAsXml = GetFormulaXml();

                // The comparison is an ordinal, case-sensitive string Equals, so only the same
                // path spelling writes in place. The return still runs the finally block.
                if (ZipContentFile != null && set.Filepath.Equals(ZipContentFile.ArchiveFilepath)) // Save on filepath
                {
                    ZipContentFile.Content = dataAsXml;
                    return;
                }
                // With checkExistingFormulas, an existing key is not overwritten. The formula is
                // added under the name that set.CheckFormulaName returns. Without the check, an
                // existing key is overwritten.
                if (checkExistingFormulas && set.Formulas.ContainsKey(fileName))
                {
                    fileName = set.CheckFormulaName(fileName);
                    set.Formulas.Add(fileName, dataAsXml);
                }
                else if (set.Formulas.ContainsKey(fileName))
                {
                    set.Formulas[fileName] = dataAsXml;
                }
                else
                {
                    set.Formulas.Add(fileName, dataAsXml);
                }
                if (!withoutLoading)
                {
                    // Reloading from the set binds this editor to the entry just written, which
                    // also updates ZipFullname and raises Renamed.
                    LoadFormula(set.GetContentFile<string>(fileName));
                }
            }
            finally
            {
                experimentSet?.Dispose();
            }
        }

        /// <summary>
        /// The set is disposed when the using block ends. SaveAs later checks the bound entry's
        /// IsDisposed flag and reopens the archive when needed.
        /// </summary>
        public void LoadFormula(string filepath, string zipFullname)
        {
            using (ExperimentSet experimentSet = ExperimentSet.OpenExperimentSet(filepath))
            {
                LoadFormula(experimentSet.GetContentFile<string>(zipFullname));
            }
        }

        public void LoadFormula(ZipContentFile<string> contentFile)
        {
            // A null entry leaves the current binding and text unchanged.
            if (contentFile == null)
                return;

            SetZipContent(contentFile, true);
        }

        public void LoadFormula(ZipContentFile<string> contentFile, bool isMainFormula)
        {
            if (contentFile == null)
                return;

            SetZipContent(contentFile, true);
            // The flag is applied even if SetZipContent rolled back after a load error.
            IsMainFormula = isMainFormula;
        }

        /// <summary>
        /// Any exception, such as a missing scheme file, yields null, and the editor then shows no
        /// syntax colouring.
        /// </summary>
        public static IHighlightingDefinition GetHighlightingDefinition()
        {
            IHighlightingDefinition result = null;
            try
            {
                string executionDir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                string filepath = Path.Combine(executionDir, SchemeFile);
                System.Xml.XmlReader reader = System.Xml.XmlReader.Create(filepath);
                HighlightingManager instance = HighlightingManager.Instance;
                result = ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(reader, instance);
                reader.Close();
            }
            catch (Exception)
            {
                return result;
            }
            return result;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Builds the WPF editor. It sets options, hooks every text, key, mouse, caret, scroll and
        /// document event, creates the highlight renderers, the debug margin, the indentation
        /// strategy, the image element generator and the folding manager, and finally hosts the
        /// editor in elementHost1.
        /// </summary>
        private TextEditor CreateTextEditor()
        {
            TextEditor textEditor = new TextEditor();
            {
                // Editor is assigned before anything else, so code that reads Editor during setup
                // already sees this instance.
                Editor = textEditor;
                textEditor.ShowLineNumbers = true;
                try
                {
                    textEditor.SyntaxHighlighting = GetHighlightingDefinition();
                }
                catch (Exception)
                {
                }
                // Needs Manager, which is why the constructor sets it before calling this method.
                textEditor.FontSize = Manager.FontSize;
                textEditor.FontFamily = new FontFamily("Consolas");
                textEditor.WordWrap = false;
                textEditor.TextArea.TextEntering += TextArea_TextEntering;
                textEditor.TextArea.TextEntered += TextArea_TextEntered;
                textEditor.TextArea.KeyDown += TextArea_KeyDown;
                textEditor.TextArea.PreviewKeyDown += TextArea_PreviewKeyDown;
                textEditor.TextArea.SelectionChanged += TextArea_SelectionChanged;
                textEditor.PreviewMouseRightButtonDown += tbFormulaField_PreviewMouseRightButtonDown;
                textEditor.TextArea.MouseMove += TextArea_MouseMove;
                textEditor.TextArea.Caret.PositionChanged += Caret_PositionChanged;
                textEditor.LostFocus += tbFormulaField_LostFocus;
                textEditor.Document.UpdateFinished += Document_UpdateFinished;
                textEditor.Document.UpdateStarted += Document_UpdateStarted;
                textEditor.TextArea.TextView.ScrollOffsetChanged += TextView_ScrollOffsetChanged;
                textEditor.Document.TextChanged += Document_TextChanged;
                textEditor.MouseHover += tbFormulaField_MouseHover;
                textEditor.MouseHoverStopped += tbFormulaField_MouseHoverStopped;
                textEditor.MouseLeave += TbFormulaField_MouseLeave;
                textEditor.Options.ConvertTabsToSpaces = true;
                textEditor.Options.IndentationSize = Manager.IndentSize;
                textEditor.Options.HighlightCurrentLine = true;

                // The renderers are created against the TextView and not kept in fields. Later
                // code retrieves them through TextEditorUtils, for example GetErrorRenderer,
                // GetParenthesesRenderer, and GetExpressionHighlighter with the name
                // SelectionWordRenderer.
                ErrorHighlightRenderer errorRenderer = new ErrorHighlightRenderer(textEditor.TextArea.TextView);
                var attchedDataRenderer = new AttachedDataHighlightRenderer(textEditor.TextArea.TextView);
                var selectionRenderer = new ExpressionHighlighter("SelectionWordRenderer", textEditor.TextArea.TextView, Color.FromArgb(255, 255, 127, 39));
                var searchRenderer = new ExpressionHighlighter("SearchWordRenderer", textEditor.TextArea.TextView, Color.FromArgb(255, 0, 2, 85));
                var parenthesesRenderer = new ParenthesesHighlightRenderer(textEditor.TextArea.TextView);

                try
                {
                    // The margin is inserted at index zero so it is the leftmost margin. If
                    // creating it fails, the editor has no margin; GetDebugMargin then returns
                    // null and the breakpoint code returns early.
                    DebugMargin debugMargin = new DebugMargin(this);
                    textEditor.TextArea.LeftMargins.Insert(0, debugMargin);
                    debugMargin.MouseLeftButtonUp += DebugMargin_MouseLeftButtonUp;
                    debugMargin.BreakpointChanged += DebugMargin_BreakpointChanged;
                }
                catch (Exception)
                {

                }

                _formulaIndentationStrategy = new FormulaIndentationStrategy(Manager);
                textEditor.TextArea.IndentationStrategy = _formulaIndentationStrategy;

                // Clearing first leaves the image element generator as the only generator in the
                // view.
                textEditor.TextArea.TextView.ElementGenerators.Clear();
                textEditor.TextArea.TextView.ElementGenerators.Add(new ImageElementGenerator(textEditor.TextArea.TextView, ExperimentHandle.ExperimentPath));

                // FoldingManager.Install registers the manager as a TextView service;
                // GetFoldingManager and FoldingInfoList look it up there again.
                FoldingManager foldingManager = FoldingManager.Install(textEditor.TextArea);
                _foldingStrategy = new FoldingFormulaEditor();
                // Places the WPF editor inside the WinForms control; elementHost1 has no child
                // until this point.
                elementHost1.Child = textEditor;
                elementHost1.LostFocus += ElementHost1_LostFocus;
            }
            return textEditor;
        }

        /// <summary>
        /// Undoes the subscriptions made in CreateTextEditor. Margin handlers are removed only from
        /// elements that are DebugMargin instances, and errors while doing so are ignored.
        /// </summary>
        private void DisposeTextEditor(TextEditor editor)
        {
            editor.TextArea.TextEntering -= TextArea_TextEntering; ;
            editor.TextArea.TextEntered -= TextArea_TextEntered;
            editor.TextArea.KeyDown -= TextArea_KeyDown;
            editor.TextArea.PreviewKeyDown -= TextArea_PreviewKeyDown;
            editor.TextArea.SelectionChanged -= TextArea_SelectionChanged;
            editor.PreviewMouseRightButtonDown -= tbFormulaField_PreviewMouseRightButtonDown;
            editor.TextArea.MouseMove -= TextArea_MouseMove;
            editor.TextArea.Caret.PositionChanged -= Caret_PositionChanged;
            editor.LostFocus -= tbFormulaField_LostFocus;
            editor.Document.UpdateFinished -= Document_UpdateFinished;
            editor.Document.UpdateStarted -= Document_UpdateStarted;
            editor.TextArea.TextView.ScrollOffsetChanged -= TextView_ScrollOffsetChanged;
            editor.Document.TextChanged -= Document_TextChanged;
            editor.MouseHover -= tbFormulaField_MouseHover;
            editor.MouseHoverStopped -= tbFormulaField_MouseHoverStopped;
            editor.MouseLeave -= TbFormulaField_MouseLeave;

            try
            {
                foreach (UIElement element in editor.TextArea.LeftMargins)
                {
                    if (element is DebugMargin)
                    {
                        DebugMargin debugMargin = (DebugMargin)element;
                        debugMargin.MouseLeftButtonUp -= DebugMargin_MouseLeftButtonUp;
                        debugMargin.BreakpointChanged -= DebugMargin_BreakpointChanged;
                    }
                }
            }
            catch (Exception)
            {
            }

            elementHost1.LostFocus -= ElementHost1_LostFocus;
        }

        private void TbFormulaField_MouseLeave(object sender, MouseEventArgs e)
        {
            // The shared message tooltip is used for errors and debug values, so it closes
            // whenever the pointer leaves the editor.
            _messageToolTip.IsOpen = false;
        }
        private void TextArea_TextEntering(object sender, TextCompositionEventArgs e)
        {
            if (Editor.IsReadOnly)
                return;

            // Typing an opening parenthesis closes any open completion list before the character
            // is inserted.
            if (e.Text.Length > 0 && (_completionWindow != null))
            {
                if (e.Text[0].Equals('('))
                {
                    _completionWindow.Close();
                }
            }
        }
        /// <summary>
        /// After a character is typed, the insight tooltip is refreshed first. With auto-completion
        /// on, typing a letter or '@' while no list is open opens a prefix-filtered list, but only
        /// when an identifier ends at the caret. For example, typing b after x = a opens the list
        /// filtered by ab. An open list whose filter leaves no items is closed.
        /// </summary>
        private void TextArea_TextEntered(object sender, TextCompositionEventArgs e)
        {
            if (Editor.IsReadOnly)
                return;

            CheckForInsightTooltip(Editor);
            if (Manager.EnableAutoCompletion)
            {
                MatchingDescription identifier = IdentifierBackwardsFromCaret(Editor, 0);
                if (Char.IsLetter(e.Text[0]) || _SpecialCharacters.Contains(e.Text[0]))
                {
                    if (_completionWindow == null)
                    {
                        if (identifier == null)
                            return;

                        ShowCompletionItems(Editor, false, -1);
                        return;
                    }
                }
                if (_completionWindow != null && !_completionWindow.CompletionList.ListBox.HasItems)
                {
                    CloseCompletionWindow();
                }
            }
        }

        public event EventHandler SaveCurrentFile;
        /// <summary>
        /// Ctrl+S uses this event instead of saving directly, and EnableSaveCurrentFile can switch
        /// it off.
        /// </summary>
        protected void RaiseSaveCurrentFileEvent()
        {
            if (EnableSaveCurrentFile)
            {
                var evt = SaveCurrentFile;
                if (evt != null)
                {
                    evt.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Only the left Ctrl key counts as a modifier. Q comments and W uncomments the selected
        /// lines, S raises the save event, F opens search and replace, and E formats. Every key not
        /// marked handled, Tab included, is also forwarded to GlobalKeyDownFormulaEditor.
        /// </summary>
        private void TextArea_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.Q)
            {
                CommentSelectedLines(Editor, false);
                e.Handled = true;
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.W)
            {
                CommentSelectedLines(Editor, true);
                e.Handled = true;
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.S)
            {
                RaiseSaveCurrentFileEvent();
                e.Handled = true;
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.F)
            {
                TextEditorUtils.OpenSearchReplaceDialog(Editor);
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                // Tab is not marked handled here, so it also reaches the global key handler.
                IndentSelectedLines(Editor, false);
            }
            else if (Keyboard.IsKeyDown(Key.LeftShift) && e.Key == Key.Tab)
            {
                IndentSelectedLines(Editor, true);
            }
            else if (Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.E)
            {
                FormatCode(Editor);
                e.Handled = true;
            }
            if (!e.Handled)
            {
                RaiseGlobalKeyDownFormulaEditorEvent(e);
            }
        }

        /// <summary>
        /// Runs before AvalonEdit handles the key. Ctrl+Space opens the list of all functions, and
        /// an open list is closed when the text before the caret no longer forms a successful
        /// identifier match.
        /// </summary>
        private void TextArea_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Manager.EnableAutoCompletion)
            {
                MatchingDescription identifier = IdentifierBackwardsFromCaret(Editor, 0);
                if (Keyboard.IsKeyDown(Key.LeftCtrl) && e.Key == Key.Space)
                {
                    ShowCompletionItems(Editor, true, 0);
                    e.Handled = true;
                }
                else if (identifier != null && !identifier.Success && (_completionWindow != null))
                {
                    CloseCompletionWindow();
                }
            }
            // In the preview phase, Enter has not inserted the line break yet. When the caret is
            // at the end of its line and auto-formatting is on, that line is formatted before it
            // is split.
            if (e.Key == Key.Return && _manager.EnableAutoCodeFormatting)
            {
                var editor = Editor;
                int offset = editor.CaretOffset;
                DocumentLine line = editor.Document.GetLineByOffset(offset);
                if (offset >= line.EndOffset)
                {
                    FormatCode(editor, line.Offset, line.EndOffset);
                }
            }
        }

        private void TextArea_SelectionChanged(object sender, EventArgs e)
        {
            UpdateHighlightSelection(Editor);
        }

        /// <summary>
        /// Chooses one menu by priority, from state that the last mouse move recorded: a string or
        /// filename, then an image, then a file command, then a boolean literal. If none applies,
        /// the general text menu is shown with its entries enabled to match the current selection,
        /// the clipboard and the undo stack.
        /// </summary>
        private void tbFormulaField_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!String.IsNullOrEmpty(_mouseStringIdentifier))
            {
                System.Windows.Point clickPoint = e.GetPosition(Editor);
                clickPoint = Editor.PointToScreen(clickPoint);

                contextMenuString.Show((int)clickPoint.X, (int)clickPoint.Y);
            }
            else if (_MouseOverImage)
            {
                System.Windows.Point clickPoint = e.GetPosition(Editor);
                clickPoint = Editor.PointToScreen(clickPoint);

                contextMenuImage.Show((int)clickPoint.X, (int)clickPoint.Y);
            }
            else if (_MouseOverFileCommand)
            {
                contextMenuStripFileCommand.Items.Clear();

                // Document lines are indexed from zero, while parser line numbers start at one.
                DocumentLine docLine = Editor.TextArea.Document.Lines[_MethodGroup.RootGroup.LineNr - 1];
                PrepareFileCommandContextMenu(_MethodGroup.RootGroup.ParameterList, docLine.Offset);

                if (contextMenuStripFileCommand.Items.Count > 0)
                {
                    System.Windows.Point clickPoint = e.GetPosition(Editor);
                    clickPoint = Editor.PointToScreen(clickPoint);

                    contextMenuStripFileCommand.Show((int)clickPoint.X, (int)clickPoint.Y);
                }
            }
            else if (_isOverBoolean)
            {
                System.Windows.Point clickPoint = e.GetPosition(Editor);
                clickPoint = Editor.PointToScreen(clickPoint);

                contextBooleanValues.Show((int)clickPoint.X, (int)clickPoint.Y);
            }
            else
            {
                System.Windows.Point clickPoint = e.GetPosition(Editor);
                // Remembered so that the Go To Function entry can work on the clicked position
                // after the menu closes.
                _lastViewPos = Editor.GetPositionFromPoint(clickPoint);

                tsmiUndo.Enabled = Editor.TextArea.Document.UndoStack.CanUndo;
                tsmiRedo.Enabled = Editor.TextArea.Document.UndoStack.CanRedo;
                tsmiCopy.Enabled = !string.IsNullOrEmpty(Editor.SelectedText);
                tsmiPaste.Enabled = System.Windows.Forms.Clipboard.ContainsText();
                tsmiCut.Enabled = !string.IsNullOrEmpty(Editor.SelectedText);
                DocumentLine line = Editor.Document.GetLineByOffset(Editor.SelectionStart);
                bool commentLines = false;
                bool removeComment = false;
                if (line != null)
                {
                    string text = Editor.Document.GetText(line);
                    // Only the first selected line decides, and only a ';' in its very first
                    // column counts as commented; leading spaces make it count as uncommented.
                    commentLines = !text.StartsWith(_CommentCharacter);
                    removeComment = !commentLines;
                }
                tsmiComment.Enabled = commentLines;
                tsmiRemoveComment.Enabled = removeComment;
                tsmiRename.Enabled = !string.IsNullOrEmpty(Editor.SelectedText);
                attachDataToolStripMenuItem.Enabled = CanSetAttachedFile;
                removeAttachedDataToolStripMenuItem.Enabled = (_CurrentAttachedData != null);
                showDataToolStripMenuItem.Enabled = (_CurrentAttachedData != null);

                tsmiIndentLines.Enabled = Editor != null;
                tsmiUnindentLines.Enabled = Editor != null;
                formatCodeToolStripMenuItem1.Enabled = Editor != null;

                clickPoint = Editor.PointToScreen(clickPoint);

                contextMenuTextField.Show((int)clickPoint.X, (int)clickPoint.Y);
            }
        }

        /// <summary>
        /// Fills the file-command menu with the channel names of a trace file. The first call
        /// parameter is a quoted file name; stripping the first and last character turns "a.tpc5"
        /// into a.tpc5, which is then rooted. One item is added per channel of the first
        /// measurement. Any exception leaves the menu empty, and the caller then does not show it.
        /// </summary>
        private void PrepareFileCommandContextMenu(List<object> ParameterList, int lineOffset)
        {
            try
            {
                if (ParameterList.Count > 1)
                {
                    MergedTokens mt = ParameterList[0] as MergedTokens;
                    if (mt != null)
                    {
                        string fileName = mt.ToString();
                        // Returns for names shorter than two characters, since stripping both
                        // quote characters needs at least two.
                        if (fileName.Length < 1 || fileName.Length - 2 < 0)
                            return;

                        fileName = fileName.Substring(1, fileName.Length - 2);
                        fileName = FormulaUtils.RootFilePath(fileName);

                        StringBuilder sb = new StringBuilder();
                        using (Tpc5FileReadHandle tpc5File = Tpc5FileManager.OpenFileForRead(fileName, false))
                        {
                            if (tpc5File.IsOpen)
                            {
                                foreach (Solrilor.HdfFiles.FileStructure.IChannel chn in (tpc5File.Tpc5File.Measurements[0].Channels))
                                {
                                    // The lambda captures ParameterList and lineOffset from the
                                    // time the menu was built, so the edit targets the call that
                                    // was hovered then.
                                    contextMenuStripFileCommand.Items.Add(chn.Name, null, (sender, e) =>
                                    {
                                        // The clicked item's index in the menu equals the
                                        // channel's position in the measurement, because the items
                                        // are added in channel order.
                                        int index = -1;
                                        var item = sender as System.Windows.Forms.ToolStripItem;
                                        for (int i = 0; i < contextMenuStripFileCommand.Items.Count; i++)
                                        {
                                            var toolStripItem = contextMenuStripFileCommand.Items[i];
                                            if (toolStripItem.Equals(item))
                                            {
                                                index = i;
                                                break;
                                            }
                                        }

                                        if (index != -1)
                                        {
                                            object obj = ParameterList[1];
                                            MergedTokens mt2 = obj as MergedTokens;
                                            InsightWindowParser.TokenGroupIdentification id2 = obj as InsightWindowParser.TokenGroupIdentification;
                                            int tokenStart;
                                            int tokenEnd;
                                            string text;
                                            if (mt2 != null)
                                            {
                                                tokenStart = mt2.TokenStart;
                                                tokenEnd = mt2.TokenEnd;
                                                text = mt2.ToString();
                                            }
                                            else
                                            {
                                                tokenStart = id2.TokenStart;
                                                tokenEnd = id2.TokenEnd;
                                                text = id2.Text;
                                            }
                                            // Token positions are relative to the line, so
                                            // lineOffset converts them to document offsets. The
                                            // second parameter is replaced by the channel index,
                                            // for example choosing the third channel writes 2.
                                            Editor.Select(lineOffset + tokenStart, tokenEnd - tokenStart);
                                            Editor.SelectedText = index.ToString();
                                        }
                                    });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void tbFormulaField_MouseHover(object sender, MouseEventArgs e)
        {

        }

        private void tbFormulaField_MouseHoverStopped(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Finds the first cached syntax error whose span lies on the hovered line and contains the
        /// pointer column, end column included. Errors that span several lines never match. A hit
        /// shows its text in the message tooltip and marks the event handled; otherwise the tooltip
        /// is closed.
        /// </summary>
        private void CheckErrors(TextEditor editor, MouseEventArgs e)
        {
            TextViewPosition? viewPos;

            viewPos = editor.GetPositionFromPoint(e.GetPosition(editor));
            Parser.ESyntaxError error = null;
            if (viewPos != null)
            {
                foreach (Parser.ESyntaxError err in _cachedSyntaxResults.ErrorStack)
                {
                    TextLocation start = editor.TextArea.TextView.Document.GetLocation(err.ErrPos);
                    TextLocation stop = editor.TextArea.TextView.Document.GetLocation(err.ErrPos + err.ErrLen);

                    if (viewPos.Value.Line == start.Line && viewPos.Value.Line == stop.Line
                        && viewPos.Value.Column >= start.Column && viewPos.Value.Column <= stop.Column)
                    {
                        error = err;
                        break;
                    }
                }
            }

            if (error != null)
            {
                ShowToolTipOnTextView(editor, error.ErrText, error.ErrPos);
                e.Handled = true;
            }
            else
            {
                _messageToolTip.IsOpen = false;
            }
        }

        /// <summary>
        /// Order matters. Debug-variable values are shown only while a debug session is
        /// calculating. Hover insight for calls appears only when the editor has no keyboard focus,
        /// since typing drives insight otherwise. Error tooltips run only when nothing earlier
        /// handled the event. After that, the string, image, file-command and attachment state is
        /// always refreshed for the next right click.
        /// </summary>
        private void TextArea_MouseMove(object sender, MouseEventArgs e)
        {
            if (_completionWindow == null)
            {
                bool checkToolTipDebugVariable = true;
                bool checkInsightTooltip = true;
                var sessionManager = Manager.SessionManager;
                var currentContext = sessionManager.CurrentContext;
                if (sessionManager.Session != null && currentContext != null && sessionManager.Session.IsCalculating && sessionManager.Session.IsDebug)
                {
                    CheckForDebugVariable(Editor, currentContext, e);
                    checkToolTipDebugVariable = !e.Handled;
                }
                if (!e.Handled && !Editor.IsKeyboardFocused)
                {
                    CheckForInsightTooltip(Editor, e);
                    checkInsightTooltip = !e.Handled;
                }

                if ((_cachedSyntaxResults == null) && checkToolTipDebugVariable)
                {
                    _messageToolTip.IsOpen = false;
                }
                // Right after the completion window closed, this one move does not close the
                // insight tooltip, which the insertion may just have opened.
                if (checkInsightTooltip && !_completionWindowJustClosed)
                {
                    CloseWpfInsightToolTip();
                }
                _completionWindowJustClosed = false;
            }

            // Without a parse result there are no nodes to test against, so the hover state is
            // left unchanged.
            if (_cachedSyntaxResults == null)
                return;

            try
            {
                if (!e.Handled)
                {
                    CheckErrors(Editor, e);
                }
                CheckForIdentifier(Editor, e);
                CheckForImage(Editor, e);
                CheckForFileCommand(Editor, e);
                CheckForCommentAndAttachedFile(Editor, e);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears only the string and boolean hover state. Image, file-command and attachment flags
        /// are reset by their own checks.
        /// </summary>
        private void SetToDefault()
        {
            _mouseStringIdentifier = null;
            _mouseFilename = null;
            _mouseStringPos = -1;
            _mouseStringLength = -1;
            _isOverBoolean = false;
        }

        /// <summary>
        /// Turns a debug value into a short preview. Doubles use the manager's number format.
        /// Arrays and lists show at most ten elements and then ", ...", so 12 values give ten
        /// values and ", ...". Complex numbers print as 1 - 2j. A waveform shows its sample rate
        /// 1/Dt, so Dt 0.001 gives 1000 Hz, together with T0 and Length. Unknown types and
        /// WaveformFFT give an empty string.
        /// </summary>
        private string RenderContent(object value)
        {
            string result = "";
            if (value is double)
            {
                result = ((double)value).NumberToString(Manager.NumberFormat, Manager.NumberOfDigits, "NoUnit");
            }
            else if (value is string)
            {
                result = value.ToString();
            }
            else if (value is Solrilor.SignalProcessing.VirtualArray.VirtualArray<double>)
            {
                VirtualArray<double> ia = (VirtualArray<double>)value;
                StringBuilder sb = new StringBuilder();
                // Only the count of shown elements is capped. Iteration starts at LowerBound, so
                // arrays that do not start at zero are read from their own first index.
                int itemsCounter = (int)Math.Min(10, ia.Length);
                for (long j = ia.LowerBound; j < ia.LowerBound + itemsCounter; j++)
                {
                    if (j < ia.LowerBound + itemsCounter - 1)
                    {
                        // Array elements use the default ToString formatting, not the manager's
                        // number format.
                        sb.Append(ia[j]);
                        sb.Append(", ");
                    }
                    else
                    {
                        sb.Append(ia[j]);
                        if (itemsCounter < ia.Length)
                        {
                            sb.Append(", ...");
                        }
                    }
                }
                result = sb.ToString();
            }
            else if (value is Solrilor.SignalProcessing.VirtualArray.VirtualArray<Complex>)
            {
                VirtualArray<Complex> ia = (VirtualArray<Complex>)value;
                StringBuilder sb = new StringBuilder();
                int itemsCounter = (int)Math.Min(10, ia.Length);
                for (long j = ia.LowerBound; j < ia.LowerBound + itemsCounter; j++)
                {
                    if (j < ia.LowerBound + itemsCounter - 1)
                    {
                        Complex value2 = ia[j];
                        string txtValue;
                        // A negative imaginary part is printed with a minus sign and its absolute
                        // value, so 3 - 4i appears as 3 - 4j rather than 3 + -4j.
                        if (value2.Imaginary >= 0)
                        {
                            txtValue = $"{value2.Real} + {value2.Imaginary}j";
                        }
                        else
                        {
                            txtValue = $"{value2.Real} - {Math.Abs(value2.Imaginary)}j";
                        }
                        sb.Append(txtValue);
                        sb.Append(", ");
                    }
                    else
                    {
                        Complex value2 = ia[j];
                        string txtValue;
                        if (value2.Imaginary >= 0)
                        {
                            txtValue = $"{value2.Real} + {value2.Imaginary}j";
                        }
                        else
                        {
                            txtValue = $"{value2.Real} - {Math.Abs(value2.Imaginary)}j";
                        }
                        sb.Append(txtValue);
                        if (itemsCounter < ia.Length)
                        {
                            sb.Append(", ...");
                        }
                    }
                }
                result = sb.ToString();

            }
            else if (value is Solrilor.SignalProcessing.VirtualArray.VirtualArray<string>)
            {
                VirtualArray<string> ia = (VirtualArray<string>)value;
                StringBuilder sb = new StringBuilder();
                int itemsCounter = (int)Math.Min(10, ia.Length);
                for (long j = ia.LowerBound; j < ia.LowerBound + itemsCounter; j++)
                {
                    if (j < ia.LowerBound + itemsCounter - 1)
                    {
                        sb.Append(ia[j]);
                        sb.Append(", ");
                    }
                    else
                    {
                        sb.Append(ia[j]);
                        if (itemsCounter < ia.Length)
                        {
                            sb.Append(", ...");
                        }
                    }
                }
                result = sb.ToString();
            }
            else if (value is Solrilor.SignalProcessing.Waveform.Waveform)
            {
                Waveform wf = (Waveform)value;
                // The sample rate is the reciprocal of the sample spacing, so Dt = 0.0001 is shown
                // as 10000 Hz in the manager's format.
                result = $"Fs: {Solrilor.Utils.PhysicalUnit.Hertz.NumberToString(1 / wf.XAxis.Dt, Manager.NumberFormat, Manager.NumberOfDigits, true)} , T0: {wf.XAxis.T0}, Length: {wf.Length}";
            }
            else if (value is Solrilor.SignalProcessing.Waveform.WaveformFFT)
            {
            }
            else if (value is List<object>)
            {
                List<object> oList = (List<object>) value;
                var sb = new StringBuilder();
                int itemsCounter = Math.Min(10, oList.Count);
                for (var j = 0; j < itemsCounter; j++)
                {
                    if (j < itemsCounter - 1)
                    {
                        // List elements are rendered recursively, so nested lists and arrays each
                        // get their own ten-item cap.
                        sb.Append(RenderContent(oList[j]));
                        sb.Append(", ");
                    }
                    else
                    {
                        sb.Append(RenderContent(oList[j]));
                        if (itemsCounter < oList.Count)
                        {
                            sb.Append(", ...");
                        }
                    }
                }
                result = sb.ToString();
            }
            return result;

        }
        /// <summary>
        /// Finds the variable node whose span contains the hovered offset, both ends inclusive, and
        /// resolves its name in the current debug scope. A trace-file value is opened first when
        /// the context uses memory. The tooltip reads name, unit, length and preview, for example x
        /// [V] , Length: 3  { 1, 2, 3 }.
        /// </summary>
        private void CheckForDebugVariable(TextEditor editor, IpContext context, MouseEventArgs e)
        {
            TextViewPosition? viewPos = editor.GetPositionFromPoint(e.GetPosition(editor));
            if (viewPos != null)
            {
                int offset = editor.Document.GetOffset(viewPos.Value.Line, viewPos.Value.Column);
                TIpTreeNode tIpTreeNode = _cachedSyntaxResults.Variables.Find(delegate (TIpTreeNode item) {
                    return (item.NodeStart <= offset && offset <= item.NodeEnd);
                });
                if (tIpTreeNode != null)
                {
                    IScope<IpValue> debugScope = context.CurrentDebugScope;
                    if (debugScope != null)
                    {
                        IpValue value = debugScope.ResolveSymbol(tIpTreeNode.Name);
                        if (value != null)
                        {
                            object o = value.Value;
                            if (context.UseMemory && value.IsTraceFile)
                            {
                                o = context.OpenFile(value.StringValue, 0, 0, 0, -1);
                            }

                            string result = RenderContent(o);
                            StringBuilder sb = new StringBuilder();
                            sb.Append(value.Name);
                            if (!string.IsNullOrEmpty(value.Unit))
                            {
                                sb.Append(" [" + value.Unit+"] ");
                            }
                            if (value.IsArray || value.IsList || value.IsDictionary)
                            {
                                sb.Append($", Length: {value.Length} ");
                            }
                            sb.Append(" { " + result + " }");
                            ShowToolTipOnTextView(editor, sb.ToString(), tIpTreeNode);
                            e.Handled = true;
                        }
                    }
                }
            }
            // Any miss along the way, such as no node, no scope or no value, closes the tooltip.
            if (!e.Handled)
            {
                _messageToolTip.IsOpen = false;
            }
        }

        private void ShowToolTipOnTextView(TextEditor editor, string text, TIpTreeNode node)
        {
            int offset = node.NodeStart;
            ShowToolTipOnTextView(editor, text, offset);
        }

        /// <summary>
        /// Places the tooltip relative to the TextView, below the line that holds the offset and 2
        /// pixels lower. The scroll offset is subtracted because GetVisualPosition returns
        /// document-space coordinates.
        /// </summary>
        private void ShowToolTipOnTextView(TextEditor editor, string text, int offset)
        {
            _messageToolTip.PlacementTarget = editor.TextArea.TextView;
            _messageToolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
            TextBlock tb = new TextBlock();
            tb.Inlines.Add(text);
            _messageToolTip.Content = tb;

            TextViewPosition aPos = new TextViewPosition(editor.Document.GetLocation(offset));

            System.Windows.Rect caretRect = editor.TextArea.Caret.CalculateCaretRectangle();

            System.Windows.Point position = editor.TextArea.TextView.GetVisualPosition(aPos, VisualYPosition.LineBottom);

            _messageToolTip.PlacementRectangle = new System.Windows.Rect();
            _messageToolTip.HorizontalOffset = position.X - editor.TextArea.TextView.ScrollOffset.X;
            _messageToolTip.VerticalOffset = position.Y + 2 - editor.TextArea.TextView.ScrollOffset.Y;
            _messageToolTip.IsOpen = true;
        }

        /// <summary>
        /// Looks for a hovered string literal first and records its span, text and resolved file
        /// name for the string menu. If none is found, it looks for a true or false call node and
        /// sets _isOverBoolean. If neither is found, or the pointer is outside the text, the hover
        /// state is reset.
        /// </summary>
        private void CheckForIdentifier(TextEditor editor, MouseEventArgs e)
        {
            if ((editor == null) || (_cachedSyntaxResults == null))
                return;

            var viewPos = editor.GetPositionFromPoint(e.GetPosition(editor));
            System.Windows.Point? position = null;
            if (viewPos != null)
            {
                foreach (TIpIdentifierTreeNode item in _cachedSyntaxResults.StringList)
                {
                    if (IsMouseOverNode(editor, viewPos.Value, item, out TextViewPosition tmpPos))
                    {
                        position = editor.TextArea.TextView.GetVisualPosition(tmpPos, VisualYPosition.LineBottom) 
                            - editor.TextArea.TextView.ScrollOffset;
                        _mouseStringPos = item.NodeStart;
                        _mouseStringLength = item.NodeLength;
                        _mouseStringIdentifier = item.Identifier;
                        _mouseFilename = CheckForFilename(_mouseStringIdentifier);
                        break;
                    }
                }

                if (!position.HasValue)
                {
                    List<TIpFuncTreeNode> nodes = _cachedSyntaxResults.FuncList.FindAll(delegate (TIpFuncTreeNode item)
                    {
                        // Boolean literals appear among the parsed function calls, so they are
                        // picked out by name, ignoring case.
                        return (item.Name.ToLower().Equals("true") || item.Name.ToLower().Equals("false"));
                    });
                    foreach (TIpFuncTreeNode item in nodes)
                    {
                        if (IsMouseOverNode(editor, viewPos.Value, item, out TextViewPosition tmpPos))
                        {
                            position = editor.TextArea.TextView.GetVisualPosition(tmpPos, VisualYPosition.LineBottom)
                                - editor.TextArea.TextView.ScrollOffset;
                            _mouseStringPos = item.NodeStart;
                            _mouseStringLength = item.NodeLength;
                            _isOverBoolean = true;
                            break;
                        }
                    }
                }

                if (!position.HasValue)
                {
                    SetToDefault();
                    return;
                }
            }
            else
            {
                SetToDefault();
            }
        }

        /// <summary>
        /// A node counts as hovered only when it starts and ends on the pointer's line and the
        /// column lies between its start and end columns, both inclusive. The out value is the
        /// node's start, which callers use to place the tooltip.
        /// </summary>
        private bool IsMouseOverNode(TextEditor editor, TextViewPosition viewPos, TIpTreeNode node, out TextViewPosition position)
        {
            TextLocation start = editor.TextArea.TextView.Document.GetLocation(node.NodeStart);
            TextLocation stop = editor.TextArea.TextView.Document.GetLocation(node.NodeStart + node.NodeLength);

            if (viewPos.Line == start.Line && viewPos.Line == stop.Line && (viewPos.Column >= start.Column) && (viewPos.Column <= stop.Column))
            {
                position = new TextViewPosition(start.Line, start.Column);
                return true;
            }
            else
            {
                position = new TextViewPosition();
                return false;
            }
        }

        /// <summary>
        /// Resolves a file name from a formula string. Without an extension, .tpc5 is added. After
        /// environment translation, a relative trace or page file goes under the data folder of the
        /// experiment path, for example meas1 becomes &lt;ExperimentPath&gt;\data\meas1.tpc5, while
        /// a relative pic.png becomes &lt;ExperimentPath&gt;\pic.png.
        /// </summary>
        public string CheckForFilename(string filename)
        {
            if (!Path.HasExtension(filename))
            {
                filename = Path.ChangeExtension(filename, ".tpc5");
            }
            filename = EnvironmentPathManager.Instance.Translate(filename);
            if (!Path.IsPathRooted(filename))
            {
                // The prefix test is case-sensitive and not tied to a folder boundary, so a name
                // such as database.tpc5 is not moved under data.
                if (AddDirectoryData(filename) && !filename.StartsWith("data"))
                {
                    filename = Path.Combine("data", filename);
                }
                filename = Path.Combine(ExperimentHandle.ExperimentPath, filename);
            }
            return filename;
        }

        /// <summary>
        /// Extensions are compared exactly, so .TPC5 returns false.
        /// </summary>
        public bool AddDirectoryData(string filename)
        {
            var extension = System.IO.Path.GetExtension(filename);
            switch (extension)
            {
                case ".tpc5":
                    return true;
                case ".tdp":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Scans the inline object elements of the hovered visual line. Columns are one-based, so
        /// the hit range runs from the element's line-relative offset plus one to that offset plus
        /// its length plus one. If nothing is hit, ImageObject keeps the last inline element seen,
        /// but _MouseOverImage stays false.
        /// </summary>
        private void CheckForImage(TextEditor editor, MouseEventArgs e)
        {
            if (editor == null)
                return;

            var viewPos = editor.GetPositionFromPoint(e.GetPosition(editor));

            _MouseOverImage = false;
            ImageObject = null;
            if (viewPos != null)
            {
                VisualLine visualLine = editor.TextArea.TextView.GetVisualLine(viewPos.Value.Line);

                foreach (VisualLineElement element in visualLine.Elements)
                {
                    if (element is InlineObjectElement)
                    {
                        ImageObject = (InlineObjectElement)element;

                        DocumentLine line = editor.TextArea.TextView.Document.GetLineByOffset(visualLine.StartOffset);
                        int columnPos = visualLine.GetRelativeOffset(element.VisualColumn);
                        int absoluteOffset = columnPos + visualLine.StartOffset;
                        if (viewPos.Value.Line == line.LineNumber)
                        {
                            if ((viewPos.Value.Column >= columnPos + 1) && viewPos.Value.Column <= (columnPos + ImageObject.DocumentLength + 1))
                            {
                                _MouseOverImage = true;
                                // ChangeImage later selects the image text from this document
                                // offset.
                                AbsoluteImageOffset = absoluteOffset;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the hovered line with the method parser and finds the innermost call group around
        /// the pointer column. The file-command flag is set when that group's root function is
        /// named file, ignoring case. When the pointer is outside the text, the previous flag
        /// stays.
        /// </summary>
        private void CheckForFileCommand(TextEditor editor, MouseEventArgs e)
        {
            if (editor == null)
                return;

            var viewPos = editor.GetPositionFromPoint(e.GetPosition(editor));

            if (viewPos != null)
            {
                int lineNr = viewPos.Value.Line;
                int columnPos = viewPos.Value.Column;

                DocumentLine documentLine = this.Editor.TextArea.Document.Lines[lineNr - 1];
                string line = this.Editor.TextArea.Document.GetText(documentLine);

                _MethodParser.LookForMethod = true;
                var result = _MethodParser.ParseAll(line, lineNr);

                int offsetInLine = Editor.CaretOffset - documentLine.Offset;

                _MethodGroup = null;
                foreach (InsightWindowParser.TokenGroupIdentification id in result)
                {
                    _MethodGroup = CheckPositionInsideMethod(id, columnPos);
                    if (_MethodGroup != null)
                        break;
                }

                if ((_MethodGroup != null) && (_MethodGroup.RootGroup != null) && _MethodGroup.RootGroup.FunctionName.ToLower().Equals("file"))
                {
                    _MouseOverFileCommand = true;
                }
                else
                {
                    _MouseOverFileCommand = false;
                }
            }
        }

        /// <summary>
        /// Searches depth first, so a nested call that contains the column wins over its parent.
        /// Next come the plain tokens of this group, then the group's own span. Null means the
        /// column lies outside the group.
        /// </summary>
        private InsightWindowParser.TokenGroupIdentification CheckPositionInsideMethod(InsightWindowParser.TokenGroupIdentification group, int ColumnPos)
        {
            foreach (object o in group.ParameterList)
            {
                MergedTokens mt = o as MergedTokens;
                InsightWindowParser.TokenGroupIdentification id = o as InsightWindowParser.TokenGroupIdentification;

                if (id != null)
                {
                    var resultGroup = CheckPositionInsideMethod(id, ColumnPos);
                    if (resultGroup != null)
                    {
                        return resultGroup;
                    }
                }

                if (mt != null)
                {
                    if (mt.TokenStart <= ColumnPos && ColumnPos <= mt.TokenEnd)
                    {
                        return group;
                    }
                }
            }
            if (group.TokenStart <= ColumnPos && ColumnPos <= group.TokenEnd)
            {
                return group;
            }

            return null;
        }

        /// <summary>
        /// Records the attachment under the pointer for the remove and show menu entries. Attaching
        /// is allowed only when the pointer is at or after the first ';' of its line and text is
        /// selected. For example, on x = 1 ; note the ';' is at index 6, so column 8 qualifies.
        /// </summary>
        private void CheckForCommentAndAttachedFile(TextEditor editor, MouseEventArgs e)
        {
            _CurrentAttachedData = null;
            if (editor == null)
                return;

            var viewPos = editor.GetPositionFromPoint(e.GetPosition(editor));
            if (viewPos != null)
            {
                DocumentLine line = editor.Document.GetLineByNumber(viewPos.Value.Line);
                string text = editor.Document.GetText(line.Offset, line.Length);
                _CurrentAttachedData = LookingForAttachedData(editor, line.Offset + viewPos.Value.Column);

                int index = text.IndexOf(';');
                if (index != -1 && index <= viewPos.Value.Column)
                {
                    CanSetAttachedFile = (editor.SelectionLength > 0);
                    return;
                }
            }
            CanSetAttachedFile = false;
        }

        private AttachedData LookingForAttachedData()
        {
            return LookingForAttachedData(Editor, -1);
        }

        /// <summary>
        /// With a non-negative offset, returns the first segment containing that offset. Otherwise
        /// it tries the selection start and then the last selected character; with start 10 and
        /// length 5 it checks 10 and then 14. With an empty selection the second probe is one
        /// before the start.
        /// </summary>
        private AttachedData LookingForAttachedData(TextEditor editor, int SearchOffset)
        {
            if (editor == null)
                return null;

            int SelectionStart = editor.SelectionStart;
            int SelectionEnd = editor.SelectionStart + editor.SelectionLength - 1;

            if (SearchOffset >= 0)
            {
                var segments = AttachedDataInfos.FindSegmentsContaining(SearchOffset);
                if (segments.Count > 0)
                    return segments[0];

                return null;
            }

            var segmentsSelected = AttachedDataInfos.FindSegmentsContaining(SelectionStart);
            var segmentsSelected2 = AttachedDataInfos.FindSegmentsContaining(SelectionEnd);

            if (segmentsSelected.Count > 0)
                return segmentsSelected[0];

            if (segmentsSelected2.Count > 0)
                return segmentsSelected2[0];

            return null;
        }

        private TextSegmentCollection<AttachedData> AttachedDataInfos
        {
            get { return _attachedDataInfos; }
        }

        /// <summary>
        /// While an insight tooltip is open, moving the caret to another line closes it and forgets
        /// the parsed call, while moving within the line refreshes it. Bracket matching is
        /// recomputed from the whole text on every caret move, and any error is ignored.
        /// </summary>
        private void Caret_PositionChanged(object sender, EventArgs e)
        {
            try
            {
                int lineNr = Editor.TextArea.Caret.Position.Line;
                int caretLineOffset = Editor.TextArea.Caret.Offset;
                int length = Editor.Document.TextLength;

                if (_insightWindowParser.Identification != null)
                {
                    if (_insightWindowParser.Identification.LineNr != lineNr)
                    {
                        CloseWpfInsightToolTip();
                        _insightWindowParser.Identification = null;
                    }
                    else
                    {
                        CheckForInsightTooltip(Editor);
                    }
                }

                string text = this.Editor.Text;
                BracketParser.BracketResult bracketResult = _bracketParser.Parse(text, caretLineOffset);
                var parenthesesRenderer = TextEditorUtils.GetParenthesesRenderer(Editor);
                parenthesesRenderer.SetHighlight(bracketResult);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Both the WPF editor and its WinForms host close the tooltips when they lose focus.
        /// </summary>
        private void tbFormulaField_LostFocus(object sender, RoutedEventArgs e)
        {

            CloseWpfInsightToolTip();
            _messageToolTip.IsOpen = false;
        }

        private void ElementHost1_LostFocus(object sender, EventArgs e)
        {
            CloseWpfInsightToolTip();
            _messageToolTip.IsOpen = false;
        }

        /// <summary>
        /// Together with UpdateFinished this defers parsing during grouped document changes: the
        /// timer is stopped when an update starts and restarted when it ends, so a multi-line edit
        /// is parsed once.
        /// </summary>
        private void Document_UpdateStarted(object sender, EventArgs e)
        {
            StopUpdatingSyntax();
        }

        private void Document_UpdateFinished(object sender, EventArgs e)
        {
            UpdateSyntax();
            // UpdateHighlightSelection skips its work while the document is in an update, so it is
            // repeated here.
            UpdateHighlightSelection(Editor);
        }

        /// <summary>
        /// Selection highlights cover only the visible lines, so they are recomputed on every
        /// scroll. The editor is taken from the view's services rather than from Editor.
        /// </summary>
        void TextView_ScrollOffsetChanged(object sender, EventArgs e)
        {
            var textView = (TextView)sender;
            var textEditor = (TextEditor)textView.Services.GetService(typeof(TextEditor));
            UpdateHighlightSelection(textEditor);
        }

        private void Document_TextChanged(object sender, EventArgs e)
        {
            // Attachment offsets move with edits, so the attachment renderer is refreshed after
            // each text change.
            TextEditorUtils.UpdateAttachedDataRenderer(this.Editor, AttachedDataInfos);
        }

        public event EventHandler<KeyEventArgs> GlobalKeyDownFormulaEditor;
        /// <summary>
        /// Reached only for keys that TextArea_KeyDown did not handle.
        /// </summary>
        private void RaiseGlobalKeyDownFormulaEditorEvent(KeyEventArgs e)
        {
            if (GlobalKeyDownFormulaEditor != null)
            {
                GlobalKeyDownFormulaEditor(this, e);
            }
        }

        /// <summary>
        /// Sets the folding states in the editor
        /// </summary>
        private void UpdateFoldingStates(List<FoldingInfo> info, TextEditor editor)
        {
            // Restores the saved fold state of each current section whose start and end offsets
            // both match a saved entry exactly. Sections whose offsets moved keep their default
            // state.
            FoldingManager foldingManager = (FoldingManager)editor.TextArea.TextView.Services.GetService(typeof(FoldingManager));
            foreach (FoldingSection section in foldingManager.AllFoldings)
            {
                foreach (FoldingInfo item1 in info)
                {
                    if (section.StartOffset == item1.StartOffset && section.EndOffset == item1.EndOffset)
                    {
                        section.IsFolded = item1.IsFolded;
                    }
                }
            }
        }

        /// <summary>
        /// Parses folding blocks synchronously on the calling thread. LoadFormula needs the
        /// sections to exist before it applies the saved fold states.
        /// </summary>
        private void UpdateFoldingManager(TextEditor editor)
        {
            FoldingParser foldingParser = new FoldingParser();
            List<TIpBlockTreeNode> result = foldingParser.Parse(editor.Text);

            UpdateFoldingManager(editor, result);
        }

        /// <summary>
        /// The strategy takes the block nodes and then updates the manager's sections against the
        /// current document.
        /// </summary>
        private void UpdateFoldingManager(TextEditor editor, List<TIpBlockTreeNode> result)
        {
            FoldingManager foldingManager = GetFoldingManager(editor);

            _foldingStrategy.BlockNodes = result;
            _foldingStrategy.UpdateFoldings(foldingManager, editor.Document);
        }

        private FoldingManager GetFoldingManager(TextEditor editor)
        {
            return (FoldingManager)editor.TextArea.TextView.Services.GetService(typeof(FoldingManager));
        }

        /// <summary>
        /// Toggles a breakpoint on the clicked line. An existing breakpoint is removed on any line,
        /// while a new one is set only on a line that is not blank after trimming. The click is
        /// marked handled even when it falls outside the text.
        /// </summary>
        void DebugMargin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var viewPos = Editor.GetPositionFromPoint(e.GetPosition(Editor));

            DebugMargin debugMargin = GetDebugMargin(Editor);

            if (debugMargin == null)
            {
                return;
            }

            if (viewPos != null)
            {
                int lineNr = viewPos.Value.Line;

                if (!CheckLineNr(Editor, lineNr))
                    return;

                DocumentLine documentLine = Editor.TextArea.Document.Lines[lineNr - 1];
                string line = Editor.TextArea.Document.GetText(documentLine.Offset, documentLine.Length);
                line = line.Trim();

                string path = ZipContentFile != null ? Path.Combine(Filepath, ZipContentFile.Fullname) : Filepath;

                // Setting or removing breakpoint
                if (debugMargin.IsBreakpointSet(lineNr))
                {
                    debugMargin.RemoveBreakpoint(viewPos.Value.Line);
                }
                else if (!string.IsNullOrEmpty(line))
                {
                    debugMargin.SetBreakpoint(viewPos.Value.Line);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Any breakpoint change is pushed to all session contexts at once through the session
        /// manager.
        /// </summary>
        void DebugMargin_BreakpointChanged(object sender, EventArgs e)
        {
            Manager.SessionManager.UpdateBreadkpointsInContexts();
        }

        public DebugMargin GetDebugMargin(TextEditor editor)
        {
            if (editor == null)
                return null;

            foreach (UIElement element in editor.TextArea.LeftMargins)
            {
                if (element is DebugMargin)
                {
                    return ((DebugMargin)element);
                }
            }
            return null;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the block on the editor's thread and blocks the caller until it
        /// finishes. The marker moves to lineNr, result and trace views are refreshed when a
        /// calculation is given, and the view scrolls to the marker.
        /// </summary>
        public void UpdateDebugProcess(FormulaCalculation calculation, int lineNr)
        {
            var debugMargin = GetDebugMargin(Editor);
            if (debugMargin == null)
                return;

            Editor.Dispatcher.Invoke(() =>
            {
                debugMargin.SetDebugMarker(lineNr);
                if (calculation != null)
                {
                    Manager.ResultBrowser.UpdateResults(calculation.FormulaId, calculation.TabText, calculation.Context);
                    Manager.TracesControl.UpdateTraces(calculation.FormulaId, calculation.TabText, calculation.Context);
                }
                JumpToDebugMarker();
            });
        }

        /// <summary>
        /// Marker lines outside one to LineCount are ignored instead of scrolled to.
        /// </summary>
        private void JumpToDebugMarker()
        {
            DebugMargin debugMargin = GetDebugMargin(Editor);
            if (debugMargin == null)
                return;

            int lineNr = debugMargin.DebugMarkerLineNr;
            if (!CheckLineNr(Editor, lineNr))
                return;

            Editor.ScrollTo(lineNr, 0);
        }

        private MatchingDescription IdentifierBackwardsFromCaret(TextEditor editor, int ignoreOffset)
        {
            if (editor == null)
                return null;

            int lineNr = editor.TextArea.Caret.Position.Line;
            int lineColumn = editor.TextArea.Caret.Position.Column;
            return IdentifierBackwardsFromPosition(editor, ignoreOffset, lineNr, lineColumn);
        }

        /// <summary>
        /// Returns the identifier that ends exactly at the given column, ignoring the last
        /// ignoreOffset characters. The right-to-left regex anchored at the end finds it. For line
        /// y = sqr with the caret at column 8, the text y = sqr yields sqr at index 4 with length
        /// 3, provided the identifier pattern matches it. Errors such as an out-of-range substring
        /// give null.
        /// </summary>
        private MatchingDescription IdentifierBackwardsFromPosition(TextEditor editor, int ignoreOffset, int lineNr, int lineColumn)
        {
            if (editor == null)
                return null;

            try
            {
                DocumentLine documentLine = editor.TextArea.Document.Lines[lineNr - 1];

                string text = editor.TextArea.Document.GetText(documentLine);
                text = text.Substring(0, lineColumn - 1 - ignoreOffset);

                System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(text,
                    "(" + RegexPatterns.FormelIdentifierPattern + ")$", RegexOptions.RightToLeft);

                if (match.Success)
                {
                    return new MatchingDescription(false, match.Value, match.Index, match.Length);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the whole identifier around a column in two steps. For y = sqrt(x) with the
        /// pointer at column 6, the prefix y = s matches s at index 4. Matching forward from index
        /// 4 then yields sqrt, so the result has index 4 and length 4, provided the identifier
        /// pattern matches.
        /// </summary>
        private MatchingDescription IdentifierAtPosition(TextEditor editor, int lineNr, int lineColumn)
        {
            if (editor == null)
                return null;

            try
            {
                DocumentLine documentLine = editor.TextArea.Document.Lines[lineNr - 1];

                string text = editor.TextArea.Document.GetText(documentLine);
                text = text.Substring(0, lineColumn - 1);

                // First Backward to last End Character
                System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(text,
                    "(" + RegexPatterns.FormelIdentifierPattern + ")$", RegexOptions.RightToLeft);

                if (match.Success)
                {
                    // Then Forward to first not End Character
                    text = editor.TextArea.Document.GetText(documentLine);
                    text = text.Substring(match.Index, text.Length - match.Index);
                    int startIndex = match.Index;
                    match = System.Text.RegularExpressions.Regex.Match(text, RegexPatterns.FormelIdentifierPattern,
                        RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);

                    if (match.Success)
                    {
                        return new MatchingDescription(false, match.Value, startIndex + match.Index, match.Length);
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gathers completion items from built-in functions, user functions from the last parse,
        /// global constants, and the variables of the enclosing function or else global and local
        /// variables declared on or before the caret line. Channels and extern references are added
        /// too. When an identifier precedes the caret, items are filtered by case-insensitive
        /// prefix. The result is ordered by Text with the default string comparer.
        /// </summary>
        private IEnumerable<ICompletionData> EvaluateCompletionData(TextEditor editor, bool insertAllFunctions, bool reevaluate)
        {
            DocumentLine documentLine = editor.TextArea.Document.GetLineByOffset(editor.CaretOffset);
            List<ICompletionData> data = new List<ICompletionData>();
            IEnumerable<TFuncRec> sList = null;
            IEnumerable<FunctionBrowser.ChannelItem> chnLists = null;

            MatchingDescription matchIdent = IdentifierBackwardsFromCaret(editor, 0);

            List<FunctionBrowser.ChannelItem> channels = new List<FunctionBrowser.ChannelItem>();
            try
            {
                // Channel candidates come from the hardware inputs and from channel-data sources
                // whose first linked source is an input. A failure leaves whatever was collected
                // so far.
                if (TpcSystemHolder.TheTpcSystem != null)
                {
                    foreach (Input input in TpcSystemHolder.TheTpcSystem.GetAllInputs())
                    {
                        channels.Add(new FunctionBrowser.ChannelItem(null, input));
                    }
                }
                var dsManager = TpcDataSourceManager.Instance;
                foreach (WaveformDataSource wfDataSource in dsManager.SearchDataSources(new CalculationType[] { CalculationType.ChannelData }))
                {
                    if (wfDataSource.FirstLinkedDataSource is TpcInputDataSource inputDS)
                        channels.Add(new FunctionBrowser.ChannelItem(null, inputDS.Input, CalculationType.ChannelData));
                }
            }
            catch (Exception)
            {
            }

            if (insertAllFunctions)
            {
                if (matchIdent != null && matchIdent.Success)
                {
                    sList = Manager.TraceMath.GetAllFunctionsSorted(false).Where((item) => (item.SyntaxName != null) && item.SyntaxName.ToLower().StartsWith(matchIdent.Value.ToLower()));
                    if (!reevaluate)
                    {
                        // On the first evaluation the window's start offset moves back over the
                        // typed prefix so that a choice replaces it. Typing sq moves the start
                        // back by 2 and sets the end 2 after it. Reevaluation skips this step so
                        // the shift happens only once.
                        _completionWindow.StartOffset -= matchIdent.Length;
                        _completionWindow.EndOffset = _completionWindow.StartOffset + matchIdent.Length;
                    }
                    chnLists = channels.Where((item) => (item != null) && item.ToString().ToLower().StartsWith(matchIdent.Value.ToLower()));
                }
                else
                {
                    sList = Manager.TraceMath.GetAllFunctionsSorted(false);
                    chnLists = channels.Select((item) => item);
                }
            }
            else if (matchIdent != null)
            {
                if (matchIdent.Success && !reevaluate)
                {
                    _completionWindow.StartOffset -= matchIdent.Length;
                    _completionWindow.EndOffset = _completionWindow.StartOffset + matchIdent.Length;
                }
                sList = Manager.TraceMath.GetAllFunctionsSorted(false).Where((item) => (item.SyntaxName != null) && item.SyntaxName.ToLower().StartsWith(matchIdent.Value.ToLower()));
                chnLists = channels.Where((item) => (item != null) && item.ToString().ToLower().StartsWith(matchIdent.Value.ToLower()));
            }

            if (sList != null)
            {
                foreach (var item in sList)
                {
                    if (item.IsEnabled)
                    {
                        data.Add(new CompletionItem(item, Manager.ContentHelper, CompletionType.function, _manager));
                    }
                }
            }
            ParserResult syntaxResult = _cachedSyntaxResults;

            IEnumerable<TFuncRec> sList2 = null;
            if (insertAllFunctions)
            {
                if (matchIdent != null && matchIdent.Success)
                {
                    sList2 = _userSpecificFunctionList.Where((item) => (item.SyntaxName != null) && item.SyntaxName.ToLower().StartsWith(matchIdent.Value.ToLower()));
                }
                else
                {
                    sList2 = _userSpecificFunctionList.AsEnumerable();
                }
            }
            else if (matchIdent != null)
            {
                sList2 = _userSpecificFunctionList.Where((item) => (item.SyntaxName != null) && item.SyntaxName.ToLower().StartsWith(matchIdent.Value.ToLower()));
            }
            if (sList2 != null)
            {
                foreach (var item in sList2)
                {
                    if (item.IsEnabled)
                    {
                        data.Add(new CompletionItem(item, Manager.ContentHelper, CompletionType.function, _manager));
                    }
                }
            }
            try
            {
                IEnumerable<TIpStmtTreeNode> sList3 = null;
                if (insertAllFunctions)
                {
                    if (matchIdent != null && matchIdent.Success)
                    {
                        // Only global symbols that are statement nodes flagged constant are
                        // offered as constants.
                        sList3 = syntaxResult.GlobalScope.Keys
                             .Where((item) => (item != null) && item.ToLower().StartsWith(matchIdent.Value.ToLower())
                             && (syntaxResult.GlobalScope[item] is TIpStmtTreeNode) && (syntaxResult.GlobalScope[item] as TIpStmtTreeNode).IsConstant)
                             .Select((item) => syntaxResult.GlobalScope[item] as TIpStmtTreeNode);
                    }
                    else
                    {
                        sList3 = syntaxResult.GlobalScope.Keys
                             .Where((item) => (item != null) && (syntaxResult.GlobalScope[item] as TIpStmtTreeNode).IsConstant)
                             .Select((item) => syntaxResult.GlobalScope[item] as TIpStmtTreeNode);
                    }
                }
                else if (matchIdent != null)
                {
                    sList3 = syntaxResult.GlobalScope.Keys
                        .Where((item) => (item != null) && item.ToLower().StartsWith(matchIdent.Value.ToLower())
                        && (syntaxResult.GlobalScope[item] is TIpStmtTreeNode) && (syntaxResult.GlobalScope[item] as TIpStmtTreeNode).IsConstant)
                        .Select((item) => syntaxResult.GlobalScope[item] as TIpStmtTreeNode);
                }
                if (sList3 != null)
                {
                    foreach (var item in sList3)
                    {
                        data.Add(new CompletionItem(item.Name, Manager.ContentHelper, CompletionType.constvariable, _manager));
                    }
                }
            }
            catch (Exception)
            {
            }

            // Inside a function body, only that function's symbols whose spans end before the
            // caret are offered, and the global variable list below is skipped.
            List<string> functionVariables = CheckForFunctionVariables(editor, out bool insideOfFuncScope);
            if (functionVariables != null)
            {
                foreach (string item in functionVariables)
                {
                    data.Add(new CompletionItem(item, Manager.ContentHelper, CompletionType.variable, _manager));
                }
            }

            if (!insideOfFuncScope)
            {
                try
                {
                    IEnumerable<TIpTreeNode> sList3 = null;
                    if (insertAllFunctions)
                    {
                        if (matchIdent != null && matchIdent.Success)
                        {
                            sList3 = syntaxResult.GlobalAndLocalScope
                                 .Where((item) => (item.Key != null) && item.Key.ToLower().StartsWith(matchIdent.Value.ToLower()))
                                 .Select((item) => item.Value);
                        }
                        else
                        {
                            sList3 = syntaxResult.GlobalAndLocalScope
                                 .Select((item) => item.Value);
                        }
                    }
                    else if (matchIdent != null)
                    {
                        sList3 = syntaxResult.GlobalAndLocalScope
                            .Where((item) => (item.Key != null) && item.Key.ToLower().StartsWith(matchIdent.Value.ToLower()))
                            .Select((item) => item.Value);
                    }

                    if (sList3 != null)
                    {
                        foreach (var item in sList3)
                        {
                            // A variable declared on a later line than the caret is not offered,
                            // and a name already present in the list is not added again.
                            if (item.LineNr <= documentLine.LineNumber)
                            {
                                if (data.Find((ICompletionData i) => i.Text.ToLower().Equals(item.Name)) == null)
                                {
                                    data.Add(new CompletionItem(item.Name, Manager.ContentHelper, CompletionType.variable, _manager));
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            if (chnLists != null)
            {
                foreach (var item in chnLists)
                {
                    data.Add(new CompletionItem(item.ToString(), item.ClickText, Manager.ContentHelper, CompletionType.channel, _manager));
                }
            }

            if (ExternFormulaElements != null)
            {
                var containers = ExternFormulaElements.GetAllReferences();
                if (containers != null)
                {
                    foreach(IReferenceObject container in containers)
                    {
                        // Extern references insert their name followed by a '|' character.
                        data.Add(new CompletionItem(container.Name, container.Name + "|", Manager.ContentHelper, CompletionType.channel, _manager));
                    }
                }
            
            }

            IEnumerable<ICompletionData> sortedData = null;

            sortedData = data.OrderBy((ICompletionData s) => s.Text);

            return sortedData;
        }

        /// <summary>
        /// Opens a completion window at the caret. Nothing opens when the caret comes after the
        /// first ';' of the line or inside a string. The window's size comes from the manager and
        /// is written back when it closes. An empty list is closed instead of shown.
        /// </summary>
        private void ShowCompletionItems(TextEditor editor, bool insertAllFunctions, int offset)
        {
            if (editor == null)
                return;

            var docLine = editor.TextArea.Document.GetLineByOffset(editor.CaretOffset);
            string line = editor.Document.GetText(docLine);

            int idxComment = line.IndexOf(';');
            if (idxComment != -1 && (idxComment + docLine.Offset) < editor.CaretOffset)
                return;

            int pos = line.IndexOf('"');
            int relativeOffset = editor.CaretOffset - docLine.Offset;
            List<QuoteDescription> quotes = new List<QuoteDescription>();
            QuoteDescription quote = new QuoteDescription();
            // Pairs quote positions in order. The line a = "x" + "y gives quotes at 4, 6 and 10,
            // so the pairs are (4,6) and (10,-1), where -1 marks an unclosed quote.
            while (pos > -1)
            {
                if (quote.Quote0 < 0)
                {
                    quote.Quote0 = pos;
                }
                else if (quote.Quote1 < 0)
                {
                    quote.Quote1 = pos;
                }
                if (quote.Quote1 != -1)
                {
                    quotes.Add(quote);
                    quote = new QuoteDescription();
                }
                pos = line.IndexOf('"', pos + 1);
            }
            if ((quote.Quote0 != -1) && (quote.Quote1 == -1))
            {
                quotes.Add(quote);
            }

            for (int i = 0; i < quotes.Count; i++)
            {
                QuoteDescription qtP = quotes[i];

                // A caret after an opening quote and up to its closing quote counts as inside, as
                // does any caret after an unclosed quote. With the pairs above, caret offsets 5
                // and 11 both suppress the list.
                if ((qtP.Quote0 < relativeOffset) && (relativeOffset <= qtP.Quote1))
                {
                    return;
                }
                else if ((qtP.Quote0 < relativeOffset) && (qtP.Quote1 == -1))
                {
                    return;
                }
            }

            _completionWindow = new CompletionWebBrowser(editor, _insightContext);
            _completionWindow.Topmost = true;
            _completionWindow.Tooltip.Topmost = true;
            _completionWindow.Width = Manager.CompletionWindowSize[0];
            _completionWindow.Height = Manager.CompletionWindowSize[1];
            _completionWindow.Tooltip.Width = Manager.TooltipWindowSize[0];
            _completionWindow.Tooltip.Height = Manager.TooltipWindowSize[1];
            _completionWindow.CompletionList.IsFiltering = true;
            _completionWindow.Tooltip.Browser.Navigating += Browser_Navigating;
            _completionWindow.InsertionCompleted += _CompletionWindow_InsertionCompleted;
            // Filtering inside the window calls back with reevaluate set, so the start offset is
            // not shifted again.
            _completionWindow.ReEvaluateCompletionItems = delegate (TextEditor currentEditor, bool checkInsertAllFuncs) {
                return EvaluateCompletionData(currentEditor, checkInsertAllFuncs, true);
            };
            IEnumerable<ICompletionData> sortedData = EvaluateCompletionData(editor, insertAllFunctions, false);
            foreach (ICompletionData item in sortedData)
            {
                _completionWindow.CompletionList.CompletionData.Add(item);
            }

            // The Closed handler stores the possibly resized dimensions for the next window,
            // releases the field and sets the flag that keeps the next mouse move from closing the
            // insight tooltip.
            _completionWindow.Closed += (a, b) =>
            {
                _completionWindow.Tooltip.Browser.Navigating -= Browser_Navigating;
                Manager.CompletionWindowSize[0] = _completionWindow.Width;
                Manager.CompletionWindowSize[1] = _completionWindow.Height;
                Manager.TooltipWindowSize[0] = _completionWindow.Tooltip.Width;
                Manager.TooltipWindowSize[1] = _completionWindow.Tooltip.Height;
                _completionWindow = null;
                _completionWindowJustClosed = true;
            };
            if (_completionWindow.CompletionList.CompletionData.Count > 0)
                _completionWindow.Show();
            else
                CloseCompletionWindow();
        }

        private void Browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            try
            {
                if (e.Uri != null)
                {
                    string uri = e.Uri.AbsolutePath.ToLower();
                    if (uri.StartsWith("insert_formula"))
                    {
                        TextEditorUtils.InsertFormula(Editor, Manager.ContentHelper, uri);
                        e.Cancel = true;
                    }
                    string uri2 = e.Uri.AbsolutePath;
                    if (uri2.StartsWith("http://") || (uri2.StartsWith("https://")))
                    {
                        try
                        {
                            Process.Start(uri2);
                            e.Cancel = true;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void CloseCompletionWindow()
        {
            if (_completionWindow != null)
            {
                _completionWindow.Close();
            }
        }

        /// <summary>
        /// Returns the first function scope whose block contains the caret offset, both ends
        /// inclusive, or null without a parse result.
        /// </summary>
        private FunctionScope<TIpTreeNode> CheckForFunctionScope(TextEditor editor)
        {
            if (_cachedSyntaxResults == null)
                return null;

            foreach (FunctionScope<TIpTreeNode> scope in _cachedSyntaxResults.FunctionScopes)
            {
                int caretOffset = editor.CaretOffset;
                if (scope.StartBlock <= caretOffset && caretOffset <= scope.EndBlock)
                {
                    return scope;
                }
            }
            return null;
        }

        /// <summary>
        /// The out flag tells EvaluateCompletionData whether the caret is inside a function body,
        /// in which case global variables are not offered.
        /// </summary>
        private List<string> CheckForFunctionVariables(TextEditor editor, out bool insideOfFuncScope)
        {
            var searchedScope = CheckForFunctionScope(editor);
            insideOfFuncScope = false;
            if (searchedScope == null)
                return null;
            insideOfFuncScope = true;

            IReadOnlyDictionary<string, TIpTreeNode> dict = searchedScope.Symbols;
            List<string> variableNames = new List<string>();
            int caretOffset = editor.CaretOffset;

            foreach (string key in dict.Keys)
            {
                // A symbol counts only when its node ends at or before the caret, so names
                // declared further down are left out.
                if (dict[key].NodeStart + dict[key].NodeLength <= caretOffset)
                {
                    variableNames.Add(key);
                }
            }

            return variableNames;
        }

        private void _CompletionWindow_InsertionCompleted(object sender, EventArgs e)
        {
            CompletionWebBrowser win = (CompletionWebBrowser)sender;
            // After an insertion the caret usually sits inside a call, so the insight tooltip is
            // refreshed for it.
            CheckForInsightTooltip(win.TextEditor);
        }

        /// <summary>
        /// Merges the parameter type codes of all overloads that share one insight entry into one
        /// text per parameter position. The regex reads each letter of Parameters as one position.
        /// Overloads with codes NT and NN give position 0 {N} and position 1 {T, N}. With
        /// ParameterArray {a, b} of the first overload, the rendered texts are "a: number" and "b:
        /// trace, number".
        /// </summary>
        internal class InsightFunctionGroup
        {
            public InsightFunctionGroup(string insightWindowTxt, List<TFuncRec> functions)
            {
                InsightWindowText = insightWindowTxt;
                Functions = functions;

                // Generate Tooltip String
                Dictionary<int, List<String>> _dt = new Dictionary<int, List<string>>();
                foreach (var fr in functions)
                {
                    int i = 0;
                    foreach (System.Text.RegularExpressions.Match match in _regex.Matches(fr.Parameters))
                    {
                        if (!_dt.ContainsKey(i))
                        {
                            _dt.Add(i, new List<string> { match.Value });
                        }
                        else
                        {
                            var list = _dt[i];
                            string formulaDataType = match.Value;
                            if (!list.Contains(formulaDataType))
                                list.Add(formulaDataType);
                        }
                        ++i;
                    }
                }
                var sb = new StringBuilder();

                var fRec = functions[0];
                var result = new List<string>();
                var strPars = fRec.ParameterArray;
                if ((strPars != null) && (strPars.Length > 0))
                {
                    foreach (var dt in _dt.Keys)
                    {
                        var dataType = _dt[dt];
                        // Positions beyond the first overload's parameter names still add an
                        // entry, but an empty one, so indices stay aligned with parameter
                        // positions.
                        if (strPars.WithinRange(dt))
                        {
                            sb.Append(strPars[dt] + ": ");
                            for (int i = 0; i < dataType.Count; i++)
                            {
                                var formDT = dataType[i];
                                switch (formDT)
                                {
                                    case "A":
                                        sb.Append("array");
                                        break;
                                    case "C":
                                        sb.Append("character");
                                        break;
                                    case "Z":
                                        sb.Append("complex");
                                        break;
                                    case "Y":
                                        sb.Append("date");
                                        break;
                                    case "X":
                                        sb.Append("timeSpan");
                                        break;
                                    case "D":
                                        sb.Append("dictionary");
                                        break;
                                    case "E":
                                        sb.Append("enumerable");
                                        break;
                                    case "L":
                                        sb.Append("list");
                                        break;
                                    case "N":
                                        sb.Append("number");
                                        break;
                                    case "S":
                                        sb.Append("text");
                                        break;
                                    case "T":
                                        sb.Append("trace");
                                        break;
                                    case "U":
                                        sb.Append("spectrum");
                                        break;
                                    case "M":
                                        sb.Append("mixed");
                                        break;
                                    case "B":
                                        sb.Append("byte");
                                        break;
                                }
                                // A code letter that the switch does not list adds no text but
                                // still gets its separator.
                                if (i < dataType.Count - 1)
                                {
                                    sb.Append(", ");
                                }
                            }
                        }
                        result.Add(sb.ToString());
                        sb = new StringBuilder();
                    }
                }
                RenderedInsightWindowDataTypes = result;
            }

            public string InsightWindowText { get; }
            public List<TFuncRec> Functions { get; }

            public List<string> RenderedInsightWindowDataTypes { get; }
            /// <summary>
            /// Each match is exactly one ASCII letter, so every letter in a parameter description
            /// counts as one parameter position.
            /// </summary>
            static Regex _regex = new Regex("(?<dataType>[a-zA-Z]){1}");
        }

        /// <summary>
        /// Shows insight when the pointer rests on a function name followed by optional spaces and
        /// '('. For y = sqrt (x) the name ends at index 8, index 9 holds '(', so the column becomes
        /// 11, which is the one-based column just after '('. Any other character before '(' stops
        /// the check. If the line ends first, the original column is used.
        /// </summary>
        public void CheckForInsightTooltip(TextEditor editor, MouseEventArgs e)
        {
            var viewPos = editor.GetPositionFromPoint(e.GetPosition(Editor));
            if (viewPos != null)
            {
                int lineNr = viewPos.Value.Line;
                int columnPos = viewPos.Value.Column;

                MatchingDescription identifier = IdentifierAtPosition(editor, lineNr, columnPos);
                if (identifier != null && identifier.Success)
                {
                    DocumentLine documentLine = editor.Document.GetLineByNumber(lineNr);
                    string lineText = editor.Document.GetText(documentLine);

                    int endOffset = identifier.Index + identifier.Length;
                    
                    for(int i = endOffset; i< lineText.Length; i++)
                    {
                        if (lineText[i].Equals('('))
                        {
                            columnPos = i + 2;
                            break;
                        }
                        else if (!lineText[i].Equals(' '))
                        {
                            return;
                        }
                    }
                    e.Handled = CheckForInsightTooltip(editor, lineNr, columnPos);
                }
            }
        }

        /// <summary>
        /// Caret-based variant. Any exception is ignored, which leaves the tooltip as it was.
        /// </summary>
        public void CheckForInsightTooltip(TextEditor editor)
        {
            try
            {
                int lineNr = editor.TextArea.Caret.Position.Line;
                int columnPos = editor.TextArea.Caret.Position.Column;

                CheckForInsightTooltip(editor, lineNr, columnPos);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parses the line up to the column to find the enclosing call. Its name is looked up among
        /// built-in functions, ignoring case, and only when none matches among the user functions
        /// from the last parse. A match shows the tooltip anchored at the opening parenthesis and
        /// returns true. Every other outcome, errors included, closes the tooltip and returns
        /// false.
        /// </summary>
        public bool CheckForInsightTooltip(TextEditor editor, int lineNr, int lineColumn)
        {
            if (editor == null)
                return false;

            try
            {
                DocumentLine documentLine = editor.TextArea.Document.Lines[lineNr - 1];
                int offsetInLine = editor.TextArea.Caret.Offset;
                string line = editor.TextArea.Document.GetText(documentLine);
                line = line.Substring(0, lineColumn - 1);

                var identification = _insightWindowParser.Parse(line, offsetInLine, lineNr);
                if (identification != null)
                {
                    // Search function descriptions for insight tooltip
                    List<TFuncRec> funcRecs = null;
                    funcRecs = Manager.TraceMath.GetAllFunctionsAsList(false).FindAll((TFuncRec item) => { 
                        return (item.SyntaxName != null)?item.SyntaxName.ToLower().Equals(identification.FunctionName.ToLower()):false; 
                    });
                    if (funcRecs.Count == 0)
                    {
                        funcRecs = _userSpecificFunctionList.FindAll((TFuncRec item) => {
                            return (item.SyntaxName != null) ? item.SyntaxName.ToLower().Equals(identification.FunctionName.ToLower()) : false;
                        });
                    }
                    if (funcRecs.Count != 0)
                    {
                        // Show insight tooltip
                        int startOffset = editor.Document.GetOffset(identification.LineNr, identification.ParenthesesStart + 1);
                        ShowWpfInsightToolTip(editor, funcRecs, identification, startOffset);

                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            CloseWpfInsightToolTip();
            return false;
        }

        /// <summary>
        /// Groups the overloads by their insight entry, skipping records without a function name.
        /// Each group renders as a signature with the current parameter in bold, for example
        /// Add(a,**b**) at index 1, then a line of italic type texts, with a blank line between
        /// groups. An existing window is reused while the same call token is active.
        /// </summary>
        private void ShowWpfInsightToolTip(TextEditor editor, List<TFuncRec> listFunc, InsightWindowParser.TokenGroupIdentification identification, int startOffset)
        {

            Dictionary<string, List<TFuncRec>> dict = new Dictionary<string, List<TFuncRec>>();
            foreach (TFuncRec funcRec in listFunc)
            {
                if (funcRec.FunctionName != null)
                {
                    string key = funcRec.InsightWindowEntry;
                    if (!dict.ContainsKey(key))
                    {
                        dict.Add(key, new List<TFuncRec>() { funcRec });
                    }
                    else
                    {
                        dict[key].Add(funcRec);
                    }
                }
            }

            TextBlock tb = new TextBlock();
            int itemCounter = 0;
            foreach (string key in dict.Keys)
            {
                var list = dict[key];

                var fRec = list[0];
                // Build up insight window text
                var group = new InsightFunctionGroup(key, list);
                tb.Inlines.Add(fRec.FunctionName);
                tb.Inlines.Add("(");
                var strPars = fRec.ParameterArray;
                if (strPars != null)
                {
                    for (int i = 0; i < strPars.Length; i++)
                    {
                        if (i == identification.CurrentParameterIndex)
                        {
                            tb.Inlines.Add(new Bold(new Run(strPars[i])));
                        }
                        else
                        {
                            tb.Inlines.Add(strPars[i]);
                        }
                        if (i < strPars.Length - 1)
                        {
                            tb.Inlines.Add(",");
                        }
                    }
                }
                else
                {
                    tb.Inlines.Add("...");
                }
                tb.Inlines.Add(")");
                if (strPars != null && strPars.Length > 0)
                {
                    tb.Inlines.Add(Environment.NewLine);
                    for (int i = 0; i < strPars.Length; i++)
                    {                     
                        if (group.RenderedInsightWindowDataTypes.WithinRange(i))
                        {
                            if (i == identification.CurrentParameterIndex)
                            {
                                tb.Inlines.Add(new Italic(new Bold(new Run(group.RenderedInsightWindowDataTypes[i]))));
                            }
                            else
                            {
                                tb.Inlines.Add(new Italic(new Run(group.RenderedInsightWindowDataTypes[i])));
                            }
                            
                            
                            if (i < strPars.Length - 1)
                            {
                                tb.Inlines.Add(" | ");
                            }
                        }
                        
                    }
                }
                if (itemCounter < dict.Keys.Count - 1)
                {
                    tb.Inlines.Add(Environment.NewLine);
                    tb.Inlines.Add(Environment.NewLine);
                }
                ++itemCounter;
            }

            // When every record lacked a function name there is nothing to show, and any open
            // window is left as it is.
            if (string.IsNullOrEmpty(tb.Text))
                return;

            // Close insight tooltip in case of changing parameter or function
            if (!_insightContext.CompareToken(identification))
            {
                CloseWpfInsightToolTip();
            }

            // Show or update insight tooltip
            ICSharpCode.AvalonEdit.CodeCompletion.InsightWindow win = _insightContext.Context;
            if (win == null)
            {
                win = new ICSharpCode.AvalonEdit.CodeCompletion.InsightWindow(editor.TextArea);
                win.Topmost = true;
                // The window does not close by itself; the caret, focus and mouse handlers close
                // it through CloseWpfInsightToolTip.
                win.CloseAutomatically = false;
                win.Closed += InsightWin_Closed;

                _insightContext.Context = win;
                _insightContext.Token = identification;

                if (startOffset >= 0)
                {
                    win.StartOffset = startOffset;
                }

                win.Show();
            }
            win.Content = tb;
        }

        /// <summary>
        /// Clears the shared context so the next ShowWpfInsightToolTip creates a fresh window.
        /// </summary>
        private void InsightWin_Closed(object sender, EventArgs e)
        {
            ICSharpCode.AvalonEdit.CodeCompletion.InsightWindow win = (ICSharpCode.AvalonEdit.CodeCompletion.InsightWindow)sender;
            win.Closed -= InsightWin_Closed;

            _insightContext.Context = null;
            _insightContext.Token = null;
        }

        /// <summary>
        /// With the default arguments the window closes unconditionally. The flags keep it open
        /// while the pointer is over it or while the editor holds keyboard focus.
        /// </summary>
        private void CloseWpfInsightToolTip(bool checkIsMouseOver = false, bool checkHasKeyboardFocus = false)
        {
            ICSharpCode.AvalonEdit.CodeCompletion.InsightWindow win = _insightContext.Context;
            if (win != null)
            {
                if (!(checkIsMouseOver && win.IsMouseOver))
                {
                    if (!(checkHasKeyboardFocus && Editor.IsKeyboardFocusWithin))
                    {
                        win.Close();
                    }
                }
            }
        }

        public void FormatCode(TextEditor editor)
        {
            // Formats the current selection; with no selection, the length is zero.
            FormatCode(editor, editor.SelectionStart, editor.SelectionLength);
        }

        public void FormatCode(TextEditor editor, int selectionStart, int selectionLength)
        {
            if (editor == null)
                return;

            // Formatting is done by the indentation strategy's ManualFormat; a null editor is
            // ignored.
            _formulaIndentationStrategy.ManualFormat(editor, editor.SelectionStart, editor.SelectionLength);
        }

        /// <summary>
        /// Works on every line from the line of the selection start through the line of the
        /// selection end. RunUpdate groups all changes into one undo step and fires the update
        /// events once, so only one reparse follows. Commenting inserts ';' at column 0.
        /// Uncommenting removes everything through the first ';' only when it is preceded by
        /// whitespace alone, so "   ;x" becomes "x", while lines without ';' stay as they are.
        /// </summary>
        private void CommentSelectedLines(TextEditor editor, bool RemoveComment)
        {
            TextDocument doc = editor.Document;

            var from = doc.GetLineByOffset(editor.SelectionStart);
            var to = doc.GetLineByOffset(editor.SelectionStart + editor.SelectionLength).NextLine;

            using (doc.RunUpdate())
            {
                try
                {
                    // The end marker is the line after the selection's last line, so a selection
                    // that reaches exactly into the start of a line includes that line.
                    for (var line = from; line != to; line = line.NextLine)
                    {
                        if (RemoveComment == false)
                        {
                            doc.Insert(line.Offset, _CommentCharacter);
                        }
                        else
                        {
                            string firstChar = doc.GetText(line.Offset, line.Length);
                            int idx = firstChar.IndexOf(_CommentCharacter);
                            firstChar = firstChar.Substring(0, idx + _CommentCharacter.Length);
                            firstChar = firstChar.Trim();
                            if (firstChar.Equals(_CommentCharacter))
                            {
                                doc.Remove(line.Offset, idx + _CommentCharacter.Length);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Same line range and single undo step as commenting. Indenting inserts the manager's
        /// indent string at column 0. Unindenting removes it only when the line begins with it.
        /// With a four-space indent, "    x" becomes "x", while "  x" contains no full indent and
        /// is left alone.
        /// </summary>
        private void IndentSelectedLines(TextEditor editor, bool RemoveIndent)
        {
            TextDocument doc = editor.Document;

            var from = doc.GetLineByOffset(editor.SelectionStart);
            var to = doc.GetLineByOffset(editor.SelectionStart + editor.SelectionLength).NextLine;

            using (doc.RunUpdate())
            {
                try
                {
                    string indentStr = Manager.IndentCharacter;
                    for (var line = from; line != to; line = line.NextLine)
                    {
                        if (RemoveIndent == false)
                        {
                            doc.Insert(line.Offset, indentStr);
                        }
                        else
                        {
                            string firstChar = doc.GetText(line.Offset, line.Length);
                            int idx = firstChar.IndexOf(indentStr);
                            firstChar = firstChar.Substring(0, idx + indentStr.Length);
                            if (firstChar.Equals(indentStr))
                            {
                                doc.Remove(line.Offset, idx + indentStr.Length);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Highlights every occurrence of the selected text within the visible lines only, which is
        /// why scrolling calls this again. While the document is in an update it returns early, and
        /// UpdateFinished calls it later. An empty selection clears the highlights.
        /// </summary>
        private void UpdateHighlightSelection(TextEditor editor)
        {
            try
            {
                if (editor == null)
                {
                    return;
                }
                if (editor.Document.IsInUpdate)
                {
                    return;
                }
                TextSegmentCollection<TextSegment> textSegmentCollection = null;

                var selectionRenderer = TextEditorUtils.GetExpressionHighlighter(editor, "SelectionWordRenderer");
                if (selectionRenderer != null)
                {
                    if (!string.IsNullOrEmpty(editor.SelectedText))
                    {
                        TextView textView = editor.TextArea.TextView;
                        int viewLineStart = TextEditorUtils.GetFirstViewLineOffset(editor);
                        int viewLineEnd = TextEditorUtils.GetLastViewLineOffset(editor);
                        string content = editor.Document.GetText(viewLineStart, viewLineEnd - viewLineStart);
                        textSegmentCollection = TextEditorUtils.SearchWords(editor, editor.SelectedText, content, viewLineStart, false);
                        selectionRenderer.SetHighlight(textSegmentCollection);
                    }
                    else
                        selectionRenderer.ClearHighlight();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Valid line numbers run from 1 to LineCount.
        /// </summary>
        private bool CheckLineNr(TextEditor editor, int lineNr)
        {
            if (editor == null)
                return false;
            if (lineNr <= 0)
                return false;
            if (lineNr > editor.Document.LineCount)
                return false;

            return true;
        }

        #region Context Menu C# Events

        /// <summary>
        /// The three file dialogs are static, so every editor instance shares them and their last
        /// folder and file. CombineFileFilters returns the filter index that each dialog starts
        /// with.
        /// </summary>
        static SingleFormelEditor()
        {
            _openFileDialogAttachData = new System.Windows.Forms.OpenFileDialog();
            _openFileDialogAttachData.DefaultExt = "pdf";
            int index;
            _openFileDialogAttachData.Filter = ExperimentHandle.CombineFileFilters(true, out index, new string[] { "PDF File (*.pdf)|*.pdf",
                                                "Picture (*.png)|*.png", "Picture (*.jpg)|*.jpg", "Picture (*.bmp)|*.bmp"});
            _openFileDialogAttachData.FilterIndex = index;

            _openImageDialog = new System.Windows.Forms.OpenFileDialog();
            _openImageDialog.DefaultExt = "png";
            _openImageDialog.Filter = ExperimentHandle.CombineFileFilters(true, out index, new string[] { "Picture (*.png)|*.png",
                                                "Picture (*.jpg)|*.jpg", "Picture (*.bmp)|*.bmp"});
            _openImageDialog.FilterIndex = index;

            _openFileDialogAll = new System.Windows.Forms.OpenFileDialog();
            _openFileDialogAll.ValidateNames = false;
            _openFileDialogAll.DefaultExt = "tpc5";
            _openFileDialogAll.Filter = ExperimentHandle.CombineFileFilters(true, out index, new string[] { "Trace File (*.tpc5)|*.tpc5", "Page File (*.tdp)|*.tdp",
                                                "BDF File (*.bdf)|*.bdf", "Formula File (*.for)|*.for", "Function File (*.fnc)|*.fnc", "Audio File (*.wav)|*.wav", "Audio File (*.mp3)|*.mp3",
                                                "Dynamic Library (*.dll)|*.dll", "Open XML (*.xlsx)|*.xlsx", "Experiment Set (*.zip)|*.zip"});
            _openFileDialogAll.FilterIndex = index;
        }

        /// <summary>
        /// Characters besides letters that open the completion list when typed.
        /// </summary>
        private char[] _SpecialCharacters = { '@' };
        private ToolTip _messageToolTip = new ToolTip();
        private object _lockSyntaxParser = new object();

        #region Syntax Highlighting & Parser

        /// <summary>
        /// Newest parse result, written when a background parse completes. ReplaceText sets it to
        /// null after an edit.
        /// </summary>
        private ParserResult _syntaxResult = new ParserResult();
        /// <summary>
        /// Copy that all UI lookups read. It starts as an empty result so hover and completion code
        /// works before the first parse finishes.
        /// </summary>
        private ParserResult _cachedSyntaxResults = new ParserResult();
        /// <summary>
        /// Rebuilt from the parsed call stack after every parse and offered in completion and
        /// insight after the built-in functions.
        /// </summary>
        private List<TFuncRec> _userSpecificFunctionList = new List<TFuncRec>();
        private InsightWindowParser _insightWindowParser = new InsightWindowParser();
        private BracketParser _bracketParser = new BracketParser();
        /// <summary>
        /// Holds the open insight window and the call token it was shown for; both are cleared when
        /// the window closes.
        /// </summary>
        private InsightWindowContext _insightContext = new InsightWindowContext();

        #endregion

        #region Highlight Text Area

        /// <summary>
        /// Document span of the hovered string or boolean literal, -1 when none. The string and
        /// boolean menus replace this span.
        /// </summary>
        private int _mouseStringPos = -1;
        private int _mouseStringLength = -1;

        private Solrilor.Utils.TaskWorker _highlightWorker = new Solrilor.Utils.TaskWorker("HighlightWorker", true, false);

        #endregion

        #region File Commands
        /// <summary>
        /// Document offset of the hovered image element, set by CheckForImage and used by
        /// ChangeImage.
        /// </summary>
        private int AbsoluteImageOffset = -1;
        /// <summary>
        /// Separate from _insightWindowParser, whose Identification is read by the caret handler;
        /// this one runs with LookForMethod set for file-command detection.
        /// </summary>
        private InsightWindowParser _MethodParser = new InsightWindowParser();
        #endregion

        public void SaveFileXml()
        {
            SaveFileXml(Filepath, false);
        }

        /// <summary>
        /// Whether the file is a function file is decided from its path by FormulaUtils.IsFunction.
        /// </summary>
        public void SaveFileXml(string filepath, bool saveAs)
        {
            SaveFileXml(filepath, saveAs, Editor, FormulaUtils.IsFunction(filepath));
        }

        /// <summary>
        /// Snapshot of the current fold sections by offsets and state; empty when no folding
        /// manager is registered.
        /// </summary>
        public List<FoldingInfo> FoldingInfoList
        {
            get
            {
                FoldingManager foldingManager = (FoldingManager)Editor.TextArea.TextView.Services.GetService(typeof(FoldingManager));
                List<FoldingInfo> result = new List<FoldingInfo>();
                if (foldingManager != null)
                {
                    foreach (FoldingSection section in foldingManager.AllFoldings)
                    {
                        FoldingInfo info = new FoldingInfo();
                        info.StartOffset = section.StartOffset;
                        info.EndOffset = section.EndOffset;
                        info.IsFolded = section.IsFolded;
                        result.Add(info);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Deduplicates the raw bytes by file path, ignoring case, so each file is stored once and
        /// segments refer to it by index. Segments for C:\a.pdf, C:\b.pdf and C:\A.PDF give rawData
        /// [a, b] and file indices 0, 1 and 0.
        /// </summary>
        public List<AttachedDataInfo> AttachedDataInfo(out List<byte[]> rawData)
        {
            rawData = new List<byte[]>();
            List<AttachedDataInfo> Infos = new List<AttachedDataInfo>();
            foreach (AttachedData Attachment in AttachedDataInfos)
            {
                AttachedDataInfo info = new AttachedDataInfo();
                info.StartOffset = Attachment.StartOffset;
                info.EndOffset = Attachment.EndOffset;
                info.FilePath = Attachment.Filepath;
                AttachedDataInfo sameFilePathItem = Infos.Find(delegate (AttachedDataInfo item) {
                    return item.FilePath.ToLower().Equals(Attachment.Filepath.ToLower());
                });
                if (sameFilePathItem == null)
                {
                    info.FileIndex = rawData.Count;
                    rawData.Add(Attachment.Data);
                }
                else
                {
                    info.FileIndex = sameFilePathItem.FileIndex;
                }
                Infos.Add(info);
            }

            return Infos;
        }

        /// <summary>
        /// Builds a new list of breakpoint line numbers on every read, or an empty list when there
        /// is no debug margin.
        /// </summary>
        public List<int> Breakpoints
        {
            get
            {
                List<int> breakpoints = new List<int>();
                DebugMargin editorDebugMargin = GetDebugMargin(Editor);
                if (editorDebugMargin != null)
                {
                    foreach (Breakpoint bp in editorDebugMargin.BreakpointList)
                    {
                        breakpoints.Add(bp.LineNr);
                    }
                }
                return breakpoints;
            }
        }

        /// <summary>
        /// Collects the live editor state, meaning text, font size, foldings, attachments,
        /// breakpoints and both passwords, and forwards it to the full overload.
        /// </summary>
        public void SaveFileXml(string filepath, bool saveAs, TextEditor editor, bool isFunction)
        {
            List<byte[]> raw;
            var attachements = this.AttachedDataInfo(out raw);
            SaveFileXml(filepath, saveAs, editor.Text, editor.FontSize, FoldingInfoList,
                isFunction, attachements, raw, Breakpoints, EncryptedPassword, EncryptedDeveloperPassword);
        }

        /// <summary>
        /// Writes an existing attachment with passwords given by the caller instead of those stored
        /// in the attachment.
        /// </summary>
        public void SaveFileXml(string filePath, bool saveAs, FormulaAttachement attachement, bool isFunction, string encryptedPassword, string encryptedDeveloperPassword)
        {
            SaveFileXml(filePath, saveAs,
                        attachement.Attachement,
                        attachement.FontSize,
                        attachement.Foldings,
                        isFunction, attachement.AttachedDataInfos, attachement.AttachedFileData, attachement.Breakpoints, encryptedPassword, encryptedDeveloperPassword);
        }

        /// <summary>
        /// Writes an existing attachment with the passwords it already carries.
        /// </summary>
        public void SaveFileXml(string filePath, bool saveAs, FormulaAttachement attachement, bool isFunction)
        {
            SaveFileXml(filePath, saveAs,
                        attachement.Attachement,
                        attachement.FontSize,
                        attachement.Foldings,
                        isFunction, attachement.AttachedDataInfos, attachement.AttachedFileData, attachement.Breakpoints, attachement.EncryptedPassword, attachement.EncryptedDeveloperPassword);
        }

        /// <summary>
        /// Writes the formula as XML to a file, creating the folder if needed. FileMode.Create
        /// truncates an existing file. Errors are shown to the user. A syntax check is queued
        /// afterwards in every case.
        /// </summary>
        public void SaveFileXml(string filePath, bool saveAs, string text, double fontSize, List<FoldingInfo> foldings, bool isFunction, List<AttachedDataInfo> attachedDataInfo, List<byte[]> rawData, List<int> breakpoints, string encryptedPassword, string encryptedDeveloperPassword)
        {
            // An empty path means a formula that has never been saved, so nothing is written and
            // no reparse is queued.
            if (string.IsNullOrEmpty(filePath) == true)
            {
                return;
            }
            try
            {
                var path = Path.GetDirectoryName(filePath);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                using (Stream fileStream = new FileStream(filePath, FileMode.Create))
                {
                    XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                    // Entitizing line breaks keeps the formula text's carriage returns as
                    // character references in the XML, so they are not normalized away when the
                    // file is read.
                    xmlWriterSettings.NewLineHandling = NewLineHandling.Entitize;
                    xmlWriterSettings.Indent = true;
                    XmlWriter xmlWriter = XmlWriter.Create(fileStream, xmlWriterSettings);

                    XmlSerializer serializer = new XmlSerializer(typeof(FormulaAttachement));
                    var o = GetAttachement(filePath, saveAs, text, fontSize, foldings, isFunction,
                                            attachedDataInfo, rawData, breakpoints, encryptedPassword, encryptedDeveloperPassword);
                    serializer.Serialize(xmlWriter, o);
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message, "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
            finally
            {
                // Runs after success and after failure alike, so every save attempt leads to a
                // delayed reparse.
                UpdateSyntax();
            }
        }

        /// <summary>
        /// Uses the entry name when bound and Filepath otherwise. That name decides the
        /// function-file flag and is passed to each math function's layout.
        /// </summary>
        public FormulaAttachement GetAttachement(bool saveAs)
        {
            string fullFilepath = (ZipContentFile != null) ? ZipContentFile.Fullname : Filepath;
            List<byte[]> raws;
            var attachements = this.AttachedDataInfo(out raws);
            return GetAttachement(fullFilepath, saveAs, Text, Editor.FontSize, FoldingInfoList, FormulaUtils.IsFunction(fullFilepath), attachements, raws, Breakpoints, EncryptedPassword, EncryptedDeveloperPassword);
        }

        /// <summary>
        /// Builds the persisted form. RuntimeVersion keeps two fields, so version 1.0 is stored as
        /// "1.0". With a password, the text is passed through EncryptRijndael using the key that
        /// DecryptRijndael recovers from the stored password. Empty passwords are stored as null.
        /// Every math function that returns a non-empty layout adds a description keyed by its type
        /// GUID.
        /// </summary>
        public FormulaAttachement GetAttachement(string filepath, bool saveAs, string text, double fontSize, List<FoldingInfo> foldings, bool isFunction, List<AttachedDataInfo> attachedDataInfo, List<byte[]> rawData, List<int> breakpoints, string encryptedPassword, string encryptedDeveloperPassword)
        {
            FormulaAttachement attachement = new FormulaAttachement();

            FormulaUtils.InitializeFileDescription(attachement);
            attachement.RuntimeVersion = RuntimeVersion.ToString(2);
            attachement.Attachement = string.IsNullOrEmpty(encryptedPassword) ? text :
                EncryptionHelper.EncryptRijndael(text, EncryptionHelper.DecryptRijndael(encryptedPassword));

            if (foldings != null)
            {
                attachement.Foldings.AddRange(foldings);
            }
            attachement.FontSize = fontSize;

            attachement.AttachedDataInfos = attachedDataInfo;
            attachement.AttachedFileData = rawData;
            attachement.Breakpoints = breakpoints;
            attachement.EncryptedPassword = string.IsNullOrEmpty(encryptedPassword) ? null : encryptedPassword;
            attachement.EncryptedDeveloperPassword = string.IsNullOrEmpty(encryptedDeveloperPassword) ? null : encryptedDeveloperPassword;

            foreach (IMathFunction function in Manager.TraceMath.MathFunctions)
            {
                string xml = function.GetXmlLayout(filepath, saveAs);
                if (!string.IsNullOrEmpty(xml))
                {
                    CustomControlDescription item = new CustomControlDescription(function.GetType().GUID.ToString());
                    item.XmlLayout = xml;
                    attachement.CustomDescriptions.Add(item);
                }
            }
            return attachement;
        }

        public void LoadFormula(string filepath)
        {
            LoadFormula(filepath, IsMainFormula);
        }

        /// <summary>
        /// A relative path is resolved against the experiment path, for example a.for becomes
        /// &lt;ExperimentPath&gt;\a.for. Any archive entry is unbound before reading. If the file
        /// cannot be loaded, the method returns with the new path already set and the old text
        /// still in place.
        /// </summary>
        public void LoadFormula(string filepath, bool isMainFormula)
        {
            if (!Path.IsPathRooted(filepath))
            {
                filepath = Path.Combine(ExperimentHandle.ExperimentPath, filepath);
            }

            _filepath = filepath;
            SetZipContent(null, true);

            FormulaAttachement x = FormulaUtils.LoadFile(_filepath, null, true, Manager.TraceMath);

            if (x == null)
                return;

            LoadFormula(x, Editor);
            IsMainFormula = isMainFormula;
            RaiseFilepathChangedEvent();
        }

        public void LoadFormula(FormulaAttachement attachement)
        {
            LoadFormula(attachement, Editor);
        }

        /// <summary>
        /// Applies an attachment in a fixed order: runtime version, passwords, text, the
        /// FormulaLoaded callback, then a cancel of the running parse. Foldings are parsed
        /// synchronously so saved states can be matched, attachments are rebuilt, old breakpoints
        /// are replaced by saved ones, and finally a parse starts.
        /// </summary>
        private void LoadFormula(FormulaAttachement attachement, TextEditor editor)
        {
            if (attachement == null)
                return;
            if (editor == null)
                return;

            Version runtime;
            if (!Version.TryParse(attachement.RuntimeVersion, out runtime))
            {
                // An empty or unreadable version string falls back to the last entry of
                // IpContext.RuntimeVersions.
                runtime = IpContext.RuntimeVersions[IpContext.RuntimeVersions.Length - 1];
            }
            RuntimeVersion = runtime;

            EncryptedPassword = attachement.EncryptedPassword;
            _EncryptedDeveloperPassword = attachement.EncryptedDeveloperPassword;

            editor.Text = StringHelper.RestoreCR(attachement.Attachement);
            FormulaLoaded?.Invoke(this);
            // The running parse works on the text from before this load, so it is cancelled;
            // CheckSyntaxErrors at the end starts a fresh one.
            _highlightWorker.CancelAsync();
            // The font size goes to the manager, not to this editor directly.
            Manager.FontSize = attachement.FontSize;

            // Foldings
            UpdateFoldingManager(editor);
            UpdateFoldingStates(attachement.Foldings, editor);

            AttachedDataInfos.Clear();
            TextEditorUtils.UpdateAttachedDataRenderer(editor, AttachedDataInfos);
            if (attachement.AttachedDataInfos != null)
            {
                foreach (AttachedDataInfo info in attachement.AttachedDataInfos)
                {
                    // Saved data holds start and end offsets, while AttachedData takes start and
                    // length, so start 10 and end 15 become length 5. The bytes are looked up by
                    // the shared file index.
                    AttachedData attachedData = new AttachedData(info.StartOffset, info.EndOffset - info.StartOffset);
                    attachedData.Filepath = info.FilePath;
                    attachedData.Data = attachement.AttachedFileData[info.FileIndex];
                    AttachedDataInfos.Add(attachedData);
                }
                TextEditorUtils.UpdateAttachedDataRenderer(editor, AttachedDataInfos);
            }

            DebugMargin editorDebugMargin = GetDebugMargin(editor);
            if (editorDebugMargin != null)
            {
                // Breakpoints builds a new list on each read, so removing markers while iterating
                // over it is safe.
                foreach (int oldBreakpoint in Breakpoints)
                {
                    editorDebugMargin.RemoveBreakpoint(oldBreakpoint);
                }
            }
            if (editorDebugMargin != null && attachement.Breakpoints != null)
            {
                foreach (int breakpoint in attachement.Breakpoints)
                {
                    editorDebugMargin.SetBreakpoint(breakpoint);
                }
            }

            #region Syntax Highlighting

            // Parses immediately instead of through the delay timer, so errors and user functions
            // for the new text appear without waiting.
            CheckSyntaxErrors(Editor);

            #endregion
        }

        #region Context Menu in TextEditor

        private void tsmiUndo_Click(object sender, EventArgs e)
        {
            Editor.TextArea.Document.UndoStack.Undo();
        }

        private void tsmiRedo_Click(object sender, EventArgs e)
        {
            Editor.TextArea.Document.UndoStack.Redo();
        }

        private void tsmiSelectAll_Click(object sender, EventArgs e)
        {
            Editor.SelectAll();
        }

        private void tsmiCopy_Click(object sender, EventArgs e)
        {
            Editor.Copy();
        }

        private void tsmiPaste_Click(object sender, EventArgs e)
        {
            Editor.Paste();
        }

        private void tsmiCut_Click(object sender, EventArgs e)
        {
            Editor.Cut();
        }

        private void tsmiSearch_Click(object sender, EventArgs e)
        {
            TextEditorUtils.OpenSearchReplaceDialog(Editor);
        }

        private void tsmiReplace_Click(object sender, EventArgs e)
        {
            // Replace opens the same combined search and replace dialog as Search.
            TextEditorUtils.OpenSearchReplaceDialog(Editor);
        }

        private void tsmiRename_Click(object sender, EventArgs e)
        {
            RenameDialog();
        }

        private void tsmiComment_Click(object sender, EventArgs e)
        {
            // Uses the overload that always works on Editor; Ctrl+Q uses the overload that takes
            // an editor argument.
            CommentSelectedLines(false);
        }

        private void tsmiRemoveComment_Click(object sender, EventArgs e)
        {
            CommentSelectedLines(true);
        }

        private void tsmiIndentLines_Click(object sender, EventArgs e)
        {
            IndentSelectedLines(Editor, false);
        }

        private void tsmiUnindentLines_Click(object sender, EventArgs e)
        {
            IndentSelectedLines(Editor, true);
        }

        private void formatCodeToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            FormatCode(Editor);
        }

        private void insertImageToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            InsertImage();
        }

        private void attachDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AttachDataToText();
        }

        private void removeAttachedDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RemoveAttachedData(_CurrentAttachedData);
        }

        private void showDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowAttachedData();
        }

        private void changeImageToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangeImage();
        }

        private void contextMenuString_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ContextMenuStringOpening();
        }

        private void tsmiOpenNotepad_Click(object sender, EventArgs e)
        {
            OpenFormulaOrApplication();
        }

        private void trueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Replaces the boolean literal span recorded at the last mouse move.
            ReplaceText(_mouseStringPos, _mouseStringLength, "True");
        }

        private void falseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReplaceText(_mouseStringPos, _mouseStringLength, "False");
        }

        #region C#Events

        /// <summary>
        /// Requires a selection. If the selection touches an existing attachment, that segment is
        /// given the new file; otherwise a segment over the selection is created, so selecting 20
        /// to 30 gives AttachedData(20, 10). When the chosen file is already attached elsewhere,
        /// its bytes are shared instead of read again.
        /// </summary>
        private void AttachDataToText()
        {
            int SelectionStart = Editor.SelectionStart;
            int SelectionEnd = Editor.SelectionStart + Editor.SelectionLength;
            if (SelectionEnd - SelectionStart > 0)
            {
                System.Windows.Forms.DialogResult result = FileHelper.ShowDialog(_openFileDialogAttachData, "attachDataToTextDialog", ExperimentHandle.ExperimentPath);
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    AttachedData nextData = LookingForAttachedData();
                    // True means an existing segment was found and is changed in place; false
                    // means a new segment that still has to be added.
                    bool newNextData = true;
                    if (nextData == null)
                    {
                        nextData = new AttachedData(SelectionStart, SelectionEnd - SelectionStart);
                        newNextData = false;
                    }

                    AttachedData sameFilePathItem = null;
                    foreach (AttachedData item in AttachedDataInfos)
                    {
                        if (item.Filepath.ToLower().Equals(_openFileDialogAttachData.FileName.ToLower()))
                        {
                            sameFilePathItem = item;
                            break;
                        }
                    }
                    if (sameFilePathItem == null)
                    {
                        nextData.Data = File.ReadAllBytes(_openFileDialogAttachData.FileName);
                        nextData.Filepath = _openFileDialogAttachData.FileName;
                    }
                    else
                    {
                        nextData.Data = sameFilePathItem.Data;
                        nextData.Filepath = sameFilePathItem.Filepath;
                    }

                    if (!newNextData)
                    {
                        AttachedDataInfos.Add(nextData);
                    }

                    TextEditorUtils.UpdateAttachedDataRenderer(this.Editor, AttachedDataInfos);
                }
            }
            return;
        }

        private void RemoveAttachedData(AttachedData data)
        {
            // Asks for confirmation first; the segment is removed from the collection and the
            // renderer refreshed only on OK.
            System.Windows.Forms.DialogResult result = MsgBox.Show(FormulaEditor.RemoveAttachement, FormulaEditor.Attention, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                AttachedDataInfos.Remove(data);
                data = null;
                TextEditorUtils.UpdateAttachedDataRenderer(this.Editor, AttachedDataInfos);
            }
        }

        /// <summary>
        /// Writes the bytes next to the experiment as "Created" plus the file name, so report.pdf
        /// becomes Createdreport.pdf. It opens that file with its associated program and deletes it
        /// when the process exits.
        /// </summary>
        private void ShowAttachedData()
        {
            if (_CurrentAttachedData == null)
            {
                return;
            }
            var FileName = Path.GetFileName(_CurrentAttachedData.Filepath);
            var Filepath = Path.Combine(ExperimentHandle.ExperimentPath, "Created" + FileName);

            bool success = FileHelper.ByteArrayToFile(Filepath, _CurrentAttachedData.Data);

            if (!success)
                return;

            SystemProcess p = new SystemProcess(Filepath);
            p.EnableRaisingEvents = true;
            p.Exited += process_Exited;
            p.Start();
        }

        /// <summary>
        /// Deletes the temporary copy once the viewer process has ended; any error, such as a
        /// locked file, is ignored.
        /// </summary>
        private void process_Exited(object sender, EventArgs e)
        {
            try
            {
                SystemProcess process = sender as SystemProcess;
                if (process == null)
                    return;

                var Filepath = process.Filepath;
                File.Delete(Filepath);

                process.Exited -= process_Exited;
                process = null;
            }
            catch (Exception)
            {
            }
        }

        private void RenameDialog()
        {
            // The dialog receives the editor and the selected text and performs the rename itself;
            // the result only decides the early return.
            using (RenameVariable dialog = new RenameVariable(Editor, Editor.SelectedText))
            {
                dialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                System.Windows.Forms.DialogResult result = dialog.ShowDialog(this);
                if (result != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
            }
        }

        private void CommentSelectedLines(bool RemoveComment)
        {
            TextDocument doc = Editor.Document;

            var from = doc.GetLineByOffset(Editor.SelectionStart);
            var to = doc.GetLineByOffset(Editor.SelectionStart + Editor.SelectionLength).NextLine;

            using (doc.RunUpdate())
            {
                try
                {
                    for (var line = from; line != to; line = line.NextLine)
                    {
                        if (RemoveComment == false)
                        {
                            doc.Insert(line.Offset, _CommentCharacter);
                        }
                        else
                        {
                            string firstChar = doc.GetText(line.Offset, line.Length);
                            int idx = firstChar.IndexOf(_CommentCharacter);
                            firstChar = firstChar.Substring(0, idx + _CommentCharacter.Length);
                            firstChar = firstChar.Trim();
                            if (firstChar.Equals(_CommentCharacter))
                            {
                                doc.Remove(line.Offset, idx + _CommentCharacter.Length);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void InsertImage()
        {
            // Inserts the image as a comment tag, for example ;<img src="img\a.png">, in place of
            // the selection.
            string imagepath = OpenImageDialog();
            if (string.IsNullOrEmpty(imagepath))
                return;
            imagepath = GetRelativePath(imagepath);
            string imageLink = $";<img src=\"{imagepath}\">";
            InsertText(imageLink);
        }

        private string OpenImageDialog()
        {
            System.Windows.Forms.DialogResult result = FileHelper.ShowDialog(_openImageDialog, "openImageDialog", ExperimentHandle.ExperimentPath);
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                return _openImageDialog.FileName;
            }
            return null;
        }

        /// <summary>
        /// Strips the experiment path prefix, so C:\exp\img\a.png with experiment path C:\exp
        /// becomes img\a.png. Paths elsewhere stay absolute. The replace is case-sensitive and
        /// applies wherever the prefix occurs.
        /// </summary>
        private string GetRelativePath(string filepath)
        {
            if (filepath == null)
                return null;

            string workDir = ExperimentHandle.ExperimentPath;
            return filepath.Replace(workDir + "\\", "");
        }

        /// <summary>
        /// Replaces the selection, returns focus to the editor and collapses the selection.
        /// </summary>
        private void InsertText(string text)
        {
            int offset = Editor.SelectionStart;
            Editor.SelectedText = text;
            Editor.Focus();
            Editor.SelectionLength = 0;
        }

        /// <summary>
        /// Overwrites the hovered image element's text from AbsoluteImageOffset with a new tag,
        /// keeping whatever precedes it on the line.
        /// </summary>
        private void ChangeImage()
        {
            string imagepath = OpenImageDialog();
            if (string.IsNullOrEmpty(imagepath))
                return;

            imagepath = GetRelativePath(imagepath);
            Editor.Select(AbsoluteImageOffset, ImageObject.DocumentLength);
            Editor.SelectedText = $"<img src=\"{imagepath}\">";
        }

        #region Context Menu String

        private static System.Windows.Forms.OpenFileDialog _openFileDialogAttachData;
        private static System.Windows.Forms.OpenFileDialog _openImageDialog;
        private static System.Windows.Forms.OpenFileDialog _openFileDialogAll;

        private TextViewPosition? _lastViewPos = null;
        private string _mouseStringIdentifier = null;
        private bool _isOverBoolean = false;
        private string _mouseFilename = null;
        private bool _MouseOverImage = false;
        private InlineObjectElement ImageObject = null;
        private bool _MouseOverFileCommand = false;
        private InsightWindowParser.TokenGroupIdentification _MethodGroup = null;
        private bool CanSetAttachedFile = false;
        private AttachedData _CurrentAttachedData = null;
        /// <summary>
        /// Public delegate field called right after LoadFormula has set the text, before foldings,
        /// attachments and breakpoints are applied.
        /// </summary>
        public Action<SingleFormelEditor> FormulaLoaded;

        /// <summary>
        /// Replaces the hovered string's file name with a chosen file. For a zip archive, one
        /// formula is picked in a dialog and joined to the archive path with environment variables
        /// substituted. The replacement skips the quote at each end, so a token at 12 with length
        /// 10 replaces 8 characters from 13; negative values are clamped to 0.
        /// </summary>
        private void tsmiSetFilename_Click(object sender, EventArgs e)
        {
            try
            {
                var result = FileHelper.ShowDialog(_openFileDialogAll, "SetFilenameDialog", ExperimentHandle.ExperimentPath);
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    string filename = _openFileDialogAll.FileName;
                    string extension = System.IO.Path.GetExtension(filename);
                    if (extension.Equals(".zip"))
                    {
                        using (FormulaSelectionDialog dialog = new FormulaSelectionDialog())
                        {
                            dialog.SingleCheck = true;
                            dialog.ArchiveFilepath = filename;
                            dialog.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                            var dialogResult = dialog.ShowDialog();
                            if (dialogResult == System.Windows.Forms.DialogResult.OK)
                            {
                                string path = EnvironmentPathManager.Instance.ReplaceWithEnvironmentVariables(_openFileDialogAll.FileName, false);
                                filename = dialog.CheckedFormulas[0];
                                filename = System.IO.Path.Combine(path, filename);
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    ReplaceText(_mouseStringPos + 1 > 0 ? _mouseStringPos + 1 : 0, _mouseStringLength - 2 > 0 ? _mouseStringLength - 2 : 0, FormulaUtils.ReplaceFilename(filename));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces a span, puts the caret after the new text and clears the hover state. It
        /// discards the current parse result and restarts the timer so the change is parsed. Any
        /// error is ignored.
        /// </summary>
        private void ReplaceText(int pos, int length, string text)
        {
            try
            {
                Editor.Select(pos, length);
                Editor.SelectedText = text;
                Editor.SelectionLength = 0;
                Editor.SelectionStart = pos + text.Length;
                SetToDefault();
                _syntaxResult = null;
                _delayTimer.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Formula files open in a new editor through OpenNewEditor; other files open through
        /// ApplicationHelper. The decision uses the flag that was set when the menu opened.
        /// </summary>
        private void OpenFormulaOrApplication()
        {
            if (!String.IsNullOrEmpty(_mouseFilename))
            {
                if (_mouseFilenameIsFormula)
                {
                    RaiseOpenNewEditorEvent(_mouseFilename);
                    return;
                }
                ApplicationHelper.Open(_mouseFilename);
            }
        }

        /// <summary>
        /// The open entry is shown only when the hovered string resolved to a file name, and its
        /// text depends on whether that file is a formula.
        /// </summary>
        private void ContextMenuStringOpening()
        {
            _mouseFilenameIsFormula = false;
            if (!String.IsNullOrEmpty(_mouseFilename))
            {
                tsmiOpenNotepad.Visible = true;
                _mouseFilenameIsFormula = CheckFileFormat(_mouseFilename);
                if (_mouseFilenameIsFormula)
                {
                    tsmiOpenNotepad.Text = FormulaEditor.LoadFormula;
                }
                else
                {
                    tsmiOpenNotepad.Text = FormulaEditor.LoadFile;
                }
            }
            else
            {
                tsmiOpenNotepad.Visible = false;
            }
        }

        /// <summary>
        /// Only .fnc and .for count as formula files, compared case-sensitively.
        /// </summary>
        private bool CheckFileFormat(string filepath)
        {
            string extension = System.IO.Path.GetExtension(filepath);

            if ((extension.Equals(".fnc")) || (extension.Equals(".for")))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool _mouseFilenameIsFormula = false;
        /// <summary>
        /// Function name still waiting for a jump; it is retried after every completed parse until
        /// a call node with that name exists.
        /// </summary>
        private string _bufferFunctionName = null;

        /// <summary>
        /// Asks the manager to activate this editor by its full path, then selects the span and
        /// scrolls to its line and column.
        /// </summary>
        public void SelectError(int start, int length)
        {
            try
            {
                Manager.SetActiveFormulaEditor(FullFilepath);
                Editor.Select(start, length);
                TextLocation loc = Editor.TextArea.TextView.Document.GetLocation(start);
                DocumentLine line = Editor.Document.GetLineByOffset(start);
                int lineNr = line.LineNumber;
                Editor.ScrollTo(lineNr, loc.Column);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        private void goToFunctionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_lastViewPos != null)
                GoToFunction(Editor, _lastViewPos.Value);
        }

        /// <summary>
        /// Finds the user-function node under the clicked offset, both ends inclusive, and asks the
        /// owner to open that function's source file and jump to its name.
        /// </summary>
        private void GoToFunction(TextEditor editor, TextViewPosition viewPos)
        {
            int offset = editor.Document.GetOffset(viewPos.Line, viewPos.Column);
            TIpUserFuncTreeNode iPUserNode = _cachedSyntaxResults.UserFuncs.Find(delegate (TIpUserFuncTreeNode item) {
                return (item.NodeStart <= offset && offset <= item.NodeEnd);
            });
            if (iPUserNode != null)
            {
                RaiseOpenNewEditorEvent(iPUserNode.Method.SourcePath, iPUserNode.Name);
            }
        }

        /// <summary>
        /// Looks the name up in the call stack of the last parse, ignoring case. If found, it
        /// scrolls there and clears the pending name; otherwise the name is kept for the next
        /// completed parse. An empty name returns without touching the pending name.
        /// </summary>
        public void GoToFunction(string functionName)
        {
            if (string.IsNullOrEmpty(functionName))
                return;
            if (_cachedSyntaxResults == null)
                return;

            TIpCallMethodNode iPUserNode = _cachedSyntaxResults.CallStack.Find(delegate (TIpCallMethodNode item) {
                return item.Name.ToLower().Equals(functionName.ToLower());
            });
            if (iPUserNode != null)
            {
                Editor.ScrollTo(iPUserNode.LineNr, 0);
                _bufferFunctionName = null;
            }
            else
            {
                _bufferFunctionName = functionName;
            }
        }

        #endregion

        #endregion

        #region Syntax Parsing

        /// <summary>
        /// Starting the timer only schedules a parse; nothing happens after the timer was cleared
        /// in Dispose.
        /// </summary>
        public void UpdateSyntax()
        {
            if (DelayTimer != null)
            {
                DelayTimer.Start();
            }
        }

        public void StopUpdatingSyntax()
        {
            if (DelayTimer != null)
            {
                DelayTimer.Stop();
            }
        }

        /// <summary>
        /// Passes a snapshot of path and text to the background parse. When a parse is already
        /// running, the request is deferred through the timer instead of being queued.
        /// </summary>
        private void CheckSyntaxErrors(TextEditor editor)
        {
            if (editor != null)
            {
                if (!_highlightWorker.IsBusy)
                {
                    _highlightWorker.StartAsync(
                        new ParserInfo(FullFilepath, editor.Text, editor));
                }
                else
                {
                    UpdateSyntax();
                }
            }
        }

        private void _highlightWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs in the worker's DoWork, away from the UI thread, using only the text snapshot
            // in ParserInfo.
            e.Result = UpdateDocumentParser(e.Argument as ParserInfo);
        }

        /// <summary>
        /// Carries both parse outputs back to the completion handler in one result object.
        /// </summary>
        internal class DocumentParserResult
        {
            public DocumentParserResult(ParserResult syntaxResult, List<TIpBlockTreeNode> foldingResult)
            {
                SyntaxResult = syntaxResult;
                FoldingResult = foldingResult;
            }

            public ParserResult SyntaxResult { get; }
            public List<TIpBlockTreeNode> FoldingResult { get; }
        }

        /// <summary>
        /// Produces the syntax result, tagged with its editor, and the folding blocks for one
        /// snapshot. Any parse exception is ignored, so either part can be null.
        /// </summary>
        private DocumentParserResult UpdateDocumentParser(ParserInfo parserInfo)
        {
            ParserResult syntaxResult = null;
            List<TIpBlockTreeNode> result = null;
            try
            {
                if (parserInfo.Editor != null)
                {
                    string formula = parserInfo.Formula;

                    Parser parser = new Parser(parserInfo.Filepath, ExperimentHandle.ExperimentPath, Manager.TraceMath, null, true);
                    parser.Parse0(parserInfo.Filepath, formula);

                    syntaxResult = parser.CopyParserData();
                    syntaxResult.Tag = parserInfo.Editor;

                    #region FoldingParser

                    this._foldingParser = new FoldingParser();

                    result = _foldingParser.Parse(formula);


                    #endregion
                }
            }
            catch (Exception)
            {
            }
            return new DocumentParserResult(syntaxResult, result);
        }

        /// <summary>
        /// Stores the result, using an empty ParserResult when parsing failed, and keeps a copy for
        /// UI lookups. It refreshes the manager's error list and the error highlights, rebuilds the
        /// user-function list and updates foldings. Finally it retries any pending jump to a
        /// function.
        /// </summary>
        private void _highlightWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                DocumentParserResult result = e.Result as DocumentParserResult;
                if (result == null)
                {
                    return;
                }
                _syntaxResult = result.SyntaxResult;
                if (_syntaxResult == null)
                {
                    _syntaxResult = new ParserResult();
                }
                this._cachedSyntaxResults = _syntaxResult.Copy();
                var te = (TextEditor)result.SyntaxResult.Tag;
                TextSegmentCollection<TextSegment> textSegmentCollection = new TextSegmentCollection<TextSegment>(te.Document);

                // The main formula's errors are filed under a null id and other formulas under
                // their FormulaId; the entries for that key are cleared before they are added
                // again.
                Manager.ErrorControl.ClearErrors(IsMainFormula ? null : _syntaxResult.FormulaId, true);

                foreach (Parser.ESyntaxError error in _cachedSyntaxResults.ErrorStack)
                {
                    TextSegment textSegment = new TextSegment();
                    textSegment.StartOffset = error.ErrPos;
                    textSegment.Length = error.ErrLen;
                    textSegmentCollection.Add(textSegment);

                    Manager.ErrorControl.AddError(IsMainFormula ? null : _cachedSyntaxResults.FormulaId, Path.GetFileName(FullFilepath), error.ErrDateTime, error.ErrLine, error.ErrPos, error.ErrLen, error.ErrText, error.SourcePath, "", false);
                }

                this._userSpecificFunctionList.Clear();
                foreach (TIpCallMethodNode method in _cachedSyntaxResults.CallStack)
                {
                    TFuncRec y = FormulaUtils.CreateFuncRec(method);
                    this._userSpecificFunctionList.Add(y);
                }

                ErrorHighlightRenderer errorRenderer = TextEditorUtils.GetErrorRenderer(te);

                if (textSegmentCollection.Count > 0)
                    errorRenderer.SetHighlight(textSegmentCollection);
                else
                    errorRenderer.ClearHighlight();

                // FoldingEventhandling
                UpdateFoldingManager(te, result.FoldingResult);
            }
            catch (Exception)
            {
            }

            GoToFunction(_bufferFunctionName);
        }

        #endregion

        #endregion

        #endregion

        #region IControlDrawing Members

        public void DrawOn(GdiDrawingContext context, System.Drawing.RectangleF rect)
        {
        }

        /// <summary>
        /// Reports the control's current client size as a floating-point size.
        /// </summary>
        public System.Drawing.SizeF CurrentSizeOnScreen
        {
            get { return new System.Drawing.SizeF(Size.Width, Size.Height); }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Owns the context menus created in InitializeComponent and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private System.Windows.Forms.ContextMenuStrip contextMenuImage;
        private System.Windows.Forms.ContextMenuStrip contextMenuTextField;
        private System.Windows.Forms.ToolStripMenuItem tsmiUndo;
        private System.Windows.Forms.ToolStripMenuItem tsmiRedo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripMenuItem tsmiSelectAll;
        private System.Windows.Forms.ToolStripMenuItem tsmiCopy;
        private System.Windows.Forms.ToolStripMenuItem tsmiPaste;
        private System.Windows.Forms.ToolStripMenuItem tsmiCut;
        private System.Windows.Forms.ToolStripMenuItem tsmiSearch;
        private System.Windows.Forms.ToolStripMenuItem tsmiReplace;
        private System.Windows.Forms.ToolStripMenuItem tsmiRename;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.ToolStripMenuItem tsmiComment;
        private System.Windows.Forms.ToolStripMenuItem tsmiRemoveComment;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator18;
        private System.Windows.Forms.ToolStripMenuItem tsmiIndentLines;
        private System.Windows.Forms.ToolStripMenuItem tsmiUnindentLines;
        private System.Windows.Forms.ToolStripMenuItem formatCodeToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
        private System.Windows.Forms.ToolStripMenuItem insertImageToolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator19;
        private System.Windows.Forms.ToolStripMenuItem attachDataToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeAttachedDataToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showDataToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem changeImageToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuString;
        private System.Windows.Forms.ToolStripMenuItem tsmiSetFilename;
        private System.Windows.Forms.ToolStripMenuItem tsmiOpenNotepad;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripFileCommand;
        private System.Windows.Forms.ContextMenuStrip contextBooleanValues;
        private System.Windows.Forms.ToolStripMenuItem trueToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem falseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem goToFunctionToolStripMenuItem;

        /// <summary>
        /// Creates the ElementHost and the context menus, applies the localized resources and wires
        /// each menu item to its Click handler. The host is given no child here; CreateTextEditor
        /// sets it later.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SingleFormelEditor));
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.contextMenuImage = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.changeImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuTextField = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiRedo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCut = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiReplace = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiRename = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiComment = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiRemoveComment = new System.Windows.Forms.ToolStripMenuItem();
            this.goToFunctionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiIndentLines = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiUnindentLines = new System.Windows.Forms.ToolStripMenuItem();
            this.formatCodeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.insertImageToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator19 = new System.Windows.Forms.ToolStripSeparator();
            this.attachDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeAttachedDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuString = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiSetFilename = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOpenNotepad = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripFileCommand = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextBooleanValues = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.trueToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.falseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuImage.SuspendLayout();
            this.contextMenuTextField.SuspendLayout();
            this.contextMenuString.SuspendLayout();
            this.contextBooleanValues.SuspendLayout();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.BackColor = System.Drawing.SystemColors.ButtonShadow;
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // contextMenuImage
            // 
            resources.ApplyResources(this.contextMenuImage, "contextMenuImage");
            this.contextMenuImage.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.changeImageToolStripMenuItem});
            this.contextMenuImage.Name = "contextMenuImage";
            // 
            // changeImageToolStripMenuItem
            // 
            resources.ApplyResources(this.changeImageToolStripMenuItem, "changeImageToolStripMenuItem");
            this.changeImageToolStripMenuItem.Name = "changeImageToolStripMenuItem";
            this.changeImageToolStripMenuItem.Click += new System.EventHandler(this.changeImageToolStripMenuItem_Click);
            // 
            // contextMenuTextField
            // 
            resources.ApplyResources(this.contextMenuTextField, "contextMenuTextField");
            this.contextMenuTextField.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiUndo,
            this.tsmiRedo,
            this.toolStripSeparator12,
            this.tsmiSelectAll,
            this.tsmiCopy,
            this.tsmiPaste,
            this.tsmiCut,
            this.tsmiSearch,
            this.tsmiReplace,
            this.tsmiRename,
            this.toolStripSeparator13,
            this.tsmiComment,
            this.tsmiRemoveComment,
            this.goToFunctionToolStripMenuItem,
            this.toolStripSeparator18,
            this.tsmiIndentLines,
            this.tsmiUnindentLines,
            this.formatCodeToolStripMenuItem1,
            this.toolStripSeparator15,
            this.insertImageToolStripMenuItem1,
            this.toolStripSeparator19,
            this.attachDataToolStripMenuItem,
            this.removeAttachedDataToolStripMenuItem,
            this.showDataToolStripMenuItem});
            this.contextMenuTextField.Name = "contextMenuTextField";
            // 
            // tsmiUndo
            // 
            resources.ApplyResources(this.tsmiUndo, "tsmiUndo");
            this.tsmiUndo.Name = "tsmiUndo";
            this.tsmiUndo.Click += new System.EventHandler(this.tsmiUndo_Click);
            // 
            // tsmiRedo
            // 
            resources.ApplyResources(this.tsmiRedo, "tsmiRedo");
            this.tsmiRedo.Name = "tsmiRedo";
            this.tsmiRedo.Click += new System.EventHandler(this.tsmiRedo_Click);
            // 
            // toolStripSeparator12
            // 
            resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            // 
            // tsmiSelectAll
            // 
            resources.ApplyResources(this.tsmiSelectAll, "tsmiSelectAll");
            this.tsmiSelectAll.Name = "tsmiSelectAll";
            this.tsmiSelectAll.Click += new System.EventHandler(this.tsmiSelectAll_Click);
            // 
            // tsmiCopy
            // 
            resources.ApplyResources(this.tsmiCopy, "tsmiCopy");
            this.tsmiCopy.Name = "tsmiCopy";
            this.tsmiCopy.Click += new System.EventHandler(this.tsmiCopy_Click);
            // 
            // tsmiPaste
            // 
            resources.ApplyResources(this.tsmiPaste, "tsmiPaste");
            this.tsmiPaste.Name = "tsmiPaste";
            this.tsmiPaste.Click += new System.EventHandler(this.tsmiPaste_Click);
            // 
            // tsmiCut
            // 
            resources.ApplyResources(this.tsmiCut, "tsmiCut");
            this.tsmiCut.Name = "tsmiCut";
            this.tsmiCut.Click += new System.EventHandler(this.tsmiCut_Click);
            // 
            // tsmiSearch
            // 
            resources.ApplyResources(this.tsmiSearch, "tsmiSearch");
            this.tsmiSearch.Name = "tsmiSearch";
            this.tsmiSearch.Click += new System.EventHandler(this.tsmiSearch_Click);
            // 
            // tsmiReplace
            // 
            resources.ApplyResources(this.tsmiReplace, "tsmiReplace");
            this.tsmiReplace.Name = "tsmiReplace";
            this.tsmiReplace.Click += new System.EventHandler(this.tsmiReplace_Click);
            // 
            // tsmiRename
            // 
            resources.ApplyResources(this.tsmiRename, "tsmiRename");
            this.tsmiRename.Name = "tsmiRename";
            this.tsmiRename.Click += new System.EventHandler(this.tsmiRename_Click);
            // 
            // toolStripSeparator13
            // 
            resources.ApplyResources(this.toolStripSeparator13, "toolStripSeparator13");
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            // 
            // tsmiComment
            // 
            resources.ApplyResources(this.tsmiComment, "tsmiComment");
            this.tsmiComment.Name = "tsmiComment";
            this.tsmiComment.Click += new System.EventHandler(this.tsmiComment_Click);
            // 
            // tsmiRemoveComment
            // 
            resources.ApplyResources(this.tsmiRemoveComment, "tsmiRemoveComment");
            this.tsmiRemoveComment.Name = "tsmiRemoveComment";
            this.tsmiRemoveComment.Click += new System.EventHandler(this.tsmiRemoveComment_Click);
            // 
            // goToFunctionToolStripMenuItem
            // 
            resources.ApplyResources(this.goToFunctionToolStripMenuItem, "goToFunctionToolStripMenuItem");
            this.goToFunctionToolStripMenuItem.Name = "goToFunctionToolStripMenuItem";
            this.goToFunctionToolStripMenuItem.Click += new System.EventHandler(this.goToFunctionToolStripMenuItem_Click);
            // 
            // toolStripSeparator18
            // 
            resources.ApplyResources(this.toolStripSeparator18, "toolStripSeparator18");
            this.toolStripSeparator18.Name = "toolStripSeparator18";
            // 
            // tsmiIndentLines
            // 
            resources.ApplyResources(this.tsmiIndentLines, "tsmiIndentLines");
            this.tsmiIndentLines.Name = "tsmiIndentLines";
            this.tsmiIndentLines.Click += new System.EventHandler(this.tsmiIndentLines_Click);
            // 
            // tsmiUnindentLines
            // 
            resources.ApplyResources(this.tsmiUnindentLines, "tsmiUnindentLines");
            this.tsmiUnindentLines.Name = "tsmiUnindentLines";
            this.tsmiUnindentLines.Click += new System.EventHandler(this.tsmiUnindentLines_Click);
            // 
            // formatCodeToolStripMenuItem1
            // 
            resources.ApplyResources(this.formatCodeToolStripMenuItem1, "formatCodeToolStripMenuItem1");
            this.formatCodeToolStripMenuItem1.Name = "formatCodeToolStripMenuItem1";
            this.formatCodeToolStripMenuItem1.Click += new System.EventHandler(this.formatCodeToolStripMenuItem1_Click);
            // 
            // toolStripSeparator15
            // 
            resources.ApplyResources(this.toolStripSeparator15, "toolStripSeparator15");
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            // 
            // insertImageToolStripMenuItem1
            // 
            resources.ApplyResources(this.insertImageToolStripMenuItem1, "insertImageToolStripMenuItem1");
            this.insertImageToolStripMenuItem1.Name = "insertImageToolStripMenuItem1";
            this.insertImageToolStripMenuItem1.Click += new System.EventHandler(this.insertImageToolStripMenuItem1_Click);
            // 
            // toolStripSeparator19
            // 
            resources.ApplyResources(this.toolStripSeparator19, "toolStripSeparator19");
            this.toolStripSeparator19.Name = "toolStripSeparator19";
            // 
            // attachDataToolStripMenuItem
            // 
            resources.ApplyResources(this.attachDataToolStripMenuItem, "attachDataToolStripMenuItem");
            this.attachDataToolStripMenuItem.Name = "attachDataToolStripMenuItem";
            this.attachDataToolStripMenuItem.Click += new System.EventHandler(this.attachDataToolStripMenuItem_Click);
            // 
            // removeAttachedDataToolStripMenuItem
            // 
            resources.ApplyResources(this.removeAttachedDataToolStripMenuItem, "removeAttachedDataToolStripMenuItem");
            this.removeAttachedDataToolStripMenuItem.Name = "removeAttachedDataToolStripMenuItem";
            this.removeAttachedDataToolStripMenuItem.Click += new System.EventHandler(this.removeAttachedDataToolStripMenuItem_Click);
            // 
            // showDataToolStripMenuItem
            // 
            resources.ApplyResources(this.showDataToolStripMenuItem, "showDataToolStripMenuItem");
            this.showDataToolStripMenuItem.Name = "showDataToolStripMenuItem";
            this.showDataToolStripMenuItem.Click += new System.EventHandler(this.showDataToolStripMenuItem_Click);
            // 
            // contextMenuString
            // 
            resources.ApplyResources(this.contextMenuString, "contextMenuString");
            this.contextMenuString.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSetFilename,
            this.tsmiOpenNotepad});
            this.contextMenuString.Name = "contextMenuString";
            this.contextMenuString.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuString_Opening);
            // 
            // tsmiSetFilename
            // 
            resources.ApplyResources(this.tsmiSetFilename, "tsmiSetFilename");
            this.tsmiSetFilename.Name = "tsmiSetFilename";
            this.tsmiSetFilename.Click += new System.EventHandler(this.tsmiSetFilename_Click);
            // 
            // tsmiOpenNotepad
            // 
            resources.ApplyResources(this.tsmiOpenNotepad, "tsmiOpenNotepad");
            this.tsmiOpenNotepad.Name = "tsmiOpenNotepad";
            this.tsmiOpenNotepad.Click += new System.EventHandler(this.tsmiOpenNotepad_Click);
            // 
            // contextMenuStripFileCommand
            // 
            resources.ApplyResources(this.contextMenuStripFileCommand, "contextMenuStripFileCommand");
            this.contextMenuStripFileCommand.Name = "contextMenuStripFileCommand";
            // 
            // contextBooleanValues
            // 
            resources.ApplyResources(this.contextBooleanValues, "contextBooleanValues");
            this.contextBooleanValues.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.trueToolStripMenuItem,
            this.falseToolStripMenuItem});
            this.contextBooleanValues.Name = "contextBooleanValues";
            // 
            // trueToolStripMenuItem
            // 
            resources.ApplyResources(this.trueToolStripMenuItem, "trueToolStripMenuItem");
            this.trueToolStripMenuItem.Name = "trueToolStripMenuItem";
            this.trueToolStripMenuItem.Click += new System.EventHandler(this.trueToolStripMenuItem_Click);
            // 
            // falseToolStripMenuItem
            // 
            resources.ApplyResources(this.falseToolStripMenuItem, "falseToolStripMenuItem");
            this.falseToolStripMenuItem.Name = "falseToolStripMenuItem";
            this.falseToolStripMenuItem.Click += new System.EventHandler(this.falseToolStripMenuItem_Click);
            // 
            // SingleFormelEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost1);
            this.Name = "SingleFormelEditor";
            this.contextMenuImage.ResumeLayout(false);
            this.contextMenuTextField.ResumeLayout(false);
            this.contextMenuString.ResumeLayout(false);
            this.contextBooleanValues.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
