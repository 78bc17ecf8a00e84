namespace Solrilor.Plots
{
    /// <summary>
    /// Grid lines drawn in a band: none, major lines only, or major and minor lines.
    /// </summary>
    public enum GridType
    {
        None,
        Major,
        Minor
    }
}
