using Solrilor.Utils.Collections;
using System;

namespace Solrilor.SGA2
{
    /// <summary>
    /// SGA-Device interface. Used for the configuration.
    /// </summary>
    public interface ISgaDevice :IDisposable
    {
        /// <summary>
        /// Gets the COM-port the device is connected to.
        /// </summary>
        string ComPort { get; }

        /// <summary>
        /// List of 1..n SGA-Modules for the configuration.
        /// </summary>
        ListWithEvents<ISgaModule> Modules { get; }

        /// <summary>
        /// Connects to the device.
        /// </summary>
        void Connect();

        /// <summary>
        /// Flushes the serial buffer.
        /// </summary>
        void ClearSerialBuffer();
    }
}
