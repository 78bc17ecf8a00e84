using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Solrilor.Utils
{
    /// <summary>
    /// Path variables written %Name% in file names of formulas, events and settings, so that they
    /// stay valid on another computer. The program's own variables are DataPath,
    /// ApplicationDataPath and CommonApplicationDataPath (see ApplicationInfo); the variables of
    /// the system environment can be used as well.
    /// </summary>
    public class EnvironmentPathManager
    {
        private static readonly EnvironmentPathManager _instance = new EnvironmentPathManager();

        private EnvironmentPathManager()
        {
        }

        public static EnvironmentPathManager Instance
        {
            get { return _instance; }
        }

        private IEnumerable<KeyValuePair<string, Func<string>>> OwnVariables
        {
            get
            {
                yield return new KeyValuePair<string, Func<string>>("DataPath", () => ApplicationInfo.DataPath);
                yield return new KeyValuePair<string, Func<string>>("ApplicationDataPath", () => ApplicationInfo.ApplicationDataPath);
                yield return new KeyValuePair<string, Func<string>>("CommonApplicationDataPath", () => ApplicationInfo.CommonApplicationDataPath);
            }
        }

        /// <summary>
        /// The path of a variable given without percent signs (case is ignored): one of the
        /// program's own variables, else the system environment variable; null when unknown.
        /// </summary>
        public string GetEnvironmentVariable(string name)
        {
            foreach (var variable in OwnVariables)
            {
                if (string.Equals(variable.Key, name, StringComparison.OrdinalIgnoreCase))
                    return variable.Value();
            }
            return Environment.GetEnvironmentVariable(name);
        }

        /// <summary>
        /// Replaces each %Name% in path by the path of the variable. Unknown variables stay as
        /// they are, so a path without known variables comes back unchanged.
        /// </summary>
        public string Translate(string path)
        {
            return StringUtils.ExpandVariables(path, name => GetEnvironmentVariable(name) ?? "%" + name + "%");
        }

        /// <summary>
        /// The reverse of Translate: the longest variable path that path starts with is replaced
        /// by %Name%. With includeSystemVariables the system environment variables are tried too,
        /// else only the program's own. A path under no variable comes back unchanged.
        /// </summary>
        public string ReplaceWithEnvironmentVariables(string path, bool includeSystemVariables)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            var candidates = OwnVariables.Select(v => new KeyValuePair<string, string>(v.Key, v.Value())).ToList();
            if (includeSystemVariables)
            {
                foreach (DictionaryEntry entry in Environment.GetEnvironmentVariables())
                    candidates.Add(new KeyValuePair<string, string>((string)entry.Key, (string)entry.Value));
            }

            string bestName = null;
            string bestPath = null;
            foreach (var candidate in candidates)
            {
                string variablePath = (candidate.Value ?? "").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                if (variablePath.Length == 0 || !Path.IsPathRooted(variablePath))
                    continue;
                bool under = path.Length == variablePath.Length
                    || (path.Length > variablePath.Length && (path[variablePath.Length] == Path.DirectorySeparatorChar || path[variablePath.Length] == Path.AltDirectorySeparatorChar));
                if (under && path.StartsWith(variablePath, StringComparison.OrdinalIgnoreCase)
                    && (bestPath == null || variablePath.Length > bestPath.Length))
                {
                    bestName = candidate.Key;
                    bestPath = variablePath;
                }
            }
            return bestName == null ? path : "%" + bestName + "%" + path.Substring(bestPath.Length);
        }
    }
}
