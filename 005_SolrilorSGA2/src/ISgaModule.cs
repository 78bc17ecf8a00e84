using System;
using System.Collections.Generic;

namespace Solrilor.SGA2
{
    /// <summary>
    /// SGA-Modul interface. Used for the configuration.
    /// </summary>
    public interface ISgaModule
    {
        /// <summary>
        /// Gets the module address of the module.
        /// </summary>
        int ModuleAddress { get; }

        /// <summary>
        /// List of channels for availabe channels for this module with index 0...n.
        /// </summary>
        List<ISgaChannel> Channels { get; }

        /// <summary>
        /// Device associated with this module.
        /// </summary>
        ISgaDevice Device { get; }

        /// <summary>
        /// Raised when a module-level command fails, separately from each channel's own
        /// ErrorHappened event.
        /// </summary>
        event EventHandler ErrorHappened;

        /// <summary>
        /// Queries the module over the device's serial connection.
        /// </summary>
        string GetFirmwareVersion();
    }
}
