using System;

namespace Solrilor.Experiment
{
    /// <summary>
    /// Lets the program forbid writing into an experiment set (e.g. in viewer mode).
    /// </summary>
    public class CheckSavingEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
