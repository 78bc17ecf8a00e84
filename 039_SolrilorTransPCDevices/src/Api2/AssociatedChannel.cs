/*
 * A read-only pair of a board address character and an input number, fixed when the object is
 * constructed.
 */
namespace Solrilor.TransPC.Devices.Api2
{
    public class AssociatedChannel
    {
        private char boardAddress;
        private int inputNumber;

        public AssociatedChannel(char boardAddress, int inputNumber)
        {
            this.boardAddress = boardAddress;
            this.inputNumber = inputNumber;
        }
        public char BoardAddress
        {
            get
            {
                return boardAddress;
            }
        }
        public int InputNumber
        {
            get
            {
                return inputNumber;
            }
        }
    }
}
