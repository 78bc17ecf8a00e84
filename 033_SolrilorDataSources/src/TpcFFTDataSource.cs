using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Solrilor.FFT;
using Solrilor.Graph.Drawing;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.MeasurementMetaData;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.DataSources
{
    /// <summary>
    /// Spectrum of the source it is linked to (a recorder input, a file channel, or the averaged
    /// data it listens to), or a spectrum held in memory. Each request (with a RequestFFTInfo as
    /// UserData) gives one amplitude and one phase curve in CurrentCalculatedSpectrum; block 0 of
    /// this source is the amplitude and block 1 the phase of the first of them, as a spectrum file
    /// stores them. A linked source answers time meta data and block lookups for the time data it
    /// transforms. A spectrum file (or FFT channel) linked to it is passed on, only scaled.
    /// </summary>
    public class TpcFFTDataSource : WaveformDataSource
    {
        private const int FirstOctave = -10;
        private const int FirstTerz = -30;
        // Fft.Default (063), which every spectrum is calculated with, keeps its chirp table in
        // the instance: calculations on pool threads take turns.
        private static readonly object FftLock = new object();

        private readonly int _deviceAddress = -1;
        private readonly char _boardAddress = 'A';
        private readonly int _inputAddress = -1;
        private readonly SynchronizationContext _syncContext;
        private readonly List<DataRequest> _requests = new List<DataRequest>();
        private string _name;
        private AmplitudeMetaData _amplitudeMetaData;
        private TimeMetaData _timeMetaData;
        private SpectrumData _staticSpectrum;
        private SpectrumData _spectrum = new SpectrumData();
        private FFTAmplitudeScaling _amplitudeScaling = FFTAmplitudeScaling.Peak;
        private TransAsFFTAxisMode _fftYAxisMode = TransAsFFTAxisMode.Lin;

        #region Constructors
        public TpcFFTDataSource(SynchronizationContext context)
            : this(context, true)
        {
        }

        public TpcFFTDataSource(SynchronizationContext context, bool addToManager)
            : base(CalculationType.FFT, addToManager)
        {
            _syncContext = context;
        }

        /// <summary>
        /// The FFT of a recorder input; the input source is linked to it by the caller.
        /// </summary>
        public TpcFFTDataSource(int deviceAddress, char boardAddress, int inputAddress, SynchronizationContext context)
            : this(context)
        {
            _deviceAddress = deviceAddress;
            _boardAddress = boardAddress;
            _inputAddress = inputAddress;
        }

        public TpcFFTDataSource(string name, SpectrumData spectrum, AmplitudeMetaData amplitudeMetaData, TimeMetaData timeMetaData)
            : this(name, spectrum, amplitudeMetaData, timeMetaData, true)
        {
        }

        /// <summary>
        /// A spectrum held in memory (peak amplitudes); the time meta data gives its length and
        /// the sample rate of the time data it came from.
        /// </summary>
        public TpcFFTDataSource(string name, SpectrumData spectrum, AmplitudeMetaData amplitudeMetaData, TimeMetaData timeMetaData, bool addToManager)
            : base(CalculationType.FFT, addToManager)
        {
            _name = name;
            SetStaticFFTSource(spectrum, amplitudeMetaData, timeMetaData);
        }
        #endregion

        #region Properties
        public int DeviceAddress
        {
            get { return _deviceAddress; }
        }

        public char BoardAddress
        {
            get { return _boardAddress; }
        }

        public int InputAddress
        {
            get { return _inputAddress; }
        }

        /// <summary>
        /// The spectra of the last requests, replaced as a whole by each calculation.
        /// </summary>
        public SpectrumData CurrentCalculatedSpectrum
        {
            get { return _spectrum; }
        }

        /// <summary>
        /// Scale of the amplitudes last calculated.
        /// </summary>
        public FFTAmplitudeScaling AmplitudeScaling
        {
            get { return _amplitudeScaling; }
        }

        /// <summary>
        /// Y axis mode (linear, dB ...) of the amplitudes last calculated.
        /// </summary>
        public TransAsFFTAxisMode FFTYAxisMode
        {
            get { return _fftYAxisMode; }
        }

        /// <summary>
        /// Adds octave band levels (SpectrumData.Terz) to each calculated spectrum.
        /// </summary>
        public bool DoOctaveAnalysis { get; set; }

        /// <summary>
        /// Adds third-octave band levels (SpectrumData.Terz) to each calculated spectrum.
        /// </summary>
        public bool DoTerzAnalysis { get; set; }

        /// <summary>
        /// Calculate on the thread that delivered the data, so the spectrum is ready when the
        /// linked source's SetRequests returns; otherwise on a pool thread.
        /// </summary>
        public bool CalculateImmediately { get; set; }

        private bool IsMemorySource
        {
            get { return LinkedDataSource == null; }
        }

        /// <summary>
        /// The linked source holds a spectrum already (a .tps5 file or an FFT channel).
        /// </summary>
        private bool IsStoredSpectrum
        {
            get
            {
                Tpc5FileDataSource file = LinkedDataSource as Tpc5FileDataSource;
                return file != null && (IsFFTSource(file.MathType) || IsTps5File(file.FilePath));
            }
        }

        public override bool IsValid
        {
            get
            {
                if (disposed)
                {
                    return false;
                }
                return IsMemorySource ? _spectrum.Amplitude.Count > 0 : LinkedDataSource.IsValid;
            }
        }

        public override string Name
        {
            get { return IsMemorySource ? _name : LinkedDataSource.Name; }
        }

        public override string Name_BI
        {
            get { return IsMemorySource ? _name : LinkedDataSource.Name_BI; }
        }

        public override string DeviceName
        {
            get { return IsMemorySource ? "" : LinkedDataSource.DeviceName; }
        }

        public override int NrOfBlocks
        {
            get
            {
                if (IsMemorySource)
                {
                    return _spectrum.Amplitude.Count > 0 ? 1 : 0;
                }
                return LinkedDataSource.NrOfBlocks;
            }
        }

        public override long TotalBlockLength
        {
            get { return IsMemorySource ? BlockLength(0) : LinkedDataSource.TotalBlockLength; }
        }

        public override ReadOnlyCollection<DataRequest> Requests
        {
            get { return new ReadOnlyCollection<DataRequest>(_requests); }
        }

        public override string UniqueDataSourceID
        {
            get
            {
                if (uniqueDataSourceID == null)
                {
                    uniqueDataSourceID = Guid.NewGuid().ToString();
                }
                return uniqueDataSourceID;
            }
            set { uniqueDataSourceID = value; }
        }

        public override bool SingletonDataSource
        {
            get { return false; }
        }
        #endregion

        public static bool IsTps5File(string filePath)
        {
            return !string.IsNullOrEmpty(filePath) && Tpc5FileManager.IsTps5File(filePath);
        }

        /// <summary>
        /// Replaces the spectrum of a memory source and tells the displays.
        /// </summary>
        public void SetStaticFFTSource(SpectrumData spectrum, AmplitudeMetaData amplitudeMetaData, TimeMetaData timeMetaData)
        {
            _staticSpectrum = spectrum ?? new SpectrumData();
            _amplitudeMetaData = amplitudeMetaData;
            _timeMetaData = timeMetaData;
            _amplitudeScaling = FFTAmplitudeScaling.Peak;
            _fftYAxisMode = TransAsFFTAxisMode.Lin;
            _spectrum = _staticSpectrum;
            RaiseDataChangedEvent();
        }

        /// <summary>
        /// Tells the displays at once that the scaling changed.
        /// </summary>
        public void RaiseImmediatelyChangeEvent()
        {
            RaiseDataChangedEvent();
        }

        public override WaveformDataSource Clone()
        {
            if (IsMemorySource)
            {
                return new TpcFFTDataSource(_name, _staticSpectrum, _amplitudeMetaData, _timeMetaData);
            }
            WaveformDataSource source = LinkedDataSource.Clone();
            TpcFFTDataSource fft = new TpcFFTDataSource(_deviceAddress, _boardAddress, _inputAddress, _syncContext);
            if (source != null)
            {
                source.SetLinkedDataDrain(fft);
            }
            return fft;
        }

        #region Meta data
        public override AmplitudeMetaData TryGetAmplitudeMetaData()
        {
            return IsMemorySource ? _amplitudeMetaData : LinkedDataSource.TryGetAmplitudeMetaData();
        }

        public override AmplitudeMetaData GetAmplitudeMetaData()
        {
            return IsMemorySource ? _amplitudeMetaData : LinkedDataSource.GetAmplitudeMetaData();
        }

        public override TimeMetaData TryGetTimeMetaData(int blockNr)
        {
            return IsMemorySource ? _timeMetaData : LinkedDataSource.TryGetTimeMetaData(blockNr);
        }

        public override TimeMetaData GetTimeMetaData(int blockNr)
        {
            return IsMemorySource ? _timeMetaData : LinkedDataSource.GetTimeMetaData(blockNr);
        }

        public override void GetBlockIndexes(TimeAxisType type, double tRelStart, double tRelEnd, out int blockStart, out int blockEnd)
        {
            if (!IsMemorySource)
            {
                LinkedDataSource.GetBlockIndexes(type, tRelStart, tRelEnd, out blockStart, out blockEnd);
                return;
            }
            blockStart = NrOfBlocks > 0 ? 0 : -1;
            blockEnd = NrOfBlocks - 1;
        }

        public override void GetBlockIndexes(DateTime start, DateTime end, out int blockStart, out int blockEnd)
        {
            if (!IsMemorySource)
            {
                LinkedDataSource.GetBlockIndexes(start, end, out blockStart, out blockEnd);
                return;
            }
            blockStart = NrOfBlocks > 0 ? 0 : -1;
            blockEnd = NrOfBlocks - 1;
        }
        #endregion

        #region Data
        public override bool HasRawData()
        {
            return false;
        }

        public override int[] GetRawData(int blockNumber, long start, long length)
        {
            return null;
        }

        public override TpcRawDataVirtualArray GetRawDataArray(int blockNumber)
        {
            return null;
        }

        /// <summary>
        /// Block 0: amplitude, block 1: phase of the first spectrum; -1 when there is none.
        /// </summary>
        public override long BlockLength(int BlockNr)
        {
            double[] curve = GetCurve(BlockNr);
            return curve == null ? -1 : curve.Length;
        }

        public override double[] GetData(int blockNumber, long start, long length)
        {
            double[] curve = GetCurve(blockNumber);
            return curve == null ? null : Utils.ArrayHelper.Slice(curve, start, length);
        }

        public override TpcDataVirtualArray GetDataArray(int blockNumber, DataType dataType)
        {
            double[] curve = GetCurve(blockNumber);
            if (curve == null)
            {
                return null;
            }
            return new TpcDataVirtualArray(new TpcFFTVirtualArrayBackingStore(_deviceAddress, _boardAddress, _inputAddress, curve));
        }

        /// <summary>
        /// A linked source that was never asked for its spectrum gets it calculated here from
        /// the whole of its block 0 with the current scaling.
        /// </summary>
        private double[] GetCurve(int blockNr)
        {
            if (!IsMemorySource && _spectrum.Amplitude.Count == 0 && LinkedDataSource.IsValid && LinkedDataSource.NrOfBlocks > 0)
            {
                long length = LinkedDataSource.BlockLength(0);
                TimeMetaData tmd = LinkedDataSource.TryGetTimeMetaData(0);
                double df = (tmd == null || length <= 0) ? 1.0 : (IsStoredSpectrum ? tmd.SampleRateHertz / ((length - 1) * 2) : tmd.SampleRateHertz / length);
                List<DataRequest> requests = new List<DataRequest>();
                for (int b = 0; b < (IsStoredSpectrum ? Math.Min(2, LinkedDataSource.NrOfBlocks) : 1); b++)
                {
                    DataRequest request = new DataRequest(b, 0, LinkedDataSource.BlockLength(b));
                    request.Data = LinkedDataSource.GetData(b, 0, request.NumberOfSamples);
                    request.UserData = new RequestFFTInfo(df, 1, 0, -1, b, Name, "", DateTime.Now, TFFTWeightingWindow.Rectangle, _amplitudeScaling, _fftYAxisMode);
                    requests.Add(request);
                }
                Calculate(requests);
            }

            SpectrumData spectrum = _spectrum;
            List<AbstractTimeData> curves = blockNr == 0 ? spectrum.Amplitude : (blockNr == 1 ? spectrum.Phase : null);
            if (curves == null || curves.Count == 0)
            {
                return null;
            }
            return ((TimeData)curves[0]).YData;
        }

        /// <summary>
        /// A memory source and a listener calculate from what they hold at once; otherwise the
        /// requests go on to the linked source, which delivers the time data.
        /// </summary>
        public override void SetRequests(IEnumerable<DataRequest> requests)
        {
            lock (SyncLock)
            {
                _requests.Clear();
                _requests.AddRange(requests);
            }

            if (IsMemorySource || IsListener)
            {
                CalculateRequests();
                RaiseRequestedDataAvailableEvent();
            }
            else
            {
                LinkedDataSource.SetRequests(requests);
            }
        }

        protected override void Linked_RequestedDataAvailable()
        {
            if (CalculateImmediately)
            {
                CalculateRequests();
                RaiseRequestedDataAvailableEvent();
                return;
            }

            ThreadPool.QueueUserWorkItem(delegate
            {
                CalculateRequests();
                if (disposed)
                {
                    return;
                }
                if (_syncContext != null)
                {
                    _syncContext.Post(delegate { RaiseRequestedDataAvailableEvent(); }, null);
                }
                else
                {
                    RaiseRequestedDataAvailableEvent();
                }
            });
        }

        /// <summary>
        /// The averaged data this listener hangs on changed.
        /// </summary>
        public override void ListenerData(object source, EventArgs e)
        {
            CalculateRequests();
            RaiseRequestedDataAvailableEvent();
        }

        public override void InitializeDataSource(WaveformDataSource DataSource)
        {
            DataSource.RegisterListener(this);
        }

        private void CalculateRequests()
        {
            List<DataRequest> requests;
            lock (SyncLock)
            {
                requests = new List<DataRequest>(_requests);
            }
            if (IsListener)
            {
                foreach (DataRequest request in requests)
                {
                    request.Data = LinkedDataSource.GetData(request.BlockNr, request.StartSample, request.NumberOfSamples);
                }
            }
            Calculate(requests);
        }

        /// <summary>
        /// Turns the requests into spectra. Each request's Data is set to its amplitudes (peak or
        /// the requested scale, not in dB), as averaging needs them; the curves shown are in the
        /// requested Y axis mode.
        /// </summary>
        private void Calculate(List<DataRequest> requests)
        {
            List<AbstractTimeData> amplitudes = new List<AbstractTimeData>();
            List<AbstractTimeData> phases = new List<AbstractTimeData>();
            List<AbstractTimeData> bands = new List<AbstractTimeData>();
            bool storedSpectrum = IsStoredSpectrum;

            foreach (DataRequest request in requests)
            {
                RequestFFTInfo info = request.UserData as RequestFFTInfo;
                if (info == null)
                {
                    continue;
                }
                FFTAmplitudeScaling scale = info.AmplitudeScale == FFTAmplitudeScaling.None ? FFTAmplitudeScaling.Peak : info.AmplitudeScale;

                double[] amplitude = null;
                double[] phase = null;
                if (IsMemorySource)
                {
                    if (_staticSpectrum.Amplitude.Count > 0)
                    {
                        amplitude = (double[])((TimeData)_staticSpectrum.Amplitude[0]).YData.Clone();
                        Solrilor.FFT.FFT.PeakToAmpScale(amplitude, scale);
                    }
                    if (_staticSpectrum.Phase.Count > 0)
                    {
                        phase = ((TimeData)_staticSpectrum.Phase[0]).YData;
                    }
                }
                else
                {
                    double[] samples = GetSamples(request, info);
                    if (samples == null || samples.Length < 2)
                    {
                        continue;
                    }
                    if (storedSpectrum && request.BlockNr == 1)
                    {
                        phase = samples;
                    }
                    else if (storedSpectrum)
                    {
                        amplitude = (double[])samples.Clone();
                        Solrilor.FFT.FFT.PeakToAmpScale(amplitude, scale);
                    }
                    else
                    {
                        AmplitudeAndPhase spectrum;
                        lock (FftLock)
                        {
                            spectrum = Solrilor.FFT.FFT.CalcSpectrum(samples, info.WeightingWindow, scale);
                        }
                        amplitude = spectrum.Amplitude;
                        phase = spectrum.Phase;
                    }
                }

                double df = info.DF > 0 ? info.DF : 1.0;
                FFTInfo tag = new FFTInfo(request.BlockNr, info.IsDualBlock);
                tag.Name = info.Name;
                tag.PhysUnit = info.PhysUnit;
                tag.StartDate = info.StartDate;
                tag.FrequenceStep = df;

                if (amplitude != null)
                {
                    request.Data = amplitude;
                    double[] shown = (double[])amplitude.Clone();
                    Calculate_dB(shown, scale, info.FFTYAxisMode);
                    TimeData curve = new TimeData(0.0, df, shown);
                    curve.Tag = tag;
                    amplitudes.Add(curve);
                    if (DoOctaveAnalysis || DoTerzAnalysis)
                    {
                        TimeData levels = GetBandLevels(new TimeData(0.0, df, amplitude), DoOctaveAnalysis);
                        Calculate_dB(levels.YData, scale, info.FFTYAxisMode);
                        levels.Tag = tag;
                        bands.Add(levels);
                    }
                    _amplitudeScaling = scale;
                    if (info.FFTYAxisMode != TransAsFFTAxisMode.Phase)
                    {
                        _fftYAxisMode = info.FFTYAxisMode;
                    }
                }
                else
                {
                    request.Data = phase;
                }

                if (phase != null)
                {
                    TimeData curve = new TimeData(0.0, df, phase);
                    curve.Tag = tag;
                    phases.Add(curve);
                }
            }

            double minAmplitude, maxAmplitude, minPhase, maxPhase;
            SpectrumData.GetRange(amplitudes, out minAmplitude, out maxAmplitude);
            SpectrumData.GetRange(phases, out minPhase, out maxPhase);
            SpectrumData result = new SpectrumData(amplitudes, minAmplitude, maxAmplitude, phases, minPhase, maxPhase);
            if (DoOctaveAnalysis || DoTerzAnalysis)
            {
                result.SetTerz(bands);
            }
            _spectrum = result;
        }

        /// <summary>
        /// Physical values of the request: its Data, or its RawData scaled as the request info
        /// says (a mask of 0 keeps every bit).
        /// </summary>
        private static double[] GetSamples(DataRequest request, RequestFFTInfo info)
        {
            if (request.Data != null)
            {
                return request.Data;
            }
            if (request.RawData == null)
            {
                return null;
            }
            int mask = info.AnalogMask == 0 ? -1 : info.AnalogMask;
            double[] samples = new double[request.RawData.Length];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = ((request.RawData[i] & mask) * info.Yf) + info.Yc;
            }
            return samples;
        }
        #endregion

        #region dB and band levels
        /// <summary>
        /// In dB mode, turns the values into dB in place: 20 log10 for amplitude scales, 10 log10
        /// for power scales. Other modes leave them unchanged.
        /// </summary>
        public static void Calculate_dB(double[] data, FFTAmplitudeScaling scaling, TransAsFFTAxisMode mode)
        {
            if (mode != TransAsFFTAxisMode.dBUnit || data == null)
            {
                return;
            }
            double factor = IsPowerScale(scaling) ? 10.0 : 20.0;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = factor * Math.Log10(data[i]);
            }
        }

        /// <summary>
        /// Undoes Calculate_dB in place.
        /// </summary>
        public static void Inverse_dB(double[] data, FFTAmplitudeScaling scaling, TransAsFFTAxisMode mode)
        {
            if (mode != TransAsFFTAxisMode.dBUnit || data == null)
            {
                return;
            }
            double factor = IsPowerScale(scaling) ? 10.0 : 20.0;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Math.Pow(10.0, data[i] / factor);
            }
        }

        private static bool IsPowerScale(FFTAmplitudeScaling scaling)
        {
            return scaling == FFTAmplitudeScaling.Power || scaling == FFTAmplitudeScaling.SqrRms;
        }

        /// <summary>
        /// Indexes of the two points (lower and upper edge) of the octave band that holds the
        /// frequency in SpectrumData.Terz; null below the first band (1 kHz * 2^-10).
        /// </summary>
        public static int[] GetOctavePairSamples(double frequency)
        {
            return GetPairSamples(frequency, 1, FirstOctave);
        }

        /// <summary>
        /// As GetOctavePairSamples for third-octave bands (1 kHz * 2^(k/3), from k = -30).
        /// </summary>
        public static int[] GetTerzPairSamples(double frequency)
        {
            return GetPairSamples(frequency, 3, FirstTerz);
        }

        private static int[] GetPairSamples(double frequency, int bandsPerOctave, int firstBand)
        {
            if (frequency <= 0)
            {
                return null;
            }
            int band = (int)Math.Floor(Math.Log(frequency / 1000.0, 2) * bandsPerOctave + 0.5) - firstBand;
            if (band < 0)
            {
                return null;
            }
            return new int[] { 2 * band, 2 * band + 1 };
        }

        /// <summary>
        /// Level of each band up to the last frequency of the spectrum: the root of the summed
        /// squares of the (linear) amplitudes in [lower edge, upper edge), drawn from edge to edge.
        /// </summary>
        private static TimeData GetBandLevels(TimeData amplitude, bool octave)
        {
            int bandsPerOctave = octave ? 1 : 3;
            int band = octave ? FirstOctave : FirstTerz;
            double[] f = amplitude.XData;
            double[] a = amplitude.YData;
            double fMax = f.Length > 0 ? f[f.Length - 1] : 0;
            List<double> x = new List<double>();
            List<double> y = new List<double>();
            int i = 0;
            for (; ; band++)
            {
                double center = 1000.0 * Math.Pow(2.0, (double)band / bandsPerOctave);
                double lower = center * Math.Pow(2.0, -0.5 / bandsPerOctave);
                double upper = center * Math.Pow(2.0, 0.5 / bandsPerOctave);
                if (lower > fMax)
                {
                    break;
                }
                double sum = 0;
                for (; i < f.Length && f[i] < upper; i++)
                {
                    if (f[i] >= lower)
                    {
                        sum += a[i] * a[i];
                    }
                }
                x.Add(lower);
                y.Add(Math.Sqrt(sum));
                x.Add(upper);
                y.Add(Math.Sqrt(sum));
            }
            return new TimeData(x.ToArray(), y.ToArray());
        }
        #endregion

        public override RecordingLog GetRecordingLog()
        {
            return IsMemorySource ? null : LinkedDataSource.GetRecordingLog();
        }

        public override DateTime GetRecordingLogStartTime()
        {
            return IsMemorySource ? DateTime.Now : LinkedDataSource.GetRecordingLogStartTime();
        }

        public override bool ShouldShowBlock(int blockNr)
        {
            return IsMemorySource || LinkedDataSource.ShouldShowBlock(blockNr);
        }

        /// <summary>
        /// Written as a computed channel: block 0 the amplitude (back in peak values), block 1
        /// the phase.
        /// </summary>
        public override void SaveToHdf(IMeasurement measurement, object description, BackgroundWorkerContext context)
        {
            DataSourceJob job = (DataSourceJob)description;
            IChannel channel = Hdf_AppendDataChannel(measurement, job.ARGBColor);
            Hdf_AppendBlocks(channel, job, context);
        }
    }
}
