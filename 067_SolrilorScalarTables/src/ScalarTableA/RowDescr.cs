/*
 * Describes one table row: the source waveform, baseline and hysteresis, the cursor pair used for
 * calculations, row height and whether the dual part is shown.
 */
using Solrilor.DataSources;

namespace Solrilor.ScalarTables.ScalarTableA
{
    public class RowDescr
    {
        private int          _cursor1Index;
        private int          _cursor2Index = 1; // Not 0, which would cause division by zero.
        private WaveformDescription _waveformDescription;
        /// <summary>
        /// Baseline and hysteresis start as NaN rather than null, and their setters turn null into
        /// NaN, so BaseLine and Hysteresis never return null; a missing value reads as NaN.
        /// </summary>
        private double?      _baseline    = double.NaN;
        private double?      _hysteresis  = double.NaN;
        private bool         _showDualPart;
        private int          _rowHeight   = 18; // Default value.


        public RowDescr()
        {

        }

        public RowDescr(WaveformDescription trcSrcDescr)
        {
            _waveformDescription = trcSrcDescr;
        }

        /// <summary>
        /// Sets all three values; the cursor defaults 0 and 1 and the height 18 still apply.
        /// </summary>
        public RowDescr(WaveformDescription trcSrcDescr, double baseLine, double hysteresis)
        {
            _waveformDescription = trcSrcDescr;
            _baseline   = baseLine;
            _hysteresis = hysteresis;

        }

        public bool ShowDualPart
        {
            set { _showDualPart = value; }
            get { return _showDualPart; }
        }


        
        public int RowHeight
        {
            set { _rowHeight = value; }
            get { return _rowHeight; }
        }

        public WaveformDescription TrcSrcDescr
        {
            get { return _waveformDescription; }
            set { _waveformDescription = value; }
        }

        /// <summary>
        /// Assigning null stores NaN, so after BaseLine = null a read returns NaN with HasValue
        /// true.
        /// </summary>
        public double? BaseLine
        {
            set 
            {
                if (value.HasValue == false)
                    _baseline = double.NaN;
                else
                    _baseline = value; 
            }
            get { return _baseline; }
        }

        public double? Hysteresis
        {
            set
            {
                if (value.HasValue == false)
                    _hysteresis = double.NaN;
                else
                    _hysteresis = value;
            }
            get { return _hysteresis; }
        }

        public int Crs1Index
        {
            set { _cursor1Index = value; }
            get { return _cursor1Index; }
        }

        /// <summary>
        /// Nothing keeps Crs2Index away from 0 or from Crs1Index; only the default avoids 0.
        /// </summary>
        public int Crs2Index
        {
            set { _cursor2Index = value; }
            get { return _cursor2Index; }
        }
    }
}
