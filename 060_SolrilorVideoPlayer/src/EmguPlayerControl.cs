/*
 * Hosts a video player whose frames are tied to an event timeline, and keeps it in step with a
 * waveform display picked through a dependent window. Each video frame counts as 1/EventFps
 * seconds of event time, so event duration is Frames / EventFps and may differ from the video's
 * own duration. Frame events from the player come back to the UI thread, which shows the image,
 * then updates the trackbar, the labels and the play marker and raises TimeChanged. Seeks go the
 * other way: the trackbar, external callers and the waveform map event seconds to video seconds by
 * relative position. A page description can be applied in two steps, SetPageDescription and later
 * FinishSetDisplayName, with the pending description held in between.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Solrilor.Plots;
using Solrilor.Utils;
using Solrilor.Interfaces.Gdi;
using Solrilor.Experiment;
using System.ComponentModel;
using Emgu.CV;
using Solrilor.Interfaces;

namespace Solrilor.VideoPlayer
{
	public partial class EmguPlayerControl : UserControl, IMovieSlave, IControlDrawing, ISnapshot
	{
		#region fields

		DependentWindowControl _dependentWindowControl;

		OpenFileDialog _dialog = new OpenFileDialog();
		/// <summary>
		/// Waveform display this control is registered with as a movie slave; replaced whenever the
		/// dependent window reports a different display.
		/// </summary>
		WaveformDisplay _master;

		/// <summary>
		/// Last bitmap drawn by DrawOn; disposed and cleared whenever the position or play state
		/// changes.
		/// </summary>
		private Image _cachedDrawingImage;
		private EmguPlayer _player;

		#endregion

		#region properties

		public static string EmguFilepath
		{
			get
            {
				
				string location= Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				
				// The native library is chosen to match the process bitness, because a 32-bit
				// process cannot load a 64-bit library and the reverse also fails. Elsewhere than on
				// Windows it is the Emgu.CV stand-in's OpenCvSharp library beside the assemblies.
				return Path.Combine(location, Environment.OSVersion.Platform == PlatformID.Unix ? "libOpenCvSharpExtern.so" : ApplicationHelper.Is64BitProcess() ? "x64\\cvextern.dll" : "x86\\cvextern.dll");
			} 
        }

		public bool EnableCursorBoundary
		{
			get { return ckbEnableCursorVideoBoundary.Checked; }
			set { ckbEnableCursorVideoBoundary.Checked = value; }
		}

		public int Frames
		{
			get { return _player.Frames; }
		}

		/// <summary>
		/// The duration in seconds
		/// </summary>
		public double VideoDuration
		{
			get { return _player.Duration; }
		}

		/// <summary>
		///  The duration in seconds
		/// </summary>
		public double EventDuration
		{
			// Frames is an int and EventFps a double, so this is a floating-point division; 3000
			// frames at 1000 event fps gives 3 s.
			get
			{
				try
				{
					return Frames / EventFps;
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Returns the frame rate in frames/sec
		/// </summary>
		public double VideoFps
		{
			get { return _player.Fps; }
		}

		public double EventFps
		{
			get { return ncFPSEvent.Value; }
			set
			{
				// A zero rate would make every 1/EventFps below divide by zero, so zero falls back
				// to the same 1000 the constructor sets.
				if (value == 0)
					value = 1000;
				ncFPSEvent.Value = value;
			}
		}

		private double GetEventTimePlayed()
		{
			if (_player.IsOpened == false)
				return 0;

			// Frame 500 at 1000 event fps gives 0.5 s of event time, whatever the video's own
			// frame rate is.
			double eventSecsPerFrame = 1 / EventFps;
			double eventSecsPlayed = eventSecsPerFrame * _player.CurrentFrameIndex;

			return eventSecsPlayed;
		}

		/// <summary>
		/// True between a mouse-down and mouse-up on the trackbar; timer1 reads it to tell a live
		/// drag from a released one.
		/// </summary>
		private bool _isScrolling = false;

		public double MinCursorEventTimeBoundary
		{
			get
			{
				if (_master != null && EnableCursorBoundary)
				{
					double min, max;
					GetCursorEventTimeBoundary(out min, out max);
					return min;
				}

				// Infinite bounds mean the clamps in SetVideoPositionInSeconds never restrict when
				// no display is attached or the boundary is off.
				return double.NegativeInfinity;
			}
		}

		public double MaxCursorEventTimeBoundary
		{
			get {
				if ((_master != null) && (EnableCursorBoundary))
				{
					double min, max;
					GetCursorEventTimeBoundary(out min, out max);
					return max;
				}

				return double.PositiveInfinity;
			}
		}

		public double EventTimePlayed
		{
			get
			{
				return GetEventTimePlayed();
			}
			set
			{
				// Setting the event time seeks the player and updates the trackbar, play marker
				// and labels in one step.
				SetVideoPositionInSeconds(value);
			}
		}

		public int FramePosition
		{
			get
			{
				return _player.CurrentFrameIndex;
			}
			set
			{
				_player.CurrentFrameIndex = value;
			}
		}

		public DependentWindowControl DependentWindow
		{
			get
			{
				return _dependentWindowControl;
			}
		}

		public SizeF CurrentSizeOnScreen
		{
			get
			{
				return pbVideo.Size;
			}
		}

		#endregion properties

		#region events

		public event EventHandler TimeChanged;

		private void RaiseTimeChangedEvent()
		{
			if (TimeChanged != null)
				TimeChanged(this, EventArgs.Empty);
		}

        #endregion events

		/// <summary>
		/// If anything in setup throws, the control shows a "not available" label instead of the
		/// player UI.
		/// </summary>
		public EmguPlayerControl()
		{
            
			try
			{
				InitializeComponent();
				
				_player = new EmguPlayer();
				_player.FrameChanged += _player_FrameChanged;
				// Lets the player ask for the size the video fits into inside the drawing surface,
				// keeping its aspect ratio.
				_player.QueryFrameSizeFunc = () =>
				{
					var s = pbVideo.ResizeAndCenterImageToBounds(new RectangleF(0, 0, pbVideo.Width, pbVideo.Height),
						(float)_player.Width, (float)_player.Height);
					return new Size((int)s.Width, (int)s.Height);
				};
				// Set after the player exists but before the numeric control's change handler is
				// attached, so no marker update runs here.
				EventFps = 1000;

				// The dependent window takes the top row of the layout and lets the user pick
				// which waveform display this video follows.
				_dependentWindowControl = new DependentWindowControl(null, new WaveformDisplay.WfmSlaveMode[1], this);
				_dependentWindowControl.Name = "dependentWindowScalarTableA";
				_dependentWindowControl.Visible = true;
				_dependentWindowControl.WfmDisplayChanged += new EventHandler<WfmDisplayChangedEventArgs>(_DependentWindowControl_WfmDisplayChanged);
				_dependentWindowControl.Dock = DockStyle.Fill;

				tbLayout.SetColumnSpan(_dependentWindowControl, 2);
				tbLayout.Controls.Add(_dependentWindowControl, 0, 0);

				ncFPSEvent.NumberChanged += ntFPSEvent_TextChanged;

				string analysisPath = ExperimentHandle.ExperimentPath;
				string videosPath = Path.Combine(analysisPath, "videos");
				// Falls back to the experiment folder when it has no videos subfolder.
				_dialog.InitialDirectory = Directory.Exists(videosPath) ? videosPath : analysisPath;

				// A missing or unreadable logo only leaves the video surface without a background.
				try
				{
					string companylogo = Solrilor.Utils.ApplicationConfiguration.Config.CompanyLogo;
					pbVideo.BackgroundImage = Image.FromFile(companylogo);
				}
				catch (Exception)
				{
					pbVideo.BackgroundImage = null;
				}
			}
			catch (Exception)
			{
				Label lbNotAvailable = new Label();
				lbNotAvailable.ForeColor = Color.Black;
				lbNotAvailable.Font = new Font(Font.FontFamily, 14, FontStyle.Bold);
				lbNotAvailable.TextAlign = ContentAlignment.MiddleCenter;
				lbNotAvailable.Text = Resources.NoVLCAvailable;
				lbNotAvailable.Dock = DockStyle.Fill;
				Controls.Add(lbNotAvailable);
			}

			// _player stays null only when construction failed before it was created, and then
			// there are no controls to gate.
			if (_player != null)
				EnableOrDisableControls();
		}

		#region private methods

		/// <summary>
		/// Moves the slave registration from the old display to the new one, so only one display
		/// drives this video at a time.
		/// </summary>
		private void _DependentWindowControl_WfmDisplayChanged(object sender, WfmDisplayChangedEventArgs e)
		{
			if (_master != null)
				_master.RemoveMovieSlave(this);

			_master = e.WfmDisplay;

			if (_master != null)
				_master.AddMovieSlave(this);

			// The new display only gets frame rates once a video is loaded; an unopened player has
			// no rate to report.
			if (_dependentWindowControl.WfmDisplayInstance != null
				&& _player.IsOpened)
			{
				_dependentWindowControl.WfmDisplayInstance.SetVideoSettings(VideoFps, EventFps);
			}

			if (_master != null)
				_master.MainDrawing.PlayMarker.UpdatePlayMarkerBoundary();

			// A pending page description restores its boundary setting once the display exists,
			// because the boundary needs a master.
			if (_oldDescription != null)
				EnableCursorBoundary = _oldDescription.EnableCursorBoundary;
		}

		private void _player_FrameChanged(object sender, FrameEventArgs e)
		{
			// Frames arrive on the player's side, so a copy of the image is marshalled to the UI
			// thread without waiting.
			this.BeginInvoke(UpdateFrame, e.Frame.Clone(), e.FrameIndex);
		}

		private void UpdateFrame(Mat image, int frameIndex)
		{
			pbVideo.Image = image;

			// Events are suspended so that writing the shown index does not fire
			// ntbFramePos_NumberChanged and seek the player back to the same frame.
			ntbFramePos.SuspendEvents();
			ntbFramePos.Value = frameIndex;
			ntbFramePos.ResumeEvents();

			PositionChanged(EventTimePlayed);
		}

		Point _lastScrollBarPoint = Point.Empty;
		Point _lastTimerPoint = Point.Empty;

		private void btOpen_Click(object sender, EventArgs e)
		{
			OpenVideoDialog();
		}

		private void btPlay_Click(object sender, EventArgs e)
		{
			PlayVideo();
		}

		private void btPause_Click(object sender, EventArgs e)
		{
			Pause();
		}

		private void btStop_Click(object sender, EventArgs e)
		{
			StopVideo();
		}

		private void tbVolume_ValueChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Moves the waveform origin to the current event time; ignored while playing, so the
		/// origin is taken from a still frame.
		/// </summary>
		private void btOrigin_Click(object sender, EventArgs e)
		{
			if (_dependentWindowControl.WfmDisplayInstance != null)
			{
				if (_player.IsOpened == false)
					return;

				if (_player.State != VideoState.Playing)
					SetOriginSettings(EventTimePlayed);
			}
		}

		/// <summary>
		/// Runs when the event frame rate changes: the display gets the new rates, then the video
		/// marker and play-marker limits are rebuilt from the display's current origin.
		/// </summary>
		private void ntFPSEvent_TextChanged(object sender, EventArgs e)
		{
			if (_dependentWindowControl.WfmDisplayInstance != null
				&& _player.IsOpened == true)
			{
				_dependentWindowControl.WfmDisplayInstance.SetVideoSettings(VideoFps, EventFps);
			}

			if (Double.IsNaN(EventFps) == false && _player.IsOpened == true)
			{
				// get: before changed EventFps
				double eventTimePlayed = EventTimePlayed;

				// get: before changed EventFps
				double eventTimeOrigin = GetEventTimeOrigin();
				// NaN means there is no display or no open video, so there is nothing to
				// reposition.
				if (Double.IsNaN(eventTimeOrigin))
					return;


				SetVideoMarkerPosition(eventTimeOrigin);

				SetPlayMarkerMinMaxPosition(eventTimeOrigin);

				PositionChanged(eventTimePlayed);
			}
		}

		private void btPreviousFrame_MouseDown(object sender, MouseEventArgs e)
		{
			PreviousFrame();
		}

		private void btNextFrame_MouseDown(object sender, MouseEventArgs e)
		{
			NextFrame();
		}

		/// <summary>
		/// Remembers whether a drag paused playback, so timer1 can resume it once the drag ends.
		/// </summary>
		private bool _wasVideoPlayingBeforeTracking = false;

		/// <summary>
		/// Pauses playback for the drag and starts timer1, which does the seeking; the trackbar
		/// itself does not seek.
		/// </summary>
		private void tbDuration_MouseDown(object sender, MouseEventArgs e)
		{
			if(_player.IsOpened)
            {
				if (_player.IsPlaying)
				{
					_wasVideoPlayingBeforeTracking = true;
					_player.Pause();
				}
				_isScrolling = true;
				_lastScrollBarPoint = e.Location;
				timer1.Enabled = true;
			}
		}

		private void tbDuration_MouseMove(object sender, MouseEventArgs e)
		{
			if (_isScrolling == true)
				_lastScrollBarPoint = e.Location;
		}

		/// <summary>
		/// Clearing both points lets the next timer1 tick see that dragging stopped and make one
		/// final seek.
		/// </summary>
		private void tbDuration_MouseUp(object sender, MouseEventArgs e)
		{
			_isScrolling = false;
			_lastScrollBarPoint = Point.Empty;
			_lastTimerPoint = Point.Empty;
		}

		/// <summary>
		/// Debounces drags: with a 25 ms interval, a seek happens only when the mouse X is
		/// unchanged between two ticks, so a moving thumb does not seek on every tick.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			if (_isScrolling == true)
			{
				// Point.Empty marks the first tick of a drag; that tick only records the position.
				if (_lastTimerPoint == Point.Empty)
				{
					_lastTimerPoint = _lastScrollBarPoint;
					return;
				}

				if (_lastTimerPoint.X == _lastScrollBarPoint.X)
					SetEventTimeFromTrackBar();

				_lastTimerPoint = _lastScrollBarPoint;

			}
			else
			{
				// After release, one seek to the trackbar's final value, then the timer stops and
				// playback resumes if the drag had paused it.
				SetEventTimeFromTrackBar();
				timer1.Enabled = false;

				if(_wasVideoPlayingBeforeTracking)
					_player.Play();
				_wasVideoPlayingBeforeTracking = false;
			}
		}

		/// <summary>
		/// Latest requested event time from SetEventTimePlayedDelayed, and the value timer2 saw on
		/// its previous tick.
		/// </summary>
		private double _lastDelayedTimeEvent = double.NaN;
		private double _lastTimerDelayedTimeEvent = double.NaN;

		/// <summary>
		/// Applies a delayed event time only once it has stayed the same across two ticks, so a
		/// burst of requests ends in a single seek.
		/// </summary>
		private void timer2_Tick(object sender, EventArgs e)
		{
			// NaN means no tick has recorded a value yet; the first tick only records.
			if (double.IsNaN(_lastTimerDelayedTimeEvent) == true)
				_lastTimerDelayedTimeEvent = _lastDelayedTimeEvent;
			else
			{
				if (_lastTimerDelayedTimeEvent == _lastDelayedTimeEvent)
				{
					EventTimePlayed = _lastDelayedTimeEvent;
					timer2.Enabled = false;
				}

				_lastTimerDelayedTimeEvent = _lastDelayedTimeEvent;
			}
		}

		private void btSetCrsABoundary_Click(object sender, EventArgs e)
		{
			SetCursorBoundary(true);
		}

		private void btSetCrsBBoundary_Click(object sender, EventArgs e)
		{
			SetCursorBoundary(false);
		}

		/// <summary>
		/// Turning the boundary on limits playback to the frames between the two waveform cursors
		/// and locks the cursors; turning it off restores the full range and unlocks them.
		/// </summary>
		private void ckbEnableCursorVideoBoundary_CheckedChanged(object sender, EventArgs e)
		{
			if (ckbEnableCursorVideoBoundary.Checked)
			{
				// There is no old Description, but we have the boundaries
				if (_player.IsOpened && _master != null)
				{
					// With a pending description, LoadVideoFile has already set the frame range
					// from its saved bounds.
					if (_oldDescription == null)
					{
						// Dividing by seconds per event frame multiplies by EventFps: a 0.5 s
						// bound at 1000 fps gives frame 500, with any fraction dropped by the
						// cast.
						_player.StartFrameIndex = (int)(MinCursorEventTimeBoundary / (1.0 / EventFps));
						_player.StopFrameIndex = (int)(MaxCursorEventTimeBoundary / (1.0 / EventFps));
					}

					_master.MainDrawingBase.CursorA.CanMoveCursor = false;
					_master.MainDrawingBase.CursorB.CanMoveCursor = false;
					_master.MainDrawing.PlayMarker.UpdatePlayMarkerBoundary();
				}
			}
			else
			{
				if (_player.IsOpened && _master != null)
				{
					// The full range runs from frame 0 to Frames - 1, the last valid index.
					_player.StartFrameIndex = 0;
					_player.StopFrameIndex = _player.Frames - 1;

					_master.MainDrawingBase.CursorA.CanMoveCursor = true;
					_master.MainDrawingBase.CursorB.CanMoveCursor = true;
					_master.MainDrawing.PlayMarker.UpdatePlayMarkerBoundary();
				}
			}

			btSetCrsABoundary.Enabled = !ckbEnableCursorVideoBoundary.Checked;
			btSetCrsBBoundary.Enabled = !ckbEnableCursorVideoBoundary.Checked;
		}

		private void cbRepeat_CheckedChanged(object sender, EventArgs e)
		{
			_player.LoopVideo = cbRepeat.Checked;
		}

		/// <summary>
		/// A number typed by the user seeks directly to that frame.
		/// </summary>
		private void ntbFramePos_NumberChanged(object sender, EventArgs e)
		{
			if (_player.IsOpened)
			{
				_player.CurrentFrameIndex = (int)ntbFramePos.Value;
			}
		}

		private void EmguPlayerControl_Resize(object sender, EventArgs e)
		{
			pbVideo.Refresh();
		}

		#endregion private methods
				
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Unsubscribes first so that no frame or rate event reaches a control being torn down;
			// any failure here is swallowed so base disposal still runs.
			if (disposing)
			{
				try
				{
					if (_player != null)
					{
						_player.FrameChanged -= _player_FrameChanged;
						_player.Dispose();
					}

					if (this.ncFPSEvent != null)
					{
						this.ncFPSEvent.NumberChanged -= this.ntFPSEvent_TextChanged;
					}

					if (_dependentWindowControl != null && _dependentWindowControl.WfmDisplayInstance != null)
						_dependentWindowControl.WfmDisplayInstance.RemoveMovieSlave(this);

					if (_cachedDrawingImage != null)
						_cachedDrawingImage.Dispose();

				}
				catch (Exception)
				{
				}
			}
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// May be called from any thread; it re-posts itself to the UI thread before touching the
		/// timer.
		/// </summary>
		public void SetEventTimePlayedDelayed(double eventTime)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new Action<double>(SetEventTimePlayedDelayed), eventTime);
				return;
			}
			_lastDelayedTimeEvent = eventTime;
			timer2.Enabled = true;
		}
		
		/// <summary>
		/// Maps the trackbar's 0..Maximum range onto event time: value 2500 of 10000 with a 3 s
		/// event gives 0.75 s.
		/// </summary>
		private void SetEventTimeFromTrackBar()
		{
			double eventIndex = EventDuration * tbDuration.Value / tbDuration.Maximum;
			EventTimePlayed = eventIndex;
		}

		public void SetExternElements(IExternDisplayElements displayElements)
		{
			_dependentWindowControl.InitializeExternElements(displayElements);
		}

		public void InvokeStopVideo()
		{
			// Blocks until the stop has run on the UI thread.
			this.Invoke(((MethodInvoker)(() => this.StopVideo())));
		}

		public void SetExtensionToDisplayName(string extension)
		{
			if (_dependentWindowControl != null)
			{
				_dependentWindowControl.SetExtensionToWindowName(extension);
			}
		}

		/// <summary>
		/// Inverse of SetEventTimeFromTrackBar: 0.75 s of a 3 s event gives 0.25 * 10000 = 2500,
		/// clamped into the trackbar's range.
		/// </summary>
		private void PositionChanged(double eventSeconds)
		{
			double eventRelativePosition = eventSeconds / EventDuration;
			int value = (int)(eventRelativePosition * tbDuration.Maximum);

			if (value < tbDuration.Minimum)
				value = tbDuration.Minimum;

			if (value > tbDuration.Maximum)
				value = tbDuration.Maximum;

			tbDuration.Value = Math.Abs(value);

			SetPlayMarkerPosition(eventSeconds);

			RaiseTimeChangedEvent();

			UpdateTime();
		}

		/// <summary>
		/// Captures what is needed to restore this page: movie path relative to the experiment
		/// folder, event rate, window name, origin and boundary. Any exception leaves the fields
		/// set so far and still returns the description.
		/// </summary>
		public VideoPageDescription GetPageDescription()
		{
			VideoPageDescription vpd = new VideoPageDescription();
			try
			{
				string filePath = _player.VideoFilepath;
				if (!String.IsNullOrEmpty(filePath))
				{
					// The path is normalised through a Uri to a local path, then the experiment
					// folder prefix is removed so the stored path is relative.
					Uri fileUri = new Uri(filePath);
					filePath = fileUri.LocalPath.Replace(ExperimentHandle.ExperimentPath + Path.DirectorySeparatorChar, "");


				}
				vpd.MoviePath = filePath;
				vpd.FPSEvent = EventFps;
				vpd.WindowName = _dependentWindowControl.WindowName;

				if ((_dependentWindowControl.WfmDisplayInstance) != null)
				{
					vpd.OriginMarkerPosition = _dependentWindowControl.WfmDisplayInstance.MainDrawing.OriginMarker.Position;
					vpd.EventTimeOrigin = _dependentWindowControl.WfmDisplayInstance.MainDrawing.OriginMarker.EventTimeOrigin;
				}

				vpd.EnableCursorBoundary = EnableCursorBoundary;
				vpd.MinEventTimeBoundary = MinCursorEventTimeBoundary;
				vpd.MaxEventTimeBoundary = MaxCursorEventTimeBoundary;
			}
			catch (Exception)
			{ }
			return vpd;
		}

		/// <summary>
		/// Description waiting for FinishSetDisplayName and the display-changed handler; it is
		/// cleared once the origin has been applied.
		/// </summary>
		private VideoPageDescription _oldDescription;

		/// <summary>
		/// Loads the video and event rate now; origin and cursor settings wait until the display
		/// exists, so the description is kept in _oldDescription.
		/// </summary>
		public void SetPageDescription(VideoPageDescription description)
		{
			try
			{
				_oldDescription = description;
				_dependentWindowControl.PrepareWfmDisplayName(description.WindowName);
				EventFps = description.FPSEvent;

				string filePath = description.MoviePath;
				// Relative paths, as written by GetPageDescription, are resolved against the
				// current experiment folder.
				if (!System.IO.Path.IsPathRooted(filePath))
					filePath = Path.Combine(ExperimentHandle.ExperimentPath, filePath);

				if (description.EnableCursorBoundary)
					LoadVideoFile(filePath,
						description.MinEventTimeBoundary,
						description.MaxEventTimeBoundary);
				else
					LoadVideoFile(filePath, double.NaN, double.NaN);
				
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// Second step after SetPageDescription, once the display name is settled and the display
		/// instance can exist.
		/// </summary>
		public void FinishSetDisplayName()
		{
			if(_dependentWindowControl == null)
            {
				return;
            }
			_dependentWindowControl.FinishSetDisplayName();

			if (_dependentWindowControl.WfmDisplayInstance != null)
			{
				double eventTimeOrigin = _oldDescription.EventTimeOrigin;
				// A positive OriginVideoPos is a fraction of the event duration: 0.25 of a 3 s
				// event gives an origin at 0.75 s, overriding the stored origin time.
				if (_oldDescription.OriginVideoPos > 0)
					eventTimeOrigin = EventDuration * _oldDescription.OriginVideoPos;
				_dependentWindowControl.WfmDisplayInstance.SetOriginMarkerPosition(_oldDescription.OriginMarkerPosition, eventTimeOrigin);

				if (_player.IsOpened)
				{
					this.SetOriginSettings(eventTimeOrigin);
					_dependentWindowControl.WfmDisplayInstance.SetVideoSettings(VideoFps, EventFps);
				}

				if (_master != null)
					_master.MainDrawing.PlayMarker.UpdatePlayMarkerBoundary();

				// Cleared only when a display was found, so a later display change can still apply
				// the pending boundary setting.
				_oldDescription = null;
			}
		}

		private void SetOriginSettings(double eventSeconds)
		{
			if ((_dependentWindowControl.WfmDisplayInstance != null)
				&& (_player.IsOpened))
			{
				_dependentWindowControl.WfmDisplayInstance.SetOriginSettings(eventSeconds);
			}
		}

		private void SetVideoMarkerPosition(double eventSeconds)
		{
			if ((_dependentWindowControl.WfmDisplayInstance != null)
				&& (_player.IsOpened))
			{
				double minVideoPos, maxVideoPos;
				_dependentWindowControl.WfmDisplayInstance.SetVideoMarkerPosition(eventSeconds, out minVideoPos, out maxVideoPos);
			}
		}

		private void DisposeCachedDrawingImage()
		{
			if(_cachedDrawingImage!= null)
			{
				_cachedDrawingImage.Dispose();
				_cachedDrawingImage = null;
			}
		}
		/// <summary>
		/// Positions at or past the end are pulled back to the last event frame: 3 s at 1000 fps
		/// becomes 2.999 s.
		/// </summary>
		private void SetPlayMarkerPosition(double eventSeconds)
		{
			if (eventSeconds >= EventDuration)
				eventSeconds = EventDuration - (1.0 / EventFps);

			if ((_dependentWindowControl.WfmDisplayInstance != null)
				&& (_player.IsOpened))
			{
				_dependentWindowControl.WfmDisplayInstance.SetPlayMarkerPosition(eventSeconds);
			}

			// A new position makes the cached drawing stale.
			DisposeCachedDrawingImage();
		}

		/// <summary>
		/// Limits the play marker to the span the video covers on the waveform axis, measured from
		/// the origin marker.
		/// </summary>
		private void SetPlayMarkerMinMaxPosition(double eventTimeOrigin)
		{
			if ((_dependentWindowControl.WfmDisplayInstance != null)
				&& (_player.IsOpened))
			{
				TransASPlotBase transASPlotBase = _dependentWindowControl.WfmDisplayInstance.MainDrawingBase;
				// With the origin marker at 10, an origin time of 1 s and a 3 s event, the marker
				// may move from 9 to 12.
				double minOffSet = transASPlotBase.OriginMarker.Position - eventTimeOrigin;
				double maxOffSet = transASPlotBase.OriginMarker.Position + (EventDuration - eventTimeOrigin);

				_dependentWindowControl.WfmDisplayInstance.SetPlayMarkerMinMaxPosition(minOffSet, maxOffSet);
			}
		}

		private double GetEventTimeOrigin()
		{
			if ((_dependentWindowControl.WfmDisplayInstance != null)
				&& (_player.IsOpened))
			{
				return _dependentWindowControl.WfmDisplayInstance.GetEventTimeOrigin();
			}
			else
				return double.NaN;
		}

		/// <summary>
		/// Every player control follows IsOpened; the open button is left alone so a file can
		/// always be chosen.
		/// </summary>
		private void EnableOrDisableControls()
		{
			this.btPlay.Enabled = _player.IsOpened;
			this.btStop.Enabled = _player.IsOpened;
			this.btPause.Enabled = _player.IsOpened;
			this.btNextFrame.Enabled = _player.IsOpened;
			this.btPreviousFrame.Enabled = _player.IsOpened;

			this.ntbFramePos.Enabled = _player.IsOpened;
			this.cbRepeat.Enabled = _player.IsOpened;
			this.tbDuration.Enabled = _player.IsOpened;
			this.lbEventTime.Enabled = _player.IsOpened;
			this.lbFramePosition.Enabled = _player.IsOpened;
			this.panel1.Enabled = _player.IsOpened;
		}
		
		#region player control methods

		public void OpenVideoDialog()
		{
			DialogResult result = _dialog.ShowDialog();
			if (result == DialogResult.OK)
			{
				// Turning the boundary off first triggers its handler, which resets the range
				// before the new file is loaded, so the new video starts with its full length.
				this.EnableCursorBoundary = false;
				LoadVideoFile(_dialog.FileName, double.NaN, double.NaN);
				if(_dialog.FileNames.Length > 0)
				{
					_dialog.InitialDirectory = System.IO.Path.GetDirectoryName(_dialog.FileName);
				}
			}
		}

		/// <summary>
		/// NaN for either event time leaves that end of the frame range as the player set it on
		/// open.
		/// </summary>
		private void LoadVideoFile(string filename, double startEventTime, double stopEventTime)
		{
			// A missing file changes nothing, not even the title or the control states.
			if (String.IsNullOrEmpty(filename) || File.Exists(filename) == false)
				return;
			if (_player.Open(filename, true))
			{
				// The index box first gets the full 0..Frames range, then is narrowed to the start
				// and stop frames the player ends up with.
				ntbFramePos.MinimumValue = 0;
				ntbFramePos.MaximumValue = _player.Frames;
				if (Double.IsNaN(startEventTime) == false)
				{
					// Event seconds times EventFps gives the frame index, truncated toward zero.
					int startFrameIndex = (int) (startEventTime/(1.0/this.EventFps));
					_player.StartFrameIndex = startFrameIndex;
				}
				if (Double.IsNaN(stopEventTime) == false)
				{
					int endFrameIndex = (int) (stopEventTime/(1.0/this.EventFps));
					_player.StopFrameIndex = endFrameIndex;
				}
			    ntbFramePos.MinimumValue = _player.StartFrameIndex;
				ntbFramePos.MaximumValue = _player.StopFrameIndex;
				lbMovieName.Text = string.Format("{0}: {1}, {2}: {3} s, {4}: {5}", Resources.Filename, 
					FileHelper.TruncatePath(filename, lbMovieName.Font, lbMovieName.Width), Resources.Duration, VideoDuration.ToString("N3"),
                    Resources.Frames, Frames);

				// Refreshes the time labels for the newly opened file before playback moves
				// anything.
				UpdateTime();

				if (_master != null)
					_master.MainDrawing.PlayMarker.UpdatePlayMarkerBoundary();
			}
			else
			{
				lbMovieName.Text = "";
				UpdateTime();
			}

			EnableOrDisableControls();
		}

		/// <summary>
		/// Used by the Space key; anything but Playing, including a stopped video, starts playback.
		/// </summary>
		public void PlayOrPause()
		{
			if (_player.State == VideoState.Playing)
				Pause();
			else
				PlayVideo();
		}

		public void PlayVideo()
		{
			_player.Play();
			DisposeCachedDrawingImage();
		}

		public void Pause()
		{
			_player.Pause();
			DisposeCachedDrawingImage();
		}

		public void StopVideo()
		{
			_player.Stop();

			if (_dependentWindowControl.WfmDisplayInstance != null)
			{
				// The waveform's play marker goes back to its start when the video stops.
				_dependentWindowControl.WfmDisplayInstance.SetPlayMarkerStartPos();
			}

			DisposeCachedDrawingImage();
		}

		/// <summary>
		/// Seeks by event time; with updateTime false only the trackbar, play marker and labels
		/// change and the player is not moved.
		/// </summary>
		public void SetVideoPositionInSeconds(double eventFromZeroInSeconds, bool updateTime = true)
		{
			if (_player.IsOpened == false)
				return;

			if (eventFromZeroInSeconds < 0)
				eventFromZeroInSeconds = 0;

			// With the boundary on, the time is clamped between the two cursors, already converted
			// to event time.
			if (EnableCursorBoundary)
			{
				double min = MinCursorEventTimeBoundary;
				double max = MaxCursorEventTimeBoundary;

				if (eventFromZeroInSeconds < min)
					eventFromZeroInSeconds = min;
				if (eventFromZeroInSeconds > max)
					eventFromZeroInSeconds = max;
			}

			// Video time is taken at the same relative position as event time: 1.5 s of a 3 s
			// event in a 100 s video gives 50 s.
			double eventRelativePosition = eventFromZeroInSeconds / EventDuration;
			double videoSeconds = VideoDuration * eventRelativePosition;

			// NaN comes from a zero event duration (0 / 0) and then seeks to the start.
			if (double.IsNaN(videoSeconds))
				videoSeconds = 0;

			if (videoSeconds < 0)
				videoSeconds = 0;

			double secsPerFrame = 1 / VideoFps;

			// The end itself is not a frame, so a seek at or past it lands one video frame before
			// the end.
			if (videoSeconds >= VideoDuration)
				videoSeconds = VideoDuration - secsPerFrame;

			if (updateTime)
			{
				_player.Time = videoSeconds;
			}

			// The trackbar position uses the unclamped relative position, clamped here to the
			// trackbar's own range.
			int value = (int)(eventRelativePosition * tbDuration.Maximum);
			if (value < tbDuration.Minimum)
				value = tbDuration.Minimum;
			if (value > tbDuration.Maximum)
				value = tbDuration.Maximum;
			tbDuration.Value = value;
			
			SetPlayMarkerPosition(eventFromZeroInSeconds);

			DisposeCachedDrawingImage();

			RaiseTimeChangedEvent();

			UpdateTime();
		}
		
		public void PreviousFrame()
		{
			_player.PreviousFrame();
		}

		public void NextFrame()
		{
			_player.NextFrame();
		}

		public void FirstFrame()
		{
			_player.FirstFrame();
		}

		public void LastFrame()
		{
			_player.LastFrame();
		}

		/// <summary>
		/// Takes a snapshot at the video's native size; any failure gives null.
		/// </summary>
		public Image GetSnapshot(bool useVector, int dpi)
		{
			try
			{
				return GetSnapshot((int)_player.Width, (int)_player.Height, dpi, useVector);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes a temporary jpg through Snapshot, loads it into memory and deletes the file, so
		/// the returned image does not hold the file open.
		/// </summary>
		public Image GetSnapshot(int width, int height, int dpi, bool useVector)
		{
			try
			{
				string tempFilename = FileHelper.GetRandomFileName(null, "jpg");
				tempFilename = this.Snapshot(tempFilename, width, height, dpi, false);
				if (string.IsNullOrEmpty(tempFilename))
					return null;
				// The stream is left open because an image created from a stream needs that stream
				// for as long as the image lives.
				MemoryStream ms = new MemoryStream();
				using (FileStream fileStream = File.OpenRead(tempFilename))
				{
					ms.SetLength(fileStream.Length);
					fileStream.Read(ms.GetBuffer(), 0, (int) fileStream.Length);
				}

				File.Delete(tempFilename);

				return Image.FromStream(ms);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public string Snapshot(string filename, int dpi, bool useVector)
		{
			return Snapshot(filename, (int)_player.Width, (int)_player.Height, dpi, false);
		}

		/// <summary>
		/// With no filename the user is asked for one; cancelling leaves it empty, the clipboard
		/// load fails quietly and the empty name is returned. The saved image is also copied to the
		/// clipboard.
		/// </summary>
		public string Snapshot(string filename, int width, int height, int dpi, bool useVector)
		{
			if (_player.IsOpened)
			{
				if (String.IsNullOrEmpty(filename))
				{
					using (SaveFileDialog diag = new SaveFileDialog())
					{
						diag.Filter = "Picture (*.jpg)|*.jpg";
						DialogResult result = diag.ShowDialog();
						if (result == DialogResult.OK)
						{
							_player.TakeSnapshot(diag.FileName, width, height);
							filename = diag.FileName;
						}
					}
				}
				else
					_player.TakeSnapshot(filename, width, height);

				try
				{
					Image image = Image.FromFile(filename);
					Clipboard.SetImage(image);
					image.Dispose();
				}
				catch (Exception)
				{
				}

				return filename;
			}

			return null;
		}


		/// <summary>
		/// Draws the current frame into rect at the context's zoom, scaled to fit with its aspect
		/// ratio kept, centred on a white fill; the graphics state is restored even when drawing
		/// fails.
		/// </summary>
		public void DrawOn(GdiDrawingContext context, RectangleF rect)
		{
			var g = context.Graphics;
			var path = Path.Combine(ExperimentHandle.ExperimentPath, "data", "documentationDrawing.jpg");
			var state = g.Save();
			{
				try
				{
					g.ResetClip();
					g.ResetTransform();

					g.ScaleTransform(context.ZoomFactor, context.ZoomFactor);

					g.SetClip(rect);

				    // The current frame is cached so later calls can release it when the position
				    // changes.
				    if (_player.IsOpened)
				        _cachedDrawingImage = _player.CurrentFrame.Bitmap;
				    else
				    {
				        if (_cachedDrawingImage != null) _cachedDrawingImage.Dispose();
				        _cachedDrawingImage = null;
				    }

                    if (_cachedDrawingImage !=null)
					{
						// For a 640x480 frame the ratio is 1.333; a 400x200 rect uses the full
						// height and gives 266.7x200, and a 200x400 rect uses the full width and
						// gives 200x150.
						float ratio = _cachedDrawingImage.Width / (float)_cachedDrawingImage.Height;
						float w, h;
						if (rect.Width > rect.Height)
						{
							w = rect.Height * ratio;
							h = rect.Height;
							if (w > rect.Width)
							{
								w = rect.Width;
								h = w / ratio;
							}
						}
						else
						{
							h = rect.Width / ratio;
							w = rect.Width;
							if (h > rect.Height)
							{
								h = rect.Height;
								w = h * ratio;
							}
						}
						// The fitted size is centred inside rect.
						RectangleF bounds = DrawingHelper.AlignBounds(rect, new RectangleF(0, 0, w, h), ContentAlignment.MiddleCenter);

						g.FillRectangle(Brushes.White, rect);
						g.DrawImage(_cachedDrawingImage, bounds);
					}
				}
				catch (Exception)
				{ }
				finally
				{
					g.Restore(state);
				}
			}
		}

		/// <summary>
		/// Event time shown is the frame index over EventFps plus the start of the video marker on
		/// the waveform, so it reads in waveform time, not time from the start of the video.
		/// </summary>
		private void UpdateTime()
		{
			if (_player.IsOpened)
			{
				double FrameTime = 1.0 / EventFps;
				double VideoFrameTime = 1.0 / VideoFps;
				double eventBeginSecs = 0;
				// Without a display the video marker offset is taken as 0.
				if (_dependentWindowControl.WfmDisplayInstance != null && _dependentWindowControl.WfmDisplayInstance.MainDrawing != null)
				{
					eventBeginSecs = _dependentWindowControl.WfmDisplayInstance.MainDrawing.VideoMarker.XPos1.Value;
				}

				// Frame 250 at 1000 event fps with the marker starting at 2 s shows 2.250 s, with
				// a unit prefix chosen from the whole event duration.
				int frameIndex = this.FramePosition;
				//Show Event Time and Event Frame Position
				double eventPlayedSecs = frameIndex * FrameTime + eventBeginSecs;
				double eventPlayedFrameIndex = frameIndex * VideoFrameTime;

				PhysicalUnitPrefix bestPrefix = PhysicalUnit.Seconds.FindBestPrefix(EventDuration);
				string eventValue = Solrilor.Utils.StringUtils.NumberToString(eventPlayedSecs,
				    NumberFormattingMode.fmFixedPoints, 3, PhysicalUnit.Seconds.BaseUnit, bestPrefix.Scale, bestPrefix.Scale);

				TimeSpan t = TimeSpan.FromSeconds(eventPlayedFrameIndex);
				string answer = t.ToString(@"mm\:ss\:fff");

				lbEventTime.Text = Resources.EventTime + @": " + eventValue;
				// Shows the index against the last valid index, Frames - 1.
				lbFramePosition.Text = String.Format("{0}: {1}/{2}", Resources.Frame, frameIndex, Frames-1);
			}
			else
			{
				lbEventTime.Text = Resources.EventTime + @": 0 ms";
				lbFramePosition.Text = Resources.Frame + ": 0/0";
			}
		}
		private void UpdateCursorBoundaryControls()
        {
			btSetCrsABoundary.Enabled = EnableCursorBoundary;
			btSetCrsBBoundary.Enabled = EnableCursorBoundary;
		}

		#endregion player control methods

		#region GUI Methods

		/// <summary>
		/// Places cursor A or B at the current event time shifted by the video marker start, the
		/// inverse of GetCursorEventTimeBoundary.
		/// </summary>
		private void SetCursorBoundary(bool crsA)
		{
			if (_player.IsOpened)
			{
			
				WaveformDisplay tableDisplay = DependentWindow.WfmDisplayInstance;
				if ((tableDisplay != null) && (tableDisplay.MainDrawing != null))
				{
					double seconds = EventTimePlayed +
					                 tableDisplay.MainDrawing.VideoMarker.XPos1.Value;
					if (crsA)
						tableDisplay.SetCursorA(seconds);
					else
						tableDisplay.SetCursorB(seconds);
				}
			}
		}

		private void GetCursorEventTimeBoundary(out double minTime, out double maxTime)
		{
			// The cursors are positions on the waveform axis. Subtracting the video marker start
			// turns them into event time from the start of the video. Cursors given in either
			// order produce min <= max, and both values are clamped to [0, EventDuration].
			double a = _master.MainDrawingBase.CrsA - _master.MainDrawing.VideoMarker.XPos1.Value;
			double b = _master.MainDrawingBase.CrsB - _master.MainDrawing.VideoMarker.XPos1.Value;

			minTime = Math.Min(a, b);
			maxTime = Math.Max(a, b);

			if (minTime < 0)
				minTime = 0;
			if (minTime > EventDuration)
				minTime = EventDuration;

			if (maxTime < 0)
				maxTime = 0;
			if (maxTime > EventDuration)
				maxTime = EventDuration;
		}

		#endregion GUI Methods
		/// <summary>
		/// Returns true when a key was handled. Keys are ignored while this control holds focus, so
		/// its own inputs get them; Home and Down go to the first frame, End and Up to the last,
		/// PageUp and Right one frame forward, PageDown and Left one frame back, and Space plays or
		/// pauses.
		/// </summary>
		public bool ProcessKeys(Keys keyData)
		{
            if (this.ContainsFocus)
                return false;
            
			if (keyData == Keys.Home || keyData == Keys.Down)
			{
				this.FirstFrame();
				return true;
			}
			if (keyData == Keys.PageUp || keyData == Keys.Right)
			{
				this.NextFrame();
				return true;
			}
			if (keyData == Keys.End || keyData == Keys.Up)
			{
				this.LastFrame();
				return true;
			}
			if (keyData == Keys.PageDown || keyData == Keys.Left)
			{
				this.PreviousFrame();
				return true;
			}
			if (keyData == Keys.Space)
			{
                this.PlayOrPause();
				return true;
            }
            return false;
		}
	}
}
