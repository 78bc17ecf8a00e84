using System;
using System.Runtime.InteropServices;
using Solrilor.Utils;

namespace Solrilor.SignalProcessing.Waveform
{
	/// <summary>
	/// Describes the X-Axis of a waveform.
	/// </summary>
	[Serializable]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public class XAxis : MarshalByRefObject
	{
		private readonly double _t0;
		private readonly double _dt;
		private readonly String _unit;
		private double _triggerSample;
		private readonly DateTime? _absTime;

		/// <summary>
		/// Initial constructor with default values
		/// </summary>
		public XAxis() : this(0,1,0,"",null)
		{
			
		}

		/// <summary>
		/// Initial constructor with default values
		/// </summary>
		public XAxis(double t0, double dt) : this(t0,dt,0,"",null)
		{

		}

		/// <summary>
		/// Initial constructor with default values
		/// </summary>
		public XAxis(double t0, double dt, string unit) : this(t0,dt,0,unit,null)
		{

		}

		/// <summary>
		/// Initial constructor with default values
		/// </summary>
		public XAxis(double t0, double dt, double trigSample, string unit) : this(t0,dt,trigSample,unit,null)
		{

		}

		/// <summary>
		/// Initial constructor with all required parameters
		/// </summary>
		public XAxis(double t0, double dt, double trigSample, string unit, DateTime? absTime)
		{
			// A zero step would make ToSamples divide by zero; a negative step is allowed.
			if (dt == 0)
				throw new ArgumentOutOfRangeException("dt", "Cannot be zero.");

			_t0 = t0;
			_dt = dt;
			_unit = unit;
			_absTime = absTime;
			_triggerSample = trigSample;
		}

		/// <summary>
		/// X-axis start
		/// </summary>
		public double T0
		{
			get { return _t0; }
		}

		/// <summary>
		/// X-axis scope
		/// </summary>
		public double Dt
		{
			get { return _dt; }
		}

		/// <summary>
		/// X-axis unit
		/// </summary>
		public String Unit
		{
			get { return _unit; }
		}
		
		/// <summary>
		/// X-axis time
		/// </summary>
		public DateTime? AbsTime
		{
			get { return _absTime; }
		}

		/// <summary>
		/// X-axis trigger sample
		/// </summary>
		public double TrigSample
		{
			get { return _triggerSample; }
			// TrigSample is mutable although the other fields are readonly, and XAxis instances
			// are shared between waveforms, so a change is seen by all of them.
			set { _triggerSample = value; }
		}

		/// <summary>
		/// X-axis trigger time
		/// </summary>
		public Double TrigTime
		{
			get { return ToTime(_triggerSample); }
			// Stored as a sample index; setting a time converts it with the current T0 and Dt.
			set { _triggerSample = ToSamples(value); }
		}

		/// <summary>
		/// X-time position evaluation
		/// Converts an x-value to a (fractional) sample index
		/// </summary>
		public Double ToSamples(Double time)
		{
			// Rounded to 12 digits so times that are exact sample multiples give whole indices
			// despite floating-point error.
			return NumberHelper.Round12((time - _t0) / _dt);
		}

		/// <summary>
		/// X-sample position evaluation
		/// Converts a (fractional) <b>sampleIndex</b> to an x-value
		/// </summary>
		public Double ToTime(Double sampleIndex)
		{
			return NumberHelper.Round12(_t0 + sampleIndex * _dt);
		}

		/// <summary>
		/// Converts an XAxis object to a string
		/// </summary>
		public override String ToString()
		{
			return String.Format("{0}({1}+k*{2}[{3}])", GetType().Name, _t0, _dt, _unit);
		}

		/// <summary>
		/// Some common operation to ease handling.
		/// </summary>
		public XAxis ShiftBySamples(long offset)
		{
			// The trigger sample index is kept unchanged, so the trigger time moves with the axis.
			return new XAxis(_t0 + (offset * _dt), _dt, _triggerSample, _unit, _absTime);
		}

		/// <summary>
		/// Some common operation to ease handling.
		/// </summary>
		public XAxis ShiftByTime(Double offset)
		{
			return new XAxis(_t0 + offset, _dt, _triggerSample, _unit, _absTime);
		}

		/// <summary>
		/// A deep copy.
		/// </summary>
		public XAxis Clone()
		{
			return new XAxis(T0, Dt, TrigSample, Unit, AbsTime);
		}
	}
}
