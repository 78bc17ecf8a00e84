using System.Runtime.InteropServices;

namespace Solrilor.TpcAccess.Structs
{
    /// <summary>
    /// Device description of TPC_GetDeviceInfo (288 bytes). installedBoards has bit b set for each
    /// installed board b.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct TPC_DeviceInfo
    {
        public ulong deviceId;
        public int serverSoftwareVersion;
        [MarshalAs(UnmanagedType.Bool)]
        public bool simulatedHardware;
        public int installedBoards;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        public string deviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string deviceDescription;
        public long deviceMACAddress;
        [MarshalAs(UnmanagedType.Bool)]
        public bool useLocalTime;
        [MarshalAs(UnmanagedType.Bool)]
        public bool autoStartMeasurement;
        [MarshalAs(UnmanagedType.Bool)]
        public bool autoStartAutoSequence;
        public int serverPort1;
        public int serverPort2;
        public int targetPort;
        [MarshalAs(UnmanagedType.Bool)]
        public bool twoinOneEnabled;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string twoInOnepassword;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string dataFileName;
        public int numberOfBackupFiles;
        public int hdFlushInterval;
        [MarshalAs(UnmanagedType.Bool)]
        public bool writeTroughCache;
        public int modelType;
        public int syncLinkDetected;
    }
}
