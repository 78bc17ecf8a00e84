namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Trigger state of a board in the device status. 025 names them NotFired (armed, waiting),
    /// Fired and Failed (not armed while the board waits).
    /// </summary>
    public enum TriggerState
    {
        NotArmed = 0,
        Armed = 1,
        TriggerOccurred = 2,

        Failed = NotArmed,
        NotFired = Armed,
        Fired = TriggerOccurred,
    }
}
