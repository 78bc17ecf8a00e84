/*
 * An experiment file attachment that sets its file description on construction and stores the path
 * of an experiment set file.
 */
using Solrilor.Utils;

namespace Solrilor.Experiment
{
  public class ExperimentFile : FileAttachement<string>
  {
    private string _experimentSetFile;

    public ExperimentFile()
    {
      InitializeFileDescription(1, 0, 0, 0, "Solrilor AG", "04.11.2014", "Contains experiment related files");
    }

    /// <summary>
    /// Chains to the parameterless constructor so the description is initialized before the set
    /// file path is stored.
    /// </summary>
    public ExperimentFile(string experimentSetFile)
      : this()
    {
      ExperimentSetFile = experimentSetFile;
    }

    public string ExperimentSetFile
    {
      get { return _experimentSetFile; }
      set { _experimentSetFile = value; }
    }
  }
}
