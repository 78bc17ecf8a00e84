/*
 * Measures the amplitude, and optionally the phase, of chosen frequencies over an inclusive sample
 * range using the Goertzel recurrence. Initialize snaps each frequency to a DFT bin and zeroes the
 * per-frequency state _Q1 and _Q2. Either Get method then runs the recurrence and converts the
 * final state. Only Initialize resets that state, so a second Get call continues from where the
 * first stopped.
 */
using Solrilor.SignalProcessing.VirtualArray;
using System;
using System.Numerics;
namespace Solrilor.Mathematic
{
	public class Goertzel
	{
		private double _blockSize;

		private int _numFreqs;

		private double[] _coeffs;

		private double[] _Q1;

		private double[] _Q2;

		private VirtualArray<double> _data;

		private long _start;

		private long _end;

		private double[] _cosine;

		private double[] _sinus;

		/// <summary>
		/// Leaves every array null, so Initialize must run before either Get method.
		/// </summary>
		public Goertzel()
		{
		}

		public Goertzel(VirtualArray<double> data, long start, long end, double[] targetFreqs, double sampleRate)
		{
			Initialize(data, start, end, targetFreqs, sampleRate);
		}

		public void Initialize(VirtualArray<double> data, long start, long end, double[] targetFreqs, double sampleRate)
		{
			_blockSize = end - start + 1;
			_numFreqs = targetFreqs.Length;
			_coeffs = new double[_numFreqs];
			_Q1 = new double[_numFreqs];
			_Q2 = new double[_numFreqs];
			_cosine = new double[_numFreqs];
			this._sinus = new double[_numFreqs];
			_data = data;
			_start = start;
			_end = end;
			for (int i = 0; i < _numFreqs; i++)
			{
				// Adding 0.5 before truncating rounds to the nearest bin: 1000 samples at 1000 Hz
				// put 50.3 Hz in bin 50.
				int bin = (int)(0.5 + _blockSize * targetFreqs[i] / sampleRate);
				double omega = 6.2831853071795862 * bin / _blockSize;
				_cosine[i] = Math.Cos(omega);
				this._sinus[i] = Math.Sin(omega);
				_coeffs[i] = 2.0 * _cosine[i];
				_Q1[i] = 0.0;
				_Q2[i] = 0.0;
			}
		}

		public double[] GetMagnitudes()
		{
			// The loop runs through _end inclusive, so every sample counted by _blockSize
			// is fed in.
			for (long index = _start; index <= _end; index++)
			{
				double sample = _data[index];
				for (int i = 0; i < _numFreqs; i++)
				{
					double q0 = _coeffs[i] * _Q1[i] - _Q2[i] + sample;
					_Q2[i] = _Q1[i];
					_Q1[i] = q0;
				}
			}
			double[] magnitudes = new double[_numFreqs];
			for (int j = 0; j < _numFreqs; j++)
			{
				magnitudes[j] = Math.Sqrt(_Q1[j] * _Q1[j] + _Q2[j] * _Q2[j] - _Q1[j] * _Q2[j] * _coeffs[j]);
				// Dividing by N/2 turns the bin magnitude into peak amplitude, so an on-bin sine
				// of amplitude A gives about A.
				magnitudes[j] /= _blockSize / 2.0;
			}
			return magnitudes;
		}

		public GoertzelResult[] GetMagnitudesAndPhases()
		{
			for (long index = _start; index <= _end; index++)
			{
				double sample = _data[index];
				for (int i = 0; i < _numFreqs; i++)
				{
					double q0 = _coeffs[i] * _Q1[i] - _Q2[i] + sample;
					_Q2[i] = _Q1[i];
					_Q1[i] = q0;
				}
			}
			GoertzelResult[] results = new GoertzelResult[_numFreqs];
			double scale = _blockSize / 2.0;
			for (int j = 0; j < _numFreqs; j++)
			{
				// These are the bin's real and imaginary parts; the magnitude is scaled as in
				// GetMagnitudes and the phase turned from radians into degrees.
				Complex complex = new Complex(_Q1[j] - _Q2[j] * _cosine[j], _Q2[j] * this._sinus[j]);
				GoertzelResult goertzelResult = new GoertzelResult(complex.Magnitude / scale, 57.29577951308232 * complex.Phase);
				results[j] = goertzelResult;
			}
			return results;
		}
	}
}
