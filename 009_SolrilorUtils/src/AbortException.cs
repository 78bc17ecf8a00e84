/*
 * An exception type adding nothing beyond Exception's optional message.
 */
using System;

namespace Solrilor.Utils
{
    public class AbortException : Exception
    {
        public AbortException()
        { }

        public AbortException(string message)
            : base(message)
        { }
    }
}
