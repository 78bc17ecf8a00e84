// Stand-in for Emgu.CV.VideoCapture (Emgu CV is not served): decodes a video file through
// OpenCvSharp's VideoCapture, whose Linux runtime carries FFmpeg.
using System;
using Emgu.CV.CvEnum;
using OpenCvSharp;

namespace Emgu.CV
{
    /// <summary>Reads the frames of a video file.</summary>
    public class VideoCapture : IDisposable
    {
        /// <summary>Back-ends that decode (OpenCV's CAP_* numbers).</summary>
        public enum API
        {
            Any = 0,
            Ffmpeg = 1900,
        }

        private OpenCvSharp.VideoCapture _capture;

        /// <summary>Opens a video file with the given back-end.</summary>
        public VideoCapture(string fileName, API captureApi)
        {
            _capture = new OpenCvSharp.VideoCapture(fileName, (VideoCaptureAPIs)captureApi);
        }

        /// <summary>Tells whether the file could be opened.</summary>
        public bool IsOpened => _capture != null && _capture.IsOpened();

        public double GetCaptureProperty(CapProp index)
        {
            return _capture.Get((VideoCaptureProperties)index);
        }

        public bool SetCaptureProperty(CapProp property, double value)
        {
            return _capture.Set((VideoCaptureProperties)property, value);
        }

        /// <summary>Decodes the next frame; null at the end of the file.</summary>
        public Mat QueryFrame()
        {
            var frame = new OpenCvSharp.Mat();
            if (!_capture.Read(frame) || frame.Empty())
            {
                frame.Dispose();
                return null;
            }
            return new Mat(frame);
        }

        public void Dispose()
        {
            _capture?.Dispose();
            _capture = null;
        }
    }
}
