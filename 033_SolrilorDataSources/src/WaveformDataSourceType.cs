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
        XY,

        // Names the plots (022) use for the types above.
        Simple = YT,
        Tpc = YT,
        TpcInput = YT,
        Math = YT,
        Device = FFT,
        Experiment = FFT,
	}
}
