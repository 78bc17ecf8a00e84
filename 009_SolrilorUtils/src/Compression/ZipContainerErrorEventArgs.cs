/*
 * Carries an error from a container to ErrorHappened handlers. The failing path, the can-not-save
 * flag and the exception are fixed at construction. NewFilepath, Reopen, LoadDelegate and Cancel
 * are writable, so a handler can pass choices back through the same object.
 */
using System;

namespace Solrilor.Utils.Compression
{
    public class ZipContainerErrorEventArgs : EventArgs
    {
        public ZipContainerErrorEventArgs(string filepath, bool canNotSave, Exception exc)
        {
            this.Filepath = filepath;
            // NewFilepath starts null, like LoadDelegate, while Reopen starts true and Cancel
            // false, so a handler that sets nothing leaves these defaults.
            this.NewFilepath = null;
            this.CanNotSave = canNotSave;
            this.Exception = exc;
        }

        string _filepath;
        public string Filepath
        {
            get { return _filepath; }
            private set { _filepath = value; }
        }

        bool _canNotSave;
        public bool CanNotSave
        {
            get { return _canNotSave; }
            private set { _canNotSave = value; }
        }

        Exception _exception;
        public Exception Exception
        {
            get { return _exception; }
            private set { _exception = value; }
        }

        public string NewFilepath { get; set; }

        bool _reopen = true;
        public bool Reopen
        {
            get { return _reopen; }
            set { _reopen = value; }
        }

        Action<string> _loadDelegate = null;
        public Action<string> LoadDelegate
        {
            get { return _loadDelegate; }
            set { _loadDelegate = value; }
        }


        public bool Cancel { get; set; }
    }
}
