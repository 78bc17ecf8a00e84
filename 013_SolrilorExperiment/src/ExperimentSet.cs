/*
 * Manages an experiment stored as a zip archive and exposes its parts as typed content files:
 * layout, auto sequence, hardware settings, color settings, the Settings.xml settings object and a
 * set of formula files. The static OpenExperimentSet overloads keep a shared registry of opened
 * sets, matched by path ignoring case. Asking for a path that is already open returns the same
 * instance with its reference count raised, and Dispose only tears it down when the count reaches
 * zero. Initialize opens the container, hooks its events, opens settings first (formula edits and
 * the snapshot step read Settings.IsProtected), then the other parts, creates a snapshot and
 * attaches BeforeSaving handlers that call CheckSaving. The Formulas dictionary mirrors the
 * .for/.fnc entries, and two static hooks let the host fill newly created parts and convert old
 * .aut content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Compression;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing;

namespace Solrilor.Experiment
{
    public class ExperimentSet : IDisposable
    {
        /// <summary>
        /// Registry of sets opened through Initialize. OpenExperimentSet and GetExperimentSet
        /// search it by Filepath ignoring case, and Dispose removes a set once its reference count
        /// drops to zero. Validation-only sets built by the onlyCheckIfValid constructor are never
        /// added.
        /// </summary>
        private static ListWithEvents<ExperimentSet> _openedSets = new ListWithEvents<ExperimentSet>();

        /// <summary>
        /// While true, removing or clearing Formulas only detaches handlers and leaves the entries
        /// in the zip. Dispose and UpdateFormulas set it so that emptying the dictionary does not
        /// delete files.
        /// </summary>
        private bool _doNotRemoveFiles;
        /// <summary>
        /// Copied into IgnoreCheck of the four cached content files by the IgnoreProtection setter.
        /// _formulas_BeforeDictionaryChanging also reads it to let formula edits through on
        /// protected sets.
        /// </summary>
        private bool _ignoreProtection;
        /// <summary>
        /// Set only by the validation constructor; once true, IsHealthy returns true without
        /// inspecting any content.
        /// </summary>
        private bool _isValid;

        /// <summary>
        /// Stores the mode the caller asked for. Initialize may then open the zip read-only,
        /// because it downgrades only its local parameter.
        /// </summary>
        private FileAccess _accessMode;

        /// <summary>
        /// Stays null when the zip could not be opened and is set to null again by Dispose; many
        /// members dereference it without a check.
        /// </summary>
        private ZipContainer _zipContainer;

        /// <summary>
        /// Cached layout and auto sequence contents, created or opened in Initialize, detached and
        /// nulled in Dispose.
        /// </summary>
        private ZipContentFile<string> _layoutZipContent;
        private ZipContentFile<string> _autoSequenceZipContent;

        private ZipContentFile<string> _hardwareSettingsZipContent;
        private ZipContentFile<string> _colorSettingsZipContent;

        /// <summary>
        /// XML-serialized settings entry. Its Content.IsProtected gates renaming, saving, snapshot
        /// writing and formula edits.
        /// </summary>
        private ZipContentFile<ExperimentSetSettings> _settingsZipContent;

        /// <summary>
        /// Entry name of the settings XML at the zip root, shared by Initialize and the validation
        /// constructor.
        /// </summary>
        public const String SettingsFilename = "Settings.xml";
        /// <summary>
        /// Snapshot names: CreateSnapshot converts an existing bitmap snapshot to the JPEG name and
        /// removes the bitmap when the conversion succeeds.
        /// </summary>
        public const String SnapshotFilename = "Snapshot.bmp";
        public const String SnapshotFilenameJpg = "Snapshot.jpg";

        /// <summary>
        /// Optional callback given to OpenExperimentSet. _zipContainer_EntriesChanged calls it
        /// after the public EntriesChanged event, passing the container as sender rather than this
        /// set.
        /// </summary>
        private Action<Object, EntryEventArgs> _entriesChanged;

        /// <summary>
        /// custom action to initiate default content
        /// </summary>
        public static DefaultContent CreateDefaultContent;

        /// <summary>
        /// Action to convert xml content, when ex workspace version bigger then currently used version
        /// </summary>
        public static Func<ExperimentEventOptions, String, String> ConvertContent;

        /// <summary>
        /// Number of holders. Initialize adds 1, a successful open in the validation constructor
        /// adds 1, and each OpenExperimentSet that finds the set already registered adds 1.
        /// Example: opened twice gives 2; the first Dispose brings it to 1 and returns, the second
        /// brings it to 0 and releases everything.
        /// </summary>
        private int _referenceCount;

        public delegate void DefaultContent(DefaultContentConfiguration settings);

        /// <summary>
        /// Full load with no entries-changed callback.
        /// </summary>
        private ExperimentSet(String filepath, FileAccess accessMode)
            : this(filepath, accessMode, null)
        {
        }

        /// <summary>
        /// Keys are the zip entry names of formula files and values their text. The handlers
        /// attached in Initialize write each change back to the zip.
        /// </summary>
        private DictionaryWithEvents<string, string> _formulas = new DictionaryWithEvents<string, string>();

        /// <summary>
        /// The callback is stored before Initialize hooks the container's EntriesChanged event, so
        /// it is forwarded for every change from then on.
        /// </summary>
        private ExperimentSet(String filepath, FileAccess accessMode, Action<Object, EntryEventArgs> entriesChanged)
        {
            this._entriesChanged = entriesChanged;
            Initialize(filepath, accessMode);
        }

        /// <summary>
        /// Validation-only constructor. With onlyCheckIfValid false it returns at once, leaving no
        /// container (Filepath "" and IsFileReadOnly true). Otherwise it opens the zip for reading
        /// and checks the required entries into _isValid. It hooks no events, opens no cached parts
        /// except settings and never registers in _openedSets. Example: a zip with .lay, .aut,
        /// .tps.xml and .ctf but no .mfc passes, because either .aut or .mfc is enough.
        /// </summary>
        private ExperimentSet(String filepath, Boolean onlyCheckIfValid)
        {
            if(!onlyCheckIfValid)
            {
                return;
            }

            // An open failure marks the set invalid and leaves the reference count at 0.
            try
            {
                this._zipContainer = ZipContainerManager.OpenZipForRead(filepath);
            }
            catch(Exception)
            {
                this._isValid = false;
                return;
            }
            
            // Counted so that the Dispose call in CheckExperimentSet brings the count back to 0
            // and releases the container.
            _referenceCount++;

            // check if valid file configuration
            this._isValid = true;

            // check if there is a layout
            String fullname = _zipContainer.Find(".lay");
            // Each check is combined with &=, so one missing entry makes the result false even
            // though the later checks still run.
            this._isValid &= !String.IsNullOrEmpty(fullname);

            // check if there is at least .aut or .mfc
            this._isValid &= !String.IsNullOrEmpty(_zipContainer.Find(".mfc"))
                             || !String.IsNullOrEmpty(_zipContainer.Find(".aut"));

            // check if there is hardware settings
            fullname = _zipContainer.Find(".tps.xml");
            this._isValid &= !String.IsNullOrEmpty(fullname);

            // ensure color .ctf
            fullname = _zipContainer.Find(".ctf");
            this._isValid &= !String.IsNullOrEmpty(fullname);

            // open settings
            _settingsZipContent = _zipContainer.CreateOrOpenContent<ExperimentSetSettings>(SettingsFilename, ZipContentType.Xml);
            // Validity also requires the settings content to be available as an
            // ExperimentSetSettings object.
            this._isValid &= _settingsZipContent != null;
        }

        public Boolean IsFileReadOnly
        {
            get
            {
                // if the file does not exist it is readonly
                return _zipContainer == null || _zipContainer.ReadOnly;
            }
        }

        public ZipContainer ZipContainer
        {
            get
            {
                return _zipContainer;
            }
        }

        public String Filepath
        {
            get
            {
                // Returning "" instead of null lets the registry lookups call Equals on every
                // registered set, including one whose container is gone.
                if (_zipContainer == null)
                {
                    return "";
                }

                return _zipContainer.Filepath;
            }
            set
            {
                // Renaming is silently skipped for protected sets; IgnoreProtection is not
                // consulted here. This needs loaded settings, so it fails on a validation-only or
                // disposed set.
                if (!this.Settings.IsProtected)
                {
                    this._zipContainer.RenameZip(value);
                    // Listeners learn of the new name only after the container has renamed the
                    // zip.
                    RaiseExperimentSetRenamedEvent();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Layout Filepath contained in Zip
        /// </summary>
        public String LayoutFilepath
        {
            get
            {
                // Name of the layout entry inside the zip, not a path on disk.
                return _layoutZipContent.Fullname;
            }
            set
            {
                _layoutZipContent.Fullname = value;
            }
        }

        /// <summary>
        /// Gets the full path to the layout file
        /// </summary>
        public String LayoutFilepathFull
        {
            get
            {
                // Joins the zip path and the entry name, for example "C:\exp\run1.zip" and
                // "run1.lay" give "C:\exp\run1.zip\run1.lay", which points inside the archive.
                // When there is no container, Filepath is "" and only the entry name is returned.
                return Path.Combine(Filepath, LayoutFilepath);
            }
        }

        /// <summary>
        /// Gets or sets the Layout String contained in Zip. See also: LayoutFilepath
        /// </summary>
        public String Layout
        {
            get
            {
                // Requires a fully loaded set; after Dispose the backing field is null.
                return _layoutZipContent.Content;
            }
            set
            {
                _layoutZipContent.Content = value;
            }
        }

        /// <summary>
        /// Gets or Sets the AutoSequenceFilepath contained in Zip
        /// </summary>
        public String AutoSequenceFilepath
        {
            get
            {
                return _autoSequenceZipContent.Fullname;
            }
            set
            {
                _autoSequenceZipContent.Fullname = value;
            }
        }

        /// <summary>
        /// Gets the full path to the AutoSequenceFile
        /// </summary>
        public String AutoSequenceFilepathFull
        {
            get
            {
                return Path.Combine(Filepath, AutoSequenceFilepath);
            }
        }

        public String AutoSequence
        {
            get
            {
                return _autoSequenceZipContent.Content;
            }
            set
            {
                _autoSequenceZipContent.Content = value;
            }
        }

        /// <summary>
        /// Edits write through to the zip. Add and ChangedItem create or update the entry, while
        /// Remove and Clear delete it. _formulas_BeforeDictionaryChanging cancels any of these when
        /// the settings are protected and protection is not ignored.
        /// </summary>
        public DictionaryWithEvents<string, string> Formulas
        {
            get
            {
                return _formulas;
            }
        }

        public String HardwareSettingsFilepath
        {
            get
            {
                return this._hardwareSettingsZipContent.Fullname;
            }
            set
            {
                this._hardwareSettingsZipContent.Fullname = value;
            }
        }

        public String HardwareSettingsFilepathFull
        {
            get
            {
                return Path.Combine(Filepath, HardwareSettingsFilepath);
            }
        }

        public String HardwareSettings
        {
            get
            {
                return this._hardwareSettingsZipContent.Content;
            }
            set
            {
                this._hardwareSettingsZipContent.Content = value;
            }
        }

        public String ColorSettingsFilepath
        {
            get
            {
                return this._colorSettingsZipContent.Fullname;
            }
            set
            {
                this._colorSettingsZipContent.Fullname = value;
            }
        }

        public String ColorSettingsFilepathFull
        {
            get
            {
                return Path.Combine(Filepath, ColorSettingsFilepath);
            }
        }

        public String ColorSettings
        {
            get
            {
                return this._colorSettingsZipContent.Content;
            }
            set
            {
                _colorSettingsZipContent.Content = value;
            }
        }

        public Boolean IsSettingsValid
        {
            get
            {
                // False on a validation-only set that never loaded settings, or after Dispose.
                return _settingsZipContent != null;
            }
        }

        public ExperimentSetSettings Settings
        {
            get
            {
                return this._settingsZipContent.Content;
            }
        }

        /// <summary>
        /// A set marked valid by the validation constructor is reported healthy at once. Otherwise
        /// every part is checked on the loaded content. Layout and color settings must be
        /// non-empty, while auto sequence and hardware settings only need to be non-null. Example:
        /// a layout entry holding "" makes the set unhealthy even when everything else is present.
        /// </summary>
        public Boolean IsHealthy
        {
            get
            {
                if (_isValid)
                {
                    return _isValid;
                }

                Boolean isValid = true;
                isValid &= this._zipContainer != null;
                isValid &= this._layoutZipContent != null
                           && Layout != null
                           && !String.IsNullOrEmpty(Layout);
                isValid &= this._autoSequenceZipContent != null
                           && AutoSequence != null;
                isValid &= this._hardwareSettingsZipContent != null
                           && this.HardwareSettings != null;
                isValid &= this._colorSettingsZipContent != null
                           && this.ColorSettings != null
                           && !String.IsNullOrEmpty(this.ColorSettings);
                isValid &= this._settingsZipContent != null
                           && Settings != null;

                return isValid;
            }
        }

        public ZipContainer Container
        {
            get
            {
                return _zipContainer;
            }
        }

        /// <summary>
        /// Has no effect on read-only or unopened sets. It does not touch the settings content,
        /// whose IgnoreCheck OpenSettings always sets to true, or the formula content files.
        /// </summary>
        public Boolean IgnoreProtection
        {
            get
            {
                return this._ignoreProtection;
            }
            set
            {
                if (this.IsFileReadOnly)
                {
                    return;
                }

                this._ignoreProtection = value;

                if (this._layoutZipContent != null)
                {
                    this._layoutZipContent.IgnoreCheck = this._ignoreProtection;
                }
                if (this._autoSequenceZipContent != null)
                {
                    this._autoSequenceZipContent.IgnoreCheck = this._ignoreProtection;
                }
                if (this._hardwareSettingsZipContent != null)
                {
                    this._hardwareSettingsZipContent.IgnoreCheck = this._ignoreProtection;
                }
                if (this._colorSettingsZipContent != null)
                {
                    this._colorSettingsZipContent.IgnoreCheck = this._ignoreProtection;
                }
            }
        }

        public event EventHandler<ZipContentArgs> ContentSaved;

        public event EventHandler<EntryEventArgs> EntriesChanged;

        public event EventHandler ExperimentSetRenamed;

        /// <summary>
        /// Event used to notify the owner about saving process, return you can disallow saving in some cases
        /// </summary>
        public event EventHandler<CheckSavingEventArgs> CheckSavingProcess;

        /// <summary>
        /// Raised with the property name whenever a property of the loaded ExperimentSetSettings
        /// reports a change.
        /// </summary>
        public event EventHandler<ExperimentSetEventArgs> SettingsChanged;

        /// <summary>
        /// Wraps the set and content file into a DefaultContentConfiguration. When no host hook is
        /// assigned nothing happens, and a newly created part keeps whatever the container gave it.
        /// </summary>
        public static void RaiseCreateDefaultContentEvent(ExperimentSet set, ZipContentFile<String> contentFile)
        {
            if (ExperimentSet.CreateDefaultContent != null)
            {
                ExperimentSet.CreateDefaultContent(new DefaultContentConfiguration(set, contentFile));
            }
        }

        public static void RaiseCreateDefaultContentEvent(DefaultContentConfiguration configuration)
        {
            if (ExperimentSet.CreateDefaultContent != null)
            {
                ExperimentSet.CreateDefaultContent(configuration);
            }
        }

        /// <summary>
        /// Without a converter the old XML is returned unchanged, so OpenAutoSequence then stores
        /// the .aut text as is.
        /// </summary>
        public static String RaiseConvertContentEvent(ExperimentEventOptions option, String oldXml)
        {
            if (ExperimentSet.ConvertContent != null)
            {
                return ExperimentSet.ConvertContent(option, oldXml);
            }

            return oldXml;
        }

        protected void RaiseExperimentSetRenamedEvent()
        {
            // The delegate is copied to a local so that an unsubscribe between the null check and
            // the call cannot make the call hit null.
            var tmp = this.ExperimentSetRenamed;
            if (tmp != null)
            {
                tmp(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Keeps Formulas in step with the archive: when the container reports that an entry was
        /// removed, the matching formula key is dropped. After that the change is re-raised to
        /// subscribers with this set as sender, and then to the open callback with the container as
        /// sender.
        /// </summary>
        void _zipContainer_EntriesChanged(Object sender, EntryEventArgs e)
        {
            ZipChangeType changeType = e.ChangeType;
            if (changeType == ZipChangeType.Remove && e.FileName != null)
            {
                Formulas.TryRemove(e.FileName);
            }

            if (EntriesChanged != null)
            {
                EntriesChanged(this, e);
            }

            if (_entriesChanged != null)
            {
                _entriesChanged(sender, e);
            }
        }

        protected void RaiseContentSavedEvent(ZipContentArgs args)
        {
            if (ContentSaved != null)
            {
                ContentSaved(this, args);
            }
        }

        protected void RaiseCheckSavingProcessEvent(CheckSavingEventArgs args)
        {
            if (this.CheckSavingProcess != null)
            {
                this.CheckSavingProcess(this, args);
            }
        }

        /// <summary>
        /// Runs after Formulas changed. Add and ChangedItem write the new value into the entry
        /// named by the key, creating it if needed. Remove and Clear detach this set's handlers
        /// from the entry and delete it from the zip unless _doNotRemoveFiles is set. Keys with no
        /// content file found are skipped.
        /// </summary>
        private void _formulas_DictionaryChanged(object sender, DictionaryChangedEventArgs<string, string> e)
        {
            ZipContentFile<string> content = null;

            switch (e.ChangeType)
            {
                case ChangeType.Add:
                    content = CreateOrOpenFormulaContent(e.Key);
                    if (content == null) break;
                    content.Content = e.Value;
                    break;
                case ChangeType.ChangedItem:
                    content = CreateOrOpenFormulaContent(e.Key);
                    if (content == null) break;
                    content.Content = e.Value;
                    break;
                case ChangeType.Remove:
                    // Only the content file's handlers and entry are touched here; when no content
                    // file is found for the key, the zip is left as it is.
                    content = _zipContainer.FindContentFile<String>(e.Key);
                    if (content == null) break;
                    content.BeforeSaving -= Item_BeforeSaving;
                    content.NameChanged -= zipContentFile_NameChanged;
                    if (!this._doNotRemoveFiles)
                    {
                        _zipContainer.RemoveFile(e.Key);
                    }
                    break;
                case ChangeType.Clear:
                    // e.Items holds the pairs that were in the dictionary before clearing, so each
                    // removed key can be looked up and detached.
                    foreach (String key in e.Items.Keys)
                    {
                        content = _zipContainer.FindContentFile<String>(key);
                        if (content == null) continue;
                        content.BeforeSaving -= Item_BeforeSaving;
                        content.NameChanged -= zipContentFile_NameChanged;
                        if (!this._doNotRemoveFiles)
                        {
                            _zipContainer.RemoveFile(key);
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs before any Formulas change and cancels it when the settings are protected and
        /// protection is not ignored. If the settings content is missing, the change is allowed.
        /// </summary>
        private void _formulas_BeforeDictionaryChanging(object sender, DictionaryChangedEventArgs<string, string> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Add:
                case ChangeType.ChangedItem:
                case ChangeType.Remove:
                case ChangeType.Clear:
                    if (this.IsSettingsValid)
                    {
                        e.Cancel = this.Settings.IsProtected && !IgnoreProtection;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Used for both adding and updating a key. EventBeforeSavingAttached guards against
        /// subscribing the saving and rename handlers a second time when the same formula is
        /// written again.
        /// </summary>
        private ZipContentFile<string> CreateOrOpenFormulaContent(string fullname)
        {
            ZipContentFile<String> content = null;
            Boolean newlyCreated;
            content = this._zipContainer.CreateOrOpenContent<String>(fullname,
                                                                     newlyCreated: out newlyCreated);
            if (!content.EventBeforeSavingAttached)
            {
                content.BeforeSaving += Item_BeforeSaving;
                content.NameChanged += zipContentFile_NameChanged;
            }

            return content;
        }

        /// <summary>
        /// Keeps the dictionary key equal to the entry name when a formula entry is renamed in the
        /// zip.
        /// </summary>
        private void zipContentFile_NameChanged(object sender, ZipContentNameArgs e)
        {
            Formulas.RenameKey(e.NameBefore, e.Name);
        }

        /// <summary>
        /// Each cached part has its own BeforeSaving handler so that Dispose can detach it
        /// individually. All of them cancel the save when CheckSaving refuses it.
        /// </summary>
        private void _cachedLayout_BeforeSaving(object sender, ZipContentArgs e)
        {
            e.Cancel = !CheckSaving();
        }

        private void _cachedAutoSequence_BeforeSaving(object sender, ZipContentArgs e)
        {
            e.Cancel = !CheckSaving();
        }

        private void Item_BeforeSaving(object sender, ZipContentArgs e)
        {
            e.Cancel = !CheckSaving();
        }

        private void _cachedHardwareSettings_BeforeSaving(object sender, ZipContentArgs e)
        {
            e.Cancel = !CheckSaving();
        }

        private void _cachedColorSettings_BeforeSaving(object sender, ZipContentArgs e)
        {
            e.Cancel = !CheckSaving();
        }

        /// <summary>
        /// Attached to content files handed out by OpenContent; Dispose detaches it from every
        /// content file of the container that is still undisposed.
        /// </summary>
        private void content_BeforeSaving(object sender, ZipContentArgs e)
        {
            e.Cancel = !CheckSaving();
        }

        private void Settings_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            RaiseSettingsChangedEvent(e.PropertyName);
        }

        protected void RaiseSettingsChangedEvent(String propertyName)
        {
            var tmp = this.SettingsChanged;
            if (tmp != null)
            {
                tmp(this, new ExperimentSetEventArgs(this, propertyName));
            }
        }

        /// <summary>
        /// Re-raises the container's save notifications with this set as sender and the same
        /// arguments.
        /// </summary>
        void _zipContainer_ContentSaved(object sender, ZipContentArgs e)
        {
            RaiseContentSavedEvent(e);
        }

        /// <summary>
        /// Reads a Text File contained in Zip and returns its content as a string
        /// </summary>
        /// <param name="zipFullname">filename to search</param>
        /// <returns>search result <see cref="System.String"/></returns>
        public String ReadTextFile(String zipFullname)
        {
            return _zipContainer.ReadTextFile(zipFullname);
        }

        public Boolean Find(String zipFullname)
        {
            return _zipContainer.EntryExists(zipFullname);
        }

        /// <summary>
        /// Finds a existing file in the zipfile through its name
        /// </summary>
        /// <param name="pathToSearch">path to search</param>
        /// <param name="file">file to search</param>
        /// <returns>search result<see cref="System.String"/></returns>
        public String Find(String pathToSearch, String file)
        {
            return _zipContainer.Find(pathToSearch, file);
        }

        /// <summary>
        /// Filters all files in the zip with the specified extensions
        /// </summary>
        /// <param name="extensions">extensions to search for <see cref="System.String"/>[]</param>
        /// <returns>search result<see cref="List{String}"/></returns>
        public List<String> FindAllWithExtensions(params String[] extensions)
        {
            return _zipContainer.FindAllWithExtensions(extensions);
        }

        /// <summary>
        /// Finds all files in the zip
        /// </summary>
        /// <returns>search result <see cref="List{String}"/></returns>
        public List<String> FindAll()
        {
            // Passes an empty path and an empty pattern to the container.
            return _zipContainer.FindAll("", "");
        }

        public List<string> FindAll(string zipPath, string searchPattern)
        {
            return _zipContainer.FindAll(zipPath, searchPattern);
        }

        /// <summary>
        /// Inserts a Default Text File to the the Zip File
        /// </summary>
        /// <param name="fullname">filename</param>
        /// <param name="content">content</param>
        public void AddStringContent(String fullname, String content)
        {
            _zipContainer.CreateTextFile(fullname, content, true);
        }

        /// <summary>
        /// Creates a new Folder in the specific path
        /// </summary>
        public void CreateFolder(String fullname)
        {
            _zipContainer.CreateFolder(fullname);
        }

        /// <summary>
        /// Copies a File to the relative Path
        /// </summary>
        /// <param name="filepath">file</param>
        /// <param name="zipFullname">path</param>
        public void CopyFileTo(String filepath, String zipFullname)
        {
            _zipContainer.CopyFileTo(filepath, zipFullname);
        }

        /// <summary>
        /// Quietly does nothing when the path is empty or the directory does not exist.
        /// </summary>
        public void CopyFilesTo(String path, String zipPath)
        {
            if (String.IsNullOrEmpty(path))
            {
                return;
            }

            if (!Directory.Exists(path))
            {
                return;
            }

            _zipContainer.CopyDirectoryTo(path, zipPath);
        }

        /// <summary>
        /// Copies a File to the "data" folder contained in the Zip
        /// </summary>
        /// <param name="filepath">File Path to the file</param>
        /// <returns>Zip File Path after insert</returns>
        public String CopyFileToDataFolder(String filepath)
        {
            // Returns null for an empty path or a missing file; otherwise returns the entry name
            // the container chose under "data".
            if (String.IsNullOrEmpty(filepath))
            {
                return null;
            }

            if (!File.Exists(filepath))
            {
                return null;
            }

            return _zipContainer.CopyFileTo(filepath, "data");
        }

        /// <summary>
        /// Modifies the given filename to ensure that a user cann't enter a existing filename
        /// Used to prevent crashes when trying to insert existing files.
        /// </summary>
        /// <param name="fullname">name</param>
        /// <returns>New filename</returns>
        public string CheckFormulaName(String fullname)
        {
            String name = Path.GetFileNameWithoutExtension(fullname);
            String extension = Path.GetExtension(fullname);
            String path = Path.GetDirectoryName(fullname);
            String filePathTmp = fullname;
            // The path without its extension is the base the numbered suffix is appended to; for a
            // name with no folder, GetDirectoryName gives "" and the result is just the bare name.
            fullname = Path.Combine(path, name);
            int i = 1;
            while (Formulas.ContainsKey(filePathTmp))
            {
                filePathTmp = String.Format("{0} ({1}){2}", fullname, i, extension);
                i++;
            }

            return filePathTmp;
        }

        /// <summary>
        /// copies the content of a experiment set to another experiment set
        /// </summary>
        /// <param name="set">other set to copy</param>
        public void CopyFrom(ExperimentSet set)
        {
            // After copying, Update reloads Formulas so the dictionary reflects the copied formula
            // entries.
            ZipHelper.CopyFrom(set.ZipContainer, this.ZipContainer, new String[0]);
            Update();
        }

        /// <summary>
        /// copies contents from another experiment set
        /// </summary>
        /// <param name="set">container that should be copied to this</param>
        /// <param name="extensionsToCopy">Extensions of the files to copy</param>
        public void CopyFrom(ExperimentSet set, params String[] extensionsToCopy)
        {
            ZipHelper.CopyFrom(set.ZipContainer, this.ZipContainer, extensionsToCopy);
            Update();
        }

        /// <summary>
        /// Check if the file is detected as experiment set
        /// </summary>
        /// <param name="filepath">Path to the file</param>
        /// <returns>Is a file a valid experiment set</returns>
        public static Boolean CheckExperimentSet(String filepath)
        {
            // An already open set answers from its current content without a reference being added
            // or released. Otherwise a validation-only set is built, asked, and disposed; a failed
            // open leaves it invalid, so the result is false.
            ExperimentSet set = GetExperimentSet(filepath);
            if (set != null)
            {
                return set.IsHealthy;
            }

            Boolean isValid = false;
            try
            {
                set = new ExperimentSet(filepath, true);
            }
            catch (Exception)
            {
                isValid = false;
            }

            if (set != null)
            {
                isValid = set.IsHealthy;
                set.Dispose();
            }

            return isValid;
        }

        /// <summary>
        /// Tries to get a opened experiment set
        /// </summary>
        /// <param name="filepath">fullname</param>
        /// <returns>null if the experiment is not opened else the experiment set</returns>
        public static ExperimentSet GetExperimentSet(String filepath)
        {
            // Matches the exact path ignoring case, without resolving relative paths against
            // ExperimentHandle.ExperimentPath, and does not add a reference as OpenExperimentSet
            // does.
            return _openedSets.Find(item => item.Filepath.Equals(filepath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Opens a zip as experiment set in read/write mode
        /// </summary>
        /// <param name="filepath">filepath to the file</param>
        /// <param name="onlyIfExisting">if true only open the file if it does exists</param>
        /// <returns>opened set, or if protected or file not readable null</returns>
        public static ExperimentSet OpenExperimentSet(String filepath, Boolean onlyIfExisting)
        {
            // onlyIfExisting only checks the path as given, before the full overload resolves
            // relative paths.
            if (onlyIfExisting && !File.Exists(filepath))
            {
                return null;
            }

            Boolean alreadyLoaded;
            return OpenExperimentSet(filepath, FileAccess.ReadWrite, out alreadyLoaded);
        }

        /// <summary>
        /// Opens a zip as experiment set in read/write mode
        /// </summary>
        /// <param name="filepath">filepath to the file</param>
        /// <returns>opened set, or if protected or file not readable null</returns>
        public static ExperimentSet OpenExperimentSet(String filepath)
        {
            Boolean alreadyLoaded;
            return OpenExperimentSet(filepath, FileAccess.ReadWrite, out alreadyLoaded);
        }

        /// <summary>
        /// Opens a zip as experiment set
        /// </summary>
        /// <param name="filepath">filepath to the file</param>
        /// <param name="accessMode">readwrite or readonly</param>
        /// <returns>opened set, or if protected or file not readable null</returns>
        public static ExperimentSet OpenExperimentSet(String filepath, FileAccess accessMode)
        {
            Boolean alreadyLoaded;
            return OpenExperimentSet(filepath, accessMode, out alreadyLoaded);
        }

        /// <summary>
        /// Opens a zip as experiment set
        /// </summary>
        /// <param name="filepath">filepath to the file</param>
        /// <param name="accessMode">readwrite or readonly</param>
        /// <param name="alreadyLoaded">was the set already loaded before and already opened</param>
        /// <returns>opened set, or if protected or file not readable null</returns>
        public static ExperimentSet OpenExperimentSet(String filepath, FileAccess accessMode, out Boolean alreadyLoaded)
        {
            return OpenExperimentSet(filepath, accessMode, null, false, out alreadyLoaded);
        }

        /// <summary>
        /// Opens a zip as experiment set
        /// </summary>
        /// <param name="filepath">filepath to the file</param>
        /// <param name="accessMode">readwrite or readonly</param>
        /// <param name="entriesChanged">action to raise when the file entries changed</param>
        /// <returns>opened set, or if protected or file not readable null</returns>
        public static ExperimentSet OpenExperimentSet(String filepath, FileAccess accessMode, Action<object, EntryEventArgs> entriesChanged)
        {
            Boolean alreadyLoaded;
            return OpenExperimentSet(filepath, accessMode, entriesChanged, false, out alreadyLoaded);
        }

        /// <summary>
        /// Opens a zip as experiment set
        /// </summary>
        /// <param name="filepath">filepath to the file</param>
        /// <param name="doNotLoadContent">Only load content which is necessary</param>
        /// <param name="accessMode">readwrite or readonly</param>
        /// <param name="entriesChanged">action to raise when the file entries changed</param>
        /// <param name="alreadyLoaded">was the set already loaded before and already opened</param>
        /// <returns>opened set, or if protected or file not readable null</returns>
        public static ExperimentSet OpenExperimentSet(String filepath, FileAccess accessMode, Action<object, EntryEventArgs> entriesChanged,
                                                      Boolean doNotLoadContent, out Boolean alreadyLoaded)
        {
            // A relative path is resolved against ExperimentHandle.ExperimentPath when that is
            // set, for example "run1.zip" with "C:\exp" gives "C:\exp\run1.zip", so registry
            // matches use the full path.
            if (!Path.IsPathRooted(filepath) && !String.IsNullOrEmpty(ExperimentHandle.ExperimentPath))
            {
                filepath = Path.Combine(ExperimentHandle.ExperimentPath, filepath);
            }

            // Reuse ignores the accessMode and entriesChanged passed now; the existing instance
            // keeps the mode and callback it was first opened with.
            var set = _openedSets.Find(item => item.Filepath.Equals(filepath, StringComparison.OrdinalIgnoreCase));
            if (set != null)
            {
                set._referenceCount++;
                alreadyLoaded = true;
                return set;
            }

            alreadyLoaded = false;
            if (doNotLoadContent)
            {
                // doNotLoadContent is true here, so it is passed as onlyCheckIfValid and the
                // validation-only constructor runs. That set is not registered and has no cached
                // parts.
                return new ExperimentSet(filepath, doNotLoadContent);
            }

            // A set is returned even when Initialize could not open the zip. Such a set has a null
            // container and is not registered.
            return new ExperimentSet(filepath, accessMode, entriesChanged);
        }

        /// <summary>
        /// Frees resources
        /// </summary>
        public void Dispose()
        {
            // Each Dispose releases one reference; only the last one tears the set down.
            this._referenceCount--;

            if (this._referenceCount > 0)
            {
                return;
            }

            // Set first so clearing Formulas detaches the formula content files without deleting
            // their entries.
            this._doNotRemoveFiles = true;
            // The pre-change check is removed before Clear so protection cannot cancel the
            // teardown. DictionaryChanged stays attached during Clear so each formula file's
            // handlers are detached, and is removed afterwards.
            Formulas.BeforeDictionaryChanging -= _formulas_BeforeDictionaryChanging;
            Formulas.Clear();

            Formulas.DictionaryChanged -= _formulas_DictionaryChanged;

            if (this._layoutZipContent != null)
            {
                this._layoutZipContent.BeforeSaving -= _cachedLayout_BeforeSaving;
                this._layoutZipContent.Dispose();
                this._layoutZipContent = null;
            }

            if (this._autoSequenceZipContent != null)
            {
                this._autoSequenceZipContent.BeforeSaving -= _cachedAutoSequence_BeforeSaving;
                this._autoSequenceZipContent.Dispose();
                this._autoSequenceZipContent = null;
            }

            if (this._hardwareSettingsZipContent != null)
            {
                this._hardwareSettingsZipContent.BeforeSaving -= _cachedHardwareSettings_BeforeSaving;
                this._hardwareSettingsZipContent.Dispose();
                this._hardwareSettingsZipContent = null;
            }

            if (this._colorSettingsZipContent != null)
            {
                this._colorSettingsZipContent.BeforeSaving -= _cachedColorSettings_BeforeSaving;
                this._colorSettingsZipContent.Dispose();
                this._colorSettingsZipContent = null;
            }

            if (this._settingsZipContent != null)
            {
                this._settingsZipContent.Dispose();
                this._settingsZipContent = null;
            }

            if (this._zipContainer != null)
            {
                // Disposes the remaining content files, such as formula files and ones handed out
                // by OpenContent. Those already disposed above are skipped.
                foreach (var file in this._zipContainer.ZipContentFiles)
                {
                    if (!file.IsDisposed)
                    {
                        file.BeforeSaving -= content_BeforeSaving;
                        file.Dispose();
                    }
                }

                this._zipContainer.ContentSaved -= this._zipContainer_ContentSaved;
                this._zipContainer.EntriesChanged -= this._zipContainer_EntriesChanged;
                this._zipContainer.Dispose();
                this._zipContainer = null;
            }

            // Dropped from the registry so a later OpenExperimentSet for this path builds a fresh
            // set; the flag is reset for reuse.
            _openedSets.Remove(this);
            this._doNotRemoveFiles = false;
        }

        /// <summary>
        /// Create a new Experiment set with empty files
        /// </summary>
        public void CreateValidEmptyConfiguration()
        {
            // All templates null: the formula step is skipped and the other four parts are offered
            // to the hook with no template path.
            SetTemplateConfiguration(null, null, null, null, null);
        }

        /// <summary>
        /// Sets the Template configuration for the files in the experiment
        /// </summary>
        /// <param name="layTmp">layout template filepath</param>
        /// <param name="autTmp">autosequence template filepath</param>
        /// <param name="fnfTmp">formula template filepath</param>
        /// <param name="tpsTmp">hardware settings template filepath</param>
        /// <param name="ctfTmp">color settings template filepath</param>
        public void SetTemplateConfiguration(String layTmp, String autTmp, String fnfTmp, String tpsTmp, String ctfTmp)
        {
            // For each cached part, IgnoreCheck is forced to true while the CreateDefaultContent
            // hook runs and restored afterwards. The shared ignoreCheck variable is only restored
            // when the same content field is non-null.
            DefaultContentConfiguration configuration = null;
            var ignoreCheck = false;

            // layout
            if (this._layoutZipContent != null)
            {
                ignoreCheck = this._layoutZipContent.IgnoreCheck;
                this._layoutZipContent.IgnoreCheck = true;
            }
            configuration = new DefaultContentConfiguration(this, this._layoutZipContent);

            configuration.TemplateFilepath = layTmp;
            configuration.TemplateType = ExperimentEventOptions.SaveLayout;
            RaiseCreateDefaultContentEvent(configuration);
            if (this._layoutZipContent != null)
            {
                this._layoutZipContent.IgnoreCheck = ignoreCheck;
            }

            // autosequence
            if (this._autoSequenceZipContent != null)
            {
                ignoreCheck = this._autoSequenceZipContent.IgnoreCheck;
                this._autoSequenceZipContent.IgnoreCheck = true;
            }
            configuration = new DefaultContentConfiguration(this, this._autoSequenceZipContent);

            configuration.TemplateFilepath = autTmp;
            configuration.TemplateType = ExperimentEventOptions.SaveAutosequence;
            RaiseCreateDefaultContentEvent(configuration);
            if (this._autoSequenceZipContent != null)
            {
                this._autoSequenceZipContent.IgnoreCheck = ignoreCheck;
            }

            // formulas
            if (!String.IsNullOrEmpty(fnfTmp))
            {
                // The formula key is only the template's file name, for example
                // "C:\templates\base.for" gives "base.for". Adding it with "" creates the entry
                // through _formulas_DictionaryChanged before the hook fills it.
                String key;
                key = Path.GetFileName(fnfTmp);

                Formulas.Add(key, "");
                ZipContentFile<String> contentFile = GetContentFile<String>(key);
                if (contentFile != null)
                {
                    ignoreCheck = contentFile.IgnoreCheck;
                    contentFile.IgnoreCheck = true;
                }
                configuration = new DefaultContentConfiguration(this, contentFile);
                if (contentFile != null)
                {
                    contentFile.IgnoreCheck = ignoreCheck;
                }

                configuration.TemplateFilepath = fnfTmp;
                configuration.TemplateType = ExperimentEventOptions.SaveFormulas;
                RaiseCreateDefaultContentEvent(configuration);
            }

            // hardware
            if (this._hardwareSettingsZipContent != null)
            {
                ignoreCheck = this._hardwareSettingsZipContent.IgnoreCheck;
                this._hardwareSettingsZipContent.IgnoreCheck = true;
            }
            configuration = new DefaultContentConfiguration(this, this._hardwareSettingsZipContent);

            configuration.TemplateFilepath = tpsTmp;
            configuration.TemplateType = ExperimentEventOptions.SaveHardwareSettings;
            RaiseCreateDefaultContentEvent(configuration);
            if (this._hardwareSettingsZipContent != null)
            {
                this._hardwareSettingsZipContent.IgnoreCheck = ignoreCheck;
            }

            // colors
            if (this._colorSettingsZipContent != null)
            {
                ignoreCheck = this._colorSettingsZipContent.IgnoreCheck;
                this._colorSettingsZipContent.IgnoreCheck = true;
            }
            configuration = new DefaultContentConfiguration(this, this._colorSettingsZipContent);

            configuration.TemplateFilepath = ctfTmp;
            configuration.TemplateType = ExperimentEventOptions.SaveColorSettings;
            RaiseCreateDefaultContentEvent(configuration);
            if (this._colorSettingsZipContent != null)
            {
                this._colorSettingsZipContent.IgnoreCheck = ignoreCheck;
            }
        }

        /// <summary>
        /// Delegates to the container; extensionsToInclude selects which entries get the new file
        /// name.
        /// </summary>
        public void RenameFilesTo(String newFilename, params String[] extensionsToInclude)
        {
            _zipContainer.RenameFilesTo(newFilename, extensionsToInclude);
        }

        /// <summary>
        /// Returns the container's success flag, with the outcome detail in result.
        /// </summary>
        public bool Rename(String fullname, String newFullname, out RenameResult result)
        {
            return _zipContainer.RenameFile(fullname, newFullname, out result);
        }

        /// <summary>
        /// Checks if the necessary files are in the zip and prepares the files
        /// </summary>
        /// <param name="filepath">filepath to zip</param>
        /// <param name="accessMode">has it read, write or both permissions</param>
        private void Initialize(String filepath, FileAccess accessMode)
        {
            this._accessMode = accessMode;

            try
            {
                if (File.Exists(filepath))
                {
                    var fileInfo = new FileInfo(filepath);

                    if (fileInfo.IsReadOnly)
                    {
                        accessMode = FileAccess.Read;
                    }
                }

                this._zipContainer = ZipContainerManager.OpenZip(filepath, accessMode);
            }
            catch(Exception)
            {
            }
            if (this._zipContainer == null)
            {
                return;
            }

            // Container events are hooked before the parts are opened, so entries created while
            // opening are reported to EntriesChanged subscribers and the callback.
            this._zipContainer.EntriesChanged += this._zipContainer_EntriesChanged;
            this._zipContainer.ContentSaved += this._zipContainer_ContentSaved;
            
            // opened already
            this._referenceCount++;

            Formulas.BeforeDictionaryChanging += _formulas_BeforeDictionaryChanging;
            Formulas.DictionaryChanged += _formulas_DictionaryChanged;
            Formulas.OverwriteSameKey = true;

            // Settings must be opened first: formula adds in OpenFormulas go through the
            // protection check that reads Settings, and CreateSnapshot reads IsProtected.
            OpenSettings();
            OpenLayout();
            OpenAutoSequence();
            OpenFormulas();
            OpenHardwareSettings();
            OpenColorSettings();

            CreateSnapshot();

            // BeforeSaving handlers are attached only after every part is opened and the snapshot
            // created, so they do not run for anything these files do during the opening steps
            // above.
            if (this._layoutZipContent != null)
            {
                this._layoutZipContent.BeforeSaving += _cachedLayout_BeforeSaving;
            }

            if (this._autoSequenceZipContent != null)
            {
                this._autoSequenceZipContent.BeforeSaving += _cachedAutoSequence_BeforeSaving;
            }

            if (this._hardwareSettingsZipContent != null)
            {
                this._hardwareSettingsZipContent.BeforeSaving += _cachedHardwareSettings_BeforeSaving;
            }

            if (this._colorSettingsZipContent != null)
            {
                this._colorSettingsZipContent.BeforeSaving += _cachedColorSettings_BeforeSaving;
            }

            // Registered only after a successful open, so lookups never return a set without a
            // container from this path.
            _openedSets.Add(this);
        }

        /// <summary>
        /// Uses the first .lay entry the container finds. Otherwise it creates one named after the
        /// zip, for example "C:\exp\run1.zip" gives "run1.lay", and asks the host for default
        /// content when the entry is new.
        /// </summary>
        private void OpenLayout()
        {
            if (this._layoutZipContent == null)
            {
                String fullname = _zipContainer.Find(".lay");
                if (String.IsNullOrEmpty(fullname))
                {
                    fullname = Path.GetFileNameWithoutExtension(Filepath) + ".lay";
                }

                Boolean newlyCreated;
                this._layoutZipContent = this._zipContainer.CreateOrOpenContent<String>(fullname, newlyCreated: out newlyCreated);
                if (newlyCreated)
                {
                    RaiseCreateDefaultContentEvent(this, this._layoutZipContent);
                }
            }
        }

        /// <summary>
        /// Prefers an .mfc entry and falls back to a new "&lt;zip name&gt;.mfc". When it is new and
        /// an .aut entry exists, the .aut text passes through ConvertContent and is stored with
        /// IgnoreCheck briefly forced to true. Otherwise the default-content hook runs. The .aut
        /// entry itself stays in the zip.
        /// </summary>
        private void OpenAutoSequence()
        {
            if (this._autoSequenceZipContent == null)
            {
                String fullname = _zipContainer.Find(".mfc");
                if (String.IsNullOrEmpty(fullname))
                {
                    fullname = Path.GetFileNameWithoutExtension(Filepath) + ".mfc";
                }

                Boolean newlyCreated;
                this._autoSequenceZipContent = this._zipContainer.CreateOrOpenContent<String>(fullname, newlyCreated: out newlyCreated);
                if (newlyCreated)
                {
                    String oldXml = _zipContainer.Find(".aut");
                    if (!String.IsNullOrEmpty(oldXml))
                    {
                        String content = _zipContainer.ReadTextFile(oldXml);
                        String newXml = RaiseConvertContentEvent(ExperimentEventOptions.SaveAutosequence, content);
                        var ignore = this._autoSequenceZipContent.IgnoreCheck;
                        this._autoSequenceZipContent.IgnoreCheck = true;
                        AutoSequence = newXml;
                        this._autoSequenceZipContent.IgnoreCheck = ignore;
                    }
                    else
                    {
                        RaiseCreateDefaultContentEvent(this, this._autoSequenceZipContent);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after CopyFrom so the copied formula entries appear in the dictionary.
        /// </summary>
        private void Update()
        {
            // update all files, that shouldn't be stored while the program is running
            UpdateFormulas();
        }

        /// <summary>
        /// Rebuilds Formulas from the zip. Clear runs with _doNotRemoveFiles and _ignoreProtection
        /// set, so entries are not deleted and protection cannot cancel the clear. The field is set
        /// directly, which leaves the content files' IgnoreCheck untouched, and both flags end
        /// false whatever they were before.
        /// </summary>
        public void UpdateFormulas()
        {
            this._doNotRemoveFiles = true;
            this._ignoreProtection = true;
            try
            {
                this.Formulas.Clear();
                OpenFormulas();
            }
            finally
            {
                this._ignoreProtection = false;
                this._doNotRemoveFiles = false;
            }
        }

        /// <summary>
        /// Loads every .for and .fnc entry with its full entry name as the key. Each Add also
        /// passes through _formulas_DictionaryChanged, which reopens the same entry, writes the
        /// value back and attaches the saving and rename handlers.
        /// </summary>
        private void OpenFormulas()
        {
            List<String> list = _zipContainer.FindAllWithExtensions(".for", ".fnc");
            // Lifts protection for the load so the Formulas pre-change check does not cancel these
            // adds on a protected set; it is reset to false afterwards, not to its earlier value.
            this.IgnoreProtection = true;
            try
            {
                for (Int32 i = 0; i < list.Count; i++)
                {
                    ZipContentFile<String> content = _zipContainer.OpenContent<string>(list[i]);
                    if (content != null)
                    {
                        Formulas.Add(list[i], content.Content);
                    }
                }
            }
            finally
            {
                this.IgnoreProtection = false;
            }
        }

        /// <summary>
        /// Same find-or-create pattern as the layout. GetFileNameWithoutExtension strips only the
        /// last extension of the zip name, so "run1.zip" gives "run1.tps.xml".
        /// </summary>
        private void OpenHardwareSettings()
        {
            if (this._hardwareSettingsZipContent == null)
            {
                String fullname = _zipContainer.Find(".tps.xml");
                if (String.IsNullOrEmpty(fullname))
                {
                    fullname = Path.GetFileNameWithoutExtension(Filepath) + ".tps.xml";
                }

                Boolean newlyCreated;
                this._hardwareSettingsZipContent = this._zipContainer.CreateOrOpenContent<String>(fullname, newlyCreated: out newlyCreated);
                if (newlyCreated)
                {
                    RaiseCreateDefaultContentEvent(this, this._hardwareSettingsZipContent);
                }
            }
        }

        /// <summary>
        /// Same find-or-create pattern for the color entry, for example "run1.ctf".
        /// </summary>
        private void OpenColorSettings()
        {
            if (this._colorSettingsZipContent == null)
            {
                String fullname = _zipContainer.Find(".ctf");
                if (String.IsNullOrEmpty(fullname))
                {
                    fullname = Path.GetFileNameWithoutExtension(Filepath) + ".ctf";
                }

                Boolean newlyCreated;
                this._colorSettingsZipContent = this._zipContainer.CreateOrOpenContent<String>(fullname, newlyCreated: out newlyCreated);
                if (newlyCreated)
                {
                    RaiseCreateDefaultContentEvent(this, this._colorSettingsZipContent);
                }
            }
        }

        /// <summary>
        /// Fills an empty Creator with the entry assembly's product name and an empty Author with
        /// "domain\computer". Both are set before PropertyChanged is subscribed, so they raise no
        /// SettingsChanged. The settings content always gets IgnoreCheck true.
        /// </summary>
        private void OpenSettings()
        {
            if (this._settingsZipContent == null)
            {
                this._settingsZipContent = this._zipContainer.CreateOrOpenContent<ExperimentSetSettings>(SettingsFilename, ZipContentType.Xml);
                if (String.IsNullOrEmpty(this._settingsZipContent.Content.Creator))
                {
                    this._settingsZipContent.Content.Creator = AssemblyReader.FromEntryAssembly().ProductName;
                }
                if (String.IsNullOrEmpty(this._settingsZipContent.Content.Author))
                {
                    this._settingsZipContent.Content.Author = ComputerInfos.DomainName + "\\" + ComputerInfos.ComputerName;
                }

                this._settingsZipContent.IgnoreCheck = true;
                Settings.PropertyChanged += Settings_PropertyChanged;
            }
        }

        /// <summary>
        /// Makes sure a JPEG snapshot exists. With no snapshot at all it draws a "No image"
        /// placeholder and saves it through SaveImage, which also saves the whole zip. A bitmap
        /// snapshot on an unprotected set is converted to JPEG at quality 50 and then removed. Any
        /// exception is swallowed so a snapshot problem never stops the set from opening.
        /// </summary>
        private void CreateSnapshot()
        {
            try
            {
                if (!this._zipContainer.EntryExists(SnapshotFilename)
                    && !this._zipContainer.EntryExists(SnapshotFilenameJpg))
                {
                    // 200×150 placeholder, the size stored when no snapshot exists.
                    var image = new Bitmap(200, 150);

                    using (Graphics g = Graphics.FromImage(image))
                    {
                        // Inset by one pixel: (1, 1, 198, 148). DrawRectangle covers x 1..199 and
                        // y 1..149, so the whole border stays inside the 200×150 bitmap.
                        var rect = new Rectangle(1, 1, image.Width - 2, image.Height - 2);
                        g.FillRectangle(Brushes.LightGray, rect);
                        g.DrawRectangle(Pens.Black, rect);

                        using (Font font = new Font("Arial", 8f, FontStyle.Regular))
                        {
                            DrawingHelper.RenderText(g, "No image", font, Brushes.Black, new RectangleF(rect.X, rect.Y, rect.Width, rect.Height), ContentAlignment.MiddleCenter);
                        }
                    }

                    SaveImage(image);
                    image.Dispose();
                }

                // Not done on protected sets, so their bitmap snapshot is kept as is.
                if (this._zipContainer.EntryExists(SnapshotFilename)
                    && !this.Settings.IsProtected)
                {
                    var info = ImageHelper.GetEncoder(ImageFormat.Jpeg);

                    var encoderParams = new EncoderParameters(1);
                    encoderParams.Param[0] = new EncoderParameter(Encoder.Quality, 50L);

                    // The bitmap is removed only when the conversion reports success, so a failed
                    // conversion keeps the original.
                    if (this._zipContainer.ConvertImageTo(SnapshotFilename, SnapshotFilenameJpg, info, encoderParams))
                    {
                        this._zipContainer.RemoveFile(SnapshotFilename);
                    }
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Reads the image contained in the zip, to be shown in the explorer
        /// </summary>
        /// <returns>Image Data</returns>
        public Image ReadImage()
        {
            // Prefers the JPEG snapshot; otherwise the bitmap name is used, whether or not it
            // exists.
            String fullname = SnapshotFilename;
            if (this._zipContainer.EntryExists(SnapshotFilenameJpg))
            {
                fullname = SnapshotFilenameJpg;
            }

            return ReadImage(fullname);
        }

        /// <summary>
        /// Reads a image and returns its data from a Zip
        /// </summary>
        /// <param name="zipFullname">term to search</param>
        /// <returns>Image</returns>
        private Image ReadImage(String zipFullname)
        {
            return _zipContainer.ReadImage(zipFullname);
        }

        /// <summary>
        /// Saves an image to the snapshot name, attention: replaces the old snapshot file
        /// </summary>
        /// <param name="image">Image to store</param>
        public void SaveImage(Image image)
        {
            if (!this.Settings.IsProtected)
            {
                var info = ImageHelper.GetEncoder(ImageFormat.Jpeg);

                var encoderParams = new EncoderParameters(1);
                encoderParams.Param[0] = new EncoderParameter(Encoder.Quality, 50L);

                SaveImage(SnapshotFilenameJpg, image, info, encoderParams);

                Save();
            }
        }

        private void SaveImage(String zipFullname, Image image, ImageCodecInfo info, EncoderParameters encoderParams)
        {
            if (!this.Settings.IsProtected)
            {
                _zipContainer.SaveImage(SnapshotFilenameJpg, image, info, encoderParams);
            }
        }

        /// <summary>
        /// Creates or opens a new content
        /// </summary>
        /// <typeparam name="T">type of the content file</typeparam>
        public ZipContentFile<T> OpenContent<T>(String zipFullname)
        {
            Boolean newlyCreated;
            ZipContentFile<T> content = this._zipContainer.CreateOrOpenContent<T>(zipFullname, ZipContentType.Binary, out newlyCreated);
            content.BeforeSaving += content_BeforeSaving;
            return content;
        }

        public T ReadContent<T>(String zipFullname, ZipContentType type)
        {
            // Returns default(T), such as null or 0, when the container has no such content.
            ZipContentFile<T> content = _zipContainer.OpenContent<T>(zipFullname, type);
            if (content != null)
            {
                return content.Content;
            }

            return default(T);
        }

        public void WriteContent<T>(String zipFullname, T value)
        {
            WriteContent(zipFullname, ZipContentType.Binary, value);
        }
        
        /// <summary>
        /// Creates the entry when missing and assigns the value. No BeforeSaving handler is
        /// attached here.
        /// </summary>
        public void WriteContent<T>(String zipFullname, ZipContentType type, T value)
        {
            Boolean newlyCreated;
            ZipContentFile<T> content = this._zipContainer.CreateOrOpenContent<T>(zipFullname, type, out newlyCreated);
            content.Content = value;
        }

        /// <summary>
        /// A save is allowed only when the settings are not protected and no CheckSavingProcess
        /// handler sets Cancel. The event is raised even for protected sets, but its answer cannot
        /// lift the protection. Example: unprotected with a handler that cancels gives false.
        /// </summary>
        private Boolean CheckSaving()
        {
            Boolean isOkay = !this.Settings.IsProtected;

            var checkSavingArgs = new CheckSavingEventArgs();
            RaiseCheckSavingProcessEvent(checkSavingArgs);
            isOkay &= !checkSavingArgs.Cancel;

            return isOkay;
        }

        /// <summary>
        /// Packs this set and the chosen option for ExperimentHandle.SaveExperimentSet.
        /// </summary>
        private SaveEventArgs GetSaveEventArgs(ExperimentEventOptions option)
        {
            var args = new SaveEventArgs();

            args.ExperimentSet = this;
            args.Options = option;

            return args;
        }

        /// <summary>
        /// Saves the whole experiment set
        /// </summary>
        public void Save()
        {
            // Protected sets are not written at all; IgnoreProtection is not consulted here.
            if (!this.Settings.IsProtected)
            {
                _zipContainer.Save();
            }
        }

        /// <summary>
        /// Raises the SaveExperimentSetEvent to trigger a event in ExperimentHandle
        /// </summary>
        public void SaveLayout()
        {
            // ExperimentHandle is notified first; then the layout content is saved, where the
            // layout BeforeSaving handler can still cancel it.
            SaveEventArgs args = GetSaveEventArgs(ExperimentEventOptions.SaveLayout);
            ExperimentHandle.SaveExperimentSet(args);
            
            this._layoutZipContent.Save();
        }

        public void SaveSettings()
        {
            // No BeforeSaving handler is attached to the settings content, so CheckSaving does not
            // run for this save.
            this._settingsZipContent.Save();
        }

        /// <summary>
        /// Gets a ContentFile from the zip
        /// </summary>
        /// <typeparam name="T">return type of the content</typeparam>
        /// <param name="fullname">filename to search</param>
        /// <returns>ContentFile or null</returns>
        public ZipContentFile<T> GetContentFile<T>(String fullname)
        {
            // Returns null after Dispose or a failed open instead of throwing.
            if (this._zipContainer == null)
            {
                return null;
            }

            return this._zipContainer.FindContentFile<T>(fullname);
        }

        public override string ToString()
        {
            // Shows the zip path, or "" once the container is gone.
            return Filepath;
        }
    }
}
