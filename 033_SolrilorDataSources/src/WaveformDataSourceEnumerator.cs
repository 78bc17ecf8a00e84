/*
 * Enumerates a data-source chain by index from its head, fetching each element through the chain's
 * indexer.
 */
namespace Solrilor.DataSources
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class WaveformDataSourceEnumerator : IEnumerator<WaveformDataSource>
    {
        private WaveformDataSource _FirstSource;
        /// <summary>
        /// Starts before the first element; the first MoveNext moves to 0.
        /// </summary>
        private int position = -1;

        public WaveformDataSourceEnumerator(WaveformDataSource FirstSource)
        {
            _FirstSource = FirstSource;
        }


        public void Dispose()
        {
        }

        public WaveformDataSource Current
        {
            get
            {
                try
                {
                    // Each access walks the drain links from the head again.
                    return _FirstSource[position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw;
                }
            }
        }

        Object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public bool MoveNext()
        {
            position++;
            // Count is read on every call, so the chain length is checked afresh each step.
            return (position < _FirstSource.Count);
        }

        public void Reset()
        {
            position = -1;
        }
    }
}
