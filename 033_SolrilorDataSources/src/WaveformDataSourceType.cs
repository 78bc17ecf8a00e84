namespace Solrilor.DataSources
{
	/// <summary>
	/// Kinds of data source that can back a plotted waveform.
	/// </summary>
	public enum WaveformDataSourceType
	{
        FFT,
        FFTMemory,
        YT,
        YTMemory,
        XY
	}
}
