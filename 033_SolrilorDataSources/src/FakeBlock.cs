/*
 * Stands in for a data block that has no samples, carrying only a start time and a trigger time
 * given at construction. Every data read, append and min/max method throws
 * NotImplementedException, as do CompareTo and several properties. The remaining properties return
 * fixed values that do not depend on the constructor arguments. Code holding an IBlock can use
 * this object only through StartTime, TriggerTimeSeconds and the fixed property values.
 */
using System;
using System.Collections.Generic;
using Solrilor.HdfFiles.FileStructure;

namespace Solrilor.DataSources {
    /// <summary>
    /// A fake block that always returns some default values.
    /// </summary>
    public class FakeBlock : IBlock, IComparable {
        /// <summary>
        /// The two arguments are the object's only state; they back the StartTime and
        /// TriggerTimeSeconds auto-properties and can be changed later through their setters.
        /// </summary>
        public FakeBlock(double triggerTimeSeconds, DateTime startTime) {
            this.TriggerTimeSeconds = triggerTimeSeconds;
            this.StartTime = startTime;
        }

        #region Not implemented

        /// <summary>
        /// Every method in this region throws on any call, whatever the arguments, so a caller has
        /// to tell a FakeBlock apart before asking it for data.
        /// </summary>
        public void AppendData(float[] data, int offset, int count) {
            throw new NotImplementedException();
        }

        public void AppendData(double[] data, int offset, int count) {
            throw new NotImplementedException();
        }

        public void AppendData(double[] data, int offset, int count, bool nextContinuousBlock, int nrOfDefinitionBlocks, BinaryBlock binaryBlock) {
            throw new NotImplementedException();
        }

        public void AppendDataFromBlock(IBlock sourceBlock, long offsetInSourceBlock, long count) {
            throw new NotImplementedException();
        }

        public void AppendRawData(int[] data, int offset, int count) {
            throw new NotImplementedException();
        }

        public void AppendRawData(int[] data, int offset, int count, bool nextContinuousBlock, int nrOfDefinitionBlocks, BinaryBlock binaryBlock) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The class declares IComparable but this comparison throws, so sorting a collection that
        /// holds FakeBlock instances with the default comparer fails as soon as one of them is
        /// compared.
        /// </summary>
        public int CompareTo(object obj) {
            throw new NotImplementedException();
        }

        public void GetData(long offsetInBlock, float[] data, int offsetInDataParam, int count) {
            throw new NotImplementedException();
        }

        public void GetData(long offsetInBlock, double[] data, int offsetInDataParam, int count) {
            throw new NotImplementedException();
        }

        public double[] GetData(long offsetInBlock, int count, DataType_File dataType) {
            throw new NotImplementedException();
        }

        public void GetMinMaxData(long offsetInBlock, long divisor, double[,] minMax, int offsetInMinMaxParam, int minMaxCount) {
            throw new NotImplementedException();
        }

        public void GetMinMaxData(long offsetInBlock, long divisor, double[,] minMax, int offsetInMinMaxParam, int minMaxCount, int blockNrDefinitions) {
            throw new NotImplementedException();
        }

        public double[,] GetMinMaxData(long offsetInBlock, long divisor, int minMaxCount) {
            throw new NotImplementedException();
        }

        public double[,] GetMinMaxData(long offsetInBlock, long divisor, int minMaxCount, int blockNrDefinitions) {
            throw new NotImplementedException();
        }

        public void GetMinMaxRawData(long offsetInBlock, long divisor, int[,] minMax, int offsetInMinMaxParam, int minMaxCount) {
            throw new NotImplementedException();
        }

        public void GetMinMaxRawData(long offsetInBlock, long divisor, int[,] minMax, int offsetInMinMaxParam, int minMaxCount, int blockNrDefinitions) {
            throw new NotImplementedException();
        }

        public int[,] GetMinMaxRawData(long offsetInBlock, long divisor, int minMaxCount) {
            throw new NotImplementedException();
        }

        public int[,] GetMinMaxRawData(long offsetInBlock, long divisor, int minMaxCount, int blockNrDefinitions) {
            throw new NotImplementedException();
        }

        public void GetRawData(long offsetInBlock, int[] data, int offsetInDataParam, int count) {
            throw new NotImplementedException();
        }

        public int[] GetRawData(long offsetInBlock, int count) {
            throw new NotImplementedException();
        }

        public void RemoveLastDataset(int nrOfBlocks) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Copying metadata from another block also throws, so a FakeBlock cannot take on the start
        /// time, sample rate or other values of a real block.
        /// </summary>
        public void SetMetaData(IBlock sourceBlock) {
            throw new NotImplementedException();
        }

        public void ClearData() {
            throw new NotImplementedException();
        }

        #endregion

        #region Default Properties

        /// <summary>
        /// A fixed -1 rather than a sample count; arithmetic that uses it as a length produces
        /// negative sizes.
        /// </summary>
        public long BlockLength { get { return -1; } }

        /// <summary>
        /// The getter always reports an internal time base, while the setter throws, so the value
        /// can be read but never changed.
        /// </summary>
        public TimeBaseSource TimeBaseSource { get { return TimeBaseSource.Internal; } set { throw new NotImplementedException(); } }

        /// <summary>
        /// The sample rate, trigger sample and stop trigger sample all report -1, and assigning to
        /// any of them throws.
        /// </summary>
        public double SampleRateHertz { get { return -1; } set { throw new NotImplementedException(); } }

        /// <summary>
        /// Only StartTime and TriggerTimeSeconds can be assigned without an exception.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// The offset is not derived from StartTime; reading it throws even though StartTime is
        /// set.
        /// </summary>
        public DateTimeOffset StartTimeOffset { get { throw new NotImplementedException(); } }

        public double TriggerTimeSeconds { get; set; }

        public long TriggerSample { get { return -1; } set { throw new NotImplementedException(); } }

        public long StopTriggerSample { get { return -1; } set { throw new NotImplementedException(); } }

        /// <summary>
        /// Returns 1 while the other numeric properties return -1; its setter throws like the
        /// others.
        /// </summary>
        public int ReductionFactor { get { return 1; } set { throw new NotImplementedException(); } }

        /// <summary>
        /// Always null, so a caller that follows the block to its channel gets a
        /// NullReferenceException.
        /// </summary>
        public IChannel Channel { get { return null; } }

        /// <summary>
        /// Reading HasRawData, GroupName or BlockDefinitions throws, so these cannot be used to
        /// classify the block.
        /// </summary>
        public bool HasRawData { get { throw new NotImplementedException(); } }

        public string GroupName { get { throw new NotImplementedException(); } }

        public List<BinaryBlock> BlockDefinitions { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }

        #endregion

    }
}
