/*
 * Event data carrying the IVirtualInput that a link-settings event refers to. The input is fixed
 * at construction because its setter is private.
 */
using System;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class LinkSettingsEventArgs : EventArgs
    {
        #region Members
        private IVirtualInput _input;
        #endregion

        #region Constructors
        public LinkSettingsEventArgs(IVirtualInput input)
        {
            Input = input;
        }
        #endregion

        #region Properties
        public IVirtualInput Input
        {
            get { return _input; }
            private set { _input = value; }
        }
        #endregion
    }
}
