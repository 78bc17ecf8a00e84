/*
 * Extends the item arguments with the list that raised the event, the kind of change, a count and
 * a Cancel flag. Handlers of a before event can set Cancel, and the raiser reads it back. Count
 * stays -1 when the single-item constructor is used, and IndexBefore holds 0 unless the
 * constructor that takes it is used.
 */
using System;

namespace Solrilor.Utils.Collections
{
    public class ListChangedEventArgs<T> : ItemEventArgs<T>
    {
        private System.Collections.IList _list;
        private ChangeType _changeType;
        private bool _cancel;
        /// <summary>
        /// -1 marks that no count was given.
        /// </summary>
        private int _count = -1;

        public ListChangedEventArgs(System.Collections.IList list, T item, Int32 index, ChangeType type) : base(item, index)
        {
            List = list;
            _changeType = type;
        }

        public ListChangedEventArgs(System.Collections.IList list, T[] items, Int32 startIdx, Int32 count, ChangeType type) : base(items, startIdx)
        {
            List = list;
            _changeType = type;
            _count = count;
        }

        public ListChangedEventArgs(System.Collections.IList list, T item, T[] items, Int32 startIdx, Int32 count, ChangeType type)
            : base(item, items, startIdx)
        {
            List = list;
            _changeType = type;
            _count = count;
        }

        /// <summary>
        /// indexBefore is the item's position before a move, and the base index is its new
        /// position.
        /// </summary>
        public ListChangedEventArgs(System.Collections.IList list, T item, T[] items, Int32 indexBefore, Int32 startIdx, Int32 count, ChangeType type)
            : this(list, item, items, startIdx, count, type)
        {
            IndexBefore = indexBefore;
        }

        public System.Collections.IList List
        {
            get
            {
                return _list;
            }
            private set
            {
                _list = value;
            }
        }

        public Int32 Count
        {
            get
            {
                return _count;
            }
        }

        public ChangeType ChangeType
        {
            get
            {
                return _changeType;
            }
        }

        public bool Cancel
        {
            get
            {
                return _cancel;
            }
            set
            {
                _cancel = value;
            }
        }

        public Int32 IndexBefore
        {
            get;
            private set;
        }
    }
}
