/*
 * Contract for keeping a set of CloseContainer objects: adding and removing them, listing all of
 * them or all but one, and exposing the active one with a change event raised through
 * RaiseActiveControlChanged.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.Controls.Containers
{
    public interface IGroupManager
    {
        CloseContainer Active { get; }
        event EventHandler<CloseContainerEventArgs> ActiveControlChanged;

        void RaiseActiveControlChanged(CloseContainer closeContainer);

        void AddContainer(CloseContainer container);

        void RemoveContainer(CloseContainer container);

        List<CloseContainer> GetAllContainers();

        List<CloseContainer> GetAllContainersWithoutThis(CloseContainer container);
    }
}
