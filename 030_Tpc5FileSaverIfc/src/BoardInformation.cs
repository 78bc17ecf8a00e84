using System;

namespace Tpc5FileSaverIfc {
    /// <summary>
    /// Serializable so instances can be passed between processes; every field below takes part in
    /// serialization, so renaming or retyping a field changes the stored form.
    /// </summary>
    [Serializable]
    public class BoardInformation {
        /// <summary>
        /// A public parameterless constructor lets serializers and callers create an empty instance
        /// and fill the properties later.
        /// </summary>
        public BoardInformation() { }

        /// <summary>
        /// Plain integer code for the board class; the summary lists the known values, which are
        /// not all consecutive.
        /// </summary>
        private int _BoardClass;
        /// <summary>
        /// From Ecrcmd_Constants.h: ECR7001=0, ECR7002=1, ECR7003=2, ECR7004=3, ECR7006=6, ECRT=7, ECR7302=9, ECR7612=12, ECR_LOGIC=13, ECR7004A=14, ECR7004B=15 ECR7004C=16, ECR7004D=17, ECR4USBA=18, ECR4USBB=19, ECR_FAN10=20.
        /// </summary>
        public int BoardClass { get => _BoardClass; set => _BoardClass = value; }

        /// <summary>
        /// Version strings are kept as free text, so they are compared as text, not as numbers.
        /// </summary>
        private string _HardwareVersion;
        /// <summary>
        /// Hardwareversion e.g. 2.2
        /// </summary>
        public string HardwareVersion { get => _HardwareVersion; set => _HardwareVersion = value; }

        /// <summary>
        /// Stored as an int, so any leading zeros or letter prefix of the printed serial number are
        /// not kept.
        /// </summary>
        private int _SerialNr;
        /// <summary>
        /// Serial number without C and leading zeros e.g. 17495
        /// </summary>
        public int SerialNr { get => _SerialNr; set => _SerialNr = value; }

        private string _DriverVersion;
        /// <summary>
        /// e.g. 6.28
        /// </summary>
        public string DriverVersion { get => _DriverVersion; set => _DriverVersion = value; }

        private string _FirmwareVersion;
        /// <summary>
        /// e.g. S 16
        /// </summary>
        public string FirmwareVersion { get => _FirmwareVersion; set => _FirmwareVersion = value; }

        /// <summary>
        /// The per-input limits below apply to each of these inputs.
        /// </summary>
        private int _NumberOfInputs;
        /// <summary>
        /// Number of Inputs on the Board.
        /// </summary>
        public int NumberOfInputs { get => _NumberOfInputs; set => _NumberOfInputs = value; }

        private int _MaxMemory;
        /// <summary>
        /// Maximum memory per input on the board. 
        /// </summary>
        public int MaxMemory { get => _MaxMemory; set => _MaxMemory = value; }

        private int _MaxSpeed;
        /// <summary>
        /// Maximum speed per input on the board.
        /// </summary>
        public int MaxSpeed { get => _MaxSpeed; set => _MaxSpeed = value; }

        /// <summary>
        /// The driver revision note explains why older drivers may report false here.
        /// </summary>
        private bool _SupportsEcrExtensions;
        /// <summary>
        /// True if the board supports FIFO, LogicOut, ExtTrigger, SlewRateTrigger or Dif. PI-Control. Driver Rev.>= 6.25.
        /// </summary>
        public bool SupportsEcrExtensions { get => _SupportsEcrExtensions; set => _SupportsEcrExtensions = value; }

        private bool _Supports16BitAveraging;
        /// <summary>
        /// True for boardtype 7001, 7002, 7003, 7004.
        /// </summary>
        public bool Supports16BitAveraging { get => _Supports16BitAveraging; set => _Supports16BitAveraging = value; }

        private bool _SupportsSlewRateTrigger;
        /// <summary>
        /// True for board type 7001.
        /// </summary>
        public bool SupportsSlewRateTrigger { get => _SupportsSlewRateTrigger; set => _SupportsSlewRateTrigger = value; }

        private bool _SupportsPowerTrigger;
        /// <summary>
        /// Only boards with more than one input canhave a power trigger. Later revision of the 7001 board  support a power trigger, the driver must be Rev. 6.2.3 or higher. True if it has a power trigger.
        /// </summary>
        public bool SupportsPowerTrigger { get => _SupportsPowerTrigger; set => _SupportsPowerTrigger = value; }

        /// <summary>
        /// Calibration dates are strings in the local format, so parsing them depends on the
        /// culture that wrote them.
        /// </summary>
        private string _LastFactoryCalibration;
        /// <summary>
        /// Last factory calibration in local format e.g. 5/13/2013
        /// </summary>
        public string LastFactoryCalibration { get => _LastFactoryCalibration; set => _LastFactoryCalibration = value; }

        private string _LastUserCalibration;
        /// <summary>
        /// Last user calibration in local format e.g. 12/20/2013
        /// </summary>
        public string LastUserCalibration { get => _LastUserCalibration; set => _LastUserCalibration = value; }
    }
}
