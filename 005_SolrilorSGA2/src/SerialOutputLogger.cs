/*
 * Gathers log messages for a Windows Forms text box through one instance that is created lazily.
 * Until a TextBox is assigned, messages wait in a StringBuilder. Write moves itself onto the
 * control's thread when needed, can add a timestamp, and flushes the buffer before the first
 * message it shows.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace Solrilor.SGA2
{

    public class SerialOutputLogger : ILogger
    {
        private static SerialOutputLogger _instance;

        /// <summary>
        /// Holds messages written before TextBox is set; it is nulled after flushing and recreated
        /// if TextBox becomes null again.
        /// </summary>
        private StringBuilder _sb = new StringBuilder();
        
        private SerialOutputLogger()
        {
            SuspendLogger = false;
        }

        public static SerialOutputLogger Instance
        {
            get {
                if (_instance == null)
                    _instance = new SerialOutputLogger();
                return _instance;
            }
        }

        public TextBox TextBox { get; set; }

        public bool SuspendLogger { get; set; }

        public void Write(string message, bool logDateTime)
        {
            // Messages sent while suspended are dropped, not buffered.
            if (SuspendLogger) return;

            if (TextBox != null && TextBox.InvokeRequired)
            {
                // Runs Write again on the control's thread, so the timestamp and buffering below
                // happen there.
                TextBox.Invoke(new Action<string, bool>(Write), new object[] {message, logDateTime});
            }
            else
            {
                if (logDateTime)
                {
                    // Only timestamped messages get a trailing CRLF; other messages are appended
                    // exactly as given.
                    message = string.Format("{0} : {1}\r\n", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss").ToString(), message);
                }
                if (TextBox != null)
                {
                    if (_sb != null)
                    {
                        TextBox.AppendText(_sb.ToString());
                        _sb = null;
                    }
                    TextBox.AppendText(message);
                }
                else
                {
                    if (_sb == null) _sb = new StringBuilder();
                    _sb.Append(message);
                }
            }
        }
    }
}
