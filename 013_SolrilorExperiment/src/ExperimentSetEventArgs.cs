/*
 * Event data naming an experiment set and, optionally, which of its properties changed. The set is
 * fixed at construction, and PropertyName stays null when the one-argument constructor is used.
 */
using System;

namespace Solrilor.Experiment
{
  public class ExperimentSetEventArgs : EventArgs
  {
    private readonly ExperimentSet _experimentSet;

    public ExperimentSetEventArgs(ExperimentSet set)
    {
      _experimentSet = set;
    }

    public ExperimentSetEventArgs(ExperimentSet set, string propertyName)
    {
      _experimentSet = set;
      PropertyName = propertyName;
    }

    public ExperimentSet ExperimentSet
    {
      get { return _experimentSet; }
    }

    public string PropertyName { get; private set; }
  }
}
