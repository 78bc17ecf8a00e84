using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using HDF5.Library.Native;

namespace HDF5
{
    /// <summary>
    /// Turns the HDF5 error stack of the calling thread into an <see cref="HDF5LibraryError"/>: each entry
    /// wraps the one below it, so the outermost exception tells the API call and the innermost the cause.
    /// </summary>
    class HDF5ExceptionCreater
    {
        internal struct ErrorItem
        {
            public long maj_num;
            public long min_num;
            public string func_name;
            public uint line;
            public string desc;
        }

        public static Exception Create()
        {
            var items = new List<ErrorItem>();
            NativeMethods.H5E_walk2_t walk = (n, errDesc, data) =>
            {
                var e = (NativeMethods.H5E_error2_t)Marshal.PtrToStructure(errDesc, typeof(NativeMethods.H5E_error2_t));
                items.Add(new ErrorItem { maj_num = e.maj_num, min_num = e.min_num, line = e.line,
                    func_name = Marshal.PtrToStringAnsi(e.func_name), desc = Marshal.PtrToStringAnsi(e.desc) });
                return 0;
            };
            NativeMethods.H5Ewalk2(NativeMethods.H5E_DEFAULT, 0 /*H5E_WALK_UPWARD*/, walk, IntPtr.Zero);
            GC.KeepAlive(walk);
            if (items.Count == 0)
                return new HDF5LibraryError("Unknown HDF5 error");
            Exception ex = null;
            foreach (var item in items)
            {
                string text = String.Format("{0}: {1}, {2}: {3}, {6} (in {4} line {5})",
                    item.maj_num, Message(item.maj_num), item.min_num, Message(item.min_num), item.func_name, item.line, item.desc);
                ex = ex != null ? new HDF5LibraryError(text, ex) : new HDF5LibraryError(text);
            }
            return ex;
        }

        static string Message(long msgId)
        {
            var buf = new byte[256];
            int type;
            long length = NativeMethods.H5Eget_msg(msgId, out type, buf, (ulong)buf.Length);
            return length > 0 ? Encoding.UTF8.GetString(buf, 0, (int)Math.Min(length, buf.Length - 1)) : "";
        }
    }

    partial class FileContext
    {
        /// <summary>Returns an id or status that is not negative, else throws the library's error.</summary>
        public long Check(long result)
        {
            if (result < 0)
                throw HDF5ExceptionCreater.Create();
            return result;
        }

        /// <summary>A failed close is kept and thrown later by <see cref="ThrowCloseException"/>.</summary>
        public void CheckClose(int result)
        {
            if (result < 0)
                AddExceptionToContext(HDF5ExceptionCreater.Create());
        }
    }

    partial struct UniqueObjectId
    {
        internal UniqueObjectId(ulong fileno, ulong objno)
        {
            fileno1 = (UInt32)fileno;
            fileno2 = (UInt32)(fileno >> 32);
            objno1 = (UInt32)objno;
            objno2 = (UInt32)(objno >> 32);
        }

        public Int32 CompareTo(Object obj)
        {
            return CompareTo((UniqueObjectId)obj);
        }
    }
}
