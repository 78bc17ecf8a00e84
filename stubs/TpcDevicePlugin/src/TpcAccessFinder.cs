// Stands in for the finder of a device plug-in of the generic device layer (002), beside
// TpcAccessCommunicator: it searches as the recorder API does, with 032's UDP search (answered by
// the recorders, here bin/tpcaccess-responder) over the addresses of TpcFinder.xml (SearchAddress,
// e.g. 127.0.0.1, in the settings folder of the host). A connection: Identifier "TpcAccess",
// DeviceId the recorder's URL "127.0.0.1:<port>".
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Solrilor.Devices.Finder;
using Solrilor.NetworkTpcFinder;

namespace Solrilor.Stubs.TpcDevicePlugin
{
    public class TpcAccessFinder : IDeviceFinder
    {
        private readonly List<ConnectionInfo> _connections = new List<ConnectionInfo>();

        public ReadOnlyCollection<ConnectionInfo> Connections => new ReadOnlyCollection<ConnectionInfo>(_connections);

        public Task<SearchResults> Search()
        {
            return Task.Run(() =>
            {
                Setting.LoadSetting();
                _connections.Clear();
                foreach (DeviceInformation device in NetworkHelper.SearchAllDevices(NetworkHelper.ClientPort, NetworkHelper.ServerPorts))
                    _connections.Add(new ConnectionInfo("TpcAccess", device.DeviceAddress));
                return new SearchResults(_connections);
            });
        }

        /// <summary>
        /// The recorder's boards and inputs, read by connecting it for a moment.
        /// </summary>
        public DeviceInfo GetDeviceInfo(ConnectionInfo info)
        {
            var communicator = new TpcAccessCommunicator(info);
            if (!communicator.Connect())
                return new DeviceInfo(info.DeviceId, null, new List<BoardInfo>());
            communicator.Disconnect();
            return communicator.Info;
        }
    }
}
