namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Clock source of a board (parameter tbTimeBaseSource). 012 also says External as ExternalClock,
    /// Clock and ExternalChannel1.
    /// </summary>
    public enum TimeBaseSource
    {
        Internal = 0,
        External = 1,
        /// <summary>External clock divided by tbExternalClockDiv.</summary>
        ExternalDiv = 2,

        ExternalClock = External,
        Clock = External,
        ExternalChannel1 = External,
    }
}
