/*
 * Combines two virtual arrays element by element into a cached data source whose length is that of
 * the shorter operand. Read loads a block from each operand and passes both to a block function
 * that writes the results.
 */
using System;

namespace Solrilor.SignalProcessing.VirtualArray.Functions
{
    public class PairwiseElementFunction<T> : CacheDataSource<T>
    {
        public delegate void BlockBinaryFunction(T[] first, T[] second, T[] result, int count);
        public delegate T ElementBinaryFunction(T x, T y);

        readonly VirtualArray<T> operand1;
        readonly VirtualArray<T> operand2;
        readonly BlockBinaryFunction function;

        public PairwiseElementFunction(VirtualArray<T> operand1, VirtualArray<T> operand2, BlockBinaryFunction blockFunction)
            : base(32768)
        {
            this.operand1 = operand1.AsZeroBased();
            this.operand2 = operand2.AsZeroBased();
            this.function = blockFunction;
        }

        public PairwiseElementFunction(VirtualArray<T> operand1, VirtualArray<T> operand2, ElementBinaryFunction elementFunction) 
            : this(operand1, operand2, (T[] first, T[] second, T[] result, int count) =>
            {
                for (int i = 0; i < count; i++)
                {
                    result[i] = elementFunction(first[i], second[i]);
                }
            } )
        {
        }

        public override long Length { get { return Math.Min(operand1.Length, operand2.Length); } }

        protected override void Read(long index, T[] buffer, int count)
		{
            // The first operand is read straight into the output buffer, which is also passed as
            // result. A block function must therefore accept result being the same array as first
            // and read first[i] before overwriting it.
            operand1.CopyTo(index, buffer, 0, count);
            var buffer2 = new T[count];
            operand2.CopyTo(index, buffer2, 0, count);

            function(buffer, buffer2, buffer, count);
        }

        #region IDisposable Members

        public override void Dispose()
        {
            // Do nothing for now...
        }

        #endregion
    }
}
