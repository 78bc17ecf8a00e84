/*
 * Keeps a bounded first-in-first-out buffer of recent items. Enqueue appends an item and then
 * drops the oldest entries until the count is within Limit. EnqueueToTopIfExist moves an equal
 * item that is already present to the newest end instead of adding it twice. ToArray returns a
 * snapshot from oldest to newest, and the move operation rebuilds the queue from that snapshot.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Solrilor.Utils
{
    public class FixedSizedQueue<T>
    {
        ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();

        public FixedSizedQueue(int size)
        {
            Limit = size;
        }

        public int Limit { get; set; }

        public void EnqueueToTopIfExist(T obj)
        {
            if (obj == null)
            {
                return;
            }

            List<T> queueList = new List<T>(ToArray());

            int existingItemIndex = -1;
            for (int i = 0; i < queueList.Count; i++)
            {
                if (queueList[i].Equals(obj))
                {
                    existingItemIndex = i;
                    break;
                }
            }

            if (existingItemIndex >= 0)
            {
                T existingItem = queueList[existingItemIndex];
                queueList.RemoveAt(existingItemIndex);
                // Inserting at Count puts the item at the tail, so it becomes the newest and is
                // the last to be trimmed.
                queueList.Insert(queueList.Count, existingItem);

                _queue = new ConcurrentQueue<T>(queueList);
            }
            else
            {
                Enqueue(obj);
            }
        }

        public void Enqueue(T obj)
        {
            if (obj == null)
            {
                return;
            }

            _queue.Enqueue(obj);
            lock (this)
            {
                // With Limit 3 and the queue holding A, B, C, enqueuing D gives four items, and
                // one pass of the loop dequeues A.
                T throwaway;
                while (_queue.Count > Limit && _queue.TryDequeue(out throwaway)) ;
            }
        }

        public T[] ToArray()
        {
            return _queue.ToArray();
        }
    }
}
