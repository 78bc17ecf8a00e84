/*
 * Holds the timing of one sampled block and converts it into start and end times in seconds. A
 * block is described in one of two ways. The first uses a sample rate, a trigger sample and a
 * trigger time, from which the start and end are computed. The second uses explicit start and end
 * seconds, with the rate set to NaN. NaN in the stored start and end fields shows which form
 * applies. Instances sort by trigger time.
 */
using System;

namespace Solrilor.MeasurementMetaData
{
	public class TimeMetaData : IComparable
	{
		private long _BlockLength;
		private double _SampleRateHertz = 1; // Avoid zero-divide.
		private long _TriggerSample;
		private double _TriggerTimeSeconds;
		private bool _IsGrowing;
		private DateTime _StartTime;
		private double _blockStartSeconds = double.NaN;
		private double _blockEndSeconds = double.NaN;


		public TimeMetaData(long blockLength, double sampleRateHertz, long triggerSample, double triggerTimeSeconds, DateTime startTime)
		{
			_SampleRateHertz = sampleRateHertz;
			_BlockLength = blockLength;

			_TriggerSample = triggerSample;
			_TriggerTimeSeconds = triggerTimeSeconds;
			_StartTime = startTime;
		}


		public TimeMetaData(long blockLength, double sampleRateHertz, long triggerSample)
			: this(blockLength, sampleRateHertz, triggerSample, 0, new DateTime())
		{
		}


		public TimeMetaData(long blockLength, double sampleRateHertz)
			: this(blockLength, sampleRateHertz, 0L, 0, new DateTime())
		{
		}


		/// <summary>
		/// The rate becomes NaN and the trigger fields stay zero, so start and end come only from
		/// the given values, and CompareTo treats every such block as being at time 0.
		/// </summary>
		public TimeMetaData(long blockLength, double blockStartSeconds, double blockEndSeconds, DateTime startTime)
		{
			_BlockLength = blockLength;
			_blockStartSeconds = blockStartSeconds;
			_blockEndSeconds = blockEndSeconds;
			_StartTime = startTime;
			_SampleRateHertz = double.NaN;
		}


		public long BlockLength
		{
			get { return _BlockLength; }
		}


		public double SampleRateHertz
		{
			get { return _SampleRateHertz; }
		}


		public long TriggerSample
		{
			get { return _TriggerSample; }
			set { _TriggerSample = value; }
		}


		public double TriggerTimeSeconds
		{
			get { return _TriggerTimeSeconds; }
		}


		public DateTime StartTime
		{
			get { return _StartTime; }
		}


		public bool IsGrowing
		{
			get { return _IsGrowing; }
			set { _IsGrowing = value; }
		}


		public double BlockStartSeconds
		{
			get
			{
				// Example: trigger time 0 s, trigger sample 100 and a rate of 1000 Hz give a start
				// of -0.1 s; dividing the long by the double is floating-point division.
				if (double.IsNaN(_blockStartSeconds))
					return TriggerTimeSeconds - TriggerSample / SampleRateHertz;
				else
					return _blockStartSeconds;
			}
		}

		public double BlockEndSeconds
		{
			get
			{
				// The end is the time of the last sample, hence BlockLength - 1: 1000 samples
				// starting at -0.1 s at 1000 Hz end at 0.899 s.
				if (double.IsNaN(_blockEndSeconds))
					return BlockStartSeconds + (BlockLength-1) / SampleRateHertz;
				else
					return _blockEndSeconds;
			}
		}



		/// <summary>
		/// Only TriggerTimeSeconds is compared, so blocks with equal trigger times sort as equal
		/// whatever their length or rate; any object that is not a TimeMetaData throws.
		/// </summary>
		public int CompareTo(object obj)
		{
			TimeMetaData other = obj as TimeMetaData;
			if (other == null)
				throw new ArgumentException("This is not a TimeMetaData object!");

			if (TriggerTimeSeconds < other.TriggerTimeSeconds)
				return -1;

			if (TriggerTimeSeconds > other.TriggerTimeSeconds)
				return +1;

			return 0;
		}
	}
}
