using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Solrilor.Utils
{
    /// <summary>
    /// Reader that ObjectHelper hands to XmlSerializer. It keeps the extra types and overrides the
    /// serializer was made with.
    /// </summary>
    public class XmlReaderExt : XmlTextReader
    {
        public XmlReaderExt(Stream stream, Type[] extraTypes, XmlAttributeOverrides overrides)
            : base(stream)
        {
            ExtraTypes = extraTypes;
            Overrides = overrides;
        }

        public XmlReaderExt(TextReader reader, Type[] extraTypes, XmlAttributeOverrides overrides)
            : base(reader)
        {
            ExtraTypes = extraTypes;
            Overrides = overrides;
        }

        public Type[] ExtraTypes { get; private set; }

        public XmlAttributeOverrides Overrides { get; private set; }
    }
}
