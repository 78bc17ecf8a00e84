/*
 * Carries one or more BoardLink instances for a change event: the single-link constructor adds to
 * a list created with the instance, while the list constructor stores the caller's list reference
 * itself.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class BoardLinkEventArgs : EventArgs
    {
        private IList<BoardLink> _links = new List<BoardLink>();

        public BoardLinkEventArgs(BoardLink link)
        {
            Links.Add(link);
        }

        public BoardLinkEventArgs(IList<BoardLink> links)
        {
            Links = links;
        }

        public IList<BoardLink> Links
        {
            get
            {
                return _links;
            }
            private set
            {
                _links = value;
            }
        }
    }
}
