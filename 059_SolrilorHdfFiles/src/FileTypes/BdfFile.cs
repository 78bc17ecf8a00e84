/*
 * Presents a BDF file, read through BDFileReader, as a read-only ITpc5File. The constructor loads
 * the file and wraps every input of every group into one BdfFlattenedMeasurements. Measurements
 * therefore holds a single entry, whose channels are BdfChannel objects built from group and input
 * indices. BdfMeasurement covers the inputs of one group only. Writing members, Init and
 * FlattenMeasurement throw NotSupportedException, and the access, mode, compression and version
 * properties return fixed values.
 */
using BdFileAPI;
using Solrilor.HdfFiles.FileStructure;
using System;
using System.ComponentModel;
using System.IO;

namespace Solrilor.HdfFiles.FileTypes
{
	public class BdfFile : AbstractHdfFile
	{
		private BDFileReader _fileReader;
		private System.Collections.ObjectModel.Collection<IMeasurement> _measurements;

		/// <summary>
		/// The path is stored, the reader loads it, and the group count sizes the single flattened
		/// measurement; an exception from LoadFile escapes the constructor.
		/// </summary>
		public BdfFile(string path) {
			FilePath = path;
			_fileReader = new BDFileReader();
			_measurements = new System.Collections.ObjectModel.Collection<IMeasurement>();
			_fileReader.LoadFile(path);
			int numberOfGroups = _fileReader.GetNumberOfGroups();
			_measurements.Add(new BdfFlattenedMeasurements(this, numberOfGroups));
		}


		[Browsable(false)]
		public BDFileReader FileReader {
			get {
				return _fileReader;
			}
		}

		/// <summary>
		/// Closes the reader; Dispose does the same through this method.
		/// </summary>
		public override void Close() {
			_fileReader.CloseFile();
		}

		public override void Dispose() {
			Close();
		}

		[Browsable(false)]
		public override System.Collections.ObjectModel.ReadOnlyCollection<IMeasurement> Measurements {
			get {
				return new System.Collections.ObjectModel.ReadOnlyCollection<IMeasurement>(_measurements);
			}
		}

		public override void Flush() {
			// Flushing is not supported on this read-only instance.
			throw ReadOnlyException();
		}

		public override IMeasurement AppendMeasurement() {
			throw ReadOnlyException();
		}

		[Browsable(false)]
		public override bool IsReadOnly {
			get {
				return true;
			}
		}

		/// <summary>
		/// Always 0; assignments are ignored, whereas the base class stores them.
		/// </summary>
		public override int CompressionLevel {
			get {
				return 0;
			}
			set {
				// nothing todo
			}
		}

		/// <summary>
		/// Throws NotSupportedException rather than returning it. Every caller in this file writes
		/// throw ReadOnlyException(), so callers receive that exception from inside this helper.
		/// </summary>
		internal static Exception ReadOnlyException() {
			throw new NotSupportedException("This instance is ReadOnly.");
		}

		/// <summary>
		/// Init and FlattenMeasurement are not supported. RenameChannel is overridden as a no-op,
		/// so the base version, which calls both, never runs for this type.
		/// </summary>
		internal override SubItems<IMeasurement> Init(HDF5.File file, bool checkFileFormat, bool checkFileVersion) {
			throw new NotSupportedException();
		}

		internal override System.Collections.ObjectModel.ReadOnlyCollection<IMeasurement> FlattenMeasurement(SubItems<IMeasurement> measurements) {
			throw new NotSupportedException();
		}

		public override void RenameChannel(int ChnIdx, string name) {
			// does nothing
		}

		/// <summary>
		/// Fixed to Read, so the base BlockFormat setter never writes the attribute for this type.
		/// </summary>
		[Browsable(false)]
		public override System.IO.FileAccess FileAccess {
			get {
				return System.IO.FileAccess.Read;
			}
		}

		[Browsable(false)]
		public override System.IO.FileMode FileMode {
			get {
				return System.IO.FileMode.Open;
			}
		}

		public override string FileType {
			get {
				return "BDF";
			}
		}

		/// <summary>
		/// All three version properties report -1.
		/// </summary>
		public override int FileFormatCurrentVersion {
			get {
				return -1;
			}
		}

		public override int FileFormatOldestVersion {
			get {
				return -1;
			}
		}

		public override int FileFormatCompatibleVersion {
			get {
				return -1;
			}
		}
	}

	/// <summary>
	/// Single measurement spanning all groups, with channels numbered in group order, then input
	/// order. For groups with 2 and 3 inputs the list holds (0,0),(0,1),(1,0),(1,1),(1,2), so
	/// channel index 3 is group 1, input 1.
	/// </summary>
	public class BdfFlattenedMeasurements : IMeasurement
	{
		private BdfFile file;
		private System.Collections.ObjectModel.Collection<IChannel> channels;
		/// <summary>
		/// Default name, kept unless the setter changes it.
		/// </summary>
		private string name = "M1";

		internal BdfFlattenedMeasurements(BdfFile file, int numberOfGroups) {
			this.file = file;
			channels = new System.Collections.ObjectModel.Collection<IChannel>();
			for (int i = 0; i < numberOfGroups; i++) {
				int numberOfInputs = file.FileReader.GetNumberOfInputs(i);
				for (int j = 0; j < numberOfInputs; j++) {
					// Each channel receives this measurement plus the group index i and the input
					// index j from the loops.
					channels.Add(new BdfChannel(this, i, j));
				}
			}
		}

		[Browsable(false)]
		public ITpc5File File {
			get {
				return file;
			}
		}

		[Browsable(false)]
		public System.Collections.ObjectModel.ReadOnlyCollection<IChannel> Channels {
			get {
				// Each read wraps the collection in a new read-only view.
				return new System.Collections.ObjectModel.ReadOnlyCollection<IChannel>(channels);
			}
		}

		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}

		public string[] LoadAllSettings() {
			// Loading, saving and assigning settings all throw NotSupportedException through
			// BdfFile.ReadOnlyException.
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		public void SaveAllSettings() {
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		[Browsable(false)]
		public byte[] Settings {
			get {
				// Reading returns null; only assignment throws.
				return null;
			}
			set {
				throw FileTypes.BdfFile.ReadOnlyException();
			}
		}

		public DateTime StartTime {
			get {
				// Reports the time of the call, not a value taken from the file; StartTimeOffset
				// behaves the same way.
				return DateTime.Now;
			}
		}

		public DateTimeOffset StartTimeOffset {
			get {
				return DateTimeOffset.Now;
			}
		}

		IChannel IMeasurement.AppendChannel() {
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		IChannel IMeasurement.AppendRawChannel(int analogMask, int markerMask) {
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		IChannel IMeasurement.AppendRawChannel() {
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		IChannel IMeasurement.AppendChannel(IChannel templateChannel, bool copyBlocks) {
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		/// <summary>
		/// Key-based settings throw NotSupportedException directly, without the read-only message.
		/// </summary>
		public string GetSettings(string key) {
			throw new NotSupportedException();
		}

		public bool SetSettings(string key, string settings) {
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Measurement for a single group: its channels are inputs 0 to n-1 of groupNumber, where n
	/// comes from GetNumberOfInputs.
	/// </summary>
	public class BdfMeasurement : IMeasurement
	{
		private BdfFile file;
		private System.Collections.ObjectModel.Collection<IChannel> channels;
		/// <summary>
		/// No default; Name stays null until assigned.
		/// </summary>
		private string name;

		internal BdfMeasurement(BdfFile file, int groupNumber) {
			this.file = file;
			channels = new System.Collections.ObjectModel.Collection<IChannel>();
			int numberOfInputs = file.FileReader.GetNumberOfInputs(groupNumber);
			for (int j = 0; j < numberOfInputs; j++) {
				channels.Add(new BdfChannel(this, groupNumber, j));
			}
		}

		[Browsable(false)]
		public ITpc5File File {
			get {
				return file;
			}
		}

		[Browsable(false)]
		public System.Collections.ObjectModel.ReadOnlyCollection<IChannel> Channels {
			get {
				return new System.Collections.ObjectModel.ReadOnlyCollection<IChannel>(channels);
			}
		}

		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}

		public string[] LoadAllSettings() {
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		public void SaveAllSettings() {
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		[Browsable(false)]
		public byte[] Settings {
			get {
				return null;
			}
			set {
				throw FileTypes.BdfFile.ReadOnlyException();
			}
		}

		public DateTime StartTime {
			get {
				return DateTime.Now;
			}
		}

		public DateTimeOffset StartTimeOffset {
			get {
				return DateTimeOffset.Now;
			}
		}

		IChannel IMeasurement.AppendChannel() {
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		IChannel IMeasurement.AppendRawChannel(int analogMask, int markerMask) {
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		IChannel IMeasurement.AppendRawChannel() {
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		IChannel IMeasurement.AppendChannel(IChannel templateChannel, bool copyBlocks) {
			throw FileTypes.BdfFile.ReadOnlyException();
		}

		public string GetSettings(string key) {
			throw new NotSupportedException();
		}

		public bool SetSettings(string key, string settings) {
			throw new NotSupportedException();
		}
	}
}
