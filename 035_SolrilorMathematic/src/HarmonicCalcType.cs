/*
 * Five ways a harmonic result can be expressed, each with a fixed integer value.
 */
namespace Solrilor.Mathematic
{
    public enum HarmonicCalcType
    {
        Percent = 0,
        Peak = 1,
        Rms = 2,
        Decibel = 3,
        Phase = 4
    }
}
