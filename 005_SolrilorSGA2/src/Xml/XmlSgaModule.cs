/*
 * Serializes a module as SgaModule holding its channel list, which starts empty, not null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solrilor.SGA2.Xml
{
    [XmlType("SgaModule")]
    public class XmlSgaModule
    {
        public XmlSgaModule()
        {
            Channels = new List<XmlSgaChannel>();
        }

        public List<XmlSgaChannel> Channels { get; set; }
    }
}
