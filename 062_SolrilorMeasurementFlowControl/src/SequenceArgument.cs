using System;
using System.Collections.Generic;

namespace Solrilor.MeasurementFlowControl
{
	/// <summary>
	/// Holds one typed step argument. Every assignment to Value, including the one in each
	/// constructor, raises ValueChanged, though no handler can be attached yet during construction.
	/// </summary>
	public class SequenceArgument
	{
		#region Constructors

		public SequenceArgument()
		{
			Value = null;
		}
		
		public SequenceArgument(Object value)
		{
			Value = value;
		}
		
		public SequenceArgument(String value)
		{
			Value = value;
		}
		
		public SequenceArgument(double value)
		{
			Value = value;
		}

		public SequenceArgument(int value)
		{
			Value = value;
		}

		public SequenceArgument(long value)
		{
			Value = value;
		}

		public SequenceArgument(bool value)
		{
			Value = value;
		}
		
		public SequenceArgument(List<String> value)
		{
			Value = value;
		}
		
		#endregion
		
		/// <summary>
		/// If string is empty, name of content should be shown as label text.
		/// </summary>
		public String LabelText
		{
			get
			{
				// Both null and empty fall back to the constraint name, so a Constraint must be
				// set before LabelText is read.
				if (String.IsNullOrEmpty(_labelText))
					return Constraint.Name;
				return _labelText;
			}
			set { _labelText = value; }
		}
		
		/// <summary>
		/// Read/Write value of property Validate.
		/// </summary>
		public bool Validate
		{
			get { return _validate; }
			set { _validate = value; }
		}
		
		/// <summary>
		/// Read/Write value of Property Constraint.
		/// </summary>
		public Constraint Constraint
		{
			get { return _constraint; }
			set { _constraint = value; }
		}
		
		/// <summary>
		/// Read/Write value of Property IsOptional.
		/// </summary>
		public bool IsOptional
		{
			get { return _isOptional; }
			set { _isOptional = value; }
		}

		/// <summary>
		/// Read/Write value of Property RenderArgument.
		/// </summary>
		public bool RenderArgument
		{
			get { return _renderArgument; }
			set { _renderArgument = value; }
		}
		
		/// <summary>
		/// Returns true if value is null.
		/// </summary>
		public bool IsEmpty
		{
			get { return Value == null;}
		}
		
		/// <summary>
		/// Read/Write value of Property Value. Raises event ValueChanged.
		/// </summary>
		public Object Value
		{
			get { return _value; }
			set
			{
				// The event fires on every assignment, even when the new value equals the old one.
				_value = value;
				RaiseValueChangedEvent();
			}
		}

		/// <summary>
		/// Value as string representation. Value is converted to a string. Not validated.
		/// </summary>
		public String ValueAsString
		{
			// Same result as StringValue and ToString; throws when Value is null.
			get { return Value.ToString(); }
		}
		
		/// <summary>
		/// Returns value as string represenation. Call raises a System.NullReferenceException if Value is null.
		/// </summary>
		public string StringValue
		{
			get { return Value.ToString(); }
		}
		
		/// <summary>
		/// Returns true if string value is empty or null. Call raises a System.NullReferenceException 
		/// if Value is null.
		/// </summary>
		public bool IsStringValueEmptyOrNull
		{
			get { return String.IsNullOrEmpty(Value.ToString());}
		}
		
		/// <summary>
		/// Returns value as double. Call raises a System.NullReferenceException if Value is null.
		/// </summary>
		public double DoubleValue
		{
			get { return Convert.ToDouble(Value); }
		}
		
		/// <summary>
		/// Returns value as integer. Call raises a System.NullReferenceException if Value is null.
		/// </summary>
		public Int32 IntegerValue
		{
			get { return Convert.ToInt32(Value); }
		}
		
		/// <summary>
		/// Returns value as bool Call raises a System.NullReferenceException if Value is null.
		/// </summary>
		public bool BoolValue
		{
			// A direct cast, so an Int32 or a string "true" throws InvalidCastException rather
			// than converting.
			get { return (bool)Value; }
		}
		
		/// <summary>
		/// Returns string list. Conversion to List of  string. Call raises a System.NullReferenceException 
		/// if Value is null.
		/// </summary>
		public List<String> StringList
		{
			get { return (List<String>)Value; }
		}

		/// <summary>
		/// Returns tru if value is of type String List.
		/// </summary>
		public bool IsStringList
		{
			get { return Value is List<String>; }
		}
		
		/// <summary>
		/// Returns true if value is of type String.
		/// </summary>
		public bool IsString
		{
			get { return Value is String; }
		}
		
		/// <summary>
		/// True if arguments value is double.
		/// </summary>
		public bool IsDouble
		{
			// Int32 and Int64 count as numbers too, so IsDouble can be true while the value is not
			// a Double; use DoubleValue to read it.
			get { return Value is Double || Value is Int32 || Value is Int64; }
		}
		
		/// <summary>
		/// True if arguments value is integer.
		/// </summary>
		public bool IsInteger
		{
			get { return Value is Int32; }
		}
	
		/// <summary>
		/// Event for value changed.
		/// </summary>
		public event EventHandler<SequenceArgumentEventArgs> ValueChanged;

		/// <summary>
		/// Raises event ValueChanged.
		/// </summary>
		protected void RaiseValueChangedEvent()
		{
			// Reads the delegate field twice; a handler removed from another thread between the
			// check and the call can still make this throw.
			if (ValueChanged != null)
				ValueChanged(this, new SequenceArgumentEventArgs(this));
		}
		
		/// <summary>
		/// Returns the string representation of the constraint.
		/// <see cref="Constraint.GetStringRepresantation"/>
		/// </summary>
		public String GetValue()
		{
			return Constraint.GetStringRepresantation(this);
		}
		
		/// <summary>
		/// Validates the given text and sets the converted value if it is valid.
		/// </summary>
		public void SetValue(String value)
		{
			Object convertedValue;
			// An invalid text leaves Value unchanged and raises no event; the caller gets no
			// result telling it whether the value was accepted.
			if (Constraint.Validate(value, IsOptional, out convertedValue))
				Value = convertedValue;
		}

		/// <summary>
		/// Value as string representation.
		/// <see cref="ValueAsString"/>
		/// </summary>
		public override string ToString()
		{
			return Value.ToString();
		}

		// conversions
		
		public static implicit operator SequenceArgument(double number)
		{
			// These implicit conversions let step code assign plain literals to an argument, e.g.
			// 5, "x" or true.
			return new SequenceArgument(number);
		}
		
		public static implicit operator SequenceArgument(int number)
		{
			return new SequenceArgument(number);
		}
		
		public static implicit operator SequenceArgument(long number)
		{
			return new SequenceArgument(number);
		}
		
		public static implicit operator SequenceArgument(String text)
		{
			return new SequenceArgument(text);
		}
		
		public static implicit operator SequenceArgument(bool value)
		{
			return new SequenceArgument(value);
		}

		public static implicit operator SequenceArgument(List<string> value)
		{
			return new SequenceArgument(value);
		}
		
		#region Attributes
		
		private Object _value;
		private bool _isOptional;
		private Constraint _constraint;
		private String _labelText;
		private bool _validate = true;
		private bool _renderArgument = true;

		#endregion
	}
}
