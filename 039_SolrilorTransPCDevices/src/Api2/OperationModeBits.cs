using System;

namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// The operation mode of a board as the device status reports it: the basic mode in the low
    /// nibble (the values of <see cref="Solrilor.TpcAccess.Enumerations.TimeBaseMode"/>) and the
    /// dual and multi channel flags of the event recorder modes.
    /// </summary>
    [Flags]
    public enum OperationModeBits
    {
        BasicModeMask = 0x0F,
        Scope = 0x00,
        Block = 0x01,
        Continuous = 0x02,
        EventRecorder = 0x03,
        SingleBlock = 0x04,
        Dual = 0x40,
        MultiChannel = 0x80,
    }
}
