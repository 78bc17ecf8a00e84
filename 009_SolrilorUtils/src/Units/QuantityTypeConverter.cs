using System;
using System.ComponentModel;
using System.Globalization;

namespace Solrilor.Utils.Units
{
    /// <summary>
    /// Shows a Quantity as "value unit" text and reads it back through Quantity.Parse, e.g. in a
    /// PropertyGrid.
    /// </summary>
    public class QuantityTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
                return Quantity.Parse(text.Trim());
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Quantity)
                return ((Quantity)value).ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
