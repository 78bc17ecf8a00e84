/*
 * A device's status as a key-value dictionary, with typed accessors for error, start time and
 * measurement number and a separate list of board statuses. Properties are copied in at
 * construction, and a missing key reads as the accessor's default.
 */
using Solrilor.Utils.Collections;
using System;
using System.Collections.Generic;

namespace Solrilor.Devices
{
    public class DeviceStatus : EquatableDictionary<DeviceStatus>
    {
        public DeviceStatus(IDictionary<string, object> properties,
                            List<BoardStatus> boards)
        {
            foreach (var key in properties.Keys)
            {
                this.Add(key, properties[key]);
            }
            Boards = boards;
        }

        public ErrorCode Error
        {
            get => TryGetValue(nameof(Error), ErrorCode.NoError);
            set => this[nameof(Error)] = value;
        }

        public DateTime StartTime
        {
            get => TryGetValue(nameof(StartTime), DateTime.MinValue);
            set => this[nameof(StartTime)] = value;
        }

        public int MeasurementNumber
        {
            get => TryGetValue(nameof(MeasurementNumber), -1);
            set => this[nameof(MeasurementNumber)] = value;
        }

        public List<BoardStatus> Boards { get; set; }

        /// <summary>
        /// Folds each board's hash into the dictionary's hash in list order, so the same boards in
        /// another order hash differently. A start value h with boards b1 and b2 gives (h × 3 + b1)
        /// × 3 + b2, and a null list leaves h unchanged.
        /// </summary>
        protected override int IncludeIntoHashCode(int currentHashCode)
        {
            if (Boards != null)
            {
                foreach (var board in Boards)
                {
                    currentHashCode = currentHashCode * 3 + board.GetHashCode();
                }
            }
            return currentHashCode;
        }
    }
}
