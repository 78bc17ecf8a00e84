/*
 * Gives a scan direction as a sign: Forward is plus one, Backward minus one.
 */
namespace Solrilor.SignalProcessing.SignalMath
{
    public enum ScanDirection
    {
        Forward = 1,
        Backward = -1
    }
}
