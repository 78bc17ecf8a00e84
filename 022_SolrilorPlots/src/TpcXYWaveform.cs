/*
 * Shows as an XY waveform either a live input chosen by device index, board letter and input
 * number, or any data source passed in. The legend prefers the name from the source's amplitude
 * metadata and falls back to the source name. Clone rebuilds the waveform according to the math
 * type of the last linked source: a plain input is recreated, an inverse-FFT source is looked up
 * in TpcDataSourceManager, and an unlocated one is replaced by an uninitialized placeholder.
 * GetDescription and Clone cast DataSource to TpcInputDataSource, so they expect that type
 * whenever a source is present.
 */
using System;
using System.Runtime.CompilerServices;
using Solrilor.DataSources;
using Solrilor.MeasurementMetaData;

namespace Solrilor.Plots
{
    public class TpcXYWaveform : TpcXYWaveformBase
    {
        public TpcXYWaveform(int deviceIndex, char boardAddress, int inputNumber)
        {   
            DataSource = new TpcInputDataSource(deviceIndex, boardAddress, inputNumber);
            DefaultXAxis = true;
        }

        /// <summary>
        /// The parameter shadows the inherited property, hence the explicit this.
        /// </summary>
        public TpcXYWaveform(Solrilor.DataSources.WaveformDataSource DataSource)
        {
            this.DataSource = DataSource;
            DefaultXAxis = true;
        }

        public override string LegendText
        {
            get
            {
                if (Disposed)
                    return "";
                // GetAmplitudeMetaData is called again for the name; a non-critical exception from
                // either call yields the source name, or "" when there is no source.
                try
                {
                    AmplitudeMetaData metadata = DataSource.GetAmplitudeMetaData();
                    if (metadata == null)
                        return DataSource.Name;
                    else
                        return DataSource.GetAmplitudeMetaData().Name;
                }
                catch (Exception e)
                {
                    // Critical exceptions are rethrown rather than turned into a legend.
                    if (Solrilor.Controls.CrashReport.UnhandledExceptionHandler.IsCriticalException(e))
                        throw;
                    if (DataSource != null)
                        return DataSource.Name;
                    return "";
                }
            }
        }

        /// <summary>
        /// A plain flag that nothing in this class reads or sets.
        /// </summary>
        private bool _NewDataFlag = false;
        public bool NewDataFlag
        {
            get { return _NewDataFlag; }
            set { _NewDataFlag = value; }
        }

        /// <summary>
        /// Any math type other than None or InverseFFT throws. A null last linked source makes the
        /// first check itself fail.
        /// </summary>
        public override TpcWaveformBase Clone()
        {
            WaveformDataSource originalDataSource = DataSource.LastLinkedDataSource;
            if (originalDataSource.MathType == CalculationType.None)
            {
                TpcInputDataSource tpcDataSource = (TpcInputDataSource)DataSource;
                // A new input source is created for the same device, board and input, and the X
                // data source object is shared.
                TpcXYWaveform displayWave = new TpcXYWaveform(tpcDataSource.DeviceIndex, tpcDataSource.BoardAddress, tpcDataSource.InputNumber);
                WaveformDescription description = this.GetDescription();
                displayWave.SetProperties(description);
                displayWave.SetXDataSource(this.XDataSource);
                return displayWave;
            }
            else if (originalDataSource.MathType == CalculationType.InverseFFT)
            {
                TpcInputDataSource tpcDataSource = (TpcInputDataSource)DataSource;
                // Reuses a source already registered for this input with InverseFFT; the cast
                // still requires DataSource to be a TpcInputDataSource.
                WaveformDataSource fftDataSource = TpcDataSourceManager.Instance.SearchDataSource(
                    tpcDataSource.DeviceIndex, tpcDataSource.BoardAddress, tpcDataSource.InputNumber, CalculationType.InverseFFT);
                if (fftDataSource != null)
                {
                    TpcXYWaveform displayWave = new TpcXYWaveform(fftDataSource);
                    WaveformDescription description = this.GetDescription();
                    displayWave.SetProperties(description);
                    displayWave.SetXDataSource(this.XDataSource);
                    return displayWave;
                }
                else
                {
                    // When no inverse-FFT source is found, the clone is built on an uninitialized
                    // placeholder source carrying the description, and the description is still
                    // copied. This path does not copy the X data source.
                    WaveformDescription description = this.GetDescription();
                    TpcInputDataSource stubDataSource = new TpcInputDataSource();
                    stubDataSource.IsInitialized = false;
                    stubDataSource.Description = description;
                    TpcXYWaveform displayWave = new TpcXYWaveform(stubDataSource);
                    // The description is fetched a second time for SetProperties.
                    WaveformDescription ddescription = this.GetDescription();
                    displayWave.SetProperties(ddescription);
                    return displayWave;
                }
            }
            else
                throw new Exception("TpcXYWaveform: Can't clone this waveform");
        }

        public override Solrilor.DataSources.WaveformDescription GetDescription()
        {
            if (Disposed)
                return new Solrilor.DataSources.WaveformDescription();
            WaveformDescription description = base.GetDescription();
            if (DataSource == null)
                return description;
            // A null source was handled above, so only the cast can fail here.
            TpcInputDataSource tpcDataSource = (TpcInputDataSource)DataSource;
            description.DeviceIndex = tpcDataSource.DeviceIndex;
            // Stores the board as a zero-based offset from 'A'; for example, 'C' gives 2.
            description.Board = tpcDataSource.BoardAddress - 'A';
            description.Input = tpcDataSource.InputNumber;
            description.WaveformType = WaveformType.XY;
            description.ShowMarker = false;
            description.ReferenceID = LastLinkedDataSource.UniqueDataSourceID;
            description.SetChannelName();
            // The reference ID and math type come from the last linked source, so an inverse-FFT
            // waveform records InverseFFT, which Clone later branches on.
            description.MathType = LastLinkedDataSource.MathType;
            description.DefaultXAxis = DefaultXAxis;
            return description;
        }

        /// <summary>
        /// XY waveforms report no block range, so both outputs are always -1.
        /// </summary>
        public override void GetBlockIndexes(out int blockStart, out int blockEnd)
        {
            // we report -1 for both <blockStart> and <blockEnd>
            blockStart = -1;
            blockEnd = -1;
        }
    }
}
