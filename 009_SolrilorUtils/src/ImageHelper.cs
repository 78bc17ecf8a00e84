/*
 * Converts images between WPF BitmapSource and GDI+ Image, resizes them, turns them into bytes,
 * streams and JPEG files, makes greyed copies, and reads images off the clipboard. Most
 * conversions go through a MemoryStream: one side encodes into it and the other decodes from it.
 * Metafiles take their own path throughout, using the native GDI and GDI+ calls declared at the
 * top. Several of those calls follow a query-then-fill pattern, where a first call with a zero
 * size and a null buffer returns the byte count. The only shared state is a lazily built colour
 * matrix and the fixed base name for clipboard metafile files.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using Microsoft.Win32;

namespace Solrilor.Utils
{
    public static class ImageHelper
    {
        /// <summary>
        /// Native conversion from an enhanced metafile handle to WMF bytes. ConvertEmfToWmf calls
        /// it first with a zero size and a null buffer to get the byte count, then again to fill a
        /// buffer of that size.
        /// </summary>
        [DllImport("gdiplus.dll", SetLastError = true)]
        private static extern int GdipEmfToWmfBits(int hEmf, int uBufferSize, byte[] bBuffer, int iMappingMode, EmfToWmfBitsFlags flags);
        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();
        /// <summary>
        /// Same two-call pattern: SerializeMetafile passes a zero size and a null buffer to learn
        /// the size before it reads the bits.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int GetEnhMetaFileBits(int hemf, int cbBuffer, byte[] lpbBuffer);
        [DllImport("gdi32.dll")]
        public static extern bool DeleteEnhMetaFile(int hemfbitHandle);
        [DllImport("gdi32.dll")]
        private static extern IntPtr CopyMetaFile(IntPtr hWmf, string filename);
        /// <summary>
        /// OpenClipboard, GetClipboardData and CloseClipboard are used together by
        /// GetMetaImageFromClipboard. The clipboard stays locked for other programs between the
        /// open and the close.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        private static extern bool OpenClipboard(IntPtr hWndNewOwner);
        [DllImport("User32.dll")]
        private static extern IntPtr GetClipboardData(uint uFormat);
        [DllImport("User32.dll", SetLastError = true)]
        private static extern bool CloseClipboard();
        /// <summary>
        /// CopyEnhMetaFile writes the metafile to the named file and returns a new handle, or zero
        /// on failure. DeleteEnhMetaFile frees such a handle, while the file stays on disk.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, string lpszFile);
        [DllImport("gdi32.dll")]
        private static extern bool DeleteEnhMetaFile(IntPtr hemf);
        // Flags used with the Win32GDI API GdipEmfToWmfBits command.
        private enum EmfToWmfBitsFlags
        {
            /// <summary>
            /// Bit flags that can be OR-ed together. Both calls in ConvertEmfToWmf pass only
            /// IncludePlaceable.
            /// </summary>
            EmfToWmfBitsFlagsDefault = 0x00000000,
            EmfToWmfBitsFlagsEmbedEmf = 0x00000001,
            EmfToWmfBitsFlagsIncludePlaceable = 0x00000002,
            EmfToWmfBitsFlagsNoXORClip = 0x00000004
        };


        /// <summary>
        /// Both native calls use the same mapping-mode value and flags, because the buffer is sized
        /// by the first call and filled by the second.
        /// </summary>
        public static byte[] ConvertEmfToWmf(Metafile mf)
        {
            // The handle is narrowed to int to match the native signature declared above.
            int hEmf = mf.GetHenhmetafile().ToInt32();
            // Use the default conversion settings to determine the correct
            // buffer size for the array that receives the WMF bits.
            int convertTo16BitBufferSize = GdipEmfToWmfBits(hEmf, 0, null, 0x8, EmfToWmfBitsFlags.EmfToWmfBitsFlagsIncludePlaceable);

            // Declare an array to hold the bytes of the converted WMF.
            byte[] convertedTo16BitBits = new byte[convertTo16BitBufferSize];

            // Use the default conversion settings to convert the EMF.
            GdipEmfToWmfBits(hEmf, convertTo16BitBufferSize, convertedTo16BitBits, 0x8, EmfToWmfBitsFlags.EmfToWmfBitsFlagsIncludePlaceable);
            return convertedTo16BitBits;
        }

        /// <summary>
        /// Round-trips through an in-memory BMP: WPF encodes the source as a single frame, then
        /// GDI+ decodes it.
        /// </summary>
        public static System.Drawing.Bitmap ToWinFormsBitmap(BitmapSource bitmapsource)
        {
            System.Drawing.Bitmap bitmap;
            using (var outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                // A GDI+ bitmap loaded from a stream needs that stream to stay open. The temporary
                // bitmap is therefore copied into a new Bitmap that does not depend on the
                // MemoryStream disposed at the end of the outer using block.
                using (var temp = new System.Drawing.Bitmap(outStream))
                {
                    bitmap = new System.Drawing.Bitmap(temp);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// The round trip uses PNG, so transparency in the GDI+ bitmap carries over into the WPF
        /// image.
        /// </summary>
        public static BitmapSource ToWpfBitmap(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);

                // Save leaves the position at the end of the stream; rewinding lets BitmapImage
                // read from the first byte.
                stream.Position = 0;
                BitmapImage result = new BitmapImage();
                result.BeginInit();
                // According to MSDN, "The default OnDemand cache option retains access to the stream until the image is needed."
                // Force the bitmap to load right now so we can dispose the stream.
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.StreamSource = stream;
                result.EndInit();
                // Freezing makes the image read-only, so code on threads other than the creating
                // one can use it.
                result.Freeze();
                return result;
            }
        }

        

        /// <summary>
        /// The image loaded from the file is passed on and disposed once the resized copy has
        /// been made.
        /// </summary>
        public static Image ResizeImage(System.String filepath, int width, int height)
        {
            // Image.FromFile holds the file open while the image lives, so disposing it here also
            // releases the file once the resized copy exists.
            using (Image image = Image.FromFile(filepath))
            {
                return ResizeImage(image, width, height);
            }
        }

        /// <summary>
        /// The double and float overloads truncate toward zero. For example, 99.9 becomes 99, and
        /// 0.4 becomes 0, which the int overload then raises to 1.
        /// </summary>
        public static Image ResizeImage(Image image, double width, double height)
        {
            return ResizeImage(image, (int)width, (int)height);
        }

        public static Image ResizeImage(Image image, float width, float height)
        {
            return ResizeImage(image, (int)width, (int)height);
        }

        /// <summary>
        /// This extension overload does the actual resizing and always returns a new image. A
        /// metafile is redrawn into a new EMF+ dual metafile of the target size and stays vector;
        /// any other image is scaled into a new Bitmap.
        /// </summary>
        public static Image ResizeImage(this Image image, int width, int height)
        {
            //In order to prevent an error to create bitmap with width 0 or height 0 when image is very much smaller
            if (width == 0)
            {
                width = 1;
            }
            if (height == 0)
            {
                height = 1;
            }
            // The metafile branch disposes the source image, so the caller's metafile cannot be
            // used after this call. The bitmap branch leaves the source alone.
            if (image is Metafile)
            {
                Metafile deprecatedMetaFile = (Metafile)image;
                MemoryStream stream = new MemoryStream();
                // Frame rectangle in pixels, matching MetafileFrameUnit.Pixel. A 200x100 request
                // gives the frame (0, 0, 200, 100).
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, width, height);

                // Graphics context for the high res metafile. It is not up
                // to me to dispose of this context - that is now the responsibility
                // of the code which called this method.
                Metafile metafile = new Metafile(stream, Graphics.FromHwnd(ImageHelper.GetDesktopWindow()).GetHdc(), rect, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
                // Drawing the old metafile into the new one records its content scaled to rect.
                // The Graphics is disposed before the metafile is returned, which completes the
                // recording.
                using (Graphics g = Graphics.FromImage(metafile))
                {
                    g.DrawImage(deprecatedMetaFile, rect);
                }
                // release the reference metafile now if needed.
                deprecatedMetaFile.Dispose();
                return metafile;
            }
            else
            {
                // This constructor scales the whole image to exactly width by height without
                // keeping the aspect ratio, so 400x200 resized to 100x100 comes out squashed.
                return new Bitmap(image, width, height);
            }
        }

        /// <summary>
        /// Finds the installed encoder whose FormatID equals the format's GUID; List.Find returns
        /// null when none matches.
        /// </summary>
        public static ImageCodecInfo GetImageEncoder(ImageFormat format)
        {
            return ImageCodecInfo.GetImageEncoders().ToList().Find(delegate(ImageCodecInfo codec)
            {
                return codec.FormatID == format.Guid;
            });
        }

        /// <summary>
        /// Same lookup, but over the installed decoders.
        /// </summary>
        public static ImageCodecInfo GetImageDecoder(ImageFormat format)
        {
            return ImageCodecInfo.GetImageDecoders().ToList().Find(delegate(ImageCodecInfo codec)
            {
                return codec.FormatID == format.Guid;
            });
        }

        /// <summary>
        /// Encodes the image into a new MemoryStream rewound to position 0, ready to read. The
        /// caller owns the stream and must dispose it.
        /// </summary>
        public static Stream ToStream(Image image, ImageFormat format)
        {
            var stream = new System.IO.MemoryStream();
            image.Save(stream, format);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Takes the enhanced metafile handle of a copy of the image, then reads the
        /// raw EMF bits. It returns null if reading the bits fails.
        /// </summary>
        public static byte[] SerializeMetafile(Metafile image)
        {
            // A cloned copy supplies the handle, so the caller's image keeps its own handle.
            Metafile metafile = (Metafile)image.Clone();

            //Get the windows handle for this image
            int emfToSave = metafile.GetHenhmetafile().ToInt32();

            //Use GetEnhMetaFileBits to find out how big the buffer is
            int bufferSize = ImageHelper.GetEnhMetaFileBits(emfToSave, 0, null);

            // Create an array big enough to hold the file 
            byte[] buffer = new byte[bufferSize];

            //Call again to get the data this time
            if (ImageHelper.GetEnhMetaFileBits(emfToSave, bufferSize, buffer) <= 0)
            {
                // On this path the handle and the cloned metafile are not released.
                return null;
            }

            //Delete file from memory
            if (ImageHelper.DeleteEnhMetaFile(emfToSave) == false)
                throw new System.SystemException("Fail Free");

            //Tidy up
            metafile.Dispose();
            // The returned array holds as many bytes as the first GetEnhMetaFileBits call
            // reported.
            return buffer;
        }

        /// <summary>
        /// Extension form that discards the format actually used.
        /// </summary>
        public static byte[] ImageToByteArray(this Image image)
        {
            ImageFormat rawFormat;
            return ImageToByteArray(image, out rawFormat);
        }

        /// <summary>
        /// Returns the bytes together with their format: raw EMF bits for a metafile, otherwise the
        /// image saved in its own raw format. A null image gives null bytes and Bmp as the format.
        /// </summary>
        public static byte[] ImageToByteArray(Image image, out ImageFormat rawFormat)
        {
            if (image == null)
            {
                rawFormat = ImageFormat.Bmp;
                return null;
            }

            // A metafile is serialized from its native handle rather than saved, and its own
            // RawFormat is reported.
            if (image is Metafile)
            {
                Metafile m = (Metafile)image;
                rawFormat = m.RawFormat;
                return SerializeMetafile(m);
            }
            else
            {
                MemoryStream ms = new MemoryStream();
                rawFormat = image.RawFormat;
                // A bitmap built in memory reports MemoryBmp, which has no encoder, so it is saved
                // as BMP instead. A loaded PNG stays PNG.
                if (rawFormat.Equals(ImageFormat.MemoryBmp))
                {
                    rawFormat = ImageFormat.Bmp;
                }
                image.Save(ms, rawFormat);
                // ToArray copies only the bytes written, not the stream's spare capacity.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The MemoryStream is left open because a GDI+ image read from a stream keeps using that
        /// stream for as long as the image lives.
        /// </summary>
        public static Image ByteArrayToImage(this byte[] data)
        {
            return Image.FromStream(new MemoryStream(data));
        }

        /// <summary>
        /// The public overloads decode the input first; the private overload encodes it as JPEG at
        /// the given quality and writes it to filepath.
        /// </summary>
        public static void ConvertToJpg(System.String filepath, byte[] srcImage, long quality)
        {
            MemoryStream stream = new MemoryStream(srcImage);
            ConvertToJpg(filepath, stream, quality);
        }

        public static void ConvertToJpg(System.String filepath, Stream stream, long quality)
        {
            Image img = Image.FromStream(stream);
            ConvertToJpg(filepath, img, quality);
        }

        /// <summary>
        /// Saves with a single Quality encoder parameter, a long on the JPEG 0 to 100 scale, where
        /// 75 gives a smaller file with some loss. The image is disposed afterwards, so callers
        /// must not use it again.
        /// </summary>
        private static void ConvertToJpg(System.String filepath, Image image, long quality)
        {
            System.Drawing.Imaging.Encoder enc = System.Drawing.Imaging.Encoder.Quality;
            EncoderParameters ep = new EncoderParameters(1);
            EncoderParameter ep1 = new EncoderParameter(enc, quality);
            ep.Param[0] = ep1;
            // The codec comes from GetEncoder, matched by the JPEG format GUID.
            ImageCodecInfo jpegEncoder = GetEncoder(ImageFormat.Jpeg);
            image.Save(filepath, jpegEncoder, ep);
            image.Dispose();
        }

        /// <summary>
        /// Walks the list returned by ImageCodecInfo.GetImageDecoders and returns the first codec
        /// whose FormatID equals the format's GUID, or null when none does.
        /// </summary>
        public static ImageCodecInfo GetEncoder(ImageFormat format)
        {
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
            {
                if (codec.FormatID == format.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the pixel size of the first frame with WPF's decoder, ignoring any embedded colour
        /// profile. The file stream closes when the using block ends.
        /// </summary>
        public static System.Drawing.Size GetImageSize(System.String filepath)
        {
            using (FileStream source = File.OpenRead(filepath))
            {
                BitmapDecoder decoder = BitmapDecoder.Create(source, BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.Default);
                BitmapFrame bitmapFrame = decoder.Frames[0];
                int height = bitmapFrame.PixelHeight;
                return new System.Drawing.Size(decoder.Frames[0].PixelWidth, height);
            }
        }

        /// <summary>
        /// Base name of the .emf file written for clipboard metafile data, placed in the folder the
        /// caller gives.
        /// </summary>
        private static string imageName = "image#";

        /// <summary>
        /// Copies the clipboard's metafile data to an .emf file under copyPath and returns that
        /// path. The first attempt uses image#.emf. If CopyEnhMetaFile returns zero, a GUID of 32
        /// hex digits is appended to image# and the copy is tried once more.
        /// </summary>
        private static string GetMetaImageFromClipboard(System.String copyPath)
        {
            // Passing IntPtr.Zero ties the open clipboard to the current task rather than to a
            // window.
            OpenClipboard(IntPtr.Zero);
            // This handle belongs to the clipboard, so only the copy made from it is deleted
            // below.
            IntPtr ptr = GetClipboardData(14);
            // The fixed file name is reused when possible; if that file is locked, a unique name is used.
            string finalPath = System.IO.Path.Combine(copyPath, imageName + ".emf");
            IntPtr emfCopy = CopyEnhMetaFile(ptr, finalPath);
            if (emfCopy == IntPtr.Zero)
            {
                finalPath = System.IO.Path.Combine(copyPath, imageName + Guid.NewGuid().ToString("N") + ".emf");
                emfCopy = CopyEnhMetaFile(ptr, finalPath);
            }
            // The clipboard is closed only after both copy attempts, because each attempt reads
            // the clipboard's handle.
            CloseClipboard();
            // Deleting the handle frees the in-memory copy. The file at finalPath remains, and
            // that file is what the caller loads.
            DeleteEnhMetaFile(emfCopy);
            return finalPath;
        }

        /// <summary>
        /// Built on first use and cached in this field from then on.
        /// </summary>
        private static ColorMatrix _disabledImageColorMatrix;
        private static ColorMatrix DisabledImageColorMatrix
        {
            get
            {
                if (_disabledImageColorMatrix == null)
                {
                    // In a GDI+ colour matrix, each output channel sums the input channels times
                    // one column. The red, green and blue columns here are equal, so every output
                    // is grey: 0.2125R + 0.2577G + 0.0361B, plus 0.38 from the last row. White
                    // gives 0.5063 + 0.38 = 0.8863, and black gives 0.38.
                    float[][] colorMatrixElements = {
                                                    new float[]{0.2125f, 0.2125f, 0.2125f, 0, 0},
                                                    new float[]{0.2577f, 0.2577f, 0.2577f, 0, 0},
                                                    new float[]{0.0361f, 0.0361f, 0.0361f, 0, 0},
                                                    new float[]{     0,      0,      0, 1, 0},
                                                    new float[]{  0.38f,   0.38f,   0.38f, 0, 1}
                                                };

                    // Multiplying by this matrix keeps the first three columns, scales the alpha
                    // column by 0.7 and zeroes the last column. Full alpha 1.0 therefore comes out
                    // as 0.7.
                    float[][] identityMatrix = {
                                               new float[]{1, 0, 0, 0, 0},
                                               new float[]{0, 1, 0, 0, 0},
                                               new float[]{0, 0, 1, 0, 0},
                                               new float[]{0, 0, 0, 0.7f, 0},
                                               new float[]{0, 0, 0, 0, 0}
                                           };


                    // The product is colorMatrixElements times identityMatrix: each column j of
                    // the first matrix is scaled by diagonal entry j of the second.
                    _disabledImageColorMatrix = MultiplyColorMatrix(identityMatrix, colorMatrixElements);

                }
                return _disabledImageColorMatrix;
            }
        }

        /// <summary>
        /// Computes result[r][c] as the sum over k of matrix2[r][k] * matrix1[k][c], which is the
        /// product matrix2 x matrix1. Both inputs must have at least five rows of at least five
        /// entries; only the first five rows and columns are read.
        /// </summary>
        internal static ColorMatrix MultiplyColorMatrix(float[][] matrix1, float[][] matrix2)
        {
            const int size = 5;
            float[][] result = new float[size][];
            for (int rowIndex = 0; rowIndex < size; rowIndex++)
            {
                result[rowIndex] = new float[size];
            }

            // One column of matrix1 is copied into this buffer on each outer pass and reused for
            // all five rows of matrix2.
            float[] column = new float[size];
            for (int columnIndex = 0; columnIndex < size; columnIndex++)
            {
                for (int rowIndex = 0; rowIndex < size; rowIndex++)
                {
                    column[rowIndex] = matrix1[rowIndex][columnIndex];
                }
                for (int rowIndex = 0; rowIndex < size; rowIndex++)
                {
                    float[] row = matrix2[rowIndex];
                    float sum = 0;
                    for (int elementIndex = 0; elementIndex < size; elementIndex++)
                    {
                        sum += row[elementIndex] * column[elementIndex];
                    }
                    result[rowIndex][columnIndex] = sum;
                }
            }

            return new ColorMatrix(result);
        }

        /// <summary>
        /// Returns a new bitmap of the same size, drawn through the disabled-image matrix, so
        /// pixels come out grey and partly transparent. The source image is neither changed nor
        /// disposed.
        /// </summary>
        public static System.Drawing.Image CreateDisabledImage(this System.Drawing.Image normalImage)
        {
            ImageAttributes imageAttributes = new ImageAttributes();
            // No colour key is applied, so only the matrix changes the pixels.
            imageAttributes.ClearColorKey();
            imageAttributes.SetColorMatrix(ImageHelper.DisabledImageColorMatrix);
            System.Drawing.Size size = normalImage.Size;
            System.Drawing.Bitmap bitmap = new Bitmap(size.Width, size.Height);
            Graphics graphic = Graphics.FromImage(bitmap);
            graphic.DrawImage(
                normalImage, new System.Drawing.Rectangle(0, 0, size.Width, size.Height), 0, 0,
                size.Width, size.Height, GraphicsUnit.Pixel, imageAttributes);
            graphic.Dispose();
            return bitmap;
        }


        /// <summary>
        /// True when the clipboard offers bitmap or enhanced-metafile data, the two formats
        /// GetImageFromClipboard handles.
        /// </summary>
        public static bool ClipboardContainsImage
        {
            get
            {
                System.Windows.IDataObject iData = System.Windows.Clipboard.GetDataObject();
                if (iData.GetDataPresent(System.Windows.DataFormats.Bitmap))
                {
                    return true;
                }
                else if (iData.GetDataPresent(System.Windows.DataFormats.EnhancedMetafile))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Bitmap data is preferred when both formats are present; null is returned when neither
        /// is. tmpPath is the folder that receives the metafile's .emf file.
        /// </summary>
        public static Image GetImageFromClipboard(System.String tmpPath)
        {
            Image retval = null;
            System.Windows.IDataObject iData = System.Windows.Clipboard.GetDataObject();
            if (iData.GetDataPresent(System.Windows.DataFormats.Bitmap))
            {
                object data = iData.GetData(System.Windows.DataFormats.Bitmap, true);
                // GetData with conversion enabled may return a GDI+ image or a WPF BitmapSource. A
                // BitmapSource is converted; any other type makes the cast throw.
                retval = data as System.Drawing.Image ?? ToWinFormsBitmap((BitmapSource)data);
            }
            else if (iData.GetDataPresent(System.Windows.DataFormats.EnhancedMetafile))
            {
                // Image.FromFile keeps the .emf file open while the returned image lives. A later
                // call can then find the fixed name locked and take the unique-name path.
                retval = Image.FromFile(Solrilor.Utils.ImageHelper.GetMetaImageFromClipboard(tmpPath));
            }
            return retval;
        }
    }
}
