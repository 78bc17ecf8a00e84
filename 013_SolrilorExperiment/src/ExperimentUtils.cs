using System;
using System.IO;

namespace Solrilor.Experiment
{
    /// <summary>
    /// Tests and completes paths of experiments (folders named *.exp).
    /// </summary>
    public static class ExperimentUtils
    {
        /// <summary>
        /// The path is an existing experiment folder.
        /// </summary>
        public static bool IsExperiment(string path)
        {
            return !String.IsNullOrEmpty(path) && Directory.Exists(path)
                && Path.GetExtension(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
                    .Equals(ExperimentHandle.DirectoryExperimentExtension_Dot, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The path is an existing folder that is no experiment, where a new experiment can be
        /// created.
        /// </summary>
        public static bool IsNonExperiment(string path)
        {
            return !String.IsNullOrEmpty(path) && Directory.Exists(path) && !IsExperiment(path);
        }

        /// <summary>
        /// Gives a name without extension the extension, and a relative name the experiment
        /// folder; e.g. "calc" with ".for" becomes "&lt;ExperimentPath&gt;/calc.for".
        /// </summary>
        public static string AddDefaultExtAndPath(string filepath, string extension)
        {
            if (!Path.HasExtension(filepath))
            {
                filepath += extension;
            }
            return ExperimentHandle.ExtendFilepath(filepath);
        }
    }
}
