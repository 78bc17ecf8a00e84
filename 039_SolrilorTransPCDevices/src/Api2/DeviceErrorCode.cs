namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// The error a device is in, as <see cref="DeviceStatus.DeviceErrorCode"/> derives it from the
    /// native device error.
    /// </summary>
    public enum DeviceErrorCode
    {
        None = 0,
        NoError = None,
        NoConnection = 1,
        ServerClientVersionConflict = 2,
        DeviceInitializationFailure = 3,
        HardwareFailure = 4,
        StartError = 5,
        Other = 6,
    }
}
