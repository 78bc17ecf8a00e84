/*
 * Holds settings describing a video page and names the player states; no member checks or relates
 * the values.
 */
namespace Solrilor.VideoPlayer
{
  public class VideoPageDescription
  {
    public VideoPageDescription()
    {
    }

    public string WindowName { get; set; }
    public string MoviePath { get; set; }
    public double OriginMarkerPosition { get; set; }
    public float OriginVideoPos { get; set; }
    public double EventTimeOrigin { get; set; }
    public int MovieVolume { get; set; }
    public double FPSEvent { get; set; }
    public double MinEventTimeBoundary { get; set; }
    public double MaxEventTimeBoundary { get; set; }
    public bool EnableCursorBoundary { get; set; }
  }

  public enum VideoState
  {
    /// <summary>
    /// A VideoState field defaults to NotLoaded, since it is listed first.
    /// </summary>
    NotLoaded,
    Loaded,
    Paused,
    Playing,
    EOF
  }
}
