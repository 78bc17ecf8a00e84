namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Defines the type of an interval.
    /// </summary>
    public enum IntervalType
    {
        None = 0,

        Time = 1,

        Samples = 2,

        Blocks = 3,

        /// <summary>
        /// Initialize and Terminate are listed with the interval kinds Time, Samples and Blocks,
        /// which suggests that intervals can also be tied to the start and end of a run.
        /// </summary>
        Initialize = 4,

        Terminate = 5
    }
}
