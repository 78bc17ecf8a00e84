/*
 * Keeps one process-wide list of math-function plugins loaded from executable and library files
 * found under given folders. Add scans a folder and its subfolders, and AddRange calls Add once
 * per folder. A file is loaded through Plugin<IMathFunction>.TryLoad only if no listed plugin has
 * a Filename exactly equal to its path, so repeated scans of the same folder add nothing twice.
 */
using Solrilor.FormulaInterface;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Plugin;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Solrilor.FormulaEditor
{
	public class PluginFormelMethods
	{
		#region properties

		static readonly ListWithEvents<Plugin<IMathFunction>> _plugins = new ListWithEvents<Plugin<IMathFunction>>();

		#endregion

		#region methods

		public static ListWithEvents<Plugin<IMathFunction>> ListPlugins
		{
			get { return _plugins; }
		}

		public static void Add(string startPath)
		{
			Add(startPath, null);
		}

		public static void Add(string startPath, string searchPattern)
		{
			// A code base URI ("file:///C:/x" or "file:///home/x") becomes the local path.
			if (startPath.StartsWith("file:"))
			{
				startPath = new System.Uri(startPath).LocalPath;
			}

			if (string.IsNullOrEmpty(searchPattern))
			{
				searchPattern = "*.*";
			}
			// With no pattern given, "*.*" is used; the case-insensitive suffix test then keeps
			// only names ending in "exe" or "dll", such as "a.EXE" or "b.dll".
			var files = Directory.GetFiles(startPath, searchPattern, SearchOption.AllDirectories).Where(file => file.ToLower().EndsWith("exe") || file.ToLower().EndsWith("dll"));
			foreach (var file in files)
			{
				var plugin = _plugins.Find(item => item.Filename.Equals(file));
				if (plugin == null)
				{
					// A file that TryLoad cannot load gives null and is skipped without an error.
					var p = Plugin<IMathFunction>.TryLoad(file);
					if (p != null)
					{
						_plugins.Add(p);
					}
				}
			}
		}

		/// <summary>
		/// Add plugs
		/// </summary>
		public static void AddRange(List<string> startPaths)
		{
			AddRange(startPaths, null);
		}

		/// <summary>
		/// Add plugs
		/// </summary>
		public static void AddRange(List<string> startPaths, string searchPattern)
		{
			for (int i = 0; i < startPaths.Count; i++)
			{
				Add(startPaths[i], searchPattern);
			}
		}

		#endregion
	}
}
