/*
 * Converts between seconds and a time value in one selected unit: seconds, minutes, hours or days.
 * Setting any mode clears the others, and setting a mode to false selects the next coarser unit,
 * with days wrapping to seconds, so exactly one mode is on after any set. All flags start false,
 * so both conversions throw ArgumentException until a mode is set. With Hours on, 7200 maps to 2
 * and 2 maps back to 7200.
 */
namespace Solrilor.Graph.Scales.NumberInterpretations
{
	using System;
	using System.Windows.Forms;
	using Solrilor.Utils;
	using Solrilor.Graph.Mappings;

	public class TimeModeInterpreter : NumberInterpreter
	{
		bool _seconds;
		bool _minutes;
		bool _hours;
		bool _days;

		public bool Seconds
		{
			get { return _seconds; }
			set
			{
				_seconds = value;
				_minutes = false;
				_hours = false;
				_days = false;
				if (!value)
				{
					_minutes = true;
				}
			}
		}

		public bool Minutes
		{
			get { return _minutes; }
			set
			{
				_seconds = false;
				_minutes = value;
				_hours = false;
				_days = false;
				if (!value)
				{
					_hours = true;
				}
			}
		}

		public bool Hours
		{
			get { return _hours; }
			set
			{
				_seconds = false;
				_minutes = false;
				_hours = value;
				_days = false;
				if (!value)
				{
					_days = true;
				}
			}
		}

		public bool Days
		{
			get { return _days; }
			set
			{
				_seconds = false;
				_minutes = false;
				_hours = false;
				_days = value;
				if (!value)
				{
					_seconds = true;
				}
			}
		}

		public override double InterpretationToNumber(double interpretation)
		{
			if (Seconds)
			{
				return interpretation;
			}
			if (Minutes)
			{
				return interpretation * 60;
			}
			if (Hours)
			{
				return interpretation * 60 * 60;
			}
			if (Days)
			{
				return interpretation * 24 * 60 * 60;
			}

			throw new ArgumentException("No mode is selected!");
		}

		public override double NumberToInterpretation(double number)
		{
			if (Seconds)
			{
				return number;
			}
			if (Minutes)
			{
				return number / 60;
			}
			if (Hours)
			{
				return number / 60 / 60;
			}
			if (Days)
			{
				return number / 24 / 60 / 60;
			}

			throw new ArgumentException("No mode is selected!");
		}
	}
}
