/*
 * Root of the XML configuration, written as element VirtualSystemManager. It holds the device
 * list, which starts empty rather than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [XmlRoot(ElementName="VirtualSystemManager")]
    public class VhmXmlSystem
    {
        private List<VhmXmlDevice> _devices = new List<VhmXmlDevice>();
        public List<VhmXmlDevice> Devices
        {
            get { return _devices; }
            set { _devices = value; }
        }
    }
}
