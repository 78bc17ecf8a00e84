// Stand-in for BdFileAPI.BDFileReader of the TpcServer (not to be had): reads the BDF layout that
// FileWriter writes (see BdfRecord.cs). It indexes the records as they appear, so a reader handed
// out by a FileWriter also sees what is written after it was opened.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BdFileAPI
{
    /// <summary>Reads groups (clusters), their inputs, attributes, blocks and samples from a BDF file.</summary>
    public class BDFileReader
    {
        private class Group
        {
            public DateTime StartTime;
            public int Mode;
            public double SampleRateHertz;
            public int TimebaseDivisor;
            public int TriggerSample;
            public bool AttributesWritten;
            public readonly List<InputInfo> Inputs = new List<InputInfo>();
            public readonly List<List<Block>> Blocks = new List<List<Block>>();
            public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
        }

        private class Block
        {
            public readonly List<KeyValuePair<long, int>> Segments = new List<KeyValuePair<long, int>>();
            public long SamplesWritten;
            public long Length = -1;
            public double TriggerTimeSeconds;
        }

        private FileStream _stream;
        private BinaryReader _reader;
        private long _indexedTo;
        private readonly List<Group> _groups = new List<Group>();
        private readonly Dictionary<long, Block> _streamers = new Dictionary<long, Block>();

        /// <summary>Opens a BDF file for reading; it may still be being written.</summary>
        public void LoadFile(string path)
        {
            CloseFile();
            _stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            _reader = new BinaryReader(_stream, Encoding.UTF8, true);
            var magic = _reader.ReadBytes(BdfFormat.Magic.Length);
            for (int i = 0; i < BdfFormat.Magic.Length; i++)
            {
                if (magic.Length != BdfFormat.Magic.Length || magic[i] != BdfFormat.Magic[i])
                {
                    CloseFile();
                    throw new InvalidDataException(path + " is not a BDF file.");
                }
            }
            _indexedTo = _stream.Position;
            Index();
        }

        /// <summary>Closes the file.</summary>
        public void CloseFile()
        {
            _reader?.Dispose();
            _stream?.Dispose();
            _reader = null;
            _stream = null;
            _groups.Clear();
            _streamers.Clear();
        }

        /// <summary>Number of groups (clusters) in the file.</summary>
        public int GetNumberOfGroups()
        {
            Index();
            return _groups.Count;
        }

        /// <summary>Number of inputs of a group.</summary>
        public int GetNumberOfInputs(int group)
        {
            return GetGroup(group).Inputs.Count;
        }

        /// <summary>Number of blocks of an input.</summary>
        public int GetNumberOfBlocks(int group, int input)
        {
            var g = GetGroup(group);
            return g.Blocks[CheckInput(g, input)].Count;
        }

        /// <summary>Header of an input; info is created when null.</summary>
        public void GetInputInfo(int group, int input, ref InputInfo info)
        {
            var g = GetGroup(group);
            var source = g.Inputs[CheckInput(g, input)];
            if (info == null)
                info = new InputInfo();
            info.BoardIndex = source.BoardIndex;
            info.InputIndex = source.InputIndex;
            info.AnalogMask = source.AnalogMask;
            info.MarkerMask = source.MarkerMask;
            info.Range = source.Range;
            info.Offset = source.Offset;
            info.VoltToPhysicalFactor = source.VoltToPhysicalFactor;
            info.VoltToPhysicalConstant = source.VoltToPhysicalConstant;
            info.BinToVoltFactor = source.BinToVoltFactor;
            info.BinToVoltConstant = source.BinToVoltConstant;
        }

        /// <summary>Value of an input's attribute, null when it was never set.</summary>
        public void GetAttribute(int group, int input, string key, out string value)
        {
            var g = GetGroup(group);
            g.Attributes.TryGetValue(AttributeKey(CheckInput(g, input), key), out value);
        }

        /// <summary>Timing and length of a block; the length counts the samples so far until the block is finished.</summary>
        public void GetBlockInfo(int group, int input, int block, out BlockInfo info)
        {
            var g = GetGroup(group);
            var b = GetBlock(g, input, block);
            info = new BlockInfo
            {
                TriggerSample = g.TriggerSample,
                TriggerTimeSeconds = b.TriggerTimeSeconds,
                SampleRateHertz = g.SampleRateHertz / Math.Max(1, g.TimebaseDivisor),
                BlockLength = b.Length >= 0 ? b.Length : b.SamplesWritten,
            };
        }

        /// <summary>
        /// Reads count samples from offset on: raw bins for int, volts for double. Fewer come back
        /// when the block ends first.
        /// </summary>
        public T[] GetData<T>(int group, int input, int block, long offset, int count)
        {
            var g = GetGroup(group);
            var info = g.Inputs[CheckInput(g, input)];
            var raw = ReadRaw(GetBlock(g, input, block), offset, count);
            var result = new T[raw.Length];
            for (int i = 0; i < raw.Length; i++)
                result[i] = Convert<T>(raw[i], info);
            return result;
        }

        /// <summary>
        /// Splits numberOfSamples samples from offset on into numberOfMinMaxPairs equal ranges and
        /// gives the minimum [i, 0] and maximum [i, 1] of each, as raw bins for int or volts for double.
        /// </summary>
        public T[,] GetEnvelopeData<T>(int group, int input, int block, long offset, long numberOfSamples, int numberOfMinMaxPairs)
        {
            var g = GetGroup(group);
            var info = g.Inputs[CheckInput(g, input)];
            var b = GetBlock(g, input, block);
            var result = new T[numberOfMinMaxPairs, 2];
            for (int i = 0; i < numberOfMinMaxPairs; i++)
            {
                long start = offset + numberOfSamples * i / numberOfMinMaxPairs;
                long end = Math.Max(start + 1, offset + numberOfSamples * (i + 1) / numberOfMinMaxPairs);
                var raw = ReadRaw(b, start, (int)(end - start));
                if (raw.Length == 0)
                    continue;
                int min = int.MaxValue, max = int.MinValue;
                foreach (var r in raw)
                {
                    int value = typeof(T) == typeof(int) ? r : r & info.AnalogMask;
                    min = Math.Min(min, value);
                    max = Math.Max(max, value);
                }
                result[i, 0] = Convert<T>(min, info);
                result[i, 1] = Convert<T>(max, info);
            }
            return result;
        }

        private static T Convert<T>(int raw, InputInfo info)
        {
            if (typeof(T) == typeof(int))
                return (T)(object)raw;
            if (typeof(T) == typeof(double))
                return (T)(object)((raw & info.AnalogMask) * info.BinToVoltFactor + info.BinToVoltConstant);
            if (typeof(T) == typeof(float))
                return (T)(object)(float)((raw & info.AnalogMask) * info.BinToVoltFactor + info.BinToVoltConstant);
            throw new NotSupportedException("BDF data is read as int, float or double.");
        }

        private int[] ReadRaw(Block block, long offset, int count)
        {
            var available = Math.Max(0, Math.Min(count, block.SamplesWritten - offset));
            var result = new int[available];
            int done = 0;
            long segmentStart = 0;
            foreach (var segment in block.Segments)
            {
                if (done == available)
                    break;
                long first = Math.Max(offset + done, segmentStart);
                if (first < segmentStart + segment.Value)
                {
                    int n = (int)Math.Min(available - done, segmentStart + segment.Value - first);
                    _stream.Position = segment.Key + (first - segmentStart) * 2;
                    var bytes = _reader.ReadBytes(n * 2);
                    for (int i = 0; i < n; i++)
                        result[done + i] = BitConverter.ToUInt16(bytes, i * 2);
                    done += n;
                }
                segmentStart += segment.Value;
            }
            return result;
        }

        private Group GetGroup(int group)
        {
            Index();
            if (group < 0 || group >= _groups.Count)
                throw new ArgumentOutOfRangeException(nameof(group), "The file has no group " + group + ".");
            return _groups[group];
        }

        private static int CheckInput(Group g, int input)
        {
            if (input < 0 || input >= g.Inputs.Count)
                throw new ArgumentOutOfRangeException(nameof(input), "The group has no input " + input + ".");
            return input;
        }

        private static Block GetBlock(Group g, int input, int block)
        {
            var blocks = g.Blocks[CheckInput(g, input)];
            if (block < 0 || block >= blocks.Count)
                throw new ArgumentOutOfRangeException(nameof(block), "The input has no block " + block + ".");
            return blocks[block];
        }

        internal static string AttributeKey(int input, string key)
        {
            return input + "\n" + key;
        }

        internal static void SetBinToVolt(InputInfo info)
        {
            // The range is ± around the offset (a percentage of the range); the bins of the analog
            // mask span it from its lowest to its highest value.
            int bits = 0;
            while (bits < 31 && (info.AnalogMask >> bits) != 0)
                bits++;
            double bins = Math.Pow(2, bits);
            info.BinToVoltFactor = 2 * info.Range / bins;
            info.BinToVoltConstant = -info.Range - info.Range * info.Offset / 100.0;
        }

        /// <summary>Reads the records that were completed since the last call.</summary>
        private void Index()
        {
            if (_stream == null)
                throw new InvalidOperationException("No BDF file is loaded.");
            while (_stream.Length - _indexedTo >= 5)
            {
                _stream.Position = _indexedTo;
                var type = (BdfRecord)_reader.ReadByte();
                int length = _reader.ReadInt32();
                long payload = _stream.Position;
                if (_stream.Length - payload < length)
                    break;
                ReadRecord(type, payload);
                _indexedTo = payload + length;
            }
        }

        private void ReadRecord(BdfRecord type, long payload)
        {
            var r = _reader;
            int cluster = r.ReadInt32();
            if (type == BdfRecord.Cluster)
            {
                while (_groups.Count <= cluster)
                    _groups.Add(new Group());
                var g = _groups[cluster];
                g.StartTime = new DateTime(r.ReadInt64());
                g.Mode = r.ReadInt32();
                g.SampleRateHertz = r.ReadDouble();
                g.TimebaseDivisor = r.ReadInt32();
                g.TriggerSample = r.ReadInt32();
                return;
            }
            var group = _groups[cluster];
            switch (type)
            {
                case BdfRecord.InputHeader:
                    var info = new InputInfo
                    {
                        BoardIndex = r.ReadInt32(),
                        InputIndex = r.ReadInt32(),
                        AnalogMask = r.ReadInt32(),
                        MarkerMask = r.ReadInt32(),
                        Range = r.ReadDouble(),
                        Offset = r.ReadDouble(),
                        VoltToPhysicalFactor = r.ReadDouble(),
                        VoltToPhysicalConstant = r.ReadDouble(),
                    };
                    SetBinToVolt(info);
                    group.Inputs.Add(info);
                    group.Blocks.Add(new List<Block>());
                    break;
                case BdfRecord.Attribute:
                    int input = r.ReadInt32();
                    string key = r.ReadString();
                    group.Attributes[AttributeKey(input, key)] = r.ReadString();
                    break;
                case BdfRecord.Streamer:
                    int streamer = r.ReadInt32();
                    int streamerInput = r.ReadInt32();
                    int blockNumber = r.ReadInt32();
                    var blocks = group.Blocks[streamerInput];
                    while (blocks.Count <= blockNumber)
                        blocks.Add(new Block());
                    _streamers[StreamerKey(cluster, streamer)] = blocks[blockNumber];
                    break;
                case BdfRecord.Data:
                    var block = _streamers[StreamerKey(cluster, r.ReadInt32())];
                    int count = r.ReadInt32();
                    block.Segments.Add(new KeyValuePair<long, int>(_stream.Position, count));
                    block.SamplesWritten += count;
                    break;
                case BdfRecord.EndOfRecord:
                    int eorBlock = r.ReadInt32();
                    long triggerPicoseconds = r.ReadInt64();
                    long length = r.ReadInt64();
                    var finished = group.Blocks[r.ReadInt32()][eorBlock];
                    finished.TriggerTimeSeconds = triggerPicoseconds / 1e12;
                    finished.Length = length;
                    break;
                case BdfRecord.AttributesWritten:
                    group.AttributesWritten = true;
                    break;
            }
        }

        private static long StreamerKey(int cluster, int streamer)
        {
            return ((long)cluster << 32) | (uint)streamer;
        }
    }
}
