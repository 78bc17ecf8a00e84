/*
 * Wraps a Dictionary and raises events around its changes. The indexer setter, Add, Remove and
 * Clear each build a DictionaryChangedEventArgs and pass it to BeforeDictionaryChanging, where a
 * handler can set Cancel; they then change the inner dictionary and raise DictionaryChanged.
 * SuspendEvents and ResumeEvents share a nesting counter. While it is above zero no handler runs,
 * and each raise only overwrites one recorded change, which ResumeEvents can raise once the
 * counter is back to zero. The explicit members for the non-generic IDictionary and for key/value
 * pairs go straight to the inner dictionary and raise no events, as do reads, enumeration and
 * serialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Solrilor.Utils.Events;

namespace Solrilor.Utils.Collections
{
    public class DictionaryWithEvents<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary, IReadOnlyDictionary<TKey, TValue>, ISerializable, IDeserializationCallback, ISuspendEvents
    {
        /// <summary>
        /// Holds every entry; all reads and writes, including those of the explicit interface
        /// members, end up here.
        /// </summary>
        private Dictionary<TKey, TValue> _internalDictionary;
        /// <summary>
        /// When true, Add replaces the value of a key that is already present instead of letting
        /// Dictionary.Add throw.
        /// </summary>
        private bool _overwriteSameKey;
        /// <summary>
        /// Nesting depth of SuspendEvents calls; events are held back while it is above zero.
        /// </summary>
        private int _suspendEventCount;
        /// <summary>
        /// The _lastRecorded fields keep only the most recent change raised while suspended, and a
        /// later raise overwrites them. _lastRecordedItems is set only for a change that carries a
        /// set of entries, as Clear does.
        /// </summary>
        private ChangeType _lastRecordedChangeType;
        private TKey _lastRecordedKey;
        private TValue _lastRecordedValue;
        private Dictionary<TKey, TValue> _lastRecordedItems;

        public DictionaryWithEvents()
        {
            _internalDictionary = new Dictionary<TKey, TValue>();
        }

        public DictionaryWithEvents(IDictionary<TKey, TValue> dictionary)
        {
            _internalDictionary = new Dictionary<TKey, TValue>(dictionary);
        }

        public DictionaryWithEvents(IEqualityComparer<TKey> comparer)
        {
            _internalDictionary = new Dictionary<TKey, TValue>(comparer);
        }

        public DictionaryWithEvents(int capacity)
        {
            _internalDictionary = new Dictionary<TKey, TValue>(capacity);
        }

        public DictionaryWithEvents(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer)
        {
            _internalDictionary = new Dictionary<TKey, TValue>(dictionary, comparer);
        }

        public DictionaryWithEvents(int capacity, IEqualityComparer<TKey> comparer)
        {
            _internalDictionary = new Dictionary<TKey, TValue>(capacity, comparer);
        }

        public TValue this[TKey key]
        {
            get { return _internalDictionary[key]; }
            // Setting a key to a value that object.Equals its current one returns at once with no
            // events. A key that is not yet present is added here and is still reported as
            // ChangedItem, not AddItem.
            set
            {
                if (_internalDictionary.ContainsKey(key))
                {
                    if (object.Equals(_internalDictionary[key], value))
                        return;
                }

                // The args go to the before handlers so they can set Cancel. While suspended no
                // handler runs, so Cancel stays false and the change goes ahead.
                DictionaryChangedEventArgs<TKey, TValue> argsChanging = new DictionaryChangedEventArgs<TKey, TValue>(key, value, ChangeType.ChangedItem);
                RaiseBeforeDictionaryChangingEvent(argsChanging);

                if (argsChanging.Cancel)
                    return;

                _internalDictionary[key] = value;
                RaiseDictionaryChangedEvent(key, value, ChangeType.ChangedItem);
            }
        }

        /// <summary>
        /// Read by Add only; the indexer setter always overwrites.
        /// </summary>
        public bool OverwriteSameKey
        {
            get
            {
                return _overwriteSameKey;
            }
            set
            {
                _overwriteSameKey = value;
            }
        }

        public ICollection<TKey> Keys
        {
            get { return _internalDictionary.Keys; }
        }

        public ICollection<TValue> Values
        {
            get { return _internalDictionary.Values; }
        }

        public int Count
        {
            get { return _internalDictionary.Count; }
        }

        #region ICollection

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return ((ICollection<KeyValuePair<TKey, TValue>>)_internalDictionary).IsReadOnly; }
        }

        #endregion

        #region IDictionary

        bool IDictionary.IsReadOnly
        {
            get { return ((IDictionary)_internalDictionary).IsReadOnly; }
        }

        ICollection IDictionary.Keys
        {
            get { return ((IDictionary)_internalDictionary).Keys; }
        }

        ICollection IDictionary.Values
        {
            get { return ((IDictionary)_internalDictionary).Values; }
        }

        bool IDictionary.IsFixedSize
        {
            get { return ((IDictionary)_internalDictionary).IsFixedSize; }
        }

        /// <summary>
        /// Goes directly to the inner dictionary, with no equality check, no cancel and no events.
        /// </summary>
        object IDictionary.this[object key]
        {
            get
            {
                return ((IDictionary)_internalDictionary)[key];
            }
            set
            {
                ((IDictionary)_internalDictionary)[key] = value;
            }
        }

        #endregion

        #region IReadOnlyDictionary

        IEnumerable<TKey> IReadOnlyDictionary<TKey, TValue>.Keys
        {
            get { return ((IReadOnlyDictionary<TKey, TValue>)_internalDictionary).Keys; }
        }

        IEnumerable<TValue> IReadOnlyDictionary<TKey, TValue>.Values
        {
            get { return ((IReadOnlyDictionary<TKey, TValue>)_internalDictionary).Values; }
        }

        #endregion

        #region ICollection

        object ICollection.SyncRoot
        {
            get { return ((ICollection)_internalDictionary).SyncRoot; }
        }

        bool ICollection.IsSynchronized
        {
            get { return ((ICollection)_internalDictionary).IsSynchronized; }
        }

        #endregion

        #region ISuspendEvents

        /// <summary>
        /// Calls nest: each SuspendEvents needs one ResumeEvents, or a single ResumeEvents with
        /// resumeImmediately, before events flow again. The recorded change is not reset here, so
        /// one left from an earlier suspension that ended without fireLastEvent can be raised by a
        /// later resume with fireLastEvent.
        /// </summary>
        public void SuspendEvents()
        {
            _suspendEventCount++;
        }

        public void ResumeEvents()
        {
            ResumeEvents(false);
        }

        public void ResumeEvents(bool fireLastEvent)
        {
            ResumeEvents(fireLastEvent, false);
        }

        /// <summary>
        /// Example: after two SuspendEvents calls, ResumeEvents(true) only lowers the count to 1
        /// and raises nothing; a second call lowers it to 0 and raises the recorded change. With
        /// resumeImmediately the count drops to 0 in one call. A call while not suspended does
        /// nothing.
        /// </summary>
        public void ResumeEvents(bool fireLastEvent, bool resumeImmediately)
        {
            if (_suspendEventCount == 0)
                return;
            
            if (resumeImmediately)
                _suspendEventCount = 0;
            else
                _suspendEventCount--;

            if (_suspendEventCount == 0 && fireLastEvent)
            {
                // The recorded change is raised as a set of entries when one was recorded, else as
                // a single key and value. The fields are then reset so the same change is not
                // raised twice.
                if (_lastRecordedItems != null)
                    RaiseDictionaryChangedEvent(_lastRecordedItems, _lastRecordedChangeType);
                else
                    RaiseDictionaryChangedEvent(_lastRecordedKey, _lastRecordedValue, _lastRecordedChangeType);

                _lastRecordedKey = default(TKey);
                _lastRecordedValue = default(TValue);
                _lastRecordedItems = null;
                _lastRecordedChangeType = ChangeType.None;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// NonSerialized on the backing field keeps subscribed handlers out of serialized data.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<DictionaryChangedEventArgs<TKey, TValue>> DictionaryChanged;

        /// <summary>
        /// Returns false when the change was only recorded because of suspension, and true when it
        /// was raised or simply had no handlers.
        /// </summary>
        private bool RaiseDictionaryChangedEvent(TKey key, TValue value, ChangeType type)
        {
            if (_suspendEventCount > 0)
            {
                SaveLastEvent(key, value, null, type);
                return false;
            }

            if (DictionaryChanged != null)
                DictionaryChanged(this, new DictionaryChangedEventArgs<TKey, TValue>(key, value, type));

            return true;
        }

        private bool RaiseDictionaryChangedEvent(Dictionary<TKey, TValue> items, ChangeType type)
        {
            if (_suspendEventCount > 0)
            {
                SaveLastEvent(default(TKey), default(TValue), items, type);
                return false;
            }

            if (DictionaryChanged != null)
                DictionaryChanged(this, new DictionaryChangedEventArgs<TKey, TValue>(items, type));

            return true;
        }

        [field: NonSerialized]
        public event EventHandler<DictionaryChangedEventArgs<TKey, TValue>> BeforeDictionaryChanging;

        /// <summary>
        /// While suspended, the before args are recorded like a finished change. The changed event
        /// that follows overwrites them, so only the after state is kept.
        /// </summary>
        private void RaiseBeforeDictionaryChangingEvent(DictionaryChangedEventArgs<TKey, TValue> args)
        {
            if (_suspendEventCount > 0)
            {
                SaveLastEvent(args.Key, args.Value, args.Items, args.ChangeType);
                return;
            }

            if (BeforeDictionaryChanging != null)
                BeforeDictionaryChanging(this, args);
        }

        private void SaveLastEvent(TKey key, TValue value, Dictionary<TKey, TValue> items, ChangeType changeType)
        {
            _lastRecordedKey = key;
            _lastRecordedValue = value;
            _lastRecordedItems = items;
            _lastRecordedChangeType = changeType;
        }

        #endregion

        #region IDictionary

        /// <summary>
        /// The before event fires before any check on whether the key exists.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            DictionaryChangedEventArgs<TKey, TValue> argsChanging = new DictionaryChangedEventArgs<TKey, TValue>(key, value, ChangeType.AddItem);
            RaiseBeforeDictionaryChangingEvent(argsChanging);

            if (argsChanging.Cancel)
                return;

            bool overwritten = false;
            // With OverwriteSameKey the value is replaced and the event still reports AddItem.
            // Without it, an existing key makes Dictionary.Add throw after
            // BeforeDictionaryChanging has already fired.
            if (OverwriteSameKey && ContainsKey(key))
            {
                _internalDictionary[key] = value;
                overwritten = true;
            }
            
            if (!overwritten)
            {
                _internalDictionary.Add(key, value);
            }

            RaiseDictionaryChangedEvent(key, value, ChangeType.AddItem);
        }

        public void Clear()
        {
            // The entries are copied out first so the args still hold them after the inner
            // dictionary is emptied. Clearing an empty dictionary still raises both events, with
            // an empty set.
            Dictionary<TKey, TValue> clearedItems = new Dictionary<TKey, TValue>();
            clearedItems.CopyFrom(_internalDictionary, 0, Count);

            DictionaryChangedEventArgs<TKey, TValue> argsChanging = new DictionaryChangedEventArgs<TKey, TValue>(clearedItems, ChangeType.ClearItems);
            RaiseBeforeDictionaryChangingEvent(argsChanging);

            if (argsChanging.Cancel)
                return;

            _internalDictionary.Clear();
            RaiseDictionaryChangedEvent(clearedItems, ChangeType.ClearItems);
        }

        public bool Remove(TKey key)
        {
            TValue value;
            // A missing key returns false with no events. The current value is looked up first so
            // the args can carry it.
            if (!_internalDictionary.TryGetValue(key, out value))
                return false;

            DictionaryChangedEventArgs<TKey, TValue> argsChanging = new DictionaryChangedEventArgs<TKey, TValue>(key, value, ChangeType.RemoveItem);
            RaiseBeforeDictionaryChangingEvent(argsChanging);

            if (argsChanging.Cancel)
                return false;

            bool isRemoved = _internalDictionary.Remove(key);

            if (isRemoved)
                RaiseDictionaryChangedEvent(key, value, ChangeType.RemoveItem);

            return isRemoved;
        }

        public bool ContainsKey(TKey key)
        {
            return _internalDictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _internalDictionary.TryGetValue(key, out value);
        }

        #endregion

        #region ICollection

        /// <summary>
        /// Like the other pair members, this adds without events and without the OverwriteSameKey
        /// rule.
        /// </summary>
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> keyValuePair)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_internalDictionary).Add(keyValuePair);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> keyValuePair)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_internalDictionary).Contains(keyValuePair);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> keyValuePair)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_internalDictionary).Remove(keyValuePair);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_internalDictionary).GetEnumerator();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_internalDictionary).CopyTo(array, arrayIndex);
        }

        IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)_internalDictionary).GetEnumerator();
        }

        #endregion

        #region IDictionary

        bool IDictionary.Contains(object key)
        {
            return ((IDictionary)_internalDictionary).Contains(key);
        }

        void IDictionary.Add(object key, object value)
        {
            ((IDictionary)_internalDictionary).Add(key, value);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return ((IDictionary)_internalDictionary).GetEnumerator();
        }

        void IDictionary.Remove(object key)
        {
            ((IDictionary)_internalDictionary).Remove(key);
        }

        #endregion

        #region ICollection

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)_internalDictionary).CopyTo(array, index);
        }
        #endregion

        #region IEnumerable

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)_internalDictionary).GetEnumerator();
        }

        #endregion

        #region ISerializable
        /// <summary>
        /// Writes only the inner dictionary's own data, its entries and comparer, into info;
        /// events, OverwriteSameKey and the suspend state are not written.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            _internalDictionary.GetObjectData(info, context);
        }

        #endregion

        #region IDeserializationCallback
        /// <summary>
        /// Creates an empty inner dictionary if none exists, then lets it finish its own
        /// deserialization.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            if (_internalDictionary == null)
                _internalDictionary = new Dictionary<TKey, TValue>();

            _internalDictionary.OnDeserialization(sender);
        }
        #endregion
    }
}
