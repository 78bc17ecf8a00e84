namespace Solrilor.Plots
{
    /// <summary>
    /// Scaling of a Y axis: linear or logarithmic.
    /// </summary>
    public enum AxisMode
    {
        Lin,
        Log
    }
}
