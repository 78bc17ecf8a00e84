using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Solrilor.Utils
{
    /// <summary>
    /// Writer that ObjectHelper hands to XmlSerializer: an XmlWriter made with the given settings,
    /// which also keeps the extra types and overrides the serializer was made with.
    /// </summary>
    public class XmlWriterExt : XmlWriter
    {
        private readonly XmlWriter _writer;

        public XmlWriterExt(TextWriter output, XmlWriterSettings settings, Type[] extraTypes, XmlAttributeOverrides overrides)
        {
            _writer = Create(output, settings);
            ExtraTypes = extraTypes;
            Overrides = overrides;
        }

        public Type[] ExtraTypes { get; private set; }

        public XmlAttributeOverrides Overrides { get; private set; }

        public override WriteState WriteState => _writer.WriteState;
        public override void Flush() => _writer.Flush();
        public override string LookupPrefix(string ns) => _writer.LookupPrefix(ns);
        public override void WriteBase64(byte[] buffer, int index, int count) => _writer.WriteBase64(buffer, index, count);
        public override void WriteCData(string text) => _writer.WriteCData(text);
        public override void WriteCharEntity(char ch) => _writer.WriteCharEntity(ch);
        public override void WriteChars(char[] buffer, int index, int count) => _writer.WriteChars(buffer, index, count);
        public override void WriteComment(string text) => _writer.WriteComment(text);
        public override void WriteDocType(string name, string pubid, string sysid, string subset) => _writer.WriteDocType(name, pubid, sysid, subset);
        public override void WriteEndAttribute() => _writer.WriteEndAttribute();
        public override void WriteEndDocument() => _writer.WriteEndDocument();
        public override void WriteEndElement() => _writer.WriteEndElement();
        public override void WriteEntityRef(string name) => _writer.WriteEntityRef(name);
        public override void WriteFullEndElement() => _writer.WriteFullEndElement();
        public override void WriteProcessingInstruction(string name, string text) => _writer.WriteProcessingInstruction(name, text);
        public override void WriteRaw(char[] buffer, int index, int count) => _writer.WriteRaw(buffer, index, count);
        public override void WriteRaw(string data) => _writer.WriteRaw(data);
        public override void WriteStartAttribute(string prefix, string localName, string ns) => _writer.WriteStartAttribute(prefix, localName, ns);
        public override void WriteStartDocument() => _writer.WriteStartDocument();
        public override void WriteStartDocument(bool standalone) => _writer.WriteStartDocument(standalone);
        public override void WriteStartElement(string prefix, string localName, string ns) => _writer.WriteStartElement(prefix, localName, ns);
        public override void WriteString(string text) => _writer.WriteString(text);
        public override void WriteSurrogateCharEntity(char lowChar, char highChar) => _writer.WriteSurrogateCharEntity(lowChar, highChar);
        public override void WriteWhitespace(string ws) => _writer.WriteWhitespace(ws);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _writer.Dispose();
            base.Dispose(disposing);
        }
    }
}
