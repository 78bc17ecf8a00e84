namespace Solrilor.Utils.Events
{
    /// <summary>
    /// An object whose change events can be held back while many changes are made, and released
    /// again afterwards.
    /// </summary>
    public interface ISuspendEvents
    {
        void SuspendEvents();

        void ResumeEvents();

        /// <param name="fireLastEvent">if true the last event that was suspended will be fired</param>
        void ResumeEvents(bool fireLastEvent);

        /// <param name="fireLastEvent">if true the last event that was suspended will be fired</param>
        /// <param name="resumeImmediately">if true events will be resumed immediately even if SuspendEvents was called multiple times</param>
        void ResumeEvents(bool fireLastEvent, bool resumeImmediately);
    }
}
