/*
 * Holds one FFT result as amplitude and phase arrays plus a frequency, and works out the bin
 * spacing and a per-bin frequency axis from the amplitude length and that frequency. The frequency
 * axis is built on its first read and then cached. The arithmetic operators apply element-wise
 * math to the amplitudes through Signal and return new instances. Those instances take their phase
 * and frequency from the left operand, or from the waveform when the scalar is on the left. Only
 * the waveform-with-waveform forms and the scalar-on-left subtraction and division rescan the
 * result for its peak index.
 */
using System;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Utils.Collections;

namespace Solrilor.SignalProcessing.Waveform
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets callers in another application domain work with an
    /// instance through a proxy instead of a serialized copy.
    /// </summary>
    public class WaveformFFT : MarshalByRefObject
    {
        private readonly VirtualArray<double> _amplitude;
        private readonly VirtualArray<double> _phase;
        /// <summary>
        /// This field is not readonly because Frequencies fills it on its first read, and it stays
        /// null until then.
        /// </summary>
        private VirtualArray<double> _frequencies;

        private double _frequency;
        private MetaDataContainer _metaData;

        private string _yUnit;

        public WaveformFFT(VirtualArray<double> amplitude, int indexOfMaxAmplitude, VirtualArray<double> phase,
            double frequency)
        {
            _amplitude = amplitude;
            IndexOfMaxAmplitude = indexOfMaxAmplitude;
            _phase = phase;
            _frequency = frequency;
        }

        /// <summary>
        /// Chains to the four-argument constructor. AmplitudeScaling and IsDBScaled are get-only
        /// and only this constructor sets them, so every other construction path leaves them at
        /// their defaults, with IsDBScaled false.
        /// </summary>
        public WaveformFFT(VirtualArray<double> amplitude, int indexOfMaxAmplitude, VirtualArray<double> phase,
            double frequency, AmplitudeScaling scaling, bool isDBScaled)
            : this(amplitude, indexOfMaxAmplitude, phase, frequency)
        {
            _amplitude = amplitude;
            IndexOfMaxAmplitude = indexOfMaxAmplitude;
            _phase = phase;
            _frequency = frequency;


            AmplitudeScaling = scaling;
            IsDBScaled = isDBScaled;
        }

        /// <summary>
        /// Leaves AmplitudeScaling and IsDBScaled at their defaults. YUnit can also be assigned
        /// later through its setter.
        /// </summary>
        public WaveformFFT(VirtualArray<double> amplitude, int indexOfMaxAmplitude, VirtualArray<double> phase,
            double frequency,
            string yUnit)
            : this(amplitude, indexOfMaxAmplitude, phase, frequency)
        {
            _yUnit = yUnit;
        }

        public VirtualArray<double> Amplitude => _amplitude;

        public int IndexOfMaxAmplitude { get; private set; }

        public VirtualArray<double> Phase => _phase;

        public string YUnit
        {
            get { return _yUnit; }
            set { _yUnit = value; }
        }

        public AmplitudeScaling AmplitudeScaling { get; }

        public bool IsDBScaled { get; }

        public double Frequency => _frequency;

        public double FrequencyStep
        {
            get
            {
                // Without amplitudes there is no length to divide by, so the step is reported as
                // zero.
                if (Amplitude == null)
                    return 0;
                // The transform length is taken as (bins - 1) * 2. For example, 513 bins give
                // 1024, and a Frequency of 48000 then gives a step of 46.875.
                var fftLength = (int) (Amplitude.Length - 1)*2;
                return Frequency/fftLength;
            }
        }

        public VirtualArray<double> Frequencies
        {
            get
            {
                // The axis is built on the first read and cached in _frequencies, so later reads
                // return the same instance.
                if (_frequencies == null)
                {
                    if (Amplitude != null)
                    {
                        var frequenciesArr = new double[Amplitude.Length];
                        double freqStep = FrequencyStep;
                        for (var i = 0; i < frequenciesArr.Length; i++)
                        {
                            // Bin i sits at i times the step. With 513 bins and a step of 46.875,
                            // the last entry is 512 * 46.875 = 24000, which is half of Frequency.
                            frequenciesArr[i] = i*freqStep;
                        }
                        _frequencies = new VirtualArray<double>(frequenciesArr);
                    }
                    else
                    {
                        // A null amplitude yields an empty axis, and that empty axis is cached
                        // too.
                        _frequencies = new VirtualArray<double>(new double[0]);
                    }
                }
                return _frequencies;
            }
        }

        /// <summary>
        /// Exposed as dynamic so callers can reach container members without a static type. The
        /// private setter casts back to MetaDataContainer, and only Copy uses it.
        /// </summary>
        public dynamic MetaData
        {
            get { return _metaData; }
            private set { _metaData = (MetaDataContainer) value; }
        }

        public bool HasData
        {
            // Both arrays must be present and non-empty, so an instance with amplitudes but no
            // phase reports no data.
            get { return _amplitude != null && _amplitude.Length > 0 && _phase != null && _phase.Length > 0; }
        }

        public WaveformFFT Copy()
        {
            // The copy shares the same amplitude and phase arrays. It keeps YUnit, metadata,
            // AmplitudeScaling and IsDBScaled.
            var waveformFFT = new WaveformFFT(Amplitude, IndexOfMaxAmplitude, Phase, Frequency, AmplitudeScaling, IsDBScaled);
            // YUnit and MetaData are assigned after construction because the six-argument
            // constructor takes no parameters for them.
            waveformFFT.YUnit = YUnit;
            waveformFFT.MetaData = MetaData;
            return waveformFFT;
        }

        /// <summary>
        ///     Performs element-wise operations on the waveforms.
        /// </summary>
        public static WaveformFFT operator +(double a, WaveformFFT b)
        {
            // The scalar-on-left forms of +, * and /, and waveform minus scalar, keep the input's
            // IndexOfMaxAmplitude instead of rescanning the result. Every operator builds its
            // result with the four-argument constructor, so YUnit, MetaData, AmplitudeScaling and
            // IsDBScaled are not carried over.
            return new WaveformFFT(Signal.Add(a, b.Amplitude), b.IndexOfMaxAmplitude, b.Phase, b.Frequency);
        }

        public static WaveformFFT operator +(WaveformFFT a, double b)
        {
            return new WaveformFFT(Signal.Add(a.Amplitude, b), a.IndexOfMaxAmplitude, a.Phase, a.Frequency);
        }

        public static WaveformFFT operator +(WaveformFFT a, WaveformFFT b)
        {
            var resultAmplitude = Signal.Add(a.Amplitude, b.Amplitude);
            // Adding two spectra can move the peak, so it is found again by scanning the sum, and
            // the long index is narrowed to int. Phase and frequency come from a alone.
            long maxIndex = Scalar.GetMinMaxAndSumInfo(resultAmplitude).IndexOfMax;

            var resultWaveformFFT = new WaveformFFT(resultAmplitude, (int)maxIndex, a.Phase, a.Frequency);

            return resultWaveformFFT;
        }

        public static WaveformFFT operator -(double a, WaveformFFT b)
        {
            // Subtracting from a scalar reverses the ordering of the amplitudes, so the old peak
            // index no longer applies and is recomputed.
            var resultAmplitude = Signal.Subtract(a, b.Amplitude);
            long maxIndex = Scalar.GetMinMaxAndSumInfo(resultAmplitude).IndexOfMax;
            return new WaveformFFT(resultAmplitude, (int)maxIndex, b.Phase, b.Frequency);
        }

        public static WaveformFFT operator -(WaveformFFT a, double b)
        {
            return new WaveformFFT(Signal.Subtract(a.Amplitude, b), a.IndexOfMaxAmplitude, a.Phase, a.Frequency);
        }

        public static WaveformFFT operator -(WaveformFFT a, WaveformFFT b)
        {
            // As with addition, the peak is rescanned from the difference, and the phase of b is
            // dropped.
            var resultAmplitude = Signal.Subtract(a.Amplitude, b.Amplitude);
            long maxIndex = Scalar.GetMinMaxAndSumInfo(resultAmplitude).IndexOfMax;

            var resultWaveformFFT = new WaveformFFT(resultAmplitude, (int)maxIndex, a.Phase, a.Frequency);

            return resultWaveformFFT;
        }

        public static WaveformFFT operator *(double a, WaveformFFT b)
        {
            return new WaveformFFT(Signal.Multiply(a, b.Amplitude), b.IndexOfMaxAmplitude, b.Phase, b.Frequency);
        }

        public static WaveformFFT operator *(WaveformFFT a, double b)
        {
            return new WaveformFFT(Signal.Multiply(a.Amplitude, b), a.IndexOfMaxAmplitude, a.Phase, a.Frequency);
        }

        public static WaveformFFT operator *(WaveformFFT a, WaveformFFT b)
        {
            // The element-wise product can peak at a different bin than either input, so the index
            // is rescanned.
            var resultAmplitude = Signal.Multiply(a.Amplitude, b.Amplitude);
            long maxIndex = Scalar.GetMinMaxAndSumInfo(resultAmplitude).IndexOfMax;

            var resultWaveformFFT = new WaveformFFT(resultAmplitude, (int) maxIndex, a.Phase, a.Frequency);

            return resultWaveformFFT;
        }

        public static WaveformFFT operator /(double a, WaveformFFT b)
        {
            // Dividing a scalar by the amplitudes inverts their ordering, so the peak index
            // is recomputed from the result.
            var resultAmplitude = Signal.Divide(a, b.Amplitude);
            long maxIndex = Scalar.GetMinMaxAndSumInfo(resultAmplitude).IndexOfMax;
            return new WaveformFFT(resultAmplitude, (int)maxIndex, b.Phase, b.Frequency);
        }

        public static WaveformFFT operator /(WaveformFFT a, double b)
        {
            // Keeps the peak index of a as it is, without rescanning the quotient.
            return new WaveformFFT(Signal.Divide(a.Amplitude, b), a.IndexOfMaxAmplitude, a.Phase, a.Frequency);
        }

        public static WaveformFFT operator /(WaveformFFT a, WaveformFFT b)
        {
            // Element-wise quotient. The peak is rescanned, and the phase and frequency of b are
            // ignored.
            var resultAmplitude = Signal.Divide(a.Amplitude, b.Amplitude);
            long maxIndex = Scalar.GetMinMaxAndSumInfo(resultAmplitude).IndexOfMax;

            var resultWaveformFFT = new WaveformFFT(resultAmplitude, (int) maxIndex, a.Phase, a.Frequency);

            return resultWaveformFFT;
        }
    }
}
