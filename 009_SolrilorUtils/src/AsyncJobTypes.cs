using System;
using System.ComponentModel;

namespace Solrilor.Utils
{
    /// <summary>
    /// Work that runs on another thread and reports its end through events.
    /// </summary>
    public interface IAsyncJob
    {
        void Start();

        void Abort();

        event EventHandler JobCompleted;

        event EventHandler JobAborted;

        ISynchronizeInvoke SynchronizingObject { get; set; }
    }

    /// <summary>
    /// Runs a code block and lets another thread end it.
    /// </summary>
    public interface IAbortableBlock
    {
        /// <summary>
        /// Runs the block; returns false when it was ended by Abort.
        /// </summary>
        bool Execute(AbortableCodeBlock abortableCodeBlock);

        /// <summary>
        /// Asks the running block to end, and waits for it if wait is true. Returns false when no
        /// block runs.
        /// </summary>
        bool Abort(bool wait);
    }

    /// <summary>
    /// A block of code run by an IAbortableBlock.
    /// </summary>
    public delegate void AbortableCodeBlock();

    /// <summary>
    /// The work of an AsyncCallbackJob.
    /// </summary>
    public delegate void JobCallback();
}
