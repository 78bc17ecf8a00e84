/*
 * Implements formula-editor functions that convert values between traces, arrays and lists, build
 * and resample signals, pad, convolve, correlate and format values, read block counts, switch a
 * display's X-axis mode and run calculation files. Each entry point takes the context, the
 * assignment variable name and positional arguments. It branches on the IpValue type flags of
 * those arguments and hands the numeric work to Formulas, Signal or Waveform methods. It then
 * wraps the outcome in an IpValue, sometimes through implicit conversion of a string, Waveform or
 * Dictionary. No state is shared between the functions; the display functions obtain
 * IExternDisplayElements from the context's service provider on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;

using Microsoft.Win32;
using System.Numerics;

using Solrilor.Plots;
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.SignalProcessing.SignalMath;
using static Solrilor.SignalProcessing.SignalMath.Signal;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Utils;
using Solrilor.Interfaces;
using Solrilor.TpcAccess;
using Solrilor.DataSources;
using Solrilor.HdfFiles;

using System.Collections.Concurrent;
using System.Globalization;
using System.Windows;
using System.Threading.Tasks;
using Solrilor.Experiment;

namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {
        /// <summary>
        /// Has two call forms: with two or more arguments it reads a file name and a channel index;
        /// with one argument it reads the channel metadata attached to that value and delegates to
        /// the NrOfBlocks overload for ChannelInfo or ChannelInfoFile.
        /// </summary>
        public static IpValue NrOfBlocks(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            //NrOfBlocks("file.tpc5", 0)
            if (args.Length >= 2)
            {
                //Get parameters
                String FileName = args[0].StringValue;
                // The name passes through ctx.ExtendFilePath with true before File.Exists, so the
                // existence check and the later open both use the extended path.
                FileName = ctx.ExtendFilePath(FileName, true);

                int channelIndex = args[1].IntValue;

                //Check if file exists
                if (!File.Exists(FileName))
                {
                    throw new InvalidOperationException(FormulaEditor.FileNotFound);
                }
                int nrOfBlocks = 0;

                //Get Metadata
                using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(FileName))
                {
                    // Only the first measurement is read. With four channels, index 4 raises
                    // ArgumentException and index 3 reads the block count of the last channel.
                    if (channelIndex >= handle.Tpc5File.Measurements[0].Channels.Count)
                    {
                        throw new ArgumentException("This channel does not exist");
                    }
                    // The count is copied out inside the using block, so the read handle is
                    // disposed before the value is returned.
                    nrOfBlocks = handle.Tpc5File.Measurements[0].Channels[channelIndex].Blocks.Count;
                }
                return nrOfBlocks;
            }
            else
            {
                //NrOfBlocks(ChannelName)
                ChannelInfo chInfo = args[0].MetaData.Contains("ChannelInfo", true) ? args[0].MetaData.ChannelInfo : null;
                // When the metadata holds both entries, the ChannelInfo branch wins; when it holds
                // neither, the call ends in a syntax EvalError.
                ChannelInfoFile chInfoFile = args[0].MetaData.Contains("ChannelInfoFile", true) ? args[0].MetaData.ChannelInfoFile : null;

                if (chInfo != null)
                {
                    return new IpValue(NrOfBlocks(chInfo));
                }
                else if (chInfoFile != null)
                {
                    return new IpValue(NrOfBlocks(chInfoFile));
                }
                throw new EvalError(FormulaEditor.SyntaxError);
            }
        }

        /// <summary>
        /// Checks the type flags in a fixed order: trace, FFT trace, double list, string list. Each
        /// branch copies the data into a fresh VirtualArray; any other input raises
        /// InvalidArgument.
        /// </summary>
        public static IpValue ConvertToArray(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue val = args[0];

            if (val.IsTrace)
            {
                Waveform sig = val.WaveformValue;
                double[] array = sig.Samples.ToArray();

                return new IpValue(new VirtualArray<double>(array));
            }
            else if (val.IsTraceFFT)
            {
                WaveformFFT sig = val.WaveformFFTValue;

                // Only the Amplitude sequence of the FFT result goes into the array.
                double[] array = sig.Amplitude.ToArray();

                return new IpValue(new VirtualArray<double>(array));
            }
            else if (val.IsDoubleList)
            {
                double[] array = val.ConvertListToDoubleArray();

                return new IpValue(new VirtualArray<double>(array));
            }
            else if (val.IsStringList)
            {
                string[] array = val.ConvertListToStringArray();

                return new IpValue(new VirtualArray<string>(array));
            }
            throw new EvalError(FormulaEditor.InvalidArgument);
        }

        /// <summary>
        /// Flattens the argument into a List&lt;object&gt;, boxing each element. Values that are
        /// not string arrays, double arrays or multidimensional arrays fall through to the trace
        /// branch.
        /// </summary>
        public static IpValue ConvertToList(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue val = args[0];            
            List<Object> newList = new List<Object>();              

            // adding stringarray to list
            if (val.IsStringArray)
            {
                VirtualArray<string> stringArray = val.StringArray;

                // Both bounds are inclusive: LowerBound 0 and UpperBound 2 add three elements.
                // Indexing goes through the array's own bounds rather than from zero.
                for (long i = stringArray.LowerBound; i <= stringArray.UpperBound; i++)
                    newList.Add(stringArray[i]);
            }
            // adding double array to list
            else if(val.IsDoubleArray)
            {
                VirtualArray<double> doubleArray = val.DoubleArray;

                for (long i = doubleArray.LowerBound; i <= doubleArray.UpperBound; i++)
                    newList.Add(doubleArray[i]);
            }
	        // adding mutlidimensional array to list
            else if (val.IsMultidimensionalArray)
            {
				// iterate array and add its values to the list
                val.Array.IterateArray((val_, indices) =>
                {
                    // The lambda returns the element it received, so the list is filled in
                    // whatever order IterateArray visits the elements.
                    newList.Add(val_);
                    return val_;
                });
            }
            // adding trace to list
            else
            {
                // Reaching this branch assumes the value is a trace; WaveformValue is read without
                // a prior type check.
                Waveform trace = val.WaveformValue;
                for (long i = 0; i < trace.Samples.Length; i++)
                    newList.Add(trace.Samples[i]);
            }

            return new IpValue(newList);
        }

        public static void CheckArrayForType(IpValue value, string AssingmentVar, TDataType type)
        {
            // value.Value is cast straight to List<object>, so a non-list value raises
            // InvalidCastException. Only the first element is examined, so an empty list passes
            // for any type.
            List<object> lst = (List<object>)value.Value;
            if (lst.Count > 0)
            {
                if (type == TDataType.dtNumber)
                {
                    // A list whose first element is a double passes even if later elements are
                    // strings; types other than dtNumber and dtString are never rejected.
                    if (!(lst[0] is double))
                        throw new EvalError(FormulaEditor.MismatchOfDataTypes);
                }
                else if (type == TDataType.dtString)
                {
                    if (!(lst[0] is string))
                        throw new EvalError(FormulaEditor.MismatchOfDataTypes);
                }
            }
        }

        /// <summary>
        /// The element type is judged by the first entry alone. For [1.0, "a"] the result is
        /// dtNumber; an empty list, or a first entry of any other type, gives dtNone.
        /// </summary>
        public static TDataType ContentTypeOfArray(IpValue value)
        {
            List<object> lst = (List<object>)value.Value;
            if (lst.Count > 0)
            {
                if (lst[0] is double)
                {
                    return TDataType.dtNumber;
                }
                else if (lst[0] is string)
                {
                    return TDataType.dtString;
                }
                return TDataType.dtNone;
            }
            return TDataType.dtNone;
        }

        public static IpValue ConvertToTrace(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Accepts a double array or a list; a list must also report IsDoubleList, otherwise
            // MismatchOfDataTypes is raised.
            if (!args[0].IsDoubleArray && !args[0].IsList)
                throw new EvalError(FormulaEditor.MismatchOfDataTypes);
            if (args[0].IsList)
            {
                if(!args[0].IsDoubleList)
                    throw new EvalError(FormulaEditor.MismatchOfDataTypes);
            }

            IpValue arr = args[0];
            IpValue dt = args[1];

            VirtualArray<double> doubleArray = null;
            Waveform trace = null;

            if (arr.IsDoubleArray) {
                // The value is reused as-is when it is already a double array; no copy is made.
                doubleArray = arr.Value as VirtualArray<double>;
            }
            else {
                List<Object> list = arr.ListValue;

                List<double> v = new List<double>();
                for (int i = 0; i < list.Count; i++) {
                    // Each element is unboxed with a direct cast, which relies on every element
                    // being a boxed double.
                    v.Add((double)list[i]);
                }
                doubleArray = new VirtualArray<double>(v.ToArray());
            }

            // The second argument is inverted before it reaches XAxis: a value of 1000 gives
            // 0.001, with 0 as the first XAxis argument. A second argument of 0 makes the division
            // yield infinity.
            trace = new Waveform(doubleArray, new XAxis(0, 1 / dt.DoubleValue));

            return new IpValue(trace);

        }

        /// <summary>
        /// args[0] is cast to int and handed to Formulas.CreateSignal. args[1] is either a number,
        /// whose inverse becomes dt, or a reference trace, whose Dt is used and onto which the
        /// result is later resampled. The time/value pairs come from a list, an array, or the
        /// remaining arguments.
        /// </summary>
        public static IpValue CreateSignal(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            //CreateSignal(4, dt, time+value-Paarliste)
            //CreateSignal(4, dt, time1, value1, time2, value2, ...)
            //CreateSignal(4, dt, time+value-List)
            IpValue timeVar = null;	//optional time trace	
            int argOffset = 1;
            // offset is 2 and plays two roles: it is the index of the pair data argument and the
            // stride between one time/value pair and the next.
            int offset = 2;	

            argOffset = (int)args[0].DoubleValue;
            timeVar = args[1];
			
			
            List<ValuePair<double, double>> val = new List<ValuePair<double, double>>();
			
			// A number is inverted: 1000 gives dt = 0.001. A trace contributes its own X-axis Dt
			// unchanged.
			double dt = timeVar.IsNumber ? 1/timeVar.DoubleValue : timeVar.WaveformValue.XAxis.Dt;
			// NaN marks "not yet set"; the first snapped time replaces it and later pairs leave it
			// alone.
			double tFirst = double.NaN;
			
			if(args[offset].IsList)
			{
				if (!args[offset].IsDoubleList)
            		throw new EvalError(FormulaEditor.MismatchOfDataTypes);
            	// The flat list must hold an even count of time/value entries; five elements raise
            	// ArgumentException.
            	if (args[offset].ListValue.Count % offset != 0)
                	throw new System.ArgumentException("Not each time number has a value");
            	List<Object> list = args[offset].ListValue;

            	for (int i = 0; i < list.Count; i = i + offset) {
					ValuePair<double, double> pair = new ValuePair<double, double> ((double)list [i], (double)list [i + 1]) ;
					// Each time is snapped to the dt grid. With dt = 0.001, a time of 0.0126 gives
					// 12.6, which rounds to 13, so the stored time is 0.013. Math.Round rounds
					// halves to even, so 12.5 becomes 12.
					pair.Value0 = Math.Round(pair.Value0 / dt) * dt;
					
					if(double.IsNaN(tFirst)) {
						tFirst = pair.Value0;
					}
					

					val.Add (pair);
            	}
			}
			else if(args[offset].IsArray)
			{
				if (!args[offset].IsDoubleArray)
            		throw new EvalError(FormulaEditor.MismatchOfDataTypes);
            	// The same even-count rule applies to the array, using Length while the loop below
            	// walks from LowerBound.
            	if (args[offset].DoubleArray.Length % offset != 0)
                	throw new System.ArgumentException("Not each time number has a value");
            	VirtualArray<double> doubleArray = args[offset].DoubleArray;

            	for (long i = doubleArray.LowerBound; i <= doubleArray.UpperBound; i = i + offset) {
					ValuePair<double, double> pair = new ValuePair<double, double> (doubleArray [i], doubleArray [i + 1]);
					pair.Value0 = Math.Round(pair.Value0 / dt) * dt;
					
					if(double.IsNaN(tFirst)) {
						tFirst = pair.Value0;
					}
					

					val.Add (pair);
            	}
			}
			else
			{
            	// In the variadic form, the arguments after index 2 must pair up. For example, six
            	// arguments leave four values, which form two pairs.
            	if ((args.Length - offset) % offset != 0)
                	throw new System.ArgumentException("Not each time number has a value");
            
				//rest of the arguments are values
				for (int i = offset; i < args.Length; i = i + 2) {
					ValuePair<double, double> pair = new ValuePair<double, double> (args [i].DoubleValue, args [i + 1].DoubleValue) ;
					pair.Value0 = Math.Round(pair.Value0 / dt) * dt;
					
					if(double.IsNaN(tFirst)) {
						tFirst = pair.Value0;
					}
					
					val.Add (pair);
				}
			}
			
			
			// The snapped pairs, the integer from args[0] and dt go to Formulas.CreateSignal,
			// which builds the waveform.
			Waveform signal = Formulas.CreateSignal(val, argOffset, dt);	
			
			if (timeVar.IsTrace) {
				// With a reference trace, the signal is first shifted by the reference's T0 and
				// then linearly resampled onto the reference's samples.
				signal = Formulas.Shift(signal, timeVar.WaveformValue.XAxis.T0);
				signal = signal.ResampleLinearInterpolateAll(timeVar.WaveformValue);
			}			
			
			// Without a reference trace, the axis is moved so that it starts at tFirst added to the
			// current start. With tFirst = 0.5 and T0 = 0, the first sample sits at 0.5.
			if (!timeVar.IsTrace)
				signal.XAxis = signal.XAxis.ShiftByTime(signal.XAxis.T0 + tFirst);
			// Both paths end with the trigger set to 0 on the finished signal.
			Formulas.SetTrigger(signal, 0);
			
            return new IpValue(signal);
        }

        /// <summary>
        /// The argument count selects the ResampleLinearInterpolate form. Counts outside 2 to 5
        /// reach the return with traceWaveform still null.
        /// </summary>
        public static IpValue TimeScaling(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue calcVal = args[0];
            IpValue dt = args[1];

            IpValue maxT = null;
            IpValue dtNew = null;
            IpValue dateTime = null;

            Waveform traceWaveform = null;

            // UOM=dt, NrOfSamples=nrSamples, Start=startTime
            if(args.Length == 2) {
                // A trace in second position is used as the resampling target. A number is passed
                // together with the current Dt and sample count.
                if(args[1].IsTrace)
                    traceWaveform = calcVal.WaveformValue.ResampleLinearInterpolateAll(dt.WaveformValue);
                else
                    traceWaveform = calcVal.WaveformValue.ResampleLinearInterpolate(dt.DoubleValue, calcVal.WaveformValue.XAxis.Dt, calcVal.WaveformValue.Length);
            }
			
			// UOM=dt, NrOfSamples=nrSamples, dt=maxT
			else if (args.Length == 3) {
                maxT = args[2];
                // With three arguments, args[2] takes the place of the current Dt as the second
                // resampling argument.
                traceWaveform = calcVal.WaveformValue.ResampleLinearInterpolate(dt.DoubleValue, maxT.DoubleValue, calcVal.WaveformValue.Length);
			}
			
			// UOM=dt, NrOfSamples=nrSamples, dt=maxT, Start=startTime	//when dt = -1 then dt wird automatisch ermittelt
            else if(args.Length == 4){
                maxT = args[2];
                dtNew = args[3];
                // With four arguments, args[3] is passed as well, along with the trace's X-axis
                // unit.
                traceWaveform = calcVal.WaveformValue.ResampleLinearInterpolate(dt.DoubleValue, maxT.DoubleValue, dtNew.DoubleValue,
                    calcVal.WaveformValue.XAxis.Unit, calcVal.WaveformValue.Length);
            }

            // UOM=dt, NrOfSamples=nrSamples, dt=maxT, Start=startTime "dateTimeType", "Absolute", "Relative to start"	//when dt = -1 then dt wird automatisch ermittelt
            else if(args.Length == 5) {
                maxT = args[2];
                dtNew = args[3];
                dateTime = args[4];
                // With five arguments, args[4] is turned into text with ToString and passed in the
                // position the four-argument form uses for the unit.
                traceWaveform = calcVal.WaveformValue.ResampleLinearInterpolate(dt.DoubleValue, maxT.DoubleValue, dtNew.DoubleValue,
                    dateTime.Value.ToString(), calcVal.WaveformValue.Length);
            }

            return new IpValue(traceWaveform);
        }

        #region XAxisMode

        /// <summary>
        /// Returns the mode as a number, using the same 0–3 numbering that SetXAxisMode accepts.
        /// Any other mode raises NotSupportedException, and an unknown view name raises
        /// WindowNotFound.
        /// </summary>
        public static IpValue GetXAxisMode(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string viewName = args[0].StringValue;
            IExternDisplayElements a = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));

            WaveformDisplay display = a.GetWaveformDisplayByName(viewName);
            if (display == null)
            {
                throw new InvalidOperationException(FormulaEditor.WindowNotFound);
            }

            switch (display.MainDrawing.xAxis.AxisMode)
            {
                case TransAsXAxisMode.AbsoluteTime:
                    return (IpValue)0;
                case TransAsXAxisMode.TimeZeroAtTrigger:
                    return (IpValue)1;
                case TransAsXAxisMode.SamplesZeroAtTriggerOverlay:
                    return (IpValue)2;
                case TransAsXAxisMode.SamplesZeroAtFirstSampleOverlay:
                    return (IpValue)3;
                default:
                    throw new NotSupportedException("This axis mode is not supported yet");
            }
        }

        public static IpValue SetXAxisMode(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string viewName = args[0].StringValue;
            // Uses the same 0–3 numbering that GetXAxisMode returns. Numbers outside that range
            // match no case and leave the display unchanged without an error.
            int axisMode = args[1].IntValue;
            IExternDisplayElements a = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
            WaveformDisplay waveformDisplay = a.GetWaveformDisplayByName(viewName);

            if (waveformDisplay == null)
            {
                throw new InvalidOperationException(FormulaEditor.WindowNotFound);
            }

            // SynchronizationContext.Send runs the delegate synchronously on the main context, so
            // the mode is already applied when this function returns null. The display lookup
            // itself happens on the calling thread.
            ctx.MainSyncCtx.Send(delegate (object target)
            {
                switch (axisMode)
                {
                    case 0:
                        waveformDisplay.MainDrawing.SetXAxisMode(TransAsXAxisMode.AbsoluteTime, true);
                        break;
                    case 1:
                        waveformDisplay.MainDrawing.SetXAxisMode(TransAsXAxisMode.TimeZeroAtTrigger, true);
                        break;
                    case 2:
                        waveformDisplay.MainDrawing.SetXAxisMode(TransAsXAxisMode.SamplesZeroAtTriggerOverlay, true);
                        break;
					case 3:
                        waveformDisplay.MainDrawing.SetXAxisMode(TransAsXAxisMode.SamplesZeroAtFirstSampleOverlay, true);
                        break;

                }
            }, null);

            return null;
        }
        #endregion
		
		#region ZeroPadding
		
		/// <summary>
		/// Builds a list of NrOfZeros boxed 0.0 values, appends it to the end of the given list in
		/// place and returns that same list instance. A count of zero or less runs no iterations
		/// and adds nothing.
		/// </summary>
		public static List<object> ZeroPadding(List<object> array, string AssingmentVar, int NrOfZeros) {
			
			List<object> paddList = new List<object>();
			
			Parallel.For (0, NrOfZeros, i => {
				// The lock is needed because List<object>.Add is not thread-safe. Since every
				// entry is the same value, the order in which iterations add them does not matter.
				lock (paddList) {
					paddList.Add(0.0);
				}
			});
			
			array.InsertRange(array.Count, paddList);
			
			return array;
		}
		
		/// <summary>
		/// Allocates a longer array and copies the originals to its front, so [1, 2] padded by 3
		/// gives [1, 2, 0, 0, 0]. The input array is left unchanged.
		/// </summary>
		public static double[] ZeroPadding(double[] array, int NrOfZeros) {

			double[] newArray = new double[array.Length + NrOfZeros];
			
			Parallel.For (0, newArray.Length, i => {
				newArray[i] = 0.0;
			});
			
			Array.Copy(array, 0, newArray, 0, array.Length);
			
			return newArray;
		}
		
		public static IpValue ZeroPadding(IIpContext ctx, string AssingmentVar, IpValue[] args){
		
			// The count is truncated toward zero by the int cast, so 2.9 pads with 2 zeros.
			int NrOfZeros = (int)args[1].DoubleValue;
			
			if(args[0].IsDoubleArray) {
				VirtualArray<double> DoubleArray = (VirtualArray<double>)args[0].Value;
				VirtualArray<double> vArray = Signal.Pad<double>(DoubleArray, 0, NrOfZeros, 0.0, 0.0);
				// The Tag is copied so the padded array carries the same Tag as its source.
				vArray.Tag = DoubleArray.Tag;
				return new IpValue(vArray);
			}
			else if(args[0].IsComplexArray) {
				VirtualArray<Complex> ComplexArray = (VirtualArray<Complex>)args[0].Value;
				VirtualArray<Complex> vArray = Signal.Pad<Complex>(ComplexArray, 0, NrOfZeros, System.Numerics.Complex.Zero, System.Numerics.Complex.Zero);
				vArray.Tag = ComplexArray.Tag;
				return new IpValue(vArray);
			}
			else if(args[0].IsDoubleList) {
				
				// A double list is padded by appending boxed 0.0 values to the list obtained from
				// args[0].ListValue.
				List<Object> array = args[0].ListValue;			
			
				for(int i=0; i<NrOfZeros; i++) {
					array.Add(0.0);
				}
				
				return new IpValue(array);
			}
			else if (args[0].IsTrace) {
                Waveform trace = args[0].WaveformValue;

				VirtualArray<double> vArray = Signal.Pad(trace.Samples, 0, NrOfZeros, 0.0, 0.0);
				
				// The padded samples form a new Waveform built from the original trace, and the
				// Waveform is implicitly converted to IpValue on return.
				return new Waveform(trace, vArray);
            }
			else
            	throw new EvalError(FormulaEditor.MismatchOfDataTypes);			
		}
		
		#endregion
		
		#region Convolution & Correlation

		public static IpValue Convolution(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{
            // Both arguments are read as double arrays without a type check, and the convolution
            // itself is done by Formulas.Convolution.
            VirtualArray<double> arr1 = args[0].DoubleArray;  
            VirtualArray<double> arr2 = args[1].DoubleArray;

            return new IpValue(Formulas.Convolution(arr1, arr2));
        }

        public static IpValue CorrelationFFT(IIpContext ctx, string AssingmentVar, IpValue[] args)
		{			
            // Only the first argument's type is tested. If it is a trace, the second is read as a
            // trace too; otherwise both are read as double arrays.
            if(args[0].IsTrace){
                var sig1 = args [0].WaveformValue;
                var sig2 = args [1].WaveformValue;              

                var corr0 = Formulas.Correlation(sig1, sig2);
                return new IpValue(corr0);                 
            }

            VirtualArray<double> arr1 = args[0].DoubleArray;  
            VirtualArray<double> arr2 = args[1].DoubleArray;

            return new IpValue(Formulas.Correlation(arr1, arr2));					
		}
		
		#endregion

		#region StringFormat

		public static IpValue StringFormat(IIpContext ctx, string AssingmentVar, IpValue[] args) {
			
			IpValue val = args[0];
			IpValue fmt = args[1];

			IFormatProvider provider = new CustomNumberFormatter();

			// Dates and time spans use their own ToString with the invariant culture, and the
			// resulting string converts implicitly to IpValue.
			if (val.IsDate) {
				DateTime dtValue = val.DateValue;
				return dtValue.ToString(fmt.StringValue, CultureInfo.InvariantCulture);
			} else if (val.IsTimeSpan) {
				TimeSpan tsValue = val.TimeSpanValue;
				// TimeSpan custom format strings need literal separators escaped, as in
				// hh\:mm\:ss; an unescaped colon raises FormatException.
				return tsValue.ToString(fmt.StringValue, CultureInfo.InvariantCulture);
			}
			else {
				StringBuilder formater = new StringBuilder();
				formater.Append("{0:");
				formater.Append(fmt.StringValue);
				formater.Append("}");

				// The format is wrapped as a composite item: with fmt "F2" the string becomes
				// "{0:F2}", and string.Format formats val.Value with that item under
				// CustomNumberFormatter.
				string ret = string.Format(provider, formater.ToString(), val.Value);

				return new IpValue(ret);
			}
		
		}


        #endregion  

        #region Calculate
	        
        /// <summary>
        ///     Reads a calculation file, executes it and returns the result.
        /// </summary>
        /// <param name="ctx">the context of the formula editor</param>
        /// <param name="AssingmentVar">The name of the variable the result is assigned to.</param>
        /// <param name="args">
        ///     <list type="number">
        ///         <item>File to calculate</item>
        ///         <item>Readonly flag</item>
        ///         <item>Displaying the result</item>
        ///         <item>Scanline to calculate</item>
        ///         <item>Extern parameters</item>
        ///     </list>
        /// </param>
        /// <returns>a dictionary of all calculated results, otherwise the scanline or the file name</returns>
        public static IpValue Calculate(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            //Get parameters
            String FileName = args[0].StringValue;
            // Passes false to ExtendFilePath, unlike NrOfBlocks, which passes true.
            FileName = ctx.ExtendFilePath(FileName, false);

            bool readOnly = args[1].BoolValue;
            bool display = args[2].BoolValue;
            String scanLine = null;
            Dictionary<object, IpValue> externParams = null;
            // The scanline and the external parameter dictionary are optional and stay null when
            // fewer arguments are supplied.
            if (args.Length > 3)
                scanLine = args[3].StringValue;
            if (args.Length > 4)
            {
                externParams = args[4].Dictionary;
            }

            var results = ctx.Calculate(FileName, readOnly, display, scanLine, externParams);

            //Create the result
            Dictionary<object, IpValue> res = new Dictionary<object, IpValue>();

            // When the calculation reports results, they are copied key by key into a new
            // dictionary, which converts implicitly to the returned IpValue.
            if (results.Results != null)
            {
                foreach (var result in results.Results.Keys)
                    res.Add(result, results.Results[result]);

                return res;
            }
            // Without results, the call returns the scanline if one was given, otherwise the
            // extended file name.
            if (scanLine == null)
                return FileName;
            return scanLine;
        }

        #endregion Calculate
    }
}
