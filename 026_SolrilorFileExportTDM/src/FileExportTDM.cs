/*
 * Exports a save job as DIAdem TDM files: SaveData splits the job's channels into file jobs and
 * has each one write itself, passing this exporter along. Directory and filename prefix live in
 * fields while no options control exists and are mirrored to the control while it does.
 * CreateSpecialControl copies the fields into a new control and DeleteSpecialControl copies them
 * back before disposing it. InitControl and CheckOK call the control directly, so
 * CreateSpecialControl must run first.
 */
using System.Windows.Forms;
using Solrilor.FileExport.Ifc;
using System.Collections.Generic;
namespace Solrilor.FileExport.TDM {
  public class FileExportTDM : IFileExport {
    public void SaveData(ISaveJob saveJob) {
      // All groups are split and every filename is made unique before the first file is written.
      var files = SeparateChannelsIntoFiles(saveJob);
      foreach (var file in files) {
        file.WriteFile(this);
      }
    }
    private string directory;
    private string filenamePrefix;
    private FileExportTDMControl control;
    public string Directory {
      get {
        // Refreshing the field from the control lets text typed in the control be read here, and
        // the field keeps that value after the control is deleted.
        if (control != null) {
          directory = control.Directory;
        }
        return directory;
      }
      set {
        directory = value;
        if (control != null) {
          control.Directory = value;
        }
      }
    }
    public string FilenamePrefix {
      get {
        if (control != null) {
          filenamePrefix = control.FilenamePrefix;
        }
        return filenamePrefix;
      }
      set {
        filenamePrefix = value;
        if (control != null) {
          control.FilenamePrefix = value;
        }
      }
    }
    public bool NeedsBinaryData { get { return false; } }
    public bool HasOptionsDialog { get { return false; } }
    public FileExportInfo Info {
      get { return new FileExportInfo {
        Key = "tdm",
        Name = "DIAdem (TDM)"
      };}
    }
    public Control CreateSpecialControl() {
      this.control = new FileExportTDMControl();
      this.control.FilenamePrefix = filenamePrefix;
      this.control.Directory = directory;
      return this.control;
    }
    public void InitControl() {
      control.Initialize();
    }
    public bool CheckOK() {
      return control.CheckOK();
    }
    public bool CheckDataToSave(ISaveJob job, out string errorMessage) {
          // No check is made, so every job is accepted.
          errorMessage = "";
      return true;
    }
    public void DeleteSpecialControl() {
      // Values are copied back before Dispose so they survive for later property reads and
      // GetSettings.
      this.filenamePrefix = control.FilenamePrefix;
      this.directory = control.Directory;
      control.Dispose();
      this.control = null;
    }
    private List<TDMFileJob> SeparateChannelsIntoFiles(ISaveJob saveJob) {
      var tdmFiles = new List<TDMFileJob>();
      foreach (var group in saveJob.Groups) {
        var groupTdmFiles = SeparateChannelsIntoFiles(saveJob, group);
        tdmFiles.AddRange(groupTdmFiles);
      }
      // Duplicate names get a counter suffix: three files all named "X" become "X", "X(1)" and
      // "X(2)", compared case-sensitively by the dictionary's default comparer.
      var names = new Dictionary<string,bool>();
      foreach (var tdmFile in tdmFiles) {
        var extraFilename = "";
        int i = 0;
        while (names.ContainsKey(tdmFile.Filename + extraFilename)) {
          i++;
          extraFilename = "(" + i.ToString() + ")";
        }
        tdmFile.Filename = tdmFile.Filename + extraFilename;
        names[tdmFile.Filename] = true;
      }
      return tdmFiles;
    }
    private List<TDMFileJob> SeparateChannelsIntoFiles(ISaveJob saveJob, IGroup group) {
      var blockChannels = new List<IChannel>();
      var tdmFiles = new List<TDMFileJob>();
      // Messkette pro Datei (alle Blöcke)
      foreach (var channel in group.Channels.Keys) {
        // Channels with their own blocks per input skip the grouping and each get a file of their
        // own further down.
        if (channel.IsHardwareChannel && channel.HardwareChannelInfo.HasIndividualBlocksPerInput) {
          blockChannels.Add(channel);
          continue;
        }
        TDMFileJob tdmFile = null;
        // A channel joins the first file whose first channel has the same blocks, otherwise it
        // starts a new file.
        foreach (var tmp in tdmFiles) {
          var firstChannel = tmp.Channels[0];
          if (firstChannel.HasSameBlocks(channel)) {
            tdmFile = tmp;
            break;
          }
        }
        if (tdmFile == null) {
          tdmFile = new TDMFileJob(saveJob);
          tdmFiles.Add(tdmFile);
        }
        tdmFile.Channels.Add(channel);
      }
      foreach (var tdmFile in tdmFiles) {
        var firstChannel = tdmFile.Channels[0];
        // Names are set only after grouping ends, because GetFilename receives each file's
        // complete channel list.
        tdmFile.Filename = ExportUtils.GetFilename(firstChannel, tdmFile.Channels);
      }
      // einzelne Datei für jeden Block der Blockchannels
      foreach (var channel in blockChannels) {
        TDMFileJob tdmFile = new TDMFileJob(saveJob);
        tdmFile.Channels.Add(channel);
        tdmFile.Filename = ExportUtils.GetFilename(channel, blockChannels);
        tdmFiles.Add(tdmFile);
      }
      return tdmFiles;
    }
    public void GetSettings(IDictionary<string, string> dict) {
      // Clearing first leaves only these two keys in the dictionary.
      dict.Clear();
      dict["Directory"] = Directory;
      dict["FilenamePrefix"] = FilenamePrefix;
    }
    public void SetSettings(IDictionary<string, string> dict) {
      string tmp;
      // A missing key resets the value to "" instead of keeping the previous one.
      var directory = "";
      if (dict.TryGetValue("Directory", out tmp)) {
        directory = tmp;
      }
      Directory = directory;
      var filenamePrefix = "";
      if (dict.TryGetValue("FilenamePrefix", out tmp)) {
        filenamePrefix = tmp;
      }
      FilenamePrefix = filenamePrefix;
    }
    public string FilePath {
      get {
        // The fields are read directly, so control edits show only after a getter or
        // DeleteSpecialControl refreshed them; for directory "C:\data" and prefix "run" the result
        // is "C:\data\run.tdm".
        if (directory != null && Info.Key != null) {
          return System.IO.Path.Combine(directory, filenamePrefix + "." + Info.Key);
        } else {
          return "";
        }
      }
    }
  }
}
