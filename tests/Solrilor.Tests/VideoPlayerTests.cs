using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Experiment;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.Plots;
using Solrilor.VideoPlayer;
using Xunit;

namespace Solrilor.Tests
{
    public class VideoPlayerTests
    {
        /// <summary>
        /// An experiment folder with videos/clip.avi: 20 frames of 160x120 at 10 fps, frame i
        /// grey at 20 + 10 i; and a .tpc5 file of one channel over 1 s (1000 samples at 1 kHz).
        /// </summary>
        static string MakeExperiment()
        {
            string dir = TestPaths.NewTempDirectory();
            Directory.CreateDirectory(Path.Combine(dir, "videos"));
            using (var writer = new OpenCvSharp.VideoWriter(Path.Combine(dir, "videos", "clip.avi"), OpenCvSharp.FourCC.MJPG, 10, new OpenCvSharp.Size(160, 120)))
            {
                for (int i = 0; i < 20; i++)
                    using (var frame = new OpenCvSharp.Mat(120, 160, OpenCvSharp.MatType.CV_8UC3, OpenCvSharp.Scalar.All(20 + 10 * i)))
                        writer.Write(frame);
            }
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(Path.Combine(dir, "sine.tpc5"), false))
            {
                handle.Tpc5File.AppendMeasurement();
                IChannel ch = handle.Tpc5File.Measurements[0].AppendChannel();
                ch.Name = "Ch1";
                ch.PhysicalUnit = "V";
                IBlock b = ch.AppendBlock();
                b.SampleRateHertz = 1000;
                b.StartTime = new DateTime(2024, 1, 1);
                b.AppendData(Enumerable.Range(0, 1000).Select(i => Math.Sin(2 * Math.PI * 5 * i / 1000.0)).ToArray(), 0, 1000);
            }
            return dir;
        }

        /// <summary>
        /// The host's displays, found by name as a video page asks for its display.
        /// </summary>
        sealed class Host : DefaultExternDisplayElements, IExternDisplayElements
        {
            public readonly List<WaveformDisplay> Displays = new List<WaveformDisplay>();

            WaveformDisplay IExternDisplayElements.GetWaveformDisplayByName(string name)
            {
                return Displays.FirstOrDefault(d => d.Title == name);
            }
        }

        /// <summary>
        /// A shown form with the experiment's waveform display "YT 1" above video pages, as the
        /// main program's page holds them; the experiment is the working directory meanwhile.
        /// </summary>
        sealed class Page : IDisposable
        {
            public readonly string Dir = MakeExperiment();
            public readonly Host Host = new Host();
            public readonly Form Form = new Form { Width = 800, Height = 800 };
            public readonly WaveformDisplay Display;
            readonly string _previousExperiment = ExperimentHandle.ExperimentPath;

            public Page()
            {
                ExperimentHandle.SetWorkingDirectory(Dir);
                Display = new WaveformDisplay(WaveformDisplay.WfmSlaveMode.Normal, Host) { Dock = DockStyle.Top, Height = 300, Title = "YT 1" };
                Host.Displays.Add(Display);
                Form.Controls.Add(Display);
                Form.Show();
                Display.AddFile(Path.Combine(Dir, "sine.tpc5"));
                Pump(500);
            }

            /// <summary>A video page restored from its description, as 042 restores a layout.</summary>
            public EmguPlayerControl AddPlayer(VideoPageDescription description)
            {
                var player = new EmguPlayerControl { Dock = DockStyle.Fill };
                player.SetExternElements(Host);
                Form.Controls.Add(player);
                player.BringToFront();
                player.SetPageDescription(description);
                player.FinishSetDisplayName();
                Pump(300);
                return player;
            }

            public void Dispose()
            {
                Form.Dispose();
                ExperimentHandle.SetWorkingDirectory(_previousExperiment);
            }
        }

        static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        static VideoPageDescription Clip(double fpsEvent)
        {
            return new VideoPageDescription { WindowName = "YT 1", MoviePath = Path.Combine("videos", "clip.avi"), FPSEvent = fpsEvent };
        }

        [Fact]
        public void Player_PlaysSeeksStepsAndSnapshotsFrames()
        {
            UiThread.Run(() =>
            {
                using (var page = new Page())
                {
                    EmguPlayerControl player = page.AddPlayer(Clip(10));
                    Assert.Equal(20, player.Frames);
                    Assert.Equal(2.0, player.VideoDuration, 3);

                    player.PlayVideo();
                    Pump(700);
                    player.Pause();
                    Assert.InRange(player.FramePosition, 2, 19);

                    player.EventTimePlayed = 1.2;
                    Assert.Equal(12, player.FramePosition);
                    player.NextFrame();
                    Assert.Equal(13, player.FramePosition);
                    player.PreviousFrame();
                    Assert.Equal(12, player.FramePosition);
                    Assert.True(player.ProcessKeys(Keys.End));
                    Assert.Equal(19, player.FramePosition);

                    // Frame 12 is grey 140 (JPEG-compressed in the clip).
                    player.EventTimePlayed = 1.2;
                    string file = player.Snapshot(Path.Combine(page.Dir, "frame.jpg"), -1, -1, 96, false);
                    using (var image = new Bitmap(file))
                    {
                        Assert.Equal(new Size(160, 120), image.Size);
                        Assert.InRange(image.GetPixel(80, 60).R, 130, 150);
                    }
                    using (var half = (Bitmap)player.GetSnapshot(80, 60, 96, false))
                    {
                        Assert.Equal(new Size(80, 60), half.Size);
                        Assert.InRange(half.GetPixel(40, 30).G, 130, 150);
                    }

                    player.StopVideo();
                    Assert.Equal(0, player.FramePosition);
                }
            });
        }

        [Fact]
        public void Player_PlaysOnFromTheFrameSteppedBackToAtTheEnd()
        {
            UiThread.Run(() =>
            {
                using (var page = new Page())
                {
                    EmguPlayerControl player = page.AddPlayer(Clip(10));
                    // Played to the end, then one frame back.
                    Assert.True(player.ProcessKeys(Keys.End));
                    player.PlayVideo();
                    Pump(300);
                    player.PreviousFrame();
                    Assert.Equal(18, player.FramePosition);

                    // Play goes on to the last frame and stops there, instead of starting over.
                    player.PlayVideo();
                    Pump(800);
                    Assert.Equal(19, player.FramePosition);
                }
            });
        }

        [Fact]
        public void Player_KeepsInStepWithTheDisplaysPlayMarkerOriginAndCursors()
        {
            UiThread.Run(() =>
            {
                using (var page = new Page())
                {
                    // 20 frames at 20 event frames/s: the event lasts 1 s.
                    EmguPlayerControl player = page.AddPlayer(Clip(20));
                    var plot = page.Display.MainDrawing;
                    Assert.True(plot.PlayMarker.Visible);

                    // Frame 5 (0.25 s) stands at the origin marker at 0.2 s.
                    plot.OriginMarker.SetPosition(0.2);
                    player.EventTimePlayed = 0.25;
                    ((System.Windows.Forms.Button)player.Controls.Find("btOrigin", true)[0]).PerformClick();
                    Assert.Equal(-0.05, plot.VideoMarker.XPos1.Value, 6);
                    Assert.Equal(0.95, plot.VideoMarker.XPos2.Value, 6);
                    Assert.Equal(0.2, plot.PlayMarker.Position, 6);

                    player.EventTimePlayed = 0.5;
                    Assert.Equal(0.45, plot.PlayMarker.Position, 6);

                    // The play marker moved on the display seeks the video.
                    plot.PlayMarker.SetPosition(0.7);
                    Pump(300);
                    Assert.Equal(15, player.FramePosition);

                    // Between the cursors (event time 0.38 to 0.67 s): these are locked and the video stays
                    // inside them.
                    page.Display.SetCursorA(0.33);
                    page.Display.SetCursorB(0.62);
                    player.EnableCursorBoundary = true;
                    Assert.False(plot.CursorA.CanMoveCursor);
                    Assert.Equal(0.62, plot.PlayMarker.MaxTime, 6);
                    player.EventTimePlayed = 0.9;
                    Assert.Equal(13, player.FramePosition);
                    player.EnableCursorBoundary = false;
                    Assert.True(plot.CursorA.CanMoveCursor);
                }
            });
        }

        [Fact]
        public void VideoPage_IsSavedAndRestoredWithItsOriginAndBoundary()
        {
            UiThread.Run(() =>
            {
                // 042 restores a video page only where the decoding library is found.
                Assert.True(File.Exists(EmguPlayerControl.EmguFilepath));
                using (var page = new Page())
                {
                    EmguPlayerControl first = page.AddPlayer(Clip(20));
                    page.Display.MainDrawing.OriginMarker.SetPosition(0.2);
                    first.EventTimePlayed = 0.25;
                    ((System.Windows.Forms.Button)first.Controls.Find("btOrigin", true)[0]).PerformClick();
                    page.Display.SetCursorA(0.33);
                    page.Display.SetCursorB(0.62);
                    first.EnableCursorBoundary = true;

                    VideoPageDescription description = first.GetPageDescription();
                    Assert.Equal(Path.Combine("videos", "clip.avi"), description.MoviePath);
                    Assert.Equal("YT 1", description.WindowName);
                    Assert.Equal(0.25, description.EventTimeOrigin, 6);
                    Assert.Equal(0.38, description.MinEventTimeBoundary, 6);
                    first.Dispose();

                    page.Display.MainDrawing.OriginMarker.SetPosition(0);
                    EmguPlayerControl second = page.AddPlayer(description);
                    Assert.Equal(0.2, page.Display.MainDrawing.OriginMarker.Position, 6);
                    Assert.Equal(-0.05, page.Display.MainDrawing.VideoMarker.XPos1.Value, 6);
                    Assert.True(second.EnableCursorBoundary);
                    Assert.Equal(7, second.FramePosition);
                }
            });
        }

        [Fact]
        public void Player_StaysEmptyForAFileThatIsNoVideo()
        {
            UiThread.Run(() =>
            {
                using (var page = new Page())
                {
                    File.WriteAllText(Path.Combine(page.Dir, "videos", "note.avi"), "no video");
                    EmguPlayerControl player = page.AddPlayer(new VideoPageDescription { WindowName = "YT 1", MoviePath = Path.Combine("videos", "note.avi"), FPSEvent = 20 });
                    Assert.Equal(0, player.Frames);
                    Assert.Equal(0, player.EventTimePlayed);
                    Assert.False(player.Controls.Find("btPlay", true)[0].Enabled);
                }
            });
        }
    }
}
