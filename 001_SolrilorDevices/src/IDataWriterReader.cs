/*
 * Stores and reads measured blocks, each addressed by board index, input index and block number.
 * Initialize takes a device and the measurement settings, and Finalize takes the device. Data goes
 * in as doubles or raw ints, together with the sample rate, trigger time and trigger sample. It
 * comes back as a sample range from an offset or as min/max envelope data, and implementations are
 * disposable.
 */
using System;

namespace Solrilor.Devices
{
    public interface IDataWriterReader : IDisposable
    {
        void Initialize(Device device, MeasurementSettings settings);

        void Finalize(Device device);

        long GetBlockLength(int boardIndex, int inputIndex, int blockNr);

        int GetNrOfBlocks(int boardIndex, int inputIndex);

        TimeMetaData GetTimeMetaData(int boardIndex, int inputIndex, int blockIndex);

        void WriteData(int boardIndex, int inputIndex, int blockNr, double sampleRate, double triggerTime, long triggerSample, double[] data);

        void WriteRawData(int boardIndex, int inputIndex, int blockNr, double sampleRate, double triggerTime, long triggerSample, int[] data);

        double[] GetData(int boardIndex, int inputIndex, int blockNr, long offset, int count);

        EnvelopeData GetEnvelopeData(int boardIndex, int inputIndex, int blockNr, long offset, long numberOfSamples, int numberOfMinMaxPairs);

        int[] GetRawData(int boardIndex, int inputIndex, int blockNr, long offset, int count);

        EnvelopeRawData GetEnvelopeRawData(int boardIndex, int inputIndex, int blockNr, long offset, long numberOfSamples, int numberOfMinMaxPairs);

        /// <summary>
        /// Takes the same timing values as the write methods plus a stop trigger sample, but no
        /// sample data.
        /// </summary>
        void ConfigureBlock(int boardIndex, int inputIndex, int blockNr, double sampleRate, double triggerTime, long triggerSample, long stopTriggerSample);
    }
}
