namespace Solrilor.TransPC.Devices.Api2.Internal
{
    /// <summary>
    /// A device of a system as the connector lists it: its device index (system id plus position)
    /// and the URL it was added with.
    /// </summary>
    public class DeviceEntry
    {
        public DeviceEntry(int deviceId, string url)
        {
            DeviceId = deviceId;
            Url = url;
        }

        public int DeviceId { get; private set; }

        public string Url { get; private set; }
    }
}
