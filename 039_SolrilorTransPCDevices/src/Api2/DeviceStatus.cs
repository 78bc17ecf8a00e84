namespace Solrilor.TransPC.Devices.Api2
{
    using Solrilor.TpcAccess.Enumerations;

    /// <summary>
    /// Status information of the device and its current state.
    /// </summary>
    public class DeviceStatus
    {
        private AutoseqStatus autoseqStatus;

        /// <summary>
        /// This is the single source for DeviceCurrentState, DeviceErrorCode and DeviceErrorString.
        /// They are derived on every read, so they can never disagree.
        /// </summary>
        private ErrorCode nativeDeviceErrorCode;

        private int settingsChangeCounter;

        private bool externalStartArmed;

        /// <summary>
        /// Gets the device current state such as online, offline, error or in calibration.
        /// </summary>
        public DeviceCurrentState DeviceCurrentState
        {
            get
            {
                // Several native codes collapse into the same state. Initialization and
                // temperature errors both map to Offline, and every code not listed maps to Error.
                switch (this.nativeDeviceErrorCode)
                {
                    case ErrorCode.NoError:
                        return DeviceCurrentState.OK;
                    case ErrorCode.NoErrorInCalibration:
                        return DeviceCurrentState.Calibrating;
                    case ErrorCode.NoErrorInInitialization:
                        return DeviceCurrentState.Offline;
                    case ErrorCode.VersionConflict:
                    case ErrorCode.InitFailed:
                    case ErrorCode.Defective:
                        return DeviceCurrentState.Error;
                    case ErrorCode.TemperatureError:
                        return DeviceCurrentState.Offline;
                    case ErrorCode.StartMeasurement:
                        return DeviceCurrentState.Error;
                }

                // Any native code added later lands here as Error, including
                // RemoteDeviceNotAvailable.
                return DeviceCurrentState.Error;
            }
        }

        /// <summary>
        /// Every DeviceErrorCode value produced by the DeviceErrorCode property has a case here, so
        /// DeviceErrorString never reaches the throw for codes mapped from the native value.
        /// </summary>
        private string DeviceErrorCodeToString(DeviceErrorCode errorCode)
        {
            switch (errorCode)
            {
                case DeviceErrorCode.None:
                    return ResApi2.NoError;
                case DeviceErrorCode.NoConnection:
                    return ResApi2.NoConnection;
                case DeviceErrorCode.ServerClientVersionConflict:
                    return ResApi2.ServerClientVersionConflict;
                case DeviceErrorCode.DeviceInitializationFailure:
                    return ResApi2.DeviceInitializationFailure;
                case DeviceErrorCode.HardwareFailure:
                    return ResApi2.HardwareFailure;
                case DeviceErrorCode.StartError:
                    return ResApi2.MeasurementStartError;
                case DeviceErrorCode.Other:
                    return ResApi2.UnknownError;
                default:
                    // Only an enum value outside the listed members reaches this throw.
                    throw new System.ArgumentOutOfRangeException("errorCode");
            }
        }

        /// <summary>
        /// Gets the device error string, if <see cref="DeviceErrorCode"/> is not none.
        /// </summary>
        public string DeviceErrorString
        {
            get
            {
                return this.DeviceErrorCodeToString(this.DeviceErrorCode);
            }
        }

        /// <summary>
        /// Gets the error code the device is currently in.
        /// </summary>
        public DeviceErrorCode DeviceErrorCode
        {
            get
            {
                switch (this.nativeDeviceErrorCode)
                {
                    case ErrorCode.NoError:
                        return DeviceErrorCode.None;
                    // Calibrating counts as error-free here, even though DeviceCurrentState
                    // reports Calibrating rather than OK.
                    case ErrorCode.NoErrorInCalibration:
                        return DeviceErrorCode.None;
                    case ErrorCode.NoErrorInInitialization:
                        return DeviceErrorCode.NoConnection;
                    case ErrorCode.VersionConflict:
                        return DeviceErrorCode.ServerClientVersionConflict;
                    case ErrorCode.InitFailed:
                        return DeviceErrorCode.DeviceInitializationFailure;
                    case ErrorCode.Defective:
                        return DeviceErrorCode.HardwareFailure;
                    // Temperature errors are reported as NoConnection, which matches the Offline
                    // state given above.
                    case ErrorCode.TemperatureError:
                        return DeviceErrorCode.NoConnection;
                    case ErrorCode.StartMeasurement:
                        return DeviceErrorCode.StartError;
                    // This code has no case in DeviceCurrentState, so it shows there as Error
                    // while it reads here as DeviceInitializationFailure.
                    case ErrorCode.RemoteDeviceNotAvailable:
                        return DeviceErrorCode.DeviceInitializationFailure;
                }

                // Unlisted native codes become Other, which DeviceErrorCodeToString turns into the
                // unknown-error text.
                return DeviceErrorCode.Other;
            }
        }

        /// <summary>
        /// Gets the native error code the device is currently in.
        /// </summary>
        public ErrorCode NativeDeviceErrorCode
        {
            get
            {
                return this.nativeDeviceErrorCode;
            }

            set
            {
                this.nativeDeviceErrorCode = value;
            }
        }

        /// <summary>
        /// Gets a counter which is incremented each time the device's settings were changed. This information can be used to determine if settings were changed remotely.
        /// </summary>
        public int SettingsChangeCounter
        {
            get
            {
                return this.settingsChangeCounter;
            }

            internal set
            {
                this.settingsChangeCounter = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an external start is currently armed.
        /// </summary>
        public bool ExternalStartArmed
        {
            get
            {
                return this.externalStartArmed;
            }

            set
            {
                this.externalStartArmed = value;
            }
        }

        /// <summary>
        /// Gets the AutoSequenceStatus of last auto sequence measurement.
        /// </summary>
        public AutoseqStatus AutoSequenceStatus
        {
            get
            {
                return this.autoseqStatus;
            }

            set
            {
                this.autoseqStatus = value;
            }
        }

        /// <summary>
        /// Gets or sets the temperature status of the device.
        /// </summary>
        public TemperatureStatus TemperatureStatus { get; set; }
    }
}
