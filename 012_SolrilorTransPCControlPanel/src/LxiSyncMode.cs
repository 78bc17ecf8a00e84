namespace Solrilor.TransPC.ControlPanel
{
    /// <summary>
    /// Values of the LXI sync parameter (HwLxiModeEnable) that the status symbols of device and
    /// board rows show.
    /// </summary>
    public enum LxiSyncMode
    {
        Sending = 1,
        Receiving = 2,
        ReceiveSend = 3
    }
}
