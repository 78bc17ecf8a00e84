/*
 * Holds a measurement device's state: its measurement number, start time and auto-sequence status,
 * each freely readable and writable, with the status set to No_Sequence on construction.
 */
using System;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class MeasurementDeviceStatus
    {
        public MeasurementDeviceStatus()
        {
            AutoSeqStatus = VhmAutoseqStatus.No_Sequence;
        }

        /// <summary>
        /// Starts at -1, and StartTime at DateTime.MinValue, until a caller assigns them.
        /// </summary>
        private int _measurementNr = -1;
        
        private DateTime _startTime = DateTime.MinValue;


        public DateTime StartTime
        {
            get => _startTime;
            set => _startTime = value;
        }

        public VhmAutoseqStatus AutoSeqStatus { get; set; }

        public int MeasurementNr
        {
            get => _measurementNr;
            set
            {
                if (_measurementNr == value) return;
                _measurementNr = value;
            }
        }
    }
}
