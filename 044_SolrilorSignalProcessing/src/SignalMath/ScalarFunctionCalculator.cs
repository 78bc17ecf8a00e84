/*
 * Wraps one signal and memoizes Scalar's whole-signal results in a per-instance dictionary, so
 * repeated queries scan the signal only once. Every Min/Max/Sum property goes through
 * GetMinMaxAndSumInfo under one fixed string key. ScanPeriods caches one result per distinct level
 * and hysteresis pair, using the value-equal PeriodKey. GetPeriodicPart builds on the cached
 * period scan to slice the signal from the start of the first period to the end of the last one.
 * Nothing is ever evicted, so results reflect the signal as it was when first queried.
 */
using Solrilor.SignalProcessing.VirtualArray;
using System;
using System.Collections.Generic;

namespace Solrilor.SignalProcessing.SignalMath
{
    public class ScalarFunctionCalculator
    {
        private readonly VirtualArray<double> signal;

        /// <summary>
        /// Keys are either a string or a PeriodKey, and values are boxed result objects. Lookups
        /// therefore depend on each key's own Equals and GetHashCode.
        /// </summary>
        private readonly Dictionary<object, object> dict = new Dictionary<object, object>();

        public ScalarFunctionCalculator(VirtualArray<double> signal)
        {
            this.signal = signal;
        }

        public VirtualArray<double> Signal
        {
            get
            {
                return signal;
            }
        }

        protected void Store<T>(object key, T value)
        {
           // Dictionary.Add throws on a duplicate key, so callers store only after TryGetValue has
           // reported a miss.
           dict.Add(key, value);
        }

        protected bool TryGetValue<T>(object key, out T value)
        {
            object val;
            var result = dict.TryGetValue(key, out val);
            // The cast assumes each key is always stored with the same T. On a miss, value is
            // default(T), which is null for the result classes used here.
            value = result ? (T)val : default(T);
            return result;
        }

        public MinMaxAndSumInfo GetMinMaxAndSumInfo()
        {
            const string key = "BasicData";

            MinMaxAndSumInfo res;
            if (!TryGetValue(key, out res))
            {
                // Scalar.GetMinMaxAndSumInfo uses the parallel buffered scan when Length exceeds
                // ParallelLengthLimit and the serial one otherwise.
                res = Scalar.GetMinMaxAndSumInfo(Signal);
                Store(key, res);
            }

            return res;
        }

        public PeriodInfo ScanPeriods(double level, double hysteresisPositive, double hysteresisNegative)
        {
            // Normalizing signs before building the key makes hysteresis -0.2 and 0.2 share one
            // cache entry. Scalar.ScanPeriods applies Math.Abs too, so the cached result is the
            // same either way.
            hysteresisNegative = Math.Abs(hysteresisNegative);
            hysteresisPositive = Math.Abs(hysteresisPositive);

            var key = new PeriodKey("PeriodInfo", level, hysteresisPositive, hysteresisNegative);

            PeriodInfo res;
            if (!TryGetValue(key, out res))
            {
                res = Scalar.ScanPeriods(Signal, level, hysteresisPositive, hysteresisNegative);
                Store(key, res);
            }

            return res;
        }

        public PeriodInfo ScanPeriods(double level, double hysteresis)
        {
            // Splits the total band evenly, so hysteresis 1 becomes 0.5 above and 0.5 below level.
            // It hits the same cache entry as a direct three-argument call with those halves.
            return ScanPeriods(level, hysteresis / 2, hysteresis / 2);
        }

        public VirtualArray<double> GetPeriodicPart(double level, double hysteresis)
        {
            var pi = ScanPeriods(level, hysteresis);

            // With no periods both positions are NaN, so an empty slice is returned.
            if (double.IsNaN(pi.StartOfFirstPeriod) || double.IsNaN(pi.EndOfLastPeriod))
            {
                return Signal.Slice(Signal.LowerBound, 0);
            }

            // Rounds the fractional start to a sample index and shifts the end by the same offset,
            // so the slice length follows the scanned span. Example: start 10.3 and end 30.3 give
            // start 10, offset -0.3, end round(30.0) = 30, and a slice length of 21.
            var start = (long)Math.Round(pi.StartOfFirstPeriod);
            var offset = start - pi.StartOfFirstPeriod;
            var end = (long)Math.Round(pi.EndOfLastPeriod + offset);

            return Signal.Slice(start, end - start + 1);
        }

        /// <summary>
        /// Every public statistic reads through this property. The first access computes and caches
        /// the result, and later accesses hit the dictionary.
        /// </summary>
        private MinMaxAndSumInfo MinMaxAndSumInfo
        {
            get
            {
                return GetMinMaxAndSumInfo();
            }
        }

        public double Min
        {
            get
            {
                return MinMaxAndSumInfo.Min;
            }
        }

        public double Max
        {
            get
            {
                return MinMaxAndSumInfo.Max;
            }
        }

        public long IndexOfMin
        {
            get
            {
                return MinMaxAndSumInfo.IndexOfMin;
            }
        }

        public long IndexOfMax
        {
            get
            {
                return MinMaxAndSumInfo.IndexOfMax;
            }
        }

        public double Sum
        {
            get
            {
                return MinMaxAndSumInfo.Sum;
            }
        }

        public double SumSquared
        {
            get
            {
                return MinMaxAndSumInfo.SumSquared;
            }
        }

        public double SumAbs
        {
            get
            {
                return MinMaxAndSumInfo.SumAbs;
            }
        }

        /// <summary>
        /// Value-equal cache key, so two ScanPeriods calls with equal arguments find the same
        /// entry; a reference-compared key would never match a fresh instance.
        /// </summary>
        private class PeriodKey : IEquatable<ScalarFunctionCalculator.PeriodKey>
        {
            private readonly string name;
            private readonly double level;
            private readonly double hysteresisPositive;
            private readonly double hysteresisNegative;

            public PeriodKey(string name, double level, double hysteresisPositive, double hysteresisNegative)
            {
                this.name = name;
                this.level = level;
                this.hysteresisPositive = hysteresisPositive;
                this.hysteresisNegative = hysteresisNegative;
            }

            public override int GetHashCode()
            {
                // XOR of the four field hashes gives equal hashes for keys that Equals treats as
                // equal. A collision only costs one extra Equals call.
                return name.GetHashCode() ^
                    level.GetHashCode() ^
                    hysteresisPositive.GetHashCode() ^
                    hysteresisNegative.GetHashCode();
            }

            public bool Equals(PeriodKey other)
            {
                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // Casting to object makes this a plain reference null test instead of a call into
                // the overloaded == operator below.
                if (other as Object == null)
                {
                    return false;
                }

                if (name != other.name)
                {
                    return false;
                }

                if (level != other.level)
                {
                    return false;
                }

                if (hysteresisPositive != other.hysteresisPositive)
                {
                    return false;
                }

                if (hysteresisNegative != other.hysteresisNegative)
                {
                    return false;
                }

                return true;
            }

            public override bool Equals(object other)
            {
                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                // An argument of any other type becomes null through 'as' and so compares unequal.
                return Equals(other as PeriodKey);
            }

            public static bool operator ==(PeriodKey lhs, PeriodKey rhs)
            {
                // Two null keys are equal, while a null and a non-null key are not; otherwise the
                // comparison defers to the field-by-field Equals.
                if (lhs as Object == null)
                {
                    return rhs as Object == null;
                }

                return lhs.Equals(rhs);
            }

            public static bool operator !=(PeriodKey lhs, PeriodKey rhs)
            {
                return !(lhs == rhs);
            }
        }
    }
}
