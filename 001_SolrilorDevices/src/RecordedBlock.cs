/*
 * Ties one block number and its time metadata to an Input, and reads that block's samples from the
 * data reader of the device that owns the input. Each read method goes through
 * Input.Board.Device.DataReader. It passes the board index, input index and block number together
 * with the caller's range.
 */
using Solrilor.HdfFiles;
using System;
using System.Linq;

namespace Solrilor.Devices
{
    public class RecordedBlock
    {
        public RecordedBlock(Input input, int blockNr, TimeMetaData timeMetaData)
        {
            this.Input = input;
            this.BlockNr = blockNr;
            this.TimeMetaData = timeMetaData;
        }

        public Input Input { get; }
        public int BlockNr { get; }
        public TimeMetaData TimeMetaData { get; }

        /// <summary>
        /// Reads BlockLength from the metadata object held here, so it follows any later change to
        /// that object.
        /// </summary>
        public long Length
        {
            get { return this.TimeMetaData.BlockLength; }
        }

        public double[] GetData(long offset, int count)
        {
            return this.Input.Board.Device.DataReader.GetData(this.Input.Board.Index, this.Input.Index, this.BlockNr, offset, count);
        }

        /// <summary>
        /// The sample count and the number of min/max pairs are passed through unchanged.
        /// </summary>
        public EnvelopeData GetEnvelopeData(long offset, long numberOfSamples, int numberOfMinMaxPairs)
        {
            return this.Input.Board.Device.DataReader.GetEnvelopeData(this.Input.Board.Index, this.Input.Index, this.BlockNr, offset, numberOfSamples, numberOfMinMaxPairs);
        }

        public int[] GetRawData(long offset, int count)
        {
            return this.Input.Board.Device.DataReader.GetRawData(this.Input.Board.Index, this.Input.Index, this.BlockNr, offset, count);
        }

        public EnvelopeRawData GetEnvelopeRawData(long offset, long numberOfSamples, int numberOfMinMaxPairs)
        {
            return this.Input.Board.Device.DataReader.GetEnvelopeRawData(this.Input.Board.Index, this.Input.Index, this.BlockNr, offset, numberOfSamples, numberOfMinMaxPairs);
        }
    }
}
