/*
 * Builds and feeds FFT curves for a frequency plot. FromDescription picks a hardware or file
 * waveform subclass and wires up its averaging and FFT data sources. The curve then turns the
 * plot's time window and y-axis settings into per-block sample requests. When parameters or data
 * change, InvalidateTraceData calls BuildRequests, which gets requests from GetRequestList and
 * sends them to the last linked data source according to its math type. Each request's
 * OnDataAvailable event leads to CreateDrawingData, which copies the computed spectrum into
 * DataSet and clears DrawingParts so the next draw rebuilds them. Requests are only built once
 * SetXAxis has supplied an FFT axis.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Misc;
using Solrilor.Utils;
using System.IO;
using Solrilor.FFT;
using Solrilor.Utils.Collections;
using static Solrilor.Utils.Misc;
using Solrilor.Graph.Scales;

using Solrilor.DataSources;
using Solrilor.TransPC.ColorSystem;
using Solrilor.TransPC.Devices;

using Solrilor.MeasurementMetaData;
using Solrilor.SignalProcessing;



#endregion

namespace Solrilor.Plots
{
	/// <summary>
	/// Curve to display the result of WaveformCalculator.CalculateFFT()
	/// Handling the X-Axis of a transasPlot.
	/// </summary>
    public abstract class TpcFftWaveformBase : TpcWaveformBase
    {
        #region Variables
        /// <summary>
        /// Counts timer-driven retries of BuildRequests. BuildRequestsReTry stops rescheduling at
        /// 100, and a successful request list resets it to 0.
        /// </summary>
        private int _reTryBuildRequestsCounter = 0;
        /// <summary>
        /// One-shot timer, created lazily on the first retry and reused afterwards. Each retry
        /// re-arms it with a 100 ms due time and no period.
        /// </summary>
        private System.Threading.Timer _reTryBuildRequests = null;

        /// <summary>
        /// FFT x axis from SetXAxis; stays null when the plot hands over any other axis type. While
        /// it is null, GetXRange returns NaN and BuildRequests sends an empty request list.
        /// </summary>
        protected TransAsFFTXAxis axis;
        /// <summary>
        /// Current spectrum snapshot read by drawing, range and lookup code. It is always replaced
        /// as a whole, never edited in place, so readers keep a consistent set while a new one is
        /// built.
        /// </summary>
        protected Solrilor.DataSources.SpectrumData DataSet = new Solrilor.DataSources.SpectrumData();
#endregion

        #region Constructor

        /// <summary>
		/// This class can not be instanciated itself, use subclasses
		/// </summary>
		protected TpcFftWaveformBase()
        {
            // Every FFT subclass starts with envelope drawing enabled through the base property.
            AutoEnvelope = true;
        }

        /// <summary>
        /// Gets or creates the averaging FFT source for the described input. When it exists, a
        /// separate FFT source is built on the same raw input, taken from the averaging source's
        /// first linked source, and registered as its listener. The FFT source's math type is set
        /// to FFT_Phase in both branches.
        /// </summary>
        private static TpcFFTDataSource InitializeFFTListener(WaveformDescription description, IExternDisplayElements ExternDisplayElements)
        {
            // Prepare it for running later
            TpcAveragingDataSource avg =
                (TpcAveragingDataSource)TpcDataSourceManager.Instance.CreateOrGetDataSource(
                WaveformDataSourceType.FFT, description.DeviceIndex, description.BoardAddr, description.Input, CalculationType.FFT,
                ExternDisplayElements.MainGuiSyncCtx);

            // Stays null only until one of the two branches below assigns it, so the method never
            // returns null.
            TpcFFTDataSource fft = null;
            if (avg != null)
            {
                // The raw input source supplies device, board and input numbers, so the new FFT
                // source reads the same channel as the averaging source.
                TpcInputDataSource raw = (TpcInputDataSource)avg.FirstLinkedDataSource;

                fft = new TpcFFTDataSource(
                    raw.DeviceIndex,
                    raw.BoardAddress,
                    raw.InputNumber,
                    ExternDisplayElements.MainGuiSyncCtx);

                // FFT_Phase is used here even when the description asked for plain FFT, so phase
                // data is always calculated alongside amplitude.
                fft.SetMathType(CalculationType.FFT_Phase);

                // Registering as listener makes the averaging source's output flow into this FFT
                // source; CreateDrawingData later checks HasListeners on that chain.
                avg.RegisterListener(fft);

            }
            else
            {
                // Without an averaging source, the FFT source is left uninitialized and only
                // carries the description for later setup.
                fft = new TpcFFTDataSource(ExternDisplayElements.MainGuiSyncCtx);
                fft.IsInitialized = false;
                // This changes the caller's description object as well, not a copy.
                description.MathType = CalculationType.FFT_Phase;
                fft.Description = description;
            }

            return fft;
        }

        /// <summary>
        /// Factory that maps a saved or new waveform description to a concrete curve. Hardware
        /// channels get a TpcFftWaveform whose source depends on MathType; files get a
        /// spectrum-file or FFT-file waveform; any other description yields null. Every returned
        /// curve has SetProperties applied before it is returned.
        /// </summary>
        public static TpcFftWaveformBase FromDescription(WaveformDescription description, IExternDisplayElements ExternDisplayElements)
        {

            if (description.IsHardwareChannel)
            {
                TpcFftWaveform wfm = null;

                // Prepare it for running later
                if (description.MathType == CalculationType.AveragingFFT)
                {
                    // AveragingFFT uses CreateDataSource rather than CreateOrGetDataSource, so
                    // each such curve gets its own averaging source.
                    TpcAveragingDataSource avg =
                        (TpcAveragingDataSource)TpcDataSourceManager.Instance.CreateDataSource(
                        WaveformDataSourceType.FFT, description.DeviceIndex, description.BoardAddr, description.Input, CalculationType.AveragingFFT,
                        ExternDisplayElements.MainGuiSyncCtx);
                    wfm = new TpcFftWaveform(avg);
                }
                else if (description.MathType == CalculationType.FFT)
                {
                    TpcFFTDataSource fft = InitializeFFTListener(description, ExternDisplayElements);
                    // FFT and FFT_Phase descriptions share the same setup; InitializeFFTListener
                    // makes both phase-capable.
                    wfm = new TpcFftWaveform(fft);
                }
                else if (description.MathType == CalculationType.FFT_Phase)
                {
                    TpcFFTDataSource fft = InitializeFFTListener(description, ExternDisplayElements);
                    wfm = new TpcFftWaveform(fft);
                }
                else
                {
                    // Any other math type builds the curve directly on the device input, without a
                    // prepared FFT source.
                    wfm = new TpcFftWaveform(description.DeviceIndex, description.BoardAddr, description.Input);
                }
                // Properties are applied after the source is attached, whichever branch built the
                // curve.
                wfm.SetProperties(description);
                return wfm;


            }
            else if (description.IsFile)
            {
                // The extension is lower-cased, so ".TPS5" and ".tps5" are treated alike here.
                string ext = Path.GetExtension(description.FilePath).ToLower();
                // A .tdp file counts as a stored spectrum only when its description names one of
                // the three FFT math types; otherwise it is treated as time data.
                bool fftCalculationType = (ext == ".tdp") && ((description.MathType == CalculationType.AveragingFFT) || (description.MathType == CalculationType.FFT) || (description.MathType == CalculationType.FFT_Phase));

                // For example, "data.tdp" with MathType FFT goes to the spectrum-file waveform,
                // while "data.tdp" with another math type goes to TpcFftFileWaveform.
                if (ext == ".tps5" || fftCalculationType)
                {
                    TpcFftSpectrumFileWaveform spec = new TpcFftSpectrumFileWaveform(description.FilePath, description.MeasurementIndex, description.ChannelIndex);
                    spec.SetProperties(description);
                    return spec;
                }
                else
                {
                    TpcFftFileWaveform fft = new TpcFftFileWaveform(description.FilePath, description.MeasurementIndex, description.ChannelIndex);
                    fft.SetProperties(description);
                    return fft;
                }
            }

            // Reached when the description is neither a hardware channel nor a file.
            return null;
        }
        #endregion

        /// <summary>
        /// Subclasses return a copy of themselves as a plain waveform.
        /// </summary>
        public abstract TpcWaveformBase Clone();

        #region Base_Implementation


        /// <summary>
        /// The `as` cast stores null for non-FFT axes instead of throwing, which silently disables
        /// range and request building.
        /// </summary>
        public override void SetXAxis(TransAsAxisBase axis)
        {
            this.axis = axis as TransAsFFTXAxis;
        }

        #region Drawing

        /// <summary>
        /// Chooses which curve list the base drawing code renders: the phase list when the y axis
        /// is in phase mode, otherwise the amplitude list.
        /// </summary>
        protected override List<AbstractTimeData> OnGetData()
        {
            if (IsPhaseMode())
            {
                return DataSet.Phase;
            }
            else
            {
                return DataSet.Amplitude;
            }
        }

        /// <summary>
        /// Lets subclasses reach the base preparation while skipping this class's printer refresh.
        /// </summary>
        protected void BaseOnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            base.OnPrepareDrawing(c, pass, out ok);
        }

        /// <summary>
        /// Runs the base preparation; when drawing to a printer, it first forces fresh input data
        /// and then prepares a second time so the printout uses current data.
        /// </summary>
        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            base.OnPrepareDrawing(c, pass, out ok);

            // Wenn in Drucker-Devicecontext gezeichnet wird, dann sofort einen Refresh ausloesen
            if (c.IsPrinter)
            {
                // Makes the input sources refresh immediately instead of waiting for the next
                // regular update.
                TpcInputDataSource.ForceUpdate();

                // If that triggered a new DataChanged event, this will cause
                // Data to be recalculated. Otherwise, DrawingParts might be null
                base.OnPrepareDrawing(c, pass, out ok);
            }
        }

        /// <summary>
        /// Draws each prepared curve part and then any point markers. Dashed lines are used only
        /// for printer output that is not a snapshot.
        /// </summary>
        protected override void OnDraw(DrawingContext c)
        {
            bool useDashedLines = c.IsPrinter && !c.IsSnapshot;

            
            if (DrawingParts != null)
            {
                foreach (CurveDrawingPart p in DrawingParts)
                {
                    // Parts built from FFT requests carry their FFTInfo as Tag; other parts yield
                    // null here and take the normal path.
                    FFTInfo info = p.Tag as FFTInfo;

                    if (info != null && info.IsDualBlock && !useDashedLines)
                    {
                        // The curve colour is saved so the transparency set next can be undone
                        // after this part.
                        Color col = Color;

                        // Make Second Block transparent
                        Color = Color.FromArgb(170, Color);

                        // An alpha of 170 out of 255 leaves the dual block about two thirds
                        // opaque. This is skipped when dashed printer lines are used.
                        DrawPart(c.graphics, p, useDashedLines);

                        Color = col;
                    }
                    else
                    {
                        DrawPart(c.graphics, p, useDashedLines);
                    }
                }
            }
            // markObject guards PointDescriptions against concurrent changes while the markers are
            // drawn.
            lock (markObject)
            {
                // Markers appear only when this curve shows marks and the display's global
                // marker-position setting is on.
                if (ShowMarks && Plot.WfmDisplay.ExternDisplayElements.ShowMarkerPositions)
                {
                    foreach (PointDescription para in PointDescriptions)
                    {
                        AbstractPointMarker mk = AbstractPointMarker.GetPointMarker(para.PointMarker, Color, para.Size);
                        PointF? pointF = para.GetPosition();
                        // Descriptions without a current position are skipped rather than drawn at
                        // a default point.
                        if (pointF.HasValue)
                        {
                            mk.Draw(c.graphics, (PointF)pointF);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Beyond the base reset, it rebuilds and resends the data requests, so the data comes back
        /// and is redrawn.
        /// </summary>
        protected override void OnResetDrawing()
        {
            base.OnResetDrawing();
            InvalidateTraceData();
        }

        /// <summary>
        /// A y-scaling change drops the cached parts so they are rebuilt with the new y scaling; x
        /// changes are left to the base handler.
        /// </summary>
        protected override void OnScalingDomainChanged(bool xChanged, bool yChanged)
        {
            base.OnScalingDomainChanged(xChanged, yChanged);

            if (yChanged)
            {
                DrawingParts = null;
            }
        }

        /// <summary>
        /// Gives subclasses the base x range, bypassing the Nyquist-based override below.
        /// </summary>
        protected void BaseGetXRange(out double min, out double max)
        {
            base.GetXRange(out min, out max);
        }

        /// <summary>
        /// Gives subclasses the base y range, bypassing the amplitude and phase logic below.
        /// </summary>
        protected void BaseGetYRange(out double min, out double max)
        {
            base.GetYRange(out min, out max);
        }
        #endregion

        /// <summary>
        /// Reports the frequency span from 0 (or 1 Hz on a logarithmic axis) up to half the sample
        /// rate. It returns NaN for both ends when the curve is disposed, has no valid source, has
        /// no FFT axis or has no blocks.
        /// </summary>
        public override void GetXRange(out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;

            if (Disposed)
            {
                return;
            }

            if (DataSource == null || !DataSource.IsValid)
            {
                return;
            }

            if (axis == null)
            {
                return;
            }

            int n = DataSource.NrOfBlocks;
            if (n == 0)
            {
                return;
            }

            // Each block with samples and metadata overwrites min and max, so the last such block
            // decides the result.
            for (int blockNr = 0; blockNr < n; blockNr++)
            {
                long endSample, startSample;


                bool samplesAvailable = GetTimeWindowSamples(blockNr, out startSample, out endSample);
                if (samplesAvailable)
                {
                    TimeMetaData yMetaData = DataSource.TryGetTimeMetaData(blockNr);

                    if (yMetaData != null)
                    {
                        // A log axis cannot show 0 Hz, so the lower bound becomes 1 Hz instead.
                        if (((TransASFFTPlot)Plot).LogAxis) //logairthmic axis
                        {
                            min = 1.0;
                        }
                        else
                        {
                            min = 0.0;
                        }
                        // Example: a 1 MHz sample rate gives max = 500000 Hz.
                        max = yMetaData.SampleRateHertz / 2;  // Nyquist

                    }
                }
            }
        }

        /// <summary>
        /// Reports the y span. Phase mode is fixed at -360 to 360 degrees. Amplitude mode uses the
        /// spectrum's measured min and max when valid, and otherwise derives a default from the
        /// input range and the scaling mode.
        /// </summary>
        public override void GetYRange(out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;

            if (Disposed)
            {
                return;
            }

            if (IsPhaseMode())
            {
                min = -360;
                max = 360;
                return;
            }

            if (DataSource == null || !DataSource.IsValid)
            {
                return;
            }

            // update Amplitude dependent values
            AmplitudeMetaData yMetaData = DataSource.TryGetAmplitudeMetaData();
            if (yMetaData == null)
            {
                return;
            }

            // Get AmplitudeScaleMode.
            FFTAmplitudeScaling scale = this.GetScaleMode();

            // Measured extremes take priority over the range-based estimate.
            if (DataSet != null && DataSet.IsMinMaxAmplitudeValid)
            {
                min = DataSet.MinAmplitude;
                max = DataSet.MaxAmplitude;
                // On a log y axis the span is widened. Example: min -40, max -10 becomes min -60,
                // max 0.
                if (IsLog())
                {
                    min = min - Math.Abs(min) / 2;
                    max = max + Math.Abs(max);
                }                
            }
            else
            {
                // Half the input range, as the existing note says. Example: RangeMin -10, RangeMax
                // 10 gives val 10.
                double val = Math.Abs(yMetaData.RangeMax - yMetaData.RangeMin) / 2; // eine halbe Range
                // A zero-width input range leaves both ends NaN.
                if (val == 0)
                {
                    return;
                }

                switch (scale)
                {
                    // With val 10, Vrms gives max about 7.07 and min about 7.07e-6, six decades
                    // below.
                    case FFTAmplitudeScaling.Vrms:
                        max = val / Math.Sqrt(2);
                        min = max / 1e6;
                        break;

                    // Power scalings span ten decades: with val 10, V2 gives max 100 and min 1e-8.
                    case FFTAmplitudeScaling.V2:
                        max = val * val;
                        min = max / 1e10;
                        break;

                    // With val 10, Vrms2 gives max 50 and min 5e-9.
                    case FFTAmplitudeScaling.Vrms2:
                        max = val * val * 0.5;
                        min = max / 1e10;
                        break;

                    // Plain volts: with val 10, max 10 and min 1e-5.
                    default: // TransASFFTAmplitudeScaling.V
                        max = val;
                        min = max / 1e6;
                        break;
                }

                // calculate log if need
                var fftYAxisMode = GetFFTYAxisMode();
                // Calculate_dB works on the array in place, so both limits are converted together
                // and read back from it.
                double[] range = new double[] {min, max} ;
                TpcFFTDataSource.Calculate_dB(range, scale, fftYAxisMode);
                min = range[0];
                max = range[1];
            }
        }

        /// <summary>
        /// Rebuilds and resends requests only once the curve has an x axis; before that it does
        /// nothing.
        /// </summary>
        public override void InvalidateTraceData()
        {
            if (this.XAxis == null)
            {
                return;
            }
            BuildRequests();
        }

        /// <summary>
        /// Rebuilds requests, then passes the change on according to the last linked source's math
        /// type. Self-calculated sources use the base handler. Averaging sources get a fresh
        /// request list for automatic requests. Other sources with listeners get new requests.
        /// </summary>
        protected override void DataSource_OnDataChanged(object sender, EventArgs e)
        {
            InvalidateTraceData();

            if(DataSource.LastLinkedDataSource.MathType == CalculationType.Self)
            {
                base.DataSource_OnDataChanged(sender, e);
            }
            else if (DataSource.LastLinkedDataSource.MathType == CalculationType.AveragingFFT)
            {

                // Averaging requests always use plain V scaling here, whatever scaling the y axis
                // shows.
                List<DataRequest> reqs = GetRequestList(this.axis, FFTAmplitudeScaling.V, GetFFTYAxisMode());

                TpcAveragingDataSource tdsAverage = DataSource.LastLinkedDataSource as TpcAveragingDataSource;
                // Assumes an AveragingFFT source is a TpcAveragingDataSource; any other type would
                // make this cast null.
                tdsAverage.AutomaticRequest(reqs);

            }
            else if(DataSource.LastLinkedDataSource.HasListeners)
            {
                List<DataRequest> reqs = GetRequestList(this.axis, GetScaleMode(), GetFFTYAxisMode());
                 LastLinkedDataSource.SetRequests(reqs);
            }



        }

        /// <summary>
        /// Forwards to the FFT source at the end of the chain. It reads false, and writes are
        /// ignored, when that source is not an FFT source.
        /// </summary>
        public bool DoOctaveAnalysis
        {
            get 
            {
                TpcFFTDataSource fft = LastLinkedDataSource as TpcFFTDataSource;
                if (fft == null)
                {
                    return false;
                }
                else
                {
                    return fft.DoOctaveAnalysis;
                }

            }
            set
            {
                TpcFFTDataSource fft = LastLinkedDataSource as TpcFFTDataSource;
                if (fft != null)
                {
                    // Switching analysis mode changes the spectrum shape, so requests are rebuilt
                    // right away.
                    fft.DoOctaveAnalysis = value;
                    InvalidateTraceData();
                }
            }
        }

        // Terzanalyse
        public bool DoTerzAnalysis
        {
            get
            {
                TpcFFTDataSource fft = LastLinkedDataSource as TpcFFTDataSource;
                if (fft == null)
                {
                    return false;
                }
                else
                {
                    return fft.DoTerzAnalysis;
                }

            }
            set
            {
                TpcFFTDataSource fft = LastLinkedDataSource as TpcFFTDataSource;
                if (fft != null)
                {
                    fft.DoTerzAnalysis = value;
                    InvalidateTraceData();
                }
            }
        }

        /// <summary>
        /// Adds nothing to the base handler.
        /// </summary>
        protected override void DataSource_OnSourceChanged(object sender, EventArgs e)
        {
            base.DataSource_OnSourceChanged(sender, e);
        }

        /// <summary>
        /// Each completed request rebuilds DataSet from the newest calculated spectrum and
        /// schedules a redraw.
        /// </summary>
        protected override void DataSource_OnRequestedDataAvailable(object sender, EventArgs e)
        {
            base.DataSource_OnRequestedDataAvailable(sender, e);

            CreateDrawingData();
        }

        /// <summary>
        /// When the source memory is cleared, cached parts and data are dropped, so the next draw
        /// shows an empty curve.
        /// </summary>
        protected override void DataSource_OnMemoryCleared(object sender, EventArgs e)
        {

            if (DrawingParts != null && DrawingParts.Count != 0)
            {
                DrawingParts = null;
            }
            DataSet = new SpectrumData();    // empty dataSet       
            NeedsRedraw();

        }
        

        /// <summary>
        /// Copies the latest computed spectrum into a new DataSet for one of three chain layouts.
        /// The last linked source may be the FFT source itself; or an FFT source fed by an
        /// averaging source; or an averaging source whose averaged amplitudes replace the FFT's
        /// amplitudes. Octave or Terz mode takes the Terz arrays in place of amplitude. Exceptions
        /// are swallowed, and parts are cleared and a redraw is requested in every case.
        /// </summary>
        private void CreateDrawingData()
        {
            try
            {
                // Kopieren der Daten, um ein Multithreadingproblem zu vermeiden, weil die Daten ueberschrieben werden koennten, waehrend
                //	die Daten gezeichnet werden
                TpcFFTDataSource fft = DataSource.LastLinkedDataSource as TpcFFTDataSource;
                TpcAveragingDataSource avg = DataSource.LastLinkedDataSource as TpcAveragingDataSource;

                Tpc5FileDataSource fileDs = DataSource as Tpc5FileDataSource;

                if (fft != null)
                {
                    // The lock on the spectrum object keeps the calculation from swapping its
                    // arrays while they are copied.
                    lock (fft.CurrentCalculatedSpectrum)
                    {
                        SpectrumData newDataSet = null;

                        SpectrumData current = fft.CurrentCalculatedSpectrum;
                        // Terz values, with their own min and max, stand in for amplitudes while
                        // either band analysis is on; phase data is always kept.
                        if (fft.DoOctaveAnalysis || fft.DoTerzAnalysis)
                        {
                            newDataSet = new SpectrumData(current.Terz, current.MinTerz, current.MaxTerz, current.Phase, current.MinPhase, current.MaxPhase);
                        }
                        else
                        {
                            newDataSet = new SpectrumData(current.Amplitude, current.MinAmplitude, current.MaxAmplitude, current.Phase, current.MinPhase, current.MaxPhase);
                        }

                        DataSet = newDataSet;
                    }
                }
                else if (LastLinkedDataSource.LinkedDataSource.HasListeners) // FFT of the average
                {
                    if (LastLinkedDataSource.LinkedDataSource is TpcAveragingDataSource)
                    {
                        fft = (TpcFFTDataSource)LastLinkedDataSource;
                        SpectrumData newDataSet = null;

                        SpectrumData current = fft.CurrentCalculatedSpectrum;
                        if (fft.DoOctaveAnalysis || fft.DoTerzAnalysis)
                        {
                            newDataSet = new SpectrumData(current.Terz, current.MinTerz, current.MaxTerz, current.Phase, current.MinPhase, current.MaxPhase);
                        }
                        else
                        {
                            newDataSet = new SpectrumData(current.Amplitude, current.MinAmplitude, current.MaxAmplitude, current.Phase, current.MinPhase, current.MaxPhase);
                        }

                        DataSet = newDataSet;
                    }

                }
                else if (avg != null)
                {
                    // Averaged data is used only when the first request holds data of the same
                    // length as the FFT's frequency axis. For example, 513 frequencies with 513
                    // averaged values pass, while a length left over from an earlier window size
                    // is skipped.
                    if (avg.Requests.Count > 0 && avg.Requests[0].Data != null &&
                       ((TpcFFTDataSource)avg.LinkedDataSource).CurrentCalculatedSpectrum.Amplitude[0].XData.Length ==
                        avg.Requests[0].Data.Length

                    )
                    {

                        fft = (TpcFFTDataSource)avg.LinkedDataSource;

                        SpectrumData newDataSet = null;

                        SpectrumData current = fft.CurrentCalculatedSpectrum;
                        if (fft.DoOctaveAnalysis || fft.DoTerzAnalysis)
                        {
                            newDataSet = new SpectrumData(current.Terz, current.MinTerz, current.MaxTerz, current.Phase, current.MinPhase, current.MaxPhase);
                        }
                        else
                        {
                            // The FFT's frequency values supply X and the averaged request data
                            // supplies Y, so the curve shows the averaged amplitudes on the FFT's
                            // frequency grid.
                            TimeData avgTest = new TimeData(current.Amplitude[0].XData, avg.Requests[0].Data);
                            List<AbstractTimeData> newData = new List<AbstractTimeData>();
                            newData.Add(avgTest);

                            newDataSet = new SpectrumData(newData, current.MinAmplitude, current.MaxAmplitude, current.Phase, current.MinPhase, current.MaxPhase);
                        }

                        DataSet = newDataSet;
                    }

                }
            }
            catch (System.Exception)
            {
            }
            // Clearing parts forces OnDraw's preparation to rebuild them from the new DataSet.
            DrawingParts = null;
            NeedsRedraw();
           
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. It retries request building up to 99 times, then
        /// stops until a success resets the counter. Disposal also stops it.
        /// </summary>
        private void BuildRequestsReTry(object x)
        {
            _reTryBuildRequestsCounter++;
            if(_reTryBuildRequestsCounter < 100 && !Disposed)
            {
                BuildRequests();
            }
        }
        /// <summary>
        /// Immediately builds a request and sends it to the data source. Normally this process is automatically 
        /// invoked, whenever the graph parameters change.
        /// </summary>
        private void BuildRequests()
        {
            // Returns without touching the timer or data source once the curve is disposed.
            if (Disposed)
            {
                return;
            }

            try
            {
                List<DataRequest> reqs = new List<DataRequest>();


                // Without an FFT axis, reqs stays an empty list and falls through to the clearing
                // branch below.
                if (axis != null)
                {
                    reqs = GetRequestList(this.axis, GetScaleMode(), GetFFTYAxisMode());
                    if (DataSource != null && DataSource.IsValid)
                    {
                        if (reqs == null)
                        {
                            reqs = new List<DataRequest>();
                            // A null list from a valid source schedules a retry 100 ms later
                            // instead of clearing requests on that source.
                            if (_reTryBuildRequests == null)
                            {
                                _reTryBuildRequests = new System.Threading.Timer(new System.Threading.TimerCallback(BuildRequestsReTry));
                            }
                            _reTryBuildRequests.Change(100, -1);

                        }
                        else
                        {
                            _reTryBuildRequestsCounter = 0;
                        }
                    }
                    else
                    {
                        reqs = new List<DataRequest>();
                    }
                    
                }

                // No requests means nothing can be shown: the data set is emptied and a redraw is
                // requested if parts existed.
                if (reqs.Count == 0)
                {
                    if (DrawingParts != null && DrawingParts.Count != 0)
                    {
                        NeedsRedraw();
                        DrawingParts = null;
                    }
                    DataSet = new SpectrumData();    // empty dataSet
                }
                else if (DataSource.LastLinkedDataSource.MathType == CalculationType.Self)
                {
                    // Self-calculating sources take the requests directly.
                    DataSource.LastLinkedDataSource.SetRequests(reqs);
                }
                else if (DataSource.LastLinkedDataSource.MathType == CalculationType.AveragingFFT)
                {
                    // Averaging FFT sources receive the requests as source requests rather than
                    // through SetRequests.
                    DataSource.LastLinkedDataSource.SetSourceRequest(reqs);
                }
                else if(DataSource.LastLinkedDataSource.HasListeners)
                {
                    // Other chains get requests only when something listens on the last linked
                    // source.
                    LastLinkedDataSource.SetRequests(reqs);
                }
            }
            catch (Solrilor.TransPC.Devices.Api2.TransPCException e)
            {
                // Device API errors leave the previous requests in place.
                int err = (int)e.ErrorCode;
            }
            catch (Exception ex)
            {
                // Only critical exceptions are rethrown. This includes the ArgumentException from
                // GetFFTYAxisMode, which is otherwise swallowed here.
                if (Solrilor.Controls.CrashReport.UnhandledExceptionHandler.IsCriticalException(ex)) { throw; }
            }
        }

        /// <summary>
        /// Gets the Block Indexes, beeing within Time-Window [tStart, tEnd] in [s].
        /// </summary>
        /// <param name="tStart"></param>
        /// <param name="tEnd"></param>
        /// <param name="blockStart"></param>
        /// <param name="blockEnd"></param>
        private void GetBlockIndexes(double tStart, double tEnd, out int blockStart, out int blockEnd)
        {
            // -1 for both ends means no blocks. That is the result when the display has no master
            // plot.
            blockStart = -1;
            blockEnd = -1;

            TimeAxisType timeAxisType = TimeAxisType.None;
            // The time-axis type comes from the master plot; a non-TransASPlot master leaves it at
            // None.
            if(Plot.WfmDisplay.Master == null)
            {
                return;
            }
            TransASPlot asPlot = Plot.WfmDisplay.Master.MainDrawingBase as TransASPlot;
            if(asPlot != null)
            {
                timeAxisType = TransASPlotBase.GetTimeAxisType(asPlot.XAxisMode);
            }

            DataSource.GetBlockIndexes(timeAxisType, tStart, tEnd, out blockStart, out blockEnd);

            // Add Buffer around start and end in order to prevent draw artifacts when averaging.
            if(blockStart - 1 >= 0)
            {
                blockStart = blockStart - 1;
            }
            if (blockEnd + 1 < DataSource.NrOfBlocks)
            {
                blockEnd = blockEnd + 1;
            }
        }

        /// <summary>
        /// Picks the time window for block selection. Stored spectra and FFT-type file sources use
        /// an infinite window to cover every block. All other cases use the master display's
        /// window.
        /// </summary>
        public override void GetBlockIndexes(out int blockStart, out int blockEnd)
        {
            double from = -1;
            double to = -1;

            if (DataSource is Tpc5FileDataSource)
            {
                Tpc5FileDataSource fileDS = (Tpc5FileDataSource)DataSource;

                if (fileDS != null)
                {
                    if (TpcFFTDataSource.IsTps5File(fileDS.FilePath) || WaveformDataSource.IsFFTSource(fileDS.MathType))
                    {
                        //always take all blocks
                        from = double.NegativeInfinity;
                        to = double.PositiveInfinity;
                    }
                }
            }

            // from == to means neither end was overridden (both still -1), so the master's window
            // is used.
            if (from == to)
            {
                Plot.WfmDisplay.GetTWinFromMaster(out from, out to);
            }
       
            GetBlockIndexes(from, to, out blockStart, out blockEnd);
            
        }

        
        /// <summary>
        /// Set by GetRequestList when at least one shown block was left out because of the total
        /// sample budget or its own size.
        /// </summary>
        public bool MaxBlockSizeSucceded { get; set; }

        /// <summary>
        /// Turns the selected block range into DataRequests under a total sample budget. It returns
        /// an empty list when the source is missing, invalid, empty, without amplitude metadata or
        /// data, or without a block range.
        /// </summary>
        private List<DataRequest> GetRequestList(TransAsFFTXAxis axis, FFTAmplitudeScaling scale, TransAsFFTAxisMode FFTYAxisMode)
        {
            // The setting is treated as a count in units of 1024 * 1024 samples; a value of 4
            // gives 4194304 samples.
            double maxLength = TpcWaveformBase.ExternDisplayElements.MaxFFTBlocklength * 1024 * 1024;
           

            List<DataRequest> retVal = new List<DataRequest>();
            if (DataSource == null || !DataSource.IsValid)
            {
                return retVal;
            }

            if (DataSource.NrOfBlocks == 0)
            {
                return retVal;
            }

            AmplitudeMetaData yMetaData = DataSource.TryGetAmplitudeMetaData();
            if (yMetaData == null)
            {
                return retVal;
            }



            if (!yMetaData.HasData)
            {
                return retVal;
            }

            int from = -1;
            int to = -1;
            GetBlockIndexes(out from, out to);

          
            if (from == -1 && to == -1)
            {
                return retVal;
            }

            double cumulativeLength = 0.0;
            MaxBlockSizeSucceded = false;
            
            // Block 0 is always checked first, before the loop, so it is never requested twice.
            // Example: range 0 to 3 checks 0, then 1 to 3; range 5 to 7 checks 0, then 5 to 7.
            if(from == 0)
            {
                from++;
            }
            // |= keeps the flag set once any block reports that it was left out.
            MaxBlockSizeSucceded |= CheckDataRequest(retVal, 0, yMetaData, scale, FFTYAxisMode, maxLength, ref cumulativeLength);
            for (int blockNr = from; blockNr <= to; blockNr++)
            {

                MaxBlockSizeSucceded |= CheckDataRequest(retVal, blockNr, yMetaData, scale, FFTYAxisMode, maxLength, ref cumulativeLength);
            }

            return retVal;
        }

        /// <summary>
        /// Adds a request for a shown block when the budget allows. It returns true only when a
        /// shown block had to be skipped because of size. Hidden blocks and blocks without a sample
        /// window return false.
        /// </summary>
        bool CheckDataRequest(List<DataRequest> dataRequests, int blockNr, AmplitudeMetaData yMetaData, FFTAmplitudeScaling scale, TransAsFFTAxisMode fftYAxisMode, double maxLength, ref double cumulativeLength)
        {
            if (ShouldShowBlock(blockNr))
            {
                // The budget is checked before adding, so the total can go above it once. Example:
                // with a budget of 4194304 and 4000000 already used, a 1000000-sample block is
                // still added.
                if (cumulativeLength < maxLength)
                {
                    long startSample, endSample;
                    bool samplesAvailable = true;

                    var fileDS = DataSource.FirstLinkedDataSource as Tpc5FileDataSource;
                    // Stored spectra always request samples 0 to block 0's length minus one, for
                    // every block number, ignoring the time window.
                    if (this is TpcFftSpectrumFileWaveform)
                    {
                        startSample = 0;
                        endSample = fileDS.BlockLength(0) - 1;
                    }
                    else
                    {
                        // The returned sample count is even, since odd windows are trimmed by
                        // GetTimeWindowSamples.
                        samplesAvailable = GetTimeWindowSamples(blockNr, out endSample, out startSample);
                    }

                    if (samplesAvailable)
                    {
                        long samples = endSample - startSample + 1;
                        
                        // A single block longer than the whole budget is never requested.
                        if (samples <= maxLength)
                        {
                            cumulativeLength += samples;

                            // The int cast is safe here because samples is at most the budget
                            // checked above.
                            DataRequest req = new DataRequest(blockNr, startSample, (int)samples);
                            var metaData = DataSource.GetTimeMetaData(blockNr);

                            double freqStep = 0.0;

                            // The step depends on whether the samples are time data or stored
                            // spectrum bins.
                            freqStep = CalculateFrequencyStep(DataSource, metaData, samples);

                            // RequestFFTInfo carries everything the FFT calculation needs per
                            // block: frequency step, raw-to-physical conversion, analog mask,
                            // names, start time, window, scaling and y mode.
                            RequestFFTInfo info = new RequestFFTInfo(freqStep,
                                yMetaData.BinToPhysicalFactor, yMetaData.BinToPhysicalConstant, yMetaData.AnalogMask,
                                blockNr, yMetaData.Name, yMetaData.PhysicalUnit,
                                metaData.StartTime,
                                ((TransASFFTPlot)Plot).FftWindow, scale, fftYAxisMode);

                            // Only block 0 of a source with a dual block is marked; OnDraw draws
                            // that part semi-transparent.
                            info.IsDualBlock = DataSource.HasDual() && (blockNr == 0);
                            
                            req.UserData = info;

                            // Each request triggers CreateDrawingData when its data arrives.
                            req.OnDataAvailable += DataSource_OnRequestedDataAvailable;

                            dataRequests.Add(req);

                            return false;
                        }
                        return true;
                    }
                    return false;

                }
                return true;
            }

            return false;

        }

        /// <summary>
        /// For time data, the bin spacing is sample rate over sample count. For stored spectra or
        /// FFT-type file sources, the count is taken as one-sided bins, so the transform length is
        /// (nSamples - 1) * 2. Example at 1000 Hz: 1024 time samples or 513 stored bins both give
        /// about 0.977 Hz.
        /// </summary>
        public double CalculateFrequencyStep(WaveformDataSource DataSource, TimeMetaData metaData, long nSamples)
        {
            if (DataSource is Tpc5FileDataSource)
            {
                if (Path.GetExtension(((Tpc5FileDataSource)DataSource).FilePath).Equals(".tps5") || WaveformDataSource.IsFFTSource(((Tpc5FileDataSource)DataSource).MathType))
                {
                    return metaData.SampleRateHertz / ((nSamples - 1) * 2);
                }
            }
            return metaData.SampleRateHertz / nSamples;
        }


        /// <summary>
        /// Gets the sample indexes within the time window [tStart, tEnd] in [s].
        /// </summary>
        /// <param name="block"></param>
        /// <param name="endSample"></param>
        /// <param name="startSample"></param>
        private bool GetTimeWindowSamples(int block, out long endSample, out long startSample)
        {
            // The plot fills the window; this method then trims it so the FFT gets an even number
            // of samples.
            bool res = ((TransASFFTPlot)Plot).GetTimeWindowSamples(this, block, out startSample, out endSample);
            if (res)
            {
                long nSamples = endSample - startSample + 1;
                // Example: samples 0 to 1000 are 1001 samples, so endSample drops to 999, leaving
                // 1000.
                if ((nSamples & 1) != 0)
                {
                    endSample--;
                    nSamples--;
                    // Only a window of a single sample ends up below two after trimming and is
                    // rejected.
                    if (nSamples < 2)
                    {
                        return false;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// A block number of -1 asks for a value from every block in the data set.
        /// </summary>
        public override double[] GetYFromX(double x)
        {
            return GetYFromX(x, -1);
        }

        /// <summary>
        /// Interpolates the y value at frequency x in one block, or in all blocks when blockNr is
        /// negative. The phase or amplitude list is used to match the y axis mode. An empty data
        /// set returns a single 0; block numbers past the end are clamped to the last block.
        /// </summary>
        public override double[] GetYFromX(double x, int blockNr)
        {
            if (DataSet == null || DataSet.Amplitude.Count < 1)
            {
                return new double[1];
            }
            if (blockNr >= DataSet.Amplitude.Count)
            {
                blockNr = DataSet.Amplitude.Count - 1;
            }
            // Example with 3 blocks: blockNr -1 covers blocks 0 to 2, while blockNr 5 is clamped
            // to 2 and covers only block 2.
            int lastBlock = (blockNr < 0) ? DataSet.Amplitude.Count : blockNr + 1;
            if (blockNr < 0)
            {
                blockNr = 0;
            }
            List<double> yVals = new List<double>();
            for (int block = blockNr; block < lastBlock; block++)
            {
                TimeData data;
                if (IsPhaseMode())
                {
                    data = DataSet.Phase[block] as TimeData;
                }
                else
                {
                    data = DataSet.Amplitude[block] as TimeData;
                }
                // calculations happen on the data set 
                BinarySearchResult searchResult;
                // The index is used as the left neighbour of x below, with index + 1 as the right
                // one.
                int index = CollectionHelper.BinarySearch(data.XData, x, out searchResult);
                // An x at or past the last value gives the last value.
                if (index >= data.YData.Length - 1)
                {
                    // the coordinate is located at or somewhere after the last value
                    yVals.Add(data.YData[data.YData.Length - 1]);
                    // Indexes at or past the last sample return the last y value without
                    // interpolation.
                    continue;
                }
                if (index < 0)
                {
                    // the coordinate is located somewhere before the start of the domain
                    if (x == 0.0)
                    {
                       // A negative index is treated as sample 0 only when x is exactly 0 Hz;
                       // other x values before the data add no value for this block.
                       index = 0; 
                    }
                    else
                    {
                        // TRANSPCSOFT-2702
                        // x is located before first value, we do not want to interpolate!
                        continue;
                    }
                }
                // Example: XData 10 and 20 with YData 3 and 5 at x = 15 gives factor 0.5 and y =
                // 4.
                double denominator = data.XData[index + 1] - data.XData[index];
                double factor = (x - data.XData[index]) / denominator;
                double yval = data.YData[index] + Math.Abs(factor) * (data.YData[index + 1] - data.YData[index]);
                yVals.Add(yval);
            }
            return yVals.ToArray();
        }


        /// <summary>
        /// True only when the curve's y axis is found on the plot as an FFT y axis set to
        /// logarithmic. A missing axis or plot counts as linear.
        /// </summary>
        protected bool IsLog()
        {
            CartesianAxisScaling yAx = YAxis;
            if (yAx == null || Plot == null)
            {
                return false;
            }

            TransASFFTYAxis tAx = (TransASFFTYAxis)Plot.FindYAxis(yAx);
            if (tAx == null)
            {
                return false;
            }
            return tAx.Logarithmic;
        }

        /// <summary>
        /// True only when the FFT y axis is found and set to Phase. A missing axis or plot counts
        /// as amplitude mode.
        /// </summary>
        protected bool IsPhaseMode()
        {
            CartesianAxisScaling yAx = YAxis;
            if (yAx == null || Plot == null)
            {
                return false;
            }

            TransASFFTYAxis tAx = (TransASFFTYAxis)Plot.FindYAxis(yAx);
            if (tAx == null)
            {
                return false;
            }
            
                return tAx.FFTYAxisMode == TransAsFFTAxisMode.Phase;
            
        }

        /// <summary>
        /// Falls back to plain V scaling when the y axis is not found on the plot.
        /// </summary>
        protected FFTAmplitudeScaling GetScaleMode()
        {
            CartesianAxisScaling yAx = YAxis;
            
            TransASFFTYAxis tAx = (TransASFFTYAxis)Plot.FindYAxis(yAx);
            if (tAx == null)
            {
                return FFTAmplitudeScaling.V;
            }


            return tAx.FFTAmplitudeScaling;
            
        }

        /// <summary>
        /// Unlike the checks above, this throws ArgumentException when the y axis is not found, so
        /// callers that reach it without a y axis fail.
        /// </summary>
        protected TransAsFFTAxisMode GetFFTYAxisMode()
        {
            CartesianAxisScaling yAx = YAxis;

            TransASFFTYAxis tAx = (TransASFFTYAxis)((TransASFFTPlot)Plot).FindYAxis(yAx);
            if (tAx == null)
            {
                throw new ArgumentException("GetScaledBMode(): yAxis must not be null");
            }
            return tAx.FFTYAxisMode;
        }
        #endregion
    }

    

}
