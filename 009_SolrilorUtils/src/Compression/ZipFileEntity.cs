/*
 * File node in the tree that ZipFileSystem builds over a ZipContainer. Path is the entry's full
 * name. UpdateEntry lets the file system swap in a new entry after a rename or update. Delete asks
 * the container to remove the entry and returns false if that throws.
 */
using System;
using System.IO;
using System.IO.Compression;
using Solrilor.Utils.VFS;

namespace Solrilor.Utils.Compression
{
    public class ZipFileEntity : SystemEntity
    {
		private ZipContainer _container;
		private ZipArchiveEntry _entry;

        public ZipFileEntity(IFileSystem system, ZipContainer container, ZipArchiveEntry entry, ISystemEntity parent)
            : base(system,parent)
        {
            _container = container;
            _entry = entry;
        }

        public override bool IsDirectory
        {
            get { return false; }
        }

        public override string Path
        {
            get
            {
                string fullname = _entry.FullName;

                // A rooted entry name reports only its directory portion, not the full name.
                if (System.IO.Path.IsPathRooted(fullname))
                {
                    return System.IO.Path.GetDirectoryName(_entry.FullName);

                }

                return fullname;
            }
        }

		/// <summary>
		/// Called by ZipFileSystem when the underlying entry is renamed or updated, so the node
		/// stays in the tree.
		/// </summary>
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
