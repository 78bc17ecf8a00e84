using System;
using System.Linq;
using BdFileAPI;

namespace Solrilor.Bdf
{
    /// <summary>
    /// Represents a rectangle block of data within a cluster and belonging to a specific channel
    /// </summary>
    public class BdBlock
    {

        /// <summary>
        /// All reads and writes of this block go through this writer; the block holds no sample
        /// data itself.
        /// </summary>
        private FileWriter _writer;
        private long _countSamplesWritten;
        /// <summary>
        /// Stays -1 only until the constructor stores the streamer handle returned for this block.
        /// </summary>
        private int _inputStreamer = -1;
        private bool _blockFinished;
        /// <summary>
        /// Setting TriggerTimeSeconds stores only this field, and the getter never returns it; the
        /// value reaches the file only through FinishBlock.
        /// </summary>
        private double _triggerTimeSeconds;

        /// <summary>
        /// The channel owning this block
        /// </summary>
        public BdChannel Channel { get; }

        /// <summary>
        /// The block index within the channel
        /// </summary>
        public int BlockNumber { get; }

        /// <summary>
        /// The sample number in this block where the trigger occurred
        /// </summary>
        public long TriggerSample
        {
            get
            {
                BlockInfo bi;
                // The reader is queried with Channel.Cluster.ClusterNumber, the same index that
                // writes use.
                _writer.Reader.GetBlockInfo(Channel.Cluster.ClusterNumber, Channel.InputIndex, BlockNumber, out bi);
                return bi.TriggerSample;
            }
        }

        /// <summary>
        /// The exact time in seconds in this block where the trigger occurred
        /// the time is seconds since block start, which is a clusters start
        /// </summary>
        public double TriggerTimeSeconds
        {
            get
            {
                BlockInfo bi;
                _writer.Reader.GetBlockInfo(Channel.Cluster.ClusterNumber, Channel.InputIndex, BlockNumber, out bi);
                return bi.TriggerTimeSeconds;
            }
            set { _triggerTimeSeconds = value; }
        }

        /// <summary>
        /// The sample rate derived from the clusters sample rate and the timebase divisor
        /// </summary>
        public double SampleRateHertz
        {
            get
            {
                BlockInfo bi;
                _writer.Reader.GetBlockInfo(Channel.Cluster.ClusterNumber, Channel.InputIndex, BlockNumber, out bi);
                return bi.SampleRateHertz;
            }
        }

        /// <summary>
        /// Gets the total samples this block contains
        /// </summary>
        public long BlockLength
        {
            get
            {
                BlockInfo bi;
                _writer.Reader.GetBlockInfo(Channel.Cluster.ClusterNumber, Channel.InputIndex, BlockNumber, out bi);
                return bi.BlockLength;
            }
        }

        /// <summary>
        /// Creates a new data block and assigns it to the given channel
        /// </summary>
        /// <param name="writer">The file writer instance to use when accessing data in the file</param>
        /// <param name="channel">The channel that owns this block</param>
        /// <param name="blockNr">The block number used for identifying the block itself</param>
        public BdBlock(FileWriter writer, BdChannel channel, int blockNr)
        {
            BlockNumber = blockNr;
            _writer = writer;
            Channel = channel;

            // The streamer is opened as soon as the block exists, so creating a block already
            // registers it with the file writer before any data arrives.
            _inputStreamer = _writer.InitInputStreamer(Channel.BoardIndex, Channel.InputIndex, blockNr, channel.Cluster.ClusterNumber);
        }

        /// <summary>
        /// Appends data to this block
        /// Important: The data stream of all channel blocks within a time frame need all to have the same length
        /// </summary>
        /// <param name="data">The data to store in double representing volts</param>
        /// <param name="finishBlock">Set to inform this block that no more data will be following and is done.</param>
        public void AppendData(double[] data, bool finishBlock = false)
        {
            var channel = Channel;

            // get required info
            var analogMask = (double)channel.AnalogMask;
            var range = channel.Range;
            var offsetPercent = channel.Offset;
            // The offset is a percentage of the range with its sign reversed, e.g. a range of 10
            // and an offset of 20 give -2.
            var offset = -range * (offsetPercent / 100.0);

            // ReSharper disable once PossibleLossOfFraction
            var factor = (int)(range / channel.BinToVoltFactor);

            // ReSharper disable once PossibleLossOfFraction
            var a = (int)((channel.BinToVoltConstant - offset) / -channel.BinToVoltFactor);

            // factor is an int, but range is a double, so this is floating-point division.
            var scaleFactor = factor / range;
            // The offset term is subtracted so that it cancels the offset contained in a,
            // whatever the sign of the offset.
            var b = -(scaleFactor * offset) + a;

            var index = 0;
            var intData = new short[data.Length];
            foreach (var voltDoubleValue in data)
            {
                // The result is cast to short after rounding, so values outside the short range
                // wrap rather than being clamped.
                intData[index] = (short)Math.Round(scaleFactor * voltDoubleValue + b);
                index++;
            }

            // An empty array still reaches the short overload, which writes zero samples and can
            // still finish the block.
            AppendData(intData, finishBlock);
        }

        /// <summary>
        /// Appends data to this block
        /// Important: The data stream of all channel blocks within a time frame need all to have the same length
        /// </summary>
        /// <param name="data">The data to store in int representations of the original adc binary value.</param>
        /// <param name="finishBlock">Set to inform this block that no more data will be following and is done.</param>
        public void AppendData(short[] data, bool finishBlock = false)
        {
            // This throws while any cluster of the writer is still missing its attributes, even
            // when this block's own cluster has written them.
            if (!Channel.Cluster.Writer.AllAttributesWritten)
                throw new ArgumentException("All attributes have to be written before appending any data");

            _writer.WriteData(_inputStreamer, data, data.Length, Channel.Cluster.ClusterNumber);
            // The running total is what FinishBlock records as the block length.
            _countSamplesWritten += data.Length;
            // Finishing here writes the end-of-record info using the trigger time set so far.
            if (finishBlock) FinishBlock();
        }

        /// <summary>
        /// Reads the data from a given block and scales it to volts
        /// </summary>
        /// <param name="offset">The sample offset within the block to start reading from</param>
        /// <param name="count">The number of samples to read</param>
        /// <returns></returns>
        public double[] GetData(long offset, int count)
        {
            var fr = _writer.Reader;

            return fr.GetData<double>(Channel.Cluster.ClusterNumber, Channel.InputIndex, BlockNumber, offset, count);
        }

        /// <summary>
        /// Reads the data from a given block and scales it to volts
        /// </summary>
        /// <param name="offset">The sample offset within the block to start reading from</param>
        /// <param name="numberOfSamples">Length of the envelope to retrieve</param>
        /// <param name="numberOfMinMaxPairs">Number of pairs minimum and maximum value per subrange</param>
        /// <returns></returns>
        public double[,] GetEnvelopeData(long offset, long numberOfSamples, int numberOfMinMaxPairs)
        {
            var fr = _writer.Reader;

            // The raw min/max pairs are read as ints and converted below with the channel's
            // bin-to-volt values.
            var data = fr.GetEnvelopeData<int>(Channel.Cluster.ClusterNumber, Channel.InputIndex, BlockNumber, offset, numberOfSamples, numberOfMinMaxPairs);
            var rows = data.GetLength(0);
            var mask = Channel.AnalogMask;
            var factor = Channel.BinToVoltFactor;
            var constant = Channel.BinToVoltConstant;

            var result = new double[rows, 2];
            for (var i = 0; i < rows; i++)
            {
                // The analog mask is applied before scaling, which strips the bits outside the
                // mask, e.g. marker bits, from each value.
                result[i, 0] = (data[i, 0] & mask) * factor + constant;
                result[i, 1] = (data[i, 1] & mask) * factor + constant;
            }

            return result;
        }

        /// <summary>
        /// Reads the data from a given block and returns it unprocessed
        /// </summary>
        /// <param name="offset">The sample offset within the block to start reading from</param>
        /// <param name="count">The number of samples to read</param>
        /// <returns></returns>
        public int[] GetRawData(long offset, int count)
        {
            var fr = _writer.Reader;

            var data = fr.GetData<int>(Channel.Cluster.ClusterNumber, Channel.InputIndex, BlockNumber, offset, count);

            return data;
        }

        /// <summary>
        /// Reads the data from a given block and returns it unprocessed
        /// </summary>
        /// <param name="offset">The sample offset within the block to start reading from</param>
        /// <param name="numberOfSamples">Length of the envelope to retrieve</param>
        /// <param name="numberOfMinMaxPairs">Number of pairs minimum and maximum value per subrange</param>
        /// <returns></returns>
        public int[,] GetEnvelopeRawData(long offset, long numberOfSamples, int numberOfMinMaxPairs)
        {
            var fr = _writer.Reader;

            return fr.GetEnvelopeData<int>(Channel.Cluster.ClusterNumber, Channel.InputIndex, BlockNumber, offset, numberOfSamples, numberOfMinMaxPairs);
        }

        /// <summary>
        /// Finishes this block.
        /// after a block has been finished no more data can be written in this block.
        /// </summary>
        /// <param name="writeEORInfo">Writes the block information</param>
        public void FinishBlock(bool writeEORInfo = true)
        {
            // Repeated calls do nothing, so Dispose can finish blocks that were already finished.
            if (_blockFinished) return;

            // The flag is set before the early return below, so an ECR dual block 0 also counts as
            // finished.
            _blockFinished = true;

            var clusterModeIsECR = Channel.Cluster.Mode == BdOperationMode.ECRMultiDual ||
                                   Channel.Cluster.Mode == BdOperationMode.ECRSingleDual;
            // In both ECR dual modes block 0 never gets end-of-record info, whatever writeEORInfo
            // says.
            if (BlockNumber == 0 & clusterModeIsECR)
            {
                return;
            }

            if (writeEORInfo)
            {
                // Seconds are scaled by 10^12 and then truncated to a long, e.g. 0.5 s becomes
                // 500000000000.
                var trigger = (long)(_triggerTimeSeconds * 1000000000000);
                _writer.WriteEORInfo(BlockNumber, trigger, _countSamplesWritten, Channel.BoardIndex, Channel.InputIndex, Channel.Cluster.ClusterNumber);
            }
        }
    }
}
