using System;
using System.Collections.Generic;

namespace Solrilor.Experiment
{
    /// <summary>
    /// Asks before an experiment set is saved: Cancel stops the operation that saves, NoSaving
    /// goes on without saving, FilesNotToSave leaves single files out.
    /// </summary>
    public class SavingEventArgs : EventArgs
    {
        public ExperimentSet ExperimentSet { get; set; }

        public bool Cancel { get; set; }

        public bool NoSaving { get; set; }

        public HashSet<string> FilesNotToSave { get; } = new HashSet<string>();
    }
}
