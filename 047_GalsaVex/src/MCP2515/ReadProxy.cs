using System.IO.Ports;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using GalsaVex;

namespace MCP2515
{
    /// <summary>
    /// This class contains reading logic for the low-level device
    /// reader thread.
    /// </summary>
	public class ReadProxy : IStepProxy
	{
        private Device device;
        private IOPacket rx_data;
        public IOResult result_flag;
        private uint windows_error_code;
        public AutoResetEvent ready_to_read_event;

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="device_">Back ptr to parent.</param>
		public ReadProxy(Device device_)
		{
            device = device_;
            rx_data = new IOPacket();
            result_flag = IOResult.SUCCESS;
            windows_error_code = 0;
		}

        /// <summary>
        /// A utility function that does the read from the device.
        /// </summary>
        /// <param name="p">The IOPacket that data is read into.</param>
        private void DoTheRead(IOPacket p)
        {
            device.ReadPkt(p);
            result_flag = p.result_flag;
            windows_error_code = p.windows_error_code;
        }

        /// <summary>
        /// Performs a single step of the per cycle threaded processing.
        /// </summary>
        /// <param name="pause_event_">To pause the processing.</param>
        /// <param name="stop_event_">To stop the processing.</param>
        public WhatNextAction PerformStep(AutoResetEvent pause_event_, AutoResetEvent stop_event_)
        {
            while (true)
            {
                // Holding the lock on rx_data during the read makes CopyReceivedPkt wait until the
                // packet is complete, so it never copies a half-filled one.
                lock (rx_data)
                {
                    // A timeout stays in this loop and retries, so the step only returns once data
                    // arrives, a hard error occurs, or the owner signals pause or stop.
                    DoTheRead(rx_data);
                    if (result_flag == IOResult.SUCCESS)
                    {
                        return WhatNextAction.Continue;
                    }
                    else if (result_flag == IOResult.TIMED_OUT)
                    {
                        // No celebration, no disgust, depend on this behavior for now.
                        if (stop_event_.WaitOne(0))
                        {
                            stop_event_.Set();
                            return WhatNextAction.Continue;
                        }
                        if (pause_event_.WaitOne(0))
                        {
                            pause_event_.Set();
                            return WhatNextAction.Continue;
                        }
                        continue;
                    }
                    else if (result_flag == IOResult.DEVICE_NOT_CONNECTED)
                    {
                        // A missing device and every other failure both end the step with
                        // RaiseError; result_flag keeps the detail for the caller.
                        return WhatNextAction.RaiseError;
                    }
                    else
                    {
                        return WhatNextAction.RaiseError;
                    }
                }
            }
        }

        /// <summary>
        /// Called after a read is complete.
        /// </summary>
        public void SignalStepComplete()
        {
            device.SignalReaderStepComplete();
        }

        /// <summary>
        /// Copies a packet from the rx_data packet to a given packet.
        /// </summary>
        /// <param name="p">The packet that we are copying to.</param>
        public void CopyReceivedPkt(IOPacket p)
        {
            // Takes the same lock as PerformStep, so the copy is consistent with the last
            // completed read.
            lock (rx_data)
            {
                p.CopyFrom(rx_data);
            }
        }
	}
}
