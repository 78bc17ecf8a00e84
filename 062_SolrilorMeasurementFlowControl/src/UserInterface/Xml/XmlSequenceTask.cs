/*
 * Saved settings of one task, written as a SequenceTask element, including its top-level
 * sequences. The constructor defaults (width 520 DIP, no interval, interval value 5, empty list)
 * apply to new tasks and to elements missing from loaded XML.
 */
using Solrilor.Utils.GDI;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solrilor.MeasurementFlowControl.UserInterface.Xml
{
    [XmlType("SequenceTask")]
    public class XmlSequenceTask
    {
        public XmlSequenceTask()
        {
            Sequences = new List<XmlSequence>();
            Width = (DIP)520;
            IntervalType = IntervalType.None;
            IntervalValue = 5;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public DIP Width { get; set; }

        public List<XmlSequence> Sequences { get; set; }

        public TaskRule Rule { get; set; }

        public IntervalType IntervalType { get; set; }

        public double IntervalValue { get; set; }

        public bool Enabled { get; set; }

        public bool RestartTaskOnError { get; set; }
    }
}
