namespace Solrilor.Plots
{
    /// <summary>
    /// Extra description data a waveform collector plug-in carries for its waveforms.
    /// </summary>
    public interface IAdditionalWaveformDescription
    {
    }
}
