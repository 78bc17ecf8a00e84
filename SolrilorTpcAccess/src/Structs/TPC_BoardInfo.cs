using System.Runtime.InteropServices;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TpcAccess.Structs
{
    /// <summary>
    /// Board description of TPC_GetBoardInfo. Versions are packed as decimal digit pairs (10203 is
    /// 1.2.3); maxMemory is in samples for the whole board, maxSpeed in Hz.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPC_BoardInfo
    {
        public int boardClass;
        public int hardwareVersion;
        public int serialNr;
        public int driverVersion;
        public int firmwareVersion;
        public int numberOfInputs;
        public int maxMemory;
        public double maxSpeed;
        public OperationModeOptions operationModeOptions;
        public AveragingOptions averageOptions;
        public TriggerExtensionOptions triggerOptions;
        public TPC_DateTime lastFactoryCalibration;
        public TPC_DateTime lastUserCalibration;
    }
}
