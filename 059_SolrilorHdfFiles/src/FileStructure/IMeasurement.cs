/*
 * A measurement belongs to one file, holds a read-only list of channels and is stored with a name
 * and opaque settings bytes. It also stores named string settings through the key-based methods.
 * Channels are added through the AppendChannel and AppendRawChannel overloads.
 */
using System;
using System.Collections.ObjectModel;

using Solrilor.HdfFiles.FileTypes;

namespace Solrilor.HdfFiles.FileStructure
{
    public interface IMeasurement
    {
        ITpc5File File { get; }

        ReadOnlyCollection<IChannel> Channels { get; }

        String Name { get; set; }

        byte[] Settings { get; set; }

        DateTime StartTime { get; }

        DateTimeOffset StartTimeOffset { get; }

        IChannel AppendChannel();

        /// <summary>
        /// The masks go to the new channel as its AnalogMask and MarkerMask.
        /// </summary>
        IChannel AppendRawChannel(int analogMask, int markerMask);

        /// <summary>
        /// A raw channel of 16 bit samples without marker bits.
        /// </summary>
        IChannel AppendRawChannel();

        IChannel AppendChannel(IChannel templateChannel, bool copyBlocks);

        // hw-settings

        string[] LoadAllSettings();

        void SaveAllSettings();

        String GetSettings(string key);

        /// <summary>
        /// Returns false instead of throwing when the write fails.
        /// </summary>
        Boolean SetSettings(string key, string settings);
    }
}
