// Stand-in for WPF's bitmaps and bitmap encoders (PresentationCore; WPF does not exist under Mono):
// a bitmap is held as a System.Drawing image; loading and encoding go through System.Drawing.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Media.Imaging
{
    public enum BitmapCacheOption
    {
        Default,
        OnDemand,
        OnLoad,
        None,
    }

    /// <summary>A bitmap, kept as a System.Drawing bitmap.</summary>
    public abstract class BitmapSource : ImageSource
    {
        internal System.Drawing.Bitmap Bitmap { get; set; }

        public int PixelWidth => Bitmap?.Width ?? 0;

        public int PixelHeight => Bitmap?.Height ?? 0;

        public override double Width => PixelWidth;

        public override double Height => PixelHeight;

        public void Freeze()
        {
        }
    }

    /// <summary>A bitmap read from a stream when EndInit is called.</summary>
    public sealed class BitmapImage : BitmapSource
    {
        public BitmapCacheOption CacheOption { get; set; }

        public Stream StreamSource { get; set; }

        public Uri UriSource { get; set; }

        public void BeginInit()
        {
        }

        /// <summary>Reads the bitmap from StreamSource, else from the file UriSource names.</summary>
        public void EndInit()
        {
            using (var stream = StreamSource == null ? File.OpenRead(UriSource.LocalPath) : null)
            using (var image = System.Drawing.Image.FromStream(StreamSource ?? stream))
                Bitmap = new System.Drawing.Bitmap(image);
        }
    }

    public sealed class BitmapFrame : BitmapSource
    {
        public static BitmapFrame Create(BitmapSource source)
        {
            return new BitmapFrame { Bitmap = source.Bitmap };
        }
    }

    [Flags]
    public enum BitmapCreateOptions
    {
        None = 0,
        IgnoreColorProfile = 4,
    }

    /// <summary>Reads the frames of an image stream (one frame: the image).</summary>
    public sealed class BitmapDecoder
    {
        public IList<BitmapFrame> Frames { get; } = new List<BitmapFrame>();

        public static BitmapDecoder Create(Stream bitmapStream, BitmapCreateOptions createOptions, BitmapCacheOption cacheOption)
        {
            var decoder = new BitmapDecoder();
            using (var image = System.Drawing.Image.FromStream(bitmapStream))
                decoder.Frames.Add(new BitmapFrame { Bitmap = new System.Drawing.Bitmap(image) });
            return decoder;
        }
    }

    public abstract class BitmapEncoder
    {
        public IList<BitmapFrame> Frames { get; } = new List<BitmapFrame>();

        protected abstract System.Drawing.Imaging.ImageFormat Format { get; }

        /// <summary>Writes the first frame.</summary>
        public void Save(Stream stream)
        {
            Frames[0].Bitmap.Save(stream, Format);
        }
    }

    public sealed class BmpBitmapEncoder : BitmapEncoder
    {
        protected override System.Drawing.Imaging.ImageFormat Format => System.Drawing.Imaging.ImageFormat.Bmp;
    }
}
