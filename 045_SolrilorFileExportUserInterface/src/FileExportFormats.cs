using System.Collections.Generic;
using System.IO;
using Solrilor.FileExport.Ifc;
using Solrilor.Utils.Plugin;

namespace Solrilor.FileExport.UserInterface
{
    /// <summary>
    /// The export plug-ins of the program.
    /// </summary>
    public static class FileExportFormats
    {
        private static readonly object _sync = new object();
        private static List<IFileExport> _list;

        /// <summary>
        /// The export plug-ins found in the program's folder (each assembly there with public
        /// IFileExport classes), one instance each, searched once.
        /// </summary>
        public static IList<IFileExport> List
        {
            get
            {
                lock (_sync)
                {
                    if (_list == null)
                    {
                        _list = new List<IFileExport>();
                        string folder = Path.GetDirectoryName(typeof(FileExportFormats).Assembly.Location);
                        foreach (string file in Directory.GetFiles(folder, "*.dll"))
                        {
                            var plugin = Plugin<IFileExport>.TryLoad(file);
                            if (plugin != null)
                            {
                                _list.AddRange(plugin.Instances);
                            }
                        }
                    }
                    return _list;
                }
            }
        }
    }
}
