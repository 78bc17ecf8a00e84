using System.Collections.Generic;

namespace Solrilor.Utils.VFS
{
    /// <summary>
    /// A tree of directories and files, e.g. a folder on disk or the entries of a zip archive.
    /// </summary>
    public interface IFileSystem
    {
        ISystemEntity Root { get; }

        string DirectorySeparator { get; }
    }

    /// <summary>
    /// A directory or file of an IFileSystem.
    /// </summary>
    public interface ISystemEntity
    {
        ISystemEntity Parent { get; }

        bool HasChildren { get; }

        ICollection<ISystemEntity> Children { get; }

        IFileSystem FileSystem { get; }

        bool IsDirectory { get; }

        string Path { get; }

        ISystemEntity FindEntity(string searchPath);

        bool Delete();
    }
}
