namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// State of the autosequence running on a device (device status). Running is a sequence
    /// recording; ST_WAIT_FOR_START a loaded one waiting; START a stopped one.
    /// </summary>
    public enum AutoseqStatus
    {
        IDLE = 0,
        Loaded = 1,
        LoadSet = 2,
        RecStart = 3,
        WaitEor = 4,
        Delay = 5,
        Cal = 6,
        Save = 7,
        Stopped = 8,

        Running = RecStart,
        ST_WAIT_FOR_START = Loaded,
        START = Stopped,
    }
}
