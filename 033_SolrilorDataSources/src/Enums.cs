namespace Solrilor.DataSources
{
    /// <summary>
    /// File formats available for saving measurements.
    /// </summary>
    public enum FileSaveFormat
    {
        TPC,
        HDF
    }

    public enum MeasureType
    {
        Time,
        Amplitude,

        // Names the plots' arrow indicators (022) use.
        XMeasure = Time,
        YMeasure = Amplitude,
    }

    public enum RefChangeType
    {
        Removed,
        Added,
        DataChanged,
        NameChanged
    }

    /// <summary>
    /// How the time axis is labelled: relative to the trigger or in sample indices.
    /// </summary>
    public enum TimeAxisType
    {
        None,
        ZeroAtTrigger,
        Samples,

        // Absolute seconds the formula editor (025) asks for; looked up as relative time.
        UtcSeconds,
        LocalSeconds,

        // Names the plots (022) and formula editor (025) use for the types above.
        Relative = None,
        Normal = None,
        Seconds = None,
        TimeZeroAtStart = None,
        TimeZeroAtTrigger = ZeroAtTrigger,
        SampleOfSegmentZeroAtTrigger = Samples,
    }

    public enum TransAsFFTAxisMode
    {
        None,
        Lin,
        Log,
        Phase,
        dBUnit,

        // A linear axis the plots' Y axis (022) tells from Lin.
        FFTmVLin,

        // Names the plots (022) and formula editor (025) use for the modes above.
        MagnitudeLinear = Lin,
        Amplitude = Lin,
        FFTmVGrad = Phase,
        DecibelV = dBUnit,
        Amplitude_dB = dBUnit,
    }

    /// <summary>
    /// Which part of a stored spectrum a request asks for: the amplitude (block 0) or the phase
    /// (block 1).
    /// </summary>
    public enum DisplayAxis
    {
        Real,
        Phase,
    }
}
