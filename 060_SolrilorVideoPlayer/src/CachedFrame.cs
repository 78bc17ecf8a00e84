/*
 * Pairs an Emgu CV image with its frame index; disposal frees the image and invalidates the frame.
 */
using System;
using Emgu.CV;

namespace Solrilor.VideoPlayer
{
  class CachedFrame : IDisposable
  {
    public CachedFrame(Mat image, int frameIndex)
    {
      Image = image;
      FrameIndex = frameIndex;
    }

    public Mat Image { get; private set; }
    public int FrameIndex { get; private set; }

    public bool Valid
    {
      get
      {
        return FrameIndex >= 0;
      }
    }

    public void Dispose()
    {
      if (Image != null)
      {
        // A second call finds Image null and does nothing.
        FrameIndex = -1;
        Image.Dispose();
        Image = null;
      }
    }
  }
}
