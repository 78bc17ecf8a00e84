namespace Solrilor.Utils.Network
{
    /// <summary>
    /// Step of the UdpBroadcastServer discovery exchange: Listen waits for "listen", Wait for
    /// "get", and Get answers with the settings.
    /// </summary>
    public enum ServerState
    {
        Listen,
        Wait,
        Get,
    }
}
