namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// The state of a device as <see cref="DeviceStatus.DeviceCurrentState"/> derives it from the
    /// native device error.
    /// </summary>
    public enum DeviceCurrentState
    {
        OK = 0,
        Ok = OK,
        Connected = OK,
        Calibrating = 1,
        Busy_CalibrationActive = Calibrating,
        Offline = 2,
        Error = 3,
        /// <summary>
        /// A calibration has ended with a result the device keeps.
        /// </summary>
        ValidCalibrationResult = 4,
    }
}
