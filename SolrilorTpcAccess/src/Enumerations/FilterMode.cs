namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Input filter (parameter FilterMode), None to ImpulseResponse. 012 InputAmplifierControl and
    /// InputNode spell the same four filters differently.
    /// </summary>
    public enum FilterMode
    {
        None = 0,
        /// <summary>RC low pass, first order.</summary>
        E50T12 = 1,
        /// <summary>RC low pass, second order.</summary>
        E1000T2 = 2,
        /// <summary>Filter with adjustable frequency (FilterFreq).</summary>
        ImpulseResponse = 3,

        OFF = None,
        FILTER_MODE_OFF = None,
        FILTER_MODE_RC_I = E50T12,
        FILTER_MODE_RC_II = E1000T2,
        E10000T1 = ImpulseResponse,
        FILTER_MODE_HIGH_PASS = ImpulseResponse,
    }
}
