/*
 * One input's status as a key-value dictionary. Its typed BlockCounter and DataCounter entries are
 * filled by DeviceDataWriterReader.ManipulateDeviceStatus, and a missing entry reads as 0.
 */
using Solrilor.Utils.Collections;
using System.Collections.Generic;

namespace Solrilor.Devices
{
    public class InputStatus : EquatableDictionary<InputStatus>
    {
        public InputStatus(IDictionary<string, object> properties)
        {
            foreach (var key in properties.Keys)
            {
                this.Add(key, properties[key]);
            }
        }

        public int BlockCounter
        {
            get => TryGetValue(nameof(BlockCounter), 0);
            set => this[nameof(BlockCounter)] = value;
        }

        public long DataCounter
        {
            get => TryGetValue(nameof(DataCounter), 0L);
            set => this[nameof(DataCounter)] = value;
        }
    }
}
