using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Solrilor.Mathematic
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	internal class Resource
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					ResourceManager resourceManager = new ResourceManager("Solrilor.Mathematic.Resource", typeof(Resource).Assembly);
					resourceMan = resourceManager;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static string AbsMax
		{
			get
			{
				return ResourceManager.GetString("AbsMax", resourceCulture);
			}
		}

		internal static string AbsoluteMaximum
		{
			get
			{
				return ResourceManager.GetString("AbsoluteMaximum", resourceCulture);
			}
		}

		internal static string AllFunctions
		{
			get
			{
				return ResourceManager.GetString("AllFunctions", resourceCulture);
			}
		}

		internal static string AmplitudeAtCursor0
		{
			get
			{
				return ResourceManager.GetString("AmplitudeAtCursor0", resourceCulture);
			}
		}

		internal static string AmplitudeAtCursorA
		{
			get
			{
				return ResourceManager.GetString("AmplitudeAtCursorA", resourceCulture);
			}
		}

		internal static string AmplitudeAtCursorB
		{
			get
			{
				return ResourceManager.GetString("AmplitudeAtCursorB", resourceCulture);
			}
		}

		internal static string AmplitudeDifferenceBetweenCursors
		{
			get
			{
				return ResourceManager.GetString("AmplitudeDifferenceBetweenCursors", resourceCulture);
			}
		}

		internal static string AmplitudeRatio
		{
			get
			{
				return ResourceManager.GetString("AmplitudeRatio", resourceCulture);
			}
		}

		internal static string Area
		{
			get
			{
				return ResourceManager.GetString("Area", resourceCulture);
			}
		}

		internal static string ArraySliceStartIndexOrLengthWrong
		{
			get
			{
				return ResourceManager.GetString("ArraySliceStartIndexOrLengthWrong", resourceCulture);
			}
		}

		internal static string AverageOverOnePeriod
		{
			get
			{
				return ResourceManager.GetString("AverageOverOnePeriod", resourceCulture);
			}
		}

		internal static string Cadence
		{
			get
			{
				return ResourceManager.GetString("Cadence", resourceCulture);
			}
		}

		internal static string Channel
		{
			get
			{
				return ResourceManager.GetString("Channel", resourceCulture);
			}
		}

		internal static string CrestFactorPeakToAverageRatio
		{
			get
			{
				return ResourceManager.GetString("CrestFactorPeakToAverageRatio", resourceCulture);
			}
		}

		internal static string Cursor0Position
		{
			get
			{
				return ResourceManager.GetString("Cursor0Position", resourceCulture);
			}
		}

		internal static string Cursor0Readout
		{
			get
			{
				return ResourceManager.GetString("Cursor0Readout", resourceCulture);
			}
		}

		internal static string CursorDifference0
		{
			get
			{
				return ResourceManager.GetString("CursorDifference0", resourceCulture);
			}
		}

		internal static string CursorPositionDifference0
		{
			get
			{
				return ResourceManager.GetString("CursorPositionDifference0", resourceCulture);
			}
		}

		internal static string DifferenceBetweenMaximumAndMinimum
		{
			get
			{
				return ResourceManager.GetString("DifferenceBetweenMaximumAndMinimum", resourceCulture);
			}
		}

		internal static string DigitalLevelsNotFound
		{
			get
			{
				return ResourceManager.GetString("DigitalLevelsNotFound", resourceCulture);
			}
		}

		internal static string Disabled
		{
			get
			{
				return ResourceManager.GetString("Disabled", resourceCulture);
			}
		}

		internal static string DutyCycle
		{
			get
			{
				return ResourceManager.GetString("DutyCycle", resourceCulture);
			}
		}

		internal static string Else
		{
			get
			{
				return ResourceManager.GetString("Else", resourceCulture);
			}
		}

		internal static string ElseIfResultIsAbove
		{
			get
			{
				return ResourceManager.GetString("ElseIfResultIsAbove", resourceCulture);
			}
		}

		internal static string ElseIfResultIsBelow
		{
			get
			{
				return ResourceManager.GetString("ElseIfResultIsBelow", resourceCulture);
			}
		}

		internal static string Energy
		{
			get
			{
				return ResourceManager.GetString("Energy", resourceCulture);
			}
		}

		internal static string Error
		{
			get
			{
				return ResourceManager.GetString("Error", resourceCulture);
			}
		}

		internal static string ErrorNoPhase
		{
			get
			{
				return ResourceManager.GetString("ErrorNoPhase", resourceCulture);
			}
		}

		internal static string ErrorNoWindow
		{
			get
			{
				return ResourceManager.GetString("ErrorNoWindow", resourceCulture);
			}
		}

		internal static string ErrorTextForCell01
		{
			get
			{
				return ResourceManager.GetString("ErrorTextForCell01", resourceCulture);
			}
		}

		internal static string Frequency
		{
			get
			{
				return ResourceManager.GetString("Frequency", resourceCulture);
			}
		}

		internal static string FrequencyAtMax
		{
			get
			{
				return ResourceManager.GetString("FrequencyAtMax", resourceCulture);
			}
		}

		internal static string FunctionHasError
		{
			get
			{
				return ResourceManager.GetString("FunctionHasError", resourceCulture);
			}
		}

		internal static string InvalidValue
		{
			get
			{
				return ResourceManager.GetString("InvalidValue", resourceCulture);
			}
		}

		internal static string Mean
		{
			get
			{
				return ResourceManager.GetString("Mean", resourceCulture);
			}
		}

		internal static string MinMaxNotFound
		{
			get
			{
				return ResourceManager.GetString("MinMaxNotFound", resourceCulture);
			}
		}

		internal static string Name
		{
			get
			{
				return ResourceManager.GetString("Name", resourceCulture);
			}
		}

		internal static string NegativePulseWidth
		{
			get
			{
				return ResourceManager.GetString("NegativePulseWidth", resourceCulture);
			}
		}

		internal static string No
		{
			get
			{
				return ResourceManager.GetString("No", resourceCulture);
			}
		}

		internal static string NoAmplitudeMetaData
		{
			get
			{
				return ResourceManager.GetString("NoAmplitudeMetaData", resourceCulture);
			}
		}

		internal static string NoData
		{
			get
			{
				return ResourceManager.GetString("NoData", resourceCulture);
			}
		}

		internal static string None
		{
			get
			{
				return ResourceManager.GetString("None", resourceCulture);
			}
		}

		internal static string NoPeriods
		{
			get
			{
				return ResourceManager.GetString("NoPeriods", resourceCulture);
			}
		}

		internal static string NoPulse
		{
			get
			{
				return ResourceManager.GetString("NoPulse", resourceCulture);
			}
		}

		internal static string NoRelatedDisplay
		{
			get
			{
				return ResourceManager.GetString("NoRelatedDisplay", resourceCulture);
			}
		}

		internal static string NotEnoughData
		{
			get
			{
				return ResourceManager.GetString("NotEnoughData", resourceCulture);
			}
		}

		internal static string NotEnoughLevelTransitions
		{
			get
			{
				return ResourceManager.GetString("NotEnoughLevelTransitions", resourceCulture);
			}
		}

		internal static string NotEnoughPeriods
		{
			get
			{
				return ResourceManager.GetString("NotEnoughPeriods", resourceCulture);
			}
		}

		internal static string NotEnoughSamples
		{
			get
			{
				return ResourceManager.GetString("NotEnoughSamples", resourceCulture);
			}
		}

		internal static string NoTimeMetaData
		{
			get
			{
				return ResourceManager.GetString("NoTimeMetaData", resourceCulture);
			}
		}

		internal static string NoTrace
		{
			get
			{
				return ResourceManager.GetString("NoTrace", resourceCulture);
			}
		}

		internal static string NumberOfBlocks
		{
			get
			{
				return ResourceManager.GetString("NumberOfBlocks", resourceCulture);
			}
		}

		internal static string NumberOfPeriods
		{
			get
			{
				return ResourceManager.GetString("NumberOfPeriods", resourceCulture);
			}
		}

		internal static string NumberOfTriggers
		{
			get
			{
				return ResourceManager.GetString("NumberOfTriggers", resourceCulture);
			}
		}

		internal static string PhysicalValue
		{
			get
			{
				return ResourceManager.GetString("PhysicalValue", resourceCulture);
			}
		}

		internal static string PointNotFound
		{
			get
			{
				return ResourceManager.GetString("PointNotFound", resourceCulture);
			}
		}

		internal static string PositionDifferenceBetweenCursors
		{
			get
			{
				return ResourceManager.GetString("PositionDifferenceBetweenCursors", resourceCulture);
			}
		}

		internal static string PositionOfCursor0
		{
			get
			{
				return ResourceManager.GetString("PositionOfCursor0", resourceCulture);
			}
		}

		internal static string PositionOfCursorA
		{
			get
			{
				return ResourceManager.GetString("PositionOfCursorA", resourceCulture);
			}
		}

		internal static string PositionOfCursorB
		{
			get
			{
				return ResourceManager.GetString("PositionOfCursorB", resourceCulture);
			}
		}

		internal static string PositivePulseWidth
		{
			get
			{
				return ResourceManager.GetString("PositivePulseWidth", resourceCulture);
			}
		}

		internal static string PowerFactor
		{
			get
			{
				return ResourceManager.GetString("PowerFactor", resourceCulture);
			}
		}

		internal static string PrimaryTrace
		{
			get
			{
				return ResourceManager.GetString("PrimaryTrace", resourceCulture);
			}
		}

		internal static string RectifiedAverage
		{
			get
			{
				return ResourceManager.GetString("RectifiedAverage", resourceCulture);
			}
		}

		internal static string RectifiedAverageOverOnePeriod
		{
			get
			{
				return ResourceManager.GetString("RectifiedAverageOverOnePeriod", resourceCulture);
			}
		}

		internal static string ReferenceTrace
		{
			get
			{
				return ResourceManager.GetString("ReferenceTrace", resourceCulture);
			}
		}

		internal static string ReferenceWaveform
		{
			get
			{
				return ResourceManager.GetString("ReferenceWaveform", resourceCulture);
			}
		}

		internal static string RMSOverOnePeriod
		{
			get
			{
				return ResourceManager.GetString("RMSOverOnePeriod", resourceCulture);
			}
		}

		internal static string RootMeanSquareQuadraticMean
		{
			get
			{
				return ResourceManager.GetString("RootMeanSquareQuadraticMean", resourceCulture);
			}
		}

		internal static string SaveScalarTable
		{
			get
			{
				return ResourceManager.GetString("SaveScalarTable", resourceCulture);
			}
		}

		internal static string SensorDistance
		{
			get
			{
				return ResourceManager.GetString("SensorDistance", resourceCulture);
			}
		}

		internal static string Text
		{
			get
			{
				return ResourceManager.GetString("Text", resourceCulture);
			}
		}

		internal static string TheRightmostVisibleValueOfTheTrace
		{
			get
			{
				return ResourceManager.GetString("TheRightmostVisibleValueOfTheTrace", resourceCulture);
			}
		}

		internal static string TimeBetweenPassageOfLevel1And2
		{
			get
			{
				return ResourceManager.GetString("TimeBetweenPassageOfLevel1And2", resourceCulture);
			}
		}

		internal static string Trace
		{
			get
			{
				return ResourceManager.GetString("Trace", resourceCulture);
			}
		}

		internal static string Value
		{
			get
			{
				return ResourceManager.GetString("Value", resourceCulture);
			}
		}

		internal static string VariableName
		{
			get
			{
				return ResourceManager.GetString("VariableName", resourceCulture);
			}
		}

		internal static string Velocity
		{
			get
			{
				return ResourceManager.GetString("Velocity", resourceCulture);
			}
		}

		internal static string WrongData
		{
			get
			{
				return ResourceManager.GetString("WrongData", resourceCulture);
			}
		}

		internal static string YesAt0
		{
			get
			{
				return ResourceManager.GetString("YesAt0", resourceCulture);
			}
		}

		internal Resource()
		{
		}
	}
}
