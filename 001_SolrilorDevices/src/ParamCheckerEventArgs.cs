/*
 * Event arguments that identify a device, a board index, an input index and a parameter id for a
 * parameter check.
 */
using System;

namespace Solrilor.Devices
{
    public class ParamCheckerEventArgs : EventArgs
    {
        public ParamCheckerEventArgs(Device device, int boardIndex, int inputIndex, string id)
        {
            Device = device;
            BoardIndex = boardIndex;
            InputIndex = inputIndex;
            Id = id;
        }
        public Device Device { get; }
        public int BoardIndex { get; }
        public int InputIndex { get; }
        public string Id { get; }
    }
}
