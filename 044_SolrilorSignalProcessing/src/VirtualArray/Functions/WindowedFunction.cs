using System;

namespace Solrilor.SignalProcessing.VirtualArray.Functions
{
	public class WindowedFunction<T>
        : CacheDataSource<T>
	{
		readonly VirtualArray<T> operand;
		int windowSizeLeft, windowSizeRight;
		Function function;

		/// <summary>
		/// Delegate that represents a function that computes an output value for t, given input values for t-windowSizeLeft
		/// up to t+windowSizeRight.
		/// </summary>
		/// <param name="dataIn">The array of input values to process</param>
		/// <param name="offset">The index in the input array where the first value of interest is.</param>
		/// <param name="dataOut">The buffer that the output should be written to.</param>
		/// <param name="count">The number of values to process (output buffer size)</param>
		public delegate void Function(T[] dataIn, int offset, T[] dataOut, int count);


		public WindowedFunction(VirtualArray<T> operand, int windowSizeLeft, int windowSizeRight, Function function)
			: this(operand, windowSizeLeft, windowSizeRight) {
			this.function = function;
		}


		/// <summary>
		/// Output index t lines up with input t + windowSizeLeft, so each side loses its window
		/// margin. The length is never below 0.
		/// </summary>
		public override long Length { get { return Math.Max(0, operand.Length - windowSizeLeft - windowSizeRight); } }


		/// <summary>
		/// The size of the window, including aligned input and output values.
		/// </summary>
        public int WindowSize { get { return WindowSizeLeft + WindowSizeRight + 1; } }
		public int WindowSizeLeft { get { return windowSizeLeft; } protected set { windowSizeLeft = value; } }
        public int WindowSizeRight { get { return windowSizeRight; } protected set { windowSizeRight = value; } }


		/// <summary>
		/// Negative window sizes are rejected here, but the protected setters below do not check
		/// them.
		/// </summary>
		protected WindowedFunction(VirtualArray<T> operand, int windowSizeLeft, int windowSizeRight)
			: this(operand) {
			if (windowSizeLeft < 0) { throw new ArgumentOutOfRangeException("windowSizeLeft", "Must be >= 0."); }
			if (windowSizeRight < 0) { throw new ArgumentOutOfRangeException("windowSizeRight", "Must be >= 0."); }

			this.windowSizeLeft = windowSizeLeft;
			this.windowSizeRight = windowSizeRight;
		}

		
		/// <summary>
		/// This constructor is for use in derived classes that want to set windowSize and function as part of their own construction. 
		/// </summary>
		protected WindowedFunction(VirtualArray<T> operand)
            : base(32768)
		{
			this.operand = operand.AsZeroBased();
		}

		protected void SetFunction(Function blockFunction) {
			this.function = blockFunction;
		}


		protected override void Read(long index, T[] buffer, int count)
		{
			// Input for count outputs also needs windowSizeLeft samples before and windowSizeRight
			// samples after; for count 100 with windows of 2 and 3 that is 105 inputs.
			var outputSize = count + windowSizeLeft + windowSizeRight;
			var outputBuffer = new T[outputSize];
			operand.CopyTo(index, outputBuffer, 0, outputSize);

			// The offset tells the function where the input aligned with the first output sits in
			// the input buffer.
			function(outputBuffer, windowSizeLeft, buffer, count);
		}

        #region IDisposable Members

        public override void Dispose()
        {
            // Do nothing for now...
        }

        #endregion
    }
}
