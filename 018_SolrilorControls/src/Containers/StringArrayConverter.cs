using System;
using System.ComponentModel;
using System.Globalization;

namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// Shows a string array as one comma-separated line, e.g. {"None", "Edit"} as "None, Edit",
    /// and reads such a line back.
    /// </summary>
    public class StringArrayConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);
            return Array.ConvertAll(text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), item => item.Trim());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is string[])
                return string.Join(", ", (string[])value);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
