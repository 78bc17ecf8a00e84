/*
 * Turns a LayoutContainer into XML text and back through extension methods from Solrilor.Utils,
 * passing UTF-8 encoding when writing.
 */
using System.Text;
using Solrilor.Utils;

namespace Solrilor.Devices.Layout
{
    public static class LayoutXmlSerializer
    {
        public static string Serialize(LayoutContainer container)
        {
            return container.SerializeObject(Encoding.UTF8);
        }

        public static LayoutContainer Deserialize(string xml)
        {
            return xml.DeserializeObject<LayoutContainer>();
        }
    }
}
