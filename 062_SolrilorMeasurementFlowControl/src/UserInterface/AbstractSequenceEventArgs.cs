/*
 * Event data that carries the AbstractSequence an event refers to. The sequence is fixed in the
 * constructor.
 */
using System;
using Solrilor.Controls;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    public class AbstractSequenceEventArgs : EventArgs
    {
        private AbstractSequence _sequence;

        public AbstractSequenceEventArgs(AbstractSequence sequence)
        {
            Sequence = sequence;
        }


        public AbstractSequence Sequence
        {
            get { return _sequence; }
            private set { _sequence = value; }
        }
    }
}
