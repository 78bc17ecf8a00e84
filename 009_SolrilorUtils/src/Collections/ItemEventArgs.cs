/*
 * Carries the item or items an event is about, plus a position. The single-item constructor also
 * wraps the item in a one-element Items array, while the range constructor leaves Item at its
 * default.
 */
using System;

namespace Solrilor.Utils.Collections
{
    public class ItemEventArgs<T> : EventArgs
    {
        private T _item;
        private T[] _items;
        private Int32 _index;

        public ItemEventArgs(T item, Int32 index)
        {
            Item = item;
            Items = new T[] { item };
            // Index is the item's own position for one item and the first position for a range.
            Index = index;
        }

        public ItemEventArgs(T[] items, Int32 startIdx)
        {
            Items = items;
            Index = startIdx;
        }

        public ItemEventArgs(T item, T[] items, Int32 startIdx)
        {
            Item = item;
            Items = items;
            Index = startIdx;
        }

        public T Item
        {
            get
            {
                return _item;
            }
            private set
            {
                _item = value;
            }
        }

        public T[] Items
        {
            get
            {
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        public Int32 Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }
    }
}
