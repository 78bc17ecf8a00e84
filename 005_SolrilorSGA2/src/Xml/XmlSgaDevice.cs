/*
 * Serializes a device as SgaDevice with its COM port and module list, which start empty rather
 * than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solrilor.SGA2.Xml
{
    [XmlType("SgaDevice")]
    public class XmlSgaDevice
    {
        public XmlSgaDevice()
        {
            ComPort = "";
            Modules = new List<XmlSgaModule>();
        }

        public string ComPort { get; set; }

        public List<XmlSgaModule> Modules { get; set; }
    }
}
