// ReSharper disable once CheckNamespace
namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// Selects which stored settings set a call works on: the active one or the one kept before it.
    /// </summary>
    internal enum SettingsType
    {
        /// <summary>
        /// Explicit values keep the numbering fixed if members are reordered.
        /// </summary>
        Current = 0,
        Previous = 1
    }

    /// <summary>
    /// An enum that contains information about the synchronization link status.
    /// </summary>
    public enum SyncLinkMode
    {
        /// <summary>
        /// Synchronization link search error.
        /// </summary>
        Error = -1,

        /// <summary>
        /// Old server.
        /// </summary>
        OldServer = 0,

        /// <summary>
        /// Synchronization device not detected.
        /// </summary>
        NotDetected = 1,

        /// <summary>
        /// Device detected.
        /// </summary>
        Detected = 2
    }
}
