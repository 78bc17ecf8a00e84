using System;
using System.Runtime.InteropServices;
using System.Text;
using HDF5.Library.Native;
using HDF5.Utils;

namespace HDF5
{
    abstract partial class TypeManager : NativeMethods
    {
        internal static unsafe void FreeNativeMemory(void* memory)
        {
            Marshal.FreeHGlobal((IntPtr)memory);
        }

        internal static unsafe SByte* StringToNullTerminatedUTF8(String s)
        {
            if (s == null)
                return null;
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            byte* utf8 = (byte*)Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, (IntPtr)utf8, bytes.Length);
            utf8[bytes.Length] = 0;
            return (SByte*)utf8;
        }

        internal static unsafe String NullTerminatedUTF8ToString(SByte* utf8)
        {
            if (utf8 == null)
                return null;
            int length = 0;
            while (utf8[length] != 0)
                length++;
            return new String(utf8, 0, length, Encoding.UTF8);
        }

        protected static Int32 Elements(Int32[] count)
        {
            Int32 n = 1;
            foreach (Int32 c in count)
                n *= c;
            return n;
        }

        /// <summary>
        /// Reads or writes the pinned buffer <paramref name="data"/>: the block offset/count of it against
        /// the selection of file_space_id, or, with offset null, the whole object against the whole buffer.
        /// </summary>
        protected static unsafe void Transfer(InternalDataObject ido, Int64 memTypeId, Int64 file_space_id, Array data, Int32[] offset, Int32[] count, bool write)
        {
            FileContext ctx = ido.Context;
            Int64 memSpace = H5S_ALL;
            if (offset != null)
            {
                var dims = new UInt64[data.Rank];
                for (int i = 0; i < dims.Length; i++)
                    dims[i] = (UInt64)data.GetLength(i);
                memSpace = ctx.Check(H5Screate_simple(dims.Length, dims, null));
            }
            GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                if (offset != null)
                    ctx.Check(H5Sselect_hyperslab(memSpace, H5S_seloper_t.H5S_SELECT_SET, Array.ConvertAll(offset, o => (UInt64)o), null, Array.ConvertAll(count, c => (UInt64)c), null));
                ido.Transfer(memTypeId, memSpace, file_space_id, (void*)pin.AddrOfPinnedObject(), write);
            }
            finally
            {
                pin.Free();
                if (memSpace != H5S_ALL)
                    H5Sclose(memSpace);
            }
        }
    }

    partial class BlittableTypeManager
    {
        public BlittableTypeManager(Type type, Int64 memTypeId)
        {
            this.type = type;
            this.memTypeId = memTypeId;
        }

        public override void Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Array data, Int32[] offset, Int32[] count)
        {
            Transfer(ido, memTypeId, file_space_id, data, offset, count, false);
        }

        public override Object Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id)
        {
            Array value = Array.CreateInstance(type, 1);
            Transfer(ido, memTypeId, file_space_id, value, null, null, false);
            return value.GetValue(0);
        }

        public override void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Array data, Int32[] offset, Int32[] count)
        {
            Transfer(ido, memTypeId, file_space_id, data, offset, count, true);
        }

        public override void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Object scalar)
        {
            Array value = Array.CreateInstance(type, 1);
            value.SetValue(scalar, 0);
            Transfer(ido, memTypeId, file_space_id, value, null, null, true);
        }
    }

    /// <summary>In memory a bool travels as a 32 bit hbool_t; HDF5 converts it to the stored type.</summary>
    partial class BooleanTypeManager
    {
        public override void Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Array data, Int32[] offset, Int32[] count)
        {
            var values = new UInt32[Elements(count)];
            Transfer(ido, H5T_NATIVE_UINT_g, file_space_id, values, new Int32[1], new[] { values.Length }, false);
            var iterator = new MultiDimensionalArrayIterator(data, offset, count);
            foreach (UInt32 b in values)
                iterator.SetNext(hbool_t_to_bool(b));
        }

        public override Object Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id)
        {
            var value = new UInt32[1];
            Transfer(ido, H5T_NATIVE_UINT_g, file_space_id, value, null, null, false);
            return hbool_t_to_bool(value[0]);
        }

        public override void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Array data, Int32[] offset, Int32[] count)
        {
            var values = new UInt32[Elements(count)];
            var iterator = new MultiDimensionalArrayIterator(data, offset, count);
            for (int i = 0; i < values.Length; i++)
                values[i] = bool_to_hbool_t(iterator.GetNext());
            Transfer(ido, H5T_NATIVE_UINT_g, file_space_id, values, new Int32[1], new[] { values.Length }, true);
        }

        public override void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Object scalar)
        {
            Transfer(ido, H5T_NATIVE_UINT_g, file_space_id, new[] { bool_to_hbool_t(scalar) }, null, null, true);
        }
    }

    /// <summary>Strings are stored as variable-length UTF-8; the library allocates what it reads.</summary>
    partial class StringTypeManager
    {
        public StringTypeManager(FileContext ctx)
        {
            memTypeId = ctx.Check(H5Tcopy(H5T_C_S1_g));
            ctx.Check(H5Tset_size(memTypeId, H5T_VARIABLE));
            ctx.Check(H5Tset_cset(memTypeId, H5T_cset_t.H5T_CSET_UTF8));
        }

        unsafe String[] ReadStrings(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Int32 n, bool whole)
        {
            CheckType(ido, fileTypeId);
            var pointers = new IntPtr[n];
            Transfer(ido, memTypeId, file_space_id, pointers, whole ? null : new Int32[1], new[] { n }, false);
            var strings = new String[n];
            for (int i = 0; i < n; i++)
            {
                strings[i] = NullTerminatedUTF8ToString((SByte*)pointers[i]);
                if (pointers[i] != IntPtr.Zero)
                    H5free_memory(pointers[i]);
            }
            return strings;
        }

        unsafe void WriteStrings(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, String[] strings, bool whole)
        {
            CheckType(ido, fileTypeId);
            var pointers = new IntPtr[strings.Length];
            try
            {
                for (int i = 0; i < strings.Length; i++)
                    pointers[i] = (IntPtr)StringToNullTerminatedUTF8(strings[i]);
                Transfer(ido, memTypeId, file_space_id, pointers, whole ? null : new Int32[1], new[] { strings.Length }, true);
            }
            finally
            {
                foreach (IntPtr p in pointers)
                    if (p != IntPtr.Zero)
                        FreeMemoryFromStringToNullTerminatedUTF8((SByte*)p);
            }
        }

        public override void Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Array data, Int32[] offset, Int32[] count)
        {
            var iterator = new MultiDimensionalArrayIterator(data, offset, count);
            foreach (String s in ReadStrings(ido, fileTypeId, file_space_id, Elements(count), false))
                iterator.SetNext(s);
        }

        public override Object Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id)
        {
            return ReadStrings(ido, fileTypeId, file_space_id, 1, true)[0];
        }

        public override void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Array data, Int32[] offset, Int32[] count)
        {
            var strings = new String[Elements(count)];
            var iterator = new MultiDimensionalArrayIterator(data, offset, count);
            for (int i = 0; i < strings.Length; i++)
                strings[i] = (String)iterator.GetNext();
            WriteStrings(ido, fileTypeId, file_space_id, strings, false);
        }

        public override void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Object scalar)
        {
            WriteStrings(ido, fileTypeId, file_space_id, new[] { (String)scalar }, true);
        }
    }

    /// <summary>One opaque blob per object, read and written with the stored type itself.</summary>
    partial class OpaqueDataTypeManager
    {
        public override Object Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id)
        {
            if (IsZeroLengthOpaqueWorkaround(fileTypeId))
                return new OpaqueData(new byte[0]);
            if (H5Tget_class(fileTypeId) != H5T_class_t.H5T_OPAQUE)
                throw new HDF5Error("Item is not opaque data");
            var data = new byte[H5Tget_size(fileTypeId)];
            Transfer(ido, fileTypeId, file_space_id, data, null, null, false);
            return new OpaqueData(data);
        }

        public override void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Object scalar)
        {
            byte[] data = ((OpaqueData)scalar).data;
            if (IsZeroLengthOpaqueWorkaround(fileTypeId))
                data = new byte[1];
            else if ((UInt64)data.Length != H5Tget_size(fileTypeId))
                throw new HDF5Error("The opaque data does not have the size of the stored type");
            Transfer(ido, fileTypeId, file_space_id, data, null, null, true);
        }
    }
}
