using System.IO.Ports;
using GalsaVex;

namespace MCP2515
{
    /// <summary>
    /// This class provides a wrapper on a usb packet. It provides
    /// additional information about what is in the packet.
    /// </summary>
    public class IOPacket
    {
        /// <summary>
        /// The packet that is being sent to the device or was transferred from the
        /// device.
        /// </summary>
        public USBPacket usb_pkt;

        /// <summary>
        /// The time when the packet was transferred.
        /// </summary>
        public long trans_time;

        /// <summary>
        /// The direction of transfer for this packet. 
        /// </summary>
        public TransactionDir trans_dir;

        /// <summary>
        /// The layout type of the packet.
        /// </summary>
        public LayoutType layout_type;

        /// <summary>
        /// The result of the io transaction.
        /// </summary>
        public IOResult result_flag;

        /// <summary>
        /// The windows error code if any.
        /// </summary>
        public uint windows_error_code;

        public IOPacket()
        {
            // Uses a default that is computed once, when the class is first used, from
            // Global.firmware_type; changing the firmware type later does not change it.
            layout_type = IOPacket.def_layout_type;
        }

        public IOPacket(LayoutType t)
        {
            layout_type = t;
        }

        public void CopyFrom(IOPacket src)
        {
            // usb_pkt is assigned, not deep-copied, so if USBPacket is a reference type both
            // packets share the same data.
            this.usb_pkt = src.usb_pkt;
            this.trans_time = src.trans_time;
            this.trans_dir = src.trans_dir;
            this.layout_type = src.layout_type;
            this.result_flag = src.result_flag;
            this.windows_error_code = src.windows_error_code;
        }

        /// <summary>
        /// The default layout type depends on the firmware type.
        /// </summary>
        public static LayoutType def_layout_type = (Global.firmware_type == FirmwareType.PHASE_I) ? LayoutType.MCP2515_LAYOUT : LayoutType.PHASE2_LAYOUT;
    }
}
