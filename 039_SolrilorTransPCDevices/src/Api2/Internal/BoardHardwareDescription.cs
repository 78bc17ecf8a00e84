using System;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.Devices.Api2.Internal
{
    /// <summary>
    /// The fixed hardware data of one board, converted from the TpcAccess board info.
    /// </summary>
    public class BoardHardwareDescription
    {
        public int BoardClass { get; set; }
        public Version HardwareVersion { get; set; }
        public int SerialNr { get; set; }
        public Version DriverVersion { get; set; }
        public Version FirmwareVersion { get; set; }
        public int NumberOfInputs { get; set; }
        public int MaxMemory { get; set; }
        public int MaxSpeed { get; set; }
        public OperationModeOptions OperationModeOptions { get; set; }
        public AveragingOptions AverageOptions { get; set; }
        public TriggerExtensionOptions TriggerOptions { get; set; }
        public DateTime LastFactoryCalibration { get; set; }
        public DateTime LastUserCalibration { get; set; }

        public override bool Equals(object obj)
        {
            var o = obj as BoardHardwareDescription;
            return o != null && BoardClass == o.BoardClass && Equals(HardwareVersion, o.HardwareVersion) && SerialNr == o.SerialNr
                && Equals(DriverVersion, o.DriverVersion) && Equals(FirmwareVersion, o.FirmwareVersion) && NumberOfInputs == o.NumberOfInputs
                && MaxMemory == o.MaxMemory && MaxSpeed == o.MaxSpeed && OperationModeOptions == o.OperationModeOptions
                && AverageOptions == o.AverageOptions && TriggerOptions == o.TriggerOptions
                && LastFactoryCalibration == o.LastFactoryCalibration && LastUserCalibration == o.LastUserCalibration;
        }

        public override int GetHashCode()
        {
            return SerialNr * 31 + NumberOfInputs;
        }
    }
}
