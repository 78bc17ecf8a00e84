using System;

namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// Names the container a group manager reports as the active one.
    /// </summary>
    public class CloseContainerEventArgs : EventArgs
    {
        public CloseContainerEventArgs(CloseContainer closeContainer)
        {
            CloseContainer = closeContainer;
        }

        public CloseContainer CloseContainer { get; }
    }
}
