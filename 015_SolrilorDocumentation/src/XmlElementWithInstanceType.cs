using System;
using System.Xml.Serialization;

namespace Solrilor.Documentation
{
    /// <summary>
    /// XmlElement attribute class for extending the possible elements/types that an XmlSerializer can serialize.
    /// </summary>
    public class XmlElementWithInstanceType: XmlElementAttribute
    {
        /// <summary>
        /// elementName and type go to XmlElementAttribute, so the serializer maps that element name
        /// to that type. The third argument only names the function that builds the element's
        /// editor panel.
        /// </summary>
        public XmlElementWithInstanceType(string elementName, Type type, string designPanelCreatorFunctionName) 
            : base(elementName, type)
        {
            DesignPanelCreatorFunctionName = designPanelCreatorFunctionName;
        }

        /// <summary>
        /// Read-only and set only by the constructor, so it stays fixed for each attribute use.
        /// </summary>
        public string DesignPanelCreatorFunctionName { get; }
    }
}
