/*
 * Network configuration for a device, defaulting to DHCP mode with the static address fields left
 * empty.
 */
namespace Solrilor.Devices
{
    public class NetworkSettings
    {
        public string Mode { get; set; } = "DHCP";
        public string IpAddress { get; set; } = "";
        public string Subnet { get; set; } = "";
        public string Gateway { get; set; } = "";
        public string Dns { get; set; } = "";
    }
}
