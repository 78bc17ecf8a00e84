namespace Solrilor.AddIn.Host
{
    /// <summary>
    /// Enthält die DockLocations für die IHost.CreateDockableWindow Methode.
    /// </summary>
    public enum DockLocation
    {
        /// <summary>
        /// Das Dockablefenster wird links dockiert
        /// </summary>
        Left = 0,
        /// <summary>
        /// Das Dockablefenster wird rechts dockiert
        /// </summary>
        Right = 1,
        /// <summary>
        /// Das Dockablefenster wird oben dockiert
        /// </summary>
        Top = 2,
        /// <summary>
        /// Das Dockablefenster wird unten dockiert
        /// </summary>
        Bottom = 3,
        /// <summary>
        /// Das Dockablefenster schwebt über dem Anwendungsfenster
        /// </summary>
        Floating = 4
    }
}
