using System;

namespace HDF5
{
    /// <summary>
    /// A named, typed, multi-dimensional array in a <see cref="Group"/>. Besides reading and writing it whole
    /// (<see cref="BaseDataObject"/>), blocks of it can be read and written; writing beyond the current end
    /// extends a chunked dataset.
    /// </summary>
    public sealed class Dataset : BaseDataObject
    {
        internal Dataset(InternalObject parent, String name)
            : base(parent, name, isAttribute: false)
        {
        }

        internal Dataset(InternalObject parent, String name, InternalDataObject dataobj)
            : base(parent, name, isAttribute: false)
        {
            this.dataobj = dataobj;
        }

        /// <summary>Links the existing dataset <paramref name="value"/> into <paramref name="parent"/> as <paramref name="name"/>.</summary>
        internal Dataset(InternalObject parent, Dataset value, String name)
            : base(parent, name, isAttribute: false)
        {
            InternalDataObject.Link(value.parent, value.name, parent, name);
        }

        public String Name
        {
            get { return name; }
        }

        /// <summary>Gets or sets the comment stored with the dataset ("" when there is none).</summary>
        public String Comment
        {
            get
            {
                Init();
                String result = dataobj.Comment;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                Init();
                dataobj.Comment = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>Reads <paramref name="count"/> items from <paramref name="position"/> on into data[offset...].</summary>
        public void GetRange(UInt64 position, Array data, Int32 offset, Int32 count)
        {
            GetRange(new[] { position }, data, new[] { offset }, new[] { count });
        }

        /// <summary>Writes data[offset...] (<paramref name="count"/> items) to <paramref name="position"/> on.</summary>
        public void SetRange(UInt64 position, Array data, Int32 offset, Int32 count)
        {
            SetRange(new[] { position }, data, new[] { offset }, new[] { count });
        }

        public void GetRange(UInt64[] position, Array data, Int32[] offset, Int32[] count)
        {
            Init();
            dataobj.Range(position, data, offset, count, false);
            GC.KeepAlive(this);
        }

        public void SetRange(UInt64[] position, Array data, Int32[] offset, Int32[] count)
        {
            Init();
            dataobj.Range(position, data, offset, count, true);
            GC.KeepAlive(this);
        }
    }
}
