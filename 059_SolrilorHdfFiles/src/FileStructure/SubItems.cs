using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using HDF5;

namespace Solrilor.HdfFiles.FileStructure
{
    /// <summary>
    /// The numbered children of one container group ("measurements", "channels" or "blocks"),
    /// each wrapped by the factory given to Init. Groups are named "00000001", "00000002" ... in
    /// the file and shown as prefix plus number ("M1", "C2", "B3"). All state lives in the group
    /// and the list, so a copy of the struct appends to the same items.
    /// </summary>
    internal struct SubItems<T>
    {
        /// <summary>The container group, null when a read-only file has none.</summary>
        public Group hdfGroup;

        public List<T> items;

        private string _displayPrefix;

        public ReadOnlyCollection<T> ItemsReadOnly
        {
            get { return new ReadOnlyCollection<T>(items ?? new List<T>()); }
        }

        /// <summary>
        /// Opens (or, in a writable file, creates) the container group name below parentGroup and
        /// wraps its children in the order of their numbers.
        /// </summary>
        public void Init(Group parentGroup, string name, string displayPrefix, Func<Group, T> factory)
        {
            _displayPrefix = displayPrefix;
            items = new List<T>();
            if (parentGroup.Groups.ContainsKey(name))
                hdfGroup = parentGroup.Groups[name];
            else if (!parentGroup.Groups.IsReadOnly)
                hdfGroup = parentGroup.Groups.CreateNew(name);
            if (hdfGroup == null)
                return;

            // "00000010" sorts after "00000009"; names of other writers ("B2", "B10") sort by
            // length first, so their numbers keep their order too.
            var names = hdfGroup.Groups.Keys.OrderBy(n => n.Length).ThenBy(n => n, StringComparer.Ordinal).ToList();
            foreach (string child in names)
                items.Add(factory(hdfGroup.Groups[child]));
        }

        /// <summary>
        /// Creates the next numbered group, wraps it with factory(group, display name) and appends
        /// the item. With skipTakenNames the number is raised past groups that still exist after
        /// items were removed (blocks), otherwise it is the item count plus one.
        /// </summary>
        public T AppendNew(Func<Group, string, T> factory, bool skipTakenNames = false)
        {
            int number = items.Count + 1;
            while (skipTakenNames && hdfGroup.Groups.ContainsKey(GroupName(number)))
                number++;
            Group group = hdfGroup.Groups.CreateNew(GroupName(number));
            T item = factory(group, _displayPrefix + number);
            items.Add(item);
            return item;
        }

        private static string GroupName(int number)
        {
            return number.ToString("00000000");
        }
    }
}
