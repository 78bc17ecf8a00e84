using Solrilor.Utils.Collections;

namespace Solrilor.Devices.Finder
{
    /// <summary>
    /// A connection found by a finder; Identifier selects the communicator that opens it, and
    /// equality comes from the dictionary entries so a removed Url finds its device.
    /// </summary>
    public class ConnectionInfo : EquatableDictionary<ConnectionInfo>
    {
        public ConnectionInfo()
        { }

        public ConnectionInfo(string identifier, string deviceId)
        {
            Add("Identifier", identifier);
            Add("DeviceId", deviceId);
        }

        public string Identifier { get => TryGetValue<string>("Identifier"); }

        public string DeviceId { get => TryGetValue<string>("DeviceId"); }
    }
}
