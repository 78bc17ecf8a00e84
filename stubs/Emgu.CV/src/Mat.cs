// Stand-in for Emgu.CV.Mat (Emgu CV is not served): an image matrix held by OpenCvSharp, with the
// conversion to a GDI+ Bitmap that Emgu's Mat.Bitmap gives.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using OpenCvSharp;

namespace Emgu.CV
{
    /// <summary>A decoded image (8-bit blue-green-red as frames come from a video).</summary>
    public class Mat : IDisposable
    {
        internal Mat(OpenCvSharp.Mat mat)
        {
            Inner = mat;
        }

        internal OpenCvSharp.Mat Inner { get; private set; }

        public int Width => Inner.Width;

        public int Height => Inner.Height;

        /// <summary>A new Bitmap holding a copy of the pixels.</summary>
        public Bitmap Bitmap => ToBitmap(Inner);

        /// <summary>A deep copy.</summary>
        public Mat Clone()
        {
            return new Mat(Inner.Clone());
        }

        public void Dispose()
        {
            Inner?.Dispose();
            Inner = null;
        }

        internal static Bitmap ToBitmap(OpenCvSharp.Mat source)
        {
            OpenCvSharp.Mat bgr = source;
            if (source.Type() != MatType.CV_8UC3)
            {
                bgr = new OpenCvSharp.Mat();
                if (source.Channels() == 1)
                    Cv2.CvtColor(source, bgr, ColorConversionCodes.GRAY2BGR);
                else if (source.Channels() == 4)
                    Cv2.CvtColor(source, bgr, ColorConversionCodes.BGRA2BGR);
                else
                    source.ConvertTo(bgr, MatType.CV_8UC3);
            }
            var bitmap = new Bitmap(bgr.Width, bgr.Height, PixelFormat.Format24bppRgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, bgr.Width, bgr.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            try
            {
                var row = new byte[bgr.Width * 3];
                for (int y = 0; y < bgr.Height; y++)
                {
                    Marshal.Copy(bgr.Ptr(y), row, 0, row.Length);
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
                if (!ReferenceEquals(bgr, source))
                    bgr.Dispose();
            }
            return bitmap;
        }

        internal static OpenCvSharp.Mat FromBitmap(Bitmap source)
        {
            var mat = new OpenCvSharp.Mat(source.Height, source.Width, MatType.CV_8UC3);
            var data = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                var row = new byte[source.Width * 3];
                for (int y = 0; y < source.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    Marshal.Copy(row, 0, mat.Ptr(y), row.Length);
                }
            }
            finally
            {
                source.UnlockBits(data);
            }
            return mat;
        }
    }
}
