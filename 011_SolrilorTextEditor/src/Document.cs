/*
 * Plain data model: a Document holds a Body, whose TextItems list holds TextProperty entries that
 * each carry one font description; the classes only store values.
 */
using System.Collections.Generic;

namespace Solrilor.TextEditor.Documents
{
    public class Document
    {
        private Body _body;

        public Body Body
        {
            get { return _body; }
            set { _body = value; }
        }
    }

    public class Body
    {
        /// <summary>
        /// Starts as an empty list; the setter replaces it outright.
        /// </summary>
        private List<TextProperty> _textItems = new List<TextProperty>();

        public List<TextProperty> TextItems
        {
            get { return _textItems; }
            set { _textItems = value; }
        }
    }

    public class TextProperty
    {
        private Solrilor.Utils.FontDescription _font;

        public Solrilor.Utils.FontDescription Font
        {
            get { return _font; }
            set { _font = value; }
        }
    }
}
