namespace Solrilor.Plots
{
    /// <summary>
    /// An FFT waveform of a file that already holds a spectrum (.tps5, or FFT data of a .tdp
    /// file): the whole first block is shown as it is stored, not transformed from a time window.
    /// </summary>
    public class TpcFftSpectrumFileWaveform : TpcFftFileWaveform
    {
        public TpcFftSpectrumFileWaveform(string filePath, int measurementIndex, int channelIndex)
            : base(filePath, measurementIndex, channelIndex)
        {
        }

        public override TpcWaveformBase Clone()
        {
            var description = GetDescription();
            var waveform = new TpcFftSpectrumFileWaveform(description.FilePath, description.MeasurementIndex, description.ChannelIndex);
            waveform.SetProperties(description);
            return waveform;
        }
    }
}
