using System;
using System.Collections.Generic;

namespace Solrilor.SignalProcessing.VirtualArray.Functions
{
	/// <summary>
	/// Abstract class for implementing recursive accumulating functions.
	/// To define an accumulating function, implement the Calculate function,
	/// which takes a state object (output from the last block generation,
	/// or null), data, and requested size, and produces a new state object
	/// and an output value.
	/// </summary>
	/// <typeparam name="T">The element type</typeparam>
    public abstract class AccumulatingFunction<T> : ReadOnlyDataSource<T>
	{
		/// <summary>
		/// Blocks are about the square root of the operand length, at least 8192, and a power of
		/// two. For 100 million items the square root is 10000, so the block size is 16384.
		/// </summary>
		readonly int blockSize;

		/// <summary>
		/// states[k] is the input state for block k; states[0] is null. The list only grows, so
		/// later blocks never recompute earlier prefixes.
		/// </summary>
		readonly List<object> states = new List<object>();

		VirtualArrayBuffer<T> currentBuffer;
		/// <summary>
		/// Two blocks are kept, so a reader that moves back and forth across one boundary does not
		/// trigger a recompute.
		/// </summary>
		VirtualArrayBuffer<T> previousBuffer;

		int currentBlockNr = -1;
		readonly object mutex = new object();


		readonly VirtualArray<T> operand;

		public AccumulatingFunction(VirtualArray<T> operand) {
			this.operand = operand.AsZeroBased();

			double blockSizeF = Math.Sqrt(operand.Length);

			// Round up to nearest power of two
			int bs = 8 << 10;
			while (bs < blockSizeF) { bs <<= 1; }

			blockSize = bs;
		}

		public override long Length { get { return operand.Length; } }

        public override bool FixedLength { get { return true; } set {} }

		public override VirtualArrayBuffer<T> GetBuffer(long index) {
			ShouldAbort();
			if (index < 0 || index >= Length) { throw new ArgumentOutOfRangeException("index", "index exceeds range of data"); }

			// The lock covers the state list and both cached buffers, so concurrent callers share
			// the results of one computation.
			lock (mutex) {
				// Another thread may be calculating the same function.
				// In that case we can avoid unecessary calculations by just using its results.
				if (currentBuffer != null && currentBuffer.ContainsDataIndex(index)) {
					return currentBuffer;
				}
				if (previousBuffer != null && previousBuffer.ContainsDataIndex(index)) {
					return previousBuffer;
				}

				ComputeBuffer(index);
                return currentBuffer;
            }
		}

		private void ComputeBuffer(long index) {
			// Calculate the state for this block
			int blockNr = (int)(index / blockSize);
			if (states.Count == 0) { states.Add(null); } // First block state is null

			if (blockNr != currentBlockNr) { // Otherwise we already have state

				// Compute all blocks up till current one, generate states
				while (blockNr > states.Count - 1) {
					// Blocks before the target are computed in order, only to produce their output
					// states; their data buffers are thrown away.
					object state = ComputeBlock(states.Count - 1, states[states.Count - 1]);
					states.Add(state);
				}

				#region Cache previous state
				object currentState = ComputeBlock(blockNr, states[blockNr]);
				// The state after the target block is stored only if it is the next one missing,
				// so the list stays contiguous.
				if (blockNr == states.Count - 1) {
					states.Add(currentState);
				}
				#endregion
			}
		}

		private object ComputeBlock(int blockNr, object inState) {
			// The cast to long comes before the multiply, so large block numbers do not overflow
			// int.
			long startIndex = (long)blockNr * blockSize;
			// The last block may be shorter than blockSize.
			int count = (int)Math.Min(blockSize, Length - startIndex);

			T[] dataIn = new T[count];
			operand.CopyTo(startIndex, dataIn, 0, count);

			// Calculate data and create buffer
			var dataOut = new T[count];
			object state = Calculate(inState, dataIn, dataOut, count);

			previousBuffer = currentBuffer;
			currentBuffer = new VirtualArrayBuffer<T>(dataOut, startIndex, count);

			// Update state variables
			currentBlockNr = blockNr;

			return state;
		}

		protected abstract object Calculate(object stateIn, T[] dataIn, T[] dataout, int count);

		public override long CacheSize { get { return blockSize; } }
	}
}
