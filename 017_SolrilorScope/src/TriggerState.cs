namespace Solrilor.Scope
{
    /// <summary>
    /// Position of a trigger threshold relative to the visible range of the chart.
    /// </summary>
    public enum TriggerState
    {
        /// <summary>
        /// None means the threshold is within the visible range, or that no state applies.
        /// </summary>
        None = 0,
        Above = 1,
        Below = 2
    }
}
