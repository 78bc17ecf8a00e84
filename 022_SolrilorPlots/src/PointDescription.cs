/*
 * Describes a marker pinned to a sample position of a waveform and turns it into a screen
 * coordinate. PointDescription stores the waveform, a block number, a possibly fractional sample
 * index, the marker size and style, and an optional ScalarPointDescription holding a name and
 * cursor array. GetPosition picks a path by waveform type. For YT waveforms it reads two adjacent
 * samples, converts and interpolates them, then applies the waveform formula and shift offset. For
 * FFT waveforms it maps the index onto a frequency axis. Both paths end in the axes' ToScreen
 * conversions, and failures yield null instead of a point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using Solrilor.MeasurementMetaData;

namespace Solrilor.Plots
{
    /// <summary>
    /// Name plus cursor array attached to a point; it is passed through unchanged, including by
    /// Clone.
    /// </summary>
    public class ScalarPointDescription
    {
        private string _name;
        public string Name
        {
            get { return _name; }
        }

        private Int32[] _cursors;
        public Int32[] Cursors
        {
            get { return _cursors; }
        }

        public ScalarPointDescription(string name, Int32[] cursors)
        {
            _name = name;
            _cursors = cursors;
        }
    }

    public class PointDescription
    {
        private TpcWaveformBase _waveform;
        public TpcWaveformBase Waveform
        {
            get { return _waveform; }
        }

        private Int32 _blockNr;
        public Int32 BlockNr
        {
            get { return _blockNr; }
        }

        /// <summary>
        /// The fractional part places the marker between two samples: YT waveforms interpolate with
        /// it, and FFT waveforms scale it directly.
        /// </summary>
        private Double _sampleIdx;
        public Double SampleIdx
        {
            get { return _sampleIdx; }
        }

        private float _size;
        public float Size
        {
            get { return _size; }
            private set { _size = value; }
        }

        private PointMarker _PointMarker;
        public PointMarker PointMarker
        {
            get { return _PointMarker; }
            private set { _PointMarker = value; }
        }

        private ScalarPointDescription _scalarDesc;
        public ScalarPointDescription ScalarDesc
        {
            get { return _scalarDesc; }
        }

        public PointDescription(TpcWaveformBase wfm, Int32 blockNr, Double sampleIdx,
                                float size, PointMarker type, ScalarPointDescription desc)
        {
            _waveform = wfm;
            _blockNr = blockNr;
            _sampleIdx = sampleIdx;
            _size = size;
            _PointMarker = type;
            _scalarDesc = desc;
        }

        /// <summary>
        /// Rebinds the same marker to another waveform; the ScalarDesc object is shared with the
        /// original rather than copied.
        /// </summary>
        public PointDescription Clone(TpcWaveformBase wfm)
        {
            return new PointDescription(wfm, BlockNr, SampleIdx, Size, PointMarker, ScalarDesc);
        }

        public PointF? GetPosition()
        {
            if (Waveform == null) { return null; }
            // A negative or NaN index cannot address data, so no position exists.
            if (Double.IsNaN(SampleIdx) || SampleIdx < 0) { return null; }

            try
            {
                // The waveform's runtime type chooses the branch, and YT is checked before FFT.
                var yt = Waveform as TpcYTWaveformBase;
                var fft = Waveform as TpcFftWaveformBase;
                if (yt != null)
                {
                    // Amplitude metadata is required on this path, even though only input sources
                    // use it below.
                    AmplitudeMetaData amd = Waveform.DataSource.TryGetAmplitudeMetaData();
                    if (amd == null)
                    {
                        return null;
                    }

                    double s = Double.NaN;
                    double us = Double.NaN;

                    // File sources deliver double values through GetData, while other sources
                    // deliver raw integers through GetRawData, two samples starting at the
                    // truncated index.
                    if (Waveform.DataSource is Solrilor.DataSources.Tpc5FileDataSource)
                    {
                        Double[] d = Waveform.DataSource.GetData(BlockNr, (Int64)SampleIdx, 2);

                        // Interpolation needs two samples, so fewer means no position.
                        if (d == null || d.Length < 2)
                        {
                            return null;
                        }
                        s = d[0];
                        us = d[1];
                    }
                    else
                    {
                        Int32[] a = Waveform.DataSource.GetRawData(BlockNr, (Int64)SampleIdx, 2);

                        if (a == null || a.Length < 2)
                        {
                            return null;
                        }

                        s = a[0];
                        us = a[1];
                    }
                    var tmd = yt.DataSource.GetTimeMetaData(BlockNr);

                    Double seconds;
                    Double dt;
                    // The time metadata yields an offset for sample zero and a per-sample step dt.
                    yt.TimeAxis.GetXAxisScaling(tmd, out seconds, out dt);

                    // Example: SampleIdx 10.25, dt 0.001 and seconds 2 give xValue 2.01025.
                    var xValue = SampleIdx * dt + seconds;
                    var yValue0 = s;
                    var yValue1 = us;

                    // Input sources hold raw bins, so each is masked with AnalogMask and mapped
                    // linearly to physical units before interpolation; values from other sources
                    // are used as read.
                    if (Waveform.DataSource is Solrilor.DataSources.TpcInputDataSource)
                    {
                        yValue0 = ((Int32)s & amd.AnalogMask) * amd.BinToPhysicalFactor + amd.BinToPhysicalConstant;
                        yValue1 = ((Int32)us & amd.AnalogMask) * amd.BinToPhysicalFactor + amd.BinToPhysicalConstant;
                    }

                    //calculate position of ist pointmarker
                    var remainder = SampleIdx - Math.Floor(SampleIdx);

                    /* since we'are not sure if the "SampleIndex" was generated from a gradient
                     * or a not translated YTWaveform(ex. externAVG)
                     * we have to correct Y again
                     */
                    var yValue = yValue0 + (yValue1 - yValue0) * remainder;
                    // The two samples are blended by the fractional index; for example, remainder
                    // 0.25 between 1.0 and 3.0 gives 1.5. A formula, if set, is applied to that
                    // result, and only its first output is kept.
                    if (!string.IsNullOrEmpty(Waveform.Formula))
                    {
                        Double[] fres = TpcWaveformBase.ExternDisplayElements.ScaleValues(
                                             Waveform.ParsedFormula,
                                             new Double[] { yValue });
                        if (fres != null && fres.Length >= 1)
                        {
                            yValue = fres[0];
                        }
                    }

                    // correct for any possible shifting of visable channel
                    yValue += yt.ShiftOffset;

                    // Both values stay in axis units until here, after the formula and
                    // ShiftOffset; the axes then convert them to screen coordinates.
                    var x = Waveform.XAxis.ToScreen(xValue);
                    var y = Waveform.YAxis.ToScreen(yValue);

                    return new PointF((float)x, (float)y);
                }
                else if (fft != null)
                {
                    // The FFT path always reads block 0, so BlockNr is not used here.
                    TimeMetaData tmd = fft.DataSource.TryGetTimeMetaData(0);
                    if (tmd == null)
                    {
                        return null;
                    }

                    Double[] d = fft.DataSource.LastLinkedDataSource.GetData(0, (Int64)SampleIdx, 1);

                    // Maps index 0 to 0 Hz and the last index to half the sample rate; for
                    // example, 1000 Hz with block length 501 puts index 100 at 100 Hz.
                    var xValue = SampleIdx * (tmd.SampleRateHertz / 2) / (fft.DataSource.LastLinkedDataSource.BlockLength(0) - 1);
                    // There is no interpolation here: the value at the truncated index is used,
                    // and a null or empty result throws into the catch below.
                    var yValue = d[0];

                    var x = Waveform.XAxis.ToScreen(xValue);
                    var y = Waveform.YAxis.ToScreen(yValue);

                    return new PointF((float)x, (float)y);
                }

                // A waveform of neither type has no position.
                return null;
            }
            catch (Exception)
            {
                // Any exception from data access or scaling yields no point instead of propagating
                // to the caller.
                return null;
            }
        }
    }
}
