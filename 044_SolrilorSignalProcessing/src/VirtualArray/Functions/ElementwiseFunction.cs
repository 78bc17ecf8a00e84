/*
 * Defines two cached data sources that apply a function to each block of an operand when the
 * CacheDataSource base asks for data through Read. The single-type version copies operand values
 * into the output buffer and transforms them in place. The two-type version reads the operand into
 * a separate TIn array and writes converted values into the output buffer. Each version has an
 * element overload that wraps a per-element function in a loop over the block.
 */
using System;

namespace Solrilor.SignalProcessing.VirtualArray.Functions
{
    public class ElementwiseFunction<T> : CacheDataSource<T>
    {
        public delegate void BlockUnaryFunction(T[] data, int count);
        public delegate T ElementUnaryFunction(T x);

        readonly VirtualArray<T> _operand;
        readonly BlockUnaryFunction _function;

        public ElementwiseFunction(VirtualArray<T> operand, BlockUnaryFunction blockFunction)
            : base(32768)
        {
            // Zero-based so the data index handed to Read can be passed straight to CopyTo.
            _operand = operand.AsZeroBased();
            _function = blockFunction;
        }

        /// <summary>
        /// The block function receives the operand values in data and must overwrite them with
        /// results; only the first count entries are meaningful.
        /// </summary>
        public ElementwiseFunction(VirtualArray<T> operand, ElementUnaryFunction elementFunction) : this(operand, (T[] data, int count) 
            =>
            {
                for (int i = 0; i < count; i++)
                {
                    data[i] = elementFunction(data[i]);
                }
            })
        {
        }

        public override long Length { get { return _operand.Length; } }

        protected override void Read(long index, T[] buffer, int count)
        {
            _operand.CopyTo(index, buffer, 0, count);
            _function(buffer, count);
        }

        #region IDisposable Members

        public override void Dispose()
        {
            // Do nothing for now...
        }

        #endregion
    }


    public class ElementwiseFunction<T, TIn> : CacheDataSource<T>
    {
        public delegate void BlockUnaryFunction(T[] data, int count, TIn[] dataIn);
        public delegate T ElementUnaryFunction(TIn x);

        readonly VirtualArray<TIn> _operand;
        readonly BlockUnaryFunction _function;

        public ElementwiseFunction(VirtualArray<TIn> operand, BlockUnaryFunction blockFunction)
            : base(32768)
        {
            _operand = operand.AsZeroBased();
            _function = blockFunction;
        }

        public ElementwiseFunction(VirtualArray<TIn> operand, ElementUnaryFunction elementFunction)
            : this(operand, (T[] data, int count, TIn[] dataIn) =>
            {
                for (int i = 0; i < count; i++)
                {
                    data[i] = elementFunction(dataIn[i]);
                }
            })
        {
        }

        public override long Length { get { return _operand.Length; } }

        protected override void Read(long index, T[] buffer, int count)
        {
            // A new input array is allocated on each call, because the output buffer has a
            // different element type.
            var dataIn = new TIn[count];
            _operand.CopyTo(index, dataIn, 0, count);
            _function(buffer, count, dataIn);
        }

        #region IDisposable Members

        public override void Dispose()
        {
            // Do nothing for now...
        }

        #endregion
    }
}
