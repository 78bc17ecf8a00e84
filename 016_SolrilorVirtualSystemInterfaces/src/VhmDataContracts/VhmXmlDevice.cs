/*
 * XML form of a device, written as type VirtualDevice: a name and its list of boards. The list
 * starts empty rather than null, and the setter replaces it whole.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [XmlType("VirtualDevice")]
    public class VhmXmlDevice
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private List<VhmXmlBoard> _boards = new List<VhmXmlBoard>();
        public List<VhmXmlBoard> Boards
        {
            get { return _boards; }
            set { _boards = value; }
        }

        public VhmXmlDevice()
        {
        }

        public VhmXmlDevice(string name)
        {
            Name = name;
        }
    }
}
