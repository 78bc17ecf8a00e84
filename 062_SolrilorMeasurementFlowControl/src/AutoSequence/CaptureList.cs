/*
 * A growable array of captures that doubles its size when full and can be cut back to an earlier
 * count, as Context.Restore does.
 */
using System;

namespace Solrilor.MeasurementFlowControl.AutoSequence
{
    public class CaptureList
    {
        private const int defaultSize = 100;
        private       Capture[] data;
        private       int       count;

        public CaptureList()
        {
            data = new Capture[defaultSize];
        }

        public void Add(Capture capture)
        {
            if (count == data.Length)
                Array.Resize(ref data, 2 * data.Length);
            data[count] = capture;
            ++count;
        }

        public int Count
        {
            get { return count; }
            set
            {
                // Setting the count while it is zero drops an array that grew past the default
                // size. Otherwise the slots from the new count up to the old one are cleared.
                if (count == 0 && data.Length > defaultSize)
                {
                    data = new Capture[defaultSize];
                }
                else
                {
                    for (int i = value; i < count; i++)
                        data[i] = null;
                }
                count = value;
            }
        }

        /// <summary>
        /// Removes and returns the newest n captures in their order: with Count 5 and n 2, items 3
        /// and 4 come back and Count becomes 3. n must not exceed Count.
        /// </summary>
        public Capture[] RemoveLastN(int n)
        {
            int start = count - n;
            Capture[] captures = new Capture[n];
            Array.Copy(data, start, captures, 0, n);
            Count = start;
            return captures;
        }
    }
}
