/*
 * Callback for device status and lock changes. Both operations are one-way, so the sender does not
 * wait for the receiver to process the message.
 */
using System.ServiceModel;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;

namespace Solrilor.VirtualSystem.Interfaces
{
    public interface ISystemStatusChanged
    {
        [OperationContract(IsOneWay = true)]
        void SystemStatusChanged(int deviceIdx, VhmDeviceStatus status);
        [OperationContract(IsOneWay = true)]
        void LockChanged(VhmLockInfo lockInfo);
    }
}
