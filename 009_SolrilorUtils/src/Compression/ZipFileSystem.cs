/*
 * Exposes the entries of a ZipContainer as a tree of ISystemEntity nodes, using "/" as the
 * separator. UpdateFileSystem rebuilds the tree from the flat entry list. It takes entries from a
 * pool one at a time, and each directory claims its direct children through AddEntity, which
 * removes them from the same pool. After that, EntriesChanged keeps the tree in step
 * incrementally: created entries are added under their parent, removed ones are detached, and
 * renamed or updated ones get their entry swapped. Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Solrilor.Utils.VFS;

namespace Solrilor.Utils.Compression
{
    public class ZipFileSystem : IFileSystem, IDisposable
    {
        /// <summary>
        /// Replaced by a new root on every UpdateFileSystem call.
        /// </summary>
        private ISystemEntity _root;

        private ZipContainer _archive;

        public ZipFileSystem(ZipContainer archive)
        {
            _archive = archive;

	        // The tree is built before subscribing, so change events always find a root.
	        UpdateFileSystem();
	        _archive.EntriesChanged += _archive_EntriesChanged;
        }

        public string DirectorySeparator
        {
            get { return "/"; }
        }

        public ISystemEntity Root
        {
            get { return _root; }
        }

        public event EventHandler FileSystemChanged;

		protected void RaiseFileSystemChangedEvent()
		{
			if (FileSystemChanged != null)
			{
				FileSystemChanged(this, EventArgs.Empty);
			}
		}

		private void _archive_EntriesChanged(object sender, EntryEventArgs e)
		{
			ISystemEntity entity = null;
			switch (e.ChangeType)
			{
				case ZipChangeType.Created:
				{
					// Takes the parent path from the name: "a/b/c/" trims to "a/b/c" and yields
					// "a/b", and "top.txt" yields "". If no parent node is found, the new entry is
					// not added.
					var trimmedName = e.FileName.TrimEnd('/');
					var separatorIndex = trimmedName.LastIndexOf('/');
					var path = separatorIndex < 0 ? "" : trimmedName.Substring(0, separatorIndex);
					entity = Root.FindEntity(path);

					if (entity != null)
					{
						if (IsDirectory(e.FileName))
						{
							entity.Children.Add(new ZipDirectoryEntity(this,_archive,e.ZipEntry,entity));
						}
						else
						{
							entity.Children.Add(new ZipFileEntity(this, _archive, e.ZipEntry, entity));
						}
					}
				}
					break;
				case ZipChangeType.Removed:
				{
					// The root has no parent, so it is never detached this way.
					entity = Root.FindEntity(e.FileName);

					if (entity != null && entity.Parent != null)
					{
						entity.Parent.Children.Remove(entity);
					}
				}
					break;
				case ZipChangeType.Updated:
				case ZipChangeType.Renamed:
				{
					// Updated and Renamed both look the node up by its old name and swap in the
					// new entry, keeping the node and its children in place.
					entity = Root.FindEntity(e.OldFileName);

					if (entity != null)
					{
						var fileSystemEntity = entity as ZipFileEntity;
						if (fileSystemEntity != null)
						{
							fileSystemEntity.UpdateEntry(e.ZipEntry);
							return;
						}

						if (entity is ZipDirectoryEntity)
						{
							((ZipDirectoryEntity)entity).UpdateEntry(e.ZipEntry);
						}
					}
				}
					break;
			}


		}

		public void Dispose()
		{
			_archive.EntriesChanged -= _archive_EntriesChanged;
		}

        internal void UpdateFileSystem()
        {
			_root = new ZipDirectoryEntity(this);

            if (_archive.IsOpened)
            {
				// Works on a copy, so removing items from the pool leaves the archive's own list
				// untouched.
				var entities = new List<ZipArchiveEntry>(_archive.Entries);

				// Remove the entry of the archive itself
				var archiveEntry = entities.Find(item => item.FullName.Equals(Path.GetFileName(_archive.Filepath), StringComparison.OrdinalIgnoreCase));
				// When no entry matches, Find yields null and this Remove changes nothing.
				entities.Remove(archiveEntry);

				// Entries not already claimed by a directory when they reach the front of the pool
				// are placed directly under the root.
				while (entities.Count > 0)
				{
					var zipEntity = entities[0];
					entities.Remove(zipEntity);
					
					if (IsDirectory(zipEntity.FullName))
					{
						var newEntity = new ZipDirectoryEntity(this, _archive, zipEntity, _root);
						// Children are claimed from the pool before the loop moves on, so they are
						// not also added to the root.
						AddEntity(newEntity, entities);

						_root.Children.Add(newEntity );
					}
					else
					{
						var newEntity = new ZipFileEntity(this, _archive, zipEntity, _root);
						_root.Children.Add(newEntity );
					}
				}
            }

			// Raised even when the archive is not open, in which case the root is empty.
			RaiseFileSystemChangedEvent();
        }

        /// <summary>
        /// Children are the pool entries whose name starts with the parent path and has exactly one
        /// more segment. For example, with parent "a/b/" (2 segments), "a/b/c.txt" (3) qualifies,
        /// while "a/b/c/d.txt" (4) waits for the "a/b/c/" level.
        /// </summary>
        private void AddEntity(ISystemEntity entity, List<ZipArchiveEntry> entities)
        {
            // Counts the parent's segments; "a/b/" splits into two.
            string[] entitySplitted = entity.Path.Split(new string[] { DirectorySeparator }, StringSplitOptions.RemoveEmptyEntries);

            var foundEntities = entities.FindAll(entry =>
                                      {
                                          if (entry.FullName.StartsWith(entity.Path, StringComparison.Ordinal))
                                          {
                                              if (entry.FullName.Split(new string[] { DirectorySeparator }, StringSplitOptions.RemoveEmptyEntries).Length == entitySplitted.Length + 1)
                                              {
                                                  return true;
                                              }
                                          }
                                          return false;

                                      });

            // Claimed entries leave the pool before recursion, so neither deeper calls nor the
            // top-level loop place them again.
            entities.RemoveAll(item => foundEntities.Contains(item));

            while (foundEntities.Count > 0)
            {
                var item = foundEntities[0];
                foundEntities.Remove(item);

                if (IsDirectory(item.FullName))
                {
                    var newEntity = new ZipDirectoryEntity(this, _archive, item, entity);
                    AddEntity(newEntity, entities);
                    entity.Children.Add(newEntity);
                }
                else
                {
                    var newEntity = new ZipFileEntity(this, _archive, item, entity);
                    entity.Children.Add(newEntity);
                }
            }
        }

        public bool IsDirectory(string path)
        {
            // A trailing "/" marks a directory: "docs/" is one and "docs/a.txt" is not.
            return path.EndsWith(DirectorySeparator ?? "");
        }

    }
}
