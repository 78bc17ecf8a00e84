/*
 * Joins, slices and pads virtual arrays without copying samples. Parts are chained through a
 * Concatenation, and padding is added as Constant sources in front of and behind the array. The
 * double overloads forward to the generic ones. PadOrSlice combines Slice and Pad, so a requested
 * index range can reach beyond the signal on either side.
 */
using System;
using System.Collections.Generic;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        public static VirtualArray<double> Join(params VirtualArray<double>[] parts)
        {
            return Join<double>(parts);
        }

        public static VirtualArray<double> Join(long newStartIndex, IEnumerable<IDataSource<double>> parts)
        {
            return Join<double>(newStartIndex, parts);
        }

        public static VirtualArray<double> Join(long newStartIndex, params IDataSource<double>[] parts)
        {
            return Join<double>(newStartIndex, parts);
        }

        public static VirtualArray<double> LeftSlice(VirtualArray<double> x, int length)
        {
            return x.Slice(x.LowerBound, length);
        }

        public static VirtualArray<double> RightSlice(VirtualArray<double> x, int length)
        {
            return x.Slice(x.UpperBound + 1 - length, length);
        }

        public static VirtualArray<double> Pad(VirtualArray<double> array, long padLeft, long padRight)
        {
            return Pad<double>(array, padLeft, padRight);
        }

        public static VirtualArray<double> Pad(VirtualArray<double> array, long padLeft, long padRight, double valueLeft, double valueRight)
        {
            return Pad<double>(array, padLeft, padRight, valueLeft, valueRight);
        }

        public static VirtualArray<double> PadOrSlice(VirtualArray<double> signal, long index0, long index1, double valueLeft, double valueRight)
        {
            // The generic method takes the right value before the left one, so the arguments are
            // swapped here to keep valueLeft on the left.
            return PadOrSlice<double>(signal, index0, index1, valueRight, valueLeft);
        }

        public static VirtualArray<T> Join<T>(params VirtualArray<T>[] parts)
        {
            if (parts.Length == 0)
                return new T[0];
            // The array converts to IDataSource<T>[] because each VirtualArray<T> is a data
            // source. The result keeps the first part's lower bound.
            IDataSource<T>[] sources = parts;
            return Join<T>(parts[0].LowerBound, sources);
        }

        public static VirtualArray<T> Join<T>(long newStartIndex, IEnumerable<IDataSource<T>> parts)
        {
            var nonEmptyParts = new List<IDataSource<T>>();
            foreach (IDataSource<T> part in parts)
            {
                // Empty parts are dropped. No remaining part gives an empty array at
                // newStartIndex, and a single part is wrapped directly without a Concatenation.
                if (part.Length > 0)
                    nonEmptyParts.Add(part);
            }

            if (nonEmptyParts.Count == 0)
                return new VirtualArray<T>(VirtualArray<T>.Empty, newStartIndex);
            if (nonEmptyParts.Count == 1)
                return new VirtualArray<T>(nonEmptyParts[0], newStartIndex);
            return new VirtualArray<T>(new Concatenation<T>(nonEmptyParts), newStartIndex);
        }

        public static VirtualArray<T> Join<T>(long newStartIndex, params IDataSource<T>[] parts)
        {
            return Join<T>(newStartIndex, (IEnumerable<IDataSource<T>>)parts);
        }

        public static VirtualArray<T> LeftSlice<T>(VirtualArray<T> x, int length)
        {
            return x.Slice(x.LowerBound, length);
        }

        public static VirtualArray<T> RightSlice<T>(VirtualArray<T> x, int length)
        {
            return x.Slice(x.UpperBound + 1 - length, length);
        }

        /// <summary>
        /// The padding repeats the first and last samples, which the Constant delegates read. An
        /// empty array has no edge values and is padded with default(T). The padded result starts
        /// padLeft samples before the array's lower bound.
        /// </summary>
        public static VirtualArray<T> Pad<T>(VirtualArray<T> array, long padLeft, long padRight)
        {
            if (padLeft < 0)
                throw new ArgumentOutOfRangeException("padLeft", "Must be positive.");
            if (padRight < 0)
                throw new ArgumentOutOfRangeException("padRight", "Must be positive.");
            if (padLeft == 0 && padRight == 0)
                return array;

            if (array.Length == 0)
            {
                var padding = new Constant<T>(padLeft + padRight, default(T));
                return new VirtualArray<T>(padding, array.LowerBound - padLeft);
            }

            var left = new Constant<T>(padLeft, () => array[array.LowerBound]);
            var right = new Constant<T>(padRight, () => array[array.UpperBound]);
            return Join<T>(array.LowerBound - padLeft, new IDataSource<T>[] { left, array, right });
        }

        public static VirtualArray<T> Pad<T>(VirtualArray<T> array, long padLeft, long padRight, T valueLeft, T valueRight)
        {
            if (padLeft < 0)
                throw new ArgumentOutOfRangeException("padLeft", "Must be positive.");
            if (padRight < 0)
                throw new ArgumentOutOfRangeException("padRight", "Must be positive.");
            if (padLeft == 0 && padRight == 0)
                return array;

            var left = new Constant<T>(padLeft, valueLeft);
            var right = new Constant<T>(padRight, valueRight);
            return Join<T>(array.LowerBound - padLeft, new IDataSource<T>[] { left, array, right });
        }

        /// <summary>
        /// index0 and index1 are inclusive bounds. For example, a signal over 0..9 asked for −2..12
        /// is sliced to 0..9 and padded by 2 on the left and 3 on the right, giving 15 samples
        /// starting at −2.
        /// </summary>
        public static VirtualArray<T> PadOrSlice<T>(VirtualArray<T> signal, long index0, long index1, T valueRight, T valueLeft)
        {
            if (index0 > index1)
                throw new ArgumentException("index0 must be <= index1.");

            // Range lies completely outside of the signal
            if (index1 < signal.LowerBound)
                return new VirtualArray<T>(new Constant<T>(index1 - index0 + 1, valueLeft), index0);
            if (index0 > signal.UpperBound)
                return new VirtualArray<T>(new Constant<T>(index1 - index0 + 1, valueRight), index0);

            // The requested range is clipped to the signal's bounds, and whatever was cut off
            // becomes padding.
            long start = index0 < signal.LowerBound ? signal.LowerBound : index0;
            long end = index1 > signal.UpperBound ? signal.UpperBound : index1;
            long padLeft = start - index0;
            long padRight = index1 - end;

            VirtualArray<T> slice = signal.Slice(start, end - start + 1);
            if (padLeft == 0 && padRight == 0)
                return slice;
            return Pad<T>(slice, padLeft, padRight, valueLeft, valueRight);
        }
    }
}
