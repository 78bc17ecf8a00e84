namespace Solrilor.Experiment
{
    /// <summary>
    /// What goes along when an experiment is created from the current one or its set is finalized:
    /// the data and expression folders, the formulas and the system information.
    /// </summary>
    public class ExperimentSettings
    {
        public bool IncludeDataFolder { get; set; }

        public bool IncludeExpressionFolder { get; set; }

        public bool IncludeFormulas { get; set; }

        public bool IncludeSystemInfos { get; set; }
    }
}
