/*
 * Lists six amplitude scaling modes, numbered zero to five, with None last.
 */
namespace Solrilor.SignalProcessing.Waveform
{
    public enum AmplitudeScaling
    {
        Peak = 0,
        RMS = 1,
        Power = 2,
        SqrRms = 3,
        Phase = 4,
        None = 5
    }
}
