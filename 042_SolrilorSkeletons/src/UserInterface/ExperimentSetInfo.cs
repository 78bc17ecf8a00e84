/*
 * Immutable pair of an experiment set file path and its description, shown in lists by file name
 * alone.
 */
using System.IO;
using Solrilor.Experiment;

namespace Solrilor.Skeletons.UserInterface
{
	public class ExperimentSetInfo
	{
		// -----------------------------------------------------------------------------
		public ExperimentSetInfo(string filepath, string description)
		{
			Filepath = filepath;
			Description = description;
		}

		// -----------------------------------------------------------------------------
		public string Filepath { get; }

		// -----------------------------------------------------------------------------
		public string Description { get; }

		// -----------------------------------------------------------------------------
		public override string ToString()
		{
			// Only the last path segment is shown, e.g. C:\Templates\Empty.zip displays as
			// Empty.zip.
			return Path.GetFileName(Filepath);
		}
	}
}
