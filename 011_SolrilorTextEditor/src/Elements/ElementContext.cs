/*
 * Bundles what an element generator needs when building an element: the document container, used
 * to resolve media and links, and the per-character style list.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Utils;

namespace Solrilor.TextEditor.Elements
{
    /// <summary>
    /// Контекст документа
    /// </summary>
    public class ElementContext
    {
        private IDocumentContainer _container;
        private CompressingTreeList<TextStyle> _characterStyles;

        public ElementContext(IDocumentContainer container, CompressingTreeList<TextStyle> characterStyles)
        {
            _container = container;
            _characterStyles = characterStyles;
        }

        public CompressingTreeList<TextStyle> CharacterStyles
        {
            get { return _characterStyles; }
            set { _characterStyles = value; }
        }

        /// <summary>
        /// The container is fixed at construction; only the style list can be replaced.
        /// </summary>
        public IDocumentContainer Container
        {
            get { return _container; }
        }
    }
}
