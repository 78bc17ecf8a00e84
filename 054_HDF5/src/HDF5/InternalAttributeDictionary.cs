/*
 * Keeps the in-memory name-to-Attribute map for one owner object and mirrors changes into the
 * file. Populate fills the map from names that already exist. CreateNew and CreateReplace validate
 * the name, create the attribute in the file through InternalDataObject.CreateAttribute, and then
 * store a wrapper for it. Remove deletes from both file and map, while RemoveFromDictionary only
 * forgets the entry. Close closes every wrapper and nulls the map; after that, the members that
 * test the map throw InvalidOperationException. Add and indexer assignment are refused, so new
 * attributes come only from the Create methods.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace HDF5
{
    [DefaultMember("Item")]
    partial class InternalAttributeDictionary : AttributeDictionary
    {
        FileContext ctx;
        InternalObject owner;
        Dictionary<string, Attribute> attributes;

        void CheckOpen()
        {
            if (attributes == null)
                throw new System.InvalidOperationException("The base object of the attributes has been unloaded or deleted");
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a name that is already listed, so each name
        /// must be populated once.
        /// </summary>
        internal void Populate(string name)
        {
            attributes.Add(name, new Attribute(this.owner, name));
            GC.KeepAlive(this);
        }

        internal void Close()
        {
            // Read into a local so that the null test and the loop use the same map.
            var attrs = this.attributes;
            if (attrs != null)
            {
                foreach (var kvp in attrs.Values)
                {
                    kvp.Close();
                }
                // Nulling the map marks the dictionary as closed for CheckOpen and the other
                // guards.
                this.attributes = null;
            }
        }

        public override bool IsSynchronized { get { return false; } }

        public override object SyncRoot {
            get {
                this.CheckOpen();
                // The lock object handed out is the file context, not the map.
                return this.ctx;
            }
        }

        public override int Count {
            get {
                CheckOpen();
                int ret = attributes.Count;
                GC.KeepAlive(this);
                return ret;
            }
        }

        public override bool IsFixedSize { 
            get { 
                // Both IsFixedSize and IsReadOnly follow the file's read-only flag, not anything
                // about this map.
                this.CheckOpen(); return this.ctx.IsReadonly; }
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
                // Returns the map's live key view, not a copy, so it changes with later adds and
                // removes.
                var ret = attributes.Keys;
                GC.KeepAlive(this);
                return ret;
            }
        }

        public override ICollection<Attribute> Values
        {
            get
            {
                CheckOpen();
                var ret = attributes.Values;
                GC.KeepAlive(this);
                return ret;
            }
        }

        public override void Clear()
        {
            var a = this.attributes;
            if (a == null)
                throw new System.InvalidOperationException("The base object of the attributes has been unloaded or deleted");
            // Keys are copied out first because Remove changes the map, and changing a Dictionary
            // while enumerating it makes the enumerator throw.
            var keys = new string[a.Count];
            this.attributes.Keys.CopyTo(keys, 0);
            for (int i = 0; i < keys.Length; i++)
            {
                // Each removal deletes the attribute from the file too, not only from the map.
                this.Remove(keys[i]);
            }
        }

        public override IEnumerator<KeyValuePair<string, Attribute>> GetEnumerator()
        {
            this.CheckOpen();
            var ret = attributes.GetEnumerator();
            GC.KeepAlive(this);
            return ret;
        }

        public override bool Remove(string key)
        {
            var attrs = this.attributes;
            if (attrs == null)
                throw new System.InvalidOperationException("The base object of the attributes has been unloaded or deleted");
            Attribute attr = null;
            attr = null;
            if (!attrs.TryGetValue(key, out attr))
            {
                GC.KeepAlive(this);
                return false;
            }
            // The file deletion comes first; if Delete throws, the entry stays in the map.
            attr.Delete();
            this.attributes.Remove(key);
            GC.KeepAlive(this);
            return true;
        }

        #region These methods are used to delete attributes when the objects they are belonging to are closed.
        public virtual bool RemoveFromDictionary(string key)
        {
            var attrs = this.attributes;
            if (attrs == null)
                throw new System.InvalidOperationException("The base object of the attributes has been unloaded or deleted");
            // Only the map entry goes. The attribute stays in the file, and the wrapper is not
            // closed here; callers such as CloseAttribute close it themselves.
            attrs.Remove(key);
            GC.KeepAlive(this);
            return true;
        }
        #endregion

        public override bool TryGetValue(string key, out Attribute value)
        {
            var attrs = this.attributes;
            if (attrs == null)
                throw new System.InvalidOperationException("The base object of the attributes has been unloaded or deleted");
            var ret = attrs.TryGetValue(key, out value);
            GC.KeepAlive(this);
            return ret;
        }

        public override Attribute CreateNew(string name, Dataspace dataspace, Type type, StorageProperties storageProp)
        {
            if (this.attributes == null)
                throw new System.InvalidOperationException("The base object of the attributes has been unloaded or deleted");
            // The checks run in order: closed map, name syntax, then duplicates, so an invalid
            // name gives FormatException before any lookup.
            if (!HDF5Utils.ValidHDF5Name(name))
                throw new System.FormatException("Inavlid HDF5 attribute name: \"" + name + "\"");
            if (attributes.ContainsKey(name))
                throw new System.ArgumentException("Attribute " + name + " already exists.");
            // The attribute exists in the file before its wrapper is added to the map, so a failed
            // create leaves the map unchanged.
            var dob = InternalDataObject.CreateAttribute(this.owner, name, dataspace, type, storageProp);
            Attribute ret = new Attribute(this.owner, name, dob);
            this.attributes.Add(name, ret);
            GC.KeepAlive(this);
            return ret;
        }


        public override Attribute CreateReplace(string name, Dataspace dataspace, Type type, StorageProperties storageProp)
        {
            if (this.attributes == null)
                throw new System.InvalidOperationException("The base object of the attributes has been unloaded or deleted");
            if (!HDF5Utils.ValidHDF5Name(name))
                throw new System.FormatException("Inavlid HDF5 attribute name: \"" + name + "\"");
            // An existing attribute of that name is deleted from the file first; if the creation
            // below then fails, the old one stays deleted.
            if (this.attributes.ContainsKey(name))
            {
                Remove(name);
            }
            var dob = InternalDataObject.CreateAttribute(this.owner, name, dataspace, type, storageProp);
            Attribute ret = new Attribute(this.owner, name, dob);
            this.attributes.Add(name, ret);
            GC.KeepAlive(this);
            return ret;
        }

        public override void SetScalar(string name, Object scalar)
        {
            // A null scalar fails at GetType. The attribute type is the runtime type of the value,
            // so a boxed int passes typeof(int).
            Attribute attr =
                 this.CreateReplace(name, Dataspace.Scalar, scalar.GetType(),
                   null);
            attr.SetScalar(scalar);
            // The wrapper stays in the map but is unloaded after the write, as GetScalar also does
            // after a read.
            attr.Unload();
            GC.KeepAlive(this);
        }

        public override T GetScalar<T>(string name)
        {
            var attr = this[name];
            // The value comes back boxed, and the cast to T throws InvalidCastException unless the
            // boxed value is a T.
            Object ret = attr.GetScalar(typeof(T));
            attr.Unload();
            GC.KeepAlive(this);
            return (T)ret;
        }

        public override T GetScalarOpt<T>(string name, T defaultValue)
        {
            var attr = this.attributes;
            Attribute itm = null;
            itm = null;
            // A missing name returns defaultValue without touching the file.
            if (attr.TryGetValue(name, out itm))
            {
                Object ret = itm.GetScalar(typeof(T));
                itm.Unload();
                GC.KeepAlive(this);
                return (T)ret;
            }
            return defaultValue;
        }

        protected override void Insert(string key, Attribute value, bool add)
        {
            // Always throws, so Add and indexer assignment cannot create attributes.
            throw new System.InvalidOperationException("Adding attributes using Add or indexer is not permitted; use the Create* methods instead");
        }

    }
}
