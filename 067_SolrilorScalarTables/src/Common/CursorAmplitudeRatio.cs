/*
 * Gives the ratio of two cursor Y values on the primary trace in decibels. The scale depends on
 * the amplitude scaling of the last data source behind the waveform when that source is an FFT
 * source: amplitude scalings use 20·log10 and power scalings use 10·log10 of cursor 1 over cursor
 * 2.
 */
using System;
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.DataSources;
using Solrilor.FFT;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Class that implements a scalar function that outputs the ratio of the amplitudes of two cursors in decibels.
	/// </summary>
	public class CursorAmplitudeRatio : ScalarFunction
	{
		public CursorAmplitudeRatio()
			: base(SFuncID.Cursor_Ratio, "Cursor Ratio Amplitude", "{1}/{2}({0})", "*",
				new ScalarFunctionParameter_Cursor("Cursor 1", 'B'),
				new ScalarFunctionParameter_Cursor("Cursor 2", 'A'))
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new CursorAmplitudeRatio();
		}

		public override ScalarFunctionResult Calculate()
		{
			if (PrimaryTrace != null)
			{
				CursorInfo cInfo1 = PrimaryTrace.CrsInfo[(int)Parameters[0].Value];
				CursorInfo cInfo2 = PrimaryTrace.CrsInfo[(int)Parameters[1].Value];

				// Error cases return directly without assigning Result, so Result keeps whatever
				// it held from an earlier call.
				if (cInfo1 == null || cInfo2 == null ||
					!cInfo1.IsValid || !cInfo2.IsValid)
				{
					return new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoData));
				}

				// The as cast yields null when the last data source is not a TpcFFTDataSource,
				// which leads to the NoData branch.
				TpcFFTDataSource fftSource =
					WaveformDataSource.GetLastDataSource(PrimaryTrace.Waveform.DataSource) as TpcFFTDataSource;

				if (fftSource != null &&
					(fftSource.AmplitudeScaling == FFTAmplitudeScaling.Amplitude ||
					 fftSource.AmplitudeScaling == FFTAmplitudeScaling.AmplitudeRms))
				{
					// Example: Y values 2.0 and 0.2 give a ratio of 10, which is 20 dB here; the
					// same ratio under a power scaling gives 10 dB in the branch below.
					Result = 20d * Math.Log10(cInfo1.YValue / cInfo2.YValue);
				}
				else if (fftSource != null &&
					(fftSource.AmplitudeScaling == FFTAmplitudeScaling.Power ||
					 fftSource.AmplitudeScaling == FFTAmplitudeScaling.PowerDensity))
				{
					Result = 10d * Math.Log10(cInfo1.YValue / cInfo2.YValue);
				}
				else
				{
					return new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoData));
				}
			}
			else
			{
				return new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoData));
			}

			// Without an FFT source, or with any other scaling, a NoData error is returned above.
			return Result;
		}
	}
}
