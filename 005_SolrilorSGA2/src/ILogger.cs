namespace Solrilor.SGA2
{
    /// <summary>
    /// Interface of a messag logger.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Flag to say the logger to skip messages if true.
        /// </summary>
        bool SuspendLogger { get; set; }

        /// <summary>
        /// Writes an message to the logger.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="logDateTime"></param>
        void Write(string message, bool logDateTime);
    }
}
