/*
 * Contract for finders: expose known connections, search asynchronously, and return the DeviceInfo
 * for one connection.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Solrilor.Devices.Finder
{
    public interface IDeviceFinder
    {
        ReadOnlyCollection<ConnectionInfo> Connections { get; }

        Task<SearchResults> Search();

        DeviceInfo GetDeviceInfo(ConnectionInfo info);
    }
}
