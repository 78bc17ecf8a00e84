using Solrilor.FormulaInterface;
using Solrilor.SignalProcessing.VirtualArray;
using System;
using System.Numerics;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Wraps the calculated value with attributes.
    /// </summary>
    public class ScalarValueWrapper
	{
		private string _name;
		private string _unit;
		private TDataType _dataType;
		private object _value;
		private double _real;
		private double _complex;

		/// <summary>
		/// Creates a wrapper around a calculated value.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public ScalarValueWrapper(string name, IpValue value)
		{
			// The value is dereferenced below without a null check, so a null value throws here.
			IpValue = value;

			this._name = name;
			this._unit = value.Unit;
			// Complex values fill only Real and Complex and leave Value null, so DoubleValue and
			// the array accessors cannot be used for them.
			if (value.IsComplex) {
				_real = value.Real;
				_complex = value.Imaginary;	
			} else if (value.IsNumber) {
				// Numbers are stored as a boxed double, which is the only case where DoubleValue
				// succeeds.
				_value = value.DoubleValue;
			} else {
				_value = value.Value;
			}
			this._dataType = value.Type;

		}

		/// <summary>
		/// Gets the IpValue.
		/// </summary>
		public IpValue IpValue { get; }

		/// <summary>
		/// Name of the calculated value.
		/// </summary>
		public string Name
		{
			get { return this._name; }
		}

		/// <summary>
		/// Unit of the calculated value.
		/// </summary>
		public string Unit
		{
			get { return this._unit; }
		}

		/// <summary>
		/// Datatype of the calculated value.
		/// </summary>
		public TDataType DataType
		{
			get { return this._dataType; }
		}

		/// <summary>
		/// Calculated value.
		/// </summary>
		public object Value
		{
			get { return this._value; }
		}

        /// <summary>
        /// Calculated value as double.
        /// </summary>
        public double DoubleValue
        {
            // The unboxing cast throws when the wrapped value is not a number, for example an
            // array or a complex value.
            get { return (double)_value; }
        }

		/// <summary>
		/// Calculated complex real-value.
		/// </summary>
		public double Real
		{
			get { return _real; }
		}

		/// <summary>
		/// Calculated complex imaginary value.
		/// </summary>
		public double Complex
		{
			get { return _complex; }
		}

		/// <summary>
		/// Calculated value as double array.
		/// </summary>
		public VirtualArray<double> DoubleArray
        {
            // The cast throws when the value is not a double array; check IsDoubleArray first.
            get { return (VirtualArray<double>)_value; }
        }

		/// <summary>
		/// Calculated value as string array.
		/// </summary>
		public VirtualArray<string> StringArray
		{
			// The cast throws when the value is not a string array; check IsStringArray first.
			get { return (VirtualArray<string>)_value; }
        }

        /// <summary>
        /// Checks if the calculated value is a double array.
        /// </summary>
        public bool IsDoubleArray
        {
            get { return _value is VirtualArray<double>; }
        }

		/// <summary>
		/// Checks if the calculated value is complex array.
		/// </summary>
		public bool IsComplexArray
		{
			get { return _value is VirtualArray<System.Numerics.Complex>; }
        }

        /// <summary>
        /// Checks if the calculated value is a string array.
        /// </summary>
        public bool IsStringArray
        {
            get { return _value is VirtualArray<string>; }
        }

		/// <summary>
		/// Checks if the calculated value is a multidimensional array.
		/// </summary>
		public bool IsMultidimensionalArray
		{
			// True only for a .NET array of rank two or more; VirtualArray values never count.
			get { return _value is Array && ((Array)_value).Rank > 1; }
		}

		/// <summary>
		/// Renders humanized datatype of the calculated value.
		/// </summary>
		/// <returns></returns>
		public string RenderDataTypeHumanized()
		{
			if (IpValue != null)
			{
				return this.IpValue.RenderDataTypeHumanized();
			}
			return "";
		}
	}
}
