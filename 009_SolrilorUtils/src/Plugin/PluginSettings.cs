/*
 * Single shared holder for the plugin loader's two path sets: prefixes to ignore and files whose
 * loading failed, both compared ignoring case. The sets are static, so every caller sees the same
 * contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.Utils.Plugin
{
    public class PluginSettings
    {
        private static PluginSettings _instance;
        private static HashSet<string> _ignoreDirectoriesOrFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static HashSet<string> _failedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private PluginSettings()
        {
        }

        public HashSet<string> IgnoreDirectoriesOrFiles
        {
            get
            {
                return _ignoreDirectoriesOrFiles;
            }
        }

        public HashSet<string> FailedFiles
        {
            get
            {
                return _failedFiles;
            }
        }

        public static PluginSettings Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PluginSettings();
                return _instance;
            }
        }

        /// <summary>
        /// Plain prefix test ignoring case: an entry C:\Plugins\Old matches c:\plugins\old\a.dll
        /// and also C:\Plugins\OldX.dll.
        /// </summary>
        public bool ContainsPath(string path)
        {
            foreach (var ignoreDir in IgnoreDirectoriesOrFiles)
            {
                if (path.StartsWith(ignoreDir, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
        public bool ContainsFailedFilepath(string filepath)
        {
            // Exact path match ignoring case, with no normalization of separators or relative
            // parts.
            return FailedFiles.Contains(filepath);
        }   
    }
}
