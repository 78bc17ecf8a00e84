/*
 * Implements an HDF5-backed file type tagged "TransAsSpectrumData" that can live in memory, on a
 * stream or at a path. Init either stamps an empty HDF5 file with type, format, compatibility,
 * compression and creator attributes or checks an existing file's attributes, then loads the
 * "measurements" group into measurement objects. If a file at a path fails the check, ConvertFile
 * picks a conversion by creator revision and format. Conversion asks the user, keeps a backup copy
 * and rewrites the file in place, and the constructor reopens and checks it again. Callers see all
 * channels of all measurements merged into one XMeasurement whose writes go to the first stored
 * measurement.
 */
using Solrilor.HdfFiles.FileStructure;
using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;
using HDF5;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Solrilor.HdfFiles.FileTypes
{
  public class Tps5File : AbstractHdfFile
  {
    /// <summary>
    /// Written to and compared against the "filetype" attribute; a mismatch rejects the file when
    /// the format check is on.
    /// </summary>
    private const string _FileType = "TransAsSpectrumData";

    #region FileFormat
    /// <summary>
    /// Written as "format" into new files; files with a higher format are only accepted if their
    /// "compatible-format" is not above this value.
    /// </summary>
    private const int _FileFormatCurrentVersion = 8;

    /// <summary>v0.7 Float -&gt; v0.8 Double</summary>
    private const int _FileFormatOldestVersion = 7;

    ///<summary>Format v0.7 is the oldest format that can be read without conversion.<para>
    ///Format v0.8 The sample rate is stored as Double.</para></summary> 
    private const int _FileFormatCompatibleVersion = 7;
    #endregion FileFormat

    internal override SubItems<IMeasurement> Init(HDF5.File file, bool checkFileFormat, bool checkFileVersion)
    {
      // A file with no groups, datasets or attributes counts as new and gets the header
      // attributes; anything else is treated as an existing file and checked.
      var createNewFile = file.Groups.Count == 0 && file.Datasets.Count == 0 && file.Attributes.Count == 0;

      if (createNewFile)
      {
        file.Attributes.SetScalar("filetype", _FileType);
        file.Attributes.SetScalar("format", _FileFormatCurrentVersion);
        file.Attributes.SetScalar("compatible-format", _FileFormatCompatibleVersion);
        file.Attributes.SetScalar("compression", TPC5FileSetting.TheSettings.CompressionLevel);

        // Creator is the assembly product name, or the assembly file name when there is no product
        // attribute, followed by the file version of the executing assembly.
        string creator = null;
        var attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
        if (attributes.Length != 0)
        {
          creator = ((AssemblyProductAttribute)attributes[0]).Product;
        }
        if (creator == null)
        {
          creator = Path.GetFileName(Assembly.GetExecutingAssembly().FullName);
        }
        var executingAssembly = Assembly.GetExecutingAssembly();
        FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
        creator = creator + " " + fvi.FileVersion;

        Creator = creator;
      }
      else
      {
        // Check for correct file format
        string fileType = file.Attributes.GetScalarOpt("filetype", String.Empty);
        int fileFormat = file.Attributes.GetScalarOpt("format", 0);
        int fileFormatCompatible = file.Attributes.GetScalarOpt("compatible-format", 0);

        string creatorHelper = file.Attributes.GetScalarOpt("creator", String.Empty);
        string[] cSplit = creatorHelper.Split('.');
        int creatorRevnr = -1;
        int intHelper;
        if (cSplit.Length == 4 && Int32.TryParse(cSplit[3], out intHelper))
        {
          creatorRevnr = intHelper;
        }


        if (checkFileFormat && fileType != _FileType)
        {
          file.Close();

          throw new FileFormatException(String.Format(ResTpc5File.TheFileIsNotA0File, _FileType), fileFormat, creatorRevnr);
        }

        if (checkFileVersion)
        {
          // Rejects formats below 7, and newer formats whose compatible-format is above 8.
          // Example: format 9 with compatible-format 8 passes, format 6 fails, and a file lacking
          // the attribute reads as format 0 and fails.
          if (fileFormat <= _FileFormatCurrentVersion && fileFormat < _FileFormatOldestVersion
              || (fileFormat > _FileFormatCurrentVersion && fileFormatCompatible > _FileFormatCurrentVersion))
          {
            throw new FileFormatException(ResTpc5File.TheFileIsNotCompatibleToThisCode, fileFormat, creatorRevnr);
          }
        }

        // Missing attributes default to block format 1 and compression 0; these two are only read
        // from existing files.
        BlockFormat = file.Attributes.GetScalarOpt<int>("block-format", 1);
        CompressionLevel = file.Attributes.GetScalarOpt<int>("compression", 0);
      }

      SubItems<IMeasurement> measurements = new SubItems<IMeasurement>();
      // Each HDF5 group found under "measurements" is wrapped by the delegate in a Measurement
      // bound to this file.
      measurements.Init(file, "measurements", "M", delegate (Group hdfGroup)
      {
        return new FileStructure.Measurement(this, hdfGroup);
      });

      return measurements;
    }

    //  Constructor for a new in-memory file
    public Tps5File()
        : base()
    {
      FilePath = null;

      // The in-memory file is backed by a fresh MemoryStream, and Init writes the header
      // attributes into it immediately.
      MemoryStream = new MemoryStream();
      HdfFile = new HDF5.File(MemoryStream, false);

      MeasurementItems = new SubItems<IMeasurement>();
      MeasurementItems = Init(HdfFile, true, true);
    }

    //  Constructor for a new or in-memory file
    public Tps5File(Stream stream, bool ownsStream)
        : base()
    {
      FilePath = null;

      // MemoryStream is only set when the given stream is one; other streams are used by the HDF5
      // file without it.
      MemoryStream memoryStream = stream as MemoryStream;
      if (memoryStream != null)
      {
        MemoryStream = memoryStream;
      }

      HdfFile = new HDF5.File(stream, ownsStream);

      try
      {
        MeasurementItems = Init(HdfFile, true, true);
      }
      catch (FileFormatException)
      {
        // Streams get no conversion attempt; a format failure surfaces as a plain FormatException.
        throw new FormatException(ResTpc5File.TheFileIsNotCompatibleToThisCode); ; // OK bad file ...
      }
    }

    //  Constructor  existing file
    public Tps5File(String filepath, FileMode mode, FileAccess access) :
            base()
    {
      FilePath = filepath;
      FileMode = mode;
      FileAccess = access;

      HdfFile = new HDF5.File(filepath, mode, access);

      try
      {
        MeasurementItems = Init(HdfFile, true, true);
      }
      catch (FileFormatException fe)
      {
        // Only path-based files are converted, using the format and creator revision carried by
        // the exception; if the retried Init fails again, that exception propagates.
        bool conversion = ConvertFile(fe.CurrentFormat, fe.CreatorRevisionNr, filepath);

        if (conversion)
        {
          //  try it again with the converted file
          HdfFile = new HDF5.File(filepath, mode, access);
          MeasurementItems = Init(HdfFile, true, true);
        }
        else
        {
          throw new FormatException(ResTpc5File.TheFileIsNotCompatibleToThisCode); ; // OK bad file ...
        }
      }
    }

    /// <summary>
    /// Just to keep the old behavior of the file
    /// </summary>
    private class FileFormatException : FormatException
    {
      /// <summary>
      /// Format number and creator revision recorded at the failed check, so the catch in the path
      /// constructor can choose a conversion.
      /// </summary>
      private int _CurrentFormat;
      private int _CreatorRevisionNr;

      public FileFormatException(string message, int CurrentFormat, int CreatorRevisionNr) : base(message)
      {
        _CurrentFormat = CurrentFormat;
        _CreatorRevisionNr = CreatorRevisionNr;
      }

      public int CurrentFormat
      {
        get { return _CurrentFormat; }
      }

      public int CreatorRevisionNr
      {
        get { return _CreatorRevisionNr; }
      }
    }

    protected override bool Conversion(int format, int CreatorRevision, int NewFormatVersion, int NewCompatibleVersion, string path, Hdf5FileConverter.ConvertPart conversion)
    {
      // Nothing is changed unless the user answers Yes; any other answer returns false and the
      // caller reports the file as incompatible.
      DialogResult result = MsgBox.Show(ResTpc5File.ConvertFile,
                                        ResTpc5File.FileIncompatibility,
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

      bool returnValue = false;
      if (result == DialogResult.Yes)
      {
        //  Unlock the orignal file, so it can exchanged with the converted one.
        if (HdfFile != null)
        {
          HdfFile.Close();
        }

        //  In this convert function we just copy the file to _vers_.<format> and convert the required parts
        HDF5.File convFile = null;

        //  make a backup copy of the file, the program works with the converted file
        FileHelper.CopyFile(path, "_vers_", format);

        try
        {
          //  open a new file ... with the original name
          convFile = new HDF5.File(path, FileMode.Open, FileAccess.ReadWrite);

          SubItems<IMeasurement> convMeasurementItems;
          convMeasurementItems = new SubItems<IMeasurement>();
          // Checks are disabled so the old file loads despite its type or version, and the
          // measurements are flattened so the conversion delegate sees all channels in one
          // measurement.
          convMeasurementItems = Init(convFile, false, false);

          ReadOnlyCollection<IMeasurement> MeasurementsConv = FlattenMeasurement(convMeasurementItems);

          conversion(convFile, MeasurementsConv);

          // Version attributes are written only after the delegate returns; if it throws, they
          // stay unchanged, the file is still closed in finally and the exception reaches the
          // caller.
          convFile.Attributes.SetScalar("format", NewFormatVersion);
          convFile.Attributes.SetScalar("compatible-format", NewCompatibleVersion);

          returnValue = true;
        }
        finally
        {
          if (convFile != null)
          {
            convFile.Close();
          }
        }
      }

      return returnValue;
    }

    protected override bool ConvertFile(int format, int CreatorRevision, string path)
    {
      // Both conversions stamp the file as format 7, compatible 7, which the version check accepts
      // when the file is reopened.
      bool returnValue = false;

      //  the old tps5
      if (CreatorRevision < 533)
      {
        // Worked example for the rate fix: a stored 10 Hz with block length 513 becomes 10 × 512 ×
        // 2 = 10240 Hz; a block length of 1 gives 0.
        returnValue = Conversion(format, CreatorRevision, _FileFormatOldestVersion, _FileFormatCompatibleVersion, path, delegate (HDF5.File file, ReadOnlyCollection<IMeasurement> measurements)
         {
           foreach (IChannel channel in measurements[0].Channels)
           {
             foreach (IBlock block in channel.Blocks)
             {
               //  Here we need to fix the sample rate calculation ... to do so simply multiply with (BlockLength - 1) *2
               //  However if the block length is one ... we don't know the frequency at all.
               block.SampleRateHertz = block.SampleRateHertz * (block.BlockLength - 1) * 2;
             }
           }

           file.Attributes.SetScalar("filetype", _FileType);
         });
      }

      // Newer creators only need the filetype attribute rewritten, and only for formats 5 and 6;
      // any other combination returns false and no conversion happens.
      if (CreatorRevision >= 533)
      {
        if (format == 5 || format == 6)
        {
          returnValue = Conversion(format, CreatorRevision, _FileFormatOldestVersion, _FileFormatCompatibleVersion, path, delegate (HDF5.File file, ReadOnlyCollection<IMeasurement> measurements)
          {
            file.Attributes.SetScalar("filetype", _FileType);
          });
        }
      }

      return returnValue;
    }

    public override void Flush()
    {
      // Flush and Close take SyncRoot, so they wait for an AppendMeasurement in progress and vice
      // versa.
      lock (SyncRoot)
      {
        HdfFile.Flush();
      }
    }
    public override void Close()
    {
      lock (SyncRoot)
      {
        HdfFile.Close();
      }
    }

    public override void Dispose()
    {
      Close();
    }

    #region Properties
    #region public
    [Browsable(false)]
    public override ReadOnlyCollection<IMeasurement> Measurements
    {
      get
      {
        // A new merged view is built on every read, so two reads return different objects, each
        // holding the channels present at the time of its call.
        return FlattenMeasurement(MeasurementItems);
      }
    }

    internal override ReadOnlyCollection<IMeasurement> FlattenMeasurement(SubItems<IMeasurement> measurements)
    {
      // Channels of all measurements are copied in measurement order into one list for a single
      // XMeasurement.
      List<IChannel> newChannels = new List<IChannel>();

      foreach (IMeasurement meas in measurements.ItemsReadOnly)
      {
        foreach (IChannel chan in meas.Channels)
        {
          newChannels.Add(chan);
        }
      }

      XMeasurement newExtremeMeasurement = new XMeasurement(this, new ReadOnlyCollection<IChannel>(newChannels));
      return new ReadOnlyCollection<IMeasurement>(new IMeasurement[] { newExtremeMeasurement });
    }
    #endregion public

    [Browsable(false)]
    private ReadOnlyCollection<IMeasurement> MeasurementsUnflattened
    {
      get
      {
        return MeasurementItems.ItemsReadOnly;
      }
    }
    #region XMeasurement
    /// <summary>
    /// All Files only have one Measurement, all other channels are put in this one.
    /// And all other Measurements Settings are put to the child ones.
    /// </summary>
    private class XMeasurement : IMeasurement
    {
      private readonly Tps5File file;
      private readonly ReadOnlyCollection<IChannel> channels;

      public XMeasurement(Tps5File file, ReadOnlyCollection<IChannel> channels)
      {
        this.file = file;
        this.channels = channels;
      }

      private IMeasurement M0
      {
        get
        {
          // Unlike FlattenMeasurement, an empty file does not yield null: accessing any forwarding
          // member appends a new measurement, so even reading Name creates one.
          if (file.MeasurementsUnflattened.Count == 0)
          {
            return file.AppendMeasurement();
          }
          return file.MeasurementsUnflattened[0];
        }
      }


      [Browsable(false)]
      public ITpc5File File
      {
        get { return file; }
      }

      [Browsable(false)]
      public ReadOnlyCollection<IChannel> Channels
      {
        get { return channels; }
      }

      public IChannel AppendChannel()
      {
        return M0.AppendChannel();
      }

      public IChannel AppendRawChannel()
      {
        return M0.AppendRawChannel();
      }

      public IChannel AppendRawChannel(int analogMask, int markerMask)
      {
        return M0.AppendRawChannel(analogMask, markerMask);
      }

      public IChannel AppendChannel(IChannel templateChannel, bool copyBlocks)
      {
        return M0.AppendChannel(templateChannel, copyBlocks);
      }

      public string Name
      {
        get
        {
          return M0.Name;
        }
        set
        {
          M0.Name = value;
        }
      }

      public string[] LoadAllSettings()
      {
        return M0.LoadAllSettings();
      }

      public void SaveAllSettings()
      {
        M0.SaveAllSettings();
      }

      [Browsable(false)]
      public byte[] Settings
      {
        get
        {
          return M0.Settings;
        }
        set
        {
          M0.Settings = value;
        }
      }

      public DateTime StartTime
      {
        get
        {
          return M0.StartTime;
        }
      }

      public DateTimeOffset StartTimeOffset
      {
        get
        {
          return M0.StartTimeOffset;
        }
      }

      public string GetSettings(string key)
      {
        return M0.GetSettings(key);
      }

      public bool SetSettings(string key, string settings)
      {
        return M0.SetSettings(key, settings);
      }
    }
    #endregion XMeasurement


    public override IMeasurement AppendMeasurement()
    {
      lock (SyncRoot)
      {
        var measurements = MeasurementItems;

        // The new group's display name comes from AppendNew and is stored as the measurement name;
        // the whole append runs under SyncRoot, so other holders of that lock wait.
        var retVal = measurements.AppendNew(delegate (Group hdfGroup, string displayName)
        {
          FileStructure.Measurement measurement = new FileStructure.Measurement(this, hdfGroup);
          measurement.Name = displayName;
          return measurement;
        }, false);
        return retVal;
      }
    }

    [Browsable(false)]
    public override bool IsReadOnly
    {
      // Always reports writable, whatever FileAccess the file was opened with.
      get { return false; }
    }

    /// <summary>
    /// This file is only compatible with itself ...
    /// </summary>
    public override string FileType
    {
      get { return _FileType; }
    }

    public override int FileFormatCurrentVersion
    {
      get { return _FileFormatCurrentVersion; }
    }

    public override int FileFormatOldestVersion
    {
      get { return _FileFormatOldestVersion; }
    }

    public override int FileFormatCompatibleVersion
    {
      get { return _FileFormatCompatibleVersion; }
    }
    #endregion Properties
  }
}
