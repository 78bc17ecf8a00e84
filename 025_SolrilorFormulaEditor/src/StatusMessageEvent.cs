using System;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Argumentklasse für den StatusMessageEvent
    /// </summary>
    public class StatusMessageEvent : EventArgs
    {
        /// <summary>
        /// Carries a status text and whether it is an error. The single-argument constructor leaves
        /// Error false.
        /// </summary>
        string _message;
        bool _error;

        /// <summary>
        /// Argumentklasse für den StatusMessageEvent
        /// </summary>
        /// <param name="message">StatusMessageEvent</param>
        public StatusMessageEvent(string message)
        {
            // The message is stored as given; null is not replaced.
            _message = message;
        }

        /// <summary>
        /// Argumentklasse für den StatusMessageEvent
        /// </summary>
        /// <param name="message">StatusMessageEvent</param>
        /// <param name="error">SetStatus is a Error</param>
        public StatusMessageEvent(string message, bool error)
            : this (message)
        {
            _error = error;
        }
        
        /// <summary>
        /// die auszugebene Message
        /// </summary>
        public string Message
        {
            get { return _message; }
        }
        
        /// <summary>
        /// true wenn es eine Fehlermeldung ist
        /// </summary>
        public bool Error
        {
            get { return _error; }
        }
    }
}
