/*
 * XML form of an input, written as type VirtualInput: a name and its link settings. LinkSettings
 * starts as an empty object rather than null, so its members can be set at once.
 */
using System.Xml.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [XmlType("VirtualInput")]
    public class VhmXmlInput
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private VhmXmlLinkSettings _linkSettings = new VhmXmlLinkSettings();
        public VhmXmlLinkSettings LinkSettings
        {
            get { return _linkSettings; }
            set { _linkSettings = value; }
        }

        public VhmXmlInput()
        {
        }

        public VhmXmlInput(string name)
        {
            Name = name;
        }
    }
}
