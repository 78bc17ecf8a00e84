using System.Collections.Generic;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.DataSources
{
    /// <summary>
    /// Which blocks of a channel are shown, shared by every curve on the same input or file
    /// channel through one key per channel. Nothing in the program hides blocks, so every block of
    /// every channel is shown.
    /// </summary>
    public static class GlobalBlockConf
    {
        /// <summary>
        /// Key of a recorder input, e.g. "0A1"; null while the input is not connected (a curve
        /// restored before its recorder asks again).
        /// </summary>
        public static string Key(Input input)
        {
            if (input == null)
                return null;
            return string.Format("{0}{1}{2}", input.Device.DeviceIndex, input.Board.BoardAddress, input.InputIndex + 1);
        }

        /// <summary>
        /// Key of a file channel: path, measurement and channel index.
        /// </summary>
        public static string Key(string filePath, int measurementIndex, int channelIndex)
        {
            return string.Format("{0}[{1},{2}]", filePath, measurementIndex, channelIndex);
        }

        public static bool GetShowBlockForKey(string key, int blockNr)
        {
            return true;
        }

        public static bool GetShowBlockForChannel(Input input, int blockNr)
        {
            return GetShowBlockForKey(Key(input), blockNr);
        }

        /// <summary>
        /// Removes the hidden blocks from the list of visible blocks.
        /// </summary>
        public static void GetShowBlockForChannel(Input input, List<int> visibleBlks)
        {
            string key = Key(input);
            visibleBlks.RemoveAll(b => !GetShowBlockForKey(key, b));
        }

        public static bool GetShowBlockForFile(string filePath, int measurementIndex, int channelIndex, int blockNr)
        {
            return GetShowBlockForKey(Key(filePath, measurementIndex, channelIndex), blockNr);
        }

        public static void GetShowBlockForFile(string filePath, int measurementIndex, int channelIndex, List<int> visibleBlks)
        {
            string key = Key(filePath, measurementIndex, channelIndex);
            visibleBlks.RemoveAll(b => !GetShowBlockForKey(key, b));
        }
    }
}
