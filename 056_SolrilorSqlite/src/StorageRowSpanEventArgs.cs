/*
 * Carries no data; handlers learn only that rows were written.
 */
using System;

namespace Solrilor.Sqlite
{
    public class StorageRowSpanEventArgs : EventArgs
    {
        public StorageRowSpanEventArgs()
        {          
        }
    }
}
