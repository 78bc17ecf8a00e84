/*
 * Loads a plugin assembly file, collects the types compatible with TPluginIfc and, unless told
 * otherwise, creates one instance of each. The TryLoad methods check PluginSettings to skip
 * ignored or previously failed paths, load into the current AppDomain, and add a file to
 * FailedFiles when loading throws. PeekDataFromInstances instead runs a caller's function on every
 * instance inside another AppDomain, passing inputs and results across with SetData and GetData.
 * It then either unloads that domain or keeps the plugin in a per-domain cache that
 * UnloadPeekedDlls clears.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using Solrilor.Plugin.Utils;

namespace Solrilor.Utils.Plugin
{
    public class Plugin<TPluginIfc> : MarshalByRefObject where TPluginIfc : class
    {
        /// <summary>
        /// _types holds every compatible type found; _instanceList holds the instances created from
        /// them and stays empty when creation is turned off.
        /// </summary>
        private readonly List<TPluginIfc> _instanceList = new List<TPluginIfc>();
        private readonly List<Type> _types = new List<Type>();
        /// <summary>
        /// Cache of plugins kept by PeekDataFromInstances when the domain stays loaded. It is
        /// filled inside the target domain, and static fields are separate per AppDomain, so each
        /// domain fills its own copy.
        /// </summary>
        private static Dictionary<AppDomain, List<Plugin<TPluginIfc>>> _plugins = new Dictionary<AppDomain, List<Plugin<TPluginIfc>>>();
        #region Fields
        private string _filename;
        private LoadedAssemblyHandle _loadedAssembly;
        private TPluginIfc _instance;
        #endregion

        #region CTor & DTor
        private Plugin(string filename)
                    : this(filename, AppDomain.CurrentDomain)
        {
        }

        private Plugin(string filename, AppDomain appDomain)
                : this(filename, null, appDomain)
        {
        }

        private Plugin(string filename, string zipFullname, AppDomain appDomain, bool createInstances = true)
        {
            _filename = filename;
            _loadedAssembly = LoadedAssemblyHandle.LoadAssembly(appDomain, filename, zipFullname);

            // A null handle leaves the plugin with no types or instances.
            if (_loadedAssembly == null)
                return;

            IList<Type> pluginIfcTypes = InspectorTools.SearchCompatibleTypes(_loadedAssembly.Assembly, typeof(TPluginIfc));

            _types.AddRange(pluginIfcTypes);
            if (pluginIfcTypes.Count == 0 || !createInstances)
                return;

            // With exactly one compatible type, its instance is also exposed through Instance;
            // with several, Instance stays null and only Instances holds them. A failing creation
            // or cast propagates to the caller, which for TryLoad marks the file as failed.
            if (pluginIfcTypes.Count == 1)
            {
                Type pluginIfcType = pluginIfcTypes[0];
                _instance = (TPluginIfc)_loadedAssembly.CreateInstanceOfType(pluginIfcType.FullName);
                _instanceList.Add(_instance);
            }
            else
            {
                foreach(Type pluginType in pluginIfcTypes)
                    _instanceList.Add((TPluginIfc)_loadedAssembly.CreateInstanceOfType(pluginType.FullName));
            }
        }
#endregion

        #region Properties
        public bool HasInstances
        {
            get { return _instance != null || _instanceList.Count > 0; }
        }

        public List<TPluginIfc> Instances
        {
            get { return _instanceList; }
        }
        /// <summary>
        /// The compatible types found, also when no instances were made.
        /// </summary>
        public List<Type> Types
        {
            get { return _types; }
        }

        public TPluginIfc Instance
        {
            get { return _instance; }
        }

        public string Filename
        {
            get { return _filename; }
        }

        public Assembly Assembly
        {
            get { return _loadedAssembly.Assembly; }
        }
        #endregion

        #region Static methods
        public static Plugin<TPluginIfc> TryLoad(string filename)
        {
            // Paths under an ignored prefix or already recorded as failed are skipped without
            // touching the file.
            if (PluginSettings.Instance.ContainsPath(filename))
                return null;

            if (PluginSettings.Instance.ContainsFailedFilepath(filename))
                return null;

            try
            {
                var plugin = new Plugin<TPluginIfc>(filename);
                // A file that loads but yields no instance returns null without being recorded, so
                // it is tried again on the next call; only a throw puts it in FailedFiles.
                if(plugin.HasInstances)
                    return plugin;
                return null;
            }
            catch (Exception)
            {
                PluginSettings.Instance.FailedFiles.Add(filename);
                return null;
            }
        }

        /// <summary>
        /// Like TryLoad(filename); without EnableCreateInstance only the compatible types are
        /// listed, and a file with none of them gives null.
        /// </summary>
        public static Plugin<TPluginIfc> TryLoad(PluginConfiguration configuration)
        {
            if (PluginSettings.Instance.ContainsPath(configuration.Filepath) || PluginSettings.Instance.ContainsFailedFilepath(configuration.Filepath))
                return null;

            try
            {
                var plugin = new Plugin<TPluginIfc>(configuration.Filepath, null, AppDomain.CurrentDomain, configuration.EnableCreateInstance);
                return plugin.Types.Count > 0 ? plugin : null;
            }
            catch (Exception)
            {
                PluginSettings.Instance.FailedFiles.Add(configuration.Filepath);
                return null;
            }
        }

        public static List<object> PeekDataFromInstances(string filename, string zipFullname, AppDomain appDomain, Func<TPluginIfc, object> domainCall)
        {
            // Defaults to unloading the domain after the peek.
            return Plugin<TPluginIfc>.PeekDataFromInstances(filename, zipFullname, appDomain, domainCall, true);
        }

        public static List<object> PeekDataFromInstances(string filename, string zipFullname, AppDomain appDomain, Func<TPluginIfc, object> domainCall, bool unloadAfterPeek)
        {
            try
            {
                // The callback captures no locals; it reads these values back with GetData inside
                // the target domain, so they must be stored there first, and the result comes back
                // the same way under "data".
                appDomain.SetData("filename", filename);
                appDomain.SetData("zipFullname", zipFullname);
                appDomain.SetData("domainCall", domainCall);
                appDomain.SetData("unloadAfterPeek", unloadAfterPeek);

                appDomain.DoCallBack(delegate
                {
                    var appDomainInner = AppDomain.CurrentDomain;
                    var pluginInnerFilename = (string)appDomainInner.GetData("filename");
                    var zipInnerFullname = (string)appDomainInner.GetData("zipFullname");
                    var domainInnerCall = (Func<TPluginIfc, object>)appDomainInner.GetData("domainCall");
                    var innerUnload = (bool)appDomainInner.GetData("unloadAfterPeek");

                    Plugin<TPluginIfc> pluginInnerPlugin = null;
                    // When the domain stays loaded, a plugin for the same file is reused from the
                    // cache, so its instances keep their state between peeks; when the domain is
                    // unloaded afterwards, a fresh plugin is built and not cached.
                    if (!innerUnload)
                    {
                        if (_plugins.ContainsKey(appDomainInner))
                        {
                            // The file name match ignores case, e.g. C:\Plugins\A.dll finds a
                            // plugin cached as c:\plugins\a.dll.
                            pluginInnerPlugin = _plugins[appDomainInner].Find(item => item.Filename.ToLower().Equals(pluginInnerFilename.ToLower()));
                        }

                        if (pluginInnerPlugin == null)
                        {
                            pluginInnerPlugin = new Plugin<TPluginIfc>(pluginInnerFilename, zipInnerFullname, appDomainInner);
                            if (_plugins.ContainsKey(appDomainInner))
                            {
                                _plugins[appDomainInner].Add(pluginInnerPlugin);
                            }
                            else
                            {
                                var newList = new List<Plugin<TPluginIfc>>();
                                newList.Add(pluginInnerPlugin);
                                _plugins.Add(appDomainInner, newList);
                            }
                        }
                    }
                    else
                    {
                        pluginInnerPlugin = new Plugin<TPluginIfc>(pluginInnerFilename, zipInnerFullname, appDomainInner);
                    }

                    var retData = new List<object>();
                    // One result per instance, in Instances order; a plugin with no instances
                    // yields an empty list.
                    foreach (var pluginInner in pluginInnerPlugin.Instances)
                    {
                        var returnObject = domainInnerCall(pluginInner);
                        retData.Add(returnObject);
                    }

                    appDomainInner.SetData("data", retData);
                });

                var returnList = (List<object>)appDomain.GetData("data");
                // Unloading here also drops that domain's copy of the plugin cache.
                if (unloadAfterPeek)
                    AppDomain.Unload(appDomain);
                return returnList;
            }
            catch (Exception)
            {
                // Any failure, including one thrown by domainCall, ends in null; the domain is
                // still unloaded when requested, and an error from that is ignored.
                if (unloadAfterPeek)
                {
                    try
                    {
                        AppDomain.Unload(appDomain);
                    }
                    catch (Exception)
                    {
                    }
                }
                return null;
            }
        }

        public static void UnloadPeekedDlls(AppDomain domain)
        {
            // Removes the domain's cache entry from inside that domain, where its copy of _plugins
            // lives, before unloading it.
            domain.DoCallBack(delegate
            {
                var appDomainInner = AppDomain.CurrentDomain;
                if (_plugins.ContainsKey(appDomainInner))
                {
                    _plugins.Remove(appDomainInner);
                }
            });
            AppDomain.Unload(domain);
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// Unloads the whole domain the assembly was loaded into, unless that is the current domain,
        /// then clears the references so HasInstances becomes false.
        /// </summary>
        public void Unload()
        {
            // _types and the assembly handle are kept, so Types and Assembly still answer
            // afterwards.
            if (_loadedAssembly.AppDomain != AppDomain.CurrentDomain)
                AppDomain.Unload(_loadedAssembly.AppDomain);
            _instance = null;
            _filename = null;
            _instanceList.Clear();
        }
        #endregion
    }
}
