using System;

namespace Solrilor.Utils
{
    /// <summary>
    /// Encapsulates an array of doubles. implements IArray
    /// </summary>
    public class DoubleArray : IArray<double>
    {
        /// <summary>
        /// Null until set by the array constructor or the Array setter. Length, the indexer and
        /// every operator dereference it, so one of those must run first.
        /// </summary>
        private double[] array;

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleArray"/> class.
        /// </summary>
        /// <remarks>
        /// Creates a new DoubleArray instance
        /// </remarks>
        public DoubleArray()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleArray" /> class.
        /// </summary>
        /// <param name="array">The array.</param>
        public DoubleArray(double[] array)
        {
            // Keeps the caller's reference rather than a copy, so later writes to that array show
            // through this wrapper and the reverse.
            this.array = array;
        }

        /// <summary>
        /// Gets or sets the array.
        /// </summary>
        /// <value>The array.</value>
        public double[] Array
        {
            // Returns the live backing array, which the operators read from directly.
            get { return array; }
            set { array = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Double"/> with the specified pos.
        /// </summary>
        /// <value>
        /// The index position
        /// </value>
        public double this[int pos]
            {
                // Indexes the backing array directly; out-of-range positions raise
                // IndexOutOfRangeException.
                get { return array[pos]; }
                set { array[pos] = value; }
            }

        /// <summary>
        /// Gets the length.
        /// </summary>
        /// <value>The length.</value>
        public int Length
        {
            get { return array.Length; }
        }

        /// <summary>
        /// Defines how two DoubleArrays are added
        /// Returns a new DoubleArray
        /// </summary>
        /// <param name="a">The first DoubleArray.</param>
        /// <param name="b">The second DoubleArray.</param>
        /// <returns>The added Values of every two values from the original DoubleArrays as new DoubleArray</returns>
        public static DoubleArray operator +(DoubleArray a, DoubleArray b)
        {
            // The result length is the shorter of the two inputs, and trailing elements of the
            // longer one are dropped. Lengths 5 and 3 give a 3-element result, and an empty
            // operand gives an empty result.
            int length = a.Length;
            if (a.Length < b.Length) length = a.Length;
            else if (a.Length > b.Length) length = b.Length;

            double[] newArray_ = new double[length];
            for (int idx_ = 0; idx_ < length; idx_++) newArray_[idx_] = a.Array[idx_] + b.Array[idx_];
            return new DoubleArray(newArray_);
        }

        /// <summary>
        /// Defines how a DoubleArray is added to a double value.
        /// Returns a new DoubleArray.
        /// </summary>
        /// <param name="a">The first DoubleArray.</param>
        /// <param name="b">The second double value.</param>
        /// <returns></returns>
        public static DoubleArray operator +(DoubleArray a, double b)
        {
            // Always allocates a new array of the same length; the operand itself is left
            // unchanged.
            double[] newArray_ = new double[a.Length];
            for (int idx_ = 0; idx_ < newArray_.Length; idx_++) newArray_[idx_] = a.Array[idx_] + b;
            return new DoubleArray(newArray_);
        }

        /// <summary>
        /// Defines how DoubleArrays are subtracted.
        /// Returns a new DoubleArray.
        /// </summary>
        /// <param name="a">The first DoubleArray.</param>
        /// <param name="b">The second DoubleArray.</param>
        /// <returns>The subtracted Values of every two values from the original DoubleArrys as new DoubleArray</returns>
        public static DoubleArray operator -(DoubleArray a, DoubleArray b)
        {
            // Same shortest-length rule as addition: {5,7,9} minus {1,2} gives {4,5}.
            int length = a.Length;
            if (a.Length < b.Length) length = a.Length;
            else if (a.Length > b.Length) length = b.Length;

            double[] newArray_ = new double[length];
            for (int idx_ = 0; idx_ < length; idx_++) newArray_[idx_] = a.Array[idx_] - b.Array[idx_];
            return new DoubleArray(newArray_);
        }

        /// <summary>
        /// Defines how a double value is subtracted from a DoubleArray.
        /// </summary>
        /// <param name="a">The first DoubleArray.</param>
        /// <param name="b">The second double value.</param>
        /// <returns></returns>
        public static DoubleArray operator -(DoubleArray a, double b)
        {
            double[] newArray_ = new double[a.Length];
            for (int idx_ = 0; idx_ < newArray_.Length; idx_++) newArray_[idx_] = a.Array[idx_] - b;
            return new DoubleArray(newArray_);
        }

        /// <summary>
        /// Defines how DoubleArrays are multiplied.
        /// </summary>
        /// <param name="a">The first DoubleArray.</param>
        /// <param name="b">The second DoubleArray.</param>
        /// <returns>The multiplied Values of every two values from the original DoubleArrays as new DoubleArray</returns>
        public static DoubleArray operator *(DoubleArray a, DoubleArray b)
        {
            // Shortest-length rule again: {2,3} times {4,5,6} gives {8,15}.
            int length = a.Length;
            if (a.Length < b.Length) length = a.Length;
            else if (a.Length > b.Length) length = b.Length;

            double[] newArray_ = new double[length];
            for (int idx_ = 0; idx_ < length; idx_++) newArray_[idx_] = a.Array[idx_] * b.Array[idx_];
            return new DoubleArray(newArray_);
        }

        /// <summary>
        /// Defines how a DoubleArray is multiplied with a double value.
        /// </summary>
        /// <param name="a">The first DoubleArray.</param>
        /// <param name="b">The second double value.</param>
        /// <returns></returns>
        public static DoubleArray operator *(DoubleArray a, double b)
        {
            double[] newArray_ = new double[a.Length];
            for (int idx_ = 0; idx_ < newArray_.Length; idx_++) newArray_[idx_] = a.Array[idx_] * b;
            return new DoubleArray(newArray_);
        }

        /// <summary>
        /// Defines how DoubleArrays are divided.
        /// </summary>
        /// <param name="a">The first DoubleArray.</param>
        /// <param name="b">The second DoubleArray.</param>
        /// <returns>The divided Values of every two values from the original DoubleArrays as new DoubleArray</returns>
        public static DoubleArray operator /(DoubleArray a, DoubleArray b)
        {
            // Shortest-length rule. Division follows IEEE double rules, so a zero divisor yields
            // Infinity or NaN instead of throwing: {1,0} / {0,0} gives {Infinity, NaN}.
            int length = a.Length;
            if (a.Length < b.Length) length = a.Length;
            else if (a.Length > b.Length) length = b.Length;

            double[] newArray_ = new double[length];
            for (int idx_ = 0; idx_ < length; idx_++) newArray_[idx_] = a.Array[idx_] / b.Array[idx_];
            return new DoubleArray(newArray_);
        }

        /// <summary>
        /// Defines how a DoubleArray is divided by a double value.
        /// </summary>
        /// <param name="a">The first DoubleArray.</param>
        /// <param name="b">The second double value.</param>
        /// <returns></returns>
        public static DoubleArray operator /(DoubleArray a, double b)
        {
            // A zero divisor gives Infinity, -Infinity or NaN for each element rather than an
            // exception.
            double[] newArray_ = new double[a.Length];
            for (int idx_ = 0; idx_ < newArray_.Length; idx_++) newArray_[idx_] = a.Array[idx_] / b;
            return new DoubleArray(newArray_);
        }

        /// <summary>
        /// Slices the backing array through ArrayHelper, passing start and length through
        /// unchanged.
        /// </summary>
        public double[] Slice(long start, long length)
        {
            return ArrayHelper.Slice<double>(this.array, start, length);
        }
    }
}
