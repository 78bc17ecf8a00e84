using System;
using System.Collections.Generic;
using Solrilor.FileExport.Ifc;
using Solrilor.MeasurementMetaData;
using Solrilor.Utils;

namespace Solrilor.FileExport.UserInterface
{
    /// <summary>
    /// The samples startSample..endSample of one block of a channel's source, data-reduced.
    /// GetNextData/GetNextDataRaw hand the reduced samples out in order; once all were handed
    /// out, the next call starts again at the first sample (an exporter may read a block twice,
    /// e.g. for its range first).
    /// </summary>
    public class Block : IBlock
    {
        private const int ChunkSize = 1024 * 256;

        private readonly Channel _channel;
        private readonly int _blockNr;
        private readonly long _startSample;
        private readonly long _blockLength;
        private readonly DataReductionInfo _reductionInfo;
        private readonly TimeMetaData _tMetaData;
        private readonly long _reducedBlockLength;
        private readonly long _reducedTriggerSample;
        private readonly double _effectiveFactor;

        private DataReductionEngine _engine;
        private long _readSamples;
        private long _handedOut;
        private readonly List<double> _pendingData = new List<double>();
        private readonly List<int> _pendingRaw = new List<int>();

        public Block(Channel channel, int blockNr, long startSample, long endSample, DataReductionInfo reductionInfo, TimeMetaData tMetaData)
        {
            _channel = channel;
            _blockNr = blockNr;
            _startSample = startSample;
            _blockLength = endSample - startSample + 1;
            _reductionInfo = reductionInfo;
            _tMetaData = tMetaData;

            var engine = CreateEngine(-1, 0);
            _effectiveFactor = engine.EffectiveFactor;
            long usable = Math.Max(0, _blockLength - engine.IgnoreSamples);
            if (_effectiveFactor == 1)
            {
                _reducedBlockLength = _blockLength;
                _reducedTriggerSample = engine.NewTrigSample;
            }
            else if (reductionInfo.Type == DataReductionType.Skip)
            {
                _reducedBlockLength = (usable + reductionInfo.Factor - 1) / reductionInfo.Factor;
                _reducedTriggerSample = engine.NewTrigSample;
            }
            else
            {
                // Average gives one value per factor samples, MinMax two.
                int perGroup = reductionInfo.Type == DataReductionType.MinMax ? 2 : 1;
                _reducedBlockLength = usable / reductionInfo.Factor * perGroup;
                _reducedTriggerSample = engine.NewTrigSample * perGroup;
            }
        }

        public int BlockNr
        {
            get { return _blockNr; }
        }

        public long BlockLength
        {
            get { return _blockLength; }
        }

        public long ReducedBlockLength
        {
            get { return _reducedBlockLength; }
        }

        public double ReducedSampleRateHertz
        {
            get { return _tMetaData.SampleRateHertz / _effectiveFactor; }
        }

        public long ReducedTriggerSample
        {
            get { return _reducedTriggerSample; }
        }

        public DateTime StartTime
        {
            get { return _tMetaData.StartTime; }
        }

        public double TriggerTimeSeconds
        {
            get { return _tMetaData.TriggerTimeSeconds; }
        }

        public bool HasRawData
        {
            get { return _channel.HasRawData; }
        }

        public double[] GetNextData(int count)
        {
            Fill(count, false);
            return Take(_pendingData, count);
        }

        public int[] GetNextDataRaw(int count)
        {
            Fill(count, true);
            return Take(_pendingRaw, count);
        }

        private DataReductionEngine CreateEngine(int analogMask, int markerMask)
        {
            return new DataReductionEngine(_reductionInfo.Type, _reductionInfo.Factor, _tMetaData.TriggerSample, _startSample, analogMask, markerMask);
        }

        /// <summary>
        /// Reads and reduces source samples until count reduced ones are pending or the block
        /// ends; a block read to its end starts over.
        /// </summary>
        private void Fill(int count, bool raw)
        {
            if (_engine == null || _handedOut >= _reducedBlockLength)
            {
                _engine = raw ? CreateEngine(_channel.AnalogMask, _channel.MarkerMask) : CreateEngine(-1, 0);
                _readSamples = 0;
                _handedOut = 0;
                _pendingData.Clear();
                _pendingRaw.Clear();
            }
            var src = _channel.Src;
            while ((raw ? _pendingRaw.Count : _pendingData.Count) < count && _readSamples < _blockLength)
            {
                long n = Math.Min(ChunkSize, _blockLength - _readSamples);
                long start = _startSample + _readSamples;
                if (raw)
                {
                    var data = src.GetRawData(_blockNr, start, n) ?? new int[0];
                    _pendingRaw.AddRange(_engine.Reduce(data));
                }
                else
                {
                    var data = src.GetData(_blockNr, start, n) ?? new double[0];
                    _pendingData.AddRange(_engine.Reduce(data));
                }
                _readSamples += n;
            }
        }

        private T[] Take<T>(List<T> pending, int count)
        {
            int n = (int)Math.Min(Math.Min(count, pending.Count), _reducedBlockLength - _handedOut);
            var result = pending.GetRange(0, n).ToArray();
            pending.RemoveRange(0, n);
            _handedOut += n;
            return result;
        }
    }
}
