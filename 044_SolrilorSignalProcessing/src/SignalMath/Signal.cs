using System;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.SignalMath
{
    /// <summary>
    /// Contains methods for creating and manipulating signals.
    /// </summary>
    public static partial class Signal
    {
        #region Functions

        /// <summary>
        /// Wraps a block function that overwrites its buffer in place; the result keeps the lower
        /// bound of a.
        /// </summary>
        private static VirtualArray<double> Unary(VirtualArray<double> a, ElementwiseFunction<double>.BlockUnaryFunction function)
        {
            return new VirtualArray<double>(new ElementwiseFunction<double>(a, function), a.LowerBound);
        }

        /// <summary>
        /// Wraps a block function over pairs of samples; the result keeps the lower bound of a.
        /// </summary>
        private static VirtualArray<double> Binary(VirtualArray<double> a, VirtualArray<double> b, PairwiseElementFunction<double>.BlockBinaryFunction function)
        {
            return new VirtualArray<double>(new PairwiseElementFunction<double>(a, b, function), a.LowerBound);
        }

        /// <summary>
        /// Calculates the sum of a signal and a constant: a + b
        /// </summary>
        /// <param name="a">First signal</param>
        /// <param name="b">Constant value</param>
        /// <returns></returns>
        public static VirtualArray<double> Add( VirtualArray<double> a, double b)
        {
            return Unary(a, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = data[i] + b;
            });
        }

        /// <summary>
        /// Calculates the sum of a constant and a signal: a + b
        /// </summary>
        /// <param name="a">Constant value</param>
        /// <param name="b">Second signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Add(    double a, VirtualArray<double> b )
        {
            return Unary(b, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = a + data[i];
            });
        }

        /// <summary>
        /// Adds two signals: a + b
        /// </summary>
        /// <param name="a">First signal </param>
        /// <param name="b">Second signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Add( VirtualArray<double> a, VirtualArray<double> b)
        {
            return Binary(a, b, (first, second, result, count) =>
            {
                for (int i = 0; i < count; ++i)
                    result[i] = first[i] + second[i];
            });
        }

        /// <summary>
        /// Adds a signal to itself: 2 * a
        /// </summary>
        /// <param name="a">Signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Sum( VirtualArray<double> a )
        {
            // Despite the name this doubles every sample; use SumUp for a total.
            return Add(a, a);
        }

        /// <summary>
        /// Inverts each sample value: -a
        /// </summary>
        /// <param name="a">Signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Negate( VirtualArray<double> a)
        {
            return Unary(a, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = -data[i];
            });
        }

        /// <summary>
        /// Subtracts a constant from a signal: a - b
        /// </summary>
        /// <param name="a">Signal</param>
        /// <param name="b">Constant</param>
        /// <returns></returns>
        public static VirtualArray<double> Subtract( VirtualArray<double> a, double b)
        {
            return Unary(a, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = data[i] - b;
            });
        }

        /// <summary>
        /// Subtracts a signal from a constant: a - b
        /// </summary>
        /// <param name="a">Constant</param>
        /// <param name="b">Signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Subtract(double a, VirtualArray<double> b)
        {
            return Unary(b, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = a - data[i];
            });
        }

        /// <summary>
        /// Subtracts the second signal from the first: a - b
        /// </summary>
        /// <param name="a">First signal</param>
        /// <param name="b">Second signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Subtract(VirtualArray<double> a, VirtualArray<double> b)
        {
            return Binary(a, b, (first, second, result, count) =>
            {
                for (int i = 0; i < count; ++i)
                    result[i] = first[i] - second[i];
            });
        }

        /// <summary>
        /// Sets the value at a given position.
        /// </summary>
        /// <param name="a">Signal</param>
        /// <param name="b">Value</param>
        /// <param name="index">Index</param>
        /// <returns></returns>
        public static VirtualArray<double> SetValue(VirtualArray<double> a, double b, int index)
        {
            VirtualArray<double> source = a.AsZeroBased();
            return new VirtualArray<double>(new ComputedData<double>(a.Length, (start, data, count) =>
            {
                // index counts from the first sample of the signal, so only the block holding it changes.
                source.CopyTo(start, data, 0, count);
                if (index >= start && index < start + count)
                    data[index - start] = b;
            }), a.LowerBound);
        }

        /// <summary>
        /// Multiplies a signal with a constant: a * b
        /// </summary>
        /// <param name="a">Signal</param>
        /// <param name="b">Constant</param>
        /// <returns></returns>
        public static VirtualArray<double> Multiply(VirtualArray<double> a, double b)
        {
            return Unary(a, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = data[i] * b;
            });
        }

        /// <summary>
        /// Multiplies a constant with a signal: a * b
        /// </summary>
        /// <param name="a">Constant</param>
        /// <param name="b">Signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Multiply(double a, VirtualArray<double> b)
        {
            return Unary(b, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = a * data[i];
            });
        }

        /// <summary>
        /// Multiplies two signals: a * b
        /// </summary>
        /// <param name="a">First signal</param>
        /// <param name="b">Second signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Multiply(VirtualArray<double> a, VirtualArray<double> b)
        {
            return Binary(a, b, (first, second, result, count) =>
            {
                for (int i = 0; i < count; ++i)
                    result[i] = first[i] * second[i];
            });
        }

        /// <summary>
        /// Divides a signal through a constant: a / b
        /// </summary>
        /// <param name="a">Signal</param>
        /// <param name="b">Constant</param>
        /// <returns></returns>
        public static VirtualArray<double> Divide(VirtualArray<double> a, double b)
        {
            return Unary(a, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = data[i] / b;
            });
        }

        /// <summary>
        /// Divides a constant through a signal: a / b
        /// </summary>
        /// <param name="a">Constant</param>
        /// <param name="b">Signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Divide(double a, VirtualArray<double> b)
        {
            return Unary(b, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = a / data[i];
            });
        }

        /// <summary>
        /// Divides two signals: a / b
        /// </summary>
        /// <param name="a">First signal</param>
        /// <param name="b">Second signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Divide(VirtualArray<double> a, VirtualArray<double> b)
        {
            return Binary(a, b, (first, second, result, count) =>
            {
                for (int i = 0; i < count; ++i)
                    result[i] = first[i] / second[i];
            });
        }

        /// <summary>
        /// Calculates the remainder of a division of a signal by a constant: a % b.
        /// </summary>
        /// <remarks>
        /// The result has the sign of the dividend.
        /// </remarks>
        /// <param name="a">Signal</param>
        /// <param name="b">Constant</param>
        /// <returns></returns>
        public static VirtualArray<double> Modulo(VirtualArray<double> a, double b)
        {
            // Uses the C# remainder, so -7 % 3 gives -1, not 2.
            return Unary(a, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = data[i] % b;
            });
        }

        /// <summary>
        /// Calculates the remainder of a division of a constant by a signal: a % b
        /// </summary>
        /// <remarks>
        /// The result has the sign of the dividend.
        /// </remarks>
        /// <param name="a">Constant</param>
        /// <param name="b">Signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Modulo(double a, VirtualArray<double> b)
        {
            return Unary(b, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = a % data[i];
            });
        }

        /// <summary>
        /// Calculates the remainder of a division of two signals: a % b
        /// </summary>
        /// <remarks>
        /// The result has the sign of the dividend.
        /// </remarks>
        /// <param name="a">First signal</param>
        /// <param name="b">Second signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Modulo(VirtualArray<double> a, VirtualArray<double> b)
        {
            return Binary(a, b, (first, second, result, count) =>
            {
                for (int i = 0; i < count; ++i)
                    result[i] = first[i] % second[i];
            });
        }

        /// <summary>
        /// Calculates the absolute of each sample value
        /// </summary>
        /// <param name="a">Signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Abs(VirtualArray<double> a)
        {
            return Unary(a, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = Math.Abs(data[i]);
            });
        }

        /// <summary>
        /// Calculates the square root of each sample value
        /// </summary>
        /// <param name="a">Signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Sqrt(VirtualArray<double> a)
        {
            return Unary(a, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = Math.Sqrt(data[i]);
            });
        }

        /// <summary>
        /// Raises each sample value to the power of a constant: a ^ b
        /// </summary>
        /// <remarks>
        /// If a is zero and b is positive, then the output is plus zero.
        /// If a is zero and b is negative, then the output is PositiveInfinity.
        /// If a is NaN, then the output is NaN.
        /// If a is any value except 1 and b is NaN, the output is NaN.
        /// If a is any value including NaN and b is zero, the output is 1.
        /// If the absolute value of a is less than 1 and b is NegativeInfinity, then the output is PositiveInfinity.
        /// If the absolute value of a is greater than 1 and b is NegativeInfinity, then the output is plus zero.
        /// If the absolute value of a is less than 1 and b is PositiveInfinity, then the output is plus zero.
        /// If the absolute value of a is greater than 1 and b is PositiveInfinity, then the output is PositiveInfinity.
        /// If a is PositiveInfinity and b is less than zero, then the output is plus zero.
        /// If a is PositiveInfinity and b is greater than zero, then the output is PositiveInfinity.
        /// If a is NegativeInfinity and b is less than zero, then the output is plus zero.
        /// If a is NegativeInfinity and b is greater than zero, then the output is PositiveInfinity.
        /// If a is less than zero and b is a value other than an integral value, then the output is NaN.
        /// </remarks>
        /// <param name="a">Signal</param>
        /// <param name="b">Constant</param>
        /// <returns></returns>
        public static VirtualArray<double> Power(VirtualArray<double> a, double b)
        {
            return Unary(a, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = Math.Pow(data[i], b);
            });
        }

        /// <summary>
        /// Raises a constant to the power of each sample value: a ^ b
        /// </summary>
        /// <remarks>
        /// If a is zero and b is positive, then the output is plus zero.
        /// If a is zero and b is negative, then the output is PositiveInfinity.
        /// If a is NaN, then the output is NaN.
        /// If a is any value except 1 and b is NaN, the output is NaN.
        /// If a is any value including NaN and b is zero, the output is 1.
        /// If the absolute value of a is less than 1 and b is NegativeInfinity, then the output is PositiveInfinity.
        /// If the absolute value of a is greater than 1 and b is NegativeInfinity, then the output is plus zero.
        /// If the absolute value of a is less than 1 and b is PositiveInfinity, then the output is plus zero.
        /// If the absolute value of a is greater than 1 and b is PositiveInfinity, then the output is PositiveInfinity.
        /// If a is PositiveInfinity and b is less than zero, then the output is plus zero.
        /// If a is PositiveInfinity and b is greater than zero, then the output is PositiveInfinity.
        /// If a is NegativeInfinity and b is less than zero, then the output is plus zero.
        /// If a is NegativeInfinity and b is greater than zero, then the output is PositiveInfinity.
        /// If a is less than zero and b is a value other than an integral value, then the output is NaN.
        /// </remarks>
        /// <param name="a">Constant</param>
        /// <param name="b">Signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Power(double a, VirtualArray<double> b)
        {
            return Unary(b, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = Math.Pow(a, data[i]);
            });
        }

        /// <summary>
        /// Raises the first signal to the power of the second: Pow(a, b)
        /// </summary>
        /// <remarks>
        /// If the fist sample value is zero and the second is positive, then the output is plus zero.
        /// If the first sample value is zero and the second is negative, then the output is PositiveInfinity.
        /// If the first sample value is NaN, then the output is NaN.
        /// If the first sample value is any value except 1 and the second is NaN, the output is NaN.
        /// If the first sample value is any value including NaN and the second is zero, the output is 1.
        /// If the absolute value of the first sample value is less than 1 and the second is NegativeInfinity, then the output is PositiveInfinity.
        /// If the absolute value of the first sample value is greater than 1 and the second is NegativeInfinity, then the output is plus zero.
        /// If the absolute value of the first sample value is less than 1 and the second is PositiveInfinity, then the output is plus zero.
        /// If the absolute value of the first sample value is greater than 1 and the second is PositiveInfinity, then the output is PositiveInfinity.
        /// If the first sample value is PositiveInfinity and the second is less than zero, then the output is plus zero.
        /// If the first sample value is PositiveInfinity and the second is greater than zero, then the output is PositiveInfinity.
        /// If the first sample value is NegativeInfinity and the second is less than zero, then the output is plus zero.
        /// If the first sample value is NegativeInfinity and the second is greater than zero, then the output is PositiveInfinity.
        /// If the first sample value is less than zero and the second is a value other than an integral value, then the output is Double.NaN.
        /// </remarks>
        /// <param name="a">First signal</param>
        /// <param name="b">Second signal</param>
        /// <returns></returns>
        public static VirtualArray<double> Power(VirtualArray<double> a, VirtualArray<double> b)
        {
            return Binary(a, b, (first, second, result, count) =>
            {
                for (int i = 0; i < count; ++i)
                    result[i] = Math.Pow(first[i], second[i]);
            });
        }

        /// <summary>
        /// Transforms the signal linear with the given factor and offset. y = a*x + b
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="factor">Factor a*x</param>
        /// <param name="offset">Offset x+b</param>
        /// <returns>Transformed signal</returns>
        public static VirtualArray<double> Linear(VirtualArray<double> x, double factor, double offset)
        {
            return Unary(x, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                    data[i] = data[i] * factor + offset;
            });
        }

        /// <summary>
        /// Sums up all values in a signal.
        /// </summary>
        /// <param name="va">Signal</param>
        /// <returns>Sum of all values</returns>
        public static double SumUp(VirtualArray<double> va)
        {
            double result = 0;
            // The buffers are visited one after another without a lock, summing into a captured
            // local.
            va.BufferedForEach(buffer =>
            {
                for (int i = 0; i < buffer.Buffer.Length; ++i)
                    result += buffer.Buffer[i];
            });
            return result;
        }
        #endregion
    }
}
