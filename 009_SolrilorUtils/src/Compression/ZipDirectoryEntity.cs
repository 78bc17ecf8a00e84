/*
 * Directory node in the tree that ZipFileSystem builds over a ZipContainer. A node with no entry
 * is the root: its Path is the file system's separator and IsRoot is true. Other nodes report
 * their entry's full name. UpdateEntry lets the file system swap in a new entry after a rename or
 * update. Delete asks the container to remove the entry and returns false if that throws.
 */
using System;
using System.IO.Compression;
using Solrilor.Utils.VFS;

namespace Solrilor.Utils.Compression
{
    public class ZipDirectoryEntity : SystemEntity
    {
		private ZipContainer _container;
        private ZipArchiveEntry _entry;

		/// <summary>
		/// Used for the root node, so there is no container, entry or parent.
		/// </summary>
		public ZipDirectoryEntity(IFileSystem system)
			: base(system)
		{
		}

		public ZipDirectoryEntity(IFileSystem system, ZipContainer container, ZipArchiveEntry entry, ISystemEntity parent)
			: base(system, parent)
		{
			_container = container;
			_entry = entry;
		}
			
        public override bool IsDirectory
        {
            get { return true; }
        }

        public override string Path
        {
            get { return _entry == null ? FileSystem.DirectorySeparator : _entry.FullName; }
        }

        public bool IsRoot
        {
            get { return _entry == null; }
        }

		public void UpdateEntry(ZipArchiveEntry entry)
		{
			_entry = entry;
		}

        public override bool Delete()
        {
			try
			{
				_container.RemoveFile(_entry);
			}
			catch (Exception)
			{
				// Any exception from the container becomes a false result instead of propagating.
				return false;
			}

			return true;
        }
    }
}
