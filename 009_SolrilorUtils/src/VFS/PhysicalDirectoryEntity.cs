/*
 * Represents a directory on disk as an ISystemEntity. Path and emptiness come straight from
 * DirectoryInfo. Children are built lazily as directory and file wrappers, using the constructor
 * that leaves Parent unset.
 */
using System.IO;
using System.Collections.Generic;
namespace Solrilor.Utils.VFS
{
    public class PhysicalDirectoryEntity : SystemEntity
    {
        System.IO.DirectoryInfo _directoryInfo;

        public PhysicalDirectoryEntity(IFileSystem system, DirectoryInfo directoryInfo)
            : base(system)
        {
            _directoryInfo = directoryInfo;
        }
        /// <summary>
        /// Always true
        /// </summary>
        public override bool IsDirectory
        {
            get { return true; }
        }

        /// <summary>
        /// Full path of directory
        /// </summary>
        public override string Path
        {
            get { return _directoryInfo.FullName; }
        }

        /// <summary>
        /// False if it is a directory and does not have sub files or directores.
        /// </summary>
        public override bool HasChildren
        {
            // This queries the disk on every call; it is true when the directory holds any file or
            // subdirectory.
            get { return _directoryInfo.GetFileSystemInfos().Length != 0 && true; }
        }

        /// <summary>
        /// List of child files and or directories
        /// </summary>
        public override ICollection<ISystemEntity> Children
        {
            get
            {
                // The list is filled only while it is empty. Once filled, it is not refreshed when
                // the disk changes. An empty directory is checked again on every access.
                if (this.HasChildren && this.children.Count == 0)
                {
                    foreach (var fileSystemEntity in _directoryInfo.GetFileSystemInfos())
                    {
                        if (fileSystemEntity is DirectoryInfo)
                        {
                            this.children.Add(
                                new PhysicalDirectoryEntity(this.FileSystem, (DirectoryInfo)fileSystemEntity));
                        }
                        else if (fileSystemEntity is FileInfo)
                        {
                            this.children.Add(
                                new PhysicalFileEntity(this.FileSystem, (FileInfo)fileSystemEntity));
                        }
                    }

                }
                return this.children;
            }
        }

        public override bool Delete()
        {
            try
            {
                // Non-recursive delete, so a directory that is not empty throws and makes the
                // method return false, as does any other failure.
                _directoryInfo.Delete();     
            }
            catch (System.Exception)
            {
                
                return false;
            }
            return true;
        }
    }
}
