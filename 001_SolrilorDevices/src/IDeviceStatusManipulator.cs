/*
 * Lets a caller change a DeviceStatus that is passed to it.
 */
namespace Solrilor.Devices
{
    public interface IDeviceStatusManipulator
    {
        void ManipulateDeviceStatus(DeviceStatus status);
    }
}
