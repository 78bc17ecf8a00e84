// Stand-in for Crownwood.DotNetMagic.Common: the visual style enum and the list with change
// events that the tabbed groups' sequences hold their children in.
using System;
using System.Collections.ObjectModel;

namespace Crownwood.DotNetMagic.Common
{
    /// <summary>The drawing style of a control. Plain is 2, as the designer code casts it.</summary>
    public enum VisualStyle
    {
        IDE = 0,
        Plain = 2,
        StarOffice = 3
    }

    public delegate void CollectionRemove(int index, object value);

    public delegate void CollectionClear(object[] values);

    /// <summary>A list that tells when entries are removed or it is cleared.</summary>
    public class CollectionWithEvents<T> : Collection<T>
    {
        /// <summary>Raised after an entry was removed, with its former index.</summary>
        public event CollectionRemove Removed;

        /// <summary>Raised after the list was cleared, with the former entries.</summary>
        public event CollectionClear Cleared;

        protected override void RemoveItem(int index)
        {
            T value = this[index];
            base.RemoveItem(index);
            Removed?.Invoke(index, value);
        }

        protected override void ClearItems()
        {
            var values = new object[Count];
            for (int i = 0; i < Count; i++)
                values[i] = this[i];
            base.ClearItems();
            Cleared?.Invoke(values);
        }
    }
}
