/*
 * Maps .NET element types to HDF5 type handling. A cached factory picks one TypeManager per type,
 * and each manager supplies the HDF5 type id used to create items, plus conversions for the values
 * it reads or writes. Numeric types map directly onto native HDF5 types, and Boolean goes through
 * an integer flag. Strings, DateTime and enums are stored as variable-length strings: DateTime and
 * enum values are turned into text before the string base class writes them, and parsed back after
 * it reads. Opaque data gets a sized opaque type, or a one-bit bitfield marker when its size is
 * zero. A multi-dimensional iterator walks a rectangular sub-block of a .NET array one element at
 * a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using HDF5.Library.Native;
using HDF5.Utils;

namespace HDF5
{
    /// <summary>
    /// Cursor over a rectangular block of an Array that starts at offset and spans count elements
    /// per dimension. Each GetNext or SetNext uses the current index and then advances it, with the
    /// last dimension moving fastest.
    /// </summary>
    internal struct MultiDimensionalArrayIterator
    {
        private Array data;
        private Int32[] offset;
        private Int32[] current;
        /// <summary>
        /// Inclusive upper index for each dimension.
        /// </summary>
        private Int32[] max;

        /// <summary>
        /// Advances like an odometer: it increments the rightmost dimension still below its max and
        /// resets every dimension to its right back to its offset. Example with offset {2,0} and
        /// count {2,3}: max is {3,2}, so the visit order is (2,0),(2,1),(2,2),(3,0),(3,1),(3,2).
        /// When every dimension is at its max, all of them reset to offset and the walk starts
        /// over.
        /// </summary>
        private void Next()
        {
            Int32 index = current.Length - 1;
            while (index >= 0)
            {
                if (current[index] < max[index])
                {
                    current[index]++;
                    return;
                }
                else
                {
                    current[index] = offset[index];
                    index--;
                }
            }
            return;
        }

        public MultiDimensionalArrayIterator(Array data, Int32[] offset, Int32[] count)
            : this()
        {
            this.data = data;
            this.offset = offset;
            // offset and count must each hold one entry per array dimension, and count is read at
            // the same indices as offset.
            Int32 length = offset.Length;
            current = new Int32[length];
            max = new Int32[length];
            for (Int32 index = 0; index < current.Length; index++)
            {
                current[index] = offset[index];
                // A count of zero gives max = offset - 1, so that dimension is never incremented
                // and always resets.
                max[index] = offset[index] - 1 + count[index];
            }
        }

        public void SetNext(Object value)
        {
            // Array.SetValue with an index array throws if the value does not fit the element type
            // or the index is out of bounds.
            data.SetValue(value, current);
            Next();
        }
        public Object GetNext()
        {
            Object temp = data.GetValue(current);
            Next();
            return temp;
        }
    }

    partial class BlittableTypeManager : TypeManager
    {
        private Type type;
        /// <summary>
        /// Native HDF5 memory type that TypeManagerCreator.Create chooses for this element type.
        /// </summary>
        private Int64 memTypeId;

        /// <summary>
        /// Returns a fresh copy of the memory type id, so the caller can close it without closing
        /// memTypeId. GC.KeepAlive keeps this manager reachable until the native call has returned.
        /// </summary>
        public override Int64 GetCreationTypeId(FileContext ctx, Dataspace dataspace, StorageProperties storageProp)
        {
            Int64 temp = TypeManager.H5Tcopy(this.memTypeId);
            GC.KeepAlive(this);
            return temp;
        }
    }
    partial class BooleanTypeManager : TypeManager
    {
        /// <summary>
        /// Shared by all instances and set once from the native HDF5 boolean type after the library
        /// is opened.
        /// </summary>
        private static Int64 memTypeId;

        static BooleanTypeManager()
        {
            // H5open makes sure the library is initialized before its global type ids are read.
            TypeManager.H5open();
            memTypeId = TypeManager.H5T_NATIVE_HBOOL_g;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private static Boolean hbool_t_to_bool(UInt32 b)
        {
            return b == 0 ? false : true;
        }
        private static UInt32 bool_to_hbool_t(Object b)
        {
            // The boxed value must be a Boolean; anything else fails the cast with
            // InvalidCastException.
            return (Boolean)b ? 1U : 0U;
        }

        public override Int64 GetCreationTypeId(FileContext ctx, Dataspace dataspace, StorageProperties storageProp)
        {
            Int64 temp = TypeManager.H5Tcopy(memTypeId);
            GC.KeepAlive(this);
            return temp;
        }
    }
    partial class StringTypeManager : TypeManager
    {
        /// <summary>
        /// Memory type id handed out by GetCreationTypeId and inherited by subclasses.
        /// </summary>
        protected Int64 memTypeId;
        protected unsafe static void FreeMemoryFromStringToNullTerminatedUTF8(SByte* str)
        {
            FreeNativeMemory(str);
        }
        /// <summary>
        /// Throws HDF5Error for file types that are not strings and for fixed-length strings, so
        /// only variable-length strings pass.
        /// </summary>
        protected void CheckType(InternalDataObject ido, Int64 fileTypeId)
        {
            if (H5Tget_class(fileTypeId) != H5T_class_t.H5T_STRING)
                throw new HDF5Error("Item is not a (compatible) string");
            if (H5Tis_variable_str(fileTypeId) == 0)
                throw new HDF5Error("Item is not a variable length string");
        }

        public override Int64 GetCreationTypeId(FileContext ctx, Dataspace dataspace, StorageProperties storageProp)
        {
            Int64 temp = TypeManager.H5Tcopy(this.memTypeId);
            GC.KeepAlive(this);
            return temp;
        }
    }
    class DateTimeTypeManager : StringTypeManager
    {
        /// <summary>
        /// Accepted input forms: with a numeric UTC offset, with no zone, and with a trailing Z.
        /// FFFFFFF makes the fraction optional, up to seven digits, so text without fractional
        /// seconds also parses.
        /// </summary>
        private static String[] parseFormats = new String[]
		{
			"yyyy-MM-ddTHH:mm:ss.FFFFFFFzzzzzz",
			"yyyy-MM-ddTHH:mm:ss.FFFFFFF",
			"yyyy-MM-ddTHH:mm:ss.FFFFFFFZ"
		};

        private static DateTime StringToDateTime(String s)
        {
            // RoundtripKind restores the Kind from the text: Z gives Utc, an offset gives Local,
            // and no zone gives Unspecified. Surrounding whitespace is ignored, and any other
            // layout throws FormatException.
            return DateTime.ParseExact(s, parseFormats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.RoundtripKind | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite);
        }
        private static String DateTimeToString(DateTime t)
        {
            // Picks the layout by Kind so the written text parses back with the same Kind. fffffff
            // always writes seven fraction digits; for example, half a second becomes .5000000.
            switch (t.Kind)
            {
                case DateTimeKind.Utc:
                    return t.ToString("yyyy-MM-ddTHH:mm:ss.fffffffZ", DateTimeFormatInfo.InvariantInfo);
                case DateTimeKind.Local:
                    return t.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", DateTimeFormatInfo.InvariantInfo);
                default:
                    return t.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", DateTimeFormatInfo.InvariantInfo);
            }
        }

        private unsafe static DateTime NullTerminatedUTF8ToDateTime(SByte* utf8)
        {
            return DateTime.ParseExact(NullTerminatedUTF8ToString(utf8), parseFormats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.RoundtripKind | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite);
        }
        private unsafe static SByte* DateTimeToNullTerminatedUTF8(Object t)
        {
            return StringToNullTerminatedUTF8(DateTimeToString((DateTime)t));
        }

        public DateTimeTypeManager(FileContext ctx)
            : base(ctx)
        {

        }

        public unsafe override Object Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id)
        {
            // The base reads the stored string, which is then parsed with the same formats and
            // styles as StringToDateTime.
            Object temp = DateTime.ParseExact((String)base.Read(ido, fileTypeId, file_space_id), parseFormats, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.RoundtripKind | DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite);
            GC.KeepAlive(this);
            return temp;
        }
        public unsafe override void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Object scalar)
        {
            // scalar must be a DateTime; it is written as text through the string path.
            base.Write(ido, fileTypeId, file_space_id, DateTimeToString((DateTime)scalar));
        }
    }
    class EnumAsStringTypeManager : StringTypeManager
    {
        /// <summary>
        /// Holds the enum type used for parsing; because this is a struct field, the constructor
        /// assigns into it directly.
        /// </summary>
        private Converter converter;

        public EnumAsStringTypeManager(FileContext ctx, Type type) : base(ctx)
        {
            converter.type = type;
        }

        public override Object Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id)
        {
            // Enum.Parse accepts a member name, a comma-separated flag list or a numeric string,
            // matching case exactly, and throws ArgumentException when none fits.
            Object temp = Enum.Parse(converter.type, (String)base.Read(ido, fileTypeId, file_space_id));
            GC.KeepAlive(this);
            return temp;
        }
        public override void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Object scalar)
        {
            // ToString gives the member name, a list such as 'A, B' for combined flags, or the
            // number for an undefined value; each of these parses back in Read.
            base.Write(ido, fileTypeId, file_space_id, scalar.ToString());
            GC.KeepAlive(this);
        }

        public struct Converter
        {
            public Type type;

            public Converter(Type type)
            {
                this.type = type;
            }
            /// <summary>
            /// The two overloads convert in opposite directions: a boxed enum to native UTF-8 text,
            /// and native UTF-8 text back to a boxed value of type.
            /// </summary>
            public unsafe SByte* op_FunctionCall(Object e)
            {
                return StringToNullTerminatedUTF8(e.ToString());
            }
            public unsafe Object op_FunctionCall(SByte* utf8)
            {
                return Enum.Parse(this.type, NullTerminatedUTF8ToString(utf8));
            }
        }
    }
    partial class OpaqueDataTypeManager : TypeManager
    {
        private static Int64 memTypeId;

        static OpaqueDataTypeManager()
        {
            TypeManager.H5open();
            memTypeId = TypeManager.H5T_NATIVE_OPAQUE_g;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private static Boolean hbool_t_to_bool(UInt32 b)
        {
            return b == 0 ? false : true;
        }
        private static UInt32 bool_to_hbool_t(Object b)
        {
            return (Boolean)b ? 1U : 0U;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private static Boolean IsZeroLengthOpaqueWorkaround(Int64 fileTypeId)
        {
            // Recognizes the marker type that GetCreationTypeId builds for zero-size opaque data:
            // a bitfield with precision 1 and offset 3.
            return H5Tget_class(fileTypeId) == H5T_class_t.H5T_BITFIELD && H5Tget_precision(fileTypeId) == 1 && H5Tget_offset(fileTypeId) == 3;
        }

        public override Int64 GetCreationTypeId(FileContext ctx, Dataspace dataspace, StorageProperties storageProp)
        {
            // A null storageProp, or an OpaqueDataSize left at UInt64.MaxValue, falls through to
            // the HDF5Error below, so the size has to be set explicitly.
            if (storageProp != null)
            {
                UInt64 size = storageProp.OpaqueDataSize;
                if (size != UInt64.MaxValue)
                {
                    if (size != 0U)
                    {
                        // Creates an opaque type of exactly size bytes.
                        Int64 temp = ctx.Check(TypeManager.H5Tcreate(H5T_class_t.H5T_OPAQUE, size));
                        GC.KeepAlive(this);
                        return temp;
                    }
                    else//size == 0U is not allowed for opaque types, so use a bitfield instead
                    {
                        H5open();
                        // Starts from the 8-bit native bitfield and narrows it to a single bit at
                        // offset 3 with zero padding; IsZeroLengthOpaqueWorkaround matches exactly
                        // this combination.
                        Int64 temp = ctx.Check(H5Tcopy(H5T_NATIVE_B8_g));
                        ctx.Check(H5Tset_precision(temp, 1));
                        ctx.Check(H5Tset_offset(temp, 3));
                        ctx.Check(H5Tset_pad(temp, H5T_pad_t.H5T_PAD_ZERO, H5T_pad_t.H5T_PAD_ZERO));
                        return temp;
                    }
                }
            }
            throw new HDF5Error("storageProp.OpaqueDataSize must be set to the size of the opaque data to be written");
        }

        /// <summary>
        /// Array reads and writes of OpaqueData always throw HDF5NotYetImplementetError.
        /// </summary>
        public override void Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Array data, Int32[] offset, Int32[] count)
        {
            throw new HDF5NotYetImplementetError("Arrays of OpaqueData are not yet implemented");

        }
        public override void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Array data, Int32[] offset, Int32[] count)
        {
            throw new HDF5NotYetImplementetError("Arrays of OpaqueData are not yet implemented");
        }
    }
    class TypeManagerCreator
    {
        /// <summary>
        /// Cache holding one manager per .NET type, shared by all callers and guarded by the lock
        /// in GetTypeManager.
        /// </summary>
        private static Dictionary<Type, TypeManager> map = new Dictionary<Type, TypeManager>();

        /// <summary>
        /// Checks exact types in a fixed order and falls back to enums last; any other type throws
        /// HDF5Error. Each numeric branch calls H5open before reading the native type global it
        /// passes in.
        /// </summary>
        private static TypeManager Create(FileContext ctx, Type type)
        {

            if (type == typeof(SByte))
            {
                TypeManager.H5open();
                return new BlittableTypeManager(type, TypeManager.H5T_NATIVE_SCHAR_g);
            }
            if (type == typeof(Byte))
            {
                TypeManager.H5open();
                return new BlittableTypeManager(type, TypeManager.H5T_NATIVE_UCHAR_g);
            }

            if (type == typeof(Int16))
            {
                TypeManager.H5open();
                return new BlittableTypeManager(type, TypeManager.H5T_NATIVE_SHORT_g);
            }
            if (type == typeof(UInt16))
            {
                TypeManager.H5open();
                return new BlittableTypeManager(type, TypeManager.H5T_NATIVE_USHORT_g);
            }

            if (type == typeof(Int32))
            {
                TypeManager.H5open();
                return new BlittableTypeManager(type, TypeManager.H5T_NATIVE_INT_g);
            }
            if (type == typeof(UInt32))
            {
                TypeManager.H5open();
                return new BlittableTypeManager(type, TypeManager.H5T_NATIVE_UINT_g);
            }

            if (type == typeof(Int64))
            {
                TypeManager.H5open();
                return new BlittableTypeManager(type, TypeManager.H5T_NATIVE_LLONG_g);
            }
            if (type == typeof(UInt64))
            {
                TypeManager.H5open();
                return new BlittableTypeManager(type, TypeManager.H5T_NATIVE_ULLONG_g);
            }

            if (type == typeof(IntPtr))
            {
                TypeManager.H5open();
                // Pointer-sized integers follow the process: 4-byte pointers map to native int,
                // and anything else maps to native long long.
                return new BlittableTypeManager(type, IntPtr.Size == 4
                                                        ? TypeManager.H5T_NATIVE_INT_g
                                                        : TypeManager.H5T_NATIVE_LLONG_g);
            }
            if (type == typeof(UIntPtr))
            {
                TypeManager.H5open();
                return new BlittableTypeManager(type, UIntPtr.Size == 4
                                                        ? TypeManager.H5T_NATIVE_UINT_g
                                                        : TypeManager.H5T_NATIVE_ULLONG_g);
            }

            if (type == typeof(Single))
            {
                TypeManager.H5open();
                return new BlittableTypeManager(type, TypeManager.H5T_NATIVE_FLOAT_g);
            }
            if (type == typeof(Double))
            {
                TypeManager.H5open();
                return new BlittableTypeManager(type, TypeManager.H5T_NATIVE_DOUBLE_g);
            }
            // The Boolean and OpaqueData managers use their static type ids, while the
            // string-based managers below receive ctx.
            if (type == typeof(Boolean)) return new BooleanTypeManager();
            if (type == typeof(String)) return new StringTypeManager(ctx);
            if (type == typeof(DateTime)) return new DateTimeTypeManager(ctx);
            if (type == typeof(OpaqueData)) return new OpaqueDataTypeManager();
            // Any enum type gets its own manager and is stored as text by member name.
            if (type.IsEnum) return new EnumAsStringTypeManager(ctx, type);
            throw new HDF5Error("The type " + type.ToString() + " is not (yet) supported in HDF5");
        }

        /// <summary>
        /// Returns the cached manager for type, creating it on first request. The cache key is the
        /// type alone, so a manager built with the first caller's ctx is returned for every later
        /// ctx too.
        /// </summary>
        public static TypeManager GetTypeManager(FileContext ctx, Type type)
        {
            TypeManager temp = null;

            // The dictionary is locked, so concurrent first requests share a single manager.
            lock (map)
            {
                if (map.TryGetValue(type, out temp)) return temp;

                temp = Create(ctx, type);

                // Only a successful Create is cached; if it throws, nothing is stored and the next
                // request tries again.
                map[type] = temp;

                return temp;
            }
        }
    }
}
