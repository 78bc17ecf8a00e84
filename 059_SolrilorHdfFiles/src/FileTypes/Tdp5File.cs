/*
 * Opens or creates an HDF5 container of type "TransASPageFile". A fresh empty file is stamped with
 * type, format, compatibility and compression attributes, and an existing one has those attributes
 * checked instead. Each constructor assigns HdfFile and then calls Init, which returns the
 * SubItems list of measurements kept under the "measurements" group. Callers see the stored
 * measurements through Measurements as a single XMeasurement whose channel list joins every
 * channel of every stored measurement, while other reads and writes made through it go to the
 * first stored measurement. Flush, Close, Dispose and AppendMeasurement lock SyncRoot around the
 * underlying HDF5 file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using HDF5;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.HdfFiles.FileTypes;
using System.ComponentModel;

namespace Solrilor.HdfFiles.FileTypes
{
    public class Tdp5File : AbstractHdfFile
    {
        /// <summary>
        /// Written as the "filetype" attribute of a new file and compared exactly against that
        /// attribute when opening; any other value, or a missing one, rejects the file.
        /// </summary>
        private const string _FileType = "TransASPageFile";
        private const int _FileFormatCurrentVersion = 2;
        private const int _FileFormatOldestVersion = 1;
        /// <summary>
        /// Stored as "compatible-format" so readers can tell whether a file newer than they know is
        /// still readable: Init accepts a format above its own current version only when this
        /// stored value does not exceed that current version.
        /// </summary>
        private const int _FileFormatCompatibleVersion = 1;

        internal override SubItems<IMeasurement> Init(global::HDF5.File file, bool checkFileFormat = true, bool checkFileVersion = true)
        {
            // Only a file with no groups, no datasets and no attributes counts as new; a file
            // holding anything, even a single attribute, goes through validation instead.
            bool createMissingAttributes = (file.Groups.Count == 0) && (file.Datasets.Count == 0) && (file.Attributes.Count == 0);
            if (createMissingAttributes)
            {
                file.Attributes.SetScalar("filetype", _FileType);
                file.Attributes.SetScalar("format", _FileFormatCurrentVersion);
                file.Attributes.SetScalar("compatible-format", _FileFormatCompatibleVersion);
                file.Attributes.SetScalar("compression", TPC5FileSetting.TheSettings.CompressionLevel);
                string product = null;
                // The creator string is the product name from AssemblyProductAttribute, falling
                // back to the assembly's full name passed through Path.GetFileName, followed by a
                // space and the file version of the assembly's file on disk.
                object[] objAttrs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (objAttrs.Length > 0)
                {
                    product = ((AssemblyProductAttribute)objAttrs[0]).Product;
                }
                if (product == null)
                {
                    product = Path.GetFileName(Assembly.GetExecutingAssembly().FullName);
                }

                Assembly asm = Assembly.GetExecutingAssembly();
                FileVersionInfo version = FileVersionInfo.GetVersionInfo(asm.Location);
                product = product + " " + version.FileVersion;
                this.Creator = product;
            }
            else
            {
                // A missing filetype reads as the empty string and fails here; the file is closed
                // before the throw, so a constructor calling Init fails with the file already
                // released.
                if (file.Attributes.GetScalarOpt<string>("filetype", string.Empty) != _FileType)
                {
                    file.Close();
                    throw new FormatException(string.Format(ResTpc5File.TheFileIsNotA0File, _FileType));
                }
                int format = file.Attributes.GetScalarOpt<int>("format", 0);
                int compatFormat = file.Attributes.GetScalarOpt<int>("compatible-format", 0);
                // Rejects a format below the oldest supported version, including 0 when the
                // attribute is missing, and a format newer than current whose compatible-format
                // also exceeds current. With current 2 and oldest 1: format 0 fails, format 3 with
                // compatible-format 2 passes, format 3 with compatible-format 3 fails.
                if ((format <= _FileFormatCurrentVersion) && (format < _FileFormatOldestVersion)
                    || (format > _FileFormatCurrentVersion) && (compatFormat > _FileFormatCurrentVersion))
                {
                    throw new FormatException(ResTpc5File.TheFileIsNotCompatibleToThisCode);
                }
                // Existing files without these attributes default to block format 1 and
                // compression level 0.
                this.BlockFormat = file.Attributes.GetScalarOpt<int>("block-format", 1);
                this.CompressionLevel = file.Attributes.GetScalarOpt<int>("compression", 0);
            }
            SubItems<IMeasurement> subItems = new SubItems<IMeasurement>();
            // Each child group under "measurements" is wrapped by the factory as a Measurement
            // bound to this file.
            subItems.Init(file, "measurements", "M",
                (Group hdfGroup) =>
                {
                    return new Measurement(this, hdfGroup);
                });
            return subItems;
        }

        /// <summary>
        /// Wraps an already open stream and hands ownsStream straight to the HDF5 file; FilePath
        /// stays null, so stream-based instances have no path.
        /// </summary>
        public Tdp5File(Stream stream, bool ownsStream)
        {
            HdfFile = new global::HDF5.File(stream, ownsStream);
            FilePath = null;
            MeasurementItems = default(SubItems<IMeasurement>);
            // Init needs HdfFile assigned first; if it throws, no instance reaches the caller.
            MeasurementItems = Init(HdfFile);
        }

        public Tdp5File(string filepath, FileMode mode, FileAccess access)
        {
            FilePath = filepath;
            FileMode = mode;
            FileAccess = access;
            HdfFile = new global::HDF5.File(filepath, mode, access);
            MeasurementItems = default(SubItems<IMeasurement>);
            MeasurementItems = Init(HdfFile);
        }

        public override void Flush()
        {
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

        [Browsable(false)]
        public override ReadOnlyCollection<IMeasurement> Measurements
        {
            get
            {
                // Built anew on each read, so the channel list is a snapshot and channels added
                // later appear only in a later read. With two stored measurements of 3 and 2
                // channels, the result holds one XMeasurement with 5 channels, in storage order.
                List<IChannel> channels = new List<IChannel>();
                foreach (var measurement in MeasurementItems.ItemsReadOnly)
                {
                    foreach (var channel in measurement.Channels)
                    {
                        channels.Add(channel);
                    }
                }
                XMeasurement flattenMeasurement = new XMeasurement(this, new ReadOnlyCollection<IChannel>(channels));
                return new ReadOnlyCollection<IMeasurement>(new IMeasurement[] { flattenMeasurement });
            }
        }

        /// <summary>
        /// Presents the file's measurements as one: Channels returns the snapshot passed in, and
        /// every other member forwards to M0.
        /// </summary>
        private class XMeasurement : IMeasurement
        {

            private readonly Tdp5File _Tpc5PageFile;
            private readonly ReadOnlyCollection<IChannel> _channels;
        
            public XMeasurement(Tdp5File file, ReadOnlyCollection<IChannel> channels)
            {
                _Tpc5PageFile = file;
                _channels = channels;
            }

            /// <summary>
            /// Reads the first stored measurement on each access; a file without one gets it
            /// appended first.
            /// </summary>
            private IMeasurement M0
            {
                get
                {
                    if (_Tpc5PageFile.MeasurementsUnflattened.Count == 0)
                    {
                        // AppendMeasurement locks SyncRoot; the new measurement then sits at index
                        // 0 for every later access.
                        return _Tpc5PageFile.AppendMeasurement();
                    }
                    return _Tpc5PageFile.MeasurementsUnflattened[0];
                }
            }

            [Browsable(false)] 
            public ITpc5File File
            {
                get { return _Tpc5PageFile; }
            }

            [Browsable(false)]
            public ReadOnlyCollection<IChannel> Channels
            {
                get
                {
                    // Not refreshed by AppendChannel calls on this wrapper; a new channel lives in
                    // M0 and shows up only in a new Measurements snapshot.
                    return _channels;
                }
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

        public override IMeasurement AppendMeasurement()
        {
            lock (SyncRoot)
            {
                var items = this.MeasurementItems;
                // AppendNew creates the new group and supplies its display name, which the factory
                // copies into the Measurement's Name.
                return items.AppendNew((hdfGroup, displayName) =>
                {
                    Measurement m = new Measurement(this, hdfGroup);
                    m.Name = displayName;
                    return m;
                });
            }
        }

        [Browsable(false)]
        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public override void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The stored measurements without merging, one entry per group; XMeasurement uses it to
        /// pick the first.
        /// </summary>
        private ReadOnlyCollection<IMeasurement> MeasurementsUnflattened
        {
            get
            {
                return MeasurementItems.ItemsReadOnly;
            }
        }

        /// <summary>
        /// Same flattening as Measurements, but over a caller-supplied measurement list rather than
        /// MeasurementItems.
        /// </summary>
        internal override ReadOnlyCollection<IMeasurement> FlattenMeasurement(SubItems<IMeasurement> measurements)
        {
            List<IChannel> channels = new List<IChannel>();
            foreach (var measurement in measurements.ItemsReadOnly)
            {
                foreach (var channel in measurement.Channels)
                {
                    channels.Add(channel);
                }
            }
            XMeasurement flattenMeasurement = new XMeasurement(this, new ReadOnlyCollection<IChannel>(channels));
            return new ReadOnlyCollection<IMeasurement>(new IMeasurement[] { flattenMeasurement });
        }

        public override string FileType
        {
            get
            {
                return _FileType;
            }
        }

        public override int FileFormatCurrentVersion
        {
            get
            {
                return _FileFormatCurrentVersion;
            }
        }

        public override int FileFormatOldestVersion
        {
            get
            {
                return _FileFormatOldestVersion;
            }
        }

        public override int FileFormatCompatibleVersion
        {
            get
            {
                return _FileFormatCompatibleVersion;
            }
        }
    }
}
