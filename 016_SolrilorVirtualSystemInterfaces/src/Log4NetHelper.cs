/*
 * ~~~~~~~~~~~~~
 * Log4NetHelper
 * ~~~~~~~~~~~~~
 * siehe auch die Dokumentation zu Log4Net:
 * https://logging.apache.org/log4net/release/manual/configuration.html#appenders
*/

using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class Log4NetHelper
    {
        #region Constructors
        /// <summary>
        /// Attaches a file appender to the root logger of the default log4net repository, with no
        /// file name yet. The three-argument constructor runs this first and then fills in path,
        /// layout and append mode.
        /// </summary>
        public Log4NetHelper()
        {
            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository();

            _fileAppender = new FileAppender();

            // MinimalLock opens the file only around each write, so other processes can read or
            // write the log between entries.
            _fileAppender.LockingModel = new FileAppender.MinimalLock();
            _fileAppender.ActivateOptions();

            hierarchy.Root.AddAppender(_fileAppender);
            // A root level of Info lets the Info calls in Write through. Configured marks the
            // repository as set up in code rather than from a configuration file.
            hierarchy.Root.Level = log4net.Core.Level.Info;
            hierarchy.Configured = true;

            // The logger is named after this class and writes through the root's appender.
            _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        public Log4NetHelper(string filepath, string pattern, bool append)
            : this()
        {
            Filepath = filepath;
            Pattern = pattern;
            AppendToFile = append;
            // The appender only picks up the new File, AppendToFile and Layout when
            // ActivateOptions runs again, so this call must stay after the three assignments.
            _fileAppender.ActivateOptions();
        }
        #endregion

        #region Properties

        public string Filepath
        {
            get { return _fileAppender.File; }
            set { _fileAppender.File = value; }
        }

        public bool AppendToFile
        {
            get { return _fileAppender.AppendToFile; }
            set { _fileAppender.AppendToFile = value; }
        }

        /// <summary>
        /// Write-only. Each assignment builds and activates a new PatternLayout and swaps it into
        /// the appender.
        /// </summary>
        public string Pattern
        {
            set
            {
                PatternLayout patternLayout = new PatternLayout();
                patternLayout.ConversionPattern = value;
                patternLayout.ActivateOptions();

                _fileAppender.Layout = patternLayout;
            }
        }
        #endregion

        #region Methods
        public void Write(string message)
        {
            _logger.Info(message);
        }

        /// <summary>
        /// Both overloads log at Info level. This one hands the exception to log4net to be written
        /// with the message.
        /// </summary>
        public void Write(string message, Exception exc)
        {
            _logger.Info(message, exc);
        }
        #endregion

        #region Members
        private FileAppender _fileAppender;
        private ILog _logger;
        #endregion
    }
}
