/*
 * Base for generators that find markup in a visual line and turn it into a visual element.
 * GetFirstInterestedOffset records the match it found, and ConstructElement builds from that
 * record. VisualLine must therefore be set, and the search made, before each construction.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Utils;

namespace Solrilor.TextEditor.Elements
{
    public abstract class ElementGenerator : IGenerator
    {
        public ElementGenerator()
        {
        }

        /// <summary>
        /// Both start at -1, the value the subclasses also give InterestedLength when nothing
        /// matches.
        /// </summary>
        private int _cachedInterest = -1;
        private int _cachedInterestedLength = -1;

        public int InterestedOffset
        {
            get
            {
                return _cachedInterest;
            }
            set
            {
                _cachedInterest = value;
            }
        }

        private VisualDocumentLine _visualLine;

        public VisualDocumentLine VisualLine
        {
            get
            {
                return _visualLine;
            }
            set
            {
                _visualLine = value;
            }
        }

        public int InterestedLength
        {
            get
            {
                return _cachedInterestedLength;
            }
            set
            {
                _cachedInterestedLength = value;
            }
        }

        public abstract int GetFirstInterestedOffset(int offset);

        public abstract VisualDocumentElement ConstructElement(ElementContext context, ref int offset);
    }
}
