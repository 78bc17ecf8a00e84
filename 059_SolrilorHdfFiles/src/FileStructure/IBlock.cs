/*
 * A block is one run of samples in a channel, holding its timing and trigger settings and its
 * sample data. Samples go in and out as converted floating-point values (float or double) or as
 * raw integers. Min/max reads take a divisor and write into a two-dimensional array. Appends take
 * data from arrays or from another block. Each block points back to its Channel, and its GroupName
 * is the key that IChannel.RemoveBlock and RemoveBlocks use.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.HdfFiles.FileStructure
{
    public interface IBlock : IComparable
    {
        long BlockLength { get; }

        TimeBaseSource TimeBaseSource { get; set; }

        double SampleRateHertz { get; set; }

        DateTime StartTime { get; set; }

        /// <summary>
        /// Read-only, unlike StartTime, which can be set.
        /// </summary>
        DateTimeOffset StartTimeOffset { get; }

        double TriggerTimeSeconds { get; set; }

        long TriggerSample { get; set; }

        long StopTriggerSample { get; set; }

        int ReductionFactor { get; set; }

        IChannel Channel { get; }

        /// <summary>
        /// Tells whether the raw integer methods (GetRawData, GetMinMaxRawData, AppendRawData) are
        /// relevant for this block.
        /// </summary>
        bool HasRawData { get; }

        string GroupName { get; }

        List<BinaryBlock> BlockDefinitions { get; set; }

        /// <summary>
        /// Copies the settings of sourceBlock, not its samples; AppendDataFromBlock copies samples.
        /// </summary>
        void SetMetaData(IBlock sourceBlock);

        /// <summary>
        /// Fills the caller's array starting at offsetInDataParam with count values read from
        /// offsetInBlock onward.
        /// </summary>
        void GetData(long offsetInBlock, float[] data, int offsetInDataParam, int count);

        void GetData(long offsetInBlock, double[] data, int offsetInDataParam, int count);

        /// <summary>
        /// Returns a new array, and dataType chooses the unit of the values: Volt or PhysicalUnit.
        /// </summary>
        double[] GetData(long offsetInBlock, int count, DataType_File dataType);

        void GetMinMaxData(long offsetInBlock, long divisor, double[,] minMax, int offsetInMinMaxParam, int minMaxCount);

        void GetMinMaxData(long offsetInBlock, long divisor, double[,] minMax, int offsetInMinMaxParam, int minMaxCount, int blockNrDefinitions);

        double[,] GetMinMaxData(long offsetInBlock, long divisor, int minMaxCount);

        double[,] GetMinMaxData(long offsetInBlock, long divisor, int minMaxCount, int blockNrDefinitions);

        void AppendData(float[] data, int offset, int count);

        void AppendData(double[] data, int offset, int count);

        /// <summary>
        /// Unlike the short overloads, this one also takes a continuation flag, a count of
        /// definition blocks and a BinaryBlock, the type held in BlockDefinitions.
        /// </summary>
        void AppendData(double[] data, int offset, int count, bool nextContinuousBlock, int nrOfDefinitionBlocks, BinaryBlock binaryBlock);

        void GetRawData(long offsetInBlock, int[] data, int offsetInDataParam, int count);

        int[] GetRawData(long offsetInBlock, int count);

        void GetMinMaxRawData(long offsetInBlock, long divisor, int[,] minMax, int offsetInMinMaxParam, int minMaxCount);

        void GetMinMaxRawData(long offsetInBlock, long divisor, int[,] minMax, int offsetInMinMaxParam, int minMaxCount, int blockNrDefinitions);

        int[,] GetMinMaxRawData(long offsetInBlock, long divisor, int minMaxCount);

        int[,] GetMinMaxRawData(long offsetInBlock, long divisor, int minMaxCount, int blockNrDefinitions);

        void AppendRawData(int[] data, int offset, int count);

        void AppendRawData(int[] data, int offset, int count, bool nextContinuousBlock, int nrOfDefinitionBlocks, BinaryBlock binaryBlock);

        void AppendDataFromBlock(IBlock sourceBlock, long offsetInSourceBlock, long count);

        void RemoveLastDataset(int nrOfBlocks);

        /// <summary>
        /// Drops the samples written so far; the next append starts the block again at sample 0.
        /// </summary>
        void ClearData();
    }

    public enum DataType_File
    {
        /// <summary>
        /// Volt is 0, so it is the value a DataType_File field holds when nothing is assigned.
        /// </summary>
        Volt = 0,

        PhysicalUnit = 1,

        /// <summary>
        /// The measured values in the unit of the measured quantity, as PhysicalUnit.
        /// </summary>
        MetrologicalData = PhysicalUnit,
    }
}
