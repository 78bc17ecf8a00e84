/*
 * Data contract for a device's status snapshot: errors, the current measurement and its start,
 * board count, settings counter, per-cluster and operation-mode arrays, and the status of each
 * board.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmDeviceStatus
    {
        [DataMember]
        public bool RebuildDevice;
        [DataMember]
        public int DeviceError;
        [DataMember]
        public int MeasurementNumber;
        [DataMember]
        public VhmDateTime MeasurementStartTime;
        [DataMember]
        public bool StartInProgress;
        [DataMember]
        public int NrOfBoards;
        [DataMember]
        public int SettingsChangesCounter;
        [DataMember]
        public int[] ClusterNumbers;
        [DataMember]
        public VhmOperationModeBits[] OperationModes;
        [DataMember]
        public VhmAutoseqStatus AutoSequenceStatus;
        [DataMember]
        public VhmExternStartState ExternStartState;

        /// <summary>
        /// The initializer runs only for instances created with new, because DataContractSerializer
        /// does not run field initializers. A deserialized object's list comes from the message.
        /// </summary>
        [DataMember]
        public List<VhmBoardStatus> Boards = new List<VhmBoardStatus>();
    }
}
