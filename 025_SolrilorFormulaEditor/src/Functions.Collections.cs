/*
 * Implements formula-callable functions that build, copy, slice, merge, reverse and edit arrays,
 * lists, strings and dictionaries, plus a few that read device status or run a system command
 * through the shared TpcSystemHolder.TheTpcSystem. Every public formula function takes the
 * evaluation context, the name of the variable being assigned and the evaluated arguments, and
 * returns an IpValue. Array-creating functions share one numeric type code: 0 for double, 1 for
 * string, 2 for Complex, which the Double, String and Complex functions return. List-building
 * functions evaluate each element through the context under a generated name when the argument has
 * none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Numerics;
using System.Text;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.Utils;
using Solrilor.FormulaInterface;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;
using Solrilor.Mathematic;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices;
using Solrilor.Utils.Collections;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Implementation of function which could be called from formula
    /// </summary>
    public static partial class Functions
    {
        /// <summary>
        /// Read the status of a device
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="AssingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue GetDeviceStatus(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // The index is only checked against the upper end of the device list below, so a value
            // equal to Devices.Count or more yields an empty dictionary rather than an exception.
            IpValue DeviceIndexArg = args[0];
            int DeviceIndex = DeviceIndexArg.IntValue;

            // With no system loaded the caller gets an empty dictionary, so formulas can test for
            // missing keys instead of handling an error.
            TransPCSystem tpcSystem = TpcSystemHolder.TheTpcSystem;
            Dictionary<object, IpValue> statusStruct = new Dictionary<object, IpValue>();
            if (tpcSystem == null)
            {
                return new IpValue(statusStruct);
            }

            if (DeviceIndex >= tpcSystem.Devices.Count)
            {
                return new IpValue(statusStruct);
            }

            Device device = tpcSystem.Devices[DeviceIndex];
            DeviceStatus status = device.Status;

            // The error code enum is stored as its int value, so formulas compare plain numbers.
            statusStruct.Add("errorCode", (int)status.DeviceErrorCode);
            statusStruct.Add("errorMessage", status.DeviceErrorString);
            statusStruct.Add("externalStartArmed", status.ExternalStartArmed);
            statusStruct.Add("settingsChangeCounter", status.SettingsChangeCounter);
            if (status.TemperatureStatus != null)
            {
                // Temperatures are the raw readings divided by 1000, e.g. a reading of 45500
                // becomes 45.5.
                statusStruct.Add("cpuTemperature", status.TemperatureStatus.CPUTemp / 1000.0);

                // The array is sized by this device's boards, and each slot i is read from this
                // device's BoardTemp[i].
                int boards = device.Boards.Count;
                double[] boardTemps = new double[boards];
                for (int i = 0; i < boardTemps.Length; ++i)
                {
                    // Each board reading is scaled by 1000 the same way as the CPU value.
                    boardTemps[i] = status.TemperatureStatus.BoardTemp[i] / 1000.0;
                }
                statusStruct.Add("boardTemperatures", boardTemps);
            }

            return new IpValue(statusStruct);
        }

        /// <summary>
        /// Execute a system command of TPC
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="AssingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue ExecuteSystemCommand(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // The first argument is read as an integer and cast straight to the TPC_SystemCommand
            // enum without range checking here.
            IpValue SystemCommand = args[0];

            TransPCSystem tpcSystem = TpcSystemHolder.TheTpcSystem;
            tpcSystem.ExecuteSystemCommand((TPC_SystemCommand)SystemCommand.IntValue);

            // Returns null, so this function yields no value to assign.
            return null;
        }
        public static IpValue CreateArrayWithBounds(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue lowerBound = args[0];
            IpValue upperBound = args[1];
            IpValue dataType = args[2];

            // Both bounds are truncated to int and the range is inclusive, e.g. bounds 3 and 7
            // give length 5, indexed 3 to 7; bounds 2.9 and 4 give 2 to 4.
            int length = (int)upperBound.DoubleValue - (int)lowerBound.DoubleValue + 1;
            // The third argument is the type code returned by Double(), String() or Complex(): 0,
            // 1 or 2.
            if (dataType.DoubleValue == 0.0)
            {
                double[] d = new double[length];
                VirtualArray<double> newVirtualArray = new VirtualArray<double>(d, (long)lowerBound.DoubleValue);
                return new IpValue(newVirtualArray);
            }
            if (dataType.DoubleValue == 1.0)
            {
                string[] s = new string[length];
                // String slots are filled with empty strings so that every element starts as a
                // usable string.
                for (int i = 0; i < s.Length; i++) s[i] = "";
                VirtualArray<string> newVirtualArray = new VirtualArray<string>(s, (long)lowerBound.DoubleValue);
                return new IpValue(newVirtualArray);
            }
            else if (dataType.DoubleValue == 2.0)
            {
                Complex[] c = new Complex[length];
                VirtualArray<Complex> newVirtualArray = new VirtualArray<Complex>(c, (long)lowerBound.DoubleValue);
                return new IpValue(newVirtualArray);
            }

            // Any type code other than 0, 1 or 2 ends here.
            throw new EvalError(FormulaEditor.MismatchOfDataTypes);
        }

        public static IpValue Copy(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Only arrays, lists and dictionaries can be copied; every other type, and arrays that
            // are neither double, string nor multidimensional, throws NotImplementedException.
            IpValue var = args[0];
            if (var.Type == TDataType.dtArray)
            {
                if (var.IsDoubleArray)
                {
                    // The clone is returned directly and converted implicitly to IpValue.
                    return var.DoubleArray.Clone();
                }
                else if (var.IsStringArray)
                {
                    return var.StringArray.Clone();
                }
                else if (var.IsMultidimensionalArray)
                {
                    return new IpValue(ArrayHelper.CopyArray(var.Array));
                }
                else throw new NotImplementedException("This type can not be copied");
            }
            else if (var.Type == TDataType.dtList)
            {
                // The list clone is cast and returned through the implicit conversion to IpValue.
                return (List<object>)CollectionHelper.Clone(var.ListValue);
            }
            else if (var.Type == TDataType.dtDictionary)
            {
                // Keys are reused as they are, while every value is cloned with IpValue.Clone.
                Dictionary<object, IpValue> src = var.Dictionary;
                Dictionary<object, IpValue> newDictionary = new Dictionary<object, IpValue>();
                foreach (var key in src.Keys)
                {
                    IpValue value = src[key];
                    newDictionary.Add(key, value.Clone());
                }
                return new IpValue(newDictionary);
            }
            throw new NotImplementedException("This type can not be copied");
        }

        public static IpValue RemoveListValue(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue valList = args[0];
            TDataType varType = valList.Type;

            // Defaults remove one element at the end: startIndex is the last position and the
            // count is 1.
            int startIndex = (int)valList.Length - 1;
            int stopIndex = 1;

            // A second argument sets the start position, a third sets the value passed as the
            // count to RemoveRange or String.Remove.
            if (args.Length >= 2)
            {
                startIndex = args[1].IntValue;
            }

            if (args.Length >= 3)
            {
                stopIndex = args[2].IntValue;
            }

            if (varType == TDataType.dtList)
            {
                if (stopIndex > 1)
                {
                    // The third argument is used as a count, e.g. start 2 and third argument 3
                    // remove positions 2, 3 and 4. Values of 1 or less remove one element.
                    valList.ListValue.RemoveRange(startIndex, stopIndex);
                }
                else
                {
                    valList.ListValue.RemoveAt(startIndex);
                }
                return new IpValue(valList.ListValue);
            }
            else if (varType == TDataType.dtString)
            {
                if (stopIndex > 1)
                {
                    // The list is changed in place, while the string branch stores the shortened
                    // string back into the argument's StringValue before returning it.
                    valList.StringValue = valList.StringValue.Remove(startIndex, stopIndex);
                }
                else
                {
                    // A single character is removed at startIndex, as in the list branch.
                    valList.StringValue = valList.StringValue.Remove(startIndex, 1);
                }
                return new IpValue(valList.StringValue);
            }

            throw new NotSupportedException("This data type is not supported yet");
        }

        public static IpValue RemoveDictionaryKey(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue dict = args[0];
            IpValue key = args[1];
            // The raw key value is used for lookup; the result is true only when a key was found
            // and removed.
            bool success = dict.Dictionary.Remove(key.Value);
            return new IpValue(success);
        }

        public static string GetVariableNameForList(string varListName, params IpValue[] indexes)
        {
            StringBuilder sb = new StringBuilder();
            // Index strings are joined with no separator, e.g. name "data" with indexes "2" and
            // "5" gives "listName_data_index_25".
            for (int i = 0; i < indexes.Length; i++)
            {
                sb.Append(indexes[i].StringValue);
            }
            return string.Format("listName_{0}_index_{1}", varListName, sb.ToString());
        }

        public static string GetVariableNameForDictionary(string varListName, string index)
        {
            // Produces names such as "dictionaryName_cfg_index_mode" for name "cfg" and index
            // "mode".
            return string.Format("dictionaryName_{0}_index_{1}", varListName, index);
        }

        public static IpValue InsertListValue(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue valList = args[0];

            int index = args[1].IntValue;
            IpValue val = args[2];

            // An element without its own name is given a generated one from the list name and the
            // insert position.
            string varName = val.Name;
            if (string.IsNullOrEmpty(varName))
            {
                varName = GetVariableNameForList(valList.Name, index);
            }

            // The new element is evaluated through the context under that name and keeping its
            // unit, before the list type is checked.
            IpValue newVal = ctx.EvaluateExpressionResultType(args[2], varName, args[2].Unit);

            object newValue = newVal.Value;
            // Traces and complex pairs are stored as the whole IpValue; every other type is stored
            // as its raw Value.
            if (newVal.Type == TDataType.dtTrace)
            {
                newValue = newVal;
            }

            if (newVal.Type == TDataType.dtComplexPair)
            {
                newValue = newVal;
            }

            // Insert shifts later elements up, e.g. inserting at 1 into [a, b] gives [a, new, b].
            // Non-list targets throw after evaluation.
            if (valList.Type == TDataType.dtList)
            {
                List<object> list = valList.ListValue;
                list.Insert(index, newValue);
                return new IpValue(list);
            }

            throw new NotSupportedException("Data type not supported yet");
        }

        public static IpValue InsertIntoString(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue valString = args[0];
            int index = args[1].IntValue;
            object val = args[2].Value;

            // The third argument is converted with ToString, and the new string is stored back
            // into the first argument as well as returned.
            valString.StringValue = valString.StringValue.Insert(index, val.ToString());
            return new IpValue(valString.StringValue);
        }

        /// <summary>
        /// create a multidimensional array
        /// dataType 0 = double
        /// dataType 1 = string
        /// dataType2 = Complex
        /// every other argument after the dataType define the array length of each dimension
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="AssingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue CreateMultidimensionalArray(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            double dataType = args[0].DoubleValue;

            // Every argument after the type code becomes one dimension length, e.g. arguments (0,
            // 2, 3) create a 2 by 3 double array.
            int[] arrayLenPerDimension = new int[args.Length - 1];
            for (int i = 1; i < args.Length; i++)
            {
                arrayLenPerDimension[i - 1] = args[i].IntValue;
            }

            Array newArray;

            // Type codes match CreateArrayWithBounds; others throw NotSupportedException.
            if (dataType == 0.0)
            {
                newArray = Array.CreateInstance(typeof(double), arrayLenPerDimension);
            }
            else if (dataType == 1.0)
            {
                newArray = Array.CreateInstance(typeof(string), arrayLenPerDimension);
            }
            else if (dataType == 2.0)
            {
                newArray = Array.CreateInstance(typeof(Complex), arrayLenPerDimension);
            }
            else
            {
                throw new NotSupportedException("This type for a multidimensional array is not supported");
            }

            return new IpValue(newArray);
        }

        public static IpValue GetArrayDimensions(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue arrayVar = args[0];

            // Double, string and complex virtual arrays are always one-dimensional, so they report
            // rank 1; anything else is read through the Array property's Rank.
            if (arrayVar.IsDoubleArray)
            {
                return 1;
            }

            if (arrayVar.IsStringArray)
            {
                return 1;
            }

            if (arrayVar.IsComplexArray)
            {
                return 1;
            }

            return new IpValue(arrayVar.Array.Rank);
        }

        /// <summary>
        /// returns an array from the lowerbound incremented by one to the upperbound
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="AssingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue CreateArrayWithColon(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue lowerBorder = args[0];
            IpValue upperBorder = args[1];

            List<double> array = new List<double>();
            // The loop adds 1 per step from the lower border and stops once it passes the upper
            // border, e.g. 1.5 to 4 gives 1.5, 2.5, 3.5. A lower border above the upper gives an
            // empty array.
            for (double i = lowerBorder.DoubleValue; i <= upperBorder.DoubleValue; i++)
            {
                array.Add(i);
            }

            // The result uses the VirtualArray constructor without an explicit lower bound.
            return new IpValue(new VirtualArray<double>(array.ToArray()));
        }

        /// <summary>
        /// Double, String and Complex return the type codes 0, 1 and 2 used by the array-creating
        /// functions.
        /// </summary>
        public static IpValue Double(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(0.0);
        }

        public static IpValue String(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(1.0);
        }

        public static IpValue Complex(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(2.0);
        }

        /// <summary>
        /// create a virtual array out of the passed arguments
        /// the datatype of the array is defined by the first argument
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="AssingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue CreateArray(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            //check for complex 
            bool isComplex = false;
            // One complex argument anywhere turns the whole result into a complex array, even if
            // the first argument is a double.
            foreach (bool c in args.Select(item => item.IsComplex))
            {
                if (c)
                {
                    isComplex = true;
                    break;
                }
            }

            IpValue returnValue;
            // Only the first argument decides between double and string; later arguments of
            // another type fail the cast and are reported as mixed data types.
            if (args.Length != 0 && (args[0].Value) is double && !isComplex)
            {
                try
                {
                    double[] data = new double[args.Length];
                    for (int i = 0; i < args.Length; i++)
                        data[i] = (double)args[i].Value;
                    VirtualArray<double> varr = new VirtualArray<double>(data);
                    returnValue = new IpValue(varr);
                }
                catch (InvalidCastException)
                {
                    throw new EvalError(FormulaEditor.MixedDataTypes);
                }
            }
            else if (args.Length != 0 && (args[0].Value) is String)
            {
                try
                {
                    // A string array is built when the first argument's value is a string, e.g.
                    // ("a", 1) fails on the second element and gives MixedDataTypes.
                    string[] data = new string[args.Length];
                    for (int i = 0; i < args.Length; i++)
                        data[i] = (string)args[i].Value;
                    VirtualArray<string> varr = new VirtualArray<string>(data);
                    returnValue = new IpValue(varr);
                }
                catch (InvalidCastException)
                {
                    throw new EvalError(FormulaEditor.MixedDataTypes);
                }
            }
            else if (isComplex)
            {
                try
                {
                    // Each element is built from its Real and Imaginary parts, so plain numbers in
                    // a complex list become complex values through those properties.
                    Complex[] data = new Complex[args.Length];
                    for (int i = 0; i < args.Length; i++)
                        data[i] = new Complex(args[i].Real, args[i].Imaginary);
                    VirtualArray<Complex> varr = new VirtualArray<Complex>(data);
                    returnValue = new IpValue(varr);
                }
                catch (InvalidCastException)
                {
                    throw new EvalError(FormulaEditor.MixedDataTypes);
                }
            }
            else
            {
                // No arguments, or a first argument that is neither double nor string without any
                // complex value, is rejected here.
                throw new EvalError(FormulaEditor.NotSupportedType);
            }
            return returnValue;
        }

        public static IpValue Flip(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Supports string arrays, double arrays, lists, traces and strings; anything else
            // throws ArgumentException.
            IpValue var = args[0];

            if (var.IsStringArray)
            {
                VirtualArray<string> arr = var.StringArray;
                return new IpValue(arr.Reverse());
            }
            else if (var.IsDoubleArray)
            {
                VirtualArray<double> arr = var.DoubleArray;
                return new IpValue(arr.Reverse());
            }
            else if (var.IsList)
            {
                // The list is copied into a new list before reversing, so the caller's list keeps
                // its order.
                List<object> oldList = var.ListValue;
                object[] newArray = new object[oldList.Count];
                oldList.CopyTo(newArray, 0);

                List<object> l = new List<object>(newArray);
                l.Reverse();
                return new IpValue(l);
            }
            else if (var.IsTrace)
            {
                Waveform trace = var.WaveformValue;
                return new IpValue(trace.Reverse());
            }
            else if (var.IsString)
            {
                // Characters are reversed, e.g. "abc" becomes "cba", and the string converts
                // implicitly to IpValue.
                return new string(var.StringValue.Reverse().ToArray());
            }
            throw new ArgumentException(FormulaEditor.InvalidArgument);
        }

        public static IpValue Linspace(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {

            double start = args[0].DoubleValue;
            double stop = args[1].DoubleValue;
            // The step count is truncated to int before Formulas.Linspace builds the array.
            int steps = (int)args[2].DoubleValue;

            return new IpValue(new VirtualArray<double>(Formulas.Linspace(start, stop, steps)));
        }

        public static IpValue CreateList(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args.Length == 0)
            {
                return new IpValue(new List<object>());
            }

            // With arguments, each one is evaluated and added to the new list in argument order.
            IpValue list = new IpValue(new List<object>());
            for (int i = 0; i < args.Length; i++)
            {
                IpValue val = args[i];
                string varName = val.Name;
                if (string.IsNullOrEmpty(varName))
                {
                    // Unnamed elements are named from the assigned variable and the position, e.g.
                    // "listName_x_index_0" for the first element of x.
                    varName = GetVariableNameForList(AssingmentVar, new IpValue(i));
                }

                // Evaluation keeps the element's unit and uses the generated or existing name.
                IpValue newVal = ctx.EvaluateExpressionResultType(val, varName, val.Unit);
                list.Add(newVal);
            }

            return list;
        }

        public static IpValue Merge(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {

            // The first argument's type chooses the branch: array, list or trace; other types give
            // NotSupportedType.
            if (args[0].IsDoubleArray || args[0].IsStringArray)
            {
                TDataType varType = TDataType.dtNone;
                double[] emptyVarArray = new double[0];
                VirtualArray<double> va_Double = new VirtualArray<double>(emptyVarArray);

                string[] emptyStringArray = new string[0];
                VirtualArray<string> va_String = new VirtualArray<string>(emptyStringArray);

                foreach (IpValue v in args)
                {
                    // The first array seen fixes the content type, and every later argument must
                    // have the same ArrayContentType or MixedDataTypes is thrown.
                    if (v.IsDoubleArray && varType == TDataType.dtNone)
                    {
                        varType = TDataType.dtNumber;
                    }

                    if (v.IsStringArray && varType == TDataType.dtNone)
                    {
                        varType = TDataType.dtString;
                    }
                    // For a double first argument, a string array later fails this check, so
                    // numbers and strings are never merged.
                    if (v.ArrayContentType() == varType)
                    {
                        if (varType == TDataType.dtNumber)
                        {
                            va_Double = Signal.Join(va_Double, (VirtualArray<double>)v.Value);
                        }
                        else if (varType == TDataType.dtString)
                        {
                            va_String = Signal.Join(va_String, (VirtualArray<string>)v.Value);
                        }

                    }
                    else
                    {
                        throw new EvalError(FormulaEditor.MixedDataTypes);
                    }
                }
                if (varType == TDataType.dtNumber)
                {
                    // The merged double array takes the Tag of the first argument only.
                    va_Double.Tag = args[0].DoubleArray.Tag;
                    return new IpValue(va_Double);
                }
                return new IpValue(va_String);
            }
            else if (args[0].IsList)
            {
                // Each argument's ListValue is appended in order, e.g. [1, 2] and [3] give [1, 2,
                // 3].
                List<object> newList = new List<object>();
                foreach (IpValue v in args)
                {
                    List<object> l = v.ListValue;
                    newList.AddRange(l);
                }

                return new IpValue(newList);
            }


            else if (args[0].IsTrace)
            {
                foreach (IpValue a in args)
                {
                    Waveform t = a.WaveformValue;
                }

                // Sample arrays are chained with Concatenation one after another, starting from
                // the first trace's samples.
                VirtualArray<double> data = null;
                for (int i = 0; i < args.Length; i++)
                {
                    if (data == null)
                    {
                        data = args[i].WaveformValue.Samples;
                    }
                    else
                    {
                        data = new VirtualArray<double>(new Concatenation<double>(data, args[i].WaveformValue.Samples));
                    }
                }

                // The merged trace keeps the x axis of the first trace.
                return new IpValue(new Waveform(data, args[0].WaveformValue.XAxis));
            }
            else
            {
                throw new EvalError(FormulaEditor.NotSupportedType);
            }
        }

        public static IpValue Length(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // One argument returns its total length; a second argument selects a dimension passed
            // to GetLength.
            if (args.Length == 1)
            {
                return args[0].Length;
            }
            return args[0].GetLength(args[1].IntValue);
        }

        public static IpValue CreateDictionary(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(new Dictionary<object, IpValue>());
        }

        public static IpValue HasKey(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Looks up the raw key value, so the result is a boolean IpValue.
            return new IpValue(args[0].Dictionary.ContainsKey(args[1].Value));
        }

        public static IpValue SliceArray(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // All three values stay 0 when the first argument matches none of the supported types,
            // and the function then ends with NotSupportedType.
            long arrayLength = 0;
            long arrayStartIndex = 0;
            long arrayLastIndex = 0;
            if (args[0].IsDoubleArray)
            {
                arrayLength = args[0].DoubleArray.Length;
                arrayStartIndex = args[0].DoubleArray.LowerBound;
                arrayLastIndex = args[0].DoubleArray.UpperBound;
            }

            if (args[0].IsComplexArray)
            {
                arrayLength = args[0].ComplexArray.Length;
                arrayStartIndex = args[0].ComplexArray.LowerBound;
                arrayLastIndex = args[0].ComplexArray.UpperBound;
            }

            if (args[0].IsStringArray)
            {
                arrayLength = args[0].StringArray.Length;
                arrayStartIndex = args[0].StringArray.LowerBound;
                arrayLastIndex = args[0].StringArray.UpperBound;
            }

            if (args[0].IsList)
            {
                arrayLength = args[0].ListValue.Count;
                arrayStartIndex = 0;
                arrayLastIndex = arrayLength - 1;
            }

            if (args[0].IsString)
            {
                arrayLength = args[0].StringValue.Length;
                arrayStartIndex = 0;
                arrayLastIndex = arrayLength - 1;
            }

            // Slice bounds are truncated to long and use the array's own index range, so for an
            // array with lower bound 2 index 2 is the first element.
            long sliceFromIndexOrg = (long)(args[1].DoubleValue);
            long sliceToIndexOrg = (long)(args[2].DoubleValue);

            // make sliceFromIndexOrg contain the smaller index
            if (sliceFromIndexOrg > sliceToIndexOrg)
            {
                long temp = sliceFromIndexOrg; sliceFromIndexOrg = sliceToIndexOrg; sliceToIndexOrg = temp;
            }

            // clip params to valid ranges
            if (sliceFromIndexOrg < arrayStartIndex) sliceFromIndexOrg = arrayStartIndex;

            // if slice range param2 is outside end limit, or if range is full --> set slice length to parent length
            if (sliceToIndexOrg > arrayLastIndex || (sliceToIndexOrg - sliceFromIndexOrg + 1) >= arrayLength) sliceToIndexOrg = arrayLastIndex;

            // Worked example: lower bound 0, length 10, arguments 7 and 3 are swapped to 3 and 7,
            // giving length 5; arguments 5 and 20 clip the end to 9, giving length 5.
            long sliceLength = sliceToIndexOrg - sliceFromIndexOrg + 1;

            // shift index to to equivalent value with zero as its lower border
            sliceFromIndexOrg -= arrayStartIndex;

            // ArrayHelper.Slice copies into the prepared buffer and reports failure, which becomes
            // ArraySliceStartIndexOrLengthWrong.
            if (args[0].IsDoubleArray)
            {
                double[] d = new double[sliceLength];
                bool success = ArrayHelper.Slice(args[0].DoubleArray.ToArray(), sliceFromIndexOrg, sliceLength, d);
                if (!success) throw new EvalError(FormulaEditor.ArraySliceStartIndexOrLengthWrong);
                VirtualArray<double> newVirtualArray = new VirtualArray<double>(d);
                newVirtualArray.Tag = args[0].DoubleArray.Tag;
                return new IpValue(newVirtualArray);
            }

            if (args[0].IsComplexArray)
            {
                Complex[] d = new Complex[sliceLength];
                bool success = ArrayHelper.Slice(args[0].ComplexArray.ToArray(), sliceFromIndexOrg, sliceLength, d);
                if (!success) throw new EvalError(FormulaEditor.ArraySliceStartIndexOrLengthWrong);
                return new IpValue(new VirtualArray<Complex>(d));
            }

            if (args[0].IsStringArray)
            {
                string[] s = new string[sliceLength];
                bool success = ArrayHelper.Slice(args[0].StringArray.ToArray(), sliceFromIndexOrg, sliceLength, s);
                if (!success) throw new EvalError(FormulaEditor.ArraySliceStartIndexOrLengthWrong);
                return new IpValue(new VirtualArray<string>(s));
            }

            if (args[0].IsList)
            {
                // Lists are sliced through an array copy and rebuilt as a new list, leaving the
                // source list unchanged.
                object[] o = new object[sliceLength];
                List<object> l = args[0].ListValue;

                bool success = ArrayHelper.Slice(l.ToArray(), sliceFromIndexOrg, sliceLength, o);
                if (!success) throw new EvalError(FormulaEditor.ArraySliceStartIndexOrLengthWrong);

                List<object> result = new List<object>();
                for (int i = 0; i < o.Length; i++)
                {
                    result.Add(o[i]);
                }

                return new IpValue(result);
            }

            if (args[0].IsString)
            {
                string str = args[0].StringValue;
                // Strings use Substring with the zero-based start and length computed above.
                return new IpValue(str.Substring((int)sliceFromIndexOrg, (int)sliceLength));
            }
            throw new EvalError(FormulaEditor.NotSupportedType);
        }

        private static Input GetInputFromChannelInfo(ChannelInfo info)
        {
            ChannelInfo ioArg = info;

            // A missing system, a device index out of range, a null board or an input number out
            // of range each raise a different ArgumentException.
            TransPCSystem tpcSystem = TpcSystemHolder.TheTpcSystem;
            if (tpcSystem == null)
            {
                throw new ArgumentException(FormulaEditor.NoChannelsFound);
            }

            if (ioArg.Device < 0 || ioArg.Device >= tpcSystem.Devices.Count)
            {
                throw new ArgumentException(FormulaEditor.DeviceNotFound);
            }

            var device = tpcSystem.Devices[ioArg.Device];
            var board = device.Boards[ioArg.Board];
            if (board == null)
            {
                throw new ArgumentException(FormulaEditor.BoardNotFound);
            }
            // Input numbers are one-based, so input 1 maps to Inputs[0].
            if (ioArg.Input - 1 < 0 || ioArg.Input - 1 >= board.Inputs.Count)
            {
                throw new ArgumentException(FormulaEditor.InputNotFound);
            }

            return board.Inputs[ioArg.Input - 1];
        }

        public static int NrOfBlocks(ChannelInfo info)
        {
            // A null channel gives -1 instead of an exception; otherwise the count of recorded
            // blocks on the resolved input is returned.
            if (info == null)
            {
                return -1;
            }
            Input input = GetInputFromChannelInfo(info);
            return input.RecordedBlocks.Count;
        }

        public static int NrOfBlocks(ChannelInfoFile info)
        {
            if (info == null)
            {
                return -1;
            }
            // For file channels the stored block count is cast to int.
            return (int)info.NrOfBlocks;
        }
    }

}
