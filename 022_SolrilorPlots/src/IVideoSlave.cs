namespace Solrilor.Plots
{
    /// <summary>
    /// Lets a video player follow the plot cursor by converting between event time and video time.
    /// </summary>
    public interface IVideoSlave
    {

        /// <summary>
        /// Gets duration of video in seconds.
        /// </summary>
        double VideoDuration { get; }

        /// <summary>
        /// Gets event duration in seconds.
        /// </summary>
        double EventDuration { get; }

        /// <summary>
        /// Gets number of frames of video.
        /// </summary>
        int Frames { get; }

        /// <summary>
        /// Gets frames per second of video.
        /// </summary>
        double VideoFps { get; }

        /// <summary>
        /// Gets frames per second of event time.
        /// </summary>
        double EventFps { get; }

        /// <summary>
        /// Gets or sets event time displayed in seconds.
        /// </summary>
        double EventTimePlayed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether boundary of 
        /// cursor is to be visible.
        /// </summary>
        bool EnableCursorBoundary { get; set; }

        /// <summary>
        /// Sets time played for display using the 
        /// TpcDelay to sync with Waveform redraw
        /// </summary>
        void SetEventTimePlayedDelayed(double eventTime);

    }
}
