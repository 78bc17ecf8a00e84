/*
 * Implements formula functions that read and change the absolute time of waveforms, build and
 * split dates and time spans, read and write acquisition-hardware settings, and give random
 * numbers and stopwatch readings. Each function takes the evaluation context, the assignment
 * variable name and a positional argument array, and returns an IpValue. The waveform setters
 * build a new Waveform from the input samples and a copied X axis in which only the absolute time
 * changes. The hardware functions fetch the shared TpcSystemHolder.TheTpcSystem and pass their
 * indices to CheckSystemStatus before indexing, with input numbers counted from 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.FormulaInterface;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices;
using System.Globalization;

namespace Solrilor.FormulaEditor
{
	public static partial class Functions
	{
		/// <summary>
		/// With one argument the current time is used. With two, the second argument is either a
		/// number packing the date as YYYYMMDD.hhmmss plus further fraction digits, or a waveform
		/// whose absolute time is taken. Any other count throws.
		/// </summary>
		public static IpValue SetDate(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			var waveIn = args[0].WaveformValue;

			DateTime date;
			if (args.Length == 1)
			{
				date = DateTime.Now;
			}
			else if (args.Length == 2)
			{
				var value = args[1];
				if (value.Type == TDataType.dtNumber)
				{					
					var d = value.DoubleValue;

					// The integer part holds year, month and day, and each pair of fraction digits
					// holds hour, minute and second. For 12340506.070809 this gives year 1234,
					// month 5, day 6, hour 7, minute 8 and second 9. Digits after the seconds
					// become milliseconds.
					var Day = Math.Floor(d);
					d = d - Day;

					int Year = (int)(Day / 10000);
					Day = Day - Year * 10000;
					
					int Month = (int)(Day / 100);
					int day = (int)(Day - Month * 100);

					int hour = (int)(d * 100);
					d = d * 100 - hour;

					int min = (int)(d * 100);
					d = d * 100 - min;

					int sec = (int)(d * 100);
					int ms = (int)((d * 100 - sec) * 1000);

					// Parts out of range, such as month 13 or minute 75, make the DateTime
					// constructor throw, and that is reported as an EvalError with InvalidValue
					// and 1.
					try
					{
						date = new DateTime(Year, Month, day, hour, min, sec, ms);
					}
					catch (Exception)
					{
						throw new EvalError(FormulaEditor.InvalidValue, 1);
					}
				}
				else
				{
					var waveTime = value.WaveformValue;
					// A waveform argument without an absolute time falls back to the current time.
					date = waveTime.XAxis.AbsTime ?? DateTime.Now;
				}
			}
			else
			{
				throw new InvalidOperationException();
			}
			var xIn = waveIn.XAxis;
			// T0, Dt, trigger sample and unit are kept, so relative timing stays the same and only
			// the absolute start moves.
			var xOut = new XAxis(xIn.T0, xIn.Dt, xIn.TrigSample, xIn.Unit, date);

			return new IpValue(new Waveform(waveIn.Samples, xOut, waveIn.YUnit));
		}


		/// <summary>
		/// Without arguments it returns now. A trace with three arguments gives a list of block
		/// start times for block indices start..stop. A trace with any other count gives its
		/// absolute time, and Nullable.Value throws if there is none. A string is parsed with the
		/// format in the second argument.
		/// </summary>
		public static IpValue GetDateTime(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			if (args.Length == 0)
				return new IpValue(DateTime.Now);
			if (args[0].IsTrace)
			{
				if (args.Length == 3)
				{
					var ret = new List<object>();
					var w = args[0].WaveformValue;
					var start = args[1].IntValue;
					var stop = args[2].IntValue;

					// Live channel metadata is checked before file metadata, so it wins when both
					// exist.
					ChannelInfo ch = w.MetaData.Contains("ChannelInfo", true) ? w.MetaData.ChannelInfo : null;
					ChannelInfoFile chf = w.MetaData.Contains("ChannelInfoFile", true) ? w.MetaData.ChannelInfoFile : null;
					if (ch != null)
					{
						var tpSystem = TpcSystemHolder.TheTpcSystem;
						if (tpSystem == null)
							return null;

						// Here ch.Input indexes Inputs directly, without the -1 used by
						// GetParameter.
						var input = tpSystem.Devices[ch.Device].Boards[ch.Board].Inputs[ch.Input];

						// The range is clamped to the recorded blocks. With 4 blocks, start -2 and
						// stop 10 become 0..3. If start > stop, an empty list is returned.
						if (start < 0)
							start = 0;

						if (stop >= input.RecordedBlocks.Count)
							stop = input.RecordedBlocks.Count - 1;

						for (int i = start; i <= stop; i++)
						{
							var MetaData = input.RecordedBlocks[i].TMetaData;
							ret.Add(MetaData.StartTime);						
						}
						return ret;
					}

					if (chf != null)
					{
						// No clamping happens on this path, so start..stop must name existing
						// blocks of that channel in measurement 0. The using block closes the file
						// even when indexing throws.
						using (var f = Solrilor.HdfFiles.Tpc5FileManager.OpenFileForRead(chf.FilePath, false))
						{
							for (int i = start; i <= stop; i++)
							{
								var BB = f.Tpc5File.Measurements[0].Channels[chf.ChannelIndex].Blocks[i];
								ret.Add(BB.StartTime);								
							}
						}
						return ret;
					}
					// A trace with neither kind of channel metadata gives NaN.
					return double.NaN;
				}
				return new IpValue(args[0].WaveformValue.XAxis.AbsTime.Value);
			}

			if (args[0].IsString)
			{
				string strDate = args[0].StringValue;
				DateTime ret;
				var fmt = args[1].StringValue;
				// The parse uses the invariant culture and needs an exact format match. On failure
				// it returns NaN and does not throw.
				if (DateTime.TryParseExact(strDate, fmt, CultureInfo.InvariantCulture, DateTimeStyles.None, out ret))
					return new IpValue(ret);
				return double.NaN;
			}

			throw new ArgumentException("Wrong parameters");
		}

		/// <summary>
		/// Works like SetDate but takes a date value directly from the second argument.
		/// </summary>
		public static IpValue SetDateTime(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			var waveIn = args[0].WaveformValue;
			var date = args[1].DateValue;
			var xIn = waveIn.XAxis;
			var xOut = new XAxis(xIn.T0, xIn.Dt, xIn.TrigSample, xIn.Unit, date);

			return new IpValue(new Waveform(waveIn.Samples, xOut, waveIn.YUnit));
		}

		public static IpValue GetTimeSpan(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			var d = args[0].DoubleValue;
			// The first argument is seconds, which may be fractional. A tick is 100 ns, so 1.5
			// gives 15,000,000 ticks.
			var longD = (long)Math.Round(10000000 * d);
			if (args.Length == 1)
				return TimeSpan.FromTicks(longD);
			// Further arguments add larger units in reverse order: args[1] minutes, args[2] hours,
			// args[3] days. GetTimeSpan(30, 2, 1) is 1 h 2 min 30 s.
			if (args.Length == 2)
				return new TimeSpan(0, args[1].IntValue, 0) + TimeSpan.FromTicks(longD);
			if (args.Length == 3)
				return new TimeSpan(args[2].IntValue, args[1].IntValue, 0) + TimeSpan.FromTicks(longD);
			if (args.Length == 4)
				return new TimeSpan(args[3].IntValue, args[2].IntValue, args[1].IntValue, 0) + TimeSpan.FromTicks(longD);
			throw new NotSupportedException();
		}

		public static IpValue GetTimeValues(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			if (args[0].IsDate)
			{
				var ret = new Dictionary<object, IpValue>();
				var date = args[0].DateValue;
				// Cutting to whole seconds leaves the sub-second remainder. The "second" entry
				// adds it back as a fraction, so 12.345 s gives 12 + 0.345.
				var dtToSec = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
				var remain = (date - dtToSec);
				ret.Add("day", date.Day);
				ret.Add("month", date.Month);
				ret.Add("year", date.Year);
				ret.Add("second", date.Second + remain.Ticks * 1E-7);
				ret.Add("minute", date.Minute);
				ret.Add("hour", date.Hour);
				return ret;
			}
			else if (args[0].IsTimeSpan)
			{
				var ret = new Dictionary<object, IpValue>();
				var timeSpan = args[0].TimeSpanValue;
				// The component entries (seconds..days) split the span, while the total entries
				// give the whole span in one unit each.
				var tsToSec = new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
				var remain = timeSpan - tsToSec;
				ret.Add("seconds", timeSpan.Seconds + remain.Ticks * 1E-7);
				ret.Add("minutes", timeSpan.Minutes);
				ret.Add("hours", timeSpan.Hours);
				ret.Add("days", timeSpan.Days);
				ret.Add("totalMilliseconds", timeSpan.TotalMilliseconds);
				ret.Add("totalSeconds", timeSpan.TotalSeconds);
				ret.Add("totalMinutes", timeSpan.TotalMinutes);
				ret.Add("totalHours", timeSpan.TotalHours);
				ret.Add("totalDays", timeSpan.TotalDays);
				return ret;
			}

			throw new NotSupportedException();
		}

		/// <summary>
		/// Produces the number format SetDate reads, but only down to seconds. Milliseconds are
		/// dropped.
		/// </summary>
		public static IpValue GetDate(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			var date = DateTime.Now;
			if (args.Length != 0)
			{
				var waveform = args[0].WaveformValue;
				// A waveform without an absolute time gives 0.0 instead of the current time.
				if (waveform.XAxis.AbsTime == null)
					return new IpValue(0.0);
				else
					date = waveform.XAxis.AbsTime.Value;

			}
			// For 7:08:09 on day 6 of month 5 of year 1234 this is 12340506.070809.
			var retDbl = date.Year * 10000 + date.Month * 100 + date.Day + date.Hour / 100.0 + date.Minute / 10000.0 + date.Second / 1000000.0;
			return new IpValue(retDbl);
		}

		public static IpValue SetRange(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			var waveIn = args[0].WaveformValue;

			// With two arguments the user range is copied from the second waveform. If that
			// waveform has none, the input is returned unchanged. Otherwise min and max come from
			// arguments 1 and 2.
			if (args.Length == 2)
			{
				var waveRange = args[1].WaveformValue;
				if (!waveRange.HasUserRange)
					return new IpValue(waveIn);

				// A new Waveform is built so that setting the range does not change the argument
				// waveform object itself.
				var waveOut = new Waveform(waveIn.Samples, waveIn.XAxis, waveIn.YUnit);
				waveOut.UserRangeMin = waveRange.UserRangeMin;
				waveOut.UserRangeMax = waveRange.UserRangeMax;
				return new IpValue(waveOut);
			}
			else
			{
				var min = args[1].DoubleValue;
				var max = args[2].DoubleValue;
				var waveOut = new Waveform(waveIn.Samples, waveIn.XAxis, waveIn.YUnit);
				waveOut.UserRangeMin = min;
				waveOut.UserRangeMax = max;
				return new IpValue(waveOut);
			}
		}

		/// <summary>
		/// Gets the channel info parameters
		/// </summary>
		public static IpValue GetParameter(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			var system = TpcSystemHolder.TheTpcSystem;


			// Numeric arguments are cut to int. The parameter index is cast to the Parameter
			// enumeration.
			int deviceIndex = (int)args[0].DoubleValue;
			int boardIndex = (int)args[1].DoubleValue;
			int InputNumber = (int)args[2].DoubleValue;
			int paramIndex = (int)args[3].DoubleValue;
			CheckSystemStatus(system, deviceIndex, boardIndex, InputNumber);

			// InputNumber counts from 1, which matches the range CheckSystemStatus accepts.
			return new IpValue(system.Devices[deviceIndex].Boards[boardIndex].Inputs[InputNumber - 1].GetParameter((Parameter)paramIndex));
		}

		public static IpValue SetParameter(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			var system = TpcSystemHolder.TheTpcSystem;

			int deviceIndex = (int)args[0].DoubleValue;
			int boardIndex = (int)args[1].DoubleValue;
			int InputNumber = (int)args[2].DoubleValue;
			int paramIndex = (int)args[3].DoubleValue;
			double newValue = args[4].DoubleValue;
			CheckSystemStatus(system, deviceIndex, boardIndex, InputNumber);

			system.Devices[deviceIndex].Boards[boardIndex].Inputs[InputNumber - 1].SetParameter((Parameter)paramIndex, newValue);
			// Returns null because the function has no value; it only sets the parameter.
			return null;
		}

		public static IpValue GetAttribute(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			var system = TpcSystemHolder.TheTpcSystem;

			int deviceIndex = (int)args[0].DoubleValue;
			int boardIndex = (int)args[1].DoubleValue;
			int InputNumber = (int)args[2].DoubleValue;
			var att = args[3].StringValue;
			CheckSystemStatus(system, deviceIndex, boardIndex, InputNumber);

			// The attribute is named by a string instead of a numeric parameter index.
			return new IpValue(system.Devices[deviceIndex].Boards[boardIndex].Inputs[InputNumber - 1].GetAttribute(att));
		}

		public static IpValue SetAttribute(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			var system = TpcSystemHolder.TheTpcSystem;

			int deviceIndex = (int)args[0].DoubleValue;
			int boardIndex = (int)args[1].DoubleValue;
			int InputNumber = (int)args[2].DoubleValue;
			var att = args[3].StringValue;
			var attValue = args[4].StringValue;
			CheckSystemStatus(system, deviceIndex, boardIndex, InputNumber);

			// The attribute value is passed on as a string.
			system.Devices[deviceIndex].Boards[boardIndex].Inputs[InputNumber - 1].SetAttribute(att, attValue);
			return null;
		}

		public static IpValue SetRecordingMode(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			var system = TpcSystemHolder.TheTpcSystem;

			int deviceIndex = (int)args[0].DoubleValue;
			// Only board 0 is addressed. The default input index makes CheckSystemStatus stop
			// after the board check.
			int boardIndex = 0;
			CheckSystemStatus(system, deviceIndex, boardIndex);
			var TBMode = (int)args[1].DoubleValue;
			// The number is cast straight to TimeBaseMode.
			system.Devices[deviceIndex].Boards[boardIndex].TimeBaseSettings.TimeBaseMode = (TimeBaseMode)TBMode;

			return null;
		}

		public static IpValue RandomNumber(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			var start = args[0].DoubleValue;
			var stop = args[1].DoubleValue;

			// Swapping the bounds gives a value in [min, max) in either argument order. For (5, 2)
			// the result is 2 + 3 × r with r from NextDouble.
			if (start>stop)
			{
				var aux = start;
				start = stop;
				stop = aux;
			}

			return new IpValue((stop - start) * _randomNr.NextDouble() + start);
		}

		/// <summary>
		/// Checks run in order: system, device, board, input. With ThrowError set, a missing
		/// system, a device index past the end, a null board, or an input outside 1..Count throw. A
		/// negative index returns false without throwing.
		/// </summary>
		static bool CheckSystemStatus(Solrilor.TransPC.Devices.Api2.TransPCSystem system, int DeviceIndex, int BoardIndex, int InputIndex = -1, bool ThrowError = true)
		{
			if (system == null)
			{
				if (ThrowError)
					throw new InvalidOperationException(FormulaEditor.NoChannelsFound);
				return false;
			}
			if (DeviceIndex < 0)
				return false;
			if ((DeviceIndex < 0) || (DeviceIndex >= system.Devices.Count))
			{
				if (ThrowError)
					throw new InvalidOperationException(FormulaEditor.DeviceNotFound);
				return false;
			}
			if (BoardIndex < 0)
				return false;

			Solrilor.TransPC.Devices.Api2.Device dev = system.Devices[DeviceIndex];
			Solrilor.TransPC.Devices.Api2.Board board = dev.Boards[BoardIndex];

			if (board == null)
			{
				if (ThrowError)
					throw new InvalidOperationException(FormulaEditor.BoardNotFound);
				return false;
			}
			if (InputIndex < 0)
				return false;
			// Input numbers count from 1, so with 4 inputs the valid range is 1..4.
			if ((InputIndex - 1 < 0) || (InputIndex - 1 >= board.Inputs.Count))
			{
				if (ThrowError)
					throw new InvalidOperationException(FormulaEditor.InputNotFound);
				return false;
			}

			return true;
		}

		public static IpValue StartWatch(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			// The stopwatch state lives in the context, so start, elapsed and stop calls share it
			// within one context.
			ctx.StartWatch();
			return null;
		}

		public static IpValue ElapsedWatch(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			return ctx.ElapsedWatch();
		}

		public static IpValue StopWatch(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			return ctx.StopWatch();
		}

		public static IpValue SetReference(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
			// Forwards to the four-argument overload with an empty string as the third argument.
			return SetReference(ctx, AssingmentVar, string.Empty, args);
		}
	}
}
