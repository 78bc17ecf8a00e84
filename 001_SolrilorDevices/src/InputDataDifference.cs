/*
 * Immutable board index, input index and start block, set once in the constructor.
 */
namespace Solrilor.Devices
{
    public class InputDataDifference
    {
        public InputDataDifference(int boardIndex, int inputIndex, int startBlock)
        {
            this.BoardIndex = boardIndex;
            this.InputIndex = inputIndex;
            this.StartBlock = startBlock;
        }

        public int BoardIndex { get; }

        public int InputIndex { get; }

        public int StartBlock { get; }
    }
}
