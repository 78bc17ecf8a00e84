/*
 * First-in first-out queue of fetch jobs. Instead of adding a new job, it folds it into the first
 * queued job whose range overlaps or touches it.
 */
using System.Collections.Generic;

namespace Solrilor.TransPC.Devices.Api2.Internal
{
    internal class MetaDataFetchQueue
    {
        Queue<MetaDataFetchJob> _list = new Queue<MetaDataFetchJob>();

        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// A merged job is dropped; the queued job is widened in place and keeps its position.
        /// </summary>
        public void Enqueue(MetaDataFetchJob job)
        {
            foreach (MetaDataFetchJob mdff in _list)
            {
                if (mdff.CanBeMergedWith(job))
                {
                    mdff.MergeWith(job);
                    return;
                }
            }
            _list.Enqueue(job);
        }

        public MetaDataFetchJob Dequeue()
        {
            // Returns null instead of throwing when the queue is empty.
            if (_list.Count == 0)
                return null;
            return _list.Dequeue();
        }
    }
}
