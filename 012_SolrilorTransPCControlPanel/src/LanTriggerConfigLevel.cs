namespace Solrilor.TransPC.ControlPanel
{
    /// <summary>
    /// Values of the board parameter P_LanTriggerConfig: whether the recorder sends (Source) and/or
    /// receives (Sync) LAN trigger messages.
    /// </summary>
    public enum LanTriggerConfigLevel
    {
        None = 0,
        Source = 1,
        Sync = 2,
        Both = 3
    }
}
