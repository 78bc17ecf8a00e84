using System;

namespace Solrilor.Devices
{
    /// <summary>
    /// Diese Klasse ist dazu da die Haupteinstellungen der Measuruments zu verwalten. 
    /// (Mode, MaxContiniousBlockLength, BlockSize, NrOfBlocks, SampleRate, TriggerDelay, SinglShot)
    /// </summary>
    public class SystemStatus
    {
        #region Private
        private Int32 _measurementNumber;
        /// <summary>
        /// MinValue, so any real start time compares as later in System's checks.
        /// </summary>
        private DateTime _startTime = DateTime.MinValue;
        #endregion Private

        #region Public
        public MeasurementSettings MeasurementSettings { get; }
        public Int32 MeasurementNumber
        {
            get => _measurementNumber;
            set
            {
                if (_measurementNumber == value) return;
                _measurementNumber = value;
            }
        }
        public DateTime StartTime
        {
            get => _startTime; 
            set
            {
                if (_startTime == value) return;

                _startTime = value;
            }
        }
        #endregion Public

        /// <summary>
        /// Initial wird der Measuruements Lader im Constructor definiert (Passiert im SystemStatic Constructor)
        /// </summary>
        /// <param name="container"></param>
        public SystemStatus(ExternalMeasurementContainer container)
        {
            // Gets the same container that System updates when ExternalMeasurement is set.
            this.MeasurementSettings = new MeasurementSettings(container);          
        }
    }
}
