/*
 * Extends a cached image so that a relative file path is resolved against the current experiment
 * directory, while a rooted path is returned unchanged.
 */
using Solrilor.Utils.Language;
using Solrilor.Experiment;

namespace Solrilor.Plots
{
    /// <summary>
    /// Class ExtCachedImage
    /// A relative filepath is resolved against the experiment directory.
    /// </summary>
    public class ExtCachedImage : CachedImage
    {
        public ExtCachedImage(ImageElement element)
            : base(element)
        { }

        public override string Filepath
        {
            get
            {
                string absoluteFilepath = base.Filepath;
                // For example, a relative "img\a.png" becomes the experiment path joined with it.
                if (!System.IO.Path.IsPathRooted(absoluteFilepath))
                    absoluteFilepath = System.IO.Path.Combine(ExperimentHandle.ExperimentPath, absoluteFilepath);
                return absoluteFilepath;
            }
        }
    }
}
