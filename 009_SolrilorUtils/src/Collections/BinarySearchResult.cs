namespace Solrilor.Utils.Collections
{
    /// <summary>
    /// Outcome of the CollectionHelper.BinarySearch overloads with a result. Callers use several
    /// names for the same outcome; each alias has the value of the outcome it names.
    /// </summary>
    public enum BinarySearchResult
    {
        /// <summary>The item was found; the index is its position.</summary>
        Success,
        /// <summary>The item lies before the first element; the index is 0.</summary>
        SmallerThanAllElements,
        /// <summary>The item lies after the last element; the index is Count.</summary>
        BiggerThanAllElements,
        /// <summary>The item lies between two elements; the index is the smaller one.</summary>
        Between,

        Exact = Success,
        Before = SmallerThanAllElements,
        OutOfRangeLower = SmallerThanAllElements,
        After = BiggerThanAllElements,
        OutOfRangeUpper = BiggerThanAllElements,
        InBetween = Between,
    }

    /// <summary>
    /// Compares a list element with a search key of another type, e.g. a point with a time.
    /// </summary>
    public interface IComparer<in T, in K>
    {
        int Compare(T x, K y);
    }
}
