/*
 * Presents a list of data sources as one continuous data source whose indexes run through each
 * part in turn. The constructor wraps each non-empty part in a VirtualArray placed at its running
 * offset. GetBuffer finds the part that covers a requested index and shifts that part's buffer to
 * concatenated indexes. When AbortFunction is set, it is polled on each step of the part scan.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.SignalProcessing.VirtualArray.Functions
{
	/// <summary>
	/// Construct a data source by concatenating several data sources.
	/// </summary>
	/// <typeparam name="T">The element type</typeparam>
	public class Concatenation<T> : IDataSource<T>, IDisposable
	{
		readonly long totalLength;
		readonly List<VirtualArray<T>> parts;

        Func<bool> _abortFunc;

		public Concatenation(params IDataSource<T>[] parts)
			: this((IEnumerable<IDataSource<T>>)parts) {
		}


		/// <summary>
		/// Construct a data source by concatenating several data sources.
		/// </summary>
		/// <param name="parts">The data sources to concatenate</param>
		public Concatenation(IEnumerable<IDataSource<T>> parts)  {
			totalLength = 0;
			this.parts = new List<VirtualArray<T>>();

			// index is the offset where the next part starts. Parts with a length of zero or less
			// are dropped, so the bounds stay contiguous: lengths 100, 0, 50 give parts covering
			// 0..99 and 100..149.
			long index = 0;
			foreach (var p in parts) {
				var length = p.Length;
				if (length > 0) {
					this.parts.Add(new VirtualArray<T>(p, index));
					index += length;
					totalLength += length;
				}
			}
		}

        public long Length
        {
            get { return totalLength; }
        }

        public bool FixedLength { get; set; }

        public VirtualArrayBuffer<T> GetBuffer(long index)
        {
			if (index < 0 || index >= Length) { throw new ArgumentOutOfRangeException("index", "index exceeds range of data"); }

			foreach (var p in parts) {
				ShouldAbort();
				if (p.LowerBound <= index && index <= p.UpperBound) {
					// The part is asked for the offset within itself, and the returned buffer's
					// StartIndex is shifted back up by LowerBound. With the parts above, index 120
					// asks the second part for offset 20.
					var b = p.GetBuffer(index - p.LowerBound);
					return new VirtualArrayBuffer<T>(b.BufferArray, b.StartIndex + p.LowerBound, b.Length);
				}
			}

			throw new InvalidOperationException();
        }

		public override string ToString() {
			return string.Format("{0}(Length {1})({2} parts)", GetType().Name, Length, parts.Count);
		}


        #region IDataSource<T> Members

        public bool IsReadOnly
        {
            get { return false; }
        }


        public long CacheSize
        {
            get { return -1; }
        }

        public Func<bool> AbortFunction
        {
            get
            {
                return _abortFunc;
            }
            set
            {
                _abortFunc = value;
            }
        }

        private void ShouldAbort()
        {
            if (AbortFunction != null && AbortFunction.Invoke())
                throw new OperationCanceledException();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
