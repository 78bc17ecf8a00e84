/*
 * Keeps the name-to-Dataset map for one owner object and mirrors changes into the file. Populate
 * loads names that already exist. CreateNew and CreateReplace create the dataset in the file
 * through InternalDataObject.CreateDataset before storing a wrapper. Remove deletes from both file
 * and map, while RemoveFromDictionary forgets only the map entry. Close closes every wrapper and
 * nulls the map; from then on the guarded members throw InvalidOperationException. Unlike the
 * attribute map, Insert accepts Add and indexer assignment, and it stores a new wrapper built from
 * the given dataset.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace HDF5
{
    [DefaultMember("Item")]
    partial class InternalDatasetDictionary : DatasetDictionary
    {
        FileContext ctx;
        InternalObject owner;
        Dictionary<string, Dataset> datasets;

        void CheckOpen()
        {
            if (datasets == null)
                throw new System.InvalidOperationException("The group of the datasets has been deleted");
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated name, so each dataset name is populated once.
        /// </summary>
        internal void Populate(string name)
        {
            datasets.Add(name, new Dataset(owner, name));
            GC.KeepAlive(this);
        }

        internal void Close()
        {
            var a = datasets;
            if (a != null)
            {
                // Every wrapper is closed before the map is dropped; if one Close throws, the map
                // stays set and the remaining wrappers stay open.
                foreach (var kvp in a.Values)
                {
                    kvp.Close();
                }
                datasets = null;
            }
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
                int ret = datasets.Count;
                GC.KeepAlive(this);
                return ret;
            }
        }

        public override bool IsFixedSize { 
            get { 
                // Fixed size and read-only both follow the file's read-only flag.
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
                var ret = datasets.Keys;
                GC.KeepAlive(this);
                return ret;
            }
        }

        public override ICollection<Dataset> Values
        {
            get
            {
                CheckOpen();
                var ret = datasets.Values;
                GC.KeepAlive(this);
                return ret;
            }
        }

        public override void Clear()
        {
            var a = datasets;
            if (a == null)
                throw new System.InvalidOperationException("The group of the datasets has been deleted");
            // Keys go into an array first, since Remove alters the map and a Dictionary enumerator
            // throws once its map changes.
            var keys = new string[a.Count];
            datasets.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                Remove(keys[i]);
            }
        }

        public override IEnumerator<KeyValuePair<string, Dataset>> GetEnumerator()
        {
            CheckOpen();
            var ret = datasets.GetEnumerator();
            GC.KeepAlive(this);
            return ret;
        }

        public override bool Remove(string key)
        {
            var ds = this.datasets;
            if (ds == null)
                throw new System.InvalidOperationException("The group of the datasets has been deleted");
            Dataset dataset = null;
            dataset = null;
            if (!ds.TryGetValue(key, out dataset))
            {
                GC.KeepAlive(this);
                return false;
            }
            // Deletes the dataset in the file first; a failure there leaves the map entry in
            // place.
            dataset.Delete();
            datasets.Remove(key);
            GC.KeepAlive(this);
            return true;
        }


        #region These methods are used to delete dataset when the objects they are belonging to are closed.
        public virtual bool RemoveFromDictionary(string key)
        {
            var ds = this.datasets;
            if (ds == null)
                throw new System.InvalidOperationException("The group of the datasets has been deleted");
            // Drops only the entry. The file object and the wrapper are left to the caller, and
            // CloseDataset closes the wrapper right afterwards.
            ds.Remove(key);
            GC.KeepAlive(this);
            return true;
        }
        #endregion

        public override bool TryGetValue(string key, out Dataset value)
        {
            var grp = this.datasets;
            if (grp == null)
                throw new System.InvalidOperationException("The group of the datasets has been deleted");
            var ret = grp.TryGetValue(key, out value);
            GC.KeepAlive(this);
            return ret;
        }

        public override Dataset CreateNew(string name, Dataspace dataspace, Type type, StorageProperties storageProp)
        {
            if (this.datasets == null)
                throw new System.InvalidOperationException("The group of the datasets has been deleted");
            // Checks run in order: closed map, name syntax, then duplicates.
            if (!HDF5Utils.ValidHDF5Name(name))
                throw new System.FormatException("Inavlid HDF5 dataset name: \"" + name + "\"");
            if (datasets.ContainsKey(name))
                throw new System.ArgumentException("Dataset " + name + " already exists.");
            // The dataset is created in the file before its wrapper joins the map, so a failed
            // create leaves the map unchanged.
            var dob = InternalDataObject.CreateDataset(this.owner, name, dataspace, type, storageProp);
            Dataset ret = new Dataset(this.owner, name, dob);
            this.datasets.Add(name, ret);
            GC.KeepAlive(this);
            return ret;
        }


        public override Dataset CreateReplace(string name, Dataspace dataspace, Type type, StorageProperties storageProp)
        {
            if (this.datasets == null)
                throw new System.InvalidOperationException("The group of the datasets has been deleted");
            if (!HDF5Utils.ValidHDF5Name(name))
                throw new System.FormatException("Inavlid HDF5 dataset name: \"" + name + "\"");
            if (this.datasets.ContainsKey(name))
            {
                // An existing dataset is deleted from both file and map before the new one is
                // made; if creation then fails, the name is left empty.
                Remove(name);
            }
            var dob = InternalDataObject.CreateDataset(this.owner, name, dataspace, type, storageProp);
            Dataset ret = new Dataset(this.owner, name, dob);
            this.datasets.Add(name, ret);
            GC.KeepAlive(this);
            return ret;
        }

        protected override void Insert(string key, Dataset value, bool add)
        {
            var ds = this.datasets;
            if (ds == null)
                throw new System.InvalidOperationException("The group of the datasets has been deleted");
            Dataset itm = null;
            itm = null;
            // Example: setting the indexer for "x" to v while "x" holds w checks v, deletes w from
            // the file, and stores a new wrapper made from v under "x". Add with "x" already
            // present throws instead.
            if (ds.TryGetValue(key, out itm))
            {
                if (add)
                    throw new System.ArgumentException("Dataset " + key + " already exists.");
                // Reassigning the same instance does nothing, so the dataset is not deleted only
                // to be added again.
                if (value == itm)
                {
                    GC.KeepAlive(this);
                    return;
                }
                // Validity is checked only when an entry is being replaced, and before the old
                // dataset is deleted.
                value.AssertValid();
                Remove(key);
            }
            // The map stores a fresh Dataset built from value and key, not value itself.
            this.datasets.Add(key, new Dataset(this.owner, value, key));
            GC.KeepAlive(this);
        }


    }
}
