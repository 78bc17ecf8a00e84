namespace Solrilor.FFT
{
    /// <summary>Scale of an amplitude spectrum.</summary>
    public enum FFTAmplitudeScaling
    {
        /// <summary>Raw FFT magnitudes.</summary>
        None,
        /// <summary>Peak amplitude of each sine.</summary>
        Peak,
        /// <summary>RMS amplitude (peak / sqrt 2).</summary>
        RMS,
        /// <summary>Peak amplitude squared.</summary>
        Power,
        /// <summary>RMS amplitude squared.</summary>
        SqrRms,

        // Names the plots (022), data sources (033) and scalar tables (067) use for the same scales.
        V = Peak,
        Magnitude = Peak,
        Amplitude = Peak,
        Vrms = RMS,
        VRMS = RMS,
        AmplitudeRms = RMS,
        RootMeanSquare = RMS,
        V2 = Power,
        Vrms2 = SqrRms,
        MeanSquare = SqrRms,
        PowerDensity = SqrRms,
    }
}
