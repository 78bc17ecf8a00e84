/*
 * Base type for document elements, holding an integer Id and the IDocumentContainer it belongs to.
 * The parameterless constructor leaves Id at 0 and Document at null until they are assigned.
 */
using Solrilor.TextEditor;

namespace Solrilor.TextEditor
{
    public abstract class AbstractLinkedId : ILinkedId, IDocumentElement
    {
        public AbstractLinkedId() { }
        public AbstractLinkedId(IDocumentContainer container, int id)
        {
            _container = container;
            this.Id = id;
        }

        private int _id;
        private IDocumentContainer _container;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public IDocumentContainer Document
        {
            get { return _container; }
            set { _container = value; }
        }
    }
}
