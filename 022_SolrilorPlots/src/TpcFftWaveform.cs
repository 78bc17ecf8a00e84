/*
 * Shows an FFT of a live device input, identified by device index, board letter and input number,
 * or of a data source passed in. The device constructor chains an input source to an FFT source
 * and keeps the FFT end. Clone builds an independent chain whose shape depends on the math type at
 * the end of the current chain. GetDescription records the device, board, input, amplitude
 * scaling, reference id and math type so the trace can be rebuilt.
 */
using System;
using Solrilor.Experiment;
using Solrilor.HdfFiles;
using Solrilor.DataSources;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Scales;
using Solrilor.Utils;
using Solrilor.MeasurementMetaData;

namespace Solrilor.Plots
{
    public class TpcFftWaveform : TpcFftWaveformBase
    {
        /// <summary>
        /// The input source feeds the FFT source, and the waveform holds the FFT end.
        /// </summary>
        public TpcFftWaveform(int deviceIndex, char boardAddress, int inputNumber)
        {
            var dataSource = new TpcInputDataSource(deviceIndex, boardAddress, inputNumber);
            var fftDataSource = new TpcFFTDataSource(deviceIndex, boardAddress, inputNumber,
                                                     TpcWaveformBase.ExternDisplayElements.MainGuiSyncCtx);
            dataSource.SetLinkedDataDrain(fftDataSource);
            this.DataSource = fftDataSource;
        }

        /// <summary>
        /// Takes the source as given. Clone passes the head of a new chain here, or a new FFT
        /// source.
        /// </summary>
        public TpcFftWaveform(WaveformDataSource DataSource)
        {
            this.DataSource = DataSource;
        }

        /// <summary>
        /// Create a Clone having its "own Fft DataSource"
        /// </summary>
        public override TpcWaveformBase Clone()
        {
            // We get the last data source in the data source chain i.e., the FFT-Source
            WaveformDataSource lastDataSource = WaveformDataSource.GetLastDataSource(DataSource);
            // For averaging, builds input, FFT and averaging sources in a chain, copies the run
            // limit and starts averaging. The clone holds the input source, the head of that
            // chain.
            if (lastDataSource.MathType == CalculationType.AveragingYT)//CASE 1: Averaging
            {
                var averagingDataSource = (TpcAveragingDataSource)lastDataSource;
                var inputSource = (TpcInputDataSource)this.DataSource;
                var inputSourceClone = new TpcInputDataSource(
                               inputSource.DeviceIndex,
                               inputSource.BoardAddress,
                               inputSource.InputNumber);
                var fftDataSourceClone = new TpcFFTDataSource(inputSource.DeviceIndex,
                               inputSource.BoardAddress,
                               inputSource.InputNumber,
                               TpcWaveformBase.ExternDisplayElements.MainGuiSyncCtx);
                inputSourceClone.SetLinkedDataDrain(fftDataSourceClone);

                var averagingDataSourceClone = new TpcAveragingDataSource(CalculationType.AveragingYT, false, TpcWaveformBase.ExternDisplayElements.MainGuiSyncCtx);
                averagingDataSourceClone.MaxAveragingRuns = averagingDataSource.MaxAveragingRuns;
                averagingDataSourceClone.StartAveraging = true;

                fftDataSourceClone.SetLinkedDataDrain(averagingDataSourceClone);

                //set "our" propererties
                var waveClone = new TpcFftWaveform(inputSourceClone);
                var connol = GetDescription();
                waveClone.SetProperties(connol);
                return waveClone;
            }
            else if (lastDataSource.MathType == CalculationType.RawDataSource)
            {
                //CASE 2: Input data -> Insert MAth in between...
                var inputSource = (TpcInputDataSource)this.DataSource;

                // For a raw input, asks the data source manager for a new FFT source on the same
                // device, board and input.
                var fftDataSource = (TpcFFTDataSource)Solrilor.DataSources.TpcDataSourceManager.Instance.CreateDataSource( 
                    Solrilor.DataSources.WaveformDataSourceType.FFT, 
                    inputSource.DeviceIndex,
                    inputSource.BoardAddress,
                    inputSource.InputNumber,
                    CalculationType.FFT,
                    Plot.WfmDisplay.ExternDisplayElements.MainGuiSyncCtx);
                var waveClone = new TpcFftWaveform(fftDataSource);
                var connol = GetDescription();
                waveClone.SetProperties(connol);
                return waveClone;
            }
            else//FFT src
            {
                //CASE 3: Just clone this one....
                var fftDataSource = (TpcFFTDataSource)lastDataSource;
                // For an FFT end, builds a new waveform through the device constructor with the
                // same addresses.
                var waveClone = new TpcFftWaveform(fftDataSource.DeviceAddress,
                               fftDataSource.BoardAddress,
                               fftDataSource.InputAddress);
                var connol = GetDescription();
                waveClone.SetProperties(connol);

                return waveClone;
            }
        }

        public override bool ShouldShowBlock(int blockNr)
        {
            // Only an input source with an Input consults the per-channel block setting; every
            // other case shows all blocks.
            if (DataSource as TpcInputDataSource != null)
            {
                var tpcInput = (TpcInputDataSource)DataSource;
                if (tpcInput == null || tpcInput.Input == null)
                {
                    return true;
                }
                else
                {
                    return GlobalBlockConf.GetShowBlockForChannel(tpcInput.Input, blockNr);
                }
            }
            else
            {
                return true;// not(file, input)
            }
        }

        public override WaveformDescription GetDescription()
        {
            if (Disposed)
            {
                return new WaveformDescription();
            }
            var connol = base.GetDescription();
            if (DataSource == null)
            {
                return connol;
            }

            if (DataSource is TpcFFTDataSource)
            {
                // The input the FFT source transforms, so that the trace is made anew from it.
                var fftSource = (TpcFFTDataSource)DataSource;
                connol.DeviceIndex = fftSource.DeviceAddress;
                // Board is stored as a zero-based index from its letter, so 'C' - 'A' = 2.
                connol.Board = fftSource.BoardAddress - 'A';
                connol.Input = fftSource.InputAddress;
                connol.WaveformType = WaveformType.FFT;
                connol.ShowMarker = false;
            }
            else
            {
                var tpcInput = (TpcInputDataSource)DataSource;
                connol.WaveformType = WaveformType.FFT;
                connol.DeviceIndex = tpcInput.DeviceIndex;
                connol.Board = tpcInput.BoardAddress - 'A';
                connol.Input = tpcInput.InputNumber;
                connol.ShowMarker = false;
            }
            // When the last linked source is a listener, the scaling is read from it as an FFT
            // source. Otherwise it comes from DataSource when that is the FFT source, or from the
            // input's linked drain.
            if (LastLinkedDataSource.IsListener)
                connol.AmplitudeScaling = ((TpcFFTDataSource)LastLinkedDataSource).AmplitudeScaling;
            else
                if (DataSource is TpcFFTDataSource)
                    connol.AmplitudeScaling = ((TpcFFTDataSource)DataSource).AmplitudeScaling;
                else
                    connol.AmplitudeScaling = ((TpcFFTDataSource)DataSource.LinkedDataDrain).AmplitudeScaling;

            // ReferenceID points at the averaging end when there is one, otherwise at the head of
            // the chain.
            if (WaveformDataSource.IsAveragingSource(LastLinkedDataSource))
            {
                connol.ReferenceID = LastLinkedDataSource.UniqueDataSourceID;
            }
            else
            {
                connol.ReferenceID = DataSource.FirstLinkedDataSource.UniqueDataSourceID;
            }
            // An FFT source keeps its own name; an input source lets the description set the
            // channel name.
            if (DataSource is TpcFFTDataSource)
                connol.ChannelName = ((TpcFFTDataSource)DataSource).Name;//Let us keep the same "name" 
            else
                connol.SetChannelName();

            connol.MathType = LastLinkedDataSource.MathType;
            return connol;
        }


        public override string LegendText
        {
            get
            {
                // The legend is the amplitude metadata name of the last source in the chain. It is
                // empty when disposed, when there is no source or no metadata, or after a
                // non-critical exception; critical exceptions are rethrown.
                if (Disposed) return "";
                try
                {
                    if (DataSource == null) return "";

                    var lastDataSource = WaveformDataSource.GetLastDataSource(DataSource);
                    var ametd = lastDataSource.GetAmplitudeMetaData();
                    if (ametd == null) return "";
                    return ametd.Name;
                }
                catch (Exception e)
                {
                    if (Solrilor.Controls.CrashReport.UnhandledExceptionHandler.IsCriticalException(e)) throw;
                    return "";
                }
            }
        }

        private bool newDataFlag = false;

        public bool NewDataFlag
        {
            get
            {
                return this.newDataFlag;
            }
            set
            {
                this.newDataFlag = value;
            }
        }
    }
}
