using Solrilor.Utils;


namespace Solrilor.Plots
{
    /// <summary>
    /// Modus bestimmt, wie X-Achsen Beschriftung sein soll
    /// </summary>
    public enum TransAsXAxisMode
    {
        /// <summary>
        /// The two Samples modes label the x axis in sample numbers, and the Time modes label it in
        /// time from the chosen zero point.
        /// </summary>
        SamplesZeroAtFirstSampleOverlay,
        SamplesZeroAtTriggerOverlay,
        TimeZeroAtFirstSample,
        TimeZeroAtTrigger,
        TimeZeroAtMeasurementStart,
        /// <summary>
        /// Wall-clock time with no zero point.
        /// </summary>
        AbsoluteTime
    }
}
