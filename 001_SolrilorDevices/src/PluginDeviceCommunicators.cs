/*
 * Searches the entry assembly's folder and all of its subfolders for exe and dll files, and tries
 * to load each one as a plugin of IDeviceCommunicator. Loaded plugins and the types they expose
 * collect in two static lists that live as long as the process. InitList can therefore be called
 * again, and it only adds files that were not loaded before. CommunicatorTypes wraps the type list
 * in a read-only view, so the view shows types added later.
 */
using Solrilor.Devices.Finder;
using Solrilor.Devices.Layout;
using Solrilor.Utils.Plugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Solrilor.Devices
{
    #region Plugin-Klassen 
    public class PluginDeviceCommunicators
    {
        #region Properties

        static readonly List<Type> _list = new List<Type>();
        public static IList<Type> CommunicatorTypes => new ReadOnlyCollection<Type>(_list);

        #endregion

        #region List<Plugin<IDeviceCommunicator>>

        static readonly List<Plugin<IDeviceCommunicator>> _plugins = new List<Plugin<IDeviceCommunicator>>();
        #endregion

        #region Methods  

        public static void InitList(string searchPattern = null)
        {
            // The entry assembly's CodeBase is turned into a local file path, and its directory
            // becomes the search root.
            var path = new Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath;

            if (string.IsNullOrEmpty(searchPattern))
                searchPattern = "*.*";

            // Pfad zu Assembly-Location
            var dir = Path.GetDirectoryName(path);

            // get all dll-files from all subdirectories
            var files = Directory.GetFiles(dir, searchPattern, SearchOption.AllDirectories)
                .Where(file => file.ToLower().EndsWith("exe") || file.ToLower().EndsWith("dll"));

            // The extension filter runs after the search pattern, so a pattern that matches no exe
            // or dll names yields no files at all.
            foreach (var file in files)
            {
                // schon geladene plugins überspringen
                var p = _plugins.Find(item => item.Filename.Equals(file, StringComparison.OrdinalIgnoreCase));
                if (p != null)
                    continue;
                var config = new PluginConfiguration()
                {
                    Filepath = file,
                    //Plugin version check in DeviceFinder
                    EnableCreateInstance = false,
                };
                // A file for which TryLoad returns null is not recorded, so it is tried again on
                // the next call.
                var plugin = Plugin<IDeviceCommunicator>.TryLoad(config);
                if (plugin != null)
                {
                    _plugins.Add(plugin);
                    // Each loaded plugin's types join the shared list exposed by
                    // CommunicatorTypes.
                    _list.AddRange(plugin.Types);
                }
            }
        }
        #endregion
    }
    #endregion
}
