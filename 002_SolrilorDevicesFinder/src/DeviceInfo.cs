/*
 * Describes a found device: connection and id are stored as dictionary entries under "Connection"
 * and "Id", and its boards are kept in a separate list property.
 */
using Solrilor.Utils.Collections;
using System.Collections.Generic;

namespace Solrilor.Devices.Finder
{
    public class DeviceInfo : EquatableDictionary<DeviceInfo>
    {
        public DeviceInfo()
        { }

        public DeviceInfo(string connection, string deviceId, List<BoardInfo> boards)
        {
            Add("Connection", connection);
            Add("Id", deviceId);
            Boards = boards;
        }

        /// <summary>
        /// These properties have no setter, so only the constructor's Add calls give them values.
        /// </summary>
        public string Connection { get => TryGetValue<string>("Connection"); }

        public string Id { get => TryGetValue<string>("Id"); }

        public List<BoardInfo> Boards { get; set; } = new List<BoardInfo>();
    }
}
