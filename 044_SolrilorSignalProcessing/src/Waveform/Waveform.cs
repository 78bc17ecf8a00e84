/*
 * Class Waveform
 * stores and processes waveform data (Vector(Samples) of doubles)
 * holds contraints to conffigure Waveform by X and Y (X-Axis: Dt, Unit. Y-Axis: Unit)
 * implements algorithms (see SignalMath)
 */

using System;
using System.Linq;
using System.Collections.Generic;
using Solrilor.Utils.Collections;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Utils;

namespace Solrilor.SignalProcessing.Waveform
{
	/// <summary>
	/// Base class for calulation with waveform data.
	/// </summary>
	/// <remarks>Instances of the Waveform can be passed to other AppDomains since it derives from MarshalByRefObject</remarks>
	public partial class Waveform : MarshalByRefObject, IDisposable
	{
		/// <summary>
		/// WaveformGenerator Method type for instantiation of waveform by equation
		/// </summary>
		/// <param name="time">absolute x-value</param>
		public delegate Double WaveformGenerator(Double time);

		/// <summary>
		/// Filter tolerance for starting and ending sample
		/// </summary>
		public const double SampleIndexTolerance = 1e-10;

		/// <summary>
		/// UseDouble meta proberty
		/// </summary>
		public const string MetaPropertyUseDouble = "UseDouble";

		//This holds the value of metadatacontainer property.
		private MetaDataContainer _metaData = new MetaDataContainer();
		
		private string _yUnit;
		private readonly VirtualArray<double> _samples;
		// Set on a waveform built on another waveform's samples; Dispose leaves them to that one.
		private bool _sharesSamples;
		private Double _rangeMin = Double.NaN;
		private Double _rangeMax = Double.NaN;
		private XAxis _xAxis;
		#region Constructor Operators

		/// <summary>
		/// Initial Waveform Constructors
		/// </summary>
		public Waveform()
		{
		}

		/// <summary>
		/// Instantiate waveform with given samples.
		/// </summary>
		/// <param name="samples">samples to initialize the waveform with</param>
		public Waveform(VirtualArray<double> samples) : this(samples, new XAxis(), "")
		{
		}

		/// <summary>
		/// Instantiate waveform with given samples and xAxis
		/// </summary>
		/// <param name="samples">samples to initialize the waveform with</param>
		/// <param name="xAxis">Defines the sampling rate and t0 for the samples</param>
		public Waveform(VirtualArray<double> samples, XAxis xAxis) : this(samples, xAxis, "")
		{
		}

		/// <summary>
		/// Instantiate waveform with given samples and xAxis
		/// </summary>
		/// <param name="samples">samples to initialize the waveform with</param>
		/// <param name="xAxis">Defines the sampling rate and t0 for the samples</param>
		/// <param name="yUnit">Unit of y-axis. Basic class has no "need" to deal with this. Serves as information which could be handled in other context</param>
		public Waveform(VirtualArray<double> samples, XAxis xAxis, string yUnit)
		{
			// Save constructor parameters.
			_samples = samples.AsZeroBased().AsReadOnly();
			// The unit is kept as given and never checked or converted here; arithmetic between
			// waveforms does not compare units.
			_yUnit = yUnit;
			_xAxis = xAxis;
		}

		/// <summary>
		/// Instantiate waveform with given samples and xAxis
		/// </summary>
		/// <param name="template">Base waveform</param>
		/// <param name="newSamples">Specifies the new samples</param>
		public Waveform(Waveform template, VirtualArray<double> newSamples)
			: this(newSamples, template.XAxis.ShiftBySamples(newSamples.LowerBound), template.YUnit)
		{
			_sharesSamples = newSamples.DataSource == template.Samples.DataSource;
		}
		#endregion
		#region Indexer Operators

		/// <summary>
		/// Indexer operator, returns value at specific deltaT sample index
		/// </summary>
		public double this[long index]
		{
			// Indexes the zero-based sample view, so index 0 is always the first sample whatever
			// the source's lower bound was.
			get { return _samples[index]; }
		}

		/// <summary>
		/// Indexer operator, returns interpolated value at specific time
		/// </summary>
		/// <returns>interpolated value at specific time, or NaN when time is out of waveform's scope
		/// (time less than <see cref="TMin">min time</see>
		/// or greater than <see cref="TMax">max time</see>)</returns>
		public double this[double time]
		{
			get
			{
				if (Double.IsNaN(time))
					return Double.NaN;
				// Fractional sample index, e.g. T0 = 1.0, Dt = 0.5, time 1.75 gives x = 1.5,
				// halfway between samples 1 and 2.
				double x = _xAxis.ToSamples(time);
				long len = Length;
				// Times within SampleIndexTolerance of either end are still accepted, so rounding
				// noise at TMin or TMax does not yield NaN.
				if (len == 0 || x < -SampleIndexTolerance || x > len - 1L + SampleIndexTolerance)
					return Double.NaN;
				
				// A tolerated x slightly below 0 or at or above the last index is clamped to the
				// end sample, which also keeps ix + 1 in range below.
				if (x < 0)
					return _samples[0];
				else if (x >= len - 1L)
					return _samples[len - 1L];
				
				long ix = (long)x;
				double fx = x - ix;
				// Linear interpolation: with x = 1.5 the result is 0.5 * s[1] + 0.5 * s[2].
				return ((1 - fx) * _samples[ix] + fx * _samples[ix + 1L]);
			}
		}
		#endregion

		/// <summary>
		/// Returns a vector containing the waveform's samples
		/// </summary>
		public VirtualArray<double> Samples { get { return _samples; } }
		/// <summary>
		/// Unit of y-axis
		/// </summary>
		public string YUnit
		{
			get { return _yUnit; }
			set { _yUnit = value; }
		}
		/// <summary>
		/// X-axis description
		/// </summary>
		public XAxis XAxis
		{
			get { return _xAxis; }
			set { _xAxis = value; }
		}
		/// <summary>
		/// Returns the number of samples.
		/// </summary>
		public long Length
		{
			get { return _samples.Length; }
		}

		/// <summary>
		/// Exposed as dynamic so callers can add arbitrary meta properties to the container.
		/// </summary>
		public dynamic MetaData
		{
			get { return _metaData; }
			private set { _metaData = value; }
		}

		/// <summary>
		/// Gets the x-value of the first sample.
		/// </summary>
		public Double TMin { get { return _xAxis.T0; } }

		/// <summary>
		/// Gets the x-value of the last sample.
		/// </summary>
		public Double TMax { get { return _xAxis.ToTime(Length - 1L); } }

		#region Waveform range data

		/// <summary>
		/// User defined minimum of the waveform's range
		/// </summary>
		/// <remarks>NaN if not set.</remarks>
		public Double UserRangeMin
		{
			get { return _rangeMin; }
			set { _rangeMin = value; }
		}

		public Double UserRangeMax
		{
			get { return _rangeMax; }
			set { _rangeMax = value; }
		}

		public bool HasUserRange
		{
			// A user range counts only when both bounds are set; a single NaN bound means no
			// range.
			get { return !(Double.IsNaN(_rangeMin) || Double.IsNaN(_rangeMax)); }
		}

		#endregion
		#region Waveform Cloning and copying data

		/// <summary>
		/// Makes a copy of a waveform with the same samples, axis, unit and meta data.
		/// </summary>
		public Waveform Copy()
		{
			// The new waveform shares the same sample array and XAxis instance; disposing it leaves
			// the samples to this waveform.
			Waveform result = new Waveform(_samples, _xAxis, _yUnit);
			result._sharesSamples = true;
			// The meta data object is shared by reference, so changes through either waveform are
			// seen by both.
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Does a string represenation for debugging.
		/// </summary>
		public override String ToString()
		{
			return String.Format("{0}[{1}],{2}", GetType().Name, _yUnit, _xAxis);
		}

		/// <summary>
		/// Returns a copy of the waveform data as Double[] in the format X|Y.
		/// </summary>
		public double[] GetXYData()
		{
			double[] rSamples = new double[Samples.Length * 2];
			// An int counter over a long Length; the X values are built from T0 + i * Dt without
			// the rounding ToTime applies.
			for (int i = 0; i < Samples.Length; i++)
			{
				rSamples[i * 2] = XAxis.T0 + i * XAxis.Dt;
				rSamples[i * 2 + 1] = Samples[i];
			}
			return rSamples;
		}
		#endregion
		#region Object implementations: Equals, GetHashCode

		/// <summary>
		/// Determines whether the specified Object is equal to the current Object
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (!(obj is Waveform))
				return false;

			Waveform c = (Waveform)obj;
			// Unit, YUnit and AbsTime take no part in equality.
			if (TMin != c.TMin)
				return false;
			if (TMax != c.TMax)
				return false;

			if (XAxis.Dt != c.XAxis.Dt)
				return false;
			if (XAxis.T0 != c.XAxis.T0)
				return false;

			if (XAxis.TrigSample != c.XAxis.TrigSample)
				return false;

			// Both sample sets are copied fully into memory before comparing.
			double[] samples1 = c.Samples.ToArray();
			double[] samples2 = Samples.ToArray();
			// Samples are compared with ==, so waveforms containing NaN are never equal, even to
			// themselves.
			if (samples2.Length != samples1.Length)
				return false;
			for (int i = 0; i < samples2.Length; i++)
				if (samples2[i] != samples1[i])
					return false;

			return true;
		}

		/// <summary>
		/// Serves as a hash function for a particular type
		/// </summary>
		public override int GetHashCode()
		{
			int hash = TMin.GetHashCode();
			hash *= 7;
			hash += TMax.GetHashCode();
			hash *= 7;
			hash += XAxis.Dt.GetHashCode();
			hash *= 7;
			hash += XAxis.T0.GetHashCode();
			hash *= 7;
			hash += XAxis.TrigSample.GetHashCode();

			// Every sample is hashed in block order, so cost grows with the waveform length.
			Samples.BufferedForEach(item =>
			{
				for (int i = 0; i < item.Buffer.Length; i++)
				{
					// Multiply-and-add in int wraps on overflow, which is acceptable for a hash.
					hash *= 7;
					hash += item.Buffer[i].GetHashCode();
				}
			});
			return hash;
		}
		#endregion
		#region IDisposable Support

		public void Dispose()
		{
			// Disposes the sample array, unless this waveform was made by Copy, a slice or an
			// operator on another waveform's samples, which that waveform still uses.
			if (Samples != null && !_sharesSamples)
				Samples.Dispose();
		}

		/// <summary>
		/// Convert Double[] into a waveform object.
		/// </summary>
		public static implicit operator Waveform(VirtualArray<double> samples)
		{
			return new Waveform(samples);
		}

		public static implicit operator Waveform(Double[] samples)
		{
			return new Waveform(samples);
		}
		#endregion
	}
}
