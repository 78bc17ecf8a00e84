/*
 * XML form of an input's link, written as type LinkSettings: the name of the linked input and a
 * URL. The empty constructor leaves both null for XmlSerializer.
 */
using System.Xml.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [XmlType("LinkSettings")]
    public class VhmXmlLinkSettings
    {
        private string _linkedInput;
        public string LinkedInput
        {
            get { return _linkedInput; }
            set { _linkedInput = value; }
        }

        private string _url;
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public VhmXmlLinkSettings()
        {
        }

        public VhmXmlLinkSettings(string linkedInput, string url)
        {
            LinkedInput = linkedInput;
            Url = url;
        }
    }
}
