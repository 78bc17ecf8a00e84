namespace Solrilor.FormulaInterface
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;
    using System.Text;
    using Solrilor.SignalProcessing.SignalMath;
    using Solrilor.SignalProcessing.VirtualArray;
    using Solrilor.SignalProcessing.VirtualArray.Functions;
    using Solrilor.SignalProcessing.Waveform;
    using Solrilor.Utils;
    using Solrilor.Utils.Collections;
    using Solrilor.Interfaces.Application;

    /// <summary>
    /// Value type for the FeelIp scripting language. Values of type IpValue are typically associated
    /// with an <see cref="IpVariable"/> which wraps the inner value and is able to attach metadata such 
    /// as the name or constantness. Internally, IpValue and IpVariable are used interchangeably.
    /// </summary>
    public class IpValue : MarshalByRefObject, System.Collections.IEnumerable
    {
        /// <summary>
        /// Values copied in from traces by CopyMetaData; Clone and CopyFrom pass this container's
        /// contents on with the value.
        /// </summary>
        private readonly MetaDataContainer _metaData = new MetaDataContainer();
        /// <summary>
        /// Kept in step with _value by EvaluateDataType whenever Value is assigned. The typed
        /// setters (DoubleValue, StringValue, ListValue and the rest) write _value directly and
        /// leave this unchanged, so the caller must assign a value of the matching kind.
        /// </summary>
        private TDataType _type;
        private object _value;
        private string _unit;
        private string _name;
        /// <summary>
        /// Handed on by Clone and CopyFrom; otherwise only stored here.
        /// </summary>
        private IScope<IpValue> _scope;
        private bool _isConstant;
        private bool _isAuxilaryVariable;
        private string _assignmentVariable;
        /// <summary>
        /// A non-null reference makes a trace enumerate through ReferenceEnumerable, opening each
        /// element by name and position, instead of walking the in-memory samples.
        /// </summary>
        private IReferenceObject _reference;
        private string _createVariableName;
        /// <summary>
        /// Used by ReferenceEnum to open referenced elements. It must be set before a referenced
        /// trace is enumerated, or Current fails.
        /// </summary>
        private IIpContext _context;

        /// <summary>
        /// Gets or sets a value indicating whether the variable is shown.
        /// </summary>
        public bool ShowVariable { get; set; } = true;

        #region "Explicit Cast"

        /// <summary>
        /// Implicit converts double value into interpreter value
        /// </summary>
        /// <param name="number">The number.</param>
        public static implicit operator IpValue(double number)
        {
            return new IpValue(number);
        }

        /// <summary>
        /// Implicit converts char value into interpreter value
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static implicit operator IpValue(char value)
        {
            return new IpValue(value);
        }

        /// <summary>
        /// Implicit converts bool value into interpreter value
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static implicit operator IpValue(bool value)
        {
            return new IpValue(value);
        }

        /// <summary>
        /// Implicitly converts int to IpValue
        /// </summary>
        /// <param name="number">The number.</param>
        public static implicit operator IpValue(int number)
        {
            return new IpValue(number);
        }

        /// <summary>
        /// Implicitly converts long to IpValue
        /// </summary>
        /// <param name="number">The number.</param>
        public static implicit operator IpValue(long number)
        {
            return new IpValue(number);
        }

        /// <summary>
        /// Implicitly converts DateTime to IpValue
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static implicit operator IpValue(DateTime date)
        {
            return new IpValue(date);
        }

        /// <summary>
        /// Implicitly converts TimeSpan to IpValue
        /// </summary>
        /// <param name="timeSpan"></param>
        /// <returns></returns>
        public static implicit operator IpValue(TimeSpan timeSpan)
        {
            return new IpValue(timeSpan);
        }

        /// <summary>
        /// Implicit converts complex into IpValue
        /// </summary>
        /// <param name="complex">The complex.</param>
        public static implicit operator IpValue(Complex complex)
        {
            return new IpValue(complex);
        }

        /// <summary>
        /// Implicit converts string into IpValue
        /// </summary>
        /// <param name="text">The text.</param>
        public static implicit operator IpValue(string text)
        {
            return new IpValue(text);
        }
        
        /// <summary>
        /// Implicitly converts a double array to IpValue
        /// </summary>
        /// <param name="numbers">The numbers.</param>
        public static implicit operator IpValue(double[] numbers)
        {
            return new IpValue(numbers);
        }

        /// <summary>
        /// Implicitly converts Complex array to IpValue
        /// </summary>
        /// <param name="array"></param>
        public static implicit operator IpValue(Complex[] array)
        {
            return new IpValue(array);
        }

        /// <summary>
        /// Implicitly converts an string array to IpValue
        /// </summary>
        /// <param name="text">The array.</param>
        public static implicit operator IpValue(string[] text)
        {
            return new IpValue(text);
        }

        /// <summary>
        /// Implicitly converts a virtual array to IpValue
        /// </summary>
        /// <param name="array">The array.</param>
        public static implicit operator IpValue(VirtualArray<double> array)
        {
            return new IpValue(array);
        }

        /// <summary>
        /// Implicitly converts Complex virtual array to IpValue
        /// </summary>
        /// <param name="array"></param>
        public static implicit operator IpValue(VirtualArray<Complex> array)
        {
            // Uses the explicit constructor to give dtArray directly. The result matches the
            // VirtualArray<Complex> constructor, which also stores the array under dtArray.
            return new IpValue(TDataType.dtArray, array);
        }

        /// <summary>
        /// Implicitly converts a string virtual array to IpValue
        /// </summary>
        /// <param name="array"></param>
        public static implicit operator IpValue(VirtualArray<string> array)
        {
            return new IpValue(array);
        }

        /// <summary>
        /// Converts a list to IpValue
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static implicit operator IpValue(List<object> list)
        {
            return new IpValue(list);
        }

        /// <summary>
        /// Converts a dictionary to IpValue.
        /// </summary>
        /// <param name="dictionary"></param>
        public static implicit operator IpValue(Dictionary<object, IpValue> dictionary)
        {
            return new IpValue(dictionary);
        }

        /// <summary>
        /// Implicit converts a Trace into IpValue
        /// </summary>
        /// <param name="wfm">The WFM.</param>
        public static implicit operator IpValue(Waveform wfm)
        {
            // The cast to object sends the trace through EvaluateDataType, which sets dtTrace and
            // copies the trace metadata. No unit is set here, unlike the (Waveform, string)
            // constructor.
            return new IpValue(wfm);
        }

        public static implicit operator IpValue(WaveformFFT wfm)
        {
            return new IpValue(wfm);
        }

        /// <summary>
        /// Implicit converts an IpValue into double
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static implicit operator double(IpValue value)
        {
            return value.DoubleValue;
        }

        /// <summary>
        /// Implicit converts an IpValue into long
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static implicit operator long(IpValue value)
        {
            // Truncates toward zero: 2.9 gives 2 and -2.9 gives -2. It throws InvalidCastException
            // unless the boxed value is a double.
            return (long)value.DoubleValue;
        }

        /// <summary>
        /// Implicit converts an IpValue into int
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static implicit operator int(IpValue value)
        {
            // Same truncation as the long conversion. A double outside the int range does not
            // throw in an unchecked context; the result is unspecified.
            return (int)value.DoubleValue;
        }

        /// <summary>
        /// Implicit converts an IpValue into string
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static implicit operator string(IpValue value)
        {
            return value.StringValue;
        }

        /// <summary>
        /// Implicitly converts an IpValue into a double array
        /// </summary>
        /// <param name="value">The value.</param>
        public static implicit operator double[](IpValue value)
        {
            // Returns a materialised copy, so later writes to the result do not reach the IpValue.
            return value.DoubleArray.ToArray();
        }

        /// <summary>
        /// Implicitly converts an IpValue into a Complex array
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static implicit operator Complex[](IpValue value)
        {
            return value.ComplexArray.ToArray();
        }

        /// <summary>
        /// Implicitly converts an IpValue into a string array
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static implicit operator string[](IpValue value)
        {
            // The null-conditional only covers a null array. A value that is not a
            // VirtualArray<string> still throws on the cast.
            return value.StringArray?.ToArray();
        }

        /// <summary>
        /// Implicitly converts an IpValue into a list of objects
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static implicit operator List<object>(IpValue value)
        {
            return value.ListValue;
        }

        /// <summary>
        /// Implicitly converts an IpValue into Trace
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static implicit operator Waveform(IpValue value)
        {
            return value.WaveformValue;
        }

        #endregion "Explicit Cast"

        #region "Operator overloads"

        #region "Binary Operators"

        /// <summary>
        /// Performs the addition.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static IpValue operator +(IpValue val1, IpValue val2)
        {
            // number number
            if (val1.IsNumber && val2.IsNumber)
            {
                return new IpValue(val1.DoubleValue + val2.DoubleValue);
            }

            // trace number
            if (val1.IsTrace && val2.IsNumber)
            {
                // A trace combined with a number keeps dtTrace. Passing string.Empty as the unit
                // is a no-op, because the Unit setter ignores only null and writes "" into the
                // waveform's YUnit.
                var myTrace = (val1.WaveformValue + val2.DoubleValue);

                return new IpValue(myTrace, string.Empty);
            }

            // number trace
            if (val1.IsNumber && val2.IsTrace)
            {
                return new IpValue(val1.DoubleValue + val2.WaveformValue, string.Empty);
            }

            // trace trace
            if (val1.IsTrace && val2.IsTrace)
            {
                var trace1 = val1.WaveformValue;
                var trace2 = val2.WaveformValue;
                var result = trace1 + trace2;

                return new IpValue(result, string.Empty);
            }

            // string string
            if (val1.IsString && val2.IsString)
            {
                return new IpValue(val1.StringValue + val2.StringValue);
            }

            // string number
            if (val1.IsString && val2.IsNumber)
            {
                // Uses the default ToString of the double, so the text depends on the current
                // culture: "a" + 1.5 gives "a1,5" under a comma-decimal culture.
                return new IpValue(val1.StringValue + val2.DoubleValue);
            }

            // number string
            if (val1.IsNumber && val2.IsString)
            {
                return new IpValue(val1.DoubleValue + val2.StringValue);
            }

            // string array
            if (val1.IsString && val2.IsStringArray)
            {
                // A string on the left is prefixed to every element, so "x" + [1,2] gives
                // ["x1","x2"]. The flag tells ConcatenateArrayAndValue which side the string goes
                // on.
                return new IpValue(ConcatenateArrayAndValue(val2.StringArray, val1.StringValue, false));
            }

            // array string
            if (val1.IsStringArray && val2.IsString)
            {
                return new IpValue(ConcatenateArrayAndValue(val1.StringArray, val2.StringValue, true));
            }

            // string array
            if (val1.IsString && val2.IsDoubleArray)
            {
                return new IpValue(ConcatenateArrayAndValue(val2.DoubleArray, val1.StringValue, false));
            }

            // array string
            if (val1.IsDoubleArray && val2.IsString)
            {
                return new IpValue(ConcatenateArrayAndValue(val1.DoubleArray, val2.StringValue, true));
            }

            // string list
            if (val1.IsString && val2.IsList)
            {
                return new IpValue(ConcatenateListAndValue(val2.ListValue, val1.StringValue, false));
            }

            // list string
            if (val1.IsList && val2.IsString)
            {
                return new IpValue(ConcatenateListAndValue(val1.ListValue, val2.StringValue, true));
            }

            // string char
            if (val1.IsString && val2.IsChar)
            {
                return new IpValue($"{val1.StringValue}{val2.CharValue}");
            }

            // char string
            if (val1.IsChar && val2.IsString)
            {
                return new IpValue($"{val1.CharValue}{val2.StringValue}");
            }

            // Multidimensional arrays are checked before the one-dimensional VirtualArray cases. A
            // plain Array with rank 1 does not satisfy IsMultidimensionalArray and falls through.
            if (val1.IsMultidimensionalArray && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Addition(val1.Array, val2.Array));
            }

            if (val1.IsMultidimensionalArray && !val2.IsMultidimensionalArray)
            {
                // Any non-multidimensional right operand is passed as its raw Value. ArrayHelper
                // decides which scalar types it accepts.
                return new IpValue(ArrayHelper.Addition(val1.Array, val2.Value));
            }

            if (!val1.IsMultidimensionalArray && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Addition(val1.Value, val2.Array));
            }

            // complex array complex array
            if (val1.IsComplexArray && val2.IsComplexArray)
            {
                // Element-wise addition requires equal lengths. The loop indexes from 0, so a
                // VirtualArray with a non-zero LowerBound is read from index 0 as well.
                if (val1.ComplexArray.Length != val2.ComplexArray.Length)
                    throw new ArgumentException("Complex arrays must have same length");

                var op = new Complex[val1.ComplexArray.Length];
                for (int i = 0; i < val1.ComplexArray.Length; i++)
                {
                    var c1 = val1.ComplexArray[i];
                    var c2 = val2.ComplexArray[i];
                    op[i] = c1 + c2;
                }
                var result = new VirtualArray<Complex>(op);
                // The result takes the tag of the left array. In the number + array branch below
                // it takes the tag of the array operand.
                result.Tag = val1.ComplexArray.Tag;
                return new IpValue(result);
            }
            // number complex array
            if (val1.IsNumber && val2.IsComplexArray)
            {
                var op = new Complex[val2.ComplexArray.Length];
                for (int i = 0; i < val2.ComplexArray.Length; i++)
                {
                    var c2 = val2.ComplexArray[i];
                    op[i] = val1.DoubleValue + c2;
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val2.ComplexArray.Tag;
                return new IpValue(result);
            }
            // complex array number 
            if (val1.IsComplexArray && val2.IsNumber)
            {
                var op = new Complex[val1.ComplexArray.Length];
                for (int i = 0; i < val1.ComplexArray.Length; i++)
                {
                    var c1 = val1.ComplexArray[i];
                    op[i] = val2.DoubleValue + c1;
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val1.ComplexArray.Tag;
                return new IpValue(result);
            }
            // complex array complex
            if (val1.IsComplexArray && val2.IsComplex)
            {
                var result = VirtualArray<Complex>.Unary(val1.ComplexArray,
                    complexNumber => complexNumber + val2.ComplexNumber);
                result.Tag = val1.ComplexArray.Tag;
                // Returns the VirtualArray itself; the implicit conversion wraps it in a new
                // IpValue.
                return result;
            }

            // complex complex array
            if (val1.IsComplex && val2.IsComplexArray)
            {
                var result = VirtualArray<Complex>.Unary(val2.ComplexArray,
                    complexNumber => val1.ComplexNumber + complexNumber);
                result.Tag = val2.ComplexArray.Tag;
                return result;
            }
            // double array complex
            if (val1.IsDoubleArray && val2.IsComplex)
            {

                // Widens the double samples to Complex inside the block delegate. The loop writes
                // data.Length entries per block and does not use count.
                var result = VirtualArray<Complex>.Unary(val1.DoubleArray,
                    (data, count, dataIn) =>
                    {
                        for (int i = 0; i < data.Length; i++)
                            data[i] = dataIn[i] + val2.ComplexNumber;
                    }
                );
                result.Tag = val1.DoubleArray.Tag;
                return result;
            }

            // complex  double array
            if (val1.IsComplex && val2.IsDoubleArray)
            {
                var result = VirtualArray<Complex>.Unary(val2.DoubleArray,
                    (data, count, dataIn) =>
                    {
                        for (int i = 0; i < data.Length; i++)
                            data[i] = val1.ComplexNumber + dataIn[i];
                    }
                );
                result.Tag = val2.DoubleArray.Tag;
                return result;
            }

            // array array
            if (val1.IsDoubleArray && val2.IsDoubleArray)
            {
                // Array + array is element-wise through Signal.Add. Any length rule for mismatched
                // arrays is left to that method.
                return new IpValue(Signal.Add(val1.DoubleArray, val2.DoubleArray));
            }
            // array number
            if (val1.IsDoubleArray && val2.IsNumber)
            {
                return new IpValue(Signal.Add(val1.DoubleArray, val2.DoubleValue));
            }
            // number array
            if (val1.IsNumber && val2.IsDoubleArray)
            {
                return new IpValue(Signal.Add(val1.DoubleValue, val2.DoubleArray));
            }

            //number complex
            if (val1.IsNumber && val2.IsComplex)
            {
                // Number + complex stays complex, so 2 + (1+3j) gives (3+3j).
                return new IpValue(val1.DoubleValue + val2.Real, val2.Imaginary);
            }

            //complex number
            if (val1.IsComplex && val2.IsNumber)
            {
                return new IpValue(val1.Real + val2.DoubleValue, val1.Imaginary);
            }

            //complex complex
            if (val1.IsComplex && val2.IsComplex)
            {
                return new IpValue(val1.Real + val2.Real, val1.Imaginary + val2.Imaginary);
            }

            //date date
            if (val1.IsDate && val2.IsDate)
            {
                // Adds the tick count of the second date to the first, so the second date is
                // treated as a duration measured from DateTime.MinValue. The sum can overflow and
                // throw ArgumentOutOfRangeException.
                return new IpValue(val1.DateValue.AddTicks(val2.DateValue.Ticks));
            }

            //date number
            if (val1.IsDate && val2.IsNumber)
            {
                // A number paired with a date means seconds, so date + 90 moves the date 1 minute
                // 30 seconds forward. TimeSpan.FromSeconds rounds to the nearest millisecond.
                return new IpValue(val1.DateValue.Add(TimeSpan.FromSeconds(val2.DoubleValue)));
            }

            //number date
            if (val1.IsNumber && val2.IsDate)
            {
                return new IpValue(val2.DateValue.Add(TimeSpan.FromSeconds(val1.DoubleValue)));
            }

            //date timespan
            if (val1.IsDate && val2.IsTimeSpan)
            {
                return new IpValue(val1.DateValue + val2.TimeSpanValue);
            }
            //timespan date
            if (val1.IsTimeSpan && val2.IsDate)
            {
                return new IpValue(val2.DateValue + val1.TimeSpanValue);
            }

            // Any pair not matched above, including a null operand's type or a none value, ends
            // here.
            throw new ArgumentException("These types are not supported.");
        }

        /// <summary>
        /// Performs the unary minus.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <returns></returns>
        public static IpValue operator -(IpValue val1)
        {
            if (val1.IsNumber)
            {
                return new IpValue(-val1.DoubleValue);
            }

            if (val1.IsComplex)
            {
                return new IpValue(-val1.Real, -val1.Imaginary);
            }

            if (val1.IsTrace)
            {
                // The cast to object routes the negated trace through EvaluateDataType, so it
                // keeps dtTrace and its metadata.
                return new IpValue(-val1.WaveformValue);
            }

            if (val1.IsDoubleArray)
            {
                return new IpValue(Signal.Negate(val1.DoubleArray));
            }

            if (val1.IsComplexArray)
            {
                return new IpValue(VirtualArray<Complex>.Unary(val1.ComplexArray, complexNumber => -complexNumber));
            }

            // Reached only after the one-dimensional checks, so a rank-1 Array is not negated and
            // throws.
            if (val1.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Negate(val1.Array));
            }

            throw new ArgumentException("These types are not supported.");
        }

        /// <summary>
        ///     Performs the subtraction.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static IpValue operator -(IpValue val1, IpValue val2)
        {
            // number number
            if (val1.IsNumber && val2.IsNumber)
            {
                return new IpValue(val1.DoubleValue - val2.DoubleValue);
            }

            // trace number
            if (val1.IsTrace && val2.IsNumber)
            {
                // Note that the number − trace branch below subtracts each sample from the number,
                // not the reverse.
                return new IpValue(val1.WaveformValue - val2.DoubleValue, string.Empty);
            }

            // number trace
            if (val1.IsNumber && val2.IsTrace)
            {
                return new IpValue(val1.DoubleValue - val2.WaveformValue, string.Empty);
            }

            // trace trace
            if (val1.IsTrace && val2.IsTrace)
            {
                var trace1 = val1.WaveformValue;
                var trace2 = val2.WaveformValue;
                var result = trace1 - trace2;

                return new IpValue(result, string.Empty);
            }

            if (val1.IsMultidimensionalArray && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Subtraction(val1.Array, val2.Array));
            }

            if (val1.IsMultidimensionalArray && !val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Subtraction(val1.Array, val2.Value));
            }

            if (!val1.IsMultidimensionalArray && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Subtraction(val1.Value, val2.Array));
            }

            // complex array complex array
            if (val1.IsComplexArray && val2.IsComplexArray)
            {
                if (val1.ComplexArray.Length != val2.ComplexArray.Length)
                    throw new ArgumentException("Complex arrays must have same length");

                var op = new Complex[val1.ComplexArray.Length];
                for (int i = 0; i < val1.ComplexArray.Length; i++)
                {
                    var c1 = val1.ComplexArray[i];
                    var c2 = val2.ComplexArray[i];
                    op[i] = c1 - c2;
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val1.ComplexArray.Tag;
                return new IpValue(result);
            }
            // number complex array
            if (val1.IsNumber && val2.IsComplexArray)
            {
                var op = new Complex[val2.ComplexArray.Length];
                for (int i = 0; i < val2.ComplexArray.Length; i++)
                {
                    var c2 = val2.ComplexArray[i];
                    // Number − complex array gives n − c for each element, so 1 − (2+1j) is
                    // (−1−1j).
                    op[i] = val1.DoubleValue - c2;
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val2.ComplexArray.Tag;
                return new IpValue(result);
            }
            // complex array number 
            if (val1.IsComplexArray && val2.IsNumber)
            {
                var op = new Complex[val1.ComplexArray.Length];
                for (int i = 0; i < val1.ComplexArray.Length; i++)
                {
                    var c1 = val1.ComplexArray[i];
                    op[i] = c1 - val2.DoubleValue;
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val1.ComplexArray.Tag;
                return new IpValue(result);
            }
            // complex array complex
            if (val1.IsComplexArray && val2.IsComplex)
            {
                var result = VirtualArray<Complex>.Unary(val1.ComplexArray,
                    complexNumber => complexNumber - val2.ComplexNumber);
                result.Tag = val1.ComplexArray.Tag;
                return result;
            }

            // complex complex array
            if (val1.IsComplex && val2.IsComplexArray)
            {
                var result = VirtualArray<Complex>.Unary(val2.ComplexArray,
                    complexNumber => val1.ComplexNumber - complexNumber);
                result.Tag = val2.ComplexArray.Tag;
                return result;
            }
            // double array complex
            if (val1.IsDoubleArray && val2.IsComplex)
            {

                var result = VirtualArray<Complex>.Unary(val1.DoubleArray,
                    (data, count, dataIn) =>
                    {
                        for (int i = 0; i < data.Length; i++)
                            data[i] = dataIn[i] - val2.ComplexNumber;
                    }
                );
                result.Tag = val1.DoubleArray.Tag;
                return result;
            }
            // complex double array
            if (val1.IsComplex && val2.IsDoubleArray)
            {
                var result = VirtualArray<Complex>.Unary(val2.DoubleArray,
                    (data, count, dataIn) =>
                    {
                        for (int i = 0; i < data.Length; i++)
                            data[i] = val1.ComplexNumber - dataIn[i];
                    }

                );
                result.Tag = val2.DoubleArray.Tag;
                return result;
            }

            // array array
            if (val1.IsDoubleArray && val2.IsDoubleArray)
            {
                return new IpValue(Signal.Subtract(val1.DoubleArray, val2.DoubleArray));
            }
            // array number
            if (val1.IsDoubleArray && val2.IsNumber)
            {
                return new IpValue(Signal.Subtract(val1.DoubleArray, val2.DoubleValue));
            }
            // number array
            if (val1.IsNumber && val2.IsDoubleArray)
            {
                return new IpValue(Signal.Subtract(val1.DoubleValue, val2.DoubleArray));
            }

            //number complex
            if (val1.IsNumber && val2.IsComplex)
            {
                // (a) − (b + cj) keeps the minus on the imaginary part: 5 − (1+2j) gives (4 − 2j).
                return new IpValue(val1.DoubleValue - val2.Real, -val2.Imaginary);
            }

            //complex number
            if (val1.IsComplex && val2.IsNumber)
            {
                return new IpValue(val1.Real - val2.DoubleValue, val1.Imaginary);
            }

            //complex complex
            if (val1.IsComplex && val2.IsComplex)
            {
                return new IpValue(val1.Real - val2.Real, val1.Imaginary - val2.Imaginary);
            }

            //date date
            if (val1.IsDate && val2.IsDate)
            {
                // Date − date gives a TimeSpan value with type dtTimeSpan, not a number of
                // seconds.
                return new IpValue(val1.DateValue - val2.DateValue);
            }

            //date number
            if (val1.IsDate && val2.IsNumber)
            {
                // Subtracts seconds, mirroring date + number. There is no number − date or
                // timespan − date branch, so those pairs throw.
                return new IpValue(val1.DateValue - TimeSpan.FromSeconds(val2.DoubleValue));
            }

            //date timespan
            if (val1.IsDate && val2.IsTimeSpan)
            {
                return new IpValue(val1.DateValue - val2.TimeSpanValue);
            }

            throw new ArgumentException("These types are not supported.");
        }

        /// <summary>
        ///     Performs the multiplication.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static IpValue operator *(IpValue val1, IpValue val2)
        {
            // number number
            if (val1.IsNumber && val2.IsNumber)
            {
                return new IpValue(val1.DoubleValue * val2.DoubleValue);
            }

            // trace number
            if (val1.IsTrace && val2.IsNumber)
            {
                return new IpValue(val1.WaveformValue * val2.DoubleValue, string.Empty);
            }

            // number trace
            if (val1.IsNumber && val2.IsTrace)
            {
                return new IpValue(val1.DoubleValue * val2.WaveformValue, string.Empty);
            }

            // trace trace
            if (val1.IsTrace && val2.IsTrace)
            {
                var trace1 = val1.WaveformValue;
                var trace2 = val2.WaveformValue;
                var result = trace1 * trace2;

                return new IpValue(result, string.Empty);
            }

            if (val1.IsMultidimensionalArray && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Multiplication(val1.Array, val2.Array));
            }

            if (val1.IsMultidimensionalArray && !val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Multiplication(val1.Array, val2.Value));
            }

            if (!val1.IsMultidimensionalArray && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Multiplication(val1.Value, val2.Array));
            }

            // complex array complex array
            if (val1.IsComplexArray && val2.IsComplexArray)
            {
                if (val1.ComplexArray.Length != val2.ComplexArray.Length)
                    throw new ArgumentException("Complex arrays must have same length");

                var op = new Complex[val1.ComplexArray.Length];
                for (int i = 0; i < val1.ComplexArray.Length; i++)
                {
                    var c1 = val1.ComplexArray[i];
                    var c2 = val2.ComplexArray[i];
                    op[i] = c1 * c2;
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val1.ComplexArray.Tag;
                return new IpValue(result);
            }
            // number complex array
            if (val1.IsNumber && val2.IsComplexArray)
            {
                var op = new Complex[val2.ComplexArray.Length];
                for (int i = 0; i < val2.ComplexArray.Length; i++)
                {
                    var c2 = val2.ComplexArray[i];
                    op[i] = val1.DoubleValue * c2;
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val2.ComplexArray.Tag;
                return new IpValue(result);
            }
            // complex array number 
            if (val1.IsComplexArray && val2.IsNumber)
            {
                var op = new Complex[val1.ComplexArray.Length];
                for (int i = 0; i < val1.ComplexArray.Length; i++)
                {
                    var c1 = val1.ComplexArray[i];
                    op[i] = val2.DoubleValue * c1;
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val1.ComplexArray.Tag;
                return new IpValue(result);
            }
            // complex array complex
            if (val1.IsComplexArray && val2.IsComplex)
            {
                var result = VirtualArray<Complex>.Unary(val1.ComplexArray,
                    complexNumber => complexNumber * val2.ComplexNumber);
                result.Tag = val1.ComplexArray.Tag;
                return result;
            }

            // complex complex array
            if (val1.IsComplex && val2.IsComplexArray)
            {
                var result = VirtualArray<Complex>.Unary(val2.ComplexArray,
                    complexNumber => val1.ComplexNumber * complexNumber);
                result.Tag = val2.ComplexArray.Tag;
                return result;
            }
            // double array complex
            if (val1.IsDoubleArray && val2.IsComplex)
            {

                var result = VirtualArray<Complex>.Unary(val1.DoubleArray,
                    (data, count, dataIn) =>
                    {
                        for (int i = 0; i < data.Length; i++)
                            data[i] = dataIn[i] * val2.ComplexNumber;
                    }
                );
                result.Tag = val1.DoubleArray.Tag;
                return result;
            }
            // complex double array
            if (val1.IsComplex && val2.IsDoubleArray)
            {
                var result = VirtualArray<Complex>.Unary(val2.DoubleArray,
                    (data, count, dataIn) =>
                    {
                        for (int i = 0; i < data.Length; i++)
                            data[i] = val1.ComplexNumber * dataIn[i];
                    });
                result.Tag = val2.DoubleArray.Tag;
                return result;
            }

            // array array
            if (val1.IsDoubleArray && val2.IsDoubleArray)
            {
                return new IpValue(Signal.Multiply(val1.DoubleArray, val2.DoubleArray));
            }
            // array number
            if (val1.IsDoubleArray && val2.IsNumber)
            {
                return new IpValue(Signal.Multiply(val1.DoubleArray, val2.DoubleValue));
            }
            // number array
            if (val1.IsNumber && val2.IsDoubleArray)
            {
                return new IpValue(Signal.Multiply(val1.DoubleValue, val2.DoubleArray));
            }

            //number complex
            if (val1.IsNumber && val2.IsComplex)
            {
                return new IpValue(val1.DoubleValue * val2.Real, val1.DoubleValue * val2.Imaginary);
            }

            //complex number
            if (val1.IsComplex && val2.IsNumber)
            {
                return new IpValue(val1.Real * val2.DoubleValue, val1.Imaginary * val2.DoubleValue);
            }

            //complex complex
            if (val1.IsComplex && val2.IsComplex)
            {
                // Applies (a+bj)(c+dj) = (ac − bd) + (ad + bc)j, so (1+2j)(3+4j) gives −5 + 10j.
                return new IpValue(val1.Real * val2.Real - 1 * val1.Imaginary * val2.Imaginary,
                           val1.Real * val2.Imaginary + val1.Imaginary * val2.Real);
            }

            throw new ArgumentException("These types are not supported.");
        }

        /// <summary>
        ///     Performs the division.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static IpValue operator /(IpValue val1, IpValue val2)
        {
            // number number
            if (val1.IsNumber && val2.IsNumber)
            {
                // Follows IEEE rules. Division by zero gives Infinity or NaN instead of throwing.
                return new IpValue(val1.DoubleValue / val2.DoubleValue);
            }

            // trace number
            if (val1.IsTrace && val2.IsNumber)
            {
                return new IpValue(val1.WaveformValue / val2.DoubleValue, string.Empty);
            }

            // number trace
            if (val1.IsNumber && val2.IsTrace)
            {
                return new IpValue(val1.DoubleValue / val2.WaveformValue, string.Empty);
            }

            // trace trace
            if (val1.IsTrace && val2.IsTrace)
            {
                var trace1 = val1.WaveformValue;
                var trace2 = val2.WaveformValue;
                var result = trace1 / trace2;

                return new IpValue(result, string.Empty);
            }

            if (val1.IsMultidimensionalArray && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Division(val1.Array, val2.Array));
            }

            if (val1.IsMultidimensionalArray && !val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Division(val1.Array, val2.Value));
            }

            if (!val1.IsMultidimensionalArray && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Division(val1.Value, val2.Array));
            }

            // complex array complex array
            if (val1.IsComplexArray && val2.IsComplexArray)
            {
                if (val1.ComplexArray.Length != val2.ComplexArray.Length)
                    throw new ArgumentException("Complex arrays must have same length");

                var op = new Complex[val1.ComplexArray.Length];
                for (int i = 0; i < val1.ComplexArray.Length; i++)
                {
                    var c1 = val1.ComplexArray[i];
                    var c2 = val2.ComplexArray[i];
                    op[i] = c1 / c2;
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val1.ComplexArray.Tag;
                return new IpValue(result);
            }
            // number complex array
            if (val1.IsNumber && val2.IsComplexArray)
            {
                var op = new Complex[val2.ComplexArray.Length];
                for (int i = 0; i < val2.ComplexArray.Length; i++)
                {
                    var c2 = val2.ComplexArray[i];
                    op[i] = val1.DoubleValue / c2;
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val2.ComplexArray.Tag;
                return new IpValue(result);
            }
            // complex array number 
            if (val1.IsComplexArray && val2.IsNumber)
            {
                var op = new Complex[val1.ComplexArray.Length];
                for (int i = 0; i < val1.ComplexArray.Length; i++)
                {
                    var c1 = val1.ComplexArray[i];
                    op[i] = c1 / val2.DoubleValue;
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val1.ComplexArray.Tag;
                return new IpValue(result);
            }
            // complex array complex
            if (val1.IsComplexArray && val2.IsComplex)
            {
                var result = VirtualArray<Complex>.Unary(val1.ComplexArray,
                    complexNumber => complexNumber / val2.ComplexNumber);
                result.Tag = val1.ComplexArray.Tag;
                return result;
            }

            // complex complex array
            if (val1.IsComplex && val2.IsComplexArray)
            {
                var result = VirtualArray<Complex>.Unary(val2.ComplexArray,
                    complexNumber => val1.ComplexNumber / complexNumber);
                result.Tag = val2.ComplexArray.Tag;
                return result;
            }
            // double array complex
            if (val1.IsDoubleArray && val2.IsComplex)
            {

                var result = VirtualArray<Complex>.Unary(val1.DoubleArray,
                    (data, count, dataIn) =>
                    {
                        for (int i = 0; i < data.Length; i++)
                            data[i] = dataIn[i] / val2.ComplexNumber;
                    }
                );
                result.Tag = val1.DoubleArray.Tag;
                return result;
            }
            // complex double array
            if (val1.IsComplex && val2.IsDoubleArray)
            {
                var result = VirtualArray<Complex>.Unary(val2.DoubleArray,
                    (data, count, dataIn) =>
                    {
                        for (int i = 0; i < data.Length; i++)
                            data[i] = val1.ComplexNumber / dataIn[i];
                    }
                );
                result.Tag = val2.DoubleArray.Tag;
                return result;
            }

            // array array
            if (val1.IsDoubleArray && val2.IsDoubleArray)
            {
                return new IpValue(Signal.Divide(val1.DoubleArray, val2.DoubleArray));
            }
            // array number
            if (val1.IsDoubleArray && val2.IsNumber)
            {
                return new IpValue(Signal.Divide(val1.DoubleArray, val2.DoubleValue));
            }
            // number array
            if (val1.IsNumber && val2.IsDoubleArray)
            {
                return new IpValue(Signal.Divide(val1.DoubleValue, val2.DoubleArray));
            }

            //number complex
            if (val1.IsNumber && val2.IsComplex)
            {
                // Computes a/(c+dj) as a·(c − dj)/(c² + d²), so 2/(1+1j) gives (2 − 2j)/2 = 1 −
                // 1j. A zero divisor gives NaN parts.
                var result = new IpValue(val1.DoubleValue * val2.Real, val1.DoubleValue * val2.Imaginary * -1);
                var den = val2.Real * val2.Real + val2.Imaginary * val2.Imaginary;
                return new IpValue(result.Real / den, result.Imaginary / den);
            }

            //complex number
            if (val1.IsComplex && val2.IsNumber)
            {
                return new IpValue(val1.Real / val2.DoubleValue, val1.Imaginary / val2.DoubleValue);
            }

            //complex complex
            if (val1.IsComplex && val2.IsComplex)
            {
                // Multiplies by the conjugate: (a+bj)/(c+dj) = ((ac+bd) + (bc − ad)j)/(c²+d²). For
                // (1+2j)/(3+4j) this gives (11 + 2j)/25.
                var result = new IpValue(val1.Real * val2.Real + val1.Imaginary * val2.Imaginary,
                           val1.Real * -1 * val2.Imaginary + val1.Imaginary * val2.Real);
                var den = val2.Real * val2.Real + val2.Imaginary * val2.Imaginary;
                return new IpValue(result.Real / den, result.Imaginary / den);
            }

            throw new ArgumentException("These types are not supported.");
        }

        /// <summary>
        ///     Performs the modulo.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static IpValue operator %(IpValue val1, IpValue val2)
        {
            // number number
            if (val1.IsNumber && val2.IsNumber)
            {
                // The C# remainder keeps the sign of the dividend: −7 % 3 gives −1, and x % 0
                // gives NaN.
                return new IpValue(val1.DoubleValue % val2.DoubleValue);
            }

            // trace number
            if (val1.IsTrace && val2.IsNumber)
            {
                return new IpValue(val1.WaveformValue % val2.DoubleValue, string.Empty);
            }

            // number trace
            if (val1.IsNumber && val2.IsTrace)
            {
                return new IpValue(val1.DoubleValue % val2.WaveformValue, string.Empty);
            }

            // trace trace
            if (val1.IsTrace && val2.IsTrace)
            {
                var trace1 = val1.WaveformValue;
                var trace2 = val2.WaveformValue;
                var result = trace1 % trace2;

                return new IpValue(result, string.Empty);
            }

            if (val1.IsMultidimensionalArray && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Modulo(val1.Array, val2.Array));
            }

            // Unlike the other operators, only a number is accepted beside a multidimensional
            // array here. Other scalar pairs fall through and throw.
            if (val1.IsMultidimensionalArray && val2.IsNumber)
            {
                return new IpValue(ArrayHelper.Modulo(val1.Array, val2.DoubleValue));
            }

            if (val1.IsNumber && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Modulo(val1.DoubleValue, val2.Array));
            }

            // array array
            if (val1.IsDoubleArray && val2.IsDoubleArray)
            {
                return new IpValue(Signal.Modulo(val1.DoubleArray, val2.DoubleArray));
            }
            // array number
            if (val1.IsDoubleArray && val2.IsNumber)
            {
                return new IpValue(Signal.Modulo(val1.DoubleArray, val2.DoubleValue));
            }
            // number array
            if (val1.IsNumber && val2.IsDoubleArray)
            {
                return new IpValue(Signal.Modulo(val1.DoubleValue, val2.DoubleArray));
            }

            throw new ArgumentException("These types are not supported.");
        }

        /// <summary>
        /// Performs the power.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static IpValue operator ^(IpValue val1, IpValue val2)
        {
            // number number
            if (val1.IsNumber && val2.IsNumber)
            {
                // The language uses ^ for power here, not exclusive or: 2 ^ 3 gives 8. Math.Pow
                // returns NaN for a negative base with a fractional exponent.
                return new IpValue(Math.Pow(val1.DoubleValue, val2.DoubleValue));
            }

            // trace number
            if (val1.IsTrace && val2.IsNumber)
            {
                // The exponent is copied into a local before the lambda captures it.
                var exp = val2.DoubleValue;
                return new IpValue(Waveform.ApplyFunction(val1,
                    x => Math.Pow(x, exp)), string.Empty);
            }

            // number trace
            if (val1.IsNumber && val2.IsTrace)
            {
                var param = val1.DoubleValue;
                var wfm = val2.WaveformValue;

                return new IpValue(Waveform.ApplyFunction(wfm,
                    x => Math.Pow(param, x)), string.Empty);
            }

            // trace trace
            if (val1.IsTrace && val2.IsTrace)
            {
                var trace1 = val1.WaveformValue;
                var trace2 = val2.WaveformValue;

                return new IpValue(Waveform.ApplyFunction(trace1, trace2,
                    ((x, y) => Math.Pow(x, y))), string.Empty);
            }

            if (val1.IsMultidimensionalArray && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Power(val1.Array, val2.Array));
            }

            if (val1.IsMultidimensionalArray && !val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Power(val1.Array, val2.Value));
            }

            if (!val1.IsMultidimensionalArray && val2.IsMultidimensionalArray)
            {
                return new IpValue(ArrayHelper.Power(val1.Value, val2.Array));
            }

            // complex array complex array
            if (val1.IsComplexArray && val2.IsComplexArray)
            {
                if (val1.ComplexArray.Length != val2.ComplexArray.Length)
                    throw new ArgumentException("Complex arrays must have same length");

                var op = new Complex[val1.ComplexArray.Length];
                for (int i = 0; i < val1.ComplexArray.Length; i++)
                {
                    var c1 = val1.ComplexArray[i];
                    var c2 = val2.ComplexArray[i];
                    op[i] = Complex.Pow(c1, c2);
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val1.ComplexArray.Tag;
                return new IpValue(result);
            }
            // number complex array
            if (val1.IsNumber && val2.IsComplexArray)
            {
                var op = new Complex[val2.ComplexArray.Length];
                for (int i = 0; i < val2.ComplexArray.Length; i++)
                {
                    var c2 = val2.ComplexArray[i];
                    op[i] = Complex.Pow(val1.DoubleValue, c2);
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val2.ComplexArray.Tag;
                return new IpValue(result);
            }
            // complex array number 
            if (val1.IsComplexArray && val2.IsNumber)
            {
                var op = new Complex[val1.ComplexArray.Length];
                for (int i = 0; i < val1.ComplexArray.Length; i++)
                {
                    var c1 = val1.ComplexArray[i];
                    op[i] = Complex.Pow(c1, val2.DoubleValue);
                }
                var result = new VirtualArray<Complex>(op);
                result.Tag = val1.ComplexArray.Tag;
                return new IpValue(result);
            }
            // complex array complex
            if (val1.IsComplexArray && val2.IsComplex)
            {
                var result = VirtualArray<Complex>.Unary(val1.ComplexArray,
                    complexNumber => Complex.Pow(complexNumber, val2.ComplexNumber));
                result.Tag = val1.ComplexArray.Tag;
                return result;
            }

            // complex complex array
            if (val1.IsComplex && val2.IsComplexArray)
            {
                var result = VirtualArray<Complex>.Unary(val2.ComplexArray,
                    complexNumber => Complex.Pow(val1.ComplexNumber, complexNumber));
                result.Tag = val2.ComplexArray.Tag;
                return result;
            }
            // double array complex
            if (val1.IsDoubleArray && val2.IsComplex)
            {

                var result = VirtualArray<Complex>.Unary(val1.DoubleArray,
                    (data, count, dataIn) =>
                    {
                        for (int i = 0; i < data.Length; i++)
                            data[i] = Complex.Pow(dataIn[i], val2.ComplexNumber);
                    }
                );
                result.Tag = val1.DoubleArray.Tag;
                return result;
            }
            // complex double array
            if (val1.IsComplex && val2.IsDoubleArray)
            {
                var result = VirtualArray<Complex>.Unary(val2.DoubleArray,
                    (data, count, dataIn) =>
                    {
                        for (int i = 0; i < data.Length; i++)
                            data[i] = Complex.Pow(val1.ComplexNumber, dataIn[i]);
                    }
                );
                result.Tag = val2.DoubleArray.Tag;
                return result;
            }

            // array array
            if (val1.IsDoubleArray && val2.IsDoubleArray)
            {
                // Only the double-array power checks the lengths here. The other double-array
                // operators leave that to Signal.
                if (val1.DoubleArray.Length != val2.DoubleArray.Length)
                    throw new ArgumentException("Arrays have not the same length");

                return new IpValue(Signal.Power(val1.DoubleArray, val2.DoubleArray));
            }
            // array number
            if (val1.IsDoubleArray && val2.IsNumber)
            {
                return new IpValue(Signal.Power(val1.DoubleArray, val2.DoubleValue));
            }
            // number array
            if (val1.IsNumber && val2.IsDoubleArray)
            {
                return new IpValue(Signal.Power(val1.DoubleValue, val2.DoubleArray));
            }

            throw new ArgumentException("These types are not supported.");
        }

        #endregion "Binary Operators"

        #region "Comparison Operators"

        /// <summary>
        /// Performs the equals.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static bool operator ==(IpValue val1, IpValue val2)
        {
            if (ReferenceEquals(val1, null) && !ReferenceEquals(val2, null))
            {
                return false;
            }

            if (!ReferenceEquals(val1, null) && ReferenceEquals(val2, null))
            {
                return false;
            }

            if (ReferenceEquals(val1, null) && ReferenceEquals(val2, null))
            {
                return true;
            }

            // Compares the boxed payloads with object.Equals. Numbers, strings and dates compare
            // by value, while lists, arrays and traces compare by reference. A null Value on the
            // left throws NullReferenceException.
            return val1.Value.Equals(val2.Value);
        }

        /// <summary>
        /// Performs the not equals.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static bool operator !=(IpValue val1, IpValue val2)
        {
            if (ReferenceEquals(val1, null) && !ReferenceEquals(val2, null))
            {
                return true;
            }

            if (!ReferenceEquals(val1, null) && ReferenceEquals(val2, null))
            {
                return true;
            }

            if (ReferenceEquals(val1, null) && ReferenceEquals(val2, null))
            {
                return false;
            }

            // Kept as the exact negation of ==, with the same null handling.
            return !val1.Value.Equals(val2.Value);
        }

        /// <summary>
        /// Performs the greather than.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static bool operator >(IpValue val1, IpValue val2)
        {
            // Ordering is defined only for numbers. Dates, strings and all other types throw. NaN
            // compares false in every direction.
            if (val1.IsNumber && val2.IsNumber)
            {
                return val1.DoubleValue > val2.DoubleValue;
            }
            throw new ArgumentException("These types are not supported.");
        }

        /// <summary>
        /// Performs the greather than or equals.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static bool operator >=(IpValue val1, IpValue val2)
        {
            if (val1.IsNumber && val2.IsNumber)
            {
                return val1.DoubleValue >= val2.DoubleValue;
            }
            throw new ArgumentException("These types are not supported.");
        }

        /// <summary>
        /// Performs the smaller than.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static bool operator <(IpValue val1, IpValue val2)
        {
            if (val1.IsNumber && val2.IsNumber)
            {
                return val1.DoubleValue < val2.DoubleValue;
            }
            throw new ArgumentException("These types are not supported.");
        }

        /// <summary>
        /// Performs the smaller than or equals.
        /// </summary>
        /// <param name="val1">The val1.</param>
        /// <param name="val2">The val2.</param>
        /// <returns></returns>
        public static bool operator <=(IpValue val1, IpValue val2)
        {
            if (val1.IsNumber && val2.IsNumber)
            {
                return val1.DoubleValue <= val2.DoubleValue;
            }
            throw new ArgumentException("These types are not supported.");
        }

        #endregion "Comparison Operators"

        #endregion

        #region Public Methods

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            // Compares the payload with obj itself. Passing another IpValue compares a payload
            // with a wrapper, so it is normally false even when == between the two is true. This
            // method and == are therefore not interchangeable.
            return Value.Equals(obj);
        }

        /// <summary>
        /// Hashcode of IpValue
        /// </summary>
        public override int GetHashCode()
        {
            // Takes the hash from the payload, so changing Value changes the hash. Do not mutate a
            // value while it is used as a dictionary key.
            return Value.GetHashCode();
        }

        #endregion Public Methods

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        public IpValue(TDataType type, object value)
        {
            // The type is taken exactly as given and is not checked against the value. The two can
            // disagree, as the multi-dimensional Array constructor shows, which stores its array
            // under dtArray.
            Type = type;
            _value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(object value)
        {
            // Wrapping another IpValue copies only its type and payload. Name, unit, metadata and
            // flags are not copied; use Clone for a full copy.
            if (value is IpValue)
            {
                var otherIpValue = (IpValue)value;
                Type = otherIpValue.Type;
                _value = otherIpValue.Value;
            }
            else
            {
                // The type is inferred from the runtime type. Metadata is copied for traces, and
                // anything unrecognised becomes dtVariant.
                EvaluateDataType(value);
                _value = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        public IpValue(Dictionary<object, IpValue> dictionary) : this(TDataType.dtDictionary, dictionary)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="enumerable">The enumerable.</param>
        public IpValue(System.Collections.IEnumerable enumerable) : this(TDataType.dtEnumerable, enumerable)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public IpValue(bool value) : this(TDataType.dtNumber, (value ? 1.0 : 0.0))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(double value) : this(TDataType.dtNumber, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="unit">The unit.</param>
        public IpValue(double value, string unit) : this(TDataType.dtNumber, value)
        {
            // The Unit setter ignores null, so passing null keeps _unit as it was, which is null
            // on a new instance.
            Unit = unit;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="real">The real.</param>
        /// <param name="complex">The complex.</param>
        public IpValue(double real, double complex)
        {
            // Assigning through Value re-runs EvaluateDataType. That also sets dtComplexPair, so
            // the line above is redundant but harmless.
            Type = TDataType.dtComplexPair;
            Value = new Complex(real, complex);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="complex">The complex.</param>
        public IpValue(Complex complex) : this(TDataType.dtComplexPair, complex)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(string value) : this(TDataType.dtString, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(char value) : this(TDataType.dtChar, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(string[] value) : this(TDataType.dtArray, new VirtualArray<string>(value))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="reference">The reference.</param>
        public IpValue(Waveform value, IReferenceObject reference) : this(TDataType.dtTrace, value)
        {
            // Copies the waveform's metadata into this value's container. A non-null reference
            // switches enumeration to ReferenceEnumerable.
            CopyMetaData(value);
            this._reference = reference;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="unit">The unit.</param>
        public IpValue(Waveform value, string unit) : this(TDataType.dtTrace, value)
        {
            CopyMetaData(value);
            // Ordered after the base constructor, because the Unit setter writes into
            // WaveformValue.YUnit only once Type is dtTrace.
            Unit = unit;
        }

        public IpValue(WaveformFFT value) : this(TDataType.dtTraceSpec, value)
        {
            CopyMetaData(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(double[] value) : this(TDataType.dtArray, new VirtualArray<double>(value))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(Complex[] value) : this(TDataType.dtArray, new VirtualArray<Complex>(value))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(VirtualArray<double> value) : this(TDataType.dtArray, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(VirtualArray<Complex> value) : this(TDataType.dtArray, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(VirtualArray<string> value) : this(TDataType.dtArray, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="array">The array.</param>
        public IpValue(Array array) : this(TDataType.dtArray, array)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(List<object> value) : this(TDataType.dtList, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IpValue"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public IpValue(DateTime value) : this(TDataType.dtDate, value)
        {
        }

        public IpValue(TimeSpan value) : this(TDataType.dtTimeSpan, value)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Access array element of IpValue
        /// </summary>
        /// <value>
        /// The element selected by i
        /// </value>
        /// <param name="i">index of array element</param>
        private dynamic this[long i]
        {
            // All branches read at the raw index i, so the bounds come from the underlying store.
            // Lists truncate i to int, which leaves values above int.MaxValue out of range.
            get
            {
                if (IsTrace)
                {
                    return WaveformValue.Samples[i];
                }
                else if (IsTraceFFT)
                {
                    return WaveformFFTValue.Amplitude[i];
                }
                else if (IsDoubleArray)
                {
                    return DoubleArray[i];
                }
                else if (IsComplexArray)
                {
                    return ComplexArray[i];
                }
                else if (IsStringArray)
                {
                    return StringArray[i];
                }
                else if (IsList)
                {
                    return ListValue[(int)i];
                }
                else
                {
                    throw new ArgumentException("IpValue is not a trace or an array element. Can not use Indexer");
                }
            }
            set
            {
                if (IsTrace)
                {
                    // The dynamic value is converted at run time to the element type, so assigning
                    // a string into a double array throws a RuntimeBinderException.
                    WaveformValue.Samples[i] = value;
                }
                else if (IsTraceFFT)
                {
                    WaveformFFTValue.Amplitude[i] = value;
                }
                else if (IsDoubleArray)
                {
                    DoubleArray[i] = value;
                }
                else if (IsComplexArray)
                {
                    ComplexArray[i] = value;
                }
                else if (IsStringArray)
                {
                    StringArray[i] = value;
                }
                else if (IsList)
                {
                    ListValue[(int)i] = value;
                }
                else
                {
                    throw new ArgumentException("IpValue is not a trace or an array element. Can not use Indexer");
                }
            }
        }

        /// <summary>
        /// Gets or sets the element at the specified indexes.
        /// </summary>
        /// <value>
        /// The element at the specified indexes.
        /// </value>
        /// <param name="indexes">The indexes.</param>
        public dynamic this[params IpValue[] indexes]
        {
            // Dictionary and trace accept exactly one index. Arrays with more than one index go
            // through Array.GetValue, which needs a real multidimensional Array. A VirtualArray
            // payload would throw on that cast.
            get
            {
                if (IsDictionary)
                {
                    if (indexes.Length > 1)
                        throw new ArgumentException("Multiple indexes are not allowed with a dictionary");
                    return Dictionary[indexes[0].Value];
                }
                if (IsTrace)
                {
                    if (indexes.Length > 1)
                        throw new ArgumentException("Multiple indexes are not allowed with a trace");
                    // A trace is indexed by a double, passed to the waveform's own indexer.
                    return WaveformValue[indexes[0].DoubleValue];
                }
                if (IsArray)
                {
                    if (indexes.Length > 1)
                    {
                        var intIndexes = ConvertToIntIndexes(indexes);
                        return Array.GetValue(intIndexes);
                    }
                    return this[indexes[0].LongValue];
                }
                if (IsList)
                {
                    return this[indexes[0].LongValue];
                }
                if (IsString)
                {
                    // A string index returns a char, dynamic-typed.
                    return StringValue[indexes[0].IntValue];
                }
                throw new NotSupportedException("This data type does not support array indexing");
            }
            set
            {
                // Traces are read-only through this indexer, although the private long indexer can
                // still write samples.
                if (IsTrace)
                {
                    throw new NotSupportedException("Trace can not be manipulated");
                }
                if (IsDictionary)
                {
                    if (indexes.Length > 1)
                        throw new ArgumentException("Multiple indexes are not allowed with a dictionary");
                    Dictionary[indexes[0].Value] = value;
                    return;
                }
                if (IsString)
                {
                    string newString0 = StringValue;
                    int num0 = indexes[0].IntValue;
                    // Replaces one character in place; at index == Length nothing is removed and
                    // the text is appended. For "abc" with index 3 and value "d" the result is
                    // "abcd". A value longer than one character inserts all of it, and an index
                    // past the end throws.
                    newString0 = newString0.Remove(num0, num0 < newString0.Length ? 1 : 0);
                    newString0 = newString0.Insert(num0, value.ToString());
                    StringValue = newString0;
                    return;
                }
                // Reached for arrays and lists. More than one index needs a real multidimensional
                // Array payload.
                if (indexes.Length > 1)
                {
                    var intIndexes = ConvertToIntIndexes(indexes);
                    Array.SetValue(value, intIndexes);
                    return;
                }
                this[indexes[0].LongValue] = value;
            }
        }

        /// <summary>
        /// Convert double array to int array
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private int[] ConvertToIntIndexes(IpValue[] args)
        {
            var intIndexes = new int[args.Length];
            for (var i = 0; i < intIndexes.Length; i++)
                intIndexes[i] = args[i].IntValue;
            return intIndexes;
        }

        /// <summary>
        /// Metadata object of IpValue
        /// </summary>
        public dynamic MetaData => _metaData;

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public TDataType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Name of variable which is used to assigned IpValue
        /// </summary>
        public string AssignmentVariable
        {
            get { return _assignmentVariable; }
            set { _assignmentVariable = value; }
        }

        /// <summary>
        /// Only true if variable was auto created from Interpreter
        /// </summary>
        public bool IsAuxilaryVariable
        {
            get { return _isAuxilaryVariable; }
            set { _isAuxilaryVariable = value; }
        }

        public bool IsReference => _reference != null;

        public IReferenceObject Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is constant.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is constant; otherwise, <c>false</c>.
        /// </value>
        public bool IsConstant
        {
            get { return _isConstant; }
            set { _isConstant = value; }
        }
        /// <summary>
        ///     Gets or sets the value.
        /// </summary>
        /// <value>
        ///     The value.
        /// </value>
        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // Re-deriving the type on every assignment keeps Type consistent with the payload.
                // The typed setters below bypass this.
                EvaluateDataType(_value);
            }
        }

        /// <summary>
        /// Gets or sets the double value.
        /// </summary>
        /// <value>
        /// The double value.
        /// </value>
        public double DoubleValue
        {
            // Unboxes strictly. A boxed int, long, float or bool also maps to dtNumber in
            // EvaluateDataType, but it still throws InvalidCastException here.
            get { return (double)_value; }
            set { _value = value; }
        }

        /// <summary>
        /// Gets an int value.
        /// </summary>
        /// <value>
        /// The int value
        /// </value>
        public int IntValue => Convert.ToInt32(_value);

        /// <summary>
        /// Gets an long value.
        /// </summary>
        /// <value>
        /// The long value
        /// </value>
        public long LongValue => Convert.ToInt64(_value);

        /// <summary>
        /// Gets a bool value from a double value. 
        /// </summary>
        public bool BoolValue => DoubleValue == 1.0;

        /// <summary>
        ///     Gets or sets the complex number.
        /// </summary>
        /// <value>
        ///     The double value.
        /// </value>
        public Complex ComplexNumber
        {
            get { return (Complex)Value; }
            // Goes through Value, so the type follows the new payload.
            set { Value = value; }
        }

        /// <summary>
        ///     Real value of complex number
        /// </summary>
        public double Real
        {
            get
            {
                // A plain number is treated as having a zero imaginary part, so Real and Imaginary
                // also work for dtNumber.
                if (IsNumber)
                {
                    return DoubleValue;
                }
                return ((Complex)Value).Real;
            }
            set
            {
                // The setter only works on a complex payload. On a number it throws
                // InvalidCastException, even though the getter accepts one.
                var complex = (Complex)Value;
                Value = new Complex(value, complex.Imaginary);
            }
        }

        /// <summary>
        ///     Imaginary part of complex number
        /// </summary>
        public double Imaginary
        {
            get
            {
                if (IsNumber)
                {
                    return 0.0;
                }
                return ((Complex)Value).Imaginary;
            }
            set
            {
                var complex = (Complex)Value;
                Value = new Complex(complex.Real, value);
            }
        }

        /// <summary>
        ///     Gets or sets the string value.
        /// </summary>
        /// <value>
        ///     The string value.
        /// </value>
        public string StringValue
        {
            // Works for every payload through ToString, so a number gives culture-formatted text
            // and a list gives its type name. A null payload throws.
            get { return _value.ToString(); }
            // Writes the raw field without updating Type. Assign only while the value is already a
            // string.
            set { _value = value; }
        }

        /// <summary>
        ///     Gets or sets the date value.
        /// </summary>
        /// <value>
        ///     The date value.
        /// </value>
        public DateTime DateValue
        {
            get { return (DateTime)_value; }
            set { _value = value; }
        }

        public TimeSpan TimeSpanValue
        {
            get { return (TimeSpan)_value; }
            set { _value = value; }
        }

        /// <summary>
        /// Character of IpValue
        /// </summary>
        public char CharValue
        {
            get { return (char)_value; }
            set { _value = value; }
        }

        /// <summary>
        ///     Gets or sets the list value.
        /// </summary>
        /// <value>
        ///     The list value.
        /// </value>
        public List<object> ListValue
        {
            get { return (List<object>)_value; }
            set { _value = value; }
        }

        /// <summary>
        ///     Gets or sets the dictionary.
        /// </summary>
        /// <value>
        ///     The dictionary.
        /// </value>
        public Dictionary<object, IpValue> Dictionary
        {
            get { return (Dictionary<object, IpValue>)_value; }
            set { _value = value; }
        }

        /// <summary>
        ///     Gets or sets the enumerable.
        /// </summary>
        /// <value>
        ///     The enumerable.
        /// </value>
        public System.Collections.IEnumerable Enumerable
        {
            get
            {
                if (IsList)
                {
                    return ListValue;
                }
                else if (IsDictionary)
                {
                    // A dictionary enumerates its keys, not its values or key/value pairs.
                    return Dictionary.Keys;
                }
                else if (IsDoubleArray)
                {
                    return DoubleArray;
                }
                else if (IsStringArray)
                {
                    return StringArray;
                }
                else if (IsString)
                {
                    return StringValue;
                }
                else if (IsTrace)
                {
                    // A referenced trace yields elements opened lazily through the context, not
                    // its in-memory samples.
                    if (IsReference)
                    {
                        return new ReferenceEnumerable(this);
                    }
                    else
                        return WaveformValue.Samples;
                }
                else
                    return (IEnumerable)_value;
            }
            set { _value = value; }
        }

        public IEnumerable<object> EnumerableObject
        {
            get
            {
                if (IsList)
                {
                    return ListValue;
                }
                else if (IsDictionary)
                {
                    return Dictionary.Keys;
                }
                else if (IsDoubleArray)
                {
                    // Boxes every element as it is enumerated.
                    return DoubleArray.OfType<object>();
                }
                else if (IsStringArray)
                {
                    return StringArray;
                }
                else if (IsString)
                {
                    return StringValue.OfType<object>();
                }
                else if (IsTrace)
                {
                    if (IsReference)
                    {
                        return new ReferenceEnumerable(this).OfType<object>();
                    }
                    else
                        return WaveformValue.Samples.OfType<object>();
                }
                else
                    return ((IEnumerable)_value).OfType<object>();
            }
        }

        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>
        /// The unit.
        /// </value>
        public string Unit
        {
            get
            {
                // For a trace the unit lives in the waveform's YUnit, not in _unit, so both reads
                // and writes go there.
                if (Type == TDataType.dtTrace)
                    return WaveformValue.YUnit;
                else
                    return _unit;
            }
            set
            {
                // A null unit is ignored, so a unit cannot be cleared by setting null. Assign ""
                // instead.
                if (value != null)
                {
                    if (Type == TDataType.dtTrace)
                    {
                        WaveformValue.YUnit = value;
                    }
                    else
                        _unit = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the trace value.
        /// </summary>
        /// <value>
        /// The wfm value.
        /// </value>
        public Waveform WaveformValue
        {
            get { return (Waveform)_value; }
            set { _value = value; }
        }

        public WaveformFFT WaveformFFTValue
        {
            get { return (WaveformFFT)_value; }
            set { _value = value; }
        }

        /// <summary>
        /// <see cref="VirtualArray{T}"/> of type double from <see cref="IpValue"/> 
        /// </summary>
        public VirtualArray<double> DoubleArray => (VirtualArray<double>)_value;

        public VirtualArray<Complex> ComplexArray => (VirtualArray<Complex>)_value;

        public VirtualArray<string> StringArray => (VirtualArray<string>)_value;

        public Array Array => (Array)_value;

        /// <summary>
        /// <see cref="IpValue"/> is number.
        /// </summary>
        public bool IsNumber => Type == TDataType.dtNumber;

        /// <summary>
        /// False for every non-number, including complex values with NaN parts.
        /// </summary>
        public bool IsNaN => IsNumber && double.IsNaN(DoubleValue);

        public bool IsComplex => Type == TDataType.dtComplexPair;

        /// <summary>
        /// Gets a value indicating whether this instance is waveform file.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is waveform file; otherwise, <c>false</c>.
        /// </value>
        public bool IsTraceFile => Type == TDataType.dtTraceFile;

        /// <summary>
        ///     <see cref="IpValue" /> is <see cref="Waveform" />.
        /// </summary>
        public bool IsTrace => Type == TDataType.dtTrace;

        /// <summary>
        /// Gets a value indicating whether this instance is spectrum trace.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is spectrum trace; otherwise, <c>false</c>.
        /// </value>
        public bool IsTraceFFT => Type == TDataType.dtTraceSpec;

        /// <summary>
        /// Gets a value indicating whether this instance is spectrum trace file.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is spectrum trace file; otherwise, <c>false</c>.
        /// </value>
        public bool IsTraceFFTFile => Type == TDataType.dtTraceSpecFile;

        /// <summary>
        ///     <see cref="IpValue" /> is Array.
        /// </summary>
        public bool IsArray => Type == TDataType.dtArray;

        /// <summary>
        ///     <see cref="IpValue" /> is multidimensional Array.
        /// </summary>
        public bool IsMultidimensionalArray => _value is Array && Array.Rank > 1;

        /// <summary>
        ///     <see cref="IpValue" /> is List.
        /// </summary>
        public bool IsList => Type == TDataType.dtList;

        /// <summary>
        /// Gets a value indicating whether this instance is dictionary.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is dictionary; otherwise, <c>false</c>.
        /// </value>
        public bool IsDictionary => Type == TDataType.dtDictionary;

        /// <summary>
        /// Gets a value indicating whether this instance is enumerable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enumerable; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnumerable => Type == TDataType.dtEnumerable || IsList || IsArray || IsString || IsDictionary;

        public bool IsDoubleArray => _value is VirtualArray<double>;

        public bool IsComplexArray => _value is VirtualArray<Complex>;

        /// <summary>
        /// Checks only the element type, not the rank. A one-dimensional double[] payload also
        /// makes this true.
        /// </summary>
        public bool IsMultidimensionalDoubleArray => _value is Array && Array?.GetType().GetElementType() == typeof(double);

        public bool IsStringArray => _value is VirtualArray<string>;

        public bool IsMultidimensionalStringArray => _value is Array && Array?.GetType().GetElementType() == typeof(string);

        public bool IsMultidimensionalComplexArray => _value is Array && Array?.GetType().GetElementType() == typeof(Complex);

        /// <summary>
        /// Tests the payload, not Type, so it holds even if Type and payload disagree.
        /// </summary>
        public bool IsDate => _value is DateTime;

        public bool IsTimeSpan => _value is TimeSpan;

        public long Length
        {
            get
            {
                if (IsDoubleArray)
                {
                    return this.DoubleArray.Length;
                }
                else if (IsComplexArray)
                {
                    return this.ComplexArray.Length;
                }
                else if (IsStringArray)
                {
                    return this.StringArray.Length;
                }
                else if (IsList)
                {
                    return this.ListValue.Count;
                }
                else if (IsDictionary)
                {
                    return this.Dictionary.Count;
                }
                else if (IsString)
                {
                    return this.StringValue.Length;
                }
                else if (IsTrace)
                {
                    return WaveformValue.Length;
                }
                else if (IsTraceFFT)
                {
                    // A spectrum with no amplitude array reports 0 instead of throwing.
                    return WaveformFFTValue.Amplitude?.Length ?? 0;
                }
                else if (IsEnumerable)
                {
                    // Counts by a full enumeration, which is O(n) and may be expensive for lazy
                    // sources.
                    return EnumerableObject.Count();
                }
                throw new NotSupportedException("Length not supported for this type");
            }
        }

        /// <summary>
        /// Checks if the list is a list of doubles.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is double list; otherwise, <c>false</c>.
        /// </value>
        public bool IsDoubleList
        {
            get
            {
                if (IsList)
                {
                    // An empty list counts as a double list, and so does a string list. Boxed ints
                    // or floats make it false.
                    for (int i = 0; i < ListValue.Count; i++)
                        if (!(ListValue[i] is double))
                            return false;

                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Checks if the list is a list of strings.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is string list; otherwise, <c>false</c>.
        /// </value>
        public bool IsStringList
        {
            get
            {
                if (IsList)
                {
                    for (int i = 0; i < ListValue.Count; i++)
                        if (!(ListValue[i] is string))
                            return false;

                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is string.
        /// </summary>
        public bool IsString
        {
            get
            {
                if (Type != TDataType.dtString)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is character.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is character; otherwise, <c>false</c>.
        /// </value>
        public bool IsChar
        {
            get
            {
                if (Type != TDataType.dtChar)
                    return false;
                return true;
            }
        }

        /// <summary>
        ///     <see cref="IpValue" /> is none.
        /// </summary>
        public bool IsNone
        {
            get
            {
                if (Type != TDataType.dtNone)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// <see cref="IpValue"/> is array or is list.
        /// </summary>
        public bool IsCollectionType => (Type == TDataType.dtArray || Type == TDataType.dtList);

        /// <summary>
        /// If variable is created from an array or is a global variable, then all data will be stored in here.
        /// </summary>
        public string CreateVariableName
        {
            get { return _createVariableName; }
            set { _createVariableName = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the variable uses the global scope.
        /// </summary>
        public bool VariableUseGlobalScope { get; set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Clones IpValue
        /// </summary>
        /// <returns>Clone of IpValue</returns>
        public IpValue Clone()
        {
            // The clone shares the payload by reference, so lists, arrays and traces are not
            // deep-copied, and a change to one is seen through the other. Unit is applied after
            // construction, so the trace YUnit rule still holds.
            var clone = new IpValue(Type, Value)
            {
                Unit = Unit,
                Name = Name
            };
            // These two lines repeat what the constructor already did. Keep Type after Value,
            // because setting Value re-infers the type and would otherwise overwrite an explicit
            // one.
            clone.Value = Value;
            clone.Type = Type;
            clone.IsConstant = IsConstant;
            clone.IsAuxilaryVariable = IsAuxilaryVariable;
            clone.AssignmentVariable = AssignmentVariable;
            clone.Reference = Reference;
            clone.CreateVariableName = CreateVariableName;
            clone.VariableUseGlobalScope = VariableUseGlobalScope;
            // The metadata container is copied, not shared. _metaData is readonly, so the copy is
            // made into the clone's own container.
            clone.CopyMetaData(MetaData);
            clone.SetContext(_context);
            clone.SetScope(_scope);
            return clone;
        }

        /// <summary>
        /// Copy data from source IpValue
        /// </summary>
        /// <param name="source">IpValue with data</param>
        public void CopyFrom(IpValue source)
        {
            Name = source.Name;
            Value = source.Value;
            // Set after Value so that an explicitly stored type wins over the inferred one.
            Type = source.Type;
            // Unit is set after Value and Type, so it goes where the copied value keeps it: the
            // waveform's YUnit for a trace, _unit otherwise, never into the old waveform.
            Unit = source.Unit;
            IsConstant = source.IsConstant;
            IsAuxilaryVariable = source.IsAuxilaryVariable;
            AssignmentVariable = source.AssignmentVariable;
            Reference = source.Reference;
            CreateVariableName = source.CreateVariableName;
            VariableUseGlobalScope = source.VariableUseGlobalScope;
            CopyMetaData(source.MetaData);
            SetContext(source._context);
            SetScope(source._scope);
        }

        /// <summary>
        /// Adds value to list regarding WaveformFile munipulation and assignment
        /// </summary>
        /// <param name="item">Value which will be added to list</param>
        public void Add(object item)
        {
            if (IsList)
            {
                // Plain values are unwrapped to their payload; trace-file values are kept as
                // IpValue.
                item = FetchValueForList(item);
                ListValue.Add(item);
            }
            else
                throw new ArgumentException("Is not a collection");
        }

        /// <summary>
        ///     Copies the meta data.
        /// </summary>
        /// <param name="value">The value.</param>
        private void CopyMetaData(object value)
        {
            if (value is Waveform)
            {
                CopyMetaData((Waveform)value);
            }
            else if (value is WaveformFFT)
            {
                CopyMetaData((WaveformFFT)value);
            }
        }

        /// <summary>
        /// Copies the meta data.
        /// </summary>
        /// <param name="wfm">The WFM.</param>
        private void CopyMetaData(Waveform wfm)
        {
            if (wfm.MetaData is MetaDataContainer)
            {
                var metaDataContainer = (MetaDataContainer)wfm.MetaData;
                CopyMetaData(metaDataContainer);
            }
        }

        /// <summary>
        /// Copies the meta data.
        /// </summary>
        /// <param name="wfm">The WFM.</param>
        private void CopyMetaData(WaveformFFT wfm)
        {
            if (wfm.MetaData is MetaDataContainer)
            {
                var metaDataContainer = (MetaDataContainer)wfm.MetaData;
                CopyMetaData(metaDataContainer);
            }
        }

        /// <summary>
        /// Copies the meta data.
        /// </summary>
        /// <param name="metaDataContainer">The meta data container.</param>
        private void CopyMetaData(MetaDataContainer metaDataContainer)
        {
            // MetaData is dynamic, so Copy is bound at run time on the container.
            MetaData.Copy(metaDataContainer);
        }

        /// <summary>
        /// Checks if the array indexes are in bounds.
        /// </summary>
        /// <param name="indexes">The indexes.</param>
        /// <returns></returns>
        public bool CheckArrayBounds(IpValue[] indexes)
        {
            if (indexes.Length == 1)
            {
                return CheckArrayBounds(indexes[0]);
            }
            // Multiple indexes are valid only for a real multidimensional Array of the same rank.
            // Negative indexes are not checked and pass when the length is greater than them.
            if (indexes.Length > 1 && IsMultidimensionalArray)
            {
                var array = Array;
                bool isInBounds = true;
                isInBounds &= array.Rank == indexes.Length;
                if (isInBounds)
                {
                    for (int i = 0; i < indexes.Length; i++)
                    {
                        // IntValue rounds, so index 2.6 is checked as 3.
                        isInBounds &= (array.GetLength(i) > indexes[i].IntValue);
                    }
                }
                return isInBounds;
            }
            return false;
        }

        /// <summary>
        /// Checks if the array index is in bounds.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public bool CheckArrayBounds(IpValue index)
        {
            if (IsDictionary)
            {
                // Checks the key through the dictionary's comparer on the raw payload. A 1.0 and a
                // 1 are different keys.
                return Dictionary.ContainsKey(index.Value);
            }
            return CheckArrayBounds(index.IntValue);
        }

        /// <summary>
        /// Checks if the array index is in bounds.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public bool CheckArrayBounds(int index)
        {
            if (IsComplexArray)
            {
                var va = ComplexArray;
                // Honours the VirtualArray's own bounds, which need not start at 0.
                return (va.LowerBound <= index && index <= va.UpperBound);
            }
            else if (IsDoubleArray)
            {
                var va = DoubleArray;
                return (va.LowerBound <= index && index <= va.UpperBound);
            }
            else if (IsStringArray)
            {
                var va = StringArray;
                return (va.LowerBound <= index && index <= va.UpperBound);
            }
            else if (IsList)
            {
                return (index >= 0 && index < ListValue.Count);
            }
            else if (IsString)
            {
                return (index >= 0 && index < StringValue.Length);
            }
            else if (IsTrace)
            {
                // Traces and spectra are always reported in bounds. Range checks are left to their
                // indexers.
                return true;
            }
            else if(IsTraceFFT)
            {
                return true;
            }
            return false;
        }

        private bool CheckArrayBounds(List<object> list, int index)
        {
            return (index >= 0 && index < list.Count);
        }
        #endregion Public Methods

        #region Implementation

        /// <summary>
        ///     Evaluates the type of the data.
        /// </summary>
        /// <param name="value">The value.</param>
        private void EvaluateDataType(object value)
        {
            // int, long, float and bool all map to dtNumber, but they stay boxed as their own
            // type, so DoubleValue's strict unboxing fails on them.
            if (value is double)
            {
                Type = TDataType.dtNumber;
            }
            else if (value is float)
            {
                Type = TDataType.dtNumber;
            }
            else if (value is int)
            {
                Type = TDataType.dtNumber;
            }
            else if (value is long)
            {
                Type = TDataType.dtNumber;
            }
            else if (value is string)
            {
                Type = TDataType.dtString;
            }
            else if (value is char)
            {
                Type = TDataType.dtChar;
            }
            else if (value is bool)
            {
                Type = TDataType.dtNumber;
            }
            else if (value is Complex)
            {
                Type = TDataType.dtComplexPair;
            }
            else if (value is Waveform)
            {
                Type = TDataType.dtTrace;

                // copy metadata from waveform
                CopyMetaData((Waveform)value);
            }
            else if (value is WaveformFFT)
            {
                Type = TDataType.dtTraceSpec;

                // copy metadata from waveform
                CopyMetaData((WaveformFFT)value);
            }
            else if (value is VirtualArray<double>)
            {
                Type = TDataType.dtArray;
            }
            else if (value is VirtualArray<string>)
            {
                Type = TDataType.dtArray;
            }
            else if (value is VirtualArray<Complex>)
            {
                Type = TDataType.dtArray;
            }
            else if (value is Array)
            {
                Type = TDataType.dtArray;
            }
            else if (value is List<object>)
            {
                Type = TDataType.dtList;
            }
            else if (value is Dictionary<object, IpValue>)
            {
                Type = TDataType.dtDictionary;
            }
            else if (value is System.Collections.IEnumerable)
            {
                Type = TDataType.dtEnumerable;
            }
            else if (value is DateTime)
            {
                Type = TDataType.dtDate;
            }
            else if (value is TimeSpan)
            {
                Type = TDataType.dtTimeSpan;
            }
            else
            {
                Type = TDataType.dtVariant;
            }
        }

        /// <summary>
        /// Sets the scope.
        /// </summary>
        /// <param name="scope">The scope.</param>
        public void SetScope(IScope<IpValue> scope)
        {
            _scope = scope;
        }

        /// <summary>
        /// Sets the context.
        /// </summary>
        /// <param name="context">The context.</param>
        public void SetContext(IIpContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns the element data type
        /// </summary>
        /// <returns></returns>
        public TDataType ArrayContentType()
        {
            if (IsDoubleArray)
                return TDataType.dtNumber;
            else if (IsStringArray)
                return TDataType.dtString;
            else if (IsMultidimensionalDoubleArray)
                return TDataType.dtNumber;
            else
                return TDataType.dtNone;
        }

        /// <summary>
        /// Converts this instance to int array.
        /// </summary>
        /// <returns></returns>
        public int[] ConvertToIntArray()
        {
            // List elements are converted with Convert, so they round half to even. Array elements
            // are cast with (int), which truncates, so 2.5 gives 2 from a list and 2 from an
            // array, but 2.7 gives 3 and 2.
            if (IsList)
            {
                var newList = new int[ListValue.Count];
                for (int i = 0; i < ListValue.Count; i++)
                {
                    newList[i] = Convert.ToInt32(ListValue[i]);
                }
                return newList;
            }
            int[] newArray = new int[DoubleArray.Length];
            // The target index is the source index, which is correct only if LowerBound is 0. A
            // non-zero lower bound writes out of range.
            for (long i = DoubleArray.LowerBound; i <= DoubleArray.UpperBound; i++)
            {
                newArray[i] = (int)DoubleArray[i];
            }
            return newArray;
        }

        /// <summary>
        /// Converts this instance to float array.
        /// </summary>
        /// <returns></returns>
        public float[] ConvertToFloatArray()
        {
            if (IsList)
            {
                var newList = new float[ListValue.Count];
                for (int i = 0; i < ListValue.Count; i++)
                {
                    newList[i] = Convert.ToSingle(ListValue[i]);
                }
                return newList;
            }
            float[] newArray = new float[DoubleArray.Length];
            for (long i = DoubleArray.LowerBound; i <= DoubleArray.UpperBound; i++)
            {
                newArray[i] = (float)DoubleArray[i];
            }
            return newArray;
        }

        /// <summary>
        /// Converts a list of double to a double array.
        /// </summary>
        /// <returns></returns>
        public double[] ConvertListToDoubleArray()
        {
            if (IsDoubleList)
            {
                var newArr = new double[ListValue.Count];
                for (int i = 0; i < ListValue.Count; i++)
                    newArr[i] = (double)ListValue[i];
                return newArr;
            }
            // Returns null, not an empty array, when the list holds any non-double. An empty list
            // returns an empty array.
            return null;
        }

        /// <summary>
        /// Convert the complex array to a double array with double the number of elements, where
        /// the real and imaginary part are seperate elements subsequently.
        /// </summary>
        /// <returns></returns>
        public double[] ConvertComplexArrayToDoubleArray()
        {
            // The output holds interleaved pairs: [1+2j, 3−4j] becomes [1, 2, 3, −4].
            double[] newArray = new double[ComplexArray.Length*2];
            // A separate counter from zero lets the output start at 0 whatever the source
            // LowerBound is.
            long index = 0;
            for (long i = ComplexArray.LowerBound; i <= ComplexArray.UpperBound; i++)
            {
                newArray[index*2] = ComplexArray[i].Real;
                newArray[index*2+1] = ComplexArray[i].Imaginary;

                index++;
            }
            return newArray;
        }

        /// <summary>
        /// Converts a list of objects to a string array.
        /// </summary>
        /// <returns></returns>
        public string[] ConvertListToStringArray()
        {
            var newArr = new string[ListValue.Count];
            for (int i = 0; i < ListValue.Count; i++)
                newArr[i] = ListValue[i].ToString();
            return newArr;
        }

        /// <summary>
        ///     Gets the length of the specified dimension of the multidimensional array.
        /// </summary>
        /// <param name="dim">The dimension.</param>
        /// <returns></returns>
        public double GetLength(int dim)
        {
            Array array = Array;
            // Returns an int widened to double.
            return array.GetLength(dim);
        }

        /// <summary>
        /// Gets all dimensions of an array in an int array.
        /// </summary>
        /// <returns></returns>
        public int[] GetArrayDimensions()
        {
            return ArrayHelper.GetArrayDimensions(Array);
        }

        /// <summary>
        /// Convert thes sistance to text
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var builder = new StringBuilder();
            if(!string.IsNullOrEmpty(Name))
            {
                builder.Append(Name);
                builder.Append(" ");
            }
            if (IsTrace)
                builder.Append("(Trace)");
            else if (IsTraceFile)
                builder.Append("(TraceFile)");
            else if (IsNumber)
                builder.Append($"(Number -> {DoubleValue})");
            else if (IsComplex)
            {
                if (Imaginary < 0)
                {
                    builder.Append($"(Complex -> {Real} - {Math.Abs(Imaginary)}j)");
                }
                else
                {
                    builder.Append($"(Complex -> {Real} + {Imaginary}j)");
                }
            }
            else if (IsString)
                builder.Append($"(String -> {StringValue})");
            else if (IsStringArray)
            {
                // This prefix has no opening parenthesis, unlike the other array forms.
                builder.Append("(StringArray) -> ");
                // Shows at most the first 10 elements, each followed by ", ".
                for (int i = 0; i < 10; i++)
                {
                    if (i < StringArray.Length)
                    {
                        builder.Append(StringArray[i]);
                        builder.Append(", ");
                    }
                }
                builder.Append(")");
            }
            else if (IsDoubleArray)
            {
                builder.Append("(DoubleArray -> ");
                for (int i = 0; i < 10; i++)
                {
                    if (i < DoubleArray.Length)
                    {
                        builder.Append(DoubleArray[i]);
                        builder.Append(", ");
                    }
                }
                builder.Append(")");
            }
            else if (IsComplexArray)
            {
                builder.Append("(ComplexArray -> ");
                for (int i = 0; i < 10; i++)
                {
                    if (i < ComplexArray.Length)
                    {
                        if (ComplexArray[i].Imaginary < 0)
                        {
                            builder.AppendFormat("{0} - {1}j", ComplexArray[i].Real, Math.Abs(ComplexArray[i].Imaginary));
                        }
                        else
                        {
                            // Math.Abs is redundant in this branch, because the imaginary part is
                            // already non-negative.
                            builder.AppendFormat("{0} + {1}j", ComplexArray[i].Real, Math.Abs(ComplexArray[i].Imaginary));
                        }
                        builder.Append(", ");
                    }
                }
                builder.Append(")");
            }
            else if (IsMultidimensionalArray)
            {
                builder.Append("(MArray)");
            }
            else if (IsList)
            {
                builder.Append("(List)");
            }
            else if (IsDictionary)
            {
                builder.Append("(Dictionary)");
            }
            else if (IsDate)
            {
                // Shows only the date, in the current culture's long format. The time of day is
                // dropped.
                builder.AppendFormat("(DateTime -> {0})", DateValue.ToLongDateString());
            }
            else if (IsTimeSpan)
            {
                builder.AppendFormat("(TimeSpan -> {0})", TimeSpanValue.ToString());
            }
            return builder.ToString();
        }

        /// <summary>
        /// Concatenates the list and value.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="value">The value.</param>
        /// <param name="listFirst">if set to <c>true</c> [list first].</param>
        /// <returns></returns>
        public static List<object> ConcatenateListAndValue(List<object> list, string value, bool listFirst)
        {
            var newList = new List<object>();
            if (listFirst)
            {
                foreach (var item in list)
                {
                    // A null item throws NullReferenceException. Items are converted with
                    // ToString, so numbers follow the current culture.
                    newList.Add(item.ToString() + value);
                }
            }
            else
            {
                foreach (var item in list)
                {
                    newList.Add(value + item.ToString());
                }
            }

            return newList;
        }

        /// <summary>
        /// Concatenates the array and value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="va">The va.</param>
        /// <param name="value">The value.</param>
        /// <param name="arrayFirst">if set to <c>true</c> [array first].</param>
        /// <returns></returns>
        public static VirtualArray<string> ConcatenateArrayAndValue<T>(VirtualArray<T> va, string value,
             bool arrayFirst)
        {
            // Reads from index 0 up to Length, so a VirtualArray with a non-zero LowerBound is
            // read off by that offset.
            var strArray = new string[va.Length];

            if (arrayFirst)
            {
                for (int i = 0; i < va.Length; i++)
                {
                    strArray[i] = va[i] + value;
                }
            }
            else
            {
                for (int i = 0; i < va.Length; i++)
                {
                    strArray[i] = value + va[i];
                }
            }

            return new VirtualArray<string>(strArray);
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            // Same dispatch as Enumerable, so a dictionary enumerates its keys and a number
            // throws.
            return Enumerable.GetEnumerator();
        }

        #region Rendering

        /// <summary>
        /// Renders the data type.
        /// </summary>
        /// <returns></returns>
        public string RenderDataType()
        {
            switch (Type)
            {
                case TDataType.dtArray:
                    if (IsDoubleArray)
                        return "doubleArray";
                    else if (IsStringArray)
                        return "stringArray";
                    else if (IsComplexArray)
                        return "complexArray";
                    else
                        return "array";
                case TDataType.dtChar:
                    return "char";
                case TDataType.dtComplexPair:
                    return "complex";
                case TDataType.dtDate:
                    return "date";
                case TDataType.dtTimeSpan:
                    return "timeSpan";
                case TDataType.dtDictionary:
                    return "dictionary";
                case TDataType.dtEnumerable:
                    return "enumerable";
                case TDataType.dtList:
                    return "list";
                case TDataType.dtNumber:
                    return "number";
                case TDataType.dtString:
                    return "string";
                case TDataType.dtTrace:
                    return "trace";
                case TDataType.dtTraceFile:
                    return "traceFile";
                case TDataType.dtTraceSpec:
                    return "spectrumTrace";
                case TDataType.dtTraceSpecFile:
                    return "spectrumTraceFile";
                default:
                    // Covers dtNone, dtVariant and any unlisted type.
                    return "none";
            }
        }

        /// <summary>
        /// Renders <see cref="IpValue"/> for usage in script template.
        /// </summary>
        /// <returns></returns>
        public string RenderParameter()
        {
            switch (Type)
            {
                case TDataType.dtArray:
                    return "A";
                case TDataType.dtChar:
                    return "C";
                case TDataType.dtComplexPair:
                    return "Z";
                case TDataType.dtDate:
                    return "Y";
                case TDataType.dtTimeSpan:
                    return "X";
                case TDataType.dtDictionary:
                    return "D";
                case TDataType.dtEnumerable:
                    return "E";
                case TDataType.dtList:
                    return "L";
                case TDataType.dtNumber:
                    return "N";
                case TDataType.dtString:
                    return "S";
                case TDataType.dtTrace:
                    return "T";
                case TDataType.dtTraceSpec:
                    return "U";
                case TDataType.dtVariant:
                    return "M";
                default:
                    // Trace files and dtNone have no letter and throw.
                    throw new NotImplementedException("Can not render this data type");
            }
        }

        /// <summary>
        /// Renders the data type humanized.
        /// </summary>
        /// <returns></returns>
        public string RenderDataTypeHumanized()
        {
            switch (Type)
            {
                case TDataType.dtArray:
                    if (IsDoubleArray)
                        return "Double Array";
                    else if (IsStringArray)
                        return "String Array";
                    else if (IsComplexArray)
                        return "Complex Array";
                    else if (IsMultidimensionalArray)
                    {
                        if (IsMultidimensionalDoubleArray)
                            return "Multidimensional Double Array";
                        else if (IsMultidimensionalStringArray)
                            return "Multidimensional String Array";
                        else if (IsMultidimensionalComplexArray)
                            return "Multidimensional Complex Array";
                        return "Multidimensional Array";
                    }
                    else
                        return "Array";
                case TDataType.dtChar:
                    return "Char";
                case TDataType.dtComplexPair:
                    return "Complex Number";
                case TDataType.dtDate:
                    return "Date";
                case TDataType.dtTimeSpan:
                    return "TimeSpan";
                case TDataType.dtDictionary:
                    return "Dictionary";
                case TDataType.dtEnumerable:
                    return "Enumerable";
                case TDataType.dtList:
                    return "List";
                case TDataType.dtNumber:
                    return "Number";
                case TDataType.dtString:
                    return "String";
                case TDataType.dtTrace:
                    return "Trace";
                case TDataType.dtTraceFile:
                    return "Trace File";
                case TDataType.dtTraceSpec:
                    return "Spectrum Trace";
                case TDataType.dtTraceSpecFile:
                    // The misspelling appears as-is in user-facing text.
                    return "Specturm Trace File";
                case TDataType.dtVariant:
                    return "Variant";
                default:
                    return "Unknown";
            }
        }

        #endregion Rendering

        #region WaveformFile

        /// <summary>
        /// Returns the value to store in a list. Trace files and spectrum trace files are kept
        /// as <see cref="IpValue"/>, all other values are unwrapped.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private object FetchValueForList(object value)
        {
            if (value is IpValue)
            {
                var v = (IpValue)value;
                object ret = v.Value;
                // Trace files and spectrum files keep their IpValue wrapper, so the file type
                // survives inside the list. Everything else stores its bare payload.
                if (v.Type == TDataType.dtTraceFile)
                {
                    ret = v;
                }
                else if (v.Type == TDataType.dtTraceSpecFile)
                {
                    ret = v;
                }
                return ret;
            }
            return value;
        }

        #endregion 

        /// <summary>
        /// Adds a value to a list. This method is specialized to handle WaveformFiles correctly
        /// </summary>
        /// <param name="indexes">The indexes.</param>
        /// <param name="value">The value.</param>
        /// <exception cref="ArgumentException">Expected a list</exception>
        public void AddValueToList(IpValue[] indexes, IpValue value)
        {
            if (!IsList)
                throw new ArgumentException("Expected a list");

            var item = FetchValueForList(value);
            // A null index list appends. With indexes, the item replaces the element at that
            // position through the indexer.
            if (indexes == null)
                ListValue.Add(item);
            else if (indexes.Length == 1)
            {
                // Passes a fresh single-element array to the params indexer, which is equivalent
                // to passing indexes.
                this[new IpValue[] { indexes[0] }] = item;
            }
            else
            {
                this[indexes] = item;
            }
        }
        #endregion Implementation

        #region "Waveform operations"

        internal class ReferenceEnum : IEnumerator
        {
            private IpValue _ipValue;

            public ReferenceEnum(IpValue ipValue)
            {
                this._ipValue = ipValue;
            }

            private int _position = -1;
            private IpValue _current;
            public object Current
            {
                get
                {
                    // Each element (the channel at this position, block 0) is opened once per
                    // position and cached until MoveNext. This needs the IpValue to have a
                    // context and a name.
                    if (_current == null)
                    {
                        _current = _ipValue._context.OpenReference(_ipValue.Name, _position, 0, -1);
                    }
                    return _current.Value;
                }
            }

            public bool MoveNext()
            {
                _position++;
                // The cache is cleared so that Current opens the next element lazily.
                _current = null;
                // The length comes from the reference object, not from the waveform's samples.
                return _position < _ipValue.Reference.Length;
            }

            public void Reset()
            {
                // The cache is not cleared here. Current before the next MoveNext returns the last
                // opened element.
                _position = -1;
            }
        }

        internal class ReferenceEnumerable : System.Collections.IEnumerable
        {
            private IpValue _ipValue;

            public ReferenceEnumerable(IpValue ipValue)
            {
                this._ipValue = ipValue;
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                // Each enumeration gets a fresh enumerator, so nested or repeated loops do not
                // share position.
                return new ReferenceEnum(_ipValue);
            }
        }

        #endregion "Waveform operations"
    }
}
