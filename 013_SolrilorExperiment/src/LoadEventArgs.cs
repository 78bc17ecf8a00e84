/*
 * Event data for loading an experiment. Handlers fill in the set and the parts to load: layout,
 * autosequence, formulas, hardware and color settings. Each non-empty value also adds its matching
 * flag to Options, which is only writable inside the class. Flags are only ever added, never
 * cleared, even when a value is later set back to null or empty.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.Experiment
{
  public class LoadEventArgs : EventArgs
  {
    private ExperimentSet _experimentSet;
    private ExperimentEventOptions _options;
    private string _layout = null;
    private bool _loadDocumentation = false;
    private string _autosequence = null;
    private List<string> _formulas = new List<string>();
    private string _hardwareSettings = null;
    private string _colorSettings = null;
    private bool _cancel;
    private bool _isConvertedFile;
    /// <summary>
    /// Starts as a fresh instance, so it is non-null unless a caller replaces it.
    /// </summary>
    private LoadSettings _data = new LoadSettings();
    /// <summary>
    /// Starts true, so a load counts as successful unless something sets it false.
    /// </summary>
    private bool _loadSuccessfull = true;

    public LoadEventArgs()
    {
    }

    /// <summary>
    /// Goes through the property, so a non-null set also adds SaveExperimentSetFile.
    /// </summary>
    public LoadEventArgs(ExperimentSet experimentSet)
    {
      ExperimentSet = experimentSet;
    }

    public ExperimentEventOptions Options
    {
      get { return _options; }
      private set { _options = value; }
    }

    public ExperimentSet ExperimentSet
    {
      get { return _experimentSet; }
      set
      {
        _experimentSet = value;
        if (_experimentSet != null)
          Options |= ExperimentEventOptions.SaveExperimentSetFile;
      }
    }

    public string Layout
    {
      get { return _layout; }
      set
      {
        _layout = value;
        // For example, setting Layout to "" stores it but leaves Options unchanged.
        if (!String.IsNullOrEmpty(_layout))
          Options |= ExperimentEventOptions.SaveLayout;
      }
    }

    public bool LoadDocumentation
    {
      get { return _loadDocumentation; }
      set { _loadDocumentation = value; }
    }

    public string Autosequence
    {
      get { return _autosequence; }
      set
      {
        _autosequence = value;
        if (!String.IsNullOrEmpty(_autosequence))
          Options |= ExperimentEventOptions.SaveAutosequence;
      }
    }

    /// <summary>
    /// Null or empty paths are ignored and duplicates are kept. Each accepted path adds
    /// SaveFormulas.
    /// </summary>
    public void AddFormula(string filepath)
    {
      if (String.IsNullOrEmpty(filepath))
        return;
      _formulas.Add(filepath);
      Options |= ExperimentEventOptions.SaveFormulas;
    }

    /// <summary>
    /// A read-only view of the live list, so later AddFormula calls show up in it.
    /// </summary>
    public IReadOnlyCollection<string> Formulas => _formulas;

    public string HardwareSettings
    {
      get { return _hardwareSettings; }
      set
      {
        _hardwareSettings = value;
        if (!String.IsNullOrEmpty(_hardwareSettings))
          Options |= ExperimentEventOptions.SaveHardwareSettings;
      }
    }

    public string ColorSettings
    {
      get { return _colorSettings; }
      set
      {
        _colorSettings = value;
        if (!String.IsNullOrEmpty(_colorSettings))
          Options |= ExperimentEventOptions.SaveColorSettings;
      }
    }

    public bool Cancel
    {
      get { return _cancel; }
      set { _cancel = value; }
    }

    public bool IsConvertedFile
    {
      get { return _isConvertedFile; }
      set { _isConvertedFile = value; }
    }

    public LoadSettings Data
    {
      get { return _data; }
      set { _data = value; }
    }

    public bool LoadSuccessfull
    {
      get { return _loadSuccessfull; }
      set { _loadSuccessfull = value; }
    }
  }
}
