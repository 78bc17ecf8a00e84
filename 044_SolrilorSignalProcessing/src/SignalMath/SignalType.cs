namespace Solrilor.SignalProcessing.SignalMath
{
    /// <summary>
    /// Shape of a periodic signal.
    /// </summary>
    public enum SignalType
    {
        Sine,
        Square,
        Triangle,
        Sawtooth
    }
}
