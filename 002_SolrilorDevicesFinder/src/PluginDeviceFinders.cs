/*
 * Collects IDeviceFinder instances from plugin assemblies in the entry executable's directory
 * tree. InitList walks that directory and its subdirectories and tries to load each file whose
 * name ends in exe or dll as a plugin. It appends every loaded plugin's instances to a shared
 * static list, which Finders exposes read-only.
 */
using Solrilor.Utils.Plugin;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Solrilor.Devices.Finder
{
    public static class PluginDeviceFinders
    {
        private static readonly List<IDeviceFinder> _list = new List<IDeviceFinder>();
        private static readonly List<Plugin<IDeviceFinder>> _plugins = new List<Plugin<IDeviceFinder>>();

        /// <summary>
        /// Wraps the live list rather than copying it, so a view obtained earlier also shows
        /// finders added by later InitList calls.
        /// </summary>
        public static IList<IDeviceFinder> Finders => new ReadOnlyCollection<IDeviceFinder>(_list);

        public static void InitList(string searchPattern = null)
        {
            // CodeBase is a URI; its local path is the file path on every platform.
            var codebase = new System.Uri(System.Reflection.Assembly.GetEntryAssembly().CodeBase).LocalPath;

            if (string.IsNullOrEmpty(searchPattern))
            {
                // A null or empty pattern matches every file, and the exe/dll filter below still
                // applies.
                searchPattern = "*.*";
            }

            codebase = System.IO.Path.GetDirectoryName(codebase);
            foreach (var file in System.IO.Directory.GetFiles(codebase,
                searchPattern,
                System.IO.SearchOption.AllDirectories).Where(file => file.ToLower().EndsWith("exe") || file.ToLower().EndsWith("dll")))
            {
                // The case-insensitive filename check skips plugins already loaded, so calling
                // InitList again adds no duplicates. A file whose TryLoad returned null is tried
                // again.
                if (_plugins.Find(item => item.Filename.Equals(file, System.StringComparison.OrdinalIgnoreCase)) == null)
                {
                    var plugin = Plugin<IDeviceFinder>.TryLoad(file);
                    if (plugin != null)
                    {
                        _plugins.Add(plugin);
                        _list.AddRange(plugin.Instances);
                    }
                }
            }
        }
    }
}
