/*
 * Caches manipulated versions of bitmaps in two levels: first by the original Bitmap instance,
 * then by manipulator, whose Equals and GetHashCode decide which requests share a result. Every
 * operation locks the shared dictionary, so Transform runs under the lock and other callers wait.
 * Bitmaps returned by GetBitmap stay owned by the cache, and Clear disposes them; the originals
 * are never disposed here.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Solrilor.Controls
{
    public static class ManipulatedBitmapCache
    {
        private static Dictionary<Bitmap, Dictionary<IBitmapManipulator, Bitmap>> cache = new Dictionary<Bitmap, Dictionary<IBitmapManipulator, Bitmap>>();

        public static Bitmap GetBitmap(Bitmap originalBitmap, IBitmapManipulator manipulator)
        {
            lock (cache)
            {
                Dictionary<IBitmapManipulator, Bitmap> derivativesByManipulator;

                // Bitmap does not override Equals, so originals are matched by reference, not by
                // content.
                if (!cache.TryGetValue(originalBitmap, out derivativesByManipulator))
                {
                    derivativesByManipulator = new Dictionary<IBitmapManipulator, Bitmap>();
                    cache.Add(originalBitmap, derivativesByManipulator);
                }

                Bitmap bitmap;

                // A later request with an equal manipulator returns this same cached instance
                // rather than a new bitmap.
                if (!derivativesByManipulator.TryGetValue(manipulator, out bitmap))
                {
                    bitmap = manipulator.Transform(originalBitmap);
                    derivativesByManipulator.Add(manipulator, bitmap);
                }

                return bitmap;
            }
        }

        public static void Clear(Bitmap originalBitmap)
        {
            lock (cache)
            {
                Dictionary<IBitmapManipulator, Bitmap> derivativesByManipulator;

                if (cache.TryGetValue(originalBitmap, out derivativesByManipulator))
                {
                    foreach (Bitmap derivativeBitmap in derivativesByManipulator.Values)
                    {
                        derivativeBitmap.Dispose();
                    }

                    cache.Remove(originalBitmap);
                }
            }
        }

        public static void Clear()
        {
            lock (cache)
            {
                foreach (Dictionary<IBitmapManipulator, Bitmap> derivativesByManipulator in cache.Values)
                {
                    foreach (Bitmap derivativeBitmap in derivativesByManipulator.Values)
                    {
                        derivativeBitmap.Dispose();
                    }
                }

                cache.Clear();
            }
        }
    }
}
