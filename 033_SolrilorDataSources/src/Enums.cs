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
        Amplitude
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
        Samples
    }

    public enum TransAsFFTAxisMode
    {
        None,
        Lin,
        Log,
        Phase,
        dBUnit,
        FFTmVLin
    }
}
