namespace Solrilor.SignalProcessing.SignalMath
{

    /// <summary>
    /// The FilterType
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// Tiefpass.
        /// </summary>
        LowPass = 0,
        /// <summary>
        /// Hochpass.
        /// </summary>
        HighPass = 1,
        /// <summary>
        /// Bandpass.
        /// </summary>
        BandPass = 2,
        /// <summary>
        /// Bandsperre.
        /// </summary>
        BandStop = 3
    }

    /// <summary>
    /// The Characteristic
    /// </summary>
    public enum FilterCharacteristic
    {
        /// <summary>
        /// Bessel.
        /// </summary>
        Bessel = 0,
        /// <summary>
        /// Butterworth.
        /// </summary>
        Butter = 1,
        /// <summary>
        /// Chebychev.
        /// </summary>
        Cheby = 2,
    }
}
