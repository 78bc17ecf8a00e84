/*
 * Event arguments reporting one parameter change on a board and input: the parameter descriptor,
 * the value, and whether the change succeeded.
 */
using System;

namespace Solrilor.Devices
{
    public class ParameterEventArgs : EventArgs
    {
        public ParameterEventArgs(int boardIndex, int inputIndex, ParameterAccess parameter, string value, bool successfullyChanged)
        {
            BoardIndex = boardIndex;
            InputIndex = inputIndex;
            Parameter = parameter;
            Value = value;
            SuccessfullyChanged = successfullyChanged;
        }
        public int BoardIndex { get; }
        public int InputIndex { get; }
        public ParameterAccess Parameter { get; }
        public string Value { get; }
        public bool SuccessfullyChanged { get; }
    }
}
