/*
 * Opens or creates an HDF5 container of type "TransAsData", held in a new MemoryStream, over a
 * given stream, or at a file path. Each constructor assigns HdfFile and then calls Init. For a
 * fresh empty file, Init stamps type, format version 7, compatible version 3 and compression
 * attributes; for an existing file it validates those attributes. In both cases Init returns the
 * list of measurements under the "measurements" group. Measurements joins every stored
 * measurement's channels into one FlattenMeasurement, while MeasurementsUnflattened exposes the
 * stored ones directly. Flush, Close, Dispose and AppendMeasurement lock SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using HDF5;
using Solrilor.HdfFiles.FileStructure;
using System.ComponentModel;

namespace Solrilor.HdfFiles.FileTypes
{
    public class Tpc5File : AbstractHdfFile
    {
        private const string _FileType = "TransAsData";
        private const int _FileFormatCurrentVersion = 7;
        private const int _FileFormatOldestVersion = 1;
        /// <summary>
        /// Written as "compatible-format": under the check in Init, code whose own current version
        /// is at least 3 accepts a format-7 file.
        /// </summary>
        private const int _FileFormatCompatibleVersion = 3;
    
        public Tpc5File()
        {
            FilePath = null;
            // Keeps the new stream in MemoryStream and passes false for ownsStream, so the buffer
            // stays reachable through that property after the HDF5 file is closed.
            MemoryStream = new MemoryStream();
            HdfFile = new global::HDF5.File(MemoryStream, false);
            MeasurementItems = default(SubItems<IMeasurement>);
            MeasurementItems = Init(HdfFile);
        }

        public Tpc5File(Stream stream, bool ownsStream)
        {
            FilePath = null;
            // MemoryStream is set only when the given stream is one; other stream types leave it
            // unassigned here.
            if (stream is MemoryStream)
            {
                MemoryStream = (MemoryStream)stream;
            }
            HdfFile = new global::HDF5.File(stream, ownsStream);
            MeasurementItems = default(SubItems<IMeasurement>);
            MeasurementItems = Init(HdfFile);
        }
    
        public Tpc5File(string filepath, FileMode mode, FileAccess access)
        {
            FilePath = filepath;
            FileMode = mode;
            FileAccess = access;
            // Mode and access are recorded before the HDF5 file is opened with them.
            HdfFile = new global::HDF5.File(filepath, mode, access);
            MeasurementItems = default(SubItems<IMeasurement>);
            MeasurementItems = Init(HdfFile);
        }

        [Browsable(false)]
        public override ReadOnlyCollection<IMeasurement> Measurements
        {
            get
            {
                // Rebuilt on each read from the current measurements, so the channel list is a
                // snapshot; two measurements with 4 and 1 channels yield one FlattenMeasurement
                // over 5 channels.
                List<IChannel> channels = new List<IChannel>();
                foreach (var measurement in MeasurementItems.ItemsReadOnly)
                {
                    foreach (var channel in measurement.Channels)
                    {
                        channels.Add(channel);
                    }
                }
                FlattenMeasurement flattenMeasurement = new FlattenMeasurement(this, new ReadOnlyCollection<IChannel>(channels));
                return new ReadOnlyCollection<IMeasurement>(new IMeasurement[] { flattenMeasurement });
            }
        }

        [Browsable(false)]
        public ReadOnlyCollection<IMeasurement> MeasurementsUnflattened
        {
            get
            {
                // Direct view of the stored measurements, one per group under "measurements",
                // without merging.
                return MeasurementItems.ItemsReadOnly;
            }
        }

        public override IMeasurement AppendMeasurement()
        {
            lock (SyncRoot)
            {
                var items = this.MeasurementItems;
                // AppendNew creates the group and supplies its display name, which becomes the new
                // Measurement's Name.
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

        internal override ReadOnlyCollection<IMeasurement> FlattenMeasurement(SubItems<IMeasurement> measurements)
        {
            // Same flattening as Measurements, applied to a caller-supplied measurement list.
            List<IChannel> channels = new List<IChannel>();
            foreach (var measurement in measurements.ItemsReadOnly)
            {
                foreach (var channel in measurement.Channels)
                {
                    channels.Add(channel);
                }
            }
            FlattenMeasurement flattenMeasurement = new FlattenMeasurement(this, new ReadOnlyCollection<IChannel>(channels));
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

        public override void Dispose()
        {
            Close();
        }

        public override void Close()
        {
            lock (SyncRoot)
            {
                HdfFile.Close();
            }
        }

        public override void Flush()
        {
            lock (SyncRoot)
            {
                HdfFile.Flush();
            }
        }

        internal override SubItems<IMeasurement> Init(global::HDF5.File file, bool checkFileFormat = true, bool checkFileVersion = true)
        {
            // A file counts as new only when it has no groups, datasets or attributes.
            bool createMissingAttributes = (file.Groups.Count == 0) && (file.Datasets.Count == 0) && (file.Attributes.Count == 0);
            if (createMissingAttributes)
            {
                file.Attributes.SetScalar("filetype", FileType);
                file.Attributes.SetScalar("format", _FileFormatCurrentVersion);
                file.Attributes.SetScalar("compatible-format", _FileFormatCompatibleVersion);
                file.Attributes.SetScalar("compression", TPC5FileSetting.TheSettings.CompressionLevel);
                // Fresh files start at block format 1, the same default applied when an existing
                // file lacks "block-format".
                this.BlockFormat = 1;
                string product = null;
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
                // A missing filetype reads as the empty string and fails; the file is closed
                // before throwing.
                if (file.Attributes.GetScalarOpt<string>("filetype", string.Empty) != _FileType)
                {
                    file.Close();
                    throw new FormatException(string.Format(ResTpc5File.TheFileIsNotA0File, _FileType));
                }
                int format = file.Attributes.GetScalarOpt<int>("format", 0);
                int compatFormat = file.Attributes.GetScalarOpt<int>("compatible-format", 0);
                // With current 7 and oldest 1: format 0 (missing) fails, format 5 passes, and
                // format 8 passes only if its compatible-format is 7 or less.
                if ((format <= _FileFormatCurrentVersion) && (format < _FileFormatOldestVersion)
                    || (format > _FileFormatCurrentVersion) && (compatFormat > _FileFormatCurrentVersion))
                {
                    throw new FormatException(ResTpc5File.TheFileIsNotCompatibleToThisCode);
                }
                this.BlockFormat = file.Attributes.GetScalarOpt<int>("block-format", 1);
                this.CompressionLevel = file.Attributes.GetScalarOpt<int>("compression", 0);
            }
            SubItems<IMeasurement> subItems = new SubItems<IMeasurement>();
            // Each existing child group of "measurements" becomes a Measurement bound to this
            // file.
            subItems.Init(file, "measurements", "M",
                (Group hdfGroup) =>
                {
                    return new Measurement(this, hdfGroup);
                });
            return subItems;
        }
    }
}
