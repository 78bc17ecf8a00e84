namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// The form in which data of a recorded block is asked for.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Values in volts.
        /// </summary>
        Scaled = 0,
        /// <summary>
        /// Values in the physical unit of the input (volts through the input's physical factor and
        /// constant).
        /// </summary>
        PhysicalUnit = 1,
        ScaledPhysical = PhysicalUnit,
        /// <summary>
        /// ADC values as the device delivers them.
        /// </summary>
        Raw = 2,
        /// <summary>
        /// ADC values to be scaled with the bin to physical factor and constant.
        /// </summary>
        YRaw = 3,
        Double = 4,
        SingleArray = 5,
        Waveform = 6,
        Measurement = 7,
        Fft2 = 8,
    }
}
