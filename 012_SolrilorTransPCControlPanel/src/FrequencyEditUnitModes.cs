namespace Solrilor.TransPC.ControlPanel
{
    /// <summary>
    /// Represents the two available options for the time base if
    /// the EditUnitMode is FrequencyEditUnit.
    /// </summary>
    public enum FrequencyEditUnitModes
    {
        FrequencyPeriod,
        FrequencyDivisor
    }
}
