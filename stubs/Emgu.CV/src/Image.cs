// Stand-in for Emgu.CV.Image<TColor, TDepth> (Emgu CV is not served): an image made from a
// Bitmap and resized by OpenCvSharp; only Bgr/byte images are used.
using System;
using System.Drawing;
using Emgu.CV.CvEnum;
using OpenCvSharp;

namespace Emgu.CV
{
    /// <summary>An 8-bit blue-green-red image.</summary>
    public class Image<TColor, TDepth> : IDisposable where TColor : struct
    {
        private OpenCvSharp.Mat _mat;

        /// <summary>Copies the pixels of a Bitmap.</summary>
        public Image(Bitmap bitmap)
        {
            _mat = Mat.FromBitmap(bitmap);
        }

        private Image(OpenCvSharp.Mat mat)
        {
            _mat = mat;
        }

        /// <summary>A new Bitmap holding a copy of the pixels.</summary>
        public Bitmap Bitmap => Mat.ToBitmap(_mat);

        /// <summary>A resized copy.</summary>
        public Image<TColor, TDepth> Resize(int width, int height, Inter interpolationType)
        {
            var resized = new OpenCvSharp.Mat();
            Cv2.Resize(_mat, resized, new OpenCvSharp.Size(width, height), 0, 0, (InterpolationFlags)interpolationType);
            return new Image<TColor, TDepth>(resized);
        }

        public void Dispose()
        {
            _mat?.Dispose();
            _mat = null;
        }
    }
}
