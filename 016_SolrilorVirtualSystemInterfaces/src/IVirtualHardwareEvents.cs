using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;
using System.ServiceModel;

namespace Solrilor.VirtualSystem.Interfaces
{
    /// <summary>
    /// This is a proxy interface, through which VhmService will notify VhmList about
    /// the various events.  It will not be implemented anywhere else.  VhmList 
    /// will implement this interface to allow VhmService to notify it of  
    /// all events.
    /// </summary>
    public interface IVirtualHardwareEvents
    {
        /// <summary>
        /// Every callback here is one-way, so the service never waits on the client. Client
        /// exceptions never return to the service as faults.
        /// </summary>
        [OperationContract(IsOneWay=true)]
        void LockChangedEvent(VhmLockInfo lockInfo);

        /// <summary>
        /// The list events carry the affected items with an index and count, rather than a single
        /// property name.
        /// </summary>
        [OperationContract(IsOneWay=true)]
        void DevicesChangedEvent(EventChangeType changeType, VhmDevice[] devices, int index, int count);
        
        [OperationContract(IsOneWay=true)]
        void DevicePropertyChanged(string propertyName, VhmDevice device);
        
        [OperationContract(IsOneWay=true)]
        void BoardsChangedEvent(EventChangeType changeType, VhmBoard[] boards, int index, int count);
        
        [OperationContract(IsOneWay=true)]
        void BoardPropertyChanged(string propertyName, VhmBoard board);
        
        [OperationContract(IsOneWay = true)]
        void BoardLinkChanged(VhmBoard board);
        
        [OperationContract(IsOneWay = true)]
        void InputsChangedEvent(EventChangeType changeType, VhmInput[] inputs, int index, int count);
        
        [OperationContract(IsOneWay = true)]
        void InputPropertyChanged(string propertyName, VhmInput input);
        
        [OperationContract(IsOneWay = true)]
        void SettingsChanged(VhmSettings settings);
        
        /// <summary>
        /// This interface has no ServiceContract attribute. It is used as the CallbackContract of
        /// IVirtualHardwareManager.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ConfigurationLoaded();
    }
}
