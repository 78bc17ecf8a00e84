using BdFileAPI;
using Solrilor.HdfFiles.FileStructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Solrilor.HdfFiles.FileTypes
{
	/// <summary>
	/// One input of a group of a BDF file, read through the file's BDFileReader. The scaling comes
	/// from the input header, name and unit from the attributes "ChName" and "ChPhysUnit"; every
	/// write throws NotSupportedException.
	/// </summary>
	public class BdfChannel : IChannel
	{
		private readonly IMeasurement _measurement;
		private readonly int _group;
		private readonly int _input;
		private readonly InputInfo _info;
		private readonly ReadOnlyCollection<IBlock> _blocks;

		internal BdfChannel(IMeasurement measurement, int group, int input) {
			_measurement = measurement;
			_group = group;
			_input = input;
			FileReader.GetInputInfo(group, input, ref _info);
			var blocks = new List<IBlock>();
			int numberOfBlocks = FileReader.GetNumberOfBlocks(group, input);
			for (int i = 0; i < numberOfBlocks; i++) {
				blocks.Add(new BdfBlock(this, i));
			}
			_blocks = new ReadOnlyCollection<IBlock>(blocks);
		}

		[Browsable(false)]
		internal BDFileReader FileReader {
			get { return ((BdfFile)_measurement.File).FileReader; }
		}

		internal int Group {
			get { return _group; }
		}

		internal int Input {
			get { return _input; }
		}

		private string GetAttribute(string key) {
			string value;
			FileReader.GetAttribute(_group, _input, key, out value);
			return value;
		}

		private static int CountBits(int mask) {
			int count = 0;
			for (uint bits = (uint)mask; bits != 0; bits >>= 1) {
				count += (int)(bits & 1);
			}
			return count;
		}

		/// <summary>
		/// The "ChName" attribute; without one the input is named like on the recorder, board
		/// letter and input number ("A1", "B3").
		/// </summary>
		public string Name {
			get {
				string name = GetAttribute("ChName");
				if (name == null) {
					name = string.Format("{0}{1}", (char)('A' + _info.BoardIndex), _info.InputIndex + 1);
				}
				return name;
			}
			set { throw BdfFile.ReadOnlyException(); }
		}

		public string PhysicalUnit {
			get { return GetAttribute("ChPhysUnit") ?? ""; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public int AnalogMask {
			get { return _info.AnalogMask; }
		}

		public int MarkerMask {
			get { return _info.MarkerMask; }
		}

		public int NumberOfMarkerBits {
			get { return CountBits(_info.MarkerMask); }
		}

		/// <summary>
		/// The analog mask is one run of bits, so its bit count is the resolution.
		/// </summary>
		public int ResolutionInBits {
			get { return CountBits(_info.AnalogMask); }
		}

		public double BinToVoltFactor {
			get { return _info.BinToVoltFactor; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public double BinToVoltConstant {
			get { return _info.BinToVoltConstant; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public double BinToPhysicalFactor {
			get { return _info.BinToVoltFactor * _info.VoltToPhysicalFactor; }
		}

		public double BinToPhysicalConstant {
			get { return _info.BinToVoltConstant * _info.VoltToPhysicalFactor + _info.VoltToPhysicalConstant; }
		}

		public double VoltToPhysicalFactor {
			get { return _info.VoltToPhysicalFactor; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public double VoltToPhysicalConstant {
			get { return _info.VoltToPhysicalConstant; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public bool HasRawData {
			get { return true; }
		}

		[Browsable(false)]
		public IMeasurement Measurement {
			get { return _measurement; }
		}

		/// <summary>
		/// The physical values of the lowest and highest analog bin.
		/// </summary>
		public double RangeMin {
			get { return BinToPhysicalConstant; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public double RangeMax {
			get { return BinToPhysicalConstant + AnalogMask * BinToPhysicalFactor; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		// BDF inputs carry no trigger comparator or channel description.
		public string Comparator {
			get { return ""; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public double ComparatorLevel {
			get { return 0.0; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public double ComparatorHysteresis {
			get { return 0.0; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public string UniqueInputID {
			get { return ""; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public string OperationMode {
			get { return ""; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public string ChannelName {
			get { return ""; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public string ChannelDescription {
			get { return ""; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public string TriggerMode {
			get { return ""; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public string DeviceName {
			get { return ""; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public string ChannelType {
			get { return ""; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		[Browsable(false)]
		public ReadOnlyCollection<IBlock> Blocks {
			get { return _blocks; }
		}

		public long TotalBlockLength {
			get {
				long total = 0;
				foreach (IBlock block in _blocks) {
					total += block.BlockLength;
				}
				return total;
			}
		}

		public void SetMetaData(IChannel sourceChannel, bool copyName) {
			throw BdfFile.ReadOnlyException();
		}

		public IBlock AppendBlock() {
			throw BdfFile.ReadOnlyException();
		}

		public IBlock AppendBlock(BlockCreationInformation information) {
			throw BdfFile.ReadOnlyException();
		}

		public IBlock AppendBlock(long blockLength) {
			throw BdfFile.ReadOnlyException();
		}

		public IBlock AppendBlock(IBlock templateBlock, bool copyData) {
			throw BdfFile.ReadOnlyException();
		}

		public void RemoveCurrentBlockFromDictionary() {
			throw BdfFile.ReadOnlyException();
		}

		public void RemoveBlocks(List<string> groupNames) {
			throw BdfFile.ReadOnlyException();
		}

		public void RemoveBlock(string groupName) {
			throw BdfFile.ReadOnlyException();
		}
	}

	/// <summary>
	/// One block of a BDF input. Length and timing are asked from the reader on every call, so a
	/// block still being recorded grows; the reader gives volts for double and raw bins for int.
	/// </summary>
	public class BdfBlock : IBlock
	{
		private readonly BdfChannel _channel;
		private readonly int _block;

		internal BdfBlock(BdfChannel channel, int block) {
			_channel = channel;
			_block = block;
		}

		private BlockInfo Info {
			get {
				BlockInfo info;
				_channel.FileReader.GetBlockInfo(_channel.Group, _channel.Input, _block, out info);
				return info;
			}
		}

		public long BlockLength {
			get { return Info.BlockLength; }
		}

		public TimeBaseSource TimeBaseSource {
			get { return TimeBaseSource.Internal; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public double SampleRateHertz {
			get { return Info.SampleRateHertz; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		/// <summary>
		/// The reader gives no start time, so the measurement's is taken.
		/// </summary>
		public DateTime StartTime {
			get { return _channel.Measurement.StartTime; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public DateTimeOffset StartTimeOffset {
			get { return _channel.Measurement.StartTimeOffset; }
		}

		public double TriggerTimeSeconds {
			get { return Info.TriggerTimeSeconds; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public long TriggerSample {
			get { return Info.TriggerSample; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public long StopTriggerSample {
			// -1 means there is no stop trigger.
			get { return -1; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		public int ReductionFactor {
			get { return 1; }
			set { throw BdfFile.ReadOnlyException(); }
		}

		[Browsable(false)]
		public IChannel Channel {
			get { return _channel; }
		}

		public bool HasRawData {
			get { return true; }
		}

		public string GroupName {
			// A BDF block is no HDF5 group.
			get { return ""; }
		}

		[Browsable(false)]
		public List<BinaryBlock> BlockDefinitions {
			get { return new List<BinaryBlock>(); }
			set { throw BdfFile.ReadOnlyException(); }
		}

		/// <summary>
		/// Orders by trigger time against a boxed double, like <see cref="Block"/>.
		/// </summary>
		public int CompareTo(object obj) {
			double value = (double)obj;
			double triggerTime = TriggerTimeSeconds;
			if (triggerTime < value) {
				return -1;
			}
			if (triggerTime > value) {
				return 1;
			}
			return 0;
		}

		private double[] Volts(long offsetInBlock, int count) {
			return _channel.FileReader.GetData<double>(_channel.Group, _channel.Input, _block, offsetInBlock, count);
		}

		public void GetData(long offsetInBlock, float[] data, int offsetInDataParam, int count) {
			double[] volts = Volts(offsetInBlock, count);
			for (int i = 0; i < volts.Length; i++) {
				data[offsetInDataParam + i] = (float)volts[i];
			}
		}

		public void GetData(long offsetInBlock, double[] data, int offsetInDataParam, int count) {
			double[] volts = Volts(offsetInBlock, count);
			Array.Copy(volts, 0, data, offsetInDataParam, volts.Length);
		}

		public double[] GetData(long offsetInBlock, int count, DataType_File dataType) {
			double[] data = new double[count];
			GetData(offsetInBlock, data, 0, count);
			if (dataType == DataType_File.PhysicalUnit) {
				for (int i = 0; i < data.Length; i++) {
					data[i] = data[i] * _channel.VoltToPhysicalFactor + _channel.VoltToPhysicalConstant;
				}
			}
			return data;
		}

		public void GetRawData(long offsetInBlock, int[] data, int offsetInDataParam, int count) {
			int[] raw = _channel.FileReader.GetData<int>(_channel.Group, _channel.Input, _block, offsetInBlock, count);
			Array.Copy(raw, 0, data, offsetInDataParam, raw.Length);
		}

		public int[] GetRawData(long offsetInBlock, int count) {
			int[] data = new int[count];
			GetRawData(offsetInBlock, data, 0, count);
			return data;
		}

		/// <summary>
		/// Minimum [i, 0] and maximum [i, 1] of minMaxCount runs of divisor samples each.
		/// </summary>
		public void GetMinMaxData(long offsetInBlock, long divisor, double[,] minMax, int offsetInMinMaxParam, int minMaxCount) {
			double[,] envelope = GetMinMaxData(offsetInBlock, divisor, minMaxCount);
			for (int i = 0; i < minMaxCount; i++) {
				minMax[offsetInMinMaxParam + i, 0] = envelope[i, 0];
				minMax[offsetInMinMaxParam + i, 1] = envelope[i, 1];
			}
		}

		public double[,] GetMinMaxData(long offsetInBlock, long divisor, int minMaxCount) {
			return _channel.FileReader.GetEnvelopeData<double>(_channel.Group, _channel.Input, _block, offsetInBlock, divisor * minMaxCount, minMaxCount);
		}

		public void GetMinMaxRawData(long offsetInBlock, long divisor, int[,] minMax, int offsetInMinMaxParam, int minMaxCount) {
			int[,] envelope = GetMinMaxRawData(offsetInBlock, divisor, minMaxCount);
			for (int i = 0; i < minMaxCount; i++) {
				minMax[offsetInMinMaxParam + i, 0] = envelope[i, 0];
				minMax[offsetInMinMaxParam + i, 1] = envelope[i, 1];
			}
		}

		public int[,] GetMinMaxRawData(long offsetInBlock, long divisor, int minMaxCount) {
			return _channel.FileReader.GetEnvelopeData<int>(_channel.Group, _channel.Input, _block, offsetInBlock, divisor * minMaxCount, minMaxCount);
		}

		// A BDF block holds no block definitions.
		public void GetMinMaxData(long offsetInBlock, long divisor, double[,] minMax, int offsetInMinMaxParam, int minMaxCount, int blockNrDefinitions) {
			throw new NotSupportedException();
		}

		public double[,] GetMinMaxData(long offsetInBlock, long divisor, int minMaxCount, int blockNrDefinitions) {
			throw new NotSupportedException();
		}

		public void GetMinMaxRawData(long offsetInBlock, long divisor, int[,] minMax, int offsetInMinMaxParam, int minMaxCount, int blockNrDefinitions) {
			throw new NotSupportedException();
		}

		public int[,] GetMinMaxRawData(long offsetInBlock, long divisor, int minMaxCount, int blockNrDefinitions) {
			throw new NotSupportedException();
		}

		public void SetMetaData(IBlock sourceBlock) {
			throw BdfFile.ReadOnlyException();
		}

		public void AppendData(float[] data, int offset, int count) {
			throw BdfFile.ReadOnlyException();
		}

		public void AppendData(double[] data, int offset, int count) {
			throw BdfFile.ReadOnlyException();
		}

		public void AppendData(double[] data, int offset, int count, bool nextContinuousBlock, int nrOfDefinitionBlocks, BinaryBlock binaryBlock) {
			throw BdfFile.ReadOnlyException();
		}

		public void AppendRawData(int[] data, int offset, int count) {
			throw BdfFile.ReadOnlyException();
		}

		public void AppendRawData(int[] data, int offset, int count, bool nextContinuousBlock, int nrOfDefinitionBlocks, BinaryBlock binaryBlock) {
			throw BdfFile.ReadOnlyException();
		}

		public void AppendDataFromBlock(IBlock sourceBlock, long offsetInSourceBlock, long count) {
			throw BdfFile.ReadOnlyException();
		}

		public void RemoveLastDataset(int nrOfBlocks) {
			throw BdfFile.ReadOnlyException();
		}

		public void ClearData() {
			throw BdfFile.ReadOnlyException();
		}
	}
}
