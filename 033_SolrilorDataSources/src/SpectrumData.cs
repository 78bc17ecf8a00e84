using System;
using System.Collections.Generic;
using Solrilor.Graph.Drawing;

namespace Solrilor.DataSources
{
    /// <summary>
    /// The spectra an FFT source calculated: one amplitude and one phase curve per request (the
    /// x values are frequencies), the octave or third-octave band levels when asked for, and the
    /// value range of each.
    /// </summary>
    public class SpectrumData
    {
        public SpectrumData()
            : this(new List<AbstractTimeData>(), double.NaN, double.NaN, new List<AbstractTimeData>(), double.NaN, double.NaN)
        {
        }

        public SpectrumData(List<AbstractTimeData> amplitude, double minAmplitude, double maxAmplitude, List<AbstractTimeData> phase, double minPhase, double maxPhase)
        {
            Amplitude = amplitude;
            MinAmplitude = minAmplitude;
            MaxAmplitude = maxAmplitude;
            Phase = phase;
            MinPhase = minPhase;
            MaxPhase = maxPhase;
            Terz = new List<AbstractTimeData>();
            MinTerz = double.NaN;
            MaxTerz = double.NaN;
        }

        public List<AbstractTimeData> Amplitude { get; private set; }

        public double MinAmplitude { get; private set; }

        public double MaxAmplitude { get; private set; }

        public List<AbstractTimeData> Phase { get; private set; }

        public double MinPhase { get; private set; }

        public double MaxPhase { get; private set; }

        /// <summary>
        /// Octave or third-octave band levels, two points (lower and upper band edge) per band.
        /// </summary>
        public List<AbstractTimeData> Terz { get; private set; }

        public double MinTerz { get; private set; }

        public double MaxTerz { get; private set; }

        public bool IsMinMaxAmplitudeValid
        {
            get { return !double.IsNaN(MinAmplitude) && !double.IsNaN(MaxAmplitude); }
        }

        internal void SetTerz(List<AbstractTimeData> terz)
        {
            Terz = terz;
            GetRange(terz, out double min, out double max);
            MinTerz = min;
            MaxTerz = max;
        }

        /// <summary>
        /// Smallest and largest finite value of the curves; NaN when there is none.
        /// </summary>
        internal static void GetRange(List<AbstractTimeData> curves, out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;
            foreach (TimeData curve in curves)
            {
                foreach (double v in curve.YData)
                {
                    if (double.IsNaN(v) || double.IsInfinity(v))
                    {
                        continue;
                    }
                    if (double.IsNaN(min) || v < min)
                    {
                        min = v;
                    }
                    if (double.IsNaN(max) || v > max)
                    {
                        max = v;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tag of a spectrum curve: where it comes from and its frequency step.
    /// </summary>
    public class FFTInfo
    {
        public FFTInfo(int blockNr, bool isDualBlock)
        {
            BlockNr = blockNr;
            IsDualBlock = isDualBlock;
        }

        public int BlockNr { get; private set; }

        public bool IsDualBlock { get; private set; }

        public string Name { get; set; }

        public string PhysUnit { get; set; }

        public DateTime StartDate { get; set; }

        public double FrequenceStep { get; set; }
    }
}
