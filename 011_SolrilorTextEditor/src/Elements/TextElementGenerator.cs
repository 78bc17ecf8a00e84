/*
 * Finds link and alignment tags in a visual line using two patterns, and turns an "a" tag into a
 * VisualLinkElement carrying the tag's text and href. As in the image generator, the search caches
 * the match that ConstructElement later parses as XML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Utils;
using Solrilor.Utils;

namespace Solrilor.TextEditor.Elements
{
    /// <summary>
    /// Генератор текстовых фрагментов
    /// </summary>
    public class TextElementGenerator : ElementGenerator
    {
        public TextElementGenerator()
            : base()
        {
            // Order matters: GetFirstInterestedOffset returns the first pattern in this list that
            // matches anywhere after the offset.
            _list.Add(RegexPatterns.StartAndEndTag);
            _list.Add(RegexPatterns.EndTag);
        }

        private Match _cachedMatch;
        private List<Regex> _list = new List<Regex>();

        public override int GetFirstInterestedOffset(int offset)
        {
            string text = this.VisualLine.Document.GetText(VisualLine.Line.Offset, VisualLine.Line.Length);            
            int index = offset - VisualLine.Line.Offset;            
            // Patterns are tried in list order, not by position. If the first matches at index 20
            // and the second at 5, index 20 is returned. Offsets are converted between
            // line-relative and absolute as in the image generator.
            foreach(Regex regex in _list)
            {
                Match match = regex.Match(text, index);
                if (match.Success)
                {
                    InterestedLength = match.Length;
                    _cachedMatch = match;
                    return match.Index + VisualLine.Line.Offset;
                }
            }
            InterestedLength = -1;
            _cachedMatch = null;
            return -1;
        }

        public override VisualDocumentElement ConstructElement(ElementContext context, ref int offset)
        {
            if(_cachedMatch.Success)
            {
                // The matched text must parse as one XML element, or XElement.Parse throws.
                XElement xTag = XElement.Parse(_cachedMatch.Value);
                var groupValue = xTag.Name.LocalName;
                switch(groupValue)
                {
                    case "a":
                        {
                            offset = offset + _cachedMatch.Length;

                            var attributes = xTag.Attributes(XName.Get("href"));
                            string link = null;
                            // The href is read only when a container is present; without one, the
                            // link is null even if the attribute exists.
                            if (context.Container != null && attributes.Count() > 0)
                            {
                                var xAttr = attributes.ElementAt(0);
                                link = xAttr.Value;
                            }
                            // xTag.Value is the concatenated text inside the tag and becomes the
                            // link's display text.
                            return new VisualLinkElement(this.VisualLine, _cachedMatch.Length, -1, xTag.Value, link);
                        }
                    case "alignment":
                        {
                            // The offset still moves past the alignment tag, but this case builds
                            // no element and the method returns null.
                            offset = offset + _cachedMatch.Length;

                            var attributes = xTag.Attributes(XName.Get("value"));
                            string link = null;
                            if (context.Container != null && attributes.Count() > 0)
                            {
                                var xAttr = attributes.ElementAt(0);
                                link = xAttr.Value;
                            }
                            if (!string.IsNullOrEmpty(link))
                            {
                                LineAlignment alignment = LineAlignment.Left;
                                System.Enum.TryParse<LineAlignment>(link, out alignment);
                            }
                            break;
                        }
                }
                // Tag names other than "a" and "alignment" return null with the offset unchanged.
                return null;
            }
            else
            {
                return null;
            }
        }
    }
}
