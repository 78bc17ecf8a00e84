/*
 * Carries the path of a file whose write handle was released, for listeners of the manager's
 * file-written event.
 */
using System;

namespace Solrilor.HdfFiles
{
    #region Event args

    public class Tpc5FileWrittenEvent : EventArgs
    {
        public Tpc5FileWrittenEvent(string filename)
        {
            this._filename = filename;
        }

        public string Filename
        {
            get
            {
                return this._filename; 
            }
        }

        private readonly string _filename;
    }

    #endregion
}
