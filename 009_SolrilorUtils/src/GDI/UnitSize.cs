/*
 * Holds a read-only width and height in one unit and converts them to another unit at a given DPI.
 * UnitSizeTypeConverter writes a size as "Width; Height" and reads that form back, reusing the
 * unit of the size it last turned into text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace Solrilor.Utils.GDI
{
    [TypeConverter(typeof (UnitSizeTypeConverter))]
    public class UnitSize
    {
        /// <summary>
        /// Both scalars are created with the same unit and a 96 DPI source; Unit reads it from the
        /// width.
        /// </summary>
        private UnitScalar _width;
        private UnitScalar _height;

        public UnitSize(float width, float height, Unit unit)
        {
            _width = new UnitScalar(width, unit);
            _height = new UnitScalar(height, unit);
        }

        public SizeF Convert(float dpi, Unit destUnit)
        {
            return new SizeF(_width.Convert(dpi, destUnit), _height.Convert(dpi, destUnit));
        }

        public float Width
        {
            get { return _width.Value; }
        }

        public float Height
        {
            get { return _height.Value; }
        }

        public Unit Unit
        {
            get { return _width.Unit; }
        }
    }

    public class UnitSizeTypeConverter : TypeConverter
    {
        /// <summary>
        /// Set by each ConvertTo call and cleared when the value isn't a UnitSize; CanConvertFrom
        /// answers true for strings only while it is set.
        /// </summary>
        private UnitSize _unitSize;

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof (string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
            Type destinationType)
        {
            if (value is UnitSize)
            {
                StringBuilder strBuilder = new StringBuilder();
                UnitSize unitSize = (UnitSize) value;
                _unitSize = unitSize;
                strBuilder.Append(unitSize.Width);
                strBuilder.Append("; ");
                strBuilder.Append(unitSize.Height);
                return strBuilder.ToString();
            }
            _unitSize = null;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof (string) && _unitSize != null;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Splits on the semicolon; e.g. "30; 20" becomes 30 by 20 in the remembered unit,
                // and text that fails to parse falls to the base converter.
                string[] strings = value.ToString().Split(new char[] { ';' });
                if (float.TryParse(strings[0], out float width)
                    && float.TryParse(strings[1], out float height))
                {
                    return new UnitSize(width, height, _unitSize.Unit);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
