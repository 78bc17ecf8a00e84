namespace Solrilor.Utils
{
    /// <summary>
    /// A closed range [Start, End].
    /// </summary>
    public interface IRange<T>
    {
        T Start { get; }

        T End { get; }

        bool Includes(T value);

        bool Includes(IRange<T> range);
    }

    /// <summary>
    /// An array of T with an indexer and slicing.
    /// </summary>
    public interface IArray<T>
    {
        T this[int pos] { get; set; }

        int Length { get; }

        T[] Slice(long start, long length);
    }

    /// <summary>
    /// Version numbers written into a file.
    /// </summary>
    public interface IFileVersion
    {
        int MajorNumber { get; }

        int MinorNumber { get; }

        int BuildNumber { get; }

        int RevisionNumber { get; }
    }

    /// <summary>
    /// Decides for one item, e.g. whether it is visible.
    /// </summary>
    public delegate bool ConditionDelegate<T>(T item);
}
