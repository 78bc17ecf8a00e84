/*
 * Holds the recording mode, block size, block count and maximum continuous data length. Each
 * getter defers to the external measurement while one is set and has UseExternalMeasurement on.
 * Setters always write the local field, so a value set while the external source is active stays
 * hidden until that source is switched off or removed. The container is shared by reference, so
 * swapping its ExternalMeasurement takes effect on the next read. It must not be null, because
 * every getter dereferences it.
 */
namespace Solrilor.Devices
{
    public class MeasurementSettings
    {
        private ExternalMeasurementContainer _externalContainer;
        private MeasurementMode _mode = MeasurementMode.Continuous;
        private int _blockSize = 1024;
        private int _nrOfBlocks = 3;
        private long _continuousMaximumDataLength = -1;

        public MeasurementSettings(ExternalMeasurementContainer externalContainer)
        {
            _externalContainer = externalContainer;
        }

        public MeasurementMode Mode
        {
            get
            {
                if (_externalContainer.ExternalMeasurement != null && _externalContainer.ExternalMeasurement.UseExternalMeasurement)
                    return _externalContainer.ExternalMeasurement.Mode;
                else
                    return _mode;
            }
            set
            {
                _mode = value;
            }
        }

        public int BlockSize
        {
            get
            {
                if (_externalContainer.ExternalMeasurement != null && _externalContainer.ExternalMeasurement.UseExternalMeasurement)
                    return _externalContainer.ExternalMeasurement.BlockSize;
                else
                    return _blockSize;
            }
            set
            {
                _blockSize = value;
            }
        }

        public int NrOfBlocks
        {
            get
            {
                if (_externalContainer.ExternalMeasurement != null && _externalContainer.ExternalMeasurement.UseExternalMeasurement)
                    return _externalContainer.ExternalMeasurement.NrOfBlocks;
                else
                    return _nrOfBlocks;
            }
            set
            {
                _nrOfBlocks = value;
            }
        }

        public long ContinuousMaximumDataLength
        {
            get
            {
                // The external source supplies this value from its ContinuousMaximumBlockLength.
                if (_externalContainer.ExternalMeasurement != null && _externalContainer.ExternalMeasurement.UseExternalMeasurement)
                    return _externalContainer.ExternalMeasurement.ContinuousMaximumBlockLength;
                else
                    return _continuousMaximumDataLength;
            }
            set
            {
                _continuousMaximumDataLength = value;
            }
        }
    }
}
