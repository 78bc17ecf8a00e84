/*
 * Measurement modes: NoMode is -1, and Scope, MultiBlock and Continuous are 0 to 2.
 */
namespace Solrilor.Devices
{
    public enum MeasurementMode
    {
        NoMode=-1,
        Scope = 0,
        MultiBlock,
        Continuous,
        EcrSingle = 0x03,
        EcrMulti = 0x83,
        EcrSingleDual = 0x43,
        EcrMultiDual = 0xc3
    }
}
