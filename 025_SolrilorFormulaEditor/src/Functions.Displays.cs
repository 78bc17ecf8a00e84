/*
 * Formula functions for waveform displays that are looked up by name. They set and read X and Y
 * axis ranges, list, clear and add waveforms, return axis id constants, and get or set units; a
 * recursive helper turns JSON tokens into nested lists and dictionaries of IpValue. Each display
 * function reads the display name from args[0], gets IExternDisplayElements from
 * ctx.ServiceProvider and calls GetWaveformDisplayByName. If no display is found, most functions
 * throw InvalidOperationException with FormulaEditor.WindowNotFound, but GetWaveforms returns NaN
 * instead. Y-axis functions pick an area from the horizontal bands by index, then a left or right
 * axis list, then an axis by channel index.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using ICSharpCode.AvalonEdit.Editing;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Solrilor.DataSources;
using Solrilor.FormulaInterface;
using Solrilor.SignalProcessing;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Drawing;

namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {
        /// <summary>
        /// Recursively converts a JSON token, adding the result to refList when a container is
        /// given. refList is a List&lt;object&gt; or a Dictionary&lt;object, IpValue&gt;, and it is
        /// dynamic so the matching Add overload is chosen at runtime. With a refList, each branch
        /// returns that same parent container rather than the new child. With a null refList, the
        /// top-level call returns the new container it built.
        /// </summary>
        private static object ParseDeserializedObject(JToken value, dynamic refList)
        {
            if (value.Type == JTokenType.Array)
            {
                JArray arr = (JArray)value;
                // Each array element is parsed with this list as its parent, so nested arrays and
                // objects are appended to it in order.
                var subrefList = new List<object> { };

                for (var i = 0; i < arr.Count; i++)
                {
                    var elem = arr[i];
                    ParseDeserializedObject(elem, subrefList);
                }

                if (refList != null)
                {
                    refList.Add(subrefList);
                    return refList;
                }
                return subrefList;
            }

            else if (value.Type == JTokenType.Object)
            {
                JObject obj = (JObject)value;
                // Each property of the object becomes one key/value entry in this dictionary,
                // through the JProperty branch below.
                var subrefList = new Dictionary<object, IpValue> { };
                foreach (var prop in obj.Properties())
                    ParseDeserializedObject(prop, subrefList);

                if (refList != null)
                {
                    refList.Add(subrefList);
                    return refList;
                }
                return subrefList;
            }

            else if (value.Type == JTokenType.Property)
            {
                JProperty value_prop = (JProperty)value;
                var prop_value_type = value_prop.Value;

                // Property values are converted to plain .NET values before being wrapped in
                // IpValue. Integers become doubles too, so a JSON value of 3 is stored as 3.0.
                // Nested objects, nulls and any other token types reach the default case and
                // throw.
                dynamic parsed_val = null;
                switch (prop_value_type.Type)
                {
                    case JTokenType.Float:
                        parsed_val = Convert.ToDouble(((JValue)prop_value_type).Value);
                        break;
                    case JTokenType.Integer:
                        parsed_val = Convert.ToDouble(((JValue)prop_value_type).Value);
                        break;
                    case JTokenType.Boolean:
                        parsed_val = Convert.ToBoolean(((JValue)prop_value_type).Value);
                        break;
                    case JTokenType.String:
                        parsed_val = Convert.ToString(((JValue)prop_value_type).Value);
                        break;
                    case JTokenType.Date:
                        parsed_val = (DateTime)((JValue)prop_value_type).Value;
                        break;
                    case JTokenType.Array:
                        // Array elements are parsed with this list as their parent, so the array
                        // is stored as a List<object> inside the property's IpValue.
                        var _refList = new List<object> { };
                        var array = (JArray)prop_value_type;
                        for (var i = 0; i < array.Count; i++)
                        {
                            var elem = array[i];
                            ParseDeserializedObject(elem, _refList);
                        }
                        parsed_val = _refList;
                        break;
                    default:
                        throw new NotImplementedException("This JSON property type is not supported");
                }

                IpValue temp = new IpValue(parsed_val);
                if (refList != null)
                {
                    // The parent is a dictionary here, so this uses Add(key, value). A key that is
                    // already present makes Dictionary.Add throw.
                    refList.Add(value_prop.Name, temp);
                    return refList;
                }
                // A property parsed at top level, with no parent, is returned as a one-entry
                // dictionary.
                Dictionary<object, IpValue> dictionaryList = new Dictionary<object, IpValue>() { };
                dictionaryList.Add(value_prop.Name, temp);
                return dictionaryList;
            }

            throw new NotImplementedException("This JSON type is not supported");

        }
        /// <summary>
        /// Sets the X range of the display named in args[0] from args[3] and args[4]. Returns null,
        /// so the call yields no value.
        /// </summary>
        public static IpValue SetXRange(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string name = args[0].StringValue;

            IExternDisplayElements ext = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
            WaveformDisplay display = ext.GetWaveformDisplayByName(name);
            if (display == null)
            {
                throw new InvalidOperationException(FormulaEditor.WindowNotFound);
            }

            double range_from = args[3].DoubleValue;
            double range_to = args[4].DoubleValue;

            // temp keeps the original lower bound, because range_from is overwritten before Max
            // runs. This puts the bounds in order, so 5 and 1 become 1 and 5.
            double temp = range_from;
            range_from = Math.Min(range_from, range_to);
            range_to = Math.Max(temp, range_to);
            display.MainDrawingBase.scaleX(range_from, range_to);

            return null;
        }

        /// <summary>
        /// Returns the current X axis domain as a two-element array of [First, Last].
        /// </summary>
        public static IpValue GetXRange(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string name = args[0].StringValue;

            IExternDisplayElements ext = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
            WaveformDisplay display = ext.GetWaveformDisplayByName(name);
            if (display == null)
            {
                throw new InvalidOperationException(FormulaEditor.WindowNotFound);
            }

            TransAsAxisBase x_axis = display.MainDrawingBase.GetXAxis();
            double[] dblRet = new double[2] { x_axis.AxisScaling.Domain.First, x_axis.AxisScaling.Domain.Last };

            return new IpValue(dblRet);
        }

        public static IpValue SetYRange(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string name = args[0].StringValue;
            int index_area = (int)args[1].DoubleValue;
            // Values of 1 or less are cast to int and others fall back to 0, so TopAxis (2) and
            // BottomAxis (3) select the left axes. A value such as -1 stays -1, which is not 0, so
            // it takes the right-axis branch below.
            int index_axis = args[2].DoubleValue <= 1 ? (int)args[2].DoubleValue : 0; //Default value is left
            int index_channel = (int)args[3].DoubleValue;
            double range_from = args[4].DoubleValue;
            double range_to = args[5].DoubleValue;

            IExternDisplayElements ext = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
            WaveformDisplay display = ext.GetWaveformDisplayByName(name);
            if (display == null)
            {
                throw new InvalidOperationException(FormulaEditor.WindowNotFound);
            }

            List<HorizontalBand> areas = display.MainDrawingBase.GetHorizontalBands();
            // This only guards the upper bound. A negative index passes this check and then fails
            // on the list indexer.
            if (areas.Count <= index_area)
            {
                throw new InvalidOperationException(FormulaEditor.AreaIndexWrong);
            }
            HorizontalBand area = areas[index_area];

            // An axis index of 0 selects area.LeftYAxes; any other value selects area.RightYAxes.
            // In both cases the channel index is checked against the count of the chosen list.
            if (index_axis == 0)
            {
                if (area.LeftYAxes.Count <= index_channel)
                {
                    throw new InvalidOperationException(FormulaEditor.YIndexWrong);
                }
                TransAsAxis channel = area.LeftYAxes[index_channel];
                SetYAxisRange(display, channel, range_from, range_to);
            }
            else
            {
                if (area.RightYAxes.Count <= index_channel)
                {
                    throw new InvalidOperationException(FormulaEditor.YIndexWrong);
                }
                TransAsAxis channel = area.RightYAxes[index_channel];
                SetYAxisRange(display, channel, range_from, range_to);
            }
            return null;
        }

        /// <summary>
        /// Reads the Y domain of the axis chosen by area, side and channel, using the same index
        /// rules and errors as SetYRange.
        /// </summary>
        public static IpValue GetYRange(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string name = args[0].StringValue;
            int index_area = (int)args[1].DoubleValue;
            int index_axis = args[2].DoubleValue <= 1 ? (int)args[2].DoubleValue : 0; //Default value is left
            int index_channel = (int)args[3].DoubleValue;

            IExternDisplayElements ext = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
            WaveformDisplay display = ext.GetWaveformDisplayByName(name);
            if (display == null)
            {
                throw new InvalidOperationException(FormulaEditor.WindowNotFound);
            }

            List<HorizontalBand> areas = display.MainDrawingBase.GetHorizontalBands();
            if (areas.Count <= index_area)
            {
                throw new InvalidOperationException(FormulaEditor.AreaIndexWrong);
            }
            HorizontalBand area = areas[index_area];

            TransAsAxis channel;
            if (index_axis == 0)
            {
                if (area.LeftYAxes.Count <= index_channel)
                {
                    throw new InvalidOperationException(FormulaEditor.YIndexWrong);
                }
                channel = area.LeftYAxes[index_channel];
                double[] dblRet = new double[2] { channel.AxisScaling.Domain.First, channel.AxisScaling.Domain.Last };
                // The double[] is converted to the IpValue return type through a conversion that
                // IpValue must provide.
                return dblRet;
            }
            else
            {
                if (area.RightYAxes.Count <= index_channel)
                {
                    throw new InvalidOperationException(FormulaEditor.YIndexWrong);
                }
                channel = area.RightYAxes[index_channel];
                return new double[2] { channel.AxisScaling.Domain.First, channel.AxisScaling.Domain.Last };
            }
        }

        /// <summary>
        /// Returns one dictionary per waveform on the display, in the order GetWaveforms yields
        /// them. Each dictionary has a "name" entry, plus "filepath" for file-backed sources.
        /// </summary>
        public static IpValue GetWaveforms(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string name = args[0].StringValue;

            IExternDisplayElements ext = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
            WaveformDisplay display = ext.GetWaveformDisplayByName(name);

            if (display == null)
            {
                // Unlike the other display functions, a missing display yields NaN instead of an
                // exception.
                return new IpValue(double.NaN);
            }

            var wfms = display.GetWaveforms();
            List<object> lstRet = new List<object> { };

            foreach (var wfm in wfms)
            {
                Dictionary<object, IpValue> dictionaryList = new Dictionary<object, IpValue>() { };
                if (wfm.DataSource != null && wfm.DataSource.IsValid)
                {
                    string name_str = wfm.DataSource.Name;

                    // For a Tpc5FileDataSource, the channel name replaces the source name, and the
                    // file path is passed through ctx.ExtendFilePath with false.
                    if (wfm.DataSource is Tpc5FileDataSource)
                    {
                        var asWfmSource = (Tpc5FileDataSource)wfm.DataSource;
                        name_str = asWfmSource.ChannelName;
                        dictionaryList.Add("filepath", ctx.ExtendFilePath(asWfmSource.FilePath, false));
                    }

                    dictionaryList.Add("name", name_str);
                    lstRet.Add(dictionaryList);
                }
                else
                {
                    // A waveform without a valid data source still gets an entry, with NaN as its
                    // name, so list positions stay matched to the display's waveforms.
                    dictionaryList.Add("name", double.NaN);
                    lstRet.Add(dictionaryList);
                }
            }

            return new IpValue(lstRet);
        }

        public static IpValue ClearWaveforms(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string name = args[0].StringValue;

            IExternDisplayElements ext = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
            WaveformDisplay display = ext.GetWaveformDisplayByName(name);

            if (display == null)
            {
                throw new InvalidOperationException(FormulaEditor.WindowNotFound);
            }

            // Removes every waveform from the display. The meaning of the true flag is defined by
            // WaveformDisplay.
            display.RemoveAllWaveforms(true);

            return null;
        }

        /// <summary>
        /// Adds the trace in args[4] to the display at the given area, axis side and channel. In XY
        /// mode nothing is added and the call still returns null.
        /// </summary>
        public static IpValue AddWaveform(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string name = args[0].StringValue;
            int index_area = (int)args[1].DoubleValue;
            int index_axis = args[2].DoubleValue <= 1 ? (int)args[2].DoubleValue : 0; //Default value is left
            int index_channel = (int)args[3].DoubleValue;

            IExternDisplayElements ext = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
            WaveformDisplay display = ext.GetWaveformDisplayByName(name);
            if (display == null)
            {
                throw new InvalidOperationException(FormulaEditor.WindowNotFound);
            }

            List<HorizontalBand> areas = display.MainDrawingBase.GetHorizontalBands();
            if (areas.Count <= index_area)
            {
                throw new InvalidOperationException(FormulaEditor.AreaIndexWrong);
            }

            if(display.Mode != WaveformDisplay.WfmSlaveMode.XY)
            {
                IpValue trace = args[4];
                // Only a time trace is accepted, because its Name is used to find its file.
                if (!trace.IsTrace)
                    throw new InvalidOperationException("Excpected a time curve");
                // The file path is the trace name joined to the expression directory, then passed
                // through ctx.ExtendFilePath with true.
                string path = ctx.ExtendFilePath(Path.Combine(ctx.ExpressionDirectory, trace.Name), true);
                // The 0 and index_channel passed here are the remaining arguments of the file
                // description; index_channel comes from args[3].
                Tpc5FileDescription description = new Tpc5FileDescription(path, 0, index_channel);
                // The ruler is the Y axis (X) in the area (Y).
                display.AppendFileDescriptionWaveforms(description, new System.Drawing.Point(index_axis, index_area), false, false, "", -1);
            }

            return null;
        }

        /// <summary>
        /// Orders min and max the same way SetXRange does, then scales the given Y axis.
        /// </summary>
        private static void SetYAxisRange(WaveformDisplay display, TransAsAxis axis, double min, double max)
        {
            double temp = min;
            min = Math.Min(min, max);
            max = Math.Max(temp, max);
            display.MainDrawingBase.scaleY(axis, min, max);
        }

        /// <summary>
        /// The ids 0 to 3 match the axis index rule of the Y functions: 0 selects the left axes and
        /// 1 the right axes.
        /// </summary>
        public static IpValue LeftAxis(IIpContext ctx, string AssingmentVar, IpValue[] args)
        //id of the left axis
        {
            return new IpValue(0.0);
        }

        public static IpValue RightAxis(IIpContext ctx, string AssingmentVar, IpValue[] args)
        //id of the right axis
        {
            return new IpValue(1.0);
        }

        /// <summary>
        /// Passing 2 to SetYRange, GetYRange or AddWaveform is above 1, so it falls back to the
        /// left axes.
        /// </summary>
        public static IpValue TopAxis(IIpContext ctx, string AssingmentVar, IpValue[] args)
        //id of the top axis
        {
            return new IpValue(2.0);
        }

        /// <summary>
        /// Like TopAxis, the value 3 falls back to the left axes in the Y functions.
        /// </summary>
        public static IpValue BottomAxis(IIpContext ctx, string AssingmentVar, IpValue[] args)
        //id of the bottom axis
        {
            return new IpValue(3.0);
        }

        /// <summary>
        /// Returns the Unit property of the first argument.
        /// </summary>
        public static IpValue GetUnit(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(args[0].Unit);
        }

        /// <summary>
        /// Sets the unit of args[0] to the string in args[1]. For time and FFT traces this sets the
        /// waveform's YUnit and re-evaluates the expression result type with the new unit. For
        /// other values it sets Unit directly.
        /// </summary>
        public static IpValue SetUnit(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string unit = args[1].StringValue;
            if (args[0].IsTrace)
            {
                args[0].WaveformValue.YUnit = unit;
                ctx.EvaluateExpressionResultType(args[0], args[0].Name, unit);
            }
            else if (args[0].IsTraceFFT)
            {
                args[0].WaveformFFTValue.YUnit = unit;
                ctx.EvaluateExpressionResultType(args[0], args[0].Name, unit);
            }
            else
            {
                args[0].Unit = unit;
            }
            // In every case the context is notified with the value's name, value and unit.
            ctx.CheckForUpdate(args[0].Name, args[0].Value, args[0].Unit);
            return null;

        }

        /// <summary>
        /// Returns the constant 0.0.
        /// </summary>
        public static IpValue Period(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(0.0);
        }

        /// <summary>
        /// Returns the constant 1.0.
        /// </summary>
        public static IpValue Pulse(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(1.0);
        }
    }
}
