/*
 * Event data for a create operation that carries the experiment options involved and whether
 * creation succeeded, both as plain read-write values with no checks.
 */
using System;

namespace Solrilor.Experiment
{
  public class CreateEventArgs : EventArgs
  {
    private ExperimentEventOptions _options;
    private bool _successfullyCreated;

    public CreateEventArgs()
    {
    }

    public ExperimentEventOptions Options
    {
      get { return _options; }
      set { _options = value; }
    }

    public bool SuccessfullyCreated
    {
      get { return _successfullyCreated; }
      set { _successfullyCreated = value; }
    }
  }
}
