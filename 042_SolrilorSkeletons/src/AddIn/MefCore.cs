/*
 * Discovers add-in controls with MEF and exposes them as lazily created IAddIn exports with
 * metadata. LoadPluginsAsync gathers directories from uninstall entries in the machine registry,
 * from the caller's list and from a Plugins folder beside the entry assembly. It turns each
 * directory tree into DLL and EXE catalogs inside one aggregate catalog, adds the entry assembly,
 * then composes this instance to fill ControlList. While that runs, an AssemblyResolve handler
 * searches the executable's folder tree for dependencies by file name. ControlList stays null
 * until loading finishes; FindPlugin and RemoveAddIn then work on it, and Dispose releases the
 * container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Solrilor.AddIn;
using Solrilor.Utils;

namespace Solrilor.Skeletons.AddIn
{
	/// <summary>
	/// Core element of MEF. Instances of the objects you want to inject are created here.
	/// </summary>
	public class MefCore : IDisposable
    {
        /// <summary>
        /// Every directory turned into catalogs, each recorded once; it feeds the PluginPaths
        /// property and is never cleared.
        /// </summary>
        private readonly List<string> _pluginPaths = new List<string>();
        /// <summary>
        /// Stays null at design time, because only the constructor's non-design-time branch creates
        /// it.
        /// </summary>
        private PluginTracer _tracer;
	    
		/// <summary>
		/// Built over _aggregationCatalog, so catalogs added to the aggregate later are visible
		/// when ComposePlugins runs.
		/// </summary>
		private CompositionContainer _container;
		private AggregateCatalog _aggregationCatalog;

		/// <summary>
		/// Importing plugin controls of type IAddIn.
		/// </summary>
		[ImportMany]
		private List<Lazy<IAddIn, IAddInMetaData>> _controlList; 

		/// <summary>
		/// Generate plugin catalog
		/// </summary>
		public MefCore()
		{
		    // Only outside the designer is a tracer created, so at design time Tracer returns
		    // null.
		    if (!ControlHelper.DesignTime)
		    {
                _tracer = new PluginTracer("Plugins", SourceLevels.All);
            }

			// Create CompositionContainer
			_aggregationCatalog = new AggregateCatalog();
			// The aggregate starts empty; LoadPluginsAsync adds all catalogs before composing.
			_container = new CompositionContainer(_aggregationCatalog);
		}

		/// <summary>
		/// Returns list of plugin controls
		/// </summary>
		public List<Lazy<IAddIn, IAddInMetaData>> ControlList
		{
			// Null until ComposePlugins has filled the ImportMany field.
			get { return _controlList; }
		}

		/// <summary>
		/// Compose plugins
		/// </summary>
		private void ComposePlugins()
		{
			// Compose the parts
			_container.ComposeParts(this);
		}

        /// <summary>
        /// Get list of searched plugin paths
        /// </summary>
        public List<string> PluginPaths
        {
            get { return _pluginPaths; }
        }

        /// <summary>
        /// Get tracer
        /// </summary>
        public PluginTracer Tracer
        {
            get { return _tracer; }
        }

        /// <summary>
        /// This function tries to find an assembly with the specified name within
        /// the subfolders of the current application path.
        /// </summary>
        private Assembly currentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Searches downward from the folder of the running executable, including that folder
            // itself.
            string startPath = Path.GetDirectoryName(Application.ExecutablePath);
            string name = args.Name;
            string[] strList = name.Split(',');
            string assemblyName = strList[0] + ".dll";
            string fileName = LookForFile(startPath, assemblyName);
            if (!string.IsNullOrEmpty(fileName))
            {
                return Assembly.LoadFrom(fileName);
            }

            // Returning null tells the runtime this handler could not resolve the assembly.
            return null;
        }

        #region IDisposable implementation.

        /// <summary>
        /// Releases all used memory
        /// </summary>
        public void Dispose()
        {
            // Disposing the container also releases the parts it created; the list is cleared
            // afterwards so no stale exports stay reachable.
            if (_container != null)
            {
                _container.Dispose();
            }

            if (_controlList != null)
            {
                _controlList.Clear();
            }
        }

        #endregion

        /// <summary>
        /// Depth first: all files of a directory are checked before any subdirectory, and the first
        /// match wins. The name comparison is ordinal and case-sensitive, so "plugin.core.dll" does
        /// not match "Plugin.Core.dll".
        /// </summary>
        private string LookForFile(string path, string assemblyName)
        {
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                string currentAssemblyName = Path.GetFileName(file);
                if (currentAssemblyName.Equals(assemblyName))
                {
                    return file;
                }
            }

            string[] dirs = Directory.GetDirectories(path);
            foreach (string dir in dirs)
            {
                string currentFileName = LookForFile(dir, assemblyName);
                if (!string.IsNullOrEmpty(currentFileName))
                {
                    return currentFileName;
                }
            }

            return null;
        }

        /// <summary>
        /// Find plugin.
        /// </summary>
        /// <param name="uid">The uid.</param>
        /// <returns></returns>
        public IAddIn FindPlugin(string uid)
        {
            if (ControlList == null)
                return null;

            // Reading Value creates each export in turn until one matches. The uid must use the
            // lowercase hyphenated Guid form, for example "3f2504e0-4f89-11d3-9a0c-0305e82c3301",
            // because the comparison is exact.
            var plugin = ControlList.Find(item => item.Value.GetType().GUID.ToString().Equals(uid));
            if (plugin != null)
            {
                return plugin.Value;
            }

            return null;
        }

        /// <summary>
		/// Load plugins from paths
		/// </summary>
        public async Task LoadPluginsAsync(List<string> pluginPaths)
		{
		    Tracer.Trace(TraceEventType.Information, "Start loading plugins...");
		    // The work runs on a pool thread; ConfigureAwait(false) keeps the continuation off the
		    // UI context, which would otherwise be blocked by the waiting caller.
		    await Task.Run(() =>
		    {
                AppDomain domain = AppDomain.CurrentDomain;
                // The handler is attached only while catalogs are built and parts composed, when
                // plugin dependencies are loaded.
                domain.AssemblyResolve += currentDomain_AssemblyResolve;

                // First search all plugins paths from the registry.
                Microsoft.Win32.RegistryKey localMachine = null;
                Microsoft.Win32.RegistryKey key = null;
                try
                {
                    // The 64-bit view is read explicitly so a 32-bit process still sees the 64-bit
                    // uninstall entries.
                    localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine,
                        Microsoft.Win32.RegistryView.Registry64);
                    key = localMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
                    // Two value names mark an installation as a plugin: one tied to this product,
                    // e.g. "issolrilorplugin", and a general "isplugin".
                    string pluginInstalledKey = string.Format("is{0}plugin", ApplicationInfo.AssemblyProduct.ToLower());
                    string pluginGeneralInstalledKey = "isplugin";
                    // No uninstall key (Mono's registry has none) means no installed plugins.
                    string[] keyNames = key != null ? key.GetSubKeyNames() : new string[0];
                    foreach (string keyName in keyNames)
                    {
                        // Only uninstall subkeys whose names end in "_is1" are examined.
                        if (keyName.EndsWith("_is1"))
                        {
                            Microsoft.Win32.RegistryKey currentKey = key.OpenSubKey(keyName);

                            string[] valueNames = currentKey.GetValueNames();
                            foreach (string valueName in valueNames)
                            {
                                // Either of the two value names marks the entry, matched without
                                // regard to case.
                                if (valueName.ToLower().Equals(pluginInstalledKey, StringComparison.OrdinalIgnoreCase)
                                    || valueName.ToLower().Equals(pluginGeneralInstalledKey, StringComparison.OrdinalIgnoreCase))
                                {
                                    object keyValue = currentKey.GetValue(valueName);
                                    if (keyValue != null)
                                    {
                                        string keyValueString = keyValue.ToString();
                                        Tracer.Trace(TraceEventType.Information, "Plugin Registry: " + key.Name + "\\" + keyName + ", " + valueName + " = " + keyValueString);
                                        // The value is compared as text, so a DWORD 1 and a string
                                        // "1" both count.
                                        if (keyValueString.Equals("1", StringComparison.OrdinalIgnoreCase))
                                        {
                                            // If an entry has no InstallLocation, the resulting
                                            // exception goes to the catch below and ends the
                                            // registry scan for the remaining entries.
                                            string installLocation = currentKey.GetValue("InstallLocation").ToString();
                                            AddPluginPath(installLocation);
                                        }
                                    }
                                }
                            }

                            currentKey.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A registry failure is only traced; the caller's paths and the local Plugins
                    // folder are still loaded afterwards.
                    Tracer.Trace(TraceEventType.Error, "Error during loading plugin: " + ex.Message + "," + Environment.NewLine
                                                       + "StackTrace: " + ex.StackTrace);
                    ReflectionTypeLoadException ex2 = ex as ReflectionTypeLoadException;
                    if (ex2 != null)
                    {
                        Exception[] loaderExceptions = ex2.LoaderExceptions;
                    }
                }
                finally
                {
                    if (key != null)
                    {
                        key.Close();
                    }
                    if (localMachine != null)
                    {
                        localMachine.Close();
                    }
                }

                // Furthermore, search all given paths.
                foreach (string pluginPath in pluginPaths)
                {
                    AddPluginPath(pluginPath);
                }

                // And add all plugins from the "Plugins" subdirectory of the application folder.
                var assembly = Assembly.GetEntryAssembly();
                var assemblyPath = Path.GetDirectoryName(assembly.Location);
                // With the entry assembly in "C:\App" and a product name "X", this gives
                // "C:\App\Plugins\X"; a missing folder is skipped.
                string localPluginsPath = Path.Combine(assemblyPath, "Plugins", ApplicationInfo.AssemblyProduct);
                if (Directory.Exists(localPluginsPath))
                {
                    AddPluginPath(localPluginsPath);
                }

                // Exports defined in the application itself are found through this catalog.
                _aggregationCatalog.Catalogs.Add(new AssemblyCatalog(assembly));

                // Get plugins
                ComposePlugins();

                // Detached after composition so later resolution requests no longer trigger the
                // folder search.
                domain.AssemblyResolve -= currentDomain_AssemblyResolve;
            }).ConfigureAwait(false); // TabbedSkeleton waits for this task on the UI thread.
		}

        /// <summary>
        /// Add search path of plugin assembly.
        /// </summary>
        /// <param name="pluginPath"></param>
        private void AddPluginPath(string pluginPath)
        {
            // Two catalogs are needed because one DirectoryCatalog takes a single search pattern.
            DirectoryCatalog directoryCatalog1 = new DirectoryCatalog(pluginPath, "*.dll");
            _aggregationCatalog.Catalogs.Add(directoryCatalog1);
            DirectoryCatalog directoryCatalog2 = new DirectoryCatalog(pluginPath, "*.exe");
            _aggregationCatalog.Catalogs.Add(directoryCatalog2);
            // Only the PluginPaths list is deduplicated; the catalogs above are added on each
            // call.
            if (!PluginPaths.Contains(pluginPath))
            {
                PluginPaths.Add(pluginPath);
                Tracer.Trace(TraceEventType.Information, "Adding plugin path '" + pluginPath + "'");
            }
            // Recursion covers the whole tree below the path, not just its direct children.
            AddSubdirectories(pluginPath);

        }

        /// <summary>
        /// Add subdirectories of plugin directory to catalog.
        /// </summary>
        private void AddSubdirectories(string pluginPath)
        {
            // Each subdirectory gets the same DLL and EXE catalogs, then is walked itself, so
            // nesting of any depth is covered.
            string[] dirNames = Directory.GetDirectories(pluginPath);
            foreach (string dirName in dirNames)
            {
                DirectoryCatalog directoryCatalog1 = new DirectoryCatalog(dirName, "*.dll");
                _aggregationCatalog.Catalogs.Add(directoryCatalog1);
                DirectoryCatalog directoryCatalog2 = new DirectoryCatalog(dirName, "*.exe");
                _aggregationCatalog.Catalogs.Add(directoryCatalog2);
                if (!PluginPaths.Contains(dirName))
                {
                    PluginPaths.Add(dirName);
                    Tracer.Trace(TraceEventType.Information, "Adding plugin path '" + dirName + "'");
                }
                AddSubdirectories(dirName);
            }
        }

        /// <summary>
        /// Removes items from pre-defined add-in list.
        /// </summary>
        /// <param name="addIns"></param>
        public void RemoveAddIn(IEnumerable<Lazy<IAddIn, IAddInMetaData>> addIns)
        {
            foreach (var addIn in addIns)
            {
                // Removal compares the Lazy instances themselves, so the items must come from
                // ControlList.
                _controlList.Remove(addIn);
                // Reading Value for the trace creates the export if it had not been created yet.
                Tracer.Trace(
                    TraceEventType.Information,
                    "Removed AddIn '" + addIn.Value.GetType().FullName + "'");
            }
        }
    }
}
