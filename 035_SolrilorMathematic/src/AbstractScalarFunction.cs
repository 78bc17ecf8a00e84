/*
 * Base class for scalar measurements on a trace of type T. It holds display metadata (name,
 * abbreviation, unit), a primary trace, an optional reference trace and a stored result.
 * Subclasses supply Calculate and Clone.
 */
using System.Xml.Serialization;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing;
namespace Solrilor.Mathematic
{
	public abstract class AbstractScalarFunction<T> where T : ScalarTraceData
	{
		private T _primaryTrace;

		private T _refTrace;

		private ScalarFunctionResult _result;

		protected string _name;

		protected string _abbreviation;

		protected string _abbreviationWithoutChannelName;

		protected string _unit;

		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}
		public virtual string Abbreviation
		{
			get
			{
				return this._abbreviation;
			}
			set
			{
				this._abbreviation = value;
			}
		}
		public virtual string AbbreviationWithoutChannelName
		{
			get
			{
				return this._abbreviationWithoutChannelName;
			}
		}
		public virtual string Unit
		{
			get
			{
				return this._unit;
			}
			set
			{
				this._unit = value;
			}
		}
		public T PrimaryTrace
		{
			get
			{
				return this._primaryTrace;
			}
			set
			{
				this._primaryTrace = value;
			}
		}
		public T RefTrace
		{
			get
			{
				return this._refTrace;
			}
			set
			{
				this._refTrace = value;
			}
		}
		[XmlIgnore]
		public ScalarFunctionResult Result
		{
			// Never returns null: until a result is stored, each read builds a new error result
			// saying "No result."
			get
			{
				if (this._result == null)
				{
					return new ScalarFunctionResult(new ScalarFunctionError("No result."));
				}
				return this._result;
			}
			set
			{
				this._result = value;
			}
		}
		public AbstractScalarFunction()
		{
		}
		public AbstractScalarFunction(string name, string abbreviation, string unit)
		{
			this.Name = name;
			this.Abbreviation = abbreviation;
			this.Unit = unit;
		}
		public abstract ScalarFunctionResult Calculate();
		public abstract AbstractScalarFunction<T> Clone();
		public string ClassName()
		{
			return this.ClassName(-1);
		}
		/// <summary>
		/// Uses the runtime type's name, so a derived class named Rms with index 2 gives "Rms2".
		/// Any negative index, including the -1 passed by the parameterless overload, gives the
		/// bare name.
		/// </summary>
		public string ClassName(int index)
		{
			if (index < 0)
			{
				return base.GetType().Name;
			}
			return base.GetType().Name + index.ToString();
		}
		public virtual bool NeedsReferenceTrace
		{
			get
			{
				return false;
			}
		}
	}
}
