using System;

namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// Gets the general hardware informations about this board.
    /// </summary>
    public class BoardInfo
    {
        Solrilor.TransPC.Devices.Api2.Internal.BoardHardwareDescription hardwareDescription;
        
        /// <summary>
        /// The number of inputs on the board.
        /// </summary>
        public Int32 NumberOfInputs
        {
            get
            {
                return hardwareDescription.NumberOfInputs;
            }
        }

        /// <summary>
        /// The maximum possible block length per input that can be recorded with this board.
        /// </summary>
        public Int32 MaximumBlockLength
        {
            get
            {
                // Guards the division below; a board with no inputs reports 0.
                if (hardwareDescription.NumberOfInputs == 0)
                    return 0;
                else
                    return hardwareDescription.MaxMemory / hardwareDescription.NumberOfInputs;
            }
        }

        /// <summary>
        /// The maximum possible sample rate.
        /// </summary>
        public Int32 MaximumSampleRate
        {
            get
            {
                return hardwareDescription.MaxSpeed;
            }
        }

        public Boolean SupportsEcrExtensions
        {
            get
            {
                // Bit 0 of the operation mode options marks ECR support.
                return ((int)hardwareDescription.OperationModeOptions & 1) != 0;
            }
        }

        /// <summary>
        /// Returns True if the device supports 16 bit averaging.
        /// </summary>
        public bool Supports16BitAveraging
        {
            get
            {
                // Bit 0 of the average options marks 16-bit averaging support.
                return (((int)hardwareDescription.AverageOptions) & 1) != 0;
            }
        }

        /// <summary>
        /// Returns True if the device supports slew slew rate trigger.
        /// </summary>
        public bool SupportsSlewRateTrigger
        {
            get
            {
                // Bit 0 of the trigger options marks slew rate triggering.
                return ((int)hardwareDescription.TriggerOptions & 1) != 0;
            }
        }

        /// <summary>
        /// Returns True if the device supports power trigger.
        /// </summary>
        public bool SupportsPowerTrigger
        {
            get
            {
                // Bit 2, value 4, of the trigger options marks power triggering.
                return ((int)hardwareDescription.TriggerOptions & 4) != 0;
            }
        }

        /// <summary>
        /// Date of the last factory calibration. 
        /// </summary>
        public DateTime LastFactoryCalibration
        {
            get
            {
                return hardwareDescription.LastFactoryCalibration;
            }
        }

        /// <summary>
        /// Date of the last user calibration.
        /// </summary>
        public DateTime LastUserCalibration
        {
            get
            {
                return hardwareDescription.LastUserCalibration;
            }
        }

        /// <summary>
        /// Serial number of the device.
        /// </summary>
        public Int32 SerialNr
        {
            get
            {
                return hardwareDescription.SerialNr;
            }
        }

        /// <summary>
        /// Class of the board.
        /// </summary>
        public Int32 BoardClass
        {
            get
            {
                return hardwareDescription.BoardClass;
            }
        }

        /// <summary>
        /// Version of the installed hardware.
        /// </summary>
        public Version HardwareVersion
        {
            get
            {
                return hardwareDescription.HardwareVersion;
            }
        }

        /// <summary>
        /// Version of the installed driver.
        /// </summary>
        public Version DriverVersion
        {
            get
            {
                return hardwareDescription.DriverVersion;
            }
        }

        /// <summary>
        /// Version of the installed firmware.
        /// </summary>
        public Version FirmwareVersion
        {
            get
            {
                return hardwareDescription.FirmwareVersion;
            }
        }

		public override string ToString()
		{
			return String.Format("{0}({1} inputs, serialNr {2}, {3}W, {4}Hz)",
				GetType().Name, NumberOfInputs, SerialNr, MaximumBlockLength, MaximumSampleRate);
		}

        /// <summary>
        /// Wraps the description without copying it; every property reads it on access.
        /// </summary>
        internal BoardInfo(Solrilor.TransPC.Devices.Api2.Internal.BoardHardwareDescription hardwareDescription)
        {
            this.hardwareDescription = hardwareDescription;
        }
    }
}
