using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Utils.Plugin;
using Solrilor.Utils.Collections;

namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Provides an helper for sequence plugin operations.
    /// </summary>
    public class PluginSequences
    {
        /// <summary>
        /// Provides a reference to a plugin container.
        /// </summary>
        private static readonly ListWithEvents<Plugin<AbstractSequence>> plugins = new ListWithEvents<Plugin<AbstractSequence>>();
        /// <summary>
        /// Gets the list plugins.
        /// </summary>
        /// <value>
        /// The list plugins.
        /// </value>
        public static ListWithEvents<Plugin<AbstractSequence>> ListPlugins
        {
            get { return plugins; }
        }

        public static string AssemblyFilepath
        {
            get { return System.Reflection.Assembly.GetExecutingAssembly().Location; }
        }

        /// <summary>
        /// Adds the specified start path.
        /// </summary>
        /// <param name="startPath">The start path.</param>
        public static void Add(string startPath)
        {
            Add(startPath, null);
        }

        /// <summary>
        /// Adds the specified start path.
        /// </summary>
        /// <param name="startPath">The start path.</param>
        /// <param name="searchPattern">The search pattern.</param>
        public static void Add(string startPath, string searchPattern)
        {
            if (startPath.StartsWith("file:"))
            {
                startPath = new Uri(startPath).LocalPath;
            }

            if (string.IsNullOrEmpty(searchPattern))
            {
                // Empty pattern means all files, which are then filtered to executables and
                // libraries below.
                searchPattern = "*.*";
            }
            
            // find files
            var files = from file in System.IO.Directory.GetFiles(startPath, searchPattern, System.IO.SearchOption.AllDirectories)
                        where file.ToLower().EndsWith("exe") || file.ToLower().EndsWith("dll")
                        select file;

            // only add files, which are not already added
            foreach (var file in files)
            {
                // Already loaded files are skipped by exact, case-sensitive filename comparison.
                var p = plugins.Find(item => item.Filename.Equals(file));
                // This assembly itself is excluded so it is not loaded as its own plug-in.
                if (p == null && !file.Equals(AssemblyFilepath, StringComparison.OrdinalIgnoreCase))
                {
                    Plugin<AbstractSequence> plugin = Plugin<AbstractSequence>.TryLoad(file);
                    // Files that are not sequence plug-ins yield null and are skipped.
                    if (plugin != null)
                    { // add
                        plugins.Add(plugin);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the specified list of paths.
        /// </summary>
        /// <param name="startPaths">The start paths.</param>
        public static void AddRange(List<string> startPaths)
        {
            AddRange(startPaths, null);
        }

        /// <summary>
        /// Adds the specified list of paths.
        /// </summary>
        /// <param name="startPaths">The start paths.</param>
        /// <param name="searchPattern">The search pattern.</param>
        public static void AddRange(List<string> startPaths, string searchPattern)
        {
            // load all plugin which were found in the specified locations.
            for (int i = 0; i < startPaths.Count; ++i)
            {
                Add(startPaths[i], searchPattern);
            }
        }
    }
}
