/*
 * Event data that carries the VirtualParameterCounter whose total changed. VirtualParameterCounter
 * raises it, and VirtualParameterContext passes the same instance on to its own subscribers.
 */
using System;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class CounterEventArgs : EventArgs
    {
        #region Constructors
        public CounterEventArgs(VirtualParameterCounter counter)
        {
            Counter = counter;
        }
        #endregion

        #region Properties
        private VirtualParameterCounter _counter;

        public VirtualParameterCounter Counter
        {
            get { return _counter; }
            private set { _counter = value; }
        }
        #endregion
    }
}
