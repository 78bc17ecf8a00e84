/*
 * Keeps a running average of successive data blocks from a linked source and serves that average
 * as a waveform. When the linked source reports requested data, Linked_RequestedDataAvailable
 * queues AverageRequestedData on the thread pool. That method folds the block into
 * _YAvrgMemorySource as a cumulative mean, increments AveragingCounter and posts SumUpDone to the
 * GUI synchronization context. SumUpDone raises the counter event and then either signals a source
 * change or queues ProcessRequests, which answers pending requests from the stored average and
 * posts DataAvailable back to the GUI. With StartAutoRequests on, each DataChanged calls
 * AutomaticRequest, which asks the linked source for another block while in recorder mode and
 * below MaxAveragingRuns. The average buffer, the request list and the counter are guarded by
 * _AveragingLock wherever they are updated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Solrilor.TpcAccess;
using Solrilor.TpcAccess.Enumerations;

#region TransPC
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.FFT;
using Solrilor.Interfaces;
#endregion

#region TransPC internal
#endregion

#region TransPC MeasurementMetaData
using Solrilor.MeasurementMetaData;
using System.Threading;
#endregion

using System.Collections.ObjectModel;
using Solrilor.HdfFiles;
using System.Collections;

using System.CodeDom.Compiler;
using Solrilor.Utils;
using Solrilor.Graph.Drawing;
using Solrilor.Graph;

namespace Solrilor.DataSources
{
    /// <summary>
    /// Averages data from a linked waveform source: YT averaging for time data and FFT averaging
    /// for spectra, chosen by MathType.
    /// </summary>
    public class TpcAveragingDataSource : WaveformDataSource
    {
        #region Events
        /// <summary>
        /// Raised from SumUpDone after each averaged block, and from ClearMemory after a
        /// non-deferred reset, so listeners can show progress.
        /// </summary>
        public event EventHandler AverageCounterChanged;
        #endregion

        #region Members
        /// <summary>
        /// Number of blocks folded into the average. It is the divisor of the cumulative mean, so
        /// it must match how many blocks contributed to _YAvrgMemorySource.
        /// </summary>
        private int _AveragingCounter;
        private int _MaxAveragingRuns;
        private bool _StartAutoRequest;
        /// <summary>
        /// Current averaged block; null means nothing is averaged yet, which IsValid, GetDataArray
        /// and BlockLength report as absent. The first block's array is stored as is, and later
        /// blocks update it in place.
        /// </summary>
        private double[] _YAvrgMemorySource;
        /// <summary>
        /// Guards the average buffer, the counter and the request list, because ProcessRequests and
        /// AverageRequestedData run on thread-pool threads.
        /// </summary>
        private object _AveragingLock = new object();
        private bool _StartAveraging = true;
        private SynchronizationContext _SynchronizationContext;
        private List<DataRequest> _requests = new List<DataRequest>();
        private FFTAmplitudeScaling _AmplitudeScale;
        private TransAsFFTAxisMode _FFTYAxisMode;
        /// <summary>
        /// Last scaling values posted to the GUI, used for change detection; because this starts at
        /// Magnitude, a first request asking for Magnitude posts nothing.
        /// </summary>
        private FFTAmplitudeScaling _LastAmplitudeScale = FFTAmplitudeScaling.Magnitude;
        private TransAsFFTAxisMode _LastFFTYAxisMode;
        private bool _automaticBlock;
        /// <summary>
        /// Deferred-clear flag set by ClearMemory(_, true) and consumed by ShouldClearMemory on the
        /// next automatic request.
        /// </summary>
        private bool _ShouldClearMemoryOnRecording;
        private bool _IsCalculating;
        #endregion

        #region Constructor
        /// <summary>
        /// Assigning StartAutoRequests here subscribes the automatic-request handler to DataChanged
        /// at construction when it is requested.
        /// </summary>
        public TpcAveragingDataSource(CalculationType type, bool StartAutoRequests, SynchronizationContext context)
            : base(type, true)
        {
            this.StartAutoRequests = StartAutoRequests;
            MainGuiSyncCtx = context;
        }

        /// <summary>
        /// Seeds the average with an existing array while the counter stays 0. A first block of
        /// equal length then gets weight 1 and the seed weight 0, so the seed is replaced.
        /// </summary>
        public TpcAveragingDataSource(CalculationType type, double[] YMemorySource, bool StartAutoRequests, SynchronizationContext context)
            : this(type, StartAutoRequests, context)
        {
            this._YAvrgMemorySource = YMemorySource;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The setter also copies the value into StartAveraging. Every true assignment adds the
        /// DataChanged handler, and every false assignment removes one.
        /// </summary>
        public bool StartAutoRequests
        {
            get { return _StartAutoRequest; }
            set
            {
                this._StartAutoRequest = value;
                this.StartAveraging = value;
                if (value)
                    DataChanged += StartAutomaticRequests;
                else
                    DataChanged -= StartAutomaticRequests;
            }
        }

        public bool StartAveraging
        {
            get
            { return this._StartAveraging; }
            set
            {
                this._StartAveraging = value;
            }
        }
        #endregion

        /// <summary>
        /// Turns off automatic requests, which removes the handler, drops the buffer and raises the
        /// counter and memory-cleared events, then disposes the base. The disposing flag is not
        /// consulted.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
                this.StartAutoRequests = false;
                ClearMemory(false, false);
                base.Dispose(disposing);
                GC.Collect();
        }

        public int AveragingCounter
        {
            get { return this._AveragingCounter; }
            set
            { this._AveragingCounter = value; }
        }

        /// <summary>
        /// Upper bound for AveragingCounter. AutomaticRequest and AverageRequestedData add no block
        /// once the counter reaches it. At the default of 0, no block is averaged until this is
        /// set.
        /// </summary>
        public int MaxAveragingRuns
        {
            get
            { return this._MaxAveragingRuns; }
            set
            {
                this._MaxAveragingRuns = value;
            }
        }

        public bool AutomaticBlock
        {
            get { return this._automaticBlock; }
            set { this._automaticBlock = value; }
        }

        /// <summary>
        /// DataChanged handler; passes null as user data, so the FFT branch of AutomaticRequest
        /// finds no request list and sends nothing.
        /// </summary>
        private void StartAutomaticRequests(object sender, EventArgs e)
        {
            BuildAutomaticRequests(null);
        }

        public override void BuildAutomaticRequests(object UserData)
        {
            if (StartAutoRequests)
            {
                AutomaticRequest(UserData);
            }
        }

        /// <summary>
        /// Acts only when the first linked source is an input in recorder mode and averaging is
        /// enabled. For YT averaging it requests one full block; for FFT averaging it forwards
        /// UserData when that is a request list. Both branches first apply any pending reset and
        /// deferred clear.
        /// </summary>
        public void AutomaticRequest(object UserData)
        {
            if (FirstLinkedDataSource is TpcInputDataSource)
            {
                if (this.Mode != null)
                {
                    if (this.Mode.Value == TimeBaseMode.RecorderMode) // check recorder mode for automatic req
                    {
                        lock (this._AveragingLock)
                        {
                            if (!this.StartAveraging)
                            {
                                return;
                            }
                            else
                            { // request data in continous
                                if (LastLinkedDataSource.MathType == CalculationType.AveragingYT)
                                {
                                    CheckForAutomaticReset();
                                    if (AveragingCounter < MaxAveragingRuns)
                                    {
                                        ShouldClearMemory();

                                        TpcInputDataSource input = (TpcInputDataSource)FirstLinkedDataSource;
                                        TimeMetaData tmd = input.TryGetTimeMetaData(0);
                                        // Missing time metadata or a negative block length means
                                        // the input has no usable block, so no request is sent.
                                        if (tmd == null || tmd.BlockLength < 0)
                                        {
                                            return;
                                        }

                                        // The request length is the block length reported by the
                                        // input's first time metadata.
                                        DataRequest request = new DataRequest(0, 0, (int)tmd.BlockLength);
                                        request.UserData = UserData;
                                        List<DataRequest> requests = new List<DataRequest>();
                                        requests.Add(request);
                                        this.LinkedDataSource.SetRequests(requests);
                                    }
                                }
                                else if (LastLinkedDataSource.MathType == CalculationType.AveragingFFT)
                                {
                                    CheckForAutomaticReset();
                                    if (AveragingCounter < MaxAveragingRuns)
                                    {
                                        ShouldClearMemory();

                                        List<DataRequest> requests = UserData as List<DataRequest>;
                                        if (requests != null)
                                        {
                                            this.LinkedDataSource.SetRequests(requests);
                                        }
                                    }
                                }
                            }
                        }// end lock   
                    }// end if recordermode
                }
            }
        }

        /// <summary>
        /// Restarts averaging only when the counter has exceeded the maximum. For example, lowering
        /// MaxAveragingRuns from 10 to 5 after 8 runs gives 5 &lt; 8, which clears the buffer and
        /// re-enables averaging; equal values do not reset.
        /// </summary>
        private void CheckForAutomaticReset()
        {
            if (MaxAveragingRuns < AveragingCounter)
            {
                StartAveraging = true;
                ClearMemory(true, false);
            }
        }

        /// <summary>
        /// True as soon as an average buffer exists, even if the counter is 0.
        /// </summary>
        public override bool IsValid
        {
            get {
                if (_YAvrgMemorySource != null)
                { 
                    return true; 
                }
                else
                { 
                    return false; 
                } 
            }
        }

        public double[] YData
        {
            get { return _YAvrgMemorySource; }
            set { _YAvrgMemorySource = value; }
        }

        /// <summary>
        /// Only sources linked to an input can be cloned; otherwise null. The clone gets its own
        /// copy of the averaged array.
        /// </summary>
        public override WaveformDataSource Clone()
        {
            TpcInputDataSource ls = this.FirstLinkedDataSource as TpcInputDataSource;
            if (ls == null)
            {
                return null;
            }

            // Creates a fresh instance through the manager with the same device, board, input and
            // MathType, then copies state onto it.
            TpcAveragingDataSource senseInput = (TpcAveragingDataSource)(TpcDataSourceManager.Instance.CreateDataSource(
                TpcDataSourceManager.Instance.GetDataSourceType(this), ls.DeviceIndex, ls.BoardAddress, ls.InputNumber, MathType, this.MainGuiSyncCtx));

            senseInput.YData = YData == null ? null : (double[])YData.Clone();
            senseInput.StartAveraging = StartAveraging;
            // Assigning StartAutoRequests also overwrites StartAveraging with the same value, so
            // the copy made on the line above only survives when both flags match.
            senseInput.StartAutoRequests = StartAutoRequests;
            // AveragingCounter is not copied, so the clone starts at 0 and its first block
            // replaces the copied buffer.
            senseInput.MaxAveragingRuns = MaxAveragingRuns;

            return senseInput;
        }

        /// <summary>
        /// Prefixes the linked name with "@" for YT averaging and "%" for FFT averaging, so
        /// averaged channels are distinguishable.
        /// </summary>
        public override string Name
        {
            get
            {
                switch (MathType)
                {
                    case CalculationType.AveragingYT:
                        return "@" + LinkedDataSource.Name;
                    case CalculationType.AveragingFFT:
                        return "%" + LinkedDataSource.Name;
                    default:
                        return LinkedDataSource.Name;
                }
            }
        }

        public override string Name_BI
        {
            get
            {
                switch (MathType)
                {
                    case CalculationType.AveragingYT:
                        return "@" + LinkedDataSource.Name_BI;
                    case CalculationType.AveragingFFT:
                        return "%" + LinkedDataSource.Name_BI;
                    default:
                        return LinkedDataSource.Name_BI;
                }
            }
        }

        public override string DeviceName
        {
            get
            {
                return LinkedDataSource.DeviceName;
            }
        }

        #region AmplitudeMetaData
        public override AmplitudeMetaData TryGetAmplitudeMetaData()
        {
            // Unlike GetAmplitudeMetaData, this does not catch the ArgumentException that
            // ModifyChannelName throws for other MathTypes.
            AmplitudeMetaData amd = LinkedDataSource.TryGetAmplitudeMetaData();
            if (amd != null)
            {
                amd.Name = ModifyChannelName(amd.Name);
            }
            return amd;
        }

        /// <summary>
        /// Any exception, such as a null from the linked source or an unknown MathType, yields
        /// null. AverageRequestedData treats null as a reason to clear the average.
        /// </summary>
        public override AmplitudeMetaData GetAmplitudeMetaData()
        {
            try
            {
                AmplitudeMetaData ret = LinkedDataSource.GetAmplitudeMetaData();
                ret.Name = ModifyChannelName(ret.Name);
                return ret;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Applies the same "@"/"%" prefix rule as Name; any MathType other than the two averaging
        /// types throws.
        /// </summary>
        private string ModifyChannelName(string name)
        {
            if (MathType == CalculationType.AveragingYT)
            {
                name = "@" + name;
            }
            else if (MathType == CalculationType.AveragingFFT)
            {
                name = "%" + name;
            }
            else
            {
                throw new ArgumentException("Not known calculation type!");
            }
            return name;
        }
        #endregion

        /// <summary>
        /// Block count and time metadata come from the linked source; the average itself stands in
        /// for block 0.
        /// </summary>
        public override int NrOfBlocks
        {
            get { return LinkedDataSource.NrOfBlocks; }
        }

        #region TimeMetaData
        public override TimeMetaData TryGetTimeMetaData(int blockNr)
        {
            return LinkedDataSource.TryGetTimeMetaData(blockNr);
        }

        public override TimeMetaData GetTimeMetaData(int blockNr)
        {
            return LinkedDataSource.GetTimeMetaData(blockNr);
        }
        #endregion

        #region Data
        /// <summary>
        /// The average exists only as scaled doubles, so no raw integer data is offered.
        /// </summary>
        public override bool HasRawData()
        {
            return false;
        }

        public override int[] GetRawData(int blockNumber, long start, long length)
        {
            return null;
        }

        /// <summary>
        /// Block 0 is sliced from the averaged buffer under the lock and requires resolvable
        /// amplitude metadata. Block 1 on an FFT chain returns the phase of the linked source's
        /// current spectrum. Every other block yields null.
        /// </summary>
        public override double[] GetData(int blockNumber, long start, long length)
        {
            if (blockNumber == 0)
            {
                AmplitudeMetaData amd = this.TryGetAmplitudeMetaData();
                if (amd == null)
                {
                    return null;
                }

                double[] ret = null;
                lock (_AveragingLock)
                {
                    double[] temp = ArrayHelper.Slice(_YAvrgMemorySource, start, length);
                    if (temp == null)
                    {
                        return null;
                    }
                    ret = temp;
                }

                return ret;
            }
            else
            {
                if (this.LinkedDataSource is TpcFFTDataSource)
                {
                    if (blockNumber == 1)
                    {
                        TpcFFTDataSource et = (TpcFFTDataSource)LinkedDataSource;
                        if (et.CurrentCalculatedSpectrum.Phase.Count > 0)
                        {
                            // Phase comes from the latest calculated spectrum, so it is not
                            // averaged.
                            TimeData phase = et.CurrentCalculatedSpectrum.Phase[0] as TimeData;
                            return phase.YData;
                        }
                    }
                }
                return null;
            }
        }

        public override TpcRawDataVirtualArray GetRawDataArray(int blockNumber)
        {
            return null;
        }

        public FFTAmplitudeScaling AmplitudeScaling
        {
            get { return this._AmplitudeScale; }
        }

        public TransAsFFTAxisMode FFTYAxisMode
        {
            get { return this._FFTYAxisMode; }
        }
        /// <summary>
        /// Wraps the whole averaged buffer. For Fft2 it applies amplitude scaling and dB conversion
        /// using the last settings stored by ProcessRequests.
        /// </summary>
        public override TpcDataVirtualArray GetDataArray(int blockNumber, DataType dataType)
        {
            if (_YAvrgMemorySource != null)
            {

                double[] temp = null;
                // The full range from 0 to the buffer length is taken before any scaling.
                temp = ArrayHelper.Slice(_YAvrgMemorySource, 0, _YAvrgMemorySource.Length);

                if (dataType == DataType.Fft2)
                {
                    CalculateAmplitudeScale(temp, this._AmplitudeScale); //< calculate now the same as TpcFFTDataSource
                    TpcFFTDataSource.Calculate_dB(temp, _AmplitudeScale, _FFTYAxisMode);
                }

                TpcAveragedDataVirtualArray tmda = new TpcAveragedDataVirtualArray(temp);
                return new TpcDataVirtualArray(tmda);
            }
            else
            {
                return null;
            }
        }
        #endregion

        public override RecordingLog GetRecordingLog()
        {
            return null;
        }

        /// <summary>
        /// The average has no recording log, so the current time is returned.
        /// </summary>
        public override DateTime GetRecordingLogStartTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Replaces the pending requests and answers them from the current average on a pool
        /// thread, without asking the linked source for new data.
        /// </summary>
        public override void SetSourceRequest(IEnumerable<DataRequest> requests)
        {
            lock (_AveragingLock)
            {
                _requests.Clear();
                _requests.AddRange(requests);
            }

            ThreadPool.QueueUserWorkItem(ProcessRequests);
        }

        /// <summary>
        /// Stores the requests and forwards them to the linked source inside the lock. The answer
        /// comes back through Linked_RequestedDataAvailable and is averaged.
        /// </summary>
        public override void SetRequests(IEnumerable<DataRequest> requests)
        {
            lock (_AveragingLock)
            {
                _requests.Clear();
                _requests.AddRange(requests);
                
                LinkedDataSource.SetRequests(requests);
            }
        }

        #region CommitChanges

        /// <summary>
        /// Every Post in this class goes through this context, so it must be set before blocks are
        /// averaged or requests are processed.
        /// </summary>
        public SynchronizationContext MainGuiSyncCtx { get; set; }

        /// <summary>
        /// Posts a commit to the GUI context only when the scaling differs from the last posted
        /// value. Post is asynchronous, so ProcessRequests does not wait on it while holding the
        /// lock.
        /// </summary>
        private void RaiseAmplitudeScalingEvent()
        {
            if (!this._AmplitudeScale.Equals(this._LastAmplitudeScale))
            {
                this._LastAmplitudeScale = this._AmplitudeScale;
                this._SynchronizationContext = this.MainGuiSyncCtx;
                _SynchronizationContext.Post(CommitAmplitudeScalingChanged, null);
            }
        }

        /// <summary>
        /// Only an FFT linked source has a change event to fire; other sources ignore the commit.
        /// </summary>
        void CommitAmplitudeScalingChanged(object obj)
        {
            if (this.LinkedDataSource is TpcFFTDataSource)
            {
                TpcFFTDataSource lds = (TpcFFTDataSource)this.LinkedDataSource;
                lds.RaiseImmediatelyChangeEvent();                                 // commit changes quick
            }
        }

        /// <summary>
        /// Same change-detection scheme as RaiseAmplitudeScalingEvent, applied to the Y axis mode.
        /// </summary>
        private void RaiseYAxisModeEvent()
        {
            if (!this._FFTYAxisMode.Equals(this._LastFFTYAxisMode))
            {
                this._LastFFTYAxisMode = this._FFTYAxisMode;
                this._SynchronizationContext = this.MainGuiSyncCtx;
                _SynchronizationContext.Post(CommitYAxisModeChanged, null);
            }
        }

        void CommitYAxisModeChanged(object obj)
        {
            if (this.LinkedDataSource is TpcFFTDataSource)
            {
                TpcFFTDataSource lds = (TpcFFTDataSource)this.LinkedDataSource;
                lds.RaiseImmediatelyChangeEvent();                                 // commit changes quick
            }
        }
        #endregion

        #region Averaging

        /// <summary>
        /// For each pending request it fills Data or MinData/MaxData from the stored average and
        /// posts DataAvailable per request. Requests carrying RequestFFTInfo take the whole buffer
        /// regardless of StartSample and NumberOfSamples, and also update the stored scaling
        /// settings.
        /// </summary>
        private void ProcessRequests(object user)
        {
            lock (_AveragingLock)
            {
                if (_YAvrgMemorySource != null && _requests != null)
                {
                    foreach (DataRequest request in _requests)
                    {
                        if (!request.IsEnvelope) // no envelope
                        {
                            double[] temp = null;

                            if (request.UserData is RequestFFTInfo)
                            {
                                RequestFFTInfo ri = (RequestFFTInfo)request.UserData;

                                this._AmplitudeScale = ri.AmplitudeScale;
                                this._FFTYAxisMode = ri.FFTYAxisMode;

                                RaiseAmplitudeScalingEvent();
                                RaiseYAxisModeEvent();

                                temp = ArrayHelper.Slice(_YAvrgMemorySource, 0, _YAvrgMemorySource.Length);
                                CalculateAmplitudeScale(temp, ri.AmplitudeScale);
                                TpcFFTDataSource.Calculate_dB(temp, _AmplitudeScale, _FFTYAxisMode);
                            }
                            else
                            {
                                temp = ArrayHelper.Slice(_YAvrgMemorySource, request.StartSample, request.NumberOfSamples);
                            }

                            if (temp == null)
                            {
                                continue;
                            }

                            request.Data =  temp;
                        }
                        else
                        { // build envelop
                            // Integer division; fewer samples than min/max pairs gives 0, so at least 1 is used.
                            int SkipSamples = Math.Max(1, (int)(request.NumberOfSamples / request.NumberOfMinMaxPairs));
                            // For example, 1000 samples with 100 min/max pairs gives a skip of 10,
                            // which yields 100 min/max pairs.
                            AveragingEnvelopeDataMinMax ag = GetEnvelope(request.StartSample, request.NumberOfSamples, this._YAvrgMemorySource, SkipSamples);

                            if (request.UserData is RequestFFTInfo)
                            {
                                RequestFFTInfo ri = (RequestFFTInfo)request.UserData;

                                this._AmplitudeScale = ri.AmplitudeScale;
                                this._FFTYAxisMode = ri.FFTYAxisMode;

                                RaiseAmplitudeScalingEvent();
                                RaiseYAxisModeEvent();

                                // The min and max arrays are scaled separately with the same
                                // settings, so the envelope stays consistent.
                                CalculateAmplitudeScale(ag.YMin, ri.AmplitudeScale);
                                TpcFFTDataSource.Calculate_dB(ag.YMin, this._AmplitudeScale, this._FFTYAxisMode);

                                CalculateAmplitudeScale(ag.YMax, ri.AmplitudeScale);
                                TpcFFTDataSource.Calculate_dB(ag.YMax, this._AmplitudeScale, this._FFTYAxisMode);
                            }


                            if (ag != null)
                            {
                                request.MinData = ag.YMin;
                                request.MaxData = ag.YMax;
                            }
                        }

                        // Stops posting once disposed; otherwise each request gets its own GUI
                        // callback.
                        if (disposed == false)
                        {
                            _SynchronizationContext = MainGuiSyncCtx;
                            _SynchronizationContext.Post(DataAvailable, request);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scaling applies only to FFT averaging; YT data passes through unchanged.
        /// </summary>
        private void CalculateAmplitudeScale(double[] data, FFTAmplitudeScaling scale)
        {
            if (MathType == CalculationType.AveragingFFT)
            {
                Solrilor.FFT.FFT.PeakToAmpScale(data, scale); // caclculate ScaleFactor with actual FFFScaling
            }
        }

        /// <summary>
        /// Runs on the GUI context. Singleton sources fire the request's own callback, while shared
        /// sources raise the general requested-data event.
        /// </summary>
        private void DataAvailable(object user)
        {
            if (SingletonDataSource)
            {
                DataRequest dataReq = (DataRequest)user;
                dataReq.FireOnDataAvailable();
            }
            else
            {
                RaiseRequestedDataAvailableEvent();
            }

        }

        /// <summary>
        /// Avoids raising the listener event when nobody is registered.
        /// </summary>
        private void ListenerDataAvailable()
        {
            if (listeners.Count > 0) // only raise event if there are listeners.
            {
                RaiseListenersEvent();
            }
        }

        #region MinMax Envelope
        /// <summary>
        /// Pairs the per-window minimum and maximum arrays produced by GetEnvelope; both arrays
        /// have the same length.
        /// </summary>
        public class AveragingEnvelopeDataMinMax
        {
            private double[] _YMin;
            private double[] _YMax;

            public AveragingEnvelopeDataMinMax(double[] YMin, double[] YMax)
            {
                _YMin = YMin;
                _YMax = YMax;
            }

            public double[] YMin
            { get { return _YMin; } }

            public double[] YMax
            { get { return _YMax; } }
        }

        /// <summary>
        /// Reduces a range to one min/max pair per window of SkipSamples. Example: start 2, length
        /// 7 on an 8-element array trims the length to 6 (indices 2 to 7), and a skip of 3 gives
        /// windows 2–4 and 5–7, so two pairs.
        /// </summary>
        public static AveragingEnvelopeDataMinMax GetEnvelope(long startSample, long length, double[] YDataToReduce, long SkipSamples)
        {
            // Clamps the length to the array size.
            if (length > YDataToReduce.Length)
            {
                length = YDataToReduce.Length;
            }

            // Trims the length so the range ends at the last element.
            if (length + startSample > YDataToReduce.Length)
            {
                length = length - ((length + startSample) - YDataToReduce.Length);
            }

            List<double> mn = new List<double>();
            List<double> mx = new List<double>();

            // step keeps the fixed start, so window n ends just before startSample + SkipSamples *
            // n.
            long ix = startSample;
            long step = startSample;

            long nr = 1;
            while (ix < startSample + length)
            {
                double min = Double.PositiveInfinity;
                double max = Double.NegativeInfinity;

                for (; ix < startSample + length && ix < ((SkipSamples * nr) + step); ix++)
                {
                    double value = YDataToReduce[ix];
                    if (value < min)
                    {
                        min = value;
                    }

                    if (value > max)
                    {
                        max = value;
                    }
                }

                // A window whose values are all NaN never updates min or max, so min stays above
                // max and a NaN pair is stored.
                if (min > max)
                {
                    mn.Add(Double.NaN);
                    mx.Add(Double.NaN);
                }
                else
                {
                    mn.Add(min);
                    mx.Add(max);
                }
                nr++;
            }

            return new AveragingEnvelopeDataMinMax(mn.ToArray(), mx.ToArray());
        }
        #endregion

        /// <summary>
        /// Wraps the live list, so later changes made by SetRequests or SetSourceRequest show
        /// through.
        /// </summary>
        public override ReadOnlyCollection<DataRequest> Requests
        {
            get { return new ReadOnlyCollection<DataRequest>(this._requests); }
        }

        /// <summary>
        /// Enumerating this drains the queue: each read of Current dequeues an item, and MoveNext
        /// only checks whether items remain.
        /// </summary>
        public class DequeueIterator<T> : IEnumerable<T>
        {
            Queue<T> _requests;
            public DequeueIterator(Queue<T> requests)
            {
                _requests = requests;
            }

            public IEnumerator<T> GetEnumerator()
            {
                return new DequeueEnum<T>(_requests);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        public class DequeueEnum<T> : IEnumerator<T>
        {
            Queue<T> _requests;
            public DequeueEnum(Queue<T> requests)
            {
                _requests = requests;
            }

            #region IEnumerator<T> Members

            /// <summary>
            /// Each read removes the head item, so reading Current twice in one step skips an item,
            /// and reading it from an empty queue throws.
            /// </summary>
            public T Current
            {
                get { return _requests.Dequeue(); }
            }

            #endregion

            #region IDisposable Members

            /// <summary>
            /// Clears the shared queue and drops the reference, so the caller's queue is empty
            /// afterwards and this enumerator cannot be reused.
            /// </summary>
            public void Dispose()
            {
                _requests.Clear();
                _requests = null;
                GC.Collect();
            }

            #endregion

            #region IEnumerator Members

            object IEnumerator.Current
            {
                get { return _requests.Dequeue(); }
            }

            /// <summary>
            /// Does not advance anything; Current does the removal.
            /// </summary>
            public bool MoveNext()
            {
                return _requests.Count > 0;
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }

            #endregion
        }

        /// <summary>
        /// Only the first of the linked source's requests is averaged, on a pool thread, and
        /// nothing is queued after disposal.
        /// </summary>
        protected override void Linked_RequestedDataAvailable()
        {
            // automatic mode
            if ((LinkedDataSource.Requests != null) && (LinkedDataSource.Requests.Count >0) && (disposed == false))
            {
                ThreadPool.QueueUserWorkItem(AverageRequestedData, LinkedDataSource.Requests[0]);
            }
        }
        #endregion

        /// <summary>
        /// With ClearMemoryOnRecording set, only the counter resets and the buffer clear is
        /// deferred, with no events raised. Because the counter is 0, the next block still replaces
        /// the kept buffer. Otherwise the buffer is dropped and events are raised outside the lock.
        /// </summary>
        public override void ClearMemory(bool ActivateGC, bool ClearMemoryOnRecording)
        {
            lock (_AveragingLock)
            {
                AveragingCounter = 0;
                if (ClearMemoryOnRecording)
                { 
                    _ShouldClearMemoryOnRecording = true;
                }
                else
                {
                    _YAvrgMemorySource = null; 
                }
            }
            
            if (ActivateGC)
            {
                GC.Collect();
            }

            if (!ClearMemoryOnRecording)
            {
                RaiseAveragedCounterChanged();
                RaiseMemoryClearedEvent();
            }
        }

        private void RaiseAveragedCounterChanged()
        {
            if (this.AverageCounterChanged != null)
            {
                this.AverageCounterChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Applies a deferred clear once and consumes the flag.
        /// </summary>
        private void ShouldClearMemory()
        {
            if (_ShouldClearMemoryOnRecording)
            {
                this.ClearMemory(true, false);
                _ShouldClearMemoryOnRecording = false;
            }
        }

        /// <summary>
        /// Time base mode of the first linked input's board; it is null for chains not rooted in an
        /// input, which disables both automatic requests and averaging.
        /// </summary>
        public TimeBaseMode? Mode
        {
            get
            {
                TpcInputDataSource ls = this.FirstLinkedDataSource as TpcInputDataSource;
                if (ls != null)
                {
                    return ls.Input.Board.TimeBaseSettings.TimeBaseMode;
                }
                else
                {
                    return null;
                }
            }
        }

        public bool IsCalculating
        {
            get
            {
                return this._IsCalculating;
            }
        }
        /// <summary>
        /// Folds a block into a cumulative mean, avg_n = (x + (n − 1) × avg_{n−1}) / n. For
        /// example, an average of 2.0 after one block and a new value of 4.0 gives a counter of 2
        /// and (4 + 1 × 2) / 2 = 3.0.
        /// </summary>
        private void AverageRequestedData(object UserData)
        {
            TimeBaseMode? Mode = this.Mode;
            _IsCalculating = true;

            if (this.StartAveraging
                && (Mode != null && Mode == TimeBaseMode.RecorderMode))
            {

                DataRequest request = (DataRequest)UserData;
                int[] rawData = request.RawData;
                double[] data = request.Data;
                lock (_AveragingLock)
                {
                    CheckForAutomaticReset();
                    if (AveragingCounter < MaxAveragingRuns)
                    {
                        if (_YAvrgMemorySource != null)
                        {
                            // A block whose length differs from the average restarts averaging;
                            // raw data is compared only when no scaled data came with it.
                            if (rawData != null
                            && data == null)
                            {
                                if (_YAvrgMemorySource.Length != rawData.Length)
                                {
                                    ClearMemory(true, false);
                                }
                            }
                            else if (data != null
                                && _YAvrgMemorySource.Length != data.Length)
                            {
                                ClearMemory(true, false);
                            }
                        }
                        
                        // The first block is stored directly, converting raw data if needed, and
                        // counts as run 1. If the conversion fails for lack of metadata, nothing
                        // is stored and the counter is unchanged.
                        if (_YAvrgMemorySource == null)
                        {
                            if (data == null)
                            {
                                data = this.ConvertToScaledData(rawData);
                            }

                            if (data != null)
                            {
                                _YAvrgMemorySource = data;
                                AveragingCounter++;
                            }
                        }
                        else
                        {
                            // Metadata is needed to scale raw samples; without it the average is
                            // cleared and this run stops.
                            AmplitudeMetaData amd = GetAmplitudeMetaData();
                            if (amd == null)
                            {
                                ClearMemory(true, false);
                            }

                            if (_YAvrgMemorySource == null)
                            {
                                _IsCalculating = false;
                                return;
                            }
                            // Incrementing first makes the divisor include the new block.
                            AveragingCounter++;
                            if (data == null)
                            {
                                if (rawData != null)
                                {
                                    for (int i = 0; i < _YAvrgMemorySource.Length; i++)
                                    {
                                        // Converts each raw sample to a physical value with mask,
                                        // factor and constant, exactly as ConvertToScaledData
                                        // does, before applying the mean.
                                        _YAvrgMemorySource[i] = (((((rawData[i] & amd.AnalogMask) * amd.BinToPhysicalFactor) + amd.BinToPhysicalConstant)) + ((AveragingCounter - 1) * _YAvrgMemorySource[i])) / AveragingCounter;
                                    }
                                }
                            }
                            else
                            {
                                if (data != null)
                                {
                                    for (int i = 0; i < _YAvrgMemorySource.Length; i++)
                                    {
                                        double val = (double)((data[i]) + ((AveragingCounter - 1) * _YAvrgMemorySource[i])) / AveragingCounter;
                                        _YAvrgMemorySource[i] = val;
                                    }
                                }
                            }
                        }
                    }

                    // Reaching the maximum exactly turns off automatic requests and, through that
                    // setter, StartAveraging, so further blocks are ignored until averaging is
                    // re-enabled.
                    if (_AveragingCounter == MaxAveragingRuns)
                    {
                        StartAutoRequests = false;
                    }

                    // After disposal the buffer is dropped instead of notifying the GUI.
                    if (disposed == false)
                    {
                        _SynchronizationContext = MainGuiSyncCtx;
                        _SynchronizationContext.Post(SumUpDone, null);
                    }
                    else
                    {
                        _YAvrgMemorySource = null;
                        GC.Collect();
                    }
                }
            }
            // Also reached when averaging is off or the mode is not recorder mode, so the flag is
            // always cleared.
            _IsCalculating = false;
        }

        /// <summary>
        /// Runs on the GUI context after each fold. Singleton sources signal a source change, while
        /// shared sources reprocess pending requests against the new average; listeners are
        /// notified in both cases.
        /// </summary>
        private void SumUpDone(object userData)
        {
           RaiseAveragedCounterChanged();

            // do only improve speedbut does not work with several listeners
            if (SingletonDataSource)
            {
                RaiseSourceChangedEvent();
            }
            else
            {
                ThreadPool.QueueUserWorkItem(ProcessRequests);
            }
           ListenerDataAvailable();
        }

        /// <summary>
        /// Physical value = (raw &amp; AnalogMask) × BinToPhysicalFactor + BinToPhysicalConstant.
        /// Missing metadata or raw data yields null.
        /// </summary>
        private double[] ConvertToScaledData(int[] RawData)
        {
            AmplitudeMetaData amd = GetAmplitudeMetaData();
            if (amd != null && RawData != null)
            {
                double[] ret = new double[RawData.Length];
                for (int i = 0; i < RawData.Length; i++)
                {
                    ret[i] = ((RawData[i] & amd.AnalogMask) * amd.BinToPhysicalFactor) + amd.BinToPhysicalConstant;
                }
                return ret;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Masks the raw samples in place; returns false without metadata, leaving the array
        /// unchanged.
        /// </summary>
        private bool ConvertWithAnalogMask(int[] RawData)
        {
            AmplitudeMetaData amd = GetAmplitudeMetaData();
            if (amd != null)
            {
                for (int i = 0; i < RawData.Length; i++)
                {
                    RawData[i] = RawData[i] & amd.AnalogMask;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every block is reported as visible.
        /// </summary>
        public override bool ShouldShowBlock(int blockNr)
        {
            return true;
        }

        /// <summary>
        /// Lazily assigns a new GUID when the ID is null or empty; the value is kept afterwards
        /// unless the setter replaces it.
        /// </summary>
        public override string UniqueDataSourceID
        {
            get
            {
                if (String.IsNullOrEmpty(this.uniqueDataSourceID))
                {
                    // do not generate new id if it is already existing and valid
                    this.uniqueDataSourceID = Guid.NewGuid().ToString();
                }

                return uniqueDataSourceID;
            }
            set
            {
                uniqueDataSourceID = value;
            }
        }

        /// <summary>
        /// Decides the notification path in DataAvailable and SumUpDone: YT sources are singletons,
        /// FFT sources are not. Any other type asserts in debug builds and returns false.
        /// </summary>
        public override bool SingletonDataSource
        {
            get { 
                if( MathType == CalculationType.AveragingYT)
                {
                    return true;
                }else if( MathType == CalculationType.AveragingFFT)
                {
                    return false;
                }else
                {
                    Debug.Assert(false);
                }
                return false;
            }
        }

        /// <summary>
        /// The description must be a DataSourceJob; a channel in the job's colour is appended and
        /// then filled with this source's blocks.
        /// </summary>
        public override void SaveToHdf(Solrilor.HdfFiles.FileStructure.IMeasurement measurement, object description, Solrilor.HdfFiles.BackgroundWorkerContext context)
        {
            DataSourceJob job = (DataSourceJob)description;

            WaveformDataSource ds = this;
            AmplitudeMetaData amd = ds.GetAmplitudeMetaData();
            Solrilor.HdfFiles.FileStructure.IChannel computedDataChannel = Hdf_AppendDataChannel(measurement, job.ARGBColor);
            Hdf_AppendBlocks(computedDataChannel, job, context);
        }

        /// <summary>
        /// Returns −1 when no average exists; otherwise the buffer length, whatever block number is
        /// passed.
        /// </summary>
        public override long BlockLength(int BlockNr)
        {
            lock (_AveragingLock)
            {
                if (_YAvrgMemorySource == null)
                {
                    return -1;
                }

                return _YAvrgMemorySource.Length;
            }
        }

        /// <summary>
        /// The time range is ignored: either the full block range or −1/−1 when the linked source
        /// has no blocks.
        /// </summary>
        public override void GetBlockIndexes(TimeAxisType type, double tStart, double tEnd, out int blockStart, out int blockEnd)
        {
            if (NrOfBlocks <= 0)
            {
                blockStart = -1;
                blockEnd = -1;
                return;
            }

            blockStart = 0;
            blockEnd = NrOfBlocks - 1;
        }

        /// <summary>
        /// Same rule as the time-axis overload; the dates are not used.
        /// </summary>
        public override void GetBlockIndexes(DateTime start, DateTime end, out int blockStart, out int blockEnd)
        {
            if (NrOfBlocks <= 0)
            {
                blockStart = -1;
                blockEnd = -1;
                return;
            }

            blockStart = 0;
            blockEnd = NrOfBlocks - 1;
        }

        /// <summary>
        /// Equals the block 0 length, so it is −1 before the first block is averaged.
        /// </summary>
        public override long TotalBlockLength
        {
            get
            {
                return BlockLength(0);
            }
        }
    }
}
