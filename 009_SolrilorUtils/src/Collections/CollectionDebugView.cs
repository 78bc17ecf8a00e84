using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Solrilor.Utils.Collections
{
    /// <summary>
    /// Shows the items of a collection in the debugger instead of its fields.
    /// </summary>
    internal sealed class CollectionDebugView<T>
    {
        private readonly ICollection<T> _collection;

        public CollectionDebugView(ICollection<T> collection)
        {
            _collection = collection;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public T[] Items
        {
            get { return _collection.ToArray(); }
        }
    }
}
