/*
 * Event data for a save request. It carries the experiment set and an optional save-as target, the
 * template, save-as, externals and finalized switches, the settings, and a set of file paths to
 * skip.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.Experiment
{
  public class SaveEventArgs : EventArgs
  {
    private ExperimentEventOptions _options;
    private bool _saveAs = false;
    private bool _template = false;
    private bool _includeExternals = false;
    private bool _isFinalized = false;
    private ExperimentSet _experimentSet = null;
    private ExperimentSet _experimentSetAs = null;
    private ExperimentSettings _experimentSettings;

    public SaveEventArgs()
    {
    }

    public ExperimentEventOptions Options
    {
      get { return _options; }
      set { _options = value; }
    }

    public ExperimentSet ExperimentSet
    {
      get { return _experimentSet; }
      set
      {
        _experimentSet = value;
        // This replaces Options outright rather than adding to it, discarding any flags set
        // before. For example, setting SaveLayout and then a non-null set leaves only
        // SaveExperimentSetFile.
        if (_experimentSet != null)
          Options = ExperimentEventOptions.SaveExperimentSetFile;
      }
    }

    public ExperimentSet ExperimentSetAs
    {
      get { return _experimentSetAs; }
      set { _experimentSetAs = value; }
    }

    public bool SaveAsTemplate
    {
      get { return _template; }
      set { _template = value; }
    }

    public bool SaveAs
    {
      get { return _saveAs; }
      set { _saveAs = value; }
    }

    public bool IncludeExternals
    {
      get { return _includeExternals; }
      set { _includeExternals = value; }
    }

    public bool IsFinalized
    {
      get { return _isFinalized; }
      set { _isFinalized = value; }
    }

    public ExperimentSettings ExperimentSettings
    {
      get { return _experimentSettings; }
      set { _experimentSettings = value; }
    }

    /// <summary>
    /// Created once and only mutable in place. Matching uses the default string comparer, so it is
    /// exact and case-sensitive.
    /// </summary>
    public HashSet<string> FilesNotToSave { get; } = new HashSet<string>();

    /// <summary>
    /// True unless the exact path was added to FilesNotToSave.
    /// </summary>
    public bool ShouldSaveFile(string filepath)
    {
      return !FilesNotToSave.Contains(filepath);
    }
  }
}
