/*
 * Holds one dial tick: its scale value, the outer and inner screen points of its line, and whether
 * it is drawn as a major tick. Value and the major flag are fixed at construction, while the
 * screen points can be replaced.
 */
using Solrilor.Utils.Collections;
using System.Drawing;

namespace Solrilor.DigitalAnalogReadouts
{
    public class Mark
    {
        double _value;
        ValuePair<PointF, PointF> _ScreenValues;
        bool _IsMajor;

        public double Value
        {
            get { return _value; }
        }

        public ValuePair<PointF, PointF> ScreenValues
        {
            get { return _ScreenValues; }
            set { _ScreenValues = value; }
        }

        public bool IsMajor
        {
            get { return _IsMajor; }
        }

        /// <summary>
        /// Creates a minor tick; the three-argument overload chains here and then sets the flag.
        /// </summary>
        public Mark(double value, ValuePair<PointF, PointF> ScreenValues)
        {
            _value = value;
            _ScreenValues = ScreenValues;
            _IsMajor = false;
        }

        public Mark(double value, ValuePair<PointF, PointF> ScreenValues, bool IsMajor)
            : this(value, ScreenValues)
        {
            _IsMajor = IsMajor;
        }
    }
}
