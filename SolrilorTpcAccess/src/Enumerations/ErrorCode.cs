namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Result codes of the TpcAccess API functions and the device error held in the device status.
    /// Zero is success; NoError, None, OK and SE_Success are the other spellings callers use for it.
    /// </summary>
    public enum ErrorCode
    {
        NOERROR = 0,
        NoError = NOERROR,
        None = NOERROR,
        OK = NOERROR,
        SE_Success = NOERROR,
        /// <summary>
        /// The text or array did not fit into the caller's buffer and was cut to its size.
        /// </summary>
        TRUNCATED = 1,
        /// <summary>
        /// The call is not allowed now or with these arguments, e.g. a value outside the rules of
        /// the parameter or a settings change while recording.
        /// </summary>
        InvalidOperation = 2,
        /// <summary>
        /// The parameter does not exist on this board or input.
        /// </summary>
        UnsupportedParameter = 3,
        ILLEGAL_REQUEST_TYPE = 4,
        /// <summary>
        /// A deferred data request that was queued but never processed.
        /// </summary>
        DidNotRun = 5,
        FileNotFound = 6,
        /// <summary>
        /// The connection to the device is lost; the VHM connector reports it as SE_ErrorNoConnection.
        /// </summary>
        CommunicationsError = 7,
        SE_ErrorNoConnection = CommunicationsError,
        TimeOut = 8,
        InvalidTchFormat = 9,
        NoErrorInCalibration = 10,
        NoErrorInInitialization = 11,
        VersionConflict = 12,
        InitFailed = 13,
        Defective = 14,
        TemperatureError = 15,
        StartMeasurement = 16,
        RemoteDeviceNotAvailable = 17,
        ComHardwareError = 18,
        SE_SysErrorCompatibility = 19,
        /// <summary>
        /// The system id or device index is not known to the API (no system defined, or deleted).
        /// </summary>
        TpcNotInitialized = 20,
        Warning_AutoSequenceAlreadyActive = 21,
        DS_CannotGetRawDataBufferBecauseTransPCMeasurementChangedAfterCreation = 22,
    }
}
