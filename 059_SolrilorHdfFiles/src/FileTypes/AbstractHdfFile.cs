/*
 * Abstract base for the HDF-backed file types. Subclasses build the measurement tree in Init and
 * its flat view in FlattenMeasurement. This class keeps the open HDF5.File, the path, an optional
 * in-memory stream, the access and mode, the compression level and the block format. Creator and
 * BlockFormat read and write attributes of the open HdfFile, so that handle must be set before
 * they are used. RenameChannel ties the abstract members together: it closes the handle, renames
 * the channel through a second handle on the same path, then reopens the file and rebuilds
 * MeasurementItems with Init.
 */
using Solrilor.HdfFiles.FileStructure;
using HDF5;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace Solrilor.HdfFiles.FileTypes {
    /// <summary>
    ///  Root object of HDF file ;the  file is flattened to show all measurements.
    ///  the file can this be seen as just a container for measurements.
    /// </summary>
    public abstract class AbstractHdfFile : Hdf5FileConverter, ITpc5File {
        #region Fields

        /// <summary>
        /// Open HDF5 handle; RenameChannel closes it and replaces it with a freshly opened one.
        /// </summary>
        private HDF5.File _hdfFile;

        /// <summary>
        /// Measurement tree produced by Init; M0 reads its first entry.
        /// </summary>
        private SubItems<IMeasurement> _measurements;

        private int _compressionLevel;

        private string _filepath;

        /// <summary>
        /// Lock object returned by SyncRoot; BlockFormat holds it while updating the attribute and
        /// the field together.
        /// </summary>
        private readonly object _syncRoot = new object();

        private MemoryStream _memory;

        /// <summary>
        /// Starts at 1 until BlockFormat is assigned.
        /// </summary>
        private int _blockFormat = 1;

        private FileAccess _fileAccess;
        private FileMode _fileMode;

        #endregion Fields

        #region ITpc5File API
        public abstract ReadOnlyCollection<IMeasurement> Measurements { get; }

        [Browsable(false)]
        public abstract bool IsReadOnly { get; }

        public abstract string FileType { get; }

        public abstract int FileFormatCurrentVersion { get; }
        public abstract int FileFormatOldestVersion { get; }
        public abstract int FileFormatCompatibleVersion { get; }

        public abstract void Flush();

        public abstract void Close();

        public abstract void Dispose();

        public abstract IMeasurement AppendMeasurement();
        #endregion ITpc5File API

        #region Internal members

        /// <summary>
        /// Builds the measurement tree from an opened file; RenameChannel passes true for both
        /// flags.
        /// </summary>
        internal abstract SubItems<IMeasurement> Init(HDF5.File file, bool checkFileFormat, bool checkFileVersion);

        /// <summary>
        /// Turns the tree into a flat list; RenameChannel edits channel chnIdx of its entry 0.
        /// </summary>
        internal abstract ReadOnlyCollection<IMeasurement> FlattenMeasurement(SubItems<IMeasurement> measurements);

        #endregion Internal members

        [Browsable(false)]
        protected HDF5.File HdfFile {
            get { return _hdfFile; }
            set { _hdfFile = value; }
        }

        [Browsable(false)]
        internal SubItems<IMeasurement> MeasurementItems {
            get { return _measurements; }
            set { _measurements = value; }
        }

        #region ITpc5File members

        public IMeasurement M0 {
            get {
                // An empty tree gives null; if MeasurementItems was never assigned, this throws
                // NullReferenceException.
                if (_measurements.items.Count > 0)
                    return _measurements.items[0];
                return null;
            }
        }

        [Browsable(false)]
        public object SyncRoot {
            get { return _syncRoot; }
        }

        public virtual int CompressionLevel {
            get { return _compressionLevel; }
            set {
                _compressionLevel = value;
            }
        }

        public virtual string Creator {
            // Passes "" as the fallback value for the "creator" attribute.
            get { return _hdfFile.Attributes.GetScalarOpt("creator", ""); }
            protected set { _hdfFile.Attributes.SetScalar("creator", value); }
        }

        public string FilePath {
            get { return _filepath; }
            protected set { _filepath = value; }
        }

        [Browsable(false)]
        public bool IsStream {
            get { return _memory != null; }
        }

        [Browsable(false)]
        public MemoryStream MemoryStream {
            get { return _memory; }
            protected set { _memory = value; }
        }

        [Browsable(false)]
        public virtual FileAccess FileAccess {
            get { return _fileAccess; }
            protected set { _fileAccess = value; }
        }

        [Browsable(false)]
        public virtual FileMode FileMode {
            get { return _fileMode; }
            protected set { _fileMode = value; }
        }

        public int BlockFormat {
            get { return _blockFormat; }
            set {
                lock (SyncRoot) {
                    // The attribute is written only when the access mode allows writing. With Read
                    // access only the field changes, so BlockFormat returns the new value while
                    // the file keeps its old one.
                    if (FileAccess == FileAccess.ReadWrite || FileAccess == FileAccess.Write) {
                        _hdfFile.Attributes.SetScalar("block-format", value);
                    }
                    _blockFormat = value;
                }
            }
        }

        #endregion ITpc5File members

        /// <summary>
        /// Allows for renaming of a channel; if it is closed handling the situation
        /// </summary>
        public virtual void RenameChannel(int chnIdx, string name) {
            HDF5.File h5Copy = null;
            // A stream-backed instance has no path to reopen, so the call does nothing for it.
            if (!IsStream) {
                try {
                    if (HdfFile != null && !string.IsNullOrEmpty(FilePath)) {
                        // The main handle is closed first so the same path can be opened again for
                        // writing.
                        HdfFile.Close();
                        h5Copy = new HDF5.File(FilePath, FileMode.Open, FileAccess.ReadWrite);
                        SubItems<IMeasurement> measMarkedForTrueCopy;
                        measMarkedForTrueCopy = default(SubItems<IMeasurement>);
                        measMarkedForTrueCopy = Init(h5Copy, true, true);
                        ReadOnlyCollection<IMeasurement> m0 = FlattenMeasurement(measMarkedForTrueCopy);
                        // The rename goes through the copy's flattened view, built by Init with
                        // format and version checks on.
                        m0[0].Channels[chnIdx].Name = name;
                    }
                }
                finally {
                    // Runs even if the rename threw: the copy is closed before the path is
                    // reopened as the main handle.
                    if (h5Copy != null) {
                        h5Copy.Close();
                    }

                    // Create, CreateNew and Truncate are mapped to Open, so reopening keeps the
                    // existing contents, including the renamed channel. Any other mode is reused
                    // as stored, together with the stored FileAccess.
                    HdfFile = new HDF5.File(FilePath, (FileMode == FileMode.Create || FileMode == FileMode.CreateNew || FileMode == FileMode.Truncate) ? FileMode.Open : FileMode, FileAccess);
                    // Rebuilds MeasurementItems from the reopened handle after the copy has been
                    // closed.
                    MeasurementItems = Init(HdfFile, true, true);
                }
            }
        }
    }
}
