using System;
using Solrilor.Mathematic;
using Solrilor.DataSources;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Graph.Drawing;
using Solrilor.Plots;
using Solrilor.Utils.GDI;
using Solrilor.MeasurementMetaData;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Solrilor;
using Solrilor.FFT;
using Solrilor.Help;

namespace Solrilor.ScalarTables.Common
{
	#region Comparison
	/// <summary>
	/// Outcome of a comparison; the explicit values are fixed so that stored or persisted settings
	/// keep their meaning.
	/// </summary>
	public enum ComparisonType : int
	{
		IsAbove = 0,
		IsBelow = 1,
		Always = 2,
		HasError = 3,
		Disabled = 4
	}
	#endregion

	#region SFunctions

	/// <summary>
	/// ID für den Funktionstyp
	/// </summary>
	public enum SFuncID : int
	{
		None = 0,
		Minimum = 1,
		Maximum = 2,
		Text = 3,
		TMin = 4,
		TMax = 5,
		TTrigger = 6,
		Peak_Peak = 7,
		Abs_Max = 8,
		Frequency = 9,
		FundamentalPower = 10,
		Period = 11,
		NumPeriods = 12,
		Slope = 13,
		Slope_LinearRegression = 14,
		Rise_Fall_time = 15,
		Settling_time = 16,
		OverFlow = 17,
		UnderFlow = 18,
		Overshoot_pos = 19,
		Overshoot_neg = 20,
		Pulse_Width_pos = 21,
		Pulse_Width_neg = 22,
		Duty_Cycle = 23,
		RMS = 24,
		RMS_Period = 25,
		Mean = 26,
		Mean_Period = 27,
		Rect = 28,
		Rect_Period = 29,
		Energy = 30,
		Area = 31,
		Phase = 32,
		Cos_phi = 33,
		Power_Factor = 34,
		Crest_Factor = 35,
		Crest_Factor_Period = 36,
		Total_Harmonic_Distortion = 37,
		TxLeft = 38,
		TxRight = 39,
		Cadence = 40,
		Velocity = 41,
		Delta = 42,
		DeltaT = 43,
		Cursor_Readout = 44,
		Cursor_Position = 45,
		Cursor_Difference_Value = 46,
		Cursor_Difference_Position = 47,
		Cursor_Ratio = 48,
		NumBlocks = 49,
		NumTriggers = 50,
		RightmostValue = 51,
		ApparentPower = 52,
		RealPower = 53,
		ReactivePower = 54,
		StdDev = 55,
		StdDev_Period = 56,
		Cursor_Position_FFT = 57,
		Cursor_Difference_Position_FFT = 58,
		FrqAtMax_FFT = 59,
		UserSpecific = 60,
		FormulaVariable = 61,
		// The columns 042 puts into table A beside a marker-plus display. No function of this
		// version of the tables is described under these IDs, so such a column shows as an unknown
		// function (FromId finds none: empty header, no value).
		BestFitWithMarkerPlusAndStartLine0 = 62,
		BestFitWithMarkerPlusAndStartLine100 = 63,
		addition = 64
	}
	#endregion
}
