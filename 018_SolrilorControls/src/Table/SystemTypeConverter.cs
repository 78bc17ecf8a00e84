using System;
using System.ComponentModel;

namespace Solrilor.Controls.Table {
	/// <summary>
	/// Summary description for SystemTypeConverter.
	/// </summary>
	public class SystemTypeConverter : TypeConverter {
		/// <summary>
		/// Determines whether the converter can actually perform the conversion.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			// We can convert a System.Type to a string
			if (sourceType == typeof(string)) {
				return true;
			}

			// Let the base class do what it can with this value.
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Convert a string value to a Type
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context,
				System.Globalization.CultureInfo culture, object value) {
			// Convert the string back into a Type
			if (value is string) {
				string typeName = value.ToString();
				// Type.GetType returns null when the name cannot be resolved, so an unknown type
				// name converts to null.
				return System.Type.GetType(typeName);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Convert a Type to a string.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context,
				System.Globalization.CultureInfo culture, object value, Type destinationType) {
			if (destinationType == typeof(string)) {
				System.Type type = (System.Type)value;
				// The value must be a non-null Type. The assembly-qualified name lets ConvertFrom
				// find types outside the core library again.
				return type.AssemblyQualifiedName;
			}
			// Let the base class handle this conversion
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
