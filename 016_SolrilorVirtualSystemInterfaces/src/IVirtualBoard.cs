/*
 * Board node of the virtual hardware tree: it links back to its device, keeps its inputs in a
 * ListWithEvents, and combines change notification, IId, disposal and event suspension.
 */
using System;
using System.Collections.Generic;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Events;
using System.ComponentModel;

namespace Solrilor.VirtualSystem.Interfaces
{
    public interface IVirtualBoard : INotifyPropertyChanged, IId, IDisposable, ISuspendEvents
    {
        String Name { get; set; }
        IVirtualDevice Device { get; }
        ListWithEvents<IVirtualInput> Inputs { get; }
        Dictionary<string, object> ValuesBefore { get; }

        BoardConfig Config { get; }
    }
}
