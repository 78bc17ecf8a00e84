/*
 * Exception holding only a message string, which it passes to its base class.
 */
using System;

namespace ClipperLib
{
    internal class ClipperException : Exception
    {
        public ClipperException(string description) : base(description) {}
    }
}
