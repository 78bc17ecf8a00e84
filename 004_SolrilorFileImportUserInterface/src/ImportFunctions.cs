using Solrilor.FileImport.Ifc;
using Solrilor.Utils;
using Solrilor.Utils.Plugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Solrilor.FileImport.UserInterface
{
    /// <summary>
    /// The import plug-ins of the program and the conversion of a file into tpc5.
    /// </summary>
    public static class ImportFunctions
    {
        private static readonly object _sync = new object();
        private static List<IFileImport> _fileImports;

        /// <summary>
        /// The import plug-ins found in the program's folder (each assembly there with public
        /// IFileImport classes), one instance each, searched once.
        /// </summary>
        public static ReadOnlyCollection<IFileImport> FileImports
        {
            get
            {
                lock (_sync)
                {
                    if (_fileImports == null)
                    {
                        _fileImports = new List<IFileImport>();
                        string folder = Path.GetDirectoryName(typeof(ImportFunctions).Assembly.Location);
                        foreach (string file in Directory.GetFiles(folder, "*.dll"))
                        {
                            var plugin = Plugin<IFileImport>.TryLoad(file);
                            if (plugin != null)
                            {
                                _fileImports.AddRange(plugin.Instances);
                            }
                        }
                    }
                    return _fileImports.AsReadOnly();
                }
            }
        }

        /// <summary>
        /// Finds the plug-in whose key is the extension (with or without the dot, any case); the
        /// same extension always gives the same instance.
        /// </summary>
        public static bool HasFileImport(string extension, out IFileImport import)
        {
            string key = (extension ?? "").TrimStart('.');
            import = null;
            foreach (IFileImport fileImport in FileImports)
            {
                if (string.Equals(fileImport.Info.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    import = fileImport;
                    break;
                }
            }
            return import != null;
        }

        /// <summary>
        /// Converts the file into a tpc5 of the same name next to it. False when the plug-in
        /// reports an error (HasError, ErrorMessage) or wrote no file.
        /// </summary>
        public static bool ImportToTpc5(IFileImport import, string filename)
        {
            import.Directory = Path.GetDirectoryName(Path.GetFullPath(filename));
            import.FilenamePrefix = Path.GetFileNameWithoutExtension(filename);
            using (new ImportWrapper(import))
            using (var worker = new FakeWorker())
            {
                import.ImportData(new string[] { filename }, worker);
            }
            return !import.HasError && File.Exists(import.FilePath);
        }
    }
}
