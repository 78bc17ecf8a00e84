namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Recording state of a board in the device status. Armed: started, waiting for the trigger
    /// (025 says WaitingOnTrigger, 062 Recording); Active: triggered, recording.
    /// </summary>
    public enum RecordingState
    {
        Idle = 0,
        Armed = 1,
        Active = 2,
        Stopped = 3,
        Aborted = 4,

        WaitingOnTrigger = Armed,
        Recording = Armed,
    }
}
