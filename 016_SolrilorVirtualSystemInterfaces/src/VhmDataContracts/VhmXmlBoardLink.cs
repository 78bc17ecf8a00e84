/*
 * XML form of one board link, written as type BoardLink. It gives the linked board's identifier,
 * its hardware description and URL, and a start input with an input count. Every member is a plain
 * string or int property with no checks, so empty or out-of-range values are stored as given.
 */
using System.Xml.Serialization; 

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [XmlType("BoardLink")]
    public class VhmXmlBoardLink
    {
        private string _boardIdentifier;
        public string BoardIdentifier
        {
            get { return _boardIdentifier; }
            set { _boardIdentifier = value; }
        }

        private string _hardwareDescription;
        public string HardwareDescription
        {
            get { return _hardwareDescription; }
            set { _hardwareDescription = value; }
        }

        private string _url;
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        private int _startInput;
        public int StartInput
        {
            get { return _startInput; }
            set { _startInput = value; }
        }

        private int _nrOfInputs;
        public int NrOfInputs
        {
            get { return _nrOfInputs; }
            set { _nrOfInputs = value; }
        }
    }
}
