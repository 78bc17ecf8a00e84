/*
 * Device node of the virtual hardware tree: a renamable, disposable IId with change notification
 * whose boards sit in a ListWithEvents.
 */
using System;
using System.Collections.Generic;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Events;
using System.ComponentModel;

namespace Solrilor.VirtualSystem.Interfaces
{
    public interface IVirtualDevice : INotifyPropertyChanged, IId, IDisposable
    {
        String Name { get; set; }
        ListWithEvents<IVirtualBoard> Boards { get; }

        Dictionary<string, object> ValuesBefore { get; }
    }
}
