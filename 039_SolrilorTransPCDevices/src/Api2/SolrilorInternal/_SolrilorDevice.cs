/*
 * Forwards a calibration request for one device to its connector, passing the device's system
 * index and the enum's integer value (Auto 0, Fast 1, Full 2).
 */
namespace Solrilor.TransPC.Devices.Api2.SolrilorInternal
{
    public class _SolrilorDevice
    {
        private Device device;

        public _SolrilorDevice(Device device)
        {
            this.device = device;
        }

        public enum CalibrationType
        {
            Auto,
            Fast,
            Full,
        }

        public void SolrilorStartCalibration(CalibrationType command)
        {
            device.Connector.SolrilorStartCalibration(device.SystemDeviceIndex, (int)command);
        }
    }
}
