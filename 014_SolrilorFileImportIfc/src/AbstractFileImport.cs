/*
 * Base for importers that read measurement files and pass their data on through events, together
 * with the default WinForms control where the user picks the output directory and filename prefix.
 * The host gets the control from CreateSpecialControl, checks the input with CheckOK, then calls
 * ImportData with the file list. That loop calls the subclass's per-file ImportData, raising
 * NextFile before each file and FinishedDataImporting after it, with the output path from
 * GetConvertingFilePath. Subclasses push data blocks with RaiseProcessDataChangeEvent and throttle
 * progress with StartWatch and ReportProgress. Directory and FilenamePrefix live in the control
 * while one exists and in cached fields otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Solrilor.Utils;
using System.Diagnostics;

namespace Solrilor.FileImport.Ifc
{
   /// <summary>
   /// Generic import task that contains a import control in order to import data from a file and save it to the data disc.
   /// </summary>
   public abstract class AbstractFileImport : IFileImport
   {
      /// <summary>
      /// Extension without the dot; FilePath and GetConvertingFilePath both prepend the dot
      /// themselves.
      /// </summary>
      private string _fileConvertExtension;

      private bool _allFilesImported = false;

      /// <summary>
      /// Set by ImportData(string[]); GetConvertingFilePath switches to per-file output names only
      /// when it holds more than one path.
      /// </summary>
      private string[] _filePaths;
      private string _currentImportFilepath;
      private FileImportInfo _fileImportInfo;

      /// <summary>
      /// Cached value used when no control exists; the property getter and DeleteSpecialControl
      /// refresh it from the control.
      /// </summary>
      protected string _filenamePrefix;

      /// <summary>
      /// Cached value used when no control exists; the property getter and DeleteSpecialControl
      /// refresh it from the control.
      /// </summary>
      protected string _directory;

      /// <summary>
      /// Raised when data should be written to the disc
      /// </summary>
      public event EventHandler<ImportPayload> ProcessData;
      public event EventHandler<ChannelDescriptionPayload> FinishedDataImporting;
      public event EventHandler<FileDescription> NextFile;
      // Timer for reporting execution
      private Stopwatch _watch = new Stopwatch();

      /// <summary>
      /// ImportData appends one output path per loop index and nothing here clears it, so the list
      /// grows across calls.
      /// </summary>
      protected List<string> convertedFilepaths = new List<string>();

      /// <summary>
      /// Null until CreateSpecialControl runs, and null again after DeleteSpecialControl.
      /// </summary>
      protected IImportControl<Control> control;

      public bool HasError { get; set; }
      private string _errorMessage;

      /// <summary>
      /// Default constructor
      /// </summary>
      public AbstractFileImport(string fileDescription, string fileExtension, string fileConvertExtension)
      {
         _fileConvertExtension = fileConvertExtension;

         // FileImportInfo is a struct held in a field, so its members are set in place here; Info
         // hands out a copy.
         _fileImportInfo.Key = fileExtension;
         _fileImportInfo.Name = fileDescription;
      }

      #region IFileImport implementation

      public FileImportInfo Info { get { return _fileImportInfo; } }

      public string FilePath
      {
         get
         {
            // Info.Key is the file extension given to the constructor. Example: Directory
            // "C:\out", prefix "run1" and convert extension "csv" give "C:\out\run1.csv".
            if (Directory != null && Info.Key != null)
            {
               return Path.Combine(Directory, FilenamePrefix + "." + _fileConvertExtension);
            }
            else
            {
               return "";
            }
         }
      }

      public string[] FilePaths { get { return _filePaths; } }

      public string CurrentImportFilepath { get { return _currentImportFilepath; } }

      public string FilenamePrefix
      {
         get
         {
            // While a control exists its text box is the source of truth, and every read
            // overwrites the cache with it.
            if (control != null)
            {
               _filenamePrefix = control.FilenamePrefix;
            }

            return _filenamePrefix;
         }
         set
         {
            _filenamePrefix = value;
            if (control != null)
            {
               control.FilenamePrefix = value;
            }
         }
      }

      public string Directory
      {
         get
         {
            if (control != null)
            {
               _directory = control.Directory;
            }
            return _directory;
         }
         set
         {
            // The cache is always updated; the value is pushed into the control only when one
            // exists.
            _directory = value;
            if (control != null)
            {
               control.Directory = value;
            }
         }
      }
      public bool AllFilesImported
      {
         get
         {
            return _allFilesImported;
         }
      }

      public string ErrorMessage
      {
         get
         {
            return _errorMessage;
         }
         set
         {
            _errorMessage = value;
         }
      }

      public IReadOnlyCollection<string> ConvertedFiles
      {
         get
         {
            // A new read-only wrapper on each call; it wraps the live list instead of copying it,
            // so paths added by later imports show through.
            return new ReadOnlyCollection<string>(convertedFilepaths);
         }
      }

      /// <summary>
      /// Raises event for writing data to the disc.
      /// </summary>
      /// <param name="payload">The payload containing the data.</param>
      public void RaiseProcessDataChangeEvent(ImportPayload payload)
      {
         if (ProcessData != null)
         {
            ProcessData(this, payload);
         }
      }

      public void RaiseFinishDataImportingEvent(ChannelDescriptionPayload payload)
      {
         if (FinishedDataImporting != null)
         {
            FinishedDataImporting(this, payload);
         }
      }

      public virtual Control CreateSpecialControl()
      {
         // Created once and then reused; a subclass can assign its own control beforehand or
         // override this method.
         if (control == null)
         {
            control = new FileImportDefaultControl();
         }
         return (Control)control;
      }

      public virtual void InitControl()
      {
      }

      public bool CheckOK()
      {
         // Reads go through the properties, so the values come from the control when one exists;
         // the directory must also exist on disk, not just be non-empty.
         return (!string.IsNullOrEmpty(FilenamePrefix) && !string.IsNullOrEmpty(Directory) && System.IO.Directory.Exists(Directory));
      }

      public virtual void DeleteSpecialControl()
      {
         // Values are copied back before disposal so Directory and FilenamePrefix still answer
         // after the control is gone; only the default control type is read this way.
         if (control != null && control is FileImportDefaultControl)
         {
            var defaultControl = (FileImportDefaultControl)control;
            _filenamePrefix = defaultControl.FilenamePrefix;
            _directory = defaultControl.Directory;
         }
         ((Control)control).Dispose();
         control = null;
      }

      public virtual void GetSettings(IDictionary<string, string> dict)
      {
         // The dictionary is cleared first, so with no control it comes back empty.
         dict.Clear();
         if (control != null)
         {
            dict["Directory"] = control.Directory;
            dict["FilenamePrefix"] = control.FilenamePrefix;
         }
      }

      public virtual void SetSettings(IDictionary<string, string> dict)
      {
         if (control != null)
         {
            string savedInitialDir;
            // The directory comes from the stored dialog path when that folder exists, otherwise
            // from the DataPath environment entry; only the prefix is taken from dict.
            var initialDir = FileHelper.GetInitialPath("ImportDialog");
            control.Directory = System.IO.Directory.Exists(initialDir) ? initialDir : EnvironmentPathManager.Instance.GetEnvironmentVariable("DataPath");
            if (dict.TryGetValue("FilenamePrefix", out savedInitialDir))
            {
               control.FilenamePrefix = savedInitialDir;
            }
         }
      }

      public abstract void ImportData(string importFile, List<ImportChannelDescription> channels, IWorker worker);
      /// <summary>
      /// Each file is imported in turn. A failing file sets HasError and ErrorMessage (last message
      /// only) and the loop carries on. HasError is cleared at the start. With an empty array no events
      /// are raised and AllFilesImported stays false. Worker must not be null.
      /// </summary>
      public virtual void ImportData(string[] importFilePaths, IWorker worker)
      {
         _filePaths = importFilePaths;
         _allFilesImported = false;
         HasError = false;
         StartImportingFiles(importFilePaths, worker);
         string errorMessage = "";
         for (int i = 0; i < importFilePaths.Length; i++)
         {
            List<ImportChannelDescription> channelList = new List<ImportChannelDescription>();
            // A cancelled worker skips only the read; the end-of-iteration block below still adds
            // a path and raises FinishedDataImporting with an empty channel list.
            if (!worker.IsCancellationRequested)
            {
               string path = importFilePaths[i];

               _currentImportFilepath = path;
               // Raised before the subclass reads the file, with CurrentImportFilepath already set
               // for handlers.
               NextFile?.Invoke(this, new FileDescription(path));
               try
               {
                  ImportData(_currentImportFilepath, channelList, worker);
               }
               catch (Exception e)
               {
                  errorMessage = errorMessage + path + " ; ";
                  HasError = true;
                  ErrorMessage = e.Message;
               }
            }

            // AllFilesImported is set and progress forced to 100 before the last
            // FinishedDataImporting is raised, so that handler already sees the import as
            // complete.
            if (i == importFilePaths.Length - 1)
            {
               _allFilesImported = true;

               if (worker != null) worker.ReportProgress(100);
               _watch.Stop();
            }
            // Read after the per-file import because the path depends on CurrentImportFilepath and
            // FilePaths set earlier in this iteration.
            var filepath = GetConvertingFilePath();
            convertedFilepaths.Add(filepath);
            RaiseFinishDataImportingEvent(new ChannelDescriptionPayload(new FileDescription(filepath), channelList));
         }
      }

      /// <summary>
      /// Hook called once before the loop with the whole list, even when that list is empty.
      /// </summary>
      public virtual void StartImportingFiles(string[] importFilePaths, IWorker worker) { }

      public string GetConvertingFilePath()
      {
         string convertingFilePath = null;
         // Example: FilePaths {"in\a.dat","in\b.dat"}, current "in\b.dat", Directory "out" and
         // extension "csv" give "out\b.csv"; with a single file the prefix-based FilePath is used
         // instead.
         if (FilePaths != null && FilePaths.Length > 1)
         {
            convertingFilePath = Path.ChangeExtension(CurrentImportFilepath, "." + _fileConvertExtension);
            convertingFilePath = Path.Combine(Directory, Path.GetFileName(convertingFilePath));
         }
         else
         {
            convertingFilePath = FilePath;
         }
         return convertingFilePath;
      }

      public void StartWatch()
      {
         // ReportProgress measures from this start; without it the elapsed time stays zero and no
         // intermediate progress is reported.
         _watch.Start();
      }

      public virtual void ReportProgress(IWorker worker, ulong total, ulong totalWritten)
      {
         if (worker == null) return;

         // Report at most every 100ms
         if (_watch.ElapsedMilliseconds < 100) return;

         // Example: total 2000 and totalWritten 500 give (100.0 / 2000) * 500 = 25.
         int progress = (int)((100.0 / total) * totalWritten);

         worker.ReportProgress(progress);
         // Restart zeroes the timer and keeps it running, which opens the next 100 ms window.
         _watch.Restart();
      }

      #endregion
   }

   /// <summary>
   /// Default import control: a read-only directory box filled from a folder dialog, a prefix box,
   /// and a Content panel that the designer opens for child controls.
   /// </summary>
   [Designer(typeof(FileImportControlDesigner))]
   public class FileImportDefaultControl : UserControl, IImportControl<Control>
   {
#pragma warning disable 1591
      public string Directory
      {
         get { return textBoxDirectory.Text; }
         set { textBoxDirectory.Text = value; }
      }

      /// <summary>
      /// Lets a subclass or host lock the prefix box; the prefix value itself stays as it is.
      /// </summary>
      public bool EnableFilenamePrefix
      {
         get { return textBoxFilePrefix.Enabled; }
         set { textBoxFilePrefix.Enabled = value; }
      }

      public string FilenamePrefix
      {
         get { return textBoxFilePrefix.Text; }
         set { textBoxFilePrefix.Text = value; }
      }

      /// <summary>
      /// Exposes the inner panel with content serialization, and FileImportControlDesigner enables
      /// design mode on it, so designers of derived controls can place controls inside.
      /// </summary>
      [Category("Appearance")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public Panel Content { get { return contentPanel; } }

      private IContainer components;
      private FolderBrowserDialog folderBrowserDialog1;
      protected TableLayoutPanel tableLayoutPanel2;
      protected TableLayoutPanel tableLayoutPanel3;
      protected Panel contentPanel;
      protected Button buttonChangeDirectory;
      protected TextBox textBoxDirectory;
      protected Label label1;
      protected Label labelFilenamePreview;
      protected Label label2;
      protected TextBox textBoxFilePrefix;

      public FileImportDefaultControl()
      {
         InitializeComponent();
      }
      private void buttonChangeDirectory_Click(object sender, EventArgs e)
      {
         // The dialog is disposed after use, and the text box changes only when the user confirms
         // with OK; it uses the same "ImportDialog" key that SetSettings reads with
         // GetInitialPath.
         using (var folderDialog = new Ookii.Dialogs.WinForms.VistaFolderBrowserDialog())
         {
            var dataPath = EnvironmentPathManager.Instance.GetEnvironmentVariable("DataPath") + Path.DirectorySeparatorChar;
            var res = FileHelper.ShowDialog(folderDialog, this, "ImportDialog", dataPath);
            if (res == DialogResult.OK)
            {
               textBoxDirectory.Text = folderDialog.SelectedPath;
            }
         }
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the layout from the resource file; the directory box is read-only, so it changes
      /// only through the folder dialog or the Directory property.
      /// </summary>
      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileImportDefaultControl));
         tableLayoutPanel2 = new TableLayoutPanel();
         tableLayoutPanel3 = new TableLayoutPanel();
         buttonChangeDirectory = new Button();
         textBoxDirectory = new TextBox();
         label1 = new Label();
         labelFilenamePreview = new Label();
         label2 = new Label();
         textBoxFilePrefix = new TextBox();
         contentPanel = new Panel();
         folderBrowserDialog1 = new FolderBrowserDialog();
         tableLayoutPanel2.SuspendLayout();
         tableLayoutPanel3.SuspendLayout();
         SuspendLayout();
         // 
         // tableLayoutPanel2
         // 
         resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
         tableLayoutPanel2.Controls.Add(tableLayoutPanel3, 0, 3);
         tableLayoutPanel2.Controls.Add(labelFilenamePreview, 0, 1);
         tableLayoutPanel2.Controls.Add(label2, 0, 0);
         tableLayoutPanel2.Controls.Add(textBoxFilePrefix, 1, 0);
         tableLayoutPanel2.Controls.Add(contentPanel, 2, 0);
         tableLayoutPanel2.Name = "tableLayoutPanel2";
         // 
         // tableLayoutPanel3
         // 
         resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
         tableLayoutPanel2.SetColumnSpan(tableLayoutPanel3, 3);
         tableLayoutPanel3.Controls.Add(buttonChangeDirectory, 2, 0);
         tableLayoutPanel3.Controls.Add(textBoxDirectory, 1, 0);
         tableLayoutPanel3.Controls.Add(label1, 0, 0);
         tableLayoutPanel3.Name = "tableLayoutPanel3";
         // 
         // buttonChangeDirectory
         // 
         resources.ApplyResources(buttonChangeDirectory, "buttonChangeDirectory");
         buttonChangeDirectory.Name = "buttonChangeDirectory";
         buttonChangeDirectory.UseVisualStyleBackColor = true;
         buttonChangeDirectory.Click += new System.EventHandler(buttonChangeDirectory_Click);
         // 
         // textBoxDirectory
         // 
         resources.ApplyResources(textBoxDirectory, "textBoxDirectory");
         textBoxDirectory.Name = "textBoxDirectory";
         textBoxDirectory.ReadOnly = true;
         // 
         // label1
         // 
         resources.ApplyResources(label1, "label1");
         label1.Name = "label1";
         // 
         // labelFilenamePreview
         // 
         resources.ApplyResources(labelFilenamePreview, "labelFilenamePreview");
         tableLayoutPanel2.SetColumnSpan(labelFilenamePreview, 3);
         labelFilenamePreview.Name = "labelFilenamePreview";
         // 
         // label2
         // 
         resources.ApplyResources(label2, "label2");
         label2.Name = "label2";
         // 
         // textBoxFilePrefix
         // 
         resources.ApplyResources(textBoxFilePrefix, "textBoxFilePrefix");
         textBoxFilePrefix.Name = "textBoxFilePrefix";
         // 
         // contentPanel
         // 
         resources.ApplyResources(contentPanel, "contentPanel");
         contentPanel.Name = "contentPanel";
         // 
         // FileImportDefaultControl
         // 
         resources.ApplyResources(this, "$this");
         AutoScaleMode = AutoScaleMode.Font;
         Controls.Add(tableLayoutPanel2);
         Name = "FileImportDefaultControl";
         tableLayoutPanel2.ResumeLayout(false);
         tableLayoutPanel2.PerformLayout();
         tableLayoutPanel3.ResumeLayout(false);
         tableLayoutPanel3.PerformLayout();
         ResumeLayout(false);
         PerformLayout();

      }
#pragma warning restore 1591
   }
}
