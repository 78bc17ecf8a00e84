namespace Solrilor.SignalProcessing.VirtualArray
{
    using System;

    /// <summary>
    /// A disposable source of typed data that is read through buffers fetched by index.
    /// </summary>
    public interface IDataSource<T> : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        bool IsReadOnly { get; }
        /// <summary>
        /// gets the total Length of the underlying data.
        /// </summary>
        long Length { get; }
        /// <summary>
        /// gets or sets Steuerung ob Laenge determiniert ist
        /// </summary>
        /// <value>
        ///   <c>true</c> if [fixed length]; otherwise, <c>false</c>.
        /// </value>
        bool FixedLength { get; set; }
        /// <summary>
        /// gets the Cache size fix by the underlying data
        /// </summary>
        long CacheSize { get; }

        /// <summary>
        /// is the method which gets the data
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        VirtualArrayBuffer<T> GetBuffer(long index);

        /// <summary>
        /// Gets or sets the abort function.
        /// </summary>
        /// <value>
        /// The abort function.
        /// </value>
        Func<bool> AbortFunction { get; set; }

    }
}
