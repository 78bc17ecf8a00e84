/*
 * Describes a file selection by path, measurement number, channel, calculation type and marker
 * bit, and can be serialized. The path constructor stores the path relative to the current
 * experiment folder when one is set. The longer constructors chain through it and add fields in
 * turn. The identifier methods build text keys of varying detail from the stored values.
 */
using System;
using Solrilor.Experiment;
using System.IO;

namespace Solrilor.DataSources
{
	[Serializable()]
	public class Tpc5FileDescription 
	{
		private CalculationType _mathType;
		private string _filepath;
		private int _measurementNumber;
		private int _channel;

		private bool _isMemory = false;

		public bool OpenAsynchronously { get; set; } = true;

		/// <summary>
		/// -1 unless a marker bit is passed to the five-argument constructor or assigned.
		/// </summary>
		public int MarkerBit { get; set; } = -1;

		/// <summary>
		/// Unlike the path constructors, this one leaves the channel at 0 and the path null, so
		/// AllChannels is false.
		/// </summary>
		public Tpc5FileDescription()
		{
		}

		public Tpc5FileDescription(string filePath)
		{
			// Removes every occurrence of the experiment folder followed by a backslash. For
			// example, with folder D:\Exp, the path D:\Exp\run1.tpc5 becomes run1.tpc5, while a
			// path outside that folder is kept as given.
			if (string.IsNullOrEmpty(ExperimentHandle.ExperimentPath))
				this._filepath = filePath;
			else
				this._filepath = filePath.Replace(ExperimentHandle.ExperimentPath + "\\", "");
			this._measurementNumber = 0;
			// -1 marks the selection as covering all channels; see AllChannels.
			this._channel = -1;
		}

		public Tpc5FileDescription(string filePath, int measurementNumber, int channel)
			: this(filePath)
		{
			this._measurementNumber = measurementNumber;
			this._channel = channel;
		}

		public Tpc5FileDescription(string filePath, int measurementNumber, int channel, CalculationType mathType)
			: this(filePath, measurementNumber, channel)
		{
			// When this constructor is not used, the calculation type keeps its enum default.
			this._mathType = mathType;
		}

		public Tpc5FileDescription(string filePath, int measurementNumber, int channel, int markerBit, CalculationType mathType)
			: this(filePath, measurementNumber, channel, mathType)
		{
			MarkerBit = markerBit;
		}

		public bool IsMemory
		{
			get { return _isMemory; }
			set { _isMemory = value; }
		}

		public string FilePath
		{
			get { return this._filepath; }
			set { _filepath = value; }
		}

		public int MeasurementNumber
		{
			get { return this._measurementNumber; }
			set { _measurementNumber = value; }
		}

		public bool AllChannels
		{
			// Any negative channel counts as all channels, not only -1.
			get { return this._channel < 0; }
		}

		public int Channel
		{
			get { return this._channel; }
			set { this._channel = value; }
		}

		public CalculationType MathType
		{
			get { return _mathType; }
			set { _mathType = value; }
		}

		public override string ToString()
		{
			return string.Format("{0} {1}, M{2}, C{3}", this.GetType().Name, Path.GetFileName(_filepath), this._measurementNumber, this._channel);
		}

		public string GetFileIdentifier() {
			// Uses the stored path, which may be relative, so the result is "run1.tpc5, M0, C-1"
			// for a path made relative by the constructor.
			return string.Format("{0}, M{1}, C{2}", this._filepath, this._measurementNumber, this._channel);
		}

		public string GetFilenameIdentifier() {
			return string.Format("{0}, M{1}, C{2}", Path.GetFileName(this._filepath), this._measurementNumber, this._channel);
		}

		public string GetFileReferenceIdentifier() {
			// Omits the measurement number, so descriptions that differ only in measurement
			// produce the same text.
			return string.Format("{0}, C{1}", Path.GetFileName(this._filepath), this._channel);
		}
	}
}
