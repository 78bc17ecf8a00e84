// Stand-in for the Ribbon library's collections of tabs, panels and items: lists that tell the
// ribbon to lay itself out again when they change.
using System.Collections.ObjectModel;

namespace System.Windows.Forms
{
    /// <summary>A list that calls back on every change.</summary>
    public class RibbonCollection<T> : Collection<T>
    {
        private readonly Action _changed;

        internal RibbonCollection(Action changed)
        {
            _changed = changed;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _changed();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            _changed();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _changed();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _changed();
        }
    }

    public class RibbonTabCollection : RibbonCollection<RibbonTab>
    {
        internal RibbonTabCollection(Action changed) : base(changed)
        {
        }
    }

    public class RibbonPanelCollection : RibbonCollection<RibbonPanel>
    {
        internal RibbonPanelCollection(Action changed) : base(changed)
        {
        }
    }

    public class RibbonItemCollection : RibbonCollection<RibbonItem>
    {
        internal RibbonItemCollection(Action changed) : base(changed)
        {
        }
    }
}
