/*
 * A name/value pair written as a Parameter element, holding one sequence argument as text.
 */
using System.Xml.Serialization;

namespace Solrilor.MeasurementFlowControl.UserInterface.Xml
{
    [XmlType("Parameter")]
    public class XmlParameter
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
