/*
 * Keeps the open CloseContainers in insertion order and decides which one is active by asking each
 * container's own Active flag. Adding a container activates it. Removing the active container
 * activates the last one still listed. ActiveControlChanged fires only when a caller invokes
 * RaiseActiveControlChanged.
 */
using System;
using System.Collections.Generic;
using Solrilor.Controls.Containers;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    public class GroupManager : IGroupManager
    {
        private List<CloseContainer> _closeContainers = new List<CloseContainer>();

        public GroupManager()
        {

        }

        /// <summary>
        /// Returns the first container in insertion order whose Active flag is set, or null when
        /// none is set or the list is empty.
        /// </summary>
        public CloseContainer Active
        {
            get
            {
                foreach (var closeContainer in _closeContainers)
                {
                    if (closeContainer.Active)
                        return closeContainer;
                }
                return null;
            }
        }

        public event EventHandler<CloseContainerEventArgs> ActiveControlChanged;

        public void RaiseActiveControlChanged(CloseContainer closeContainer)
        {
            if (ActiveControlChanged != null)
                ActiveControlChanged(this, new CloseContainerEventArgs(closeContainer));
        }

        public void AddContainer(CloseContainer container)
        {
            _closeContainers.Add(container);
            container.Active = true;
        }

        public void RemoveContainer(CloseContainer container)
        {
            _closeContainers.Remove(container);
            
            // With A, B and C listed and B active, removing B activates C, the most recently added
            // container that remains.
            if(container.Active && _closeContainers.Count > 0)
                _closeContainers[_closeContainers.Count - 1].Active = true;
        }

        public List<CloseContainer> GetAllContainers()
        {
            // Returns a new list, so callers can change it without touching the manager's own
            // list.
            List<CloseContainer> containers = new List<CloseContainer>();

            foreach (var item in _closeContainers)
            {
                containers.Add(item);
            }

            return containers;
        }

        public List<CloseContainer> GetAllContainersWithoutThis(CloseContainer container)
        {
            List<CloseContainer> containers = new List<CloseContainer>();

            foreach (var item in _closeContainers)
            {
                // Uses Equals, so only entries equal to the given container are left out.
                if(!item.Equals(container))
                    containers.Add(item);
            }

            return containers;
        }
    }
}
