/*
 * Exposes a single measurement view over a caller-supplied channel list. Names, settings, start
 * times and channel appends are forwarded to the first unflattened measurement of the underlying
 * file. When there is no file or it has no measurements, most members return null, false, the
 * current time or do nothing instead of forwarding.
 */
using Solrilor.HdfFiles.FileTypes;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Solrilor.HdfFiles.FileStructure
{
  public class FlattenMeasurement : IMeasurement
  {
    private readonly Tpc5File _file;
    private readonly Tpc5FileInfo _fileInfo;
    private readonly ReadOnlyCollection<IChannel> _channels;

    public FlattenMeasurement(Tpc5File file, ReadOnlyCollection<IChannel> channels)
    {
      _file = file;
      _channels = channels;
    }

    /// <summary>
    /// Only the file info is set here, so _file stays null and every member that goes through M0
    /// acts as if there is no stored measurement.
    /// </summary>
    public FlattenMeasurement(Tpc5FileInfo file, ReadOnlyCollection<IChannel> channels)
    {
      _fileInfo = file;
      _channels = channels;
    }

    /// <summary>
    /// Resolved on every access, so a measurement added to the file later is picked up; it is null
    /// when no file is held or the file's list is empty.
    /// </summary>
    private IMeasurement M0
    {
      get
      {
        if (_file == null || _file.MeasurementsUnflattened.Count == 0)
          return null;
        return _file.MeasurementsUnflattened[0];
      }
    }

    [Browsable(false)]
    public ITpc5File File
    {
      get { return _file; }
    }

    [Browsable(false)]
    public ReadOnlyCollection<IChannel> Channels
    {
      // Returned exactly as passed in, independent of M0, so it need not match the channels of the
      // measurement that appends go to.
      get { return _channels; }
    }

    #region Append

    /// <summary>
    /// Returns null instead of creating anything when no measurement is available.
    /// </summary>
    public IChannel AppendChannel()
    {
      if (M0 == null)
        return null;
      return M0.AppendChannel();
    }

    public IChannel AppendRawChannel()
    {
      return M0.AppendRawChannel();
    }

    public IChannel AppendRawChannel(int analogMask, int markerMask)
    {
      if (M0 == null)
        return null;
      return M0.AppendRawChannel(analogMask, markerMask);
    }

    public IChannel AppendChannel(IChannel templateChannel, bool copyBlocks)
    {
      if (M0 == null)
        return null;
      return M0.AppendChannel(templateChannel, copyBlocks);
    }

    #endregion Append

    #region get/set
    public string Name
    {
      get
      {
        if (M0 == null)
          return null;
        return M0.Name;
      }

      set
      {
        M0.Name = value;
      }
    }

    [Browsable(false)]
    public byte[] Settings
    {
      get
      {
        if (M0 == null)
          return null;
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
        // With no measurement the current time is returned, so repeated reads give different
        // values.
        if (M0 == null)
          return DateTime.Now;
        return M0.StartTime;
      }
    }

    public DateTimeOffset StartTimeOffset
    {
      get
      {
        if (M0 == null)
          return DateTimeOffset.Now;
        return M0.StartTimeOffset;
      }
    }
    #endregion get/set

    #region settings
    public string[] LoadAllSettings()
    {
      if (M0 == null)
        return null;
      return M0.LoadAllSettings();
    }

    public void SaveAllSettings()
    {
      if (M0 == null)
        return;
      M0.SaveAllSettings();
    }

    public string GetSettings(string key)
    {
      if (M0 == null)
        return null;
      return M0.GetSettings(key);
    }

    /// <summary>
    /// false signals that no measurement was there to take the setting.
    /// </summary>
    public bool SetSettings(string key, string settings)
    {
      if (M0 == null)
        return false;
      return M0.SetSettings(key, settings);
    }
    #endregion settings

  }
}
