namespace Solrilor.Experiment
{
    /// <summary>
    /// How ExperimentHandle.LoadFile loads a file: an old all-settings file, and for a formula,
    /// into which editor it goes.
    /// </summary>
    public class LoadSettings
    {
        /// <summary>
        /// The file is an old all-settings file (also when its extension is .lay).
        /// </summary>
        public bool OldAllSettings { get; set; }

        public bool LoadIntoMainEditor { get; set; }

        public bool LoadIntoSeparateFormulaPage { get; set; }

        public bool IsMainEditor { get; set; }
    }
}
