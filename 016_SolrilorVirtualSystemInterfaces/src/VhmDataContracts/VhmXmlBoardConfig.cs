/*
 * XML form of a board configuration, written as type BoardConfig. It holds the board's links, a
 * hardware description, an input count and string parameters.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Solrilor.Utils.Collections;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [XmlType("BoardConfig")]
    public class VhmXmlBoardConfig
    {
        /// <summary>
        /// BoardLinks and Parameters start out empty rather than null, so a new config can be
        /// filled at once. Their setters replace the whole collection.
        /// </summary>
        private List<VhmXmlBoardLink> _boardLinks = new List<VhmXmlBoardLink>();
        public List<VhmXmlBoardLink> BoardLinks
        {
            get { return _boardLinks; }
            set { _boardLinks = value; }
        }

        private string _hardwareDescription;
        public string HardwareDescription
        {
            get { return _hardwareDescription; }
            set { _hardwareDescription = value; }
        }

        private int _nrOfInputs;
        public int NrOfInputs
        {
            get { return _nrOfInputs; }
            set { _nrOfInputs = value; }
        }

        /// <summary>
        /// Parameters maps string keys to string values.
        /// </summary>
        private SerializableDictionary<string, string> _parameters = new SerializableDictionary<string, string>();
        
        public SerializableDictionary<string, string> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }
    }
}
