using System;

namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Inverted signals of an input (parameter InvertMask). 012 MarkerInvertControl names the marker
    /// bits inverted_1 and inverted_2.
    /// </summary>
    [Flags]
    public enum InvertMask
    {
        Analog = 0x1,
        Marker1 = 0x2,
        Marker2 = 0x4,

        inverted_1 = Marker1,
        inverted_2 = Marker2,
    }
}
