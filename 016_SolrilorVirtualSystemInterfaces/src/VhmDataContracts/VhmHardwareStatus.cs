using System.ServiceModel;
using System.Xml.Serialization;
using Solrilor.Utils.Collections;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    /// <summary>
    /// Hardware link status; an unset value is 0, which reads as NoConnection.
    /// </summary>
    public enum VhmHardwareStatus
    {
        NoConnection = 0,
        OK = 1
    }
}
