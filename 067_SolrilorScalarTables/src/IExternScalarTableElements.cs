using System;
using System.Drawing;
using Solrilor.MeasurementMetaData;
using Solrilor.Utils;

namespace Solrilor.ScalarTables
{
	/// <summary>
	/// Provides methods to access variables
	/// </summary>
	public interface IExternScalarTableElements
	{
		/// <summary>
		/// to specify the Variable with access methods and unit
		/// </summary>
		/// <param name="variableName">the variablename</param>
		object GetVariableValue(string variableName, out string unit);

		/// <summary>
		/// Gets or sets the NDigits to limit the digits after the "."
		/// </summary>
		int NDigits { get; set; }

		/// <summary>
		/// Gets or sets the number format
		/// </summary>
		NumberFormattingMode NumberFormat { get; set; }

		/// <summary>
		/// Gets or sets the flag if the table numbers should display engineering mode
		/// </summary>
        [Obsolete("Dont use this property anymore. This is replaced by the NumberFormat property.", false)]
		bool EngineeringMode { get; set; }

		/// <summary>
		/// Read-only flag for using the trace color as the scalar function background.
		/// </summary>
		bool UseTraceColorForScalarFunctionBackground { get; }

        /// <summary>
        /// Gets the font that should be used for this table element.
        /// </summary>
        Font Font { get; }
	}
}
