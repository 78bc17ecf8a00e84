using System;
using HDF5.Library.Native;

namespace HDF5
{
    /// <summary>
    /// A group of an HDF5 file: its child groups, datasets and attributes. A <see cref="File"/> is its root group.
    /// </summary>
    public class Group
    {
        internal InternalGroup group;
        private protected InternalGroup parent;
        private protected String name;

        /// <summary>The root group; <see cref="File"/> opens it.</summary>
        internal Group()
        {
        }

        internal Group(InternalGroup parent, String name, InternalGroup group)
        {
            this.parent = parent;
            this.name = name;
            this.group = group;
        }

        /// <summary>Links the existing group <paramref name="value"/> into <paramref name="parent"/> as <paramref name="name"/>.</summary>
        internal Group(InternalGroup parent, Group value, String name)
        {
            value.AssertValid();
            this.parent = parent;
            this.name = name;
            this.group = parent.LinkChildGroup(name, value.group);
        }

        public String Name
        {
            get { return name; }
        }

        public GroupDictionary Groups
        {
            get
            {
                AssertValid();
                return group.groups;
            }
        }

        public DatasetDictionary Datasets
        {
            get
            {
                AssertValid();
                return group.datasets;
            }
        }

        public AttributeDictionary Attributes
        {
            get
            {
                AssertValid();
                return group.Attributes;
            }
        }

        /// <summary>Closes the child group <paramref name="name"/> and drops it from <see cref="Groups"/>; the file keeps it.</summary>
        public bool CloseGroup(String name)
        {
            AssertValid();
            return group.CloseGroup(name);
        }

        internal void AssertValid()
        {
            if (group == null)
                throw new InvalidOperationException("The group has already been closed or deleted");
        }

        internal void Close()
        {
            InternalGroup g = group;
            if (g != null)
            {
                group = null;
                name = null;
                g.RemoveRef();
            }
        }

        internal void Delete()
        {
            AssertValid();
            String n = name;
            group.RemoveLink();
            Close();
            parent.Context.Check(NativeMethods.H5Ldelete(parent.Id, n, NativeMethods.H5P_DEFAULT));
        }
    }
}
