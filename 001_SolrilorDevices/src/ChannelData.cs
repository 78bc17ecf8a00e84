/*
 * Pairs a board index and an input index with an array of doubles, and all three stay settable.
 */
namespace Solrilor.Devices
{
    public class ChannelData
    {
        public ChannelData(int boardIndex, int inputIndex, double[] data)
        {
            BoardIndex = boardIndex;
            InputIndex = inputIndex;
            Data = data;
        }

        public int BoardIndex { get; set; }
        public int InputIndex { get; set; }
        public double[] Data { get; set; }
    }
}
