/*
 * Plays a video file through an Emgu VideoCapture and keeps the last decoded frame, a start/stop
 * frame range and a playback state. JumpToFrame, NextFrame and PreviousFrame each take _lockObj,
 * move the capture position, decode a frame into CurrentFrame and raise FrameChanged. Play starts
 * a Task running ProcessFrames, which calls NextFrame in a loop, waits out each frame period and
 * raises FrameChanged itself. While that loop runs, unforced raises are skipped. Pause, Stop, Play
 * and Dispose first go through CancelProcessFrames, so at most one loop runs. Open must succeed
 * before CurrentFrameIndex is read, because that getter uses the capture directly.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

using Solrilor.Utils;


namespace Solrilor.VideoPlayer {
    public class EmguPlayer : IDisposable {
        private VideoCapture _videoCapture = null;
        private Mat _cachedFrame = null;

        private VideoState _state = VideoState.NotLoaded;

        private int _startFrame = 0;
        private int _stopFrame = 0;

        private Task _videoTask = null;
        /// <summary>
        /// Thread id of the thread running ProcessFrames, or -1 after the loop ends;
        /// CancelProcessFrames compares against it.
        /// </summary>
        private int _uniqueTaskId;
        private CancellationTokenSource _cancelTokenSrc = null;
        /// <summary>
        /// True only while ProcessFrames is looping; it gates unforced FrameChanged events and is
        /// what CancelProcessFrames waits on.
        /// </summary>
        private bool _isProcessingFrames = false;

        private double _originalFrameWidth = 0;
        private double _originalFrameHeight = 0;

        /// <summary>
        /// Guards the capture position and CurrentFrame. C# lock is re-entrant, so JumpToFrame can
        /// call NextFrame while already holding it.
        /// </summary>
        private readonly object _lockObj = new object();
        /// <summary>
        /// Measures the time since the previous frame was published, for playback pacing.
        /// </summary>
        private Stopwatch _videoWatch = new Stopwatch();


        public EmguPlayer() {
        }


        public bool IsOpened {
            get {
                return _videoCapture != null && _videoCapture.IsOpened;
            }
        }

        public string VideoFilepath {
            get;
            private set;
        }

        public int Frames {
            get;
            private set;
        }

        public double Fps {
            get;
            private set;
        }

        /// <summary>
        /// Example: 250 frames at 25 fps gives 10 seconds.
        /// </summary>
        public double Duration {
            get {
                return Frames * 1.0 / Fps;
            }
        }

        public double Width {
            get {
                return _originalFrameWidth;
            }
        }

        public double Height {
            get {
                return _originalFrameHeight;
            }
        }

        public int CurrentFrameIndex {
            get {
                lock (_lockObj) {
                    // PosFrames is the index of the next frame to be decoded, so subtracting 1
                    // gives the frame just read. Before any read it is 0, giving -1, which is
                    // clamped to 0.
                    var index = (int)_videoCapture.GetCaptureProperty(CapProp.PosFrames) - 1;

                    if (index < 0) {
                        index = 0;
                    }

                    return index;
                }
            }
            set {
                JumpToFrame(value);
            }
        }

        public Mat CurrentFrame {
            get {
                return _cachedFrame;
            }
            // Setting a new frame disposes the previous Mat, so a frame handed out earlier becomes
            // invalid once the next one is decoded.
            private set {
                // Dispose old mat frame
                if (_cachedFrame != null) {
                    _cachedFrame.Dispose();
                    _cachedFrame = null;
                }

                _cachedFrame = value;
            }
        }

        public double Time {
            get {
                return CurrentFrameIndex / Fps;
            }
            set {
                // Rounds to the nearest frame boundary. Example: at 25 fps the resolution is 0.04,
                // so 1.013 s becomes 25 * 0.04 = 1.0 s, which is frame 25.
                double resolution = 1.0 / Fps;
                value = Math.Round(value / resolution) * resolution;

                CurrentFrameIndex = (int)(value / resolution);
            }
        }

        public VideoState State {
            get {
                return _state;
            }
            private set {
                // Raises VideoStateChanged only on a real change.
                if (_state == value) {
                    return;
                }

                _state = value;
                RaiseVideoStateChangedEvent();
            }
        }

        public int StartFrameIndex {
            get {
                return _startFrame;
            }
            // Clamped to 0..Frames-1; a changed start also moves playback to that frame.
            set {
                if (value < 0) {
                    value = 0;
                }
                if (value > Frames - 1) {
                    value = Frames - 1;
                }

                if (value == _startFrame) {
                    return;
                }

                _startFrame = value;

                JumpToFrame(_startFrame);
            }
        }

        public int StopFrameIndex {
            get {
                return _stopFrame;
            }
            // Clamped like the start index but does not move the current position.
            set {
                if (value < 0) {
                    value = 0;
                }
                if (value > Frames - 1) {
                    value = Frames - 1;
                }

                if (value == _stopFrame) {
                    return;
                }

                _stopFrame = value;
            }
        }

        public bool LoopVideo {
            get;
            set;
        }

        public bool IsPlaying {
            get {
                return _isProcessingFrames;
            }
        }

        public event EventHandler<FrameEventArgs> FrameChanged;
        public event EventHandler<VideoStateEventArgs> VideoStateChanged;

        public Func<System.Drawing.Size> QueryFrameSizeFunc
        {
            get;
            set;
        }

        private void RaiseFrameChangedEvent(Mat frame, bool force = false) {
            // During playback NextFrame would raise on every decode; suppressing these leaves
            // ProcessFrames to raise once per frame after the timing wait.
            if (!force && _isProcessingFrames) {
                return;
            }

            try {
                if (FrameChanged != null) {
                    // Handler exceptions are swallowed so they cannot stop navigation or the
                    // playback loop.
                    FrameChanged(this, new FrameEventArgs(frame, CurrentFrameIndex));
                }
            }
            catch (Exception) {
            }
        }

        private void RaiseVideoStateChangedEvent() {
            if (VideoStateChanged != null) {
                VideoStateChanged(this, new VideoStateEventArgs(State));
            }
        }

        public void Dispose() {
            if (_videoCapture != null) {
                // Cancelling the task comes before disposing the cached frame, while the capture
                // handle still exists.
                CancelProcessFrames();
                CurrentFrame = null;

                _videoCapture.Dispose();
                _videoCapture = null;

                _originalFrameWidth = 0;
                _originalFrameHeight = 0;
            }
        }

        public bool Open(string filepath, bool showFirstFrame = false) {
            // Releases any previously opened capture, its running loop and its cached frame before
            // opening the new file.
            Dispose();

            _videoCapture = new VideoCapture(filepath, VideoCapture.API.Ffmpeg);

            if (_videoCapture.IsOpened) {
                VideoFilepath = filepath;

                // Frame count and fps come from the container metadata through the FFmpeg backend
                // opened above.
                Frames = (int)_videoCapture.GetCaptureProperty(CapProp.FrameCount);
                Fps = _videoCapture.GetCaptureProperty(CapProp.Fps);
                StartFrameIndex = 0;
                StopFrameIndex = Frames - 1;

                State = VideoState.Loaded;

                _originalFrameWidth = _videoCapture.GetCaptureProperty(CapProp.FrameWidth);
                _originalFrameHeight = _videoCapture.GetCaptureProperty(CapProp.FrameHeight);

                if (showFirstFrame) {
                    // Decodes frame 0 so CurrentFrame is populated without starting playback.
                    NextFrame();
                }

                return true;
            }
            else {
                Frames = 0;
                VideoFilepath = "";
                StartFrameIndex = StopFrameIndex = 0;
            }

            return false;
        }

        public Mat JumpToFrame(int frameIndex) {
            if (!IsOpened) {
                return null;
            }

            lock (_lockObj) {
                // Returns the cached frame without seeking when already positioned there.
                if (CurrentFrameIndex == frameIndex) {
                    return CurrentFrame;
                }

                if (frameIndex > Frames - 1) {
                    frameIndex = Frames - 1;
                }
                if (frameIndex < 0) {
                    frameIndex = 0;
                }

                // Moving away from the stop frame leaves EOF; landing on the stop frame while
                // paused marks EOF, so Play knows to rewind.
                if (State == VideoState.EOF && frameIndex != StopFrameIndex) {
                    State = VideoState.Paused;
                }

                if (State == VideoState.Paused && frameIndex == StopFrameIndex) {
                    State = VideoState.EOF;
                }

                // Seek first, then decode: after this, NextFrame reads frame frameIndex itself.
                _videoCapture.SetCaptureProperty(CapProp.PosFrames, frameIndex);
                NextFrame();

                RaiseFrameChangedEvent(CurrentFrame);
            }

            return CurrentFrame;
        }

        private void QueryFrame() {
            CurrentFrame = _videoCapture.QueryFrame();
        }

        public Mat NextFrame() {
            if (!IsOpened) {
                return null;
            }

            lock (_lockObj) {
                // At the stop frame, with a frame already decoded, nothing further is read. With
                // LoopVideo set it rewinds to the start; otherwise it pauses. Either way it
                // reports EOF, which ProcessFrames turns back into Playing when looping.
                if (CurrentFrame != null && CurrentFrameIndex == StopFrameIndex) {
                    if (LoopVideo) {
                        JumpToFrame(StartFrameIndex);
                    }
                    else {
                        // When called from the playback loop, Pause cancels the token but skips
                        // waiting on itself. The loop then exits on its next check.
                        Pause();
                    }

                    State = VideoState.EOF;
                    return CurrentFrame;
                }

                QueryFrame();

                RaiseFrameChangedEvent(CurrentFrame);
            }

            return CurrentFrame;
        }

        Image<Bgr, byte> CopyFrame(Mat frame) {
            // Use a deep copy of the frame to avoid a crash in the native library
            var imageBuffer = ImageHelper.ImageToByteArray(frame.Bitmap);
            var bitmap = (Bitmap)ImageHelper.ByteArrayToImage(imageBuffer);
            var copy = new Image<Bgr, byte>(bitmap);

            return copy;
        }

        public Mat PreviousFrame() {
            if (!IsOpened) {
                return null;
            }

            lock (_lockObj) {
                int prevFrameIndex = CurrentFrameIndex - 1;
                // Does nothing at frame 0 or at the start of the range, returning the current
                // frame.
                if (prevFrameIndex < 0 || CurrentFrameIndex == StartFrameIndex) {
                    return CurrentFrame;
                }

                // Seeks to the previous index and decodes it directly, bypassing NextFrame's
                // stop-frame handling.
                _videoCapture.SetCaptureProperty(CapProp.PosFrames, prevFrameIndex);
                CurrentFrame = _videoCapture.QueryFrame();

                if (State == VideoState.EOF) {
                    State = VideoState.Paused;
                }

                RaiseFrameChangedEvent(CurrentFrame);
            }

            return CurrentFrame;
        }

        public Mat FirstFrame() {
            return JumpToFrame(StartFrameIndex);
        }

        public Mat LastFrame() {
            return JumpToFrame(StopFrameIndex);
        }

        public void Play() {
            if (!IsOpened) {
                return;
            }

            // Stops any running loop so only one task reads the capture.
            CancelProcessFrames();

            // Rewind the video before play if it's complete 
            if (State == VideoState.EOF) {
                JumpToFrame(StartFrameIndex);
            }

            // Every call creates a fresh task and token source after stopping an earlier task.
            _cancelTokenSrc = new CancellationTokenSource();
            // The token is also checked by ProcessFrames on each iteration, which is how a running
            // loop is ended.
            _videoTask = new Task(ProcessFrames, _cancelTokenSrc.Token);

            // Start asynchronous task
            _videoTask.Start();

            State = VideoState.Playing;
        }

        void CancelProcessFrames() {
            if (_cancelTokenSrc != null) {
                // Sets the token, then spins until ProcessFrames clears _isProcessingFrames. The
                // spin is skipped on the loop's own thread, where waiting would never end.
                _cancelTokenSrc.Cancel();

                // Wait the process to end if not called from the same task
                if (Thread.CurrentThread.ManagedThreadId != _uniqueTaskId) {
                    // Wait the old task to stop
                    while (_isProcessingFrames) {
                        Thread.Sleep(1);
                    }
                }
            }
        }

        public void Stop() {
            if (!IsOpened) {
                return;
            }

            CancelProcessFrames();

            // Stop differs from Pause by rewinding to the start of the range.
            JumpToFrame(StartFrameIndex);
            State = VideoState.Paused;
        }

        public void Pause() {
            if (!IsOpened) {
                return;
            }

            CancelProcessFrames();

            State = VideoState.Paused;
        }

        public bool TakeSnapshot(string filepath, int width, int height) {
            lock (_lockObj) {
                if (CurrentFrame != null) {
                    // Passing -1 for either dimension saves the frame at its decoded size; only
                    // when both are given is it resized first.
                    if (width != -1 && height != -1) {
                        var image = ImageHelper.ResizeImage(CurrentFrame.Bitmap, width, height);
                        image.Save(filepath);
                    }
                    else {
                        CurrentFrame.Bitmap.Save(filepath);
                    }

                    return true;
                }
            }

            return false;
        }

        private void ProcessFrames() {
            // Recorded before setting the flag so a Pause issued from within this loop recognises
            // its own thread.
            _uniqueTaskId = Thread.CurrentThread.ManagedThreadId;
            _isProcessingFrames = true;

            // Seconds per Stopwatch tick, used to convert elapsed ticks to seconds.
            double counterPeriod = 1.0 / Stopwatch.Frequency;
            // Target seconds per frame, e.g. 0.04 at 25 fps.
            double framePeriod = 1 / Fps;

            _videoWatch.Start();

            var tmrSync = new Stopwatch();
            var tmrPerf = new Stopwatch();

            tmrPerf.Restart();

            // Runs until cancelled, or until EOF is reached without looping.
            while (!_cancelTokenSrc.Token.IsCancellationRequested && (State != VideoState.EOF || LoopVideo)) {
                // Force playing when loop videos
                if (State == VideoState.EOF && LoopVideo) {
                    State = VideoState.Playing;
                }

                NextFrame();

                // Compute sync time
                double timeToWaitSeconds = framePeriod - _videoWatch.ElapsedTicks * counterPeriod;

                // Sync video
                if (timeToWaitSeconds > 0) {
                    tmrSync.Restart();

                    // Busy-wait on the high resolution Stopwatch
                    // Much more accurate than Thread.Sleep
                    TimeSpan t;
                    do {
                        t = tmrSync.Elapsed;
                    }
                    while (t.TotalSeconds < timeToWaitSeconds);

                    tmrSync.Stop();
                }

                lock (_lockObj) {
                    // Forced because _isProcessingFrames suppresses the ordinary raise; done under
                    // the lock so CurrentFrame is not replaced while handlers read it.
                    RaiseFrameChangedEvent(CurrentFrame, true);
                }

                // Restarted after the event so the next frame's wait is measured from this
                // publish.
                _videoWatch.Restart();
            }

            // Cleared last so CancelProcessFrames returns only after the loop has fully finished.
            _isProcessingFrames = false;
            tmrPerf.Stop();

            _uniqueTaskId = -1;
        }
    }

    /// <summary>
    /// Carries the decoded frame and its index. The Mat is owned by the player and is disposed when
    /// the next frame replaces it.
    /// </summary>
    public class FrameEventArgs : EventArgs {
        public FrameEventArgs(Mat frame, int frameIndex) {
            Frame = frame;
            FrameIndex = frameIndex;
        }

        public Mat Frame {
            get;
        }

        public int FrameIndex {
            get;
        }
    }

    /// <summary>
    /// Carries the new playback state raised with VideoStateChanged.
    /// </summary>
    public class VideoStateEventArgs : EventArgs {
        public VideoStateEventArgs(VideoState state) {
            State = state;
        }

        public VideoState State {
            get;
        }
    }
}
