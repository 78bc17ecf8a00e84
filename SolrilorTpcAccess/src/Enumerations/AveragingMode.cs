namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Averaging of consecutive ADC samples (parameter AveragingMode), Off to Filter16Bit.
    /// </summary>
    public enum AveragingMode
    {
        Off = 0,
        Averaging14Bit = 1,
        Averaging16Bit = 2,
        Filter16Bit = 3,

        NoAveraging = Off,
        AVERAGING_MODE_OFF = Off,
        AVERAGING_MODE_14_BIT = Averaging14Bit,
        AVERAGING_MODE_16_BIT = Averaging16Bit,
    }
}
