using System;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// A file a formula holds open (a reader or a writer); CloseFile closes the ones of a path.
    /// </summary>
    public interface IDisposableFile : IDisposable
    {
        /// <summary>
        /// Full path of the file.
        /// </summary>
        string FilePath { get; }
    }
}
