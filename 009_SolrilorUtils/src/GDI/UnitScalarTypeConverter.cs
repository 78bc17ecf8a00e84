using System;
using System.ComponentModel;
using System.Globalization;

namespace Solrilor.Utils.GDI
{
    /// <summary>
    /// Shows a UnitScalar as its value in a PropertyGrid and sets the value typed in, keeping the
    /// unit.
    /// </summary>
    public class UnitScalarTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            var current = context?.PropertyDescriptor?.GetValue(context.Instance) as UnitScalar;
            Unit unit = current != null ? current.Unit : Unit.Millimeters;
            return new UnitScalar(float.Parse(text, culture ?? CultureInfo.CurrentCulture), unit);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var scalar = value as UnitScalar;
            if (destinationType == typeof(string) && scalar != null)
                return scalar.Value.ToString(culture ?? CultureInfo.CurrentCulture);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
