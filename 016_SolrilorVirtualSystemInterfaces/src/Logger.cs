/*
 * Process-wide logging entry point that writes to log.txt under the common application data folder
 * through Log4NetHelper. A message is written only while the application configuration exists with
 * EnableLogger set and no suspension is active. SuspendEvents and ResumeEvents form a nesting
 * counter that mutes logging in between.
 */
using Solrilor.Utils;
using Solrilor.Utils.Events;
using System;
using System.IO;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class Logger : ISuspendEvents
    {
        #region Constructor
        private Logger()
        {
            string appdata = ApplicationInfo.CommonApplicationDataPath;
            string logfile = Path.Combine(appdata, "log.txt");

            // The pattern gives one line per entry with date, level and message. Append true keeps
            // earlier entries in the file.
            _logger = new Log4NetHelper(logfile, "%date %level - %message%newline", true);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Created on first access. The constructor is private, so this is the only way to get an
        /// instance.
        /// </summary>
        public static Logger Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Logger();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Suspensions nest: two SuspendEvents calls need two ResumeEvents calls before IsSuspended
        /// turns false again.
        /// </summary>
        public bool IsSuspended
        {
            get
            {
                return _changeCounter > 0;
            }
        }
        #endregion

        #region Methods

        public void Write(string message)
        {
            // While ApplicationConfiguration.Config is null, logging counts as disabled and
            // nothing is written.
            bool enableLogger = ApplicationConfiguration.Config != null && ApplicationConfiguration.Config.EnableLogger;
            if (!enableLogger || IsSuspended)
                return;

            _logger.Write(message);
        }

        public void Write(string message, Exception exception)
        {
            bool enableLogger = ApplicationConfiguration.Config != null && ApplicationConfiguration.Config.EnableLogger;
            if (!enableLogger || IsSuspended)
                return;

            _logger.Write(message, exception);
        }
        #endregion 

        #region Members
        private static Logger _instance;
        private static Log4NetHelper _logger;
        #endregion

        #region ISuspendEvents
        public void SuspendEvents()
        {
            _changeCounter++;
        }

        public void ResumeEvents()
        {
            ResumeEvents(false);
        }

        public void ResumeEvents(bool fireLastEvent)
        {
            ResumeEvents(fireLastEvent, false);
        }

        /// <summary>
        /// All overloads end here. The count is never taken below zero, so an extra resume does
        /// nothing.
        /// </summary>
        public void ResumeEvents(bool fireLastEvent, bool resumeImmediately)
        {
            if (_changeCounter > 0)
            {
                _changeCounter--;
            }
        }
        #endregion

        #region MyRegion
        private int _changeCounter;
        #endregion
    }
}
