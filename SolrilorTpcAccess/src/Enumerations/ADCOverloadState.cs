using System;

namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Overload of an input's ADC, live and since the start of the measurement (input status).
    /// </summary>
    [Flags]
    public enum ADCOverloadState
    {
        None = 0,
        OverloadDetectedAboveLimit = 1,
        OverloadDetectedBelowLimit = 2,
    }
}
