/*
 * Carries a VhmLockInfo value with an event; the constructor stores it, and only this class can
 * replace it afterwards.
 */
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;
using System;

namespace Solrilor.TransPC.Devices.Connectors
{
    public class LockEventArgs : EventArgs
    {
        private VhmLockInfo _lockInfo;
        public LockEventArgs(VhmLockInfo lockInfo)
        {
            this.LockInfo = lockInfo;
        }

        public VhmLockInfo LockInfo
        {
            get => this._lockInfo;
            private set { this._lockInfo = value; }
        }
    }
}
