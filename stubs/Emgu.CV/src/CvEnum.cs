// Stand-in for Emgu.CV.CvEnum (Emgu CV is not served): the enums the code uses, with OpenCV's
// own values so that they pass straight to OpenCvSharp.
namespace Emgu.CV.CvEnum
{
    /// <summary>Properties of a video capture (OpenCV's CAP_PROP_* numbers).</summary>
    public enum CapProp
    {
        PosMsec = 0,
        PosFrames = 1,
        FrameWidth = 3,
        FrameHeight = 4,
        Fps = 5,
        FrameCount = 7,
    }

    /// <summary>Interpolation of a resize (OpenCV's INTER_* numbers).</summary>
    public enum Inter
    {
        Nearest = 0,
        Linear = 1,
        Cubic = 2,
        Area = 3,
    }
}
