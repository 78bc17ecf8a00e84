/*
 * Holds the connections a search found. Connections returns a read-only view over the
 * constructor's list, not a copy.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solrilor.Devices.Finder
{
    public class SearchResults
    {
        private IList<ConnectionInfo> _connections;

        public SearchResults(IList<ConnectionInfo> connections)
        {
            _connections = connections;
        }

        public ReadOnlyCollection<ConnectionInfo> Connections => new ReadOnlyCollection<ConnectionInfo>(_connections);
    }
}
