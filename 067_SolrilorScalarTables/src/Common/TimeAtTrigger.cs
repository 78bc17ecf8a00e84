/*
 * Reports when the primary trace's block was triggered, either as the trigger time in seconds or,
 * by default, as absolute date and time text.
 */
using System;
using Solrilor.Mathematic;
using Solrilor.ScalarTables.Common;
using Solrilor.MeasurementMetaData;
using Solrilor.Utils.GDI;

namespace Solrilor.ScalarTables.Common
{
	public class TimeAtTrigger : ScalarFunction
	{
		public TimeAtTrigger()
			: base(SFuncID.TTrigger, "Trigger Real Time", "TriggerRT({0})", "#",
				new SFuncParam[] { new ScalarFunctionParameter_Bool("Absolute Time", "", true),
				new ScalarFunctionParameter_Text("Format", "", "yyyy.MM.dd HH:mm:ss", (DIP)120) })
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new TimeAtTrigger();
		}

		public override ScalarFunctionResult Calculate()
		{
			TimeMetaData td = PrimaryTrace.Waveform.DataSource.TryGetTimeMetaData(PrimaryTrace.BlockNr);
			if (td == null)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoTimeMetaData));
			}

			bool useAbsoluteTime = (bool)Parameters[0].Value;
			string format = (string)Parameters[1].Value;
			// Absolute time is the block's start time plus the trigger offset, formatted with the
			// Format parameter and wrapped in a ScalarFunctionError so the cell shows text instead
			// of a number; a missing block's metadata gives a NoTimeMetaData error instead.
			if (useAbsoluteTime)
			{
				DateTime dt = td.StartTime.AddSeconds(td.TriggerTimeSeconds);
				Result = new ScalarFunctionResult(new ScalarFunctionError(dt.ToString(format)));
			}
			else
			{
				Result = td.TriggerTimeSeconds;
			}

			return Result;
		}
	}
}
