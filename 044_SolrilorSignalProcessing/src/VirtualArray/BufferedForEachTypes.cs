namespace Solrilor.SignalProcessing.VirtualArray
{
    using System.Threading.Tasks;
    using Utils;

    #region Enumerator classes

    #region VirtualArray
    /// <summary>
    /// arg type of <see cref="VirtualArray{T}"/> 
    /// </summary>
    public enum BufferAccess
    {
        /// <summary>
        /// ReadOnly is the value passed when a callback only reads the buffer.
        /// </summary>
        ReadOnly = 0,
        ReadWrite = 1,
    }
    /// <summary>
    ///  bufferedforeachcallback
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="args"></param>
    public delegate void BufferedForEachCallback<T>(BufferedForEachArgs<T> args);
    /// <summary>
    /// delegate for use whithin task object
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="args"></param>
    /// <returns></returns>
    public delegate object BufferedForEachCallbackResult<T>(BufferedForEachArgs<T> args);
    #endregion
    #endregion

    /// <summary>
    /// Result callback for BufferedForEach and Task
    /// </summary>
    /// <param name="result"></param>
    public delegate void ResultCallback(object result);
}
