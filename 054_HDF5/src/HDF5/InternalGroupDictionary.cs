/*
 * Keeps the name-to-Group map for one owner InternalGroup and mirrors changes into the file.
 * Populate adds groups the caller has already built. CreateNew and OpenCreate make the child in
 * the file through the owner's CreateChildGroup and store a wrapper. Remove deletes a child from
 * both file and map, RemoveFromDictionary only forgets it, and Delete removes every child and then
 * drops the context, owner and map. A null map means deleted, and the guarded members then throw
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace HDF5
{
    [DefaultMember("Item")]
    partial class InternalGroupDictionary : GroupDictionary
    {
        FileContext ctx;
        InternalGroup owner;
        Dictionary<string, Group> groups;

        void CheckOpen()
        {
            if (groups == null)
                throw new System.InvalidOperationException("The group has already been deleted");
        }

        /// <summary>
        /// Takes a ready Group rather than building one; a repeated name makes Dictionary.Add
        /// throw.
        /// </summary>
        internal void Populate(string name, Group group)
        {
            groups.Add(name, group);
            GC.KeepAlive(this);
        }

        internal void Delete()
        {
            // Each child is deleted from the file through Remove before the references are
            // dropped; after that, every guarded member throws.
            this.Clear();
            
            ctx = null;
            owner = null;
            groups = null;
        }

        public override bool IsSynchronized { get { return false; } }

        public override object SyncRoot {
            get {
                CheckOpen();
                return ctx;
            }
        }

        public override int Count {
            get {
                CheckOpen();
                int ret = groups.Count;
                GC.KeepAlive(this);
                return ret;
            } 
        }

        public override bool IsFixedSize {
            get { 
                CheckOpen(); 
                return ctx.IsReadonly; 
            } 
        }

        public override bool IsReadOnly { 
            get {
                CheckOpen();
                return ctx.IsReadonly;
            }
        }

        public override ICollection<string> Keys
        {
            get
            {
                CheckOpen();
                var ret = groups.Keys;
                GC.KeepAlive(this);
                return ret;
            }
        }

        public override ICollection<Group> Values
        {
            get
            {
                CheckOpen();
                var ret = groups.Values;
                GC.KeepAlive(this);
                return ret;
            }
        }

        public override void Clear()
        {
            var g = groups;
            if (g == null)
                throw new System.InvalidOperationException("The group has already been deleted");
            // Keys are copied out because Remove changes the map, which would break a live
            // enumeration.
            var keys = new string[g.Count];
            groups.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                Remove(keys[i]);
            }
        }

        public override IEnumerator<KeyValuePair<string, Group>> GetEnumerator()
        {
            CheckOpen();
            var ret = groups.GetEnumerator();
            GC.KeepAlive(this);
            return ret;
        }

        #region These methods are used to delete groups when the objects they are belonging to are closed.
        public virtual bool RemoveFromDictionary(string key)
        {
            var grp = this.groups;
            if (grp == null)
                throw new System.InvalidOperationException("The group has already been deleted");
            // Forgets the entry only. The group stays in the file and the caller closes the
            // wrapper, as CloseGroup does.
            grp.Remove(key);
            GC.KeepAlive(this);
            return true;
        }
        #endregion

        public override bool Remove(string key)
        {
            var grp = this.groups;
            if (grp == null)
                throw new System.InvalidOperationException("The group has already been deleted");
            Group group = null;
            group = null;
            if (!grp.TryGetValue(key, out group))
            {
                GC.KeepAlive(this);
                return false;
            }
            // The file-side delete runs first; if it throws, the entry stays in the map.
            group.Delete();
            groups.Remove(key);
            GC.KeepAlive(this);
            return true;
        }

        public override bool TryGetValue(string key, out Group value)
        {
            var grp = this.groups;
            if (grp == null)
                throw new System.InvalidOperationException("The group has already been deleted");
            var ret = grp.TryGetValue(key, out value);
            GC.KeepAlive(this);
            return ret;
        }
        
        public override Group CreateNew(string name)
        {
            Group ret;
            var grp = this.groups;
            if (grp == null)
                throw new System.InvalidOperationException("The group has already been deleted");
            // Unlike the attribute and dataset maps, duplicates are checked here before name
            // syntax.
            if (grp.ContainsKey(name))
                throw new System.ArgumentException("Group " + name + " already exists.");
            if (!HDF5Utils.ValidHDF5Name(name))
                throw new System.FormatException("Inavlid HDF5 group name: \"" + name + "\"");

            // The child is created in the file through the owner before its wrapper is added.
            ret = new Group(this.owner, name, this.owner.CreateChildGroup(name));
            groups.Add(name, ret);
            GC.KeepAlive(this);
            return ret;
        }


        public override Group OpenCreate(string name)
        {
            Group ret;
            var grp = this.groups;
            if (grp == null)
                throw new System.InvalidOperationException("The group has already been deleted");
            ret = null;
            // An open entry is returned as it is, without validating the name or touching the
            // file; only a missing name creates a group.
            if (grp.TryGetValue(name, out ret))
            {
                GC.KeepAlive(this);
                return ret;
            }
            if (!HDF5Utils.ValidHDF5Name(name))
                throw new System.FormatException("Inavlid HDF5 group name: \"" + name + "\"");

            ret = new Group(this.owner, name, this.owner.CreateChildGroup(name));
            this.groups.Add(name, ret);
            GC.KeepAlive(this);
            return ret;
        }

        protected override void Insert(string key, Group value, bool add)
        {
            var grp = this.groups;
            if (grp == null)
                throw new System.InvalidOperationException("The group has already been deleted");
            Group itm = null;
            itm = null;
            // Example: setting the indexer for "g" to v while "g" holds w validates v, deletes w,
            // and stores a new Group made from v under "g". With add true, an existing "g" throws
            // instead.
            if (grp.TryGetValue(key, out itm))
            {
                if (add)
                    throw new System.ArgumentException("Group " + key + " already exists.");
                // Assigning the same instance does nothing, so the group is not deleted only to be
                // added again.
                if (value == itm)
                {
                    GC.KeepAlive(this);
                    return;
                }
                value.AssertValid();
                Remove(key);
            }
            // Stores a new Group built from owner, value and key, not value itself.
            this.groups.Add(key, new Group(this.owner, value, key));
            GC.KeepAlive(this);
        }
    }
}
