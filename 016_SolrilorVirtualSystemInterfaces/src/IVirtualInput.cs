/*
 * Input node of the virtual hardware tree: it reaches both its board and its device directly, and
 * raises LinkSettingsChanged and HardwareObjectResolved besides property-change notifications.
 */
using System;
using System.Collections.Generic;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Events;
using System.ComponentModel;

namespace Solrilor.VirtualSystem.Interfaces
{
    public interface IVirtualInput : INotifyPropertyChanged, IId, IDisposable
    {
        String Name { get; set; }
        IVirtualBoard Board { get; }
        IVirtualDevice Device { get; }
        Dictionary<string, object> ValuesBefore { get; }
        event EventHandler<LinkSettingsEventArgs> LinkSettingsChanged;
        event EventHandler HardwareObjectResolved;
    }
}
