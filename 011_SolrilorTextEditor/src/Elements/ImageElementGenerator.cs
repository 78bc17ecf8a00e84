/*
 * Finds tags matching RegexPatterns.EndTag in a visual line. For an "image" tag it builds a
 * VisualImageElement, whose media is looked up in the document container by the tag's id
 * attribute.
 */
using Solrilor.Utils;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Utils;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Solrilor.TextEditor.Elements
{
    public class ImageElementGenerator : ElementGenerator
    {
        public ImageElementGenerator()
            : base()
        {
            _regex = RegexPatterns.EndTag;
        }

        private Regex _regex;
        private Match _cachedMatch;

        public override int GetFirstInterestedOffset(int offset)
        {
            // The search runs over the line text alone, so the offset is made line-relative and
            // the match index is made absolute again. Example: for a line at 100, a search from
            // 105 starts at index 5, and a match at index 8 returns 108.
            string text = this.VisualLine.Document.GetText(VisualLine.Line.Offset, VisualLine.Line.Length);
            int index = offset - VisualLine.Line.Offset;
            Match match = _regex.Match(text, index);
            if (match.Success)
            {
                InterestedLength = match.Length;
                _cachedMatch = match;
                return match.Index + VisualLine.Line.Offset;
            }
            else
            {
                // With no match, the length is set to -1, the cached match is cleared and -1 is
                // returned.
                InterestedLength = -1;
                _cachedMatch = null;
                return -1;
            }
        }

        public override VisualDocumentElement ConstructElement(ElementContext context, ref int offset)
        {
            if (_cachedMatch.Success)
            {
                // The matched text must be a well-formed XML element, or XElement.Parse throws.
                XElement xTag = XElement.Parse(_cachedMatch.Value);
                var groupValue = xTag.Name.LocalName;
                switch (groupValue)
                {
                    case "image":
                        {
                            // The caller's offset moves past the whole matched tag; other tag
                            // names leave it unchanged and yield null.
                            offset = offset + _cachedMatch.Length;
                            ImageMedia imageMedia = null;
                            var attributes = xTag.Attributes(XName.Get("id"));
                            // Without a container or an id attribute, the element is built with no
                            // media.
                            if (context.Container != null && attributes.Count() > 0)
                            {
                                var xAttr = attributes.ElementAt(0);
                                // A non-numeric id finds no media.
                                int id;
                                var foundItem = int.TryParse(xAttr.Value, out id) ? context.Container.Medias.Find(item => item.Id == id) : null;
                                if (foundItem != null)
                                {
                                    // If the media found under that id is not an ImageMedia, this
                                    // cast throws.
                                    imageMedia = (ImageMedia)foundItem;
                                }
                            }
                            return new VisualImageElement(this.VisualLine, _cachedMatch.Length, -1, imageMedia);
                        }
                }
                return null;
            }
            else
            {
                return null;
            }
        }
    }
}
