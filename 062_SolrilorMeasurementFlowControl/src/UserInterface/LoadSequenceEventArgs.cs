/*
 * Event data that carries the XmlSequenceTask to be loaded; the task is set once in the
 * constructor and is read-only afterwards.
 */
using System;
using Solrilor.MeasurementFlowControl.UserInterface.Xml;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    public class LoadSequenceEventArgs : EventArgs
    {
        private XmlSequenceTask _xmlTask;

        public LoadSequenceEventArgs(XmlSequenceTask task)
        {
            XmlTask = task;
        }

        public XmlSequenceTask XmlTask
        {
            get
            {
                return _xmlTask;
            }
            private set
            {
                _xmlTask = value;
            }
        }
    }
}
