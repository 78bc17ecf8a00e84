/*
 * Holds one measurement with its unit and the DPI it was taken at, and converts it between
 * millimeters, inches, twips and device units. Instance conversions pass the stored value, DPI and
 * unit to the static ConvertToUnit, which handles a fixed set of unit pairs. Assigning a different
 * value raises ValueChanged.
 */
using System;
using System.ComponentModel;

namespace Solrilor.Utils.GDI
{
    [TypeConverter(typeof (UnitScalarTypeConverter))]
    public class UnitScalar
    {
        private Unit _unit;
        /// <summary>
        /// The value starts as NaN, which equals nothing, so the first assignment always raises
        /// ValueChanged.
        /// </summary>
        private float _value = float.NaN, _dpi = 96;

        public UnitScalar()
        {
            _dpi = 96f;
        }

        public UnitScalar(float dpi)
        {
            _dpi = dpi;
        }

        public UnitScalar(float dpi, float value, Unit unitOfValue)
            : this(dpi)
        {
            Value = value;
            Unit = unitOfValue;
        }

        public UnitScalar(float value, Unit unitOfValue) : this(96f, value, unitOfValue)
        {
        }

        public float Value
        {
            get { return _value; }
            set
            {
                // Equal values are ignored, so no event is raised when nothing changes.
                if (value == _value)
                    return;
                _value = value;
                RaiseValueChangedEvent();
            }
        }

        public Unit Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        public event EventHandler ValueChanged;

        protected void RaiseValueChangedEvent()
        {
            EventHandler handler = ValueChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        public float Convert(Unit destinationUnit)
        {
            // Source and destination DPI are both the stored one, so DeviceUnit to DeviceUnit
            // returns the value unchanged.
            return ConvertToUnit(Value, _dpi, _dpi, Unit, destinationUnit);
        }

        public float Convert(float dpi, Unit destinationUnit)
        {
            return ConvertToUnit(Value, _dpi, dpi, Unit, destinationUnit);
        }

        public void ConvertItself(float dpi, Unit destUnit)
        {
            // Converts with the current unit first, then switches the unit; the stored DPI is
            // kept, so later device-unit conversions still use it as the source DPI.
            var result = Convert(dpi, destUnit);
            Unit = destUnit;
            Value = result;
        }

        public static float ConvertToUnit(float scalar, float destinationDpi, Unit sourceUnit, Unit destinationUnit)
        {
            // Assumes the source was measured at 96 DPI.
            return ConvertToUnit(scalar, 96f, destinationDpi, sourceUnit, destinationUnit);
        }

        public static float ConvertToUnit(float scalar, float sourceDpi, float destinationDpi, 
            Unit sourceUnit, Unit destinationUnit)
        {
            // One inch is 25.4 mm and 1440 twips; e.g. 1440 twips gives 25.4 mm, and 25.4 mm times
            // 0.03937008 gives about 1 inch.
            if (sourceUnit == Unit.Millimeters && destinationUnit == Unit.Inches)
                scalar *= 0.03937008f;
            else if (sourceUnit == Unit.Millimeters && destinationUnit == Unit.DeviceUnit)
            {
                scalar = GraphicsHelper.MMtoPixel(destinationDpi, scalar);
                // Only the millimeter to device-unit path rounds up to a whole device unit.
                scalar = (int) Math.Ceiling(scalar);
            }
            else if (sourceUnit == Unit.Inches && destinationUnit == Unit.Millimeters)
                scalar *= 25.4f;
            else if (sourceUnit == Unit.Inches && destinationUnit == Unit.DeviceUnit)
            {
                scalar = scalar*25.4f;
                scalar = GraphicsHelper.MMtoPixel(destinationDpi, scalar);
            }
            else if (sourceUnit == Unit.DeviceUnit && destinationUnit == Unit.Millimeters)
                scalar = GraphicsHelper.PixeltoMM(destinationDpi, scalar);
            else if (sourceUnit == Unit.DeviceUnit && destinationUnit == Unit.Inches)
            {
                scalar = GraphicsHelper.PixeltoMM(destinationDpi, scalar);
                scalar = scalar*1.0f/25.4f;
            }
            else if (sourceUnit == Unit.Twip && destinationUnit == Unit.Millimeters)
            {
                scalar = ((scalar*1.0f)/1440.0f)*25.4f;
            }
            else if (sourceUnit == Unit.Twip && destinationUnit == Unit.DeviceUnit)
            {
                scalar = ((scalar*1.0f)/1440.0f)*25.4f;
                scalar = GraphicsHelper.MMtoPixel(destinationDpi, scalar);
            }
            else if (sourceUnit == Unit.DeviceUnit && destinationUnit == Unit.Twip)
            {
                scalar = GraphicsHelper.PixeltoMM(destinationDpi, scalar);
                scalar = (scalar*1440)/25.4f;
            }
            else if (sourceUnit == Unit.Millimeters && destinationUnit == Unit.Twip)
            {
                scalar = (scalar*1440)/25.4f;
            }
            else if (sourceUnit == Unit.DeviceUnit && destinationUnit == Unit.DeviceUnit)
            {
                // Source DPI is used only in this branch; e.g. 100 at 96 DPI becomes 150 at 144
                // DPI.
                scalar = scalar*destinationDpi/sourceDpi;
            }
            // Any unit pair not matched above, such as millimeters to millimeters, returns the
            // input unchanged.
            return scalar;
        }

        public override string ToString()
        {
            return string.Format("Value: {0}", Value);
        }
    }
}
