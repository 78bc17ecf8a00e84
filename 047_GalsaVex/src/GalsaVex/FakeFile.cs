using System;
using System.Collections.Generic;

namespace GalsaVex
{
    /// <summary>
    /// This class implements a simulated file interface. Data is passed between 
    /// read and write by keeping a queue of messages. Write adds messages and
    /// read removes messages.
    /// </summary>
    public class FakeFile : IFile
    {
        // The messages
        private Queue<byte[]> data;

        /// <summary>
        /// Writes are queued and reads hand them back in first-in, first-out order.
        /// </summary>
        public FakeFile()
        {
            data = new Queue<byte[]>();
        }

        public void Dispose()
        {
            Close();
            // After Dispose the queue is null, so any further call on this object throws.
            data = null;
        }

        public bool Create(string PathName)
        {
            // Every open or create clears the queue, so messages never carry over from one opening
            // to the next.
            data.Clear();
            return true;
        }

        public bool OpenForReading(string PathName)
        {
            data.Clear();
            return true;
        }

        public bool OpenForWriting(string PathName)
        {
            data.Clear();
            return true;
        }

        public bool OpenForReadWrite(string PathName)
        {
            data.Clear();
            return true;
        }

        public void Close()
        {
            data.Clear();
        }

        public IOResult Read(byte[] buff)
        {
            if (data.Count > 0)
            {
                byte[] p = data.Dequeue();
                // CopyTo throws if buff is shorter than the queued message; a longer buff keeps
                // its old bytes after the copied ones.
                p.CopyTo(buff, 0);
                return IOResult.SUCCESS;
            }
            // An empty queue reports a short transfer rather than a timeout.
            return IOResult.NOT_ENOUGH_BYTES_TRANSFERRED;
        }

        public IOResult Write(byte[] buff)
        {
            // Make a copy 
            byte[] p = (byte[])buff.Clone();
            data.Enqueue(p);
            return IOResult.SUCCESS;
        }
    }
}
