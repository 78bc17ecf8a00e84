using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.TpcAccess.Structs;
using Solrilor.TransPC.Devices.Connectors;

namespace Solrilor.TransPC.Devices.Api2.Internal
{
    /// <summary>
    /// The hardware of one device: the TpcAccess device info and the descriptions of its installed
    /// boards and their inputs. Two descriptions are equal (==) when all of it agrees, so a device
    /// rebuilds its boards only when the hardware really changed.
    /// </summary>
    public class DeviceHardwareDescription
    {
        private readonly SortedDictionary<int, BoardHardwareDescription> _boards = new SortedDictionary<int, BoardHardwareDescription>();
        private readonly Dictionary<int, SortedDictionary<int, InputHardwareDescription>> _inputs = new Dictionary<int, SortedDictionary<int, InputHardwareDescription>>();

        public DeviceHardwareDescription(TPC_DeviceInfo info)
        {
            DeviceName = info.deviceName;
            DeviceId = (long)info.deviceId;
            ServerSoftwareVersion = ServiceConnector.ConvertVersion(info.serverSoftwareVersion);
            SimulatedHardware = info.simulatedHardware;
            DeviceDescription = info.deviceDescription;
            DeviceMACAddress = info.deviceMACAddress;
            UseLocalTime = info.useLocalTime;
            AutoStartMeasurement = info.autoStartMeasurement;
            AutoStartAutoSequence = info.autoStartAutoSequence;
            ServerPort1 = info.serverPort1;
            ServerPort2 = info.serverPort2;
            TargetPort = info.targetPort;
            TwoinOneEnabled = info.twoinOneEnabled;
            TwoInOnepassword = info.twoInOnepassword;
            DataFileName = info.dataFileName;
            NumberOfBackupFiles = info.numberOfBackupFiles;
            HdFlushInterval = info.hdFlushInterval;
            WriteTroughCache = info.writeTroughCache;
            ModelType = info.modelType;
            SyncLinkMode = (SyncLinkMode)info.syncLinkDetected;
        }

        public string DeviceName { get; private set; }
        public long DeviceId { get; private set; }
        public Version ServerSoftwareVersion { get; private set; }
        public bool SimulatedHardware { get; private set; }
        public string DeviceDescription { get; private set; }
        public long DeviceMACAddress { get; private set; }
        public bool UseLocalTime { get; private set; }
        public bool AutoStartMeasurement { get; private set; }
        public bool AutoStartAutoSequence { get; private set; }
        public int ServerPort1 { get; private set; }
        public int ServerPort2 { get; private set; }
        public int TargetPort { get; private set; }
        public bool TwoinOneEnabled { get; private set; }
        public string TwoInOnepassword { get; private set; }
        public string DataFileName { get; private set; }
        public int NumberOfBackupFiles { get; private set; }
        public int HdFlushInterval { get; private set; }
        public bool WriteTroughCache { get; private set; }
        public int ModelType { get; private set; }
        public SyncLinkMode SyncLinkMode { get; private set; }

        /// <summary>
        /// The indices of the boards set with <see cref="SetBoardInfo"/>, in ascending order.
        /// </summary>
        public IEnumerable<int> InstalledBoards
        {
            get { return _boards.Keys; }
        }

        public void SetBoardInfo(int boardIndex, BoardHardwareDescription board)
        {
            _boards[boardIndex] = board;
        }

        public void SetInputInfo(int boardIndex, int inputIndex, InputHardwareDescription input)
        {
            if (!_inputs.ContainsKey(boardIndex))
                _inputs[boardIndex] = new SortedDictionary<int, InputHardwareDescription>();
            _inputs[boardIndex][inputIndex] = input;
        }

        public BoardHardwareDescription GetBoardInfo(int boardIndex)
        {
            return _boards[boardIndex];
        }

        public InputHardwareDescription GetInputInfo(int boardIndex, int inputIndex)
        {
            return _inputs[boardIndex][inputIndex];
        }

        public static bool operator ==(DeviceHardwareDescription a, DeviceHardwareDescription b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Equals(b);
        }

        public static bool operator !=(DeviceHardwareDescription a, DeviceHardwareDescription b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var o = obj as DeviceHardwareDescription;
            if (ReferenceEquals(o, null))
                return false;
            if (DeviceName != o.DeviceName || DeviceId != o.DeviceId || !Equals(ServerSoftwareVersion, o.ServerSoftwareVersion)
                || SimulatedHardware != o.SimulatedHardware || DeviceDescription != o.DeviceDescription || DeviceMACAddress != o.DeviceMACAddress
                || UseLocalTime != o.UseLocalTime || AutoStartMeasurement != o.AutoStartMeasurement || AutoStartAutoSequence != o.AutoStartAutoSequence
                || ServerPort1 != o.ServerPort1 || ServerPort2 != o.ServerPort2 || TargetPort != o.TargetPort || TwoinOneEnabled != o.TwoinOneEnabled
                || TwoInOnepassword != o.TwoInOnepassword || DataFileName != o.DataFileName || NumberOfBackupFiles != o.NumberOfBackupFiles
                || HdFlushInterval != o.HdFlushInterval || WriteTroughCache != o.WriteTroughCache || ModelType != o.ModelType
                || SyncLinkMode != o.SyncLinkMode)
                return false;
            if (!_boards.Keys.SequenceEqual(o._boards.Keys) || _boards.Any(b => !b.Value.Equals(o._boards[b.Key])))
                return false;
            foreach (var board in _inputs)
            {
                SortedDictionary<int, InputHardwareDescription> other;
                if (!o._inputs.TryGetValue(board.Key, out other) || !board.Value.Keys.SequenceEqual(other.Keys)
                    || board.Value.Any(i => !i.Value.Equals(other[i.Key])))
                    return false;
            }
            return _inputs.Count == o._inputs.Count;
        }

        public override int GetHashCode()
        {
            return DeviceId.GetHashCode() * 31 + _boards.Count;
        }
    }
}
