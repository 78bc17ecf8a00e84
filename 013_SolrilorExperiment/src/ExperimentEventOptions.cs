using System;

namespace Solrilor.Experiment
{
    /// <summary>
    /// What an experiment event concerns: the whole experiment set file, one of its parts, the
    /// experiment file or the documentation. Flags, so one load can name several parts; the Save
    /// and Load events use the same values.
    /// </summary>
    [Flags]
    public enum ExperimentEventOptions
    {
        SaveExperimentSetFile = 1,
        SaveLayout = 2,
        SaveAutosequence = 4,
        SaveFormulas = 8,
        SaveHardwareSettings = 16,
        SaveColorSettings = 32,
        SaveExperiment = 64,
        LoadDocumentation = 128,
    }
}
