namespace Solrilor.Plots
{
    /// <summary>
    /// State of a scalar table cell as <see cref="CellValue"/> reports it.
    /// </summary>
    public enum CellState
    {
        Unknown,
        Value,
        Error,
        Waiting
    }
}
