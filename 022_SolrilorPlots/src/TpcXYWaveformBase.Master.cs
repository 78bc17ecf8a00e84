using System;
using Solrilor.DataSources;
using Solrilor.MeasurementMetaData;

namespace Solrilor.Plots
{
    /// <summary>
    /// Conversions between the time of the master display and the samples of a block of one of
    /// the two sources of the XY waveform, on the master's time axis.
    /// </summary>
    public abstract partial class TpcXYWaveformBase
    {
        /// <summary>
        /// The fractional sample of the block at the given time; NaN without metadata.
        /// </summary>
        public double GetSampleFromMaster(WaveformDataSource dataSource, int blockNr, double time)
        {
            double t0, dt;
            TimeMetaData tmd = dataSource == null ? null : dataSource.TryGetTimeMetaData(blockNr);
            if (tmd == null || !GetXAxisScaling(tmd, out t0, out dt) || dt == 0)
                return double.NaN;
            return (time - t0) / dt;
        }

        /// <summary>
        /// The time of a (fractional) sample of the block; NaN without metadata.
        /// </summary>
        public double GetTimeFromMaster(WaveformDataSource dataSource, int blockNr, double sample)
        {
            double t0, dt;
            TimeMetaData tmd = dataSource == null ? null : dataSource.TryGetTimeMetaData(blockNr);
            if (tmd == null || !GetXAxisScaling(tmd, out t0, out dt))
                return double.NaN;
            return t0 + sample * dt;
        }

        /// <summary>
        /// The samples of the block from t1 to t2, limited to the block; both -1 when the window
        /// lies outside the block.
        /// </summary>
        public void GetSamplesFromMaster(WaveformDataSource dataSource, int blockNr, double t1, double t2, out double sampleFrom, out double sampleTo)
        {
            sampleFrom = -1;
            sampleTo = -1;
            TimeMetaData tmd = dataSource == null ? null : dataSource.TryGetTimeMetaData(blockNr);
            if (tmd == null || tmd.BlockLength == 0)
                return;
            double s1 = GetSampleFromMaster(dataSource, blockNr, Math.Min(t1, t2));
            double s2 = GetSampleFromMaster(dataSource, blockNr, Math.Max(t1, t2));
            if (double.IsNaN(s1) || double.IsNaN(s2) || s2 < 0 || s1 > tmd.BlockLength - 1)
                return;
            sampleFrom = Math.Max(0, s1);
            sampleTo = Math.Min(tmd.BlockLength - 1, s2);
        }

        /// <summary>
        /// True when the time lies within the samples of the block.
        /// </summary>
        public bool IsTimeWithinRangeFromMaster(WaveformDataSource dataSource, int blockNr, double time)
        {
            TimeMetaData tmd = dataSource == null ? null : dataSource.TryGetTimeMetaData(blockNr);
            double sample = GetSampleFromMaster(dataSource, blockNr, time);
            return tmd != null && sample >= 0 && sample <= tmd.BlockLength - 1;
        }
    }
}
