namespace Solrilor.Experiment
{
    /// <summary>
    /// Whether the experiment dialogs open an existing experiment or create a new one.
    /// </summary>
    public enum ExperimentFormMode
    {
        Open,
        Create,
    }
}
