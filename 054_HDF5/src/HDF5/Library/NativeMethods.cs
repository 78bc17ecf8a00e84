using System;
using System.Runtime.InteropServices;

namespace HDF5.Library.Native
{
    public enum H5F_scope_t { LOCAL = 0, GLOBAL = 1 }
    public enum H5S_class_t { H5S_SCALAR = 0, H5S_SIMPLE = 1 }
    public enum H5S_seloper_t { H5S_SELECT_SET = 0 }
    public enum H5T_class_t { H5T_NO_CLASS = -1, H5T_INTEGER = 0, H5T_FLOAT = 1, H5T_STRING = 3, H5T_BITFIELD = 4, H5T_OPAQUE = 5 }
    public enum H5T_pad_t { H5T_PAD_ZERO = 0 }
    public enum H5T_cset_t { H5T_CSET_ASCII = 0, H5T_CSET_UTF8 = 1 }

    /// <summary>
    /// The HDF5 1.10 C library (Debian libhdf5-103-1; hid_t is 64 bit) through P/Invoke. The H5T_NATIVE_*
    /// and H5P_CLS_* ids are exported data, read with dlsym after H5open.
    /// </summary>
    internal class NativeMethods
    {
        const string Lib = "libhdf5_serial.so.103";
        internal const long H5P_DEFAULT = 0, H5S_ALL = 0, H5E_DEFAULT = 0;
        internal const uint H5F_ACC_RDONLY = 0, H5F_ACC_RDWR = 1, H5F_ACC_TRUNC = 2;
        internal const ulong H5T_VARIABLE = UInt64.MaxValue;
        internal const int H5O_TYPE_GROUP = 0, H5O_TYPE_DATASET = 1;

        protected NativeMethods() { }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int H5L_iterate_t(long group, IntPtr name, IntPtr info, IntPtr data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int H5A_operator2_t(long location, IntPtr name, IntPtr info, IntPtr data);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int H5E_walk2_t(uint n, IntPtr errDesc, IntPtr data);

        [StructLayout(LayoutKind.Sequential)]
        internal struct H5E_error2_t
        {
            public long cls_id, maj_num, min_num;
            public uint line;
            public IntPtr func_name, file_name, desc;
        }

        [DllImport(Lib)] internal static extern int H5open();
        [DllImport(Lib)] internal static extern int H5dont_atexit();
        [DllImport(Lib)] internal static extern int H5Eset_auto2(long estack, IntPtr func, IntPtr data);
        [DllImport(Lib)] internal static extern int H5Ewalk2(long estack, int direction, H5E_walk2_t func, IntPtr data);
        [DllImport(Lib)] internal static extern long H5Eget_msg(long msg, out int type, byte[] buf, ulong size);

        [DllImport(Lib)] internal static extern long H5Fcreate(string name, uint flags, long fcpl, long fapl);
        [DllImport(Lib)] internal static extern long H5Fopen(string name, uint flags, long fapl);
        [DllImport(Lib)] internal static extern int H5Fflush(long obj, H5F_scope_t scope);
        [DllImport(Lib)] internal static extern int H5Fclose(long file);
        [DllImport(Lib)] internal static extern long H5Fget_file_image(long file, byte[] buf, ulong len);

        [DllImport(Lib)] internal static extern long H5Pcreate(long cls);
        [DllImport(Lib)] internal static extern int H5Pclose(long plist);
        [DllImport(Lib)] internal static extern int H5Pset_fapl_core(long fapl, ulong increment, byte backingStore);
        [DllImport(Lib)] internal static extern int H5Pset_file_image(long fapl, byte[] buf, ulong len);
        [DllImport(Lib)] internal static extern int H5Pset_chunk(long plist, int ndims, ulong[] dims);
        [DllImport(Lib)] internal static extern int H5Pset_deflate(long plist, uint level);

        [DllImport(Lib)] internal static extern long H5Gopen2(long loc, string name, long gapl);
        [DllImport(Lib)] internal static extern long H5Gcreate2(long loc, string name, long lcpl, long gcpl, long gapl);
        [DllImport(Lib)] internal static extern int H5Gclose(long group);
        [DllImport(Lib)] internal static extern int H5Literate(long group, int indexType, int order, ref ulong idx, H5L_iterate_t op, IntPtr data);
        [DllImport(Lib)] internal static extern int H5Ldelete(long loc, string name, long lapl);
        [DllImport(Lib)] internal static extern int H5Lcreate_hard(long curLoc, string curName, long dstLoc, string dstName, long lcpl, long lapl);
        [DllImport(Lib)] internal static extern unsafe int H5Oget_info2(long loc, byte* info, uint fields);
        [DllImport(Lib)] internal static extern unsafe int H5Oget_info_by_name2(long loc, string name, byte* info, uint fields, long lapl);
        [DllImport(Lib)] internal static extern long H5Oget_comment(long obj, byte[] comment, ulong size);
        [DllImport(Lib)] internal static extern int H5Oset_comment(long obj, byte[] comment);

        [DllImport(Lib)] internal static extern long H5Dopen2(long loc, string name, long dapl);
        [DllImport(Lib)] internal static extern long H5Dcreate2(long loc, string name, long type, long space, long lcpl, long dcpl, long dapl);
        [DllImport(Lib)] internal static extern int H5Dclose(long dset);
        [DllImport(Lib)] internal static extern long H5Dget_space(long dset);
        [DllImport(Lib)] internal static extern long H5Dget_type(long dset);
        [DllImport(Lib)] internal static extern unsafe int H5Dread(long dset, long memType, long memSpace, long fileSpace, long xfer, void* buf);
        [DllImport(Lib)] internal static extern unsafe int H5Dwrite(long dset, long memType, long memSpace, long fileSpace, long xfer, void* buf);
        [DllImport(Lib)] internal static extern int H5Dset_extent(long dset, ulong[] size);
        [DllImport(Lib)] internal static extern int H5free_memory(IntPtr mem);

        [DllImport(Lib)] internal static extern long H5Aopen(long obj, string name, long aapl);
        [DllImport(Lib)] internal static extern long H5Acreate2(long loc, string name, long type, long space, long acpl, long aapl);
        [DllImport(Lib)] internal static extern int H5Aclose(long attr);
        [DllImport(Lib)] internal static extern unsafe int H5Aread(long attr, long memType, void* buf);
        [DllImport(Lib)] internal static extern unsafe int H5Awrite(long attr, long memType, void* buf);
        [DllImport(Lib)] internal static extern int H5Adelete(long loc, string name);
        [DllImport(Lib)] internal static extern long H5Aget_space(long attr);
        [DllImport(Lib)] internal static extern long H5Aget_type(long attr);
        [DllImport(Lib)] internal static extern int H5Aiterate2(long loc, int indexType, int order, ref ulong n, H5A_operator2_t op, IntPtr data);

        [DllImport(Lib)] internal static extern long H5Screate(H5S_class_t type);
        [DllImport(Lib)] internal static extern long H5Screate_simple(int rank, ulong[] dims, ulong[] maxdims);
        [DllImport(Lib)] internal static extern int H5Sclose(long space);
        [DllImport(Lib)] internal static extern int H5Sget_simple_extent_ndims(long space);
        [DllImport(Lib)] internal static extern int H5Sget_simple_extent_dims(long space, ulong[] dims, ulong[] maxdims);
        [DllImport(Lib)] internal static extern int H5Sselect_hyperslab(long space, H5S_seloper_t op, ulong[] start, ulong[] stride, ulong[] count, ulong[] block);

        [DllImport(Lib)] internal static extern long H5Tcopy(long type);
        [DllImport(Lib)] internal static extern int H5Tclose(long type);
        [DllImport(Lib)] internal static extern long H5Tcreate(H5T_class_t type, ulong size);
        [DllImport(Lib)] internal static extern H5T_class_t H5Tget_class(long type);
        [DllImport(Lib)] internal static extern ulong H5Tget_size(long type);
        [DllImport(Lib)] internal static extern int H5Tset_size(long type, ulong size);
        [DllImport(Lib)] internal static extern int H5Tget_sign(long type);
        [DllImport(Lib)] internal static extern int H5Tis_variable_str(long type);
        [DllImport(Lib)] internal static extern int H5Tset_cset(long type, H5T_cset_t cset);
        [DllImport(Lib)] internal static extern ulong H5Tget_precision(long type);
        [DllImport(Lib)] internal static extern int H5Tset_precision(long type, ulong precision);
        [DllImport(Lib)] internal static extern int H5Tget_offset(long type);
        [DllImport(Lib)] internal static extern int H5Tset_offset(long type, ulong offset);
        [DllImport(Lib)] internal static extern int H5Tset_pad(long type, H5T_pad_t lsb, H5T_pad_t msb);

        [DllImport("libdl.so.2")] static extern IntPtr dlopen(string file, int mode);
        [DllImport("libdl.so.2")] static extern IntPtr dlsym(IntPtr handle, string name);

        static IntPtr library;

        /// <summary>Reads an exported hid_t variable of the library (valid once H5open has run).</summary>
        static long Global(string name)
        {
            H5open();
            if (library == IntPtr.Zero)
                library = dlopen(Lib, 2 /*RTLD_NOW*/);
            IntPtr address = dlsym(library, name);
            if (address == IntPtr.Zero)
                throw new HDF5LibraryError("Symbol " + name + " not found in " + Lib);
            return Marshal.ReadInt64(address);
        }

        internal static long H5T_NATIVE_SCHAR_g => Global("H5T_NATIVE_SCHAR_g");
        internal static long H5T_NATIVE_UCHAR_g => Global("H5T_NATIVE_UCHAR_g");
        internal static long H5T_NATIVE_SHORT_g => Global("H5T_NATIVE_SHORT_g");
        internal static long H5T_NATIVE_USHORT_g => Global("H5T_NATIVE_USHORT_g");
        internal static long H5T_NATIVE_INT_g => Global("H5T_NATIVE_INT_g");
        internal static long H5T_NATIVE_UINT_g => Global("H5T_NATIVE_UINT_g");
        internal static long H5T_NATIVE_LLONG_g => Global("H5T_NATIVE_LLONG_g");
        internal static long H5T_NATIVE_ULLONG_g => Global("H5T_NATIVE_ULLONG_g");
        internal static long H5T_NATIVE_FLOAT_g => Global("H5T_NATIVE_FLOAT_g");
        internal static long H5T_NATIVE_DOUBLE_g => Global("H5T_NATIVE_DOUBLE_g");
        internal static long H5T_NATIVE_HBOOL_g => Global("H5T_NATIVE_HBOOL_g");
        internal static long H5T_NATIVE_OPAQUE_g => Global("H5T_NATIVE_OPAQUE_g");
        internal static long H5T_NATIVE_B8_g => Global("H5T_NATIVE_B8_g");
        internal static long H5T_C_S1_g => Global("H5T_C_S1_g");
        internal static long H5P_CLS_FILE_ACCESS_ID_g => Global("H5P_CLS_FILE_ACCESS_ID_g");
        internal static long H5P_CLS_DATASET_CREATE_ID_g => Global("H5P_CLS_DATASET_CREATE_ID_g");
    }
}
