/*
 * Presents one sub-block of a larger stored block as a read-only IBlock. Sample reads are shifted
 * by the first entry of the BinaryBlock's StartSamples and forwarded to the wrapped block. Min/max
 * reads pass the offset unchanged and add this block's number. Metadata comes straight from the
 * BinaryBlock, and fixed values stand in for time base, stop trigger and reduction factor. Every
 * setter, append, clear and metadata-copy member throws NotSupportedException, so instances only
 * serve reads.
 */
using Solrilor.Utils.Extensions;
using HDF5;
using System;
using System.Collections.Generic;

namespace Solrilor.HdfFiles.FileStructure
{
    public class Blk5Block : IBlock, IComparable
    {
        /// <summary>
        /// Descriptor holding start samples, length, trigger and rate; the metadata getters read it
        /// on each call, so changes made to this object elsewhere show up here.
        /// </summary>
        private BinaryBlock _xmlBlock;
        /// <summary>
        /// Index handed to the wrapped block on every min/max call; the sample reads do not use it.
        /// </summary>
        private int _blockNr;
        /// <summary>
        /// Underlying block that holds the samples; all reads and HasRawData go to it.
        /// </summary>
        private IBlock _block;

        public Blk5Block(IChannel channel, IBlock block, int blockNr, BinaryBlock xmlBlock)
        {
            _xmlBlock = xmlBlock;
            Channel = channel;
            _blockNr = blockNr;
            _block = block;
        }

        #region IBlock Members

        public List<ulong> StartSamples
        {
            get { return _xmlBlock.StartSamples; }
        }

        public long BlockLength
        {
            // Cast from the stored unsigned length to the signed length the interface expects.
            get { return (long)_xmlBlock.BlockLength; }
        }

        public TimeBaseSource TimeBaseSource
        {
            // Time base, rate, start time, trigger values and reduction factor are read-only here:
            // each setter throws NotSupportedException.
            get { return TimeBaseSource.Internal; }
            set { throw new NotSupportedException(); }
        }

        public double SampleRateHertz
        {
            get { return _xmlBlock.SampleRateHertz; }
            set { throw new NotSupportedException(); }
        }

        public DateTime StartTime
        {
            get { return _xmlBlock.StartTime; }
            set { throw new NotSupportedException(); }
        }

        public DateTimeOffset StartTimeOffset
        {
            // Only the DateTime start time is available; asking for the offset form throws.
            get { throw new NotSupportedException(); }
        }

        public double TriggerTimeSeconds
        {
            get { return _xmlBlock.TriggerTimeSeconds; }
            set { throw new NotSupportedException();  }
        }

        public long TriggerSample
        {
            get { return _xmlBlock.TriggerSample; }
            set { throw new NotSupportedException(); }
        }

        public long StopTriggerSample
        {
            get { return -1; }
            set { throw new NotSupportedException(); }
        }

        public int ReductionFactor
        {
            get { return 1; }
            set { throw new NotSupportedException(); }
        }

        public IChannel Channel
        {
            get;
            private set;
        }

        public bool HasRawData
        {
            get { return _block.HasRawData; }
        }

        public string GroupName
        {
            get { return ""; }
        }

        public List<BinaryBlock> BlockDefinitions
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public void AppendData(float[] data, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public void AppendData(double[] data, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public void AppendData(double[] data, int offset, int count, bool nextContinuousBlock, int nrOfDefinitionBlocks, BinaryBlock binaryBlock)
        {
            throw new NotSupportedException();
        }

        public void AppendDataFromBlock(IBlock sourceBlock, long offsetInSourceBlock, long count)
        {
            throw new NotSupportedException();
        }

        public void AppendRawData(int[] data, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public void AppendRawData(int[] data, int offset, int count, bool nextContinuousBlock, int nrOfDefinitionBlocks, BinaryBlock binaryBlock)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Orders against a trigger time in seconds passed as a boxed double, not against another
        /// block; an argument of any other type makes the unboxing cast throw InvalidCastException.
        /// Example: a trigger time of 0.5 compared with 0.25 returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var val = (Double)obj;
            if (TriggerTimeSeconds < val)
            {
                return -1;
            }
            if (TriggerTimeSeconds > val)
            {
                return 1;
            }            
            return 0; 
        }

        public void GetData(long offsetInBlock, float[] data, int offsetInDataParam, int count)
        {
            // Translates the block-relative offset to a position in the wrapped block: with
            // StartSamples[0] = 1000 and offsetInBlock = 20 the read starts at sample 1020. An
            // empty StartSamples list makes the index throw ArgumentOutOfRangeException.
            long startsample = (long)StartSamples[0];
            _block.GetData(startsample + offsetInBlock, data, offsetInDataParam, count);
        }

        public void GetData(long offsetInBlock, double[] data, int offsetInDataParam, int count)
        {
            long startsample = (long)StartSamples[0];
            _block.GetData(startsample + offsetInBlock, data, offsetInDataParam, count);
        }

        public double[] GetData(long offsetInBlock, int count, DataType_File dataType)
        {
            long startsample = (long)StartSamples[0];
            // Same start-sample shift as the array overloads; the requested data type is passed
            // through unchanged.
            return _block.GetData(startsample + offsetInBlock, count, dataType);            
        }

        public void GetMinMaxData(long offsetInBlock, long divisor, double[,] minMax, int offsetInMinMaxParam, int minMaxCount)
        {
            // Unlike the sample reads, the offset is not shifted by the start sample; the wrapped
            // block receives it as given, together with _blockNr.
            _block.GetMinMaxData(offsetInBlock, divisor, minMax, offsetInMinMaxParam, minMaxCount, _blockNr);
        }

        public double[,] GetMinMaxData(long offsetInBlock, long divisor, int minMaxCount)
        {
            return _block.GetMinMaxData(offsetInBlock, divisor, minMaxCount, _blockNr);
        }

        public void GetMinMaxData(long offsetInBlock, long divisor, double[,] minMax, int offsetInMinMaxParam, int minMaxCount, int blockNrDefinitions)
        {
            // The overloads that take an explicit definition block number are not supported on
            // this wrapper.
            throw new NotSupportedException();
        }

        public double[,] GetMinMaxData(long offsetInBlock, long divisor, int minMaxCount, int blockNrDefinitions)
        {
            throw new NotSupportedException();
        }

        public void GetMinMaxRawData(long offsetInBlock, long divisor, int[,] minMax, int offsetInMinMaxParam, int minMaxCount)
        {
            _block.GetMinMaxRawData(offsetInBlock, divisor, minMax, offsetInMinMaxParam, minMaxCount, _blockNr);
        }

        public int[,] GetMinMaxRawData(long offsetInBlock, long divisor, int minMaxCount)
        {
            return _block.GetMinMaxRawData(offsetInBlock, divisor, minMaxCount, _blockNr);
        }

        public void GetMinMaxRawData(long offsetInBlock, long divisor, int[,] minMax, int offsetInMinMaxParam, int minMaxCount, int blockNrDefinitions)
        {
            throw new NotSupportedException();
        }

        public int[,] GetMinMaxRawData(long offsetInBlock, long divisor, int minMaxCount, int blockNrDefinitions)
        {
            throw new NotSupportedException();
        }

        public void GetRawData(long offsetInBlock, int[] data, int offsetInDataParam, int count)
        {            
            // Raw reads use the same StartSamples[0] shift as the scaled reads.
            long startsample = (long)StartSamples[0];
            _block.GetRawData(startsample + offsetInBlock, data, offsetInDataParam, count);
        }

        public int[] GetRawData(long offsetInBlock, int count)
        {
            long startsample = (long)StartSamples[0];
            return _block.GetRawData(startsample + offsetInBlock, count);
        }

        public void RemoveLastDataset(int nrOfBlocks)
        {
            // Removing, clearing and copying metadata all throw, so the wrapper never changes
            // stored data.
            throw new NotSupportedException();
        }

        public void ClearData()
        {
            throw new NotSupportedException();
        }

        public void SetMetaData(IBlock sourceBlock)
        {
            throw new NotSupportedException();
        }
        #endregion IBlock Members
    }

}
