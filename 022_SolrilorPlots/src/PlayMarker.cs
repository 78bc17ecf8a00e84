namespace Solrilor.Plots
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using Solrilor.Graph.DataDependency;
    using Solrilor.Graph.Scales;
    using Solrilor.Utils.Command;
    using Solrilor.DataSources;
    using System.Linq;

    /// <summary>
    /// Vertical cursor for the video playback position. A ValueChanging handler clamps moves into
    /// [MinTime, MaxTime].
    /// </summary>
    public class PlayMarker : VerticalCursor
    {
        private long _originFrameCounter;
        private double _framesPerSeconds;
        private double _eventFPS;
        private double _videoFrequency;

        private double _minTime;
        private double _maxTime;

        private IMovieSlave _vlcMediaControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlayMarker"/> class.
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="scale"></param>
        /// <param name="color"></param>
        /// <param name="name"></param>
        /// <param name="commandStack"></param>
        /// <param name="plot"></param>
        public PlayMarker(ValueHolder<double> pos, CartesianAxisScaling scale, Color color, string name, CommandStack commandStack, TransASPlotBase plot)
            : base(pos, scale, color, name, commandStack, plot)
        {
            ShapeType = DashStyle.Dash;
            ZOrder = 101;
            SetEventHandlers();
        }

        public IMovieSlave VlcControl
        {
            get { return _vlcMediaControl; }
            set { _vlcMediaControl = value; }
        }

        /// <summary>
        /// Gets or sets the origin frame counter.
        /// </summary>
        /// <value>
        /// The origin frame counter.
        /// </value>
        public long OriginFrameCounter
        {
            get { return _originFrameCounter; }
            set { _originFrameCounter = value; }
        }

        /// <summary>
        /// Gets or sets the frames per seconds.
        /// </summary>
        /// <value>
        /// The frames per seconds.
        /// </value>
        public double FramesPerSecond
        {
            get { return _framesPerSeconds; }
            set { _framesPerSeconds = value; }
        }
        
        public double EventFPS
        {
            get { return _eventFPS; }
            set { _eventFPS = value; }
        }

        /// <summary>
        /// Gets or sets the video frequency.
        /// </summary>
        /// <value>
        /// The video frequency.
        /// </value>
        public double VideoFrequency
        {
            get { return _videoFrequency; }
            set { _videoFrequency = value; }
        }

        /// <summary>
        /// Gets or sets the min time.
        /// </summary>
        /// <value>
        /// The min time.
        /// </value>
        public double MinTime
        {
            get
            {
                return _minTime;
            }
            set
            {
                // If the bound is unchanged, Position is not rechecked.
                if(_minTime == value)
                {
                    return;
                }

                _minTime = value;

                // Only the lower bound is pushed here. MinTime above MaxTime is not rejected.
                if(Position < _minTime)
                {
                    Position = _minTime;  
                }
            }
        }

        /// <summary>
        /// Gets or sets the max time.
        /// </summary>
        /// <value>
        /// The max time.
        /// </value>
        public double MaxTime
        {
            get { return _maxTime; }
            set
            {
                if(_maxTime == value)
                {
                    return;
                }

                _maxTime = value;

                // Pulls the cursor back when the new upper bound falls below it.
                if (Position > _maxTime)
                {
                    Position = _maxTime;
                }
            }
        }

        /// <summary>
        /// Positions the changing event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CursorEventArgs"/> instance containing the event data.</param>
        private void Position_ChangingEvent(object sender, CursorEventArgs e)
        {
            // The two bounds are applied in this order. If MinTime exceeds MaxTime, MaxTime wins:
            // Min 5, Max 3, value 1 gives 5 and then 3.
            if(e.Value < MinTime)
            {
                e.Value = MinTime;
            }

            if(e.Value > MaxTime)
            {
                e.Value = MaxTime;
            }
        }
        
        /// <summary>
        /// Updates the play marker boundary.
        /// </summary>
        public void UpdatePlayMarkerBoundary()
        {

                // Without a movie slave the bounds stay as they are.
                if(VlcControl != null)
                    {
                    if (VlcControl.EnableCursorBoundary)
                    {
                        // Min and Max keep the bounds ordered even when CrsB lies left of CrsA:
                        // CrsA 4, CrsB 2 gives [2, 4].
                        MinTime = Math.Min(this.Plot.CrsA, this.Plot.CrsB);
                        MaxTime = Math.Max(this.Plot.CrsA, this.Plot.CrsB);
                    }
                    else
                    {
                        // This branch requires the plot to be a TransASPlot with a VideoMarker.
                        var transAsPlot = this.Plot as TransASPlot;
                        MinTime = transAsPlot.VideoMarker.XPos1.Value;
                        MaxTime = transAsPlot.VideoMarker.XPos2.Value;
                    }
                }
        }
    
        /// <summary>
        /// Sets the event handlers.
        /// </summary>
        public void SetEventHandlers()
        {

            this.RightClicked += delegate(object sender, CursorEventArgs e)
            {
                Plot.RaiseCursorRightClicked(e);
            };
            this.ValueChanging += new EventHandler<CursorEventArgs>(Position_ChangingEvent);
            this.ValueChanged += new EventHandler<CursorEventArgs>(Position_ChangedEvent);
        }

        /// <summary>
        /// A move of the marker (not one made by SetPlayMarkerPosition, which turns the cursor
        /// events off) seeks the movie slave to the event time at the marker.
        /// </summary>
        private void Position_ChangedEvent(object sender, CursorEventArgs e)
        {
            var transAsPlot = this.Plot as TransASPlot;
            if (VlcControl != null && transAsPlot != null)
                VlcControl.SetEventTimePlayedDelayed(e.Value - transAsPlot.VideoMarker.XPos1.Value);
        }

        protected override void Dispose(bool disposing)
        {
            this.RightClicked -= delegate(object sender, CursorEventArgs e)
            {
                Plot.RaiseCursorRightClicked(e);
            };
            this.ValueChanging -= new EventHandler<CursorEventArgs>(Position_ChangingEvent);
            this.ValueChanged -= new EventHandler<CursorEventArgs>(Position_ChangedEvent);

            base.Dispose(disposing);
        }

        public void SetPlayMarkerStartPos()
        {
               Position = MinTime;
        }

        /// <summary>
        /// Sets the play marker position.
        /// </summary>
        /// <param name="eventSeconds"></param>
        public void SetPlayMarkerPosition(double eventSeconds)
        {
            var transAsPlot = this.Plot as TransASPlot;
            // Event seconds count from the video marker's first X position. XPos1 2.0 plus 1.5 s
            // puts the marker at 3.5.
            var playMarkerPos = transAsPlot.VideoMarker.XPos1.Value + eventSeconds;
            // When the marker is locked on screen, the marker keeps its pixel place and the X
            // domain shifts by the same delta instead. Viewport [0, 10], marker 3, target 3.5
            // gives domain [0.5, 10.5].
            if (IsLockedOnScreen)
            {
                var vpLeft = Plot.xScaling.FromScreen(Plot.xScaling.ScreenRange.First);
                var vpRight = Plot.xScaling.FromScreen(Plot.xScaling.ScreenRange.Last);

                var delta = playMarkerPos - Position;

                Plot.xScaling.SetDomain(vpLeft + delta, vpRight + delta);
            }
            else
            {
                // Cursor events are turned off only for this programmatic move and switched back
                // on after the redraw request.
                CursorEventEnabled = false;
                SetPositionWithoutLock(playMarkerPos);
                NeedsRedraw();
                CursorEventEnabled = true;
            }
        }
    }
}
