/*
 * XML form of one sequence, written as a Sequence element: an id, its parameters, and two lists of
 * nested sequences. The lists start empty, so a new instance can be filled with Add, as XmlHelper
 * does, without assigning them first.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solrilor.MeasurementFlowControl.UserInterface.Xml
{
    [XmlType("Sequence")]
    public class XmlSequence
    {
        private string _id;

        public XmlSequence()
        {
        }

        public string Id
        {
            get
            {
                return _id;
            }

            set { _id = value; }
        }

        private List<XmlParameter> _parameters = new List<XmlParameter>();

        public List<XmlParameter> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }

        private List<XmlSequence> _sequences = new List<XmlSequence>();

        public List<XmlSequence> Sequences
        {
            get { return _sequences; }
            set { _sequences = value; }
        }

        private List<XmlSequence> _rootSequences = new List<XmlSequence>();

        public List<XmlSequence> RootSequences
        {
            get { return _rootSequences; }
            set { _rootSequences = value; }
        }

        public override string ToString()
        {
            // Only the id is shown; for example, an Id of "A" gives "Id: A".
            return string.Format("Id: {0}", Id);
        }
    }
}
