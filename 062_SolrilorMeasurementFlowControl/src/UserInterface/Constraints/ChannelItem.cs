/*
 * Wraps one device input for the checked list box, which displays ToString, so each entry shows
 * the input's own text while keeping the Input for grouping.
 */
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    public class ChannelItem
    {
        private Input _input;

        public ChannelItem(Input input)
        {
            Input = input;
        }

        public Input Input
        {
            get { return _input; }
            private set { _input = value; }
        }

        public override string ToString()
        {
            return Input.ToString();
        }
    }
}
