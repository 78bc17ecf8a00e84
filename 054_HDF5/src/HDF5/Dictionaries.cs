using System;
using System.Collections;
using System.Collections.Generic;

namespace HDF5
{
    /// <summary>
    /// The named children of a group (or the attributes of an object), kept in step with the file: removing
    /// an entry deletes the object from the file.
    /// </summary>
    public abstract class ObjectDictionary<T> : IEnumerable<KeyValuePair<String, T>>
    {
        private protected ObjectDictionary() { }

        public abstract bool IsSynchronized { get; }
        public abstract Object SyncRoot { get; }
        public abstract int Count { get; }
        public abstract bool IsFixedSize { get; }
        public abstract bool IsReadOnly { get; }
        public abstract ICollection<String> Keys { get; }
        public abstract ICollection<T> Values { get; }
        public abstract void Clear();
        public abstract IEnumerator<KeyValuePair<String, T>> GetEnumerator();
        public abstract bool Remove(String key);
        public abstract bool TryGetValue(String key, out T value);
        protected abstract void Insert(String key, T value, bool add);

        /// <summary>Gets the entry (KeyNotFoundException when missing) or links an existing object under the key.</summary>
        public T this[String key]
        {
            get
            {
                T value;
                if (!TryGetValue(key, out value))
                    throw new KeyNotFoundException("\"" + key + "\" does not exist.");
                return value;
            }
            set { Insert(key, value, false); }
        }

        public void Add(String key, T value)
        {
            Insert(key, value, true);
        }

        public bool ContainsKey(String key)
        {
            T value;
            return TryGetValue(key, out value);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class GroupDictionary : ObjectDictionary<Group>
    {
        private protected GroupDictionary() { }

        /// <summary>Creates a new child group; an existing name throws.</summary>
        public abstract Group CreateNew(String name);
        /// <summary>Returns the child group, creating it when missing.</summary>
        public abstract Group OpenCreate(String name);
    }

    public abstract class DatasetDictionary : ObjectDictionary<Dataset>
    {
        private protected DatasetDictionary() { }

        public abstract Dataset CreateNew(String name, Dataspace dataspace, Type type, StorageProperties storageProp);
        /// <summary>Creates the dataset, deleting an existing one of that name first.</summary>
        public abstract Dataset CreateReplace(String name, Dataspace dataspace, Type type, StorageProperties storageProp);

        public Dataset CreateNew(String name, Dataspace dataspace, Type type)
        {
            return CreateNew(name, dataspace, type, null);
        }

        public Dataset CreateReplace(String name, Dataspace dataspace, Type type)
        {
            return CreateReplace(name, dataspace, type, null);
        }
    }

    public abstract class AttributeDictionary : ObjectDictionary<Attribute>
    {
        private protected AttributeDictionary() { }

        public abstract Attribute CreateNew(String name, Dataspace dataspace, Type type, StorageProperties storageProp);
        public abstract Attribute CreateReplace(String name, Dataspace dataspace, Type type, StorageProperties storageProp);
        /// <summary>Stores the value as a scalar attribute of its own type, replacing one of that name.</summary>
        public abstract void SetScalar(String name, Object scalar);
        public abstract T GetScalar<T>(String name);
        /// <summary>Reads the attribute as T, or returns <paramref name="defaultValue"/> when it is missing.</summary>
        public abstract T GetScalarOpt<T>(String name, T defaultValue);
    }

    partial class InternalGroupDictionary
    {
        internal InternalGroupDictionary(FileContext ctx, InternalGroup owner)
        {
            this.ctx = ctx;
            this.owner = owner;
            this.groups = new Dictionary<string, Group>();
        }
    }

    partial class InternalDatasetDictionary
    {
        internal InternalDatasetDictionary(FileContext ctx, InternalObject owner)
        {
            this.ctx = ctx;
            this.owner = owner;
            this.datasets = new Dictionary<string, Dataset>();
        }
    }

    partial class InternalAttributeDictionary
    {
        internal InternalAttributeDictionary(FileContext ctx, InternalObject owner)
        {
            this.ctx = ctx;
            this.owner = owner;
            this.attributes = new Dictionary<string, Attribute>();
        }
    }
}
