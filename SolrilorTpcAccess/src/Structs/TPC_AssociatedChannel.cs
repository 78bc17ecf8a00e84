using System.Runtime.InteropServices;

namespace Solrilor.TpcAccess.Structs
{
    /// <summary>
    /// A channel associated with an input (board index from 0, input number from 0).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPC_AssociatedChannel
    {
        public int BoardAddress;
        public int InputNumber;

        public TPC_AssociatedChannel(int boardAddress, int inputNumber)
        {
            BoardAddress = boardAddress;
            InputNumber = inputNumber;
        }
    }
}
