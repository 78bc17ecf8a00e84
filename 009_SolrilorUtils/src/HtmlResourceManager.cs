/*
 * Loads every .html file in a folder into memory, keyed by file name, and serves the text for the
 * current thread's culture. A lookup name gets the culture's language part as a suffix, so "help"
 * under de-DE reads help.de.html. The folder is read only when FolderPath is set in the
 * constructor, and both the indexer and GetFilepath look up the resolved name in that cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Solrilor.Utils
{
    public class HtmlResourceManager
    {
        private string _folderPath;
        /// <summary>
        /// Keys ignore case, so a lookup matches a file name whatever its letter case.
        /// </summary>
        private Dictionary<string, string> _dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public HtmlResourceManager(string folderPath)
        {
            FolderPath = folderPath;
        }

        public string this[string resourceName]
        {
            get
            {
                resourceName = ResolveResourceName(resourceName);
                if (_dictionary.ContainsKey(resourceName))
                {
                    return _dictionary[resourceName];
                }
                // An unknown name gives an empty string here, whereas GetFilepath returns null.
                return "";
            }
        }

        public string FolderPath
        {
            get
            {
                return _folderPath;
            }
            private set
            {
                if (!Path.IsPathRooted(value))
                {
                    // A relative folder is resolved against the directory of the entry assembly,
                    // not the current working directory.
                    value = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), value);
                }
                _folderPath = value;

                _dictionary.Clear();
                if (!string.IsNullOrEmpty(_folderPath) && Directory.Exists(_folderPath))
                {
                    string[] fullPaths = Directory.GetFiles(_folderPath, "*.html");
                    foreach (string fullPath in fullPaths)
                    {
                        string key = Path.GetFileName(fullPath);
                        // Removing the extension text gives the key, so "help.de.html" becomes
                        // "help.de".
                        key = key.Replace(".html", "");
                        try
                        {
                            // A file that cannot be read, or whose key already exists, is left
                            // out, and loading goes on with the other files.
                            _dictionary.Add(key, File.ReadAllText(fullPath));
                        }
                        catch (Exception)
                        {
                            // Ignore any error reading the file
                        }
                    }
                }
            }
        }

        public string GetFilepath(string resourceName)
        {
            resourceName = ResolveResourceName(resourceName);
            if (_dictionary.ContainsKey(resourceName))
            {
                string filename = string.Format("{0}.html", resourceName);
                return Path.Combine(FolderPath, filename);
            }
            return null;
        }

        public string ResolveResourceName(string resourceName)
        {
            string cultureName = Thread.CurrentThread.CurrentCulture.Name;
            if (cultureName.Contains('-'))
            {
                // Only the language part is kept, so "en-US" becomes "en", and a neutral name such
                // as "fr" passes through unchanged.
                cultureName = cultureName.Split(new char[] { '-' })[0];
            }
            resourceName = string.Format("{0}.{1}", resourceName, cultureName);

            return resourceName;
        }
    }
}
