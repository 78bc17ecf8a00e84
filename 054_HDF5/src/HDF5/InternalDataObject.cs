using System;
using System.Text;
using HDF5.Library.Native;
using static HDF5.Library.Native.NativeMethods;

namespace HDF5
{
    /// <summary>
    /// An open HDF5 dataset or attribute: its id, stored type and current extent, and the typed reads and
    /// writes the <see cref="TypeManager"/>s do on it.
    /// </summary>
    class InternalDataObject : InternalObject
    {
        readonly bool isAttribute;
        readonly Int64 typeId;
        Dataspace dataspace;

        InternalDataObject(FileContext ctx, Int64 id, bool isAttribute)
            : base(ctx, 1, new UniqueObjectId())
        {
            this.Id = id;
            this.isAttribute = isAttribute;
            ctx.TotalObjects++;
            typeId = ctx.Check(isAttribute ? H5Aget_type(id) : H5Dget_type(id));
            Int64 space = ctx.Check(isAttribute ? H5Aget_space(id) : H5Dget_space(id));
            try
            {
                Int32 rank = (Int32)ctx.Check(H5Sget_simple_extent_ndims(space));
                if (rank == 0)
                    dataspace = Dataspace.Scalar;
                else
                {
                    var dims = new UInt64[rank];
                    var maxDims = new UInt64[rank];
                    ctx.Check(H5Sget_simple_extent_dims(space, dims, maxDims));
                    dataspace = new Dataspace(dims, maxDims, true);
                }
            }
            finally
            {
                H5Sclose(space);
            }
        }

        public static InternalDataObject OpenDataset(InternalObject parent, String name)
        {
            return new InternalDataObject(parent.Context, parent.Context.Check(H5Dopen2(parent.Id, name, H5P_DEFAULT)), false);
        }

        public static InternalDataObject OpenAttribute(InternalObject parent, String name)
        {
            return new InternalDataObject(parent.Context, parent.Context.Check(H5Aopen(parent.Id, name, H5P_DEFAULT)), true);
        }

        public static void DeleteDataset(InternalObject parent, String name)
        {
            parent.Context.Check(H5Ldelete(parent.Id, name, H5P_DEFAULT));
        }

        public static void DeleteAttribute(InternalObject parent, String name)
        {
            parent.Context.Check(H5Adelete(parent.Id, name));
        }

        /// <summary>Adds the hard link <paramref name="toName"/> in <paramref name="to"/> to an existing object.</summary>
        public static void Link(InternalObject from, String fromName, InternalObject to, String toName)
        {
            to.Context.Check(H5Lcreate_hard(from.Id, fromName, to.Id, toName, H5P_DEFAULT, H5P_DEFAULT));
        }

        public static InternalDataObject CreateDataset(InternalObject parent, String name, Dataspace dataspace, Type type, StorageProperties storageProp)
        {
            return Create(parent, name, dataspace, type, storageProp, false);
        }

        public static InternalDataObject CreateAttribute(InternalObject parent, String name, Dataspace dataspace, Type type, StorageProperties storageProp)
        {
            return Create(parent, name, dataspace, type, storageProp, true);
        }

        /// <summary>
        /// A dataset with <see cref="StorageProperties.ChunkSize"/> is stored in chunks (and can then grow up
        /// to its maximum dimensions), compressed with zlib where enabled.
        /// </summary>
        static InternalDataObject Create(InternalObject parent, String name, Dataspace dataspace, Type type, StorageProperties storageProp, bool isAttribute)
        {
            FileContext ctx = parent.Context;
            Int64 fileTypeId = ctx.Check(TypeManager.GetTypeManager(ctx, type).GetCreationTypeId(ctx, dataspace, storageProp));
            Int64 space = -1, dcpl = H5P_DEFAULT;
            try
            {
                space = ctx.Check(dataspace.IsScalar ? H5Screate(H5S_class_t.H5S_SCALAR)
                    : H5Screate_simple(dataspace.Rank, dataspace.dimension, dataspace.maxDimension));
                if (isAttribute)
                    return new InternalDataObject(ctx, ctx.Check(H5Acreate2(parent.Id, name, fileTypeId, space, H5P_DEFAULT, H5P_DEFAULT)), true);
                if (storageProp != null && storageProp.ChunkSize != null)
                {
                    dcpl = ctx.Check(H5Pcreate(H5P_CLS_DATASET_CREATE_ID_g));
                    ctx.Check(H5Pset_chunk(dcpl, storageProp.ChunkSize.Length, storageProp.ChunkSize));
                    if (storageProp.EnableZLIBCompression)
                        ctx.Check(H5Pset_deflate(dcpl, (UInt32)storageProp.ZLIBCompressionLevel));
                }
                return new InternalDataObject(ctx, ctx.Check(H5Dcreate2(parent.Id, name, fileTypeId, space, H5P_DEFAULT, dcpl, H5P_DEFAULT)), false);
            }
            finally
            {
                H5Tclose(fileTypeId);
                if (space >= 0)
                    H5Sclose(space);
                if (dcpl != H5P_DEFAULT)
                    H5Pclose(dcpl);
            }
        }

        public Dataspace Dataspace
        {
            get { return dataspace; }
        }

        public DatasetDataType Datatype
        {
            get
            {
                UInt64 size = H5Tget_size(typeId);
                switch (H5Tget_class(typeId))
                {
                    case H5T_class_t.H5T_INTEGER:
                        bool signed = H5Tget_sign(typeId) == 1;
                        switch (size)
                        {
                            case 1: return signed ? DatasetDataType.Int8 : DatasetDataType.UInt8;
                            case 2: return signed ? DatasetDataType.Int16 : DatasetDataType.UInt16;
                            case 4: return signed ? DatasetDataType.Int32 : DatasetDataType.UInt32;
                            case 8: return signed ? DatasetDataType.Int64 : DatasetDataType.UInt64;
                        }
                        break;
                    case H5T_class_t.H5T_FLOAT:
                        if (size == 4)
                            return DatasetDataType.Float32;
                        if (size == 8)
                            return DatasetDataType.Float64;
                        break;
                    case H5T_class_t.H5T_STRING:
                        return DatasetDataType.String;
                    case H5T_class_t.H5T_OPAQUE:
                        return DatasetDataType.Opaque;
                }
                return DatasetDataType.Unknown;
            }
        }

        public String Comment
        {
            get
            {
                Int64 length = ctx.Check(H5Oget_comment(Id, null, 0));
                var buf = new byte[length + 1];
                ctx.Check(H5Oget_comment(Id, buf, (UInt64)buf.Length));
                return Encoding.UTF8.GetString(buf, 0, (Int32)length);
            }
            set
            {
                ctx.Check(H5Oset_comment(Id, Encoding.UTF8.GetBytes(value + "\0")));
            }
        }

        void CheckScalar()
        {
            UInt64 n = 1;
            if (!dataspace.IsScalar)
                foreach (UInt64 d in dataspace.dimension)
                    n *= d;
            if (n != 1)
                throw new HDF5Error("The data object does not hold exactly one element");
        }

        public Object GetScalar(Type type)
        {
            CheckScalar();
            return TypeManager.GetTypeManager(ctx, type).Read(this, typeId, H5S_ALL);
        }

        public void SetScalar(Object scalar)
        {
            CheckScalar();
            TypeManager.GetTypeManager(ctx, scalar.GetType()).Write(this, typeId, H5S_ALL, scalar);
        }

        public void GetAll(Array data)
        {
            All(data, false);
        }

        public void SetAll(Array data)
        {
            All(data, true);
        }

        void All(Array data, bool write)
        {
            Int32 rank = dataspace.Rank;
            if (data.Rank != rank)
                throw new RankException("The array must have the rank of the dataspace");
            var offset = new Int32[rank];
            var count = new Int32[rank];
            for (int i = 0; i < rank; i++)
            {
                count[i] = (Int32)dataspace.dimension[i];
                if (data.GetLength(i) < count[i])
                    throw new ArgumentException("The array is smaller than the dataspace", "data");
            }
            if (isAttribute && data.Length != Elements(count))
                throw new HDF5NotSupportedError("Attributes are read and written whole: the array must have the size of the dataspace");
            if (Array.IndexOf(count, 0) >= 0)
                return;
            TypeManager tm = TypeManager.GetTypeManager(ctx, data.GetType().GetElementType());
            if (write)
                tm.Write(this, typeId, H5S_ALL, data, offset, count);
            else
                tm.Read(this, typeId, H5S_ALL, data, offset, count);
        }

        static Int64 Elements(Int32[] count)
        {
            Int64 n = 1;
            foreach (Int32 c in count)
                n *= c;
            return n;
        }

        /// <summary>
        /// Reads or writes the block at <paramref name="position"/>; a write beyond the current extent
        /// first extends the dataset (up to its maximum dimensions).
        /// </summary>
        public void Range(UInt64[] position, Array data, Int32[] offset, Int32[] count, bool write)
        {
            if (Array.IndexOf(count, 0) >= 0)
                return;
            if (write)
            {
                UInt64[] dims = (UInt64[])dataspace.dimension.Clone();
                bool grow = false;
                for (int i = 0; i < dims.Length; i++)
                {
                    if (position[i] + (UInt64)count[i] > dims[i])
                    {
                        dims[i] = position[i] + (UInt64)count[i];
                        grow = true;
                    }
                }
                if (grow)
                {
                    ctx.Check(H5Dset_extent(Id, dims));
                    dataspace = new Dataspace(dataspace, dims);
                }
            }
            Int64 fileSpace = ctx.Check(H5Dget_space(Id));
            try
            {
                ctx.Check(H5Sselect_hyperslab(fileSpace, H5S_seloper_t.H5S_SELECT_SET, position, null, Array.ConvertAll(count, c => (UInt64)c), null));
                TypeManager tm = TypeManager.GetTypeManager(ctx, data.GetType().GetElementType());
                if (write)
                    tm.Write(this, typeId, fileSpace, data, offset, count);
                else
                    tm.Read(this, typeId, fileSpace, data, offset, count);
            }
            finally
            {
                H5Sclose(fileSpace);
            }
        }

        internal unsafe void Transfer(Int64 memTypeId, Int64 memSpaceId, Int64 fileSpaceId, void* buf, bool write)
        {
            if (isAttribute)
                ctx.Check(write ? H5Awrite(Id, memTypeId, buf) : H5Aread(Id, memTypeId, buf));
            else if (write)
                ctx.Check(H5Dwrite(Id, memTypeId, memSpaceId, fileSpaceId, H5P_DEFAULT, buf));
            else
                ctx.Check(H5Dread(Id, memTypeId, memSpaceId, fileSpaceId, H5P_DEFAULT, buf));
        }

        protected override void Close()
        {
            H5Tclose(typeId);
            ctx.CheckClose(isAttribute ? H5Aclose(Id) : H5Dclose(Id));
            ctx.TotalObjects--;
            ctx.ThrowCloseException();
        }
    }
}
