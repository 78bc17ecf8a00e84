using System;
using System.IO;
using System.Threading;
using static HDF5.Library.Native.NativeMethods;

namespace HDF5
{
    /// <summary>
    /// Joins an HDF5 file to the .NET stream that holds it. The file of a FileStream is opened by the library
    /// itself (the stream stays open and keeps its sharing lock); any other stream is loaded into the core
    /// (in-memory) driver, and each flush copies the file image back to the stream.
    /// </summary>
    class ClrstreamWrapper
    {
        static int memoryFiles;
        readonly Stream stream;
        readonly FileContext ctx;
        bool inMemory;

        internal ClrstreamWrapper(Stream stream, FileContext ctx)
        {
            this.stream = stream;
            this.ctx = ctx;
        }

        internal long Open(bool create)
        {
            uint flags = stream.CanWrite ? H5F_ACC_RDWR : H5F_ACC_RDONLY;
            var fileStream = stream as FileStream;
            if (fileStream != null)
                return ctx.Check(create ? H5Fcreate(fileStream.Name, H5F_ACC_TRUNC, H5P_DEFAULT, H5P_DEFAULT) : H5Fopen(fileStream.Name, flags, H5P_DEFAULT));
            inMemory = true;
            long fapl = ctx.Check(H5Pcreate(H5P_CLS_FILE_ACCESS_ID_g));
            try
            {
                ctx.Check(H5Pset_fapl_core(fapl, 1 << 20, 0));
                // The name only tells the in-memory files apart.
                String name = "stream" + Interlocked.Increment(ref memoryFiles);
                if (create)
                    return ctx.Check(H5Fcreate(name, H5F_ACC_TRUNC, H5P_DEFAULT, fapl));
                var image = new byte[stream.Length];
                stream.Position = 0;
                for (int read = 0, n; read < image.Length && (n = stream.Read(image, read, image.Length - read)) > 0; read += n) { }
                ctx.Check(H5Pset_file_image(fapl, image, (ulong)image.Length));
                return ctx.Check(H5Fopen(name, flags, fapl));
            }
            finally
            {
                H5Pclose(fapl);
            }
        }

        /// <summary>Copies the image of an in-memory file to the stream, replacing its content.</summary>
        internal void Flush(long file)
        {
            if (!inMemory)
                return;
            var image = new byte[ctx.Check(H5Fget_file_image(file, null, 0))];
            ctx.Check(H5Fget_file_image(file, image, (ulong)image.Length));
            stream.Position = 0;
            stream.Write(image, 0, image.Length);
            stream.SetLength(image.Length);
        }
    }
}
