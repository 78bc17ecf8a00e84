/*
 * Holds a 2D point as two UnitScalar values sharing one unit, and converts it to another unit at a
 * given DPI or at the screen DPI. The unit is fixed at construction; X and Y change only the
 * values. UnitPointTypeConverter writes a point as "X; Y" and parses that form back, taking the
 * unit from the last point it wrote.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace Solrilor.Utils.GDI
{
    [TypeConverter(typeof (UnitPointTypeConverter))]
    public class UnitPoint
    {
        /// <summary>
        /// The default point is (0, 0) in millimeters, and each scalar assumes a 96 DPI source.
        /// </summary>
        private UnitScalar _x = new UnitScalar(0, Unit.Millimeters);
        private UnitScalar _y = new UnitScalar(0, Unit.Millimeters);

        public UnitPoint()
        {
        }

        public UnitPoint(float x, float y, Unit unit)
        {
            // The scalars are created at zero in the requested unit before X and Y are assigned,
            // so the unit is set even when a coordinate stays zero.
            _x = new UnitScalar(0, unit);
            _y = new UnitScalar(0, unit);
            X = x;
            Y = y;
        }

        public UnitPoint(PointF point, Unit unit)
            : this(point.X, point.Y, unit)
        {
        }

        public UnitPoint(float same, Unit unit) : this(same, same, unit)
        {
        }

        public PointF Convert(float dpi, Unit destUnit)
        {
            return new PointF(_x.Convert(dpi, destUnit), _y.Convert(dpi, destUnit));
        }

        /// <summary>
        /// Uses the screen DPI measured by DIP as the destination DPI.
        /// </summary>
        public PointF Convert(Unit destUnit)
        {
            return new PointF(_x.Convert(DIP.ScreenDpi, destUnit), _y.Convert(DIP.ScreenDpi, destUnit));
        }

        public float X
        {
            get { return _x.Value; }
            set
            {
                if (_x.Value == value)
                    return;
                _x.Value = value;
            }
        }

        public float Y
        {
            get { return _y.Value; }
            set
            {
                if (_y.Value == value)
                    return;
                _y.Value = value;
            }
        }

        /// <summary>
        /// Read from X only; both scalars are built with the same unit in every constructor.
        /// </summary>
        public Unit Unit
        {
            get { return _x.Unit; }
        }

        public override string ToString()
        {
            return string.Format("X: {0}  Y: {1}", X, Y);
        }
    }

    public class UnitPointTypeConverter : TypeConverter
    {
        /// <summary>
        /// Remembers the last UnitPoint turned into a string; it supplies the unit for parsing and
        /// gates CanConvertFrom.
        /// </summary>
        private UnitPoint _unitPoint;

        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return destinationType == typeof (string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            System.Type destinationType)
        {
            if (value is UnitPoint)
            {
                StringBuilder strBuilder = new StringBuilder();
                UnitPoint unitPoint = (UnitPoint) value;
                _unitPoint = unitPoint;
                strBuilder.Append(unitPoint.X);
                strBuilder.Append("; ");
                strBuilder.Append(unitPoint.Y);
                return strBuilder.ToString();
            }
            _unitPoint = null;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return sourceType == typeof (string) && _unitPoint != null;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Expects "X; Y" as written by ConvertTo, e.g. "10; 3" gives (10, 3) in the
                // remembered point's unit; text that fails to parse goes to the base converter.
                string[] strings = value.ToString().Split(new char[] {';'});
                if (float.TryParse(strings[0], out float x)
                    && float.TryParse(strings[1], out float y))
                {
                    return new UnitPoint(x, y, _unitPoint.Unit);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
