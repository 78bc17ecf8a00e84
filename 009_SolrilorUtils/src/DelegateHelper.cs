/*
 * Builds combined Predicate<T> delegates; each result reads the given array when it is called, not
 * when it is built.
 */
using System;

namespace Solrilor.Utils
{
    public static class DelegateHelper
    {
        /// <summary>
        /// Stops at the first predicate that returns true; an empty list gives false.
        /// </summary>
        public static Predicate<T> Or<T>(params Predicate<T>[] predicates)
        {
            return delegate (T item)
            {
                foreach (Predicate<T> pre in predicates)
                {
                    if (pre(item))
                    {
                        return true;
                    }
                }

                return false;
            };
        }

        /// <summary>
        /// Stops at the first predicate that returns false; an empty list gives true.
        /// </summary>
        public static Predicate<T> And<T>(params Predicate<T>[] predicates)
        {
            return delegate (T item)
            {
                foreach (Predicate<T> pre in predicates)
                {
                    if (!pre(item))
                    {
                        return false;
                    }
                }

                return true;
            };
        }

        public static Predicate<T> Not<T>(Predicate<T> predicate)
        {
            return delegate (T item)
            {
                return !predicate(item);
            };
        }
    }
}
