/*
 * Keeps an in-memory XML image of an editor document: a container root holding a document node,
 * with text and format children, and an elements node for embedded media. Media inserted into
 * Medias get a back-reference to this container and a fresh id, and images are stored as base64
 * under elements at that moment. GetXml rewrites the text and format nodes from the current
 * document text, style runs and alignment runs before serializing the whole tree. GetUniqueId and
 * FindElement query the stored media by id.
 */
using Solrilor.TextEditor.Elements;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Utils;
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace Solrilor.TextEditor
{
    public class XmlDocumentContainer : IDocumentContainer
    {
        public XmlDocumentContainer(TextDocument document, CompressingTreeList<TextStyle> textStyleList, CompressingTreeList<LineAlignment> lineAlignmentList)
        {
            _document = document;
            _textStyleList = textStyleList;
            _lineAlignmentList = lineAlignmentList;

            // The handler is attached before any media can be added, so every inserted item gets
            // its id and XML entry.
            _medias.SuspendableListChanged += _medias_ListChanged;

            InitializeXmlDocument();
        }

        /// <summary>
        /// Element and attribute names shared by the tree building, GetUniqueId and FindElement;
        /// the XPath queries are assembled from them.
        /// </summary>
        string rootTag = "container";
        string documentTag = "document";
        string textTag = "text";
        string formatTag = "format";
        string elementsTag = "elements";
        string elementTag = "element";

        string elementTypeAttribute = "type";
        string idAttribute = "id";

        private ListWithEvents<IMedia> _medias = new ListWithEvents<IMedia>();

        private TextDocument _document;
        private CompressingTreeList<TextStyle> _textStyleList;
        private CompressingTreeList<LineAlignment> _lineAlignmentList;

        private XmlDocument _xmlDocument = new XmlDocument();
        private XmlNode _rootNode;
        private XmlNode _documentNode;
        private XmlNode _textNode;
        private XmlNode _formatNode;
        private XmlNode _mediasNode;

        /// <summary>
        /// The live list; inserting into it is what adds media to the XML.
        /// </summary>
        public ListWithEvents<IMedia> Medias
        {
            get
            {
                return _medias;
            }
        }

        private void _document_Changed(object sender, DocumentChangeEventArgs e)
        {
        }

        private void _medias_ListChanged(object sender, ListChangedEventArgs<IMedia> e)
        {
            // Only Insert is acted on; other change types leave the XML unchanged.
            switch (e.ChangeType)
            {
                case ChangeType.Insert:
                    {
                        var item = ((ItemEventArgs<IMedia>)e).Item;
                        item.Document = this;
                        // The id is taken before the new node is appended, so it is one above the
                        // highest id already stored.
                        item.Id = GetUniqueId();
                        if (item is ImageMedia)
                        {
                            // добавляем картинку в xml
                            XmlNode imageNode = _xmlDocument.CreateElement(elementTag);

                            // For an ImageMedia, Media must be a System.Drawing.Image; its bytes
                            // become the element's base64 text.
                            System.Drawing.Image image = (System.Drawing.Image)item.Media;
                            byte[] buffer = ImageHelper.ImageToByteArray(image);
                            imageNode.InnerText = Convert.ToBase64String(buffer);

                            // Id
                            XmlAttribute id = _xmlDocument.CreateAttribute(idAttribute);
                            id.Value = item.Id.ToString();
                            imageNode.Attributes.Append(id);

                            // тип
                            XmlAttribute typeAttr = _xmlDocument.CreateAttribute(elementTypeAttribute);
                            typeAttr.Value = "image";
                            imageNode.Attributes.Append(typeAttr);
                            _mediasNode.AppendChild(imageNode);
                        }
                        break;
                    }
            }
        }

        private void InitializeXmlDocument()
        {
            // Builds container > document > (text, format) and container > elements; the query
            // paths in GetUniqueId and FindElement depend on this shape.
            _rootNode = _xmlDocument.CreateElement(rootTag);
            _xmlDocument.AppendChild(_rootNode);

            _documentNode = _xmlDocument.CreateElement(documentTag);
            _rootNode.AppendChild(_documentNode);

            _textNode = _xmlDocument.CreateElement(textTag);
            _documentNode.AppendChild(_textNode);

            _formatNode = _xmlDocument.CreateElement(formatTag);
            _documentNode.AppendChild(_formatNode);

            _mediasNode = _xmlDocument.CreateElement(elementsTag);
            _rootNode.AppendChild(_mediasNode);
        }


        public string GetXml()
        {
            // The text node is refreshed from the document on every call, and the format node is
            // emptied so that runs are not written twice.
            _textNode.InnerText = _document.Text;
            _formatNode.RemoveAll();
            // пишем  
            int i = 0;
            while (i < _textStyleList.Count)
            {
                // Walks the style list one run at a time: i is always a run start, and end is the
                // index where the next run begins. Example: 10 characters styled AAAABBBBBB give
                // runs with start 0/end 4 and start 4/end 10.
                int start = _textStyleList.GetStartOfRun(i);
                int end = _textStyleList.GetEndOfRun(start);
                TextStyle textStyle = _textStyleList[start];

                XmlNode formatNode = _xmlDocument.CreateElement("TextStyleFormat");
                CreateAttribute<int>(formatNode, "start", start);
                CreateAttribute<int>(formatNode, "end", end);
                CreateAttribute<string>(formatNode, "familyName", textStyle.FontDescription.FamilyName);
                CreateAttribute<float>(formatNode, "size", textStyle.FontDescription.Size);
                CreateAttribute<System.Drawing.FontStyle>(formatNode, "style", textStyle.FontDescription.Style);
                // Colors are stored as signed ARGB integers. Size and style go through ToString,
                // so numbers follow the current culture and a combined FontStyle reads like "Bold,
                // Italic".
                CreateAttribute<int>(formatNode, "foreColor", textStyle.ForeColor.ToArgb());
                CreateAttribute<int>(formatNode, "backColor", textStyle.BackColor.ToArgb());
                _formatNode.AppendChild(formatNode);

                i = end;
            }

            i = 0;
            while (i < _lineAlignmentList.Count)
            {
                int start = _lineAlignmentList.GetStartOfRun(i);
                int end = _lineAlignmentList.GetEndOfRun(start);
                LineAlignment lineAlignment = _lineAlignmentList[start];
                XmlNode node = null;
                // Each alignment run becomes one element named after its value; only the order of
                // the runs is recorded, not their start and end.
                switch (lineAlignment)
                {
                    case LineAlignment.Left:
                        {
                            node = _xmlDocument.CreateElement("LeftAlign");
                            break;
                        }
                    case LineAlignment.Center:
                        {
                            node = _xmlDocument.CreateElement("CenterAlign");
                            break;
                        }
                    case LineAlignment.Right:
                        {
                            node = _xmlDocument.CreateElement("RightAlign");
                            break;
                        }
                }
                _formatNode.AppendChild(node);

                i = end;
            }

            using (StringWriter sw = new StringWriter())
            {
                using (XmlWriter xw = XmlWriter.Create(sw))
                {
                    _xmlDocument.WriteTo(xw);
                    // Flushing before reading the StringBuilder makes sure all buffered output is
                    // in the returned string. Written over a StringWriter, the XML declaration
                    // names UTF-16.
                    xw.Flush();
                    return sw.GetStringBuilder().ToString();
                }
            }
        }

        private void CreateAttribute<T>(XmlNode node, string name, T value)
        {
            XmlAttribute attr = _xmlDocument.CreateAttribute(name);
            attr.Value = value.ToString();
            node.Attributes.Append(attr);
        }

        public int GetUniqueId()
        {
            int maxId = 0;
            // The query is absolute, so it searches from the document root whichever node it runs
            // on.
            string query = "/" + rootTag + "/" + elementsTag + "/" + elementTag;
            XmlNodeList list = _mediasNode.SelectNodes(query);
            if(list.Count == 0)
            {
                return maxId;
            }
            for (int i = 0; i < list.Count; ++i)
            {
                var node = list[i];
                XmlAttribute idAttribute = node.Attributes[this.idAttribute];
                int id;
                // Missing or non-numeric ids are skipped. The result is the highest id plus one,
                // in any order: ids 2 and 0 give 3, and with no elements the result is 0.
                if (idAttribute != null && int.TryParse(idAttribute.Value, out id) && id >= maxId)
                {
                    maxId = id + 1;
                }
            }
            return maxId;
        }

        public object FindElement(int id)
        {
            // The id is compared as the attribute's text, and only the first matching element is
            // used.
            string query = "/" + rootTag + "/" + elementsTag + "/" + elementTag + "[@" + idAttribute + "='" + id.ToString() +"']";
            XmlNodeList list = _mediasNode.SelectNodes(query);
            
            if(list.Count == 0)
            {
                return null;
            }
            var node = list[0];            
            XmlAttribute typeAttribute = node.Attributes[this.elementTypeAttribute];
            if(typeAttribute == null)
            {
                return null;
            }
            string type = typeAttribute.Value;
            // Only type "image" is decoded, turning the base64 text back into an image; any other
            // type, or a missing one, gives null.
            switch(type)
            {
                case "image":
                    {
                        byte[] buff = Convert.FromBase64String(node.InnerText);
                        return ImageHelper.ByteArrayToImage(buff);
                    }
            }
            return null;
        }
    }
}
