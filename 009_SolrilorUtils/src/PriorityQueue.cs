/*
 * Keeps items in an array laid out as an implicit binary heap ordered by a caller-supplied
 * comparison, so the item that compares smallest sits at index 0, where Top reads it and Pop
 * removes it. Add places a new item in the first free slot and BubbleUp moves it toward the root.
 * Pop and Remove fill the vacated slot through TrickleDown, which walks the hole down along
 * smaller children and then calls BubbleUp to settle the moved item. Add, Pop and Clear increment
 * a version counter that the nested enumerator checks. Enumeration, Contains, CopyTo and ToArray
 * walk the array in storage order, not priority order.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.Utils
{
    // Implemented as a binary min-heap 
    [Serializable]
    public class PriorityQueue<T> : ICollection<T>
    {
        /// <summary>
        /// A negative result means the first argument belongs nearer the top; the heap keeps every
        /// parent comparing less than or equal to its children.
        /// </summary>
        Comparison<T> compare;
        /// <summary>
        /// Only the first count slots hold items, and the array length may exceed count.
        /// </summary>
        T[] heap;
        int count;
        /// <summary>
        /// Add, Pop and Clear increment it; an enumerator captures it at creation and throws if it
        /// later differs.
        /// </summary>
        int version;

        public PriorityQueue(Comparison<T> comparison)
        {
            compare = comparison;
            version = 0;
            // Clear allocates the initial array, so heap is never null after construction; it also
            // raises version from 0 to 1.
            Clear();
        }

        public void Add(T item)
        {
            // Capacity goes from 15 to 31 to 63 through GrowHeap, so lengths stay of the form 2^k
            // − 1 and each growth adds exactly one full tree row.
            if (count >= heap.Length)
            {
                GrowHeap();
            }
            count = count + 1;
            // The new item starts at index count − 1, and BubbleUp lifts it past parents that
            // compare greater.
            BubbleUp(count - 1, item);
            version = version + 1;
        }

        public T Top
        {
            get
            {
                if (count < 1)
                {
                    throw new InvalidOperationException();
                }
                return heap[0];
            }
        }

        public T Pop()
        {
            // Reading Top first throws InvalidOperationException on an empty queue, before count
            // is changed.
            T popped = Top;
            count = count - 1;
            // The last item, now just past the new count, is reinserted starting from the root's
            // vacated slot.
            TrickleDown(0, heap[count]);
            version = version + 1;
            return popped;
        }

        public int Count
        {
            get
            {
                return count;
            }
        }

        public void Clear()
        {
            // Initially add room for 15 items.
            heap = new T[15];
            count = 0;
            version = version + 1;
        }

        public bool Contains(T item)
        {
            for (int i = 0; i < count; i++)
            {
                // Uses object.Equals rather than the comparison, so an item that only compares
                // equal to another is not found.
                if (object.Equals(heap[i], item))
                {
                    return true;
                }
            }
            return false;
        }

        public bool Remove(T item)
        {
            for (int i = 0; i < count; i++)
            {
                if (object.Equals(heap[i], item))
                {
                    // Removes the first match in array order; the last item fills that slot, and
                    // TrickleDown followed by BubbleUp can move it either down or up.
                    count = count - 1;
                    TrickleDown(i, heap[count]);
                    return true;
                }
            }
            return false;
        }

        public void CopyTo(T[] array, int index)
        {
            Array.Copy(heap, 0, array, index, count);
        }

        public T[] ToArray()
        {
            T[] array = new T[count];
            Array.Copy(heap, array, count);
            return array;
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new PriorityQueueEnumerator(this);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new PriorityQueueEnumerator(this);
        }

        private void BubbleUp(int index, T x)
        {
            // For index 5 the parent is (5 − 1) / 2 = 2; the children of i are 2i + 1 and 2i + 2.
            int parent = (index - 1) / 2;
            // Parents that compare greater are shifted down into the hole instead of being
            // swapped, so x is written only once, at its final slot.
            while (index > 0 && compare(heap[parent], x) > 0)
            {
                heap[index] = heap[parent];
                index = parent;
                parent = (index - 1) / 2;
            }
            heap[index] = x;
        }

        private void TrickleDown(int index, T x)
        {
            // The hole sinks to a leaf by always following the smaller child, without comparing
            // against x. With count 6 and the hole at 0, children 1 and 2 are compared, then the
            // chosen child's children, until 2i + 1 reaches count.
            int child = 2 * index + 1;
            while (child < count)
            {
                if (child + 1 < count && compare(heap[child], heap[child + 1]) > 0)
                {
                    child = child + 1;
                }
                heap[index] = heap[child];
                index = child;
                child = 2 * index + 1;
            }
            // BubbleUp then lifts x from that leaf to its proper height, which also handles
            // Remove, where x may belong above the starting index.
            BubbleUp(index, x);
        }

        private void GrowHeap()
        {
            int newSize = 2 * heap.Length + 1;
            Array.Resize(ref heap, newSize);
        }

        private class PriorityQueueEnumerator : IEnumerator<T>
        {
            private int index;
            private PriorityQueue<T> pq;
            private int version;
            private T current;
            private bool currentValid;

            public PriorityQueueEnumerator(PriorityQueue<T> pq)
            {
                this.pq = pq;
                // Snapshot of the queue's version; a later Add, Pop or Clear makes MoveNext and
                // Reset throw.
                version = pq.version;
                Reset();
            }

            public void Reset()
            {
                checkVersion();
                index = -1;
                currentValid = false;
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public T Current
            {
                get
                {
                    if (!currentValid)
                    {
                        throw new InvalidOperationException();
                    }
                    return current;
                }
            }

            public bool MoveNext()
            {
                checkVersion();
                // True while another slot exists below count; on an empty queue index + 1 is 0,
                // which equals count, so the first call returns false.
                currentValid = (!((index + 1) == pq.count));
                if (currentValid)
                {
                    index++;
                    // Values come straight from the backing array in heap layout, so they are not
                    // sorted.
                    current = pq.heap[index];
                }
                return currentValid;
            }

            #region IDisposable Members

            public void Dispose()
            {
            }
            #endregion IDisposable Members

            private void checkVersion()
            {
                if (version != pq.version)
                {
                    throw new InvalidOperationException();
                }
            }
        }

    }
}
