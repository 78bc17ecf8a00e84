/*
 * XML form of a board, written as element type VirtualBoard, with a name and a configuration.
 * XmlSerializer needs the public parameterless constructor; Config stays null until set.
 */
using System.Xml.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [XmlType("VirtualBoard")]
    public class VhmXmlBoard
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private VhmXmlBoardConfig _config;
        public VhmXmlBoardConfig Config
        {
            get { return _config; }
            set { _config = value; }
        }

        public VhmXmlBoard()
        {
        }

        public VhmXmlBoard(string name)
        {
            Name = name;
        }
    }
}
