namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Defines the task rule.
    /// </summary>
    public enum TaskRule
    {
        /// <summary>
        /// Only once
        /// </summary>
        Single,

        /// <summary>
        /// Continous repetition
        /// </summary>
        Repeat,

        /// <summary>
        /// Explicit intervals
        /// </summary>
        Interval,

        /// <summary>
        /// Externally defined, eg. AutoSequence
        /// </summary>
        Remote
    }
}
