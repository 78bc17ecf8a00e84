namespace Solrilor.Plots
{
    //Schnittstelle für Anwendungen die das Movieslave verwenden
    public interface IMovieSlave
    {
        // Dauer des Videos
        double VideoDuration { get; }

        //Dauer des Vorganges
        double EventDuration { get; }

        /// <summary>
        /// Number of video frames; together with VideoFps this is linked to VideoDuration.
        /// </summary>
        int Frames { get; }

        //FPS = Frames per Second des Videos
        double VideoFps { get; }

        //FPS = Frames per Second des Vorganges
        double EventFps { get; }

        //Bezug Video und Vorgang
        // linear interpoliert

        double EventTimePlayed { get; set; }

        /// <summary>
        /// When set, playback stays inside the range given by the cursors.
        /// </summary>
        bool EnableCursorBoundary { get; set; }

        //Kann bei Ressourcenaufwändigen Vorgängen optional verwendet werden, wenn der Slave-Client zu lange mit setzen des Zeitpunktes benötigt
        void SetEventTimePlayedDelayed(double eventTime);
    }
}
