/*
 * Data contract for one parameter value addressed by device index, board address and input number.
 * It gives a short readable label.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmParameter
    {
        [DataMember]
        public int DeviceIndex;
        [DataMember]
        public int BoardAddress;
        [DataMember]
        public int InputNumber;
        [DataMember]
        public int Parameter;
        [DataMember]
        public double Value;

        public VhmParameter()
        {
        }

        public VhmParameter(int deviceAddr, int boardAddr, int inputAddr, int parameter, double value)
        {
            DeviceIndex = deviceAddr;
            BoardAddress = boardAddr;
            InputNumber = inputAddr;
            Parameter = parameter;
            Value = value;
        }

        public override string ToString()
        {
            // The board becomes a letter (0x41 is 'A') and the input is shown 1-based. For
            // example, device 0, board 2, input 3, parameter 5, value 1.5 gives "0C4 - Parameter:
            // 5 | Value: 1.5", with the value formatted for the current culture.
            return string.Format("{0}{1}{2} - Parameter: {3} | Value: {4}", DeviceIndex, (char)(BoardAddress + 0x41), InputNumber + 1, Parameter, Value);
        }
    }
}
