/*
 * Event data pairing an IBoardAccess with the list of BoardLink entries reported alongside it.
 * Both are set once, in the constructor.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class StatusEventArgs : EventArgs
    {
        #region Members
        private IBoardAccess _access;
        private List<BoardLink> _boardLinks;
        #endregion

        #region Constructors
        public StatusEventArgs(IBoardAccess access, List<BoardLink> boardLinks)
        {
            Access = access;
            // The list is kept by reference, so later changes to the caller's list show up in this
            // event data.
            BoardLinks = boardLinks;
        }
        #endregion

        #region Properties
        public IBoardAccess Access
        {
            get { return _access; }
            private set { _access = value; }
        }

        public List<BoardLink> BoardLinks
        {
            get { return _boardLinks; }
            private set { _boardLinks = value; }
        }
        #endregion
    }
}
