using System;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        /// <summary>
        /// Limits the values of the signal to be not smaller than min or larger than max.
        /// </summary>
        /// <remarks>
        /// If min > max, min and max will be swaped.
        /// </remarks>
        /// <param name="x">Signal</param>
        /// <param name="min">Lower limit</param>
        /// <param name="max">Upper limit</param>
        /// <returns>Limited signal</returns>
        public static VirtualArray<double> Limit(VirtualArray<double> x, double min, double max)
        {
            // Reversed limits are swapped, so Limit(x, 5, 1) clamps to 1 through 5.
            if (min > max)
            {
                double tmp = min;
                min = max;
                max = tmp;
            }
            return Unary(x, (data, count) =>
                {
                    for (int i = 0; i < count; ++i)
                    {
                        double value = data[i];
                        if (value < min)
                            value = min;
                        else if (value > max)
                            value = max;
                        data[i] = value;
                    }
                });
        }

        /// <summary>
        /// Delegate for arbitrary calculations
        /// </summary>
        /// <param name="x">Input value</param>
        /// <returns>Output value</returns>
        public delegate double UnaryFunction(double x);

        /// <summary>
        /// Delegate for arbitrary calculations
        /// </summary>
        /// <param name="x">Value of first input</param>
        /// <param name="y">Value of second input</param>
        /// <returns>Value of the output</returns>
        public delegate double BinaryFunction(double x, double y);

        /// <summary>
        /// Applies an arbitrary function to each value of the signal.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="f">Function to apply</param>
        /// <returns>Resulting signal</returns>
        public static VirtualArray<double> ApplyFunction(VirtualArray<double> x, UnaryFunction f)
        {
            return Unary(x, (data, count) =>
            {
                for (int i = 0; i < count; ++i)
                {
                    // f runs once per sample, possibly on several threads.
                    data[i] = f(data[i]);
                }
            });
        }

        /// <summary>
        /// Elementwise Applies an arbitrary function to the signals.
        /// </summary>
        /// <param name="x">Signal x</param>
        /// <param name="y">Signal y</param>
        /// <param name="f">Function to apply</param>
        /// <returns>Resulting signal</returns>
        public static VirtualArray<double> ApplyFunction(VirtualArray<double> x, VirtualArray<double> y, BinaryFunction f)
        {
            // The result keeps the lower bound of x, and the two signals are paired by position.
            return Binary(x, y, (first, second, result, count) =>
            {
                for (int i = 0; i < count; ++i)
                {
                    result[i] = f(first[i], second[i]);
                }
            });
        }
    }
}
