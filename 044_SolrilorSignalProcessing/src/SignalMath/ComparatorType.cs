/*
 * Lists three comparator modes, Positive, Negative and Both, numbered zero to two.
 */
namespace Solrilor.SignalProcessing.SignalMath
{
    public enum ComparatorType
    {
        Positive = 0,
        Negative = 1,
        Both = 2
    }
}
