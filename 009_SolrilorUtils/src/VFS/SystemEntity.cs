using System;
using System.Collections.Generic;

namespace Solrilor.Utils.VFS
{
    /// <summary>
    /// Implements ISystemEnity
    /// </summary>
    public abstract class SystemEntity
        : ISystemEntity 
    {
        private IFileSystem _fileSystem;
        private ISystemEntity _parent;
        /// <summary>
        /// Derived classes fill this list directly. It starts empty, so an empty list means "not
        /// loaded yet" as well as "no children".
        /// </summary>
        protected ICollection<ISystemEntity> children = new List<ISystemEntity>();

        public SystemEntity(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public SystemEntity(IFileSystem fileSystem, ISystemEntity parent)
            : this(fileSystem)
        {
            _parent = parent;
        }

        #region ISystemEntity Implementation

        /// <summary>
        /// Parent of the entity
        /// </summary>
        public ISystemEntity Parent
        {
            get { return _parent; }
        }
        /// <summary>
        /// True if the Entity has any child entities. False if it is a file or an empty directory.
        /// </summary>
        public virtual bool HasChildren
        {
            // In this base version, HasChildren depends on Children; an override of Children must
            // therefore not call HasChildren back.
            get { return this.Children != null && this.Children.Count > 0; }
        }
        /// <summary>
        /// List of Child ISystemEntities if Entity is a directory and Count > 0
        /// </summary>
        public virtual ICollection<ISystemEntity> Children
        {
            get { return this.children; }
        }

        /// <summary>
        /// FileSystem that this Entity belongs to!
        /// </summary>
        public IFileSystem FileSystem
        {
            get { return _fileSystem; }
        }


        #endregion

        /// <summary>
        /// Tries to find the entity that match the path provided within this Entity and all of its children. This is not a speedy methed.
        /// </summary>
        /// <param name="searchPath">Path to be searched</param>
        /// <returns>IFileSystemEntity if match was found or null if not</returns>
        public virtual ISystemEntity FindEntity(string searchPath)
        {
            // Ensures that the path ends with .[os].directoryseparator if the path provided doesn
            // t have an extension.
            if (!System.IO.Path.HasExtension(searchPath) && !searchPath.EndsWith(this.FileSystem.DirectorySeparator))
                searchPath += this.FileSystem.DirectorySeparator;

            // Directory paths from DirectoryInfo.FullName usually have no trailing separator,
            // while the search path for a directory gets one added above, so trailing separators
            // are ignored when the paths are compared.
            if (PathEquals(this.Path, searchPath))
                return this;
            else if (!ComparePathParts(searchPath, this.Path))
                return null;

            // Does This Entity Have any Child Entities?

            if (!this.HasChildren)
                return null; // if not there is not point going any further 

            // Search children
            foreach (ISystemEntity child in this.Children)
            {
                // The search walks depth-first and returns the first match, and it stops going
                // down any branch whose path parts diverge.
                ISystemEntity found = this.FindEntity(searchPath, child);
                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Recursive version of the FindEntity(string searchPath) that searches this entity children for an entity that 
        /// matches the search path provided.
        /// Always starts with the Current entity which it compares then calls recursively for it's children if it has any.
        /// </summary>
        /// <param name="searchPath">Searchpath to look for</param>
        /// <param name="entity">Entity to compare to the sarch path.</param>
        /// <returns>IFileSystemEntity if entity is found or null if is not.</returns>
        private ISystemEntity FindEntity(string searchPath, ISystemEntity entity)
        {
            if (PathEquals(entity.Path, searchPath))
                return entity;
            else if (!ComparePathParts(searchPath, entity.Path))
                return null;

            // Does This Entity Have any Child Entities?

            if (!entity.HasChildren)
                return null; // if not there is not point going any further 

            // Search children
            foreach (ISystemEntity child in entity.Children)
            {
                ISystemEntity found = this.FindEntity(searchPath, child);
                if (found != null)
                    return found;
            }

            return null;
        }

        private bool PathEquals(string path, string searchPath)
        {
            char[] separator = this.FileSystem.DirectorySeparator.ToCharArray();
            return path.TrimEnd(separator).Equals(searchPath.TrimEnd(separator), StringComparison.OrdinalIgnoreCase);
        }

        private bool ComparePathParts(string searchPath, string path)
        {
            // Only the shared leading parts are compared, so a shorter path that is a prefix of
            // the other counts as matching. For example, "C:\a" and "C:\a\b.txt" match on both
            // "C:" and "a".
            string[] searchParts = searchPath.Split(new string[] { this.FileSystem.DirectorySeparator }, StringSplitOptions.RemoveEmptyEntries);
            string[] entityParts = path.Split(new string[] { this.FileSystem.DirectorySeparator }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0, max = Math.Min(searchParts.Length, entityParts.Length); i < max; i++)
                if (!searchParts[i].Equals(entityParts[i], StringComparison.OrdinalIgnoreCase))
                    return false;
            return true;
        }


        #region ISystemEntity Implementation

        /// <summary>
        /// Weather or not the current entity represents a directory or a file
        /// </summary>
        public abstract bool IsDirectory { get; }
        /// <summary>
        /// Full path of the curret entity
        /// </summary>
        public abstract string Path { get; }

        public abstract bool Delete();
        #endregion
    }
}
