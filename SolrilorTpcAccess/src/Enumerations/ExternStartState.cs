namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Whether the external start input of a device is armed (device status).
    /// </summary>
    public enum ExternStartState
    {
        Disarmed = 0,
        Armed = 1,
    }
}
