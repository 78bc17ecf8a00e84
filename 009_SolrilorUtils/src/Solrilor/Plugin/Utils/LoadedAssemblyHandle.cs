using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Security.Permissions;
using Solrilor.Utils;
using Solrilor.Utils.Compression;
using Solrilor.Utils.Plugin;
using ClipperLib;
using System.Runtime.Remoting;


namespace Solrilor.Plugin.Utils
{
	/// <summary>
	/// Derives from MarshalByRefObject, so callers in other AppDomains hold a proxy, and member
	/// calls run in the domain that loaded the assembly.
	/// </summary>
	public class LoadedAssemblyHandle : MarshalByRefObject
	{	
		static LoadedAssemblyHandle()
		{
			// specifying a resolver in a static constructor makes sense
			// because this gets executed once in every AppDomain that the 
			// class is loaded in.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
					
			// The dnlib resolver is attached just above, before this load. Any later request for
			// dnlib in this domain is therefore answered from the embedded copy.
			Solrilor.Utils.EmbeddedAssembly.Load("Solrilor.Utils.dnlib.dll", "dnlib.dll");
		}
		
		readonly AppDomain appDomain;
		readonly Assembly assembly;
		readonly string assemblyFileName;
		
		/// <summary>
		/// All state here is static, so every AppDomain that runs this code keeps its own separate
		/// tables.
		/// </summary>
		static class PerAppDomainThings
		{
			static readonly Dictionary<Assembly, AssemblyReferenceResolver> assemblyResolver;
			static readonly Dictionary<string, Dictionary<Assembly, object>> alreadyTested;
			static readonly Dictionary<string, LoadedAssemblyHandle> loadedFiles;
			
			/// <summary>
			/// Runs inside the target AppDomain. args[0] is the file path. args[1] is the entry
			/// name inside a zip, or null or empty for a plain assembly file.
			/// </summary>
			public static object RemoteLoad(object[] args)
			{
				string assemblyFileName = (string) args[0];
				string zipName = (string) args[1];

				// we have to test for already loaded files with the same filename
				// because we don't want to send the crazy assembly reflection objects
				// back to our main AppDomain
				byte[] zipBytes = null;
				if (!String.IsNullOrEmpty(zipName))
				{
					using (ZipContainer zipCheck = ZipContainerManager.OpenZipForRead(assemblyFileName))
					{
						zipBytes = zipCheck.ReadByteArray(zipName);
					}
				}
				var moduleCheck = zipBytes != null
					? dnlib.DotNet.ModuleDefMD.Load(zipBytes, (dnlib.DotNet.ModuleCreationOptions) null)
					: dnlib.DotNet.ModuleDefMD.Load(assemblyFileName, (dnlib.DotNet.ModuleCreationOptions) null);
				var moduleAssembly = moduleCheck.Assembly;
				string moduleFullName = moduleAssembly.FullName;
				lock (loadedFiles)
				{
					LoadedAssemblyHandle alreadyLoaded;
					if (loadedFiles.TryGetValue(moduleFullName, out alreadyLoaded))
					{
						return alreadyLoaded;
					}
				}

				Assembly assembly;
				// Bytes loaded from a zip entry give an assembly with an empty Location. A plain
				// file goes through LoadFile, which loads that exact path without probing.
				if (!String.IsNullOrEmpty(zipName))
					assembly = Assembly.Load(zipBytes);
				else
					assembly = Assembly.LoadFile(assemblyFileName);
				
				LoadedAssemblyHandle result = new LoadedAssemblyHandle(AppDomain.CurrentDomain, assembly, assemblyFileName);
				lock (loadedFiles)
				{
					loadedFiles[moduleFullName] = result;
				}
				return result;
			}
			
			static PerAppDomainThings()
			{
				// specifying a resolver in a static constructor makes sense
				// because this gets executed once in every AppDomain that the 
				// class is loaded in.
				assemblyResolver = new Dictionary<Assembly, AssemblyReferenceResolver>();
				alreadyTested = new Dictionary<string, Dictionary<Assembly, object>>();	// used to avoid infinite check loops
				loadedFiles = new Dictionary<string, LoadedAssemblyHandle>();
				AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(Resolve);
			}

			/// <summary>
			/// Passing null for both arguments removes the entry. Otherwise the entry is replaced
			/// as a whole, so setting a table drops an earlier directory and the reverse.
			/// </summary>
			public static void SetResolveInfo(Assembly assembly, string resolveDirectory, IDictionary<string, string> explicitResolveLocations)
			{
				if (resolveDirectory != null || explicitResolveLocations != null)
				{
					lock (assemblyResolver)
					{
						assemblyResolver[assembly] = new AssemblyReferenceResolver(resolveDirectory, explicitResolveLocations);
					}
				}
				else
				{
					lock (assemblyResolver)
					{
						assemblyResolver.Remove(assembly);
					}
				}
			}
			
			/// <summary>
			/// Depth-first search in which a folder's own files come before its subfolders. The
			/// file name must match exactly, including case. Returns null when nothing matches.
			/// Directory.GetFiles throws if the folder is missing or unreadable.
			/// </summary>
			static string LookForFile(string path, string assemblyName)
			{
				// search in all files
				foreach(string filename in Directory.GetFiles(path))
				{
					if (Path.GetFileName(filename).Equals(assemblyName))
					{
						return filename;
					}
				}
				
				// search recursively in all subdirectories
				foreach(string newpath in Directory.GetDirectories(path))
				{
					string result;
					result = LookForFile(newpath, assemblyName);
					if (!String.IsNullOrEmpty(result))
					{
						return result;
					}
				}
				
				return null;
			}
			
			static List<string> GetLookupPaths()
			{
				List<string> searchPaths = new List<string>();

				//WARNING: This crashes in debug mode since Application.ExecutablePath cannot be called
				//         outside of the main AppDomain
				string executableDirectory = Path.GetDirectoryName(Application.ExecutablePath);
				
				// The executable's folder comes first, so its copies win over copies in plugin
				// folders.
				searchPaths.Add(executableDirectory);
			
				// ensure that the directories we're loading plugins from are also part of our searchPaths
				foreach(string assemblyName in loadedFiles.Keys)
				{
					// Each plugin's folder is added once. For zip loads this is the folder holding
					// the zip.
					string dirName = Path.GetDirectoryName(loadedFiles[assemblyName].AssemblyFileName);
					if (!searchPaths.Contains(dirName))
					{
						searchPaths.Add(dirName);
					}
				}
				
				return searchPaths;
			}
			
			// resolver for plugins we already loaded. Increases the risk of name conflicts, but
			// is necessary for loading modular plugins
			static Assembly Resolve(object sender, ResolveEventArgs args)
			{
				List<AssemblyReferenceResolver> resolvers;
				lock (assemblyResolver)
				{
					resolvers = new List<AssemblyReferenceResolver>(assemblyResolver.Values);
				}
				foreach (AssemblyReferenceResolver resolver in resolvers)
				{
					Assembly resolved = resolver.TryResolve(args);
					if (resolved != null)
					{
						return resolved;
					}
				}

				List<string> searchPaths = GetLookupPaths();

				string assemblyName = args.Name.Split(new char[]{','})[0]+".dll";
				
				foreach(string path in searchPaths)
				{
					string filename;
					filename = LookForFile(path, assemblyName);
					
					if (!String.IsNullOrEmpty(filename))
					{
						return Assembly.LoadFrom(filename);
					}
				}
				
				return null;
			}	
		}
		
		/// <summary>
		/// Resolves references for one assembly. The explicit table is checked first, and only then
		/// the base directory.
		/// </summary>
		class AssemblyReferenceResolver
		{
			readonly string resolveBaseDir;
			readonly IDictionary<string, string> explicitResolve;
			
			// Creates an AssemblyReferenceResolver
			public AssemblyReferenceResolver(string resolveBaseDir, IDictionary<string, string> explicitResolve)
			{
				this.resolveBaseDir = resolveBaseDir;
				this.explicitResolve = explicitResolve;
			}
			
			public Assembly TryResolve(ResolveEventArgs resolveArgs)
			{
				AssemblyName assemblyName;
				assemblyName = new AssemblyName(resolveArgs.Name);
				string[] attemptPaths;
				string specificLocation;
				// Keys must equal the full display name exactly, including version, culture and
				// public key token.
				if (explicitResolve != null && explicitResolve.TryGetValue(assemblyName.FullName, out specificLocation))
				{
					attemptPaths = new string[] {specificLocation};
				}
				else
				{
					if (resolveBaseDir == null)
						return null;
					
					// if there are no cultural information we don't know what to resolve
					if (assemblyName.CultureInfo == null)
						return null;
					
					// Neutral culture tries base\Name.dll, then base\Name\Name.dll. A culture such
					// as "de" tries base\de\Name.dll, then base\de\Name\Name.dll.
					if (assemblyName.CultureInfo.Name.Length == 0)
					{
						attemptPaths = new string[] {Path.Combine(resolveBaseDir, assemblyName.Name + ".dll"),
						                             Path.Combine(Path.Combine(resolveBaseDir, assemblyName.Name), assemblyName.Name + ".dll")
						                            };
					}
					else
					{
						attemptPaths = new string[] {Path.Combine(Path.Combine(resolveBaseDir, assemblyName.CultureInfo.Name), assemblyName.Name + ".dll"),
						                             Path.Combine(Path.Combine(Path.Combine(resolveBaseDir, assemblyName.CultureInfo.Name), assemblyName.Name), assemblyName.Name + ".dll")
						                            };
					}
				}
				// now perform attempts
				foreach(string potentialPath in attemptPaths)
				{
					try
					{
						if (File.Exists(potentialPath))
						{
							AssemblyName foundName = AssemblyName.GetAssemblyName(potentialPath);
							// A file with a matching name is still skipped unless its identity
							// matches the requested reference. In that case the next path is
							// tried.
							if (AssemblyName.ReferenceMatchesDefinition(assemblyName, foundName))
							{
								return Assembly.LoadFrom(potentialPath);
							}
						}
					}
					// some exceptions might happen: it is actually given that at least 
					// one assembly will not be resolved!
					catch(BadImageFormatException)
					{
						// NOTE: Sometimes, the CLR asks for weird assemblies types that cannot be resolved by 
						// simply checking for their filename.
						// Example: XmlSerializersAssembly.1.0.0.0.dll
						// in this case, (hopefully) the assembly will name reference resolved by pinpointing the types
						// directly
					}
					catch(System.IO.FileLoadException)
					{
						// will happen when the assembly file to be loaded is already open in our current AppDomain
						// but with different assembly name (which is possible in the war of assembly name vs file name)
					}
					catch(System.Security.SecurityException)
					{
						// will happen with proper plugins, remind to look for context using the stack trace
					}
				}
				// Returning null leaves the request to other handlers or lets the load fail
				// normally.
				return null;
			}
		}
		
		/// <summary>
		/// When invoked through a proxy, the callback and userData cross the AppDomain boundary.
		/// They must be serializable or MarshalByRefObject.
		/// </summary>
		public delegate object RemoteExecuteCallback(Assembly assembly, object userData);
		
		private LoadedAssemblyHandle(AppDomain appDomain, Assembly assembly, string assemblyFileName)
		{
			this.appDomain = appDomain;
			this.assembly = assembly;
			this.assemblyFileName = assemblyFileName;
		}
		
		// special resolve when we know that the plugin was loaded, but it is uncertain where 
		// a dependency is located...
		// this is specially useful when we're using plugins in a temporary AppDomain and 
		// also need to call functions directly in the main AppDomain problematic
		static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Only dnlib requests are answered here. Everything else returns null so other
			// resolvers can try.
			if (args.Name.Contains("dnlib", StringComparison.OrdinalIgnoreCase))
			{
				return Solrilor.Utils.EmbeddedAssembly.Get(args.Name);
			}

			return null;
		}
		
		public AppDomain AppDomain
		{
			get
			{
				return appDomain;
			}
		}
		
		public Assembly Assembly
		{
			get
			{
				return assembly;
			}
		}
		
		public ObjectHandle ObjectHandleOfAssembly
		{
			get
			{
				// A new handle is created on every read; the receiver unwraps the assembly from
				// it.
				return new ObjectHandle(assembly);
			}
		}
		
		public string AssemblyFileName
		{
			get
			{
				return assemblyFileName;
			}
		}
		
		public interface IRemoteExecutable
		{
			// This object MUST be derived from MarshalByRefObject and all types that are passed
			// and returned must be MarshalByRefObject.
			// One strategy is to strictly use interfaces in the arguments and the returned values
			object Execute(Assembly assembly);
		}

		/// <summary>
		/// Without this override, the default remoting lease would disconnect idle proxies held by
		/// other domains.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.Infrastructure)]
		public override object InitializeLifetimeService()
		{
			//return null means: lifetime is limited by the lifetime of the AppDomain
			//Could also return a MarshallByRefObject for complex sponsoring or lifetime management logic
			return null;
		}
		
		/// <summary>
		/// The load runs inside appDomain and returns a proxy. Null means nothing was loaded there,
		/// and no resolve directory is set.
		/// </summary>
		public static LoadedAssemblyHandle LoadAssembly(AppDomain appDomain, string assemblyFileName, string zipFullname)
		{
			LoadedAssemblyHandle result = (LoadedAssemblyHandle) CrossAppDomainExecute.Invoke(appDomain,
			     new CrossAppDomainDelegateWithArgs(PerAppDomainThings.RemoteLoad), assemblyFileName, zipFullname);
			// note that we cannot proceed with the operation if we could not read the assembly
			// we cannot afford a loss of context if the assembly does not load in our target appDomain
			if (result == null || result.Assembly == null)
			{
				return null;
			}
			
			// A relative path is resolved against this process's current directory. For zip loads
			// the directory is the zip's folder.
			string fileFullName = Path.GetFullPath(assemblyFileName);
			string directory = Path.GetDirectoryName(fileFullName);
			result.SetResolveDirectory(directory);
			return result;
		}
		
		// sets the range of resolution we should use for one specific assembly within the current AppDomain
		// this is useful when we're creating an AppDomain arbitrary and then loading assemblies in here 
		// before executing
		public void SetResolveTable(IDictionary<string, string> locations)
		{
			// we have a native invocation in our appDomain, so no further stuff is needed
			PerAppDomainThings.SetResolveInfo(assembly, null, locations);
		}
		
		// sets the range of resolution we should use for one specific assembly within the current AppDomain
		public void SetResolveDirectory(string directory)
		{
			// we have a native invocation in our appDomain, so no further stuff is needed
			PerAppDomainThings.SetResolveInfo(assembly, directory, null);
		}
		
		// Object handles can be passed back and forth through the framework without serialization
		// This may be helpful in some circumstances
		public ObjectHandle CreateHandleOfType(string typeFullName, params object[] constructorArgs)
		{
			// An unknown name makes assembly.GetType return null, and Activator.CreateInstance
			// then throws ArgumentNullException. Nested types use '+'.
			object resultObj = Activator.CreateInstance(assembly.GetType(typeFullName), constructorArgs);
			// The instance stays in this domain; the caller unwraps the handle to reach it.
			return new ObjectHandle(resultObj);
		}
		
		// Call a custom method of a given type
		public object CreateInstanceOfType(string typeFullName, params object[] constructorArgs)
		{
			// The result crosses the domain boundary: a MarshalByRefObject arrives as a proxy, a
			// serializable object as a copy.
			return Activator.CreateInstance(assembly.GetType(typeFullName), constructorArgs);
		}
		
		public object RemoteExecute(IRemoteExecutable executableObject)
		{
			if (executableObject == null)
			{
				throw new System.ArgumentNullException("executableObject");
			}
			// Called through a proxy, this runs in the handle's AppDomain, not the caller's.
			return executableObject.Execute(assembly);
		}
		
		public object RemoteExecute(RemoteExecuteCallback executeCallback, object userData)
		{
			if (executeCallback == null)
			{
				throw new System.ArgumentNullException("executeCallback");
			}
			return executeCallback(assembly, userData);
		}
	}
}
