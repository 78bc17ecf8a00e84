using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.Utils
{
    /// <summary>
    /// A Recently Loaded files List which saves some items in a case 
    /// the user wants to remember what was loaded before or other stuff.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RecentlyLoadedFiles<T>
    {

        List<T> _CircularBuffer;
        /// <summary>
        /// The constructor overwrites this default. Trimming happens only when Count exceeds
        /// capacity, before the insert, so the list can hold capacity + 1 items. With capacity 3 it
        /// settles at 4 entries.
        /// </summary>
        int capacity = 32;

        public RecentlyLoadedFiles(int capacity)
        {
            this.capacity = capacity;
            this._CircularBuffer = new List<T>(capacity);
        }

        /// <summary>
        /// Add a File to the list.
        /// </summary>
        /// <param name="item"></param>
        public void AddFile(T item)
        {
            // Trimming runs before the duplicate check, so re-adding an item to a full list can
            // still drop the oldest entry.
            if (this.CircularBuffer.Count > capacity)
            {
                this.CircularBuffer.RemoveAt(this.CircularBuffer.Count - 1);
            }

            if (this.CircularBuffer.Contains(item))
            {
                this.CircularBuffer.Remove(item);
            }

            // Newest first; a duplicate, found by Equals, moves to the front.
            this.CircularBuffer.Insert(0, item);
        }

        public void AddItem(T item)
        {
            if (this.CircularBuffer.Count > capacity)
            {
                this.CircularBuffer.RemoveAt(this.CircularBuffer.Count - 1);
            }

            // Appends at the end, which is also the end trimmed when the list is full.
            this.CircularBuffer.Add(item);
        }

        public List<T> CircularBuffer
        {
            get
            {
                return _CircularBuffer;
            }
        }

        public int Capacity
        {
            get
            {
                return this.capacity;
            }
        }
    }
}
