// Stand-in for BdFileAPI's InputInfo and BlockInfo (the TpcServer's BdFileAPI is not to be had):
// what the reader tells about one input and one of its blocks.
namespace BdFileAPI
{
    /// <summary>Conversion of one input's raw bins to volts: volts = (raw &amp; analog mask) * factor + constant.</summary>
    public class InputInfo
    {
        public int BoardIndex;
        public int InputIndex;
        public int AnalogMask;
        public int MarkerMask;
        public double Range;
        public double Offset;
        public double VoltToPhysicalFactor;
        public double VoltToPhysicalConstant;
        public double BinToVoltFactor;
        public double BinToVoltConstant;
    }

    /// <summary>Timing and length of one block.</summary>
    public struct BlockInfo
    {
        public long TriggerSample;
        public double TriggerTimeSeconds;
        public double SampleRateHertz;
        public long BlockLength;
    }
}
