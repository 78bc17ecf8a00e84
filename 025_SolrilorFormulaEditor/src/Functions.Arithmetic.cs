/*
 * Holds the formula editor's built-in arithmetic and file functions. Each public function takes a
 * context, an assignment variable name and an argument array, checks the TDataType of the
 * arguments, passes matching operands to the overloaded operators or Mathematic.Formulas methods,
 * and wraps the result in an IpValue. When no branch matches the argument types, the function
 * throws InvalidOperationException. Power and Sqrt move into complex numbers where a real result
 * is impossible, and GetComplexValue turns a complex result back into a plain number when its
 * imaginary part is zero. The file functions first resolve each path through ctx.ExtendFilePath,
 * then query the file system.
 */
using Solrilor.DataSources;
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Forms;

namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {

        /// <summary>
        /// Concatenates two things. 
        /// </summary>
        public static IpValue Concatenate(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // args[0] and args[1] are read with no length check, so two arguments are expected.
            // Each branch tests one exact pair of types, so the order of the branches does not
            // change which one is taken.
            if(args[0].Type == TDataType.dtString && args[1].Type == TDataType.dtString)
            {
                return new IpValue(TDataType.dtString, args[0].Value.ToString() + args[1].Value.ToString());
            }
            else if(args[0].Type == TDataType.dtString && args[1].Type == TDataType.dtNumber)
            {
                // The double becomes text through default string concatenation, so "x" with 2.5
                // gives "x2.5", formatted in the current culture.
                return new IpValue(TDataType.dtString, args[0].Value.ToString() + args[1].DoubleValue);
            }
            else if(args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtString)
            {
                return new IpValue(TDataType.dtString, args[0].DoubleValue + args[1].Value.ToString());
            }
            else if (args[0].Type == TDataType.dtChar && args[1].Type == TDataType.dtNumber)
            {
                // A char and a number are not joined as text. The number is added to the character
                // code, so 'a' (97) with 1 gives 98, which is 'b'.
                return new IpValue((char)(args[0].CharValue + args[1].IntValue));
            }
            else if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtChar)
            {
                // Same addition with the number first. Since addition commutes, 1 with 'a' also
                // gives 'b'.
                return new IpValue((char)(args[0].IntValue + args[1].CharValue));
            }
            else if (args[0].Type == TDataType.dtArray && args[1].Type == TDataType.dtString)
            {
                // An array on the left with a string puts each element first, followed by the
                // string. The array kind decides which helper builds the result.
                if (args[0].IsDoubleArray)
                {
                    // true means element first: the double array [1, 2] with "V" gives ["1V",
                    // "2V"].
                    return new IpValue(ConcatenateArrayAndValue<double>(args[0].DoubleArray, args[1].StringValue, true));
                }
                else if (args[0].IsStringArray)
                {
                    return new IpValue(ConcatenateArrayAndValue<string>(args[0].StringArray, args[1].StringValue, true));
                }
                else if (args[0].IsMultidimensionalArray)
                {
                    // Multidimensional arrays are handed to ArrayHelper.Addition with the array
                    // first, keeping the operand order of the formula.
                    return new IpValue(ArrayHelper.Addition(args[0].Array, args[1].StringValue));
                }
                else
                {
                    // Any other array kind, such as a complex array, has no string form here and
                    // is rejected.
                    throw new InvalidOperationException();
                }
            }
            else if (args[0].Type == TDataType.dtString && args[1].Type == TDataType.dtArray)
            {
                if (args[1].IsDoubleArray)
                {
                    // false puts the string before each element: "V" with [1, 2] gives ["V1",
                    // "V2"].
                    return new IpValue(ConcatenateArrayAndValue<double>(args[1].DoubleArray, args[0].StringValue, false));
                }
                else if (args[1].IsStringArray)
                {
                    return new IpValue(ConcatenateArrayAndValue<string>(args[1].StringArray, args[0].StringValue, false));
                }
                else if (args[1].IsMultidimensionalArray)
                {
                    // The string is passed as the first operand so that ArrayHelper.Addition sees
                    // the same order as the formula.
                    return new IpValue(ArrayHelper.Addition(args[0].StringValue, args[1].Array));
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
            else if (args[0].Type == TDataType.dtString && args[1].Type == TDataType.dtList)
            {
                // List values use the non-generic overload, which returns a new List<object> of
                // strings made from each element's ToString.
                return new IpValue(ConcatenateArrayAndValue(args[1].ListValue, args[0].StringValue, false));
            }
            else if (args[0].Type == TDataType.dtList && args[1].Type == TDataType.dtString)
            {
                return new IpValue(ConcatenateArrayAndValue(args[0].ListValue, args[1].StringValue, true));
            }
            else if(args[0].Type == TDataType.dtChar && args[1].Type == TDataType.dtChar)
            {
                // Two chars join as text into a two-character string. This differs from char plus
                // number, which adds character codes.
                return new IpValue(args[0].CharValue.ToString() + args[1].CharValue.ToString());
            }
            else if (args[0].Type == TDataType.dtChar && args[1].Type == TDataType.dtString)
            {
                return new IpValue(args[0].CharValue.ToString() + args[1].StringValue);
            }
            else if (args[0].Type == TDataType.dtString && args[1].Type == TDataType.dtChar)
            {
                return new IpValue(args[0].StringValue + args[1].CharValue.ToString());
            }
            // Reached by any other pair, including two plain numbers, which this function does not
            // join.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Joins two string arrays element by element through VirtualArray&lt;string&gt;.Binary.
        /// array0First decides whose element comes first in each joined pair.
        /// </summary>
        private static VirtualArray<string> ConcatenateStringArrays(VirtualArray<string> array0, VirtualArray<string> array1, bool array0First)
        {
            if (array0First)
            {
                // Each pair is formatted as its first operand followed by its second, with no
                // separator.
                return VirtualArray<string>.Binary(array0, array1, (first, second) => string.Format("{0}{1}", first, second));
            }
            else
            {
                // The operands are swapped so that array1's element precedes array0's in every
                // result.
                return VirtualArray<string>.Binary(array1, array0, (first, second) => string.Format("{0}{1}", first, second));
            }
        }

        /// <summary>
        /// Builds a new list and leaves the input list unchanged. An empty list gives an empty
        /// list, and a null element makes element.ToString() throw.
        /// </summary>
        private static List<object> ConcatenateArrayAndValue(List<object> list, string value, bool listFirst)
        {
            var res = new List<object>();
            if (listFirst)
            {
                foreach (var element in list)
                {
                    res.Add(element.ToString() + value);
                }
            }
            else
            {
                foreach (var element in list)
                {
                    res.Add(value + element.ToString());
                }
            }
            return res;
        }

        /// <summary>
        /// Each element as text joined with the value, in a new string array; listFirst puts the
        /// element first.
        /// </summary>
        private static VirtualArray<string> ConcatenateArrayAndValue<T>(VirtualArray<T> array, string value, bool listFirst)
        {
            // element + value is string concatenation, so each T is turned into text. ToArray
            // materialises the whole result before it is wrapped in a new VirtualArray<string>.
            return new VirtualArray<string>(array.Select(element => listFirst ? element + value : value + element).ToArray());
        }

        /// <summary>
        /// Subtraction: args[0] - args[1]
        /// </summary>
        /// <param name="args"> args[0] - element before															
        /// 					args[1] - element after														
	    /// </param>
        /// <returns>subtraction result</returns>
        public static IpValue Sub(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Double
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtNumber)
            {
                // Two numbers subtract as doubles.
                return new IpValue(args[0].DoubleValue - args[1].DoubleValue, "");
            }
            // Waveform
            else if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtNumber)
            {
                // A waveform minus a scalar uses the Waveform subtraction operator, which is
                // applied per value there.
                return new IpValue(args[0].WaveformValue - args[1].DoubleValue, "");
            }
            else if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtTrace)
            {
                // The scalar-first order is kept, so 10 - w and w - 10 give different waveforms.
                return new IpValue(args[0].DoubleValue - args[1].WaveformValue, "");
            }
            else if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtTrace)
            {
                // Two waveforms are combined by the Waveform operator. Any rule about matching
                // sample grids belongs to that operator.
                var value1 = args[0].WaveformValue;
                var value2 = args[1].WaveformValue;
                var r = value1 - value2;
                return new IpValue(r, "");
            }
            // Spectra are not accepted here. They go through SubtractSpectrumCurves, which only
            // takes dtTraceSpec and numbers.
            throw new InvalidOperationException();
        }

      
        #region Spectrum computing

     

        /// <summary>
        /// Subtraction of spectra: args[0] - args[1]
        /// </summary>
        /// <param name="args"> args[0] - element before															
        /// 					args[1] - element after														
	    /// </param>
        /// <returns>subtraction result</returns>
        public static IpValue SubtractSpectrumCurves(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Spectrum arithmetic works only with dtTraceSpec operands and plain numbers. The
            // result is wrapped without the extra "" argument that the waveform functions pass.
            if (args[0].Type == TDataType.dtTraceSpec && args[1].Type == TDataType.dtNumber)
            {
                return new IpValue(args[0].WaveformFFTValue - args[1].DoubleValue);
            }
            else if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtTraceSpec)
            {
                // The number comes first, so 5 - s subtracts the spectrum from 5 rather than the
                // reverse.
                return new IpValue(args[0].DoubleValue - args[1].WaveformFFTValue);
            }
            else if (args[0].Type == TDataType.dtTraceSpec && args[1].Type == TDataType.dtTraceSpec)
            {
                var wfInfo1 = args[0].WaveformFFTValue;
                var wfInfo2 = args[1].WaveformFFTValue;
                var r = wfInfo1 - wfInfo2;
                return new IpValue(r);
            }
            // Two plain numbers are not handled by this function and throw here.
            throw new InvalidOperationException();
        }

        #endregion


        /// <summary>
        /// Addition of a date and a time length.
        /// </summary>
        /// <param name="args">
        ///  args[0] - DateTime
        ///  args[1] - DateTime or TimeSpan 
        ///
        /// </param>
        /// <returns>operation result</returns>
        public static IpValue AddDate(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // The date rules live in the IpValue + operator, which decides how DateTime and
            // TimeSpan combine. Its raw Value is then wrapped again in a fresh IpValue.
            IpValue ipvalue = args[0] + args[1];
            return new IpValue(ipvalue.Value);
        }

        /// <summary>
        /// Subtraction of a date and a time length of subdate
        /// </summary>
        /// <param name="args"> action DataTime - Time = DataTime 
        /// 						args[0] - DateTime
        /// 						args[1] - DateTime or TimeSpan
        /// </param>
        /// <returns>operation result</returns>
        public static IpValue SubDate(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Same as AddDate, but through the IpValue - operator. A date minus a date or minus a
            // time span is resolved there.
            IpValue ipvalue = args[0] - args[1];
            return new IpValue(ipvalue.Value);
        }

        /// <summary>
        /// The unitary minus operation reverses the sign of a function argument. 
        /// </summary>
        /// <param name="args"> args[0] - Value to negate </param>
        /// <returns>negative arg</returns>
        public static IpValue Neg(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue v = args[0];

            // Negation supports numbers, waveforms and double arrays only.
            if(v.Type == TDataType.dtNumber) // Double
            {
                // A plain double sign flip: 3 gives -3 and 0 gives -0.
                return new IpValue(-v.DoubleValue);
            }
            else if (v.Type == TDataType.dtTrace) // Waveform
            {
                return new IpValue(-v.WaveformValue);
            }
            else if (v.Type == TDataType.dtArray && v.IsDoubleArray) //array
            {
                // Only one-dimensional double arrays reach Signal.Negate. Other array kinds fall
                // through to the exception.
                return new IpValue(Signal.Negate(v.DoubleArray));
            }

            // Complex values, strings and other array kinds have no negation here.
            throw new InvalidOperationException();
        }

        /// <summary>
        ///  Multiplication
        /// </summary>
        /// <param name="args"> args[0] * args[1]
        /// 						If the support are compatibles
        /// </param>
        /// <returns>multiplication result</returns>
        public static IpValue Mul(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Double
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtNumber)
            {
                // Two numbers multiply as doubles.
                return new IpValue(args[0].DoubleValue * args[1].DoubleValue, "");
            }
            // Waveform
            else if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtNumber)
            {
                // Scales a waveform by a number through the Waveform operator.
                return new IpValue(args[0].WaveformValue * args[1].DoubleValue, "");
            }
            else if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtTrace)
            {
                // The number-first form also goes through the Waveform operator, with the operands
                // kept in formula order.
                return new IpValue(args[0].DoubleValue * args[1].WaveformValue, "");
            }
            else if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtTrace)
            {
                // Two waveforms are multiplied by the Waveform operator, which defines how their
                // values are paired.
                var value1 = args[0].WaveformValue;
                var value2 = args[1].WaveformValue;
                var r = value1 * value2;
                return new IpValue(r, "");
            }
            // Spectra are handled by MultiplySpectrumCurves. Any other pair is rejected here.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Multiplication
        /// </summary>
        /// <param name="args"> args[0] * args[1]
        /// 						If the support are compatibles
        /// </param>
        /// <returns>multiplication result</returns>
        public static IpValue MultiplySpectrumCurves(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Same dispatch pattern as SubtractSpectrumCurves, using the multiplication operator
            // of the spectrum value.
            if (args[0].Type == TDataType.dtTraceSpec && args[1].Type == TDataType.dtNumber)
            {
                return new IpValue(args[0].WaveformFFTValue * args[1].DoubleValue);
            }
            else if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtTraceSpec)
            {
                return new IpValue(args[0].DoubleValue * args[1].WaveformFFTValue);
            }
            else if (args[0].Type == TDataType.dtTraceSpec && args[1].Type == TDataType.dtTraceSpec)
            {
                var wfInfo1 = args[0].WaveformFFTValue;
                var wfInfo2 = args[1].WaveformFFTValue;
                var r = wfInfo1 * wfInfo2;
                // The product of two spectra is wrapped without the "" argument, like the other
                // spectrum results.
                return new IpValue(r);
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Division
        /// </summary>
        /// <param name="args"> args[0] / args[1]
        /// 						If the support are compatibles
        /// </param>
        /// <returns>division result</returns>
        public static IpValue Div(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Double
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtNumber)
            {
                // Double division does not throw on zero: 1 / 0 gives positive infinity and 0 / 0
                // gives NaN.
                return new IpValue(args[0].DoubleValue / args[1].DoubleValue, "");
            }
            // Waveform
            else if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtNumber)
            {
                // Divides each value of the waveform through the Waveform operator. Dividing by
                // zero follows that operator's rules.
                return new IpValue(args[0].WaveformValue / args[1].DoubleValue, "");
            }
            else if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtTrace)
            {
                // The number is the dividend: 1 / w gives the reciprocal waveform as the operator
                // defines it.
                return new IpValue(args[0].DoubleValue / args[1].WaveformValue, "");
            }
            else if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtTrace)
            {
                // Divides one waveform by another through the Waveform operator.
                var value1 = args[0].WaveformValue;
                var value2 = args[1].WaveformValue;
                var r = value1 / value2;
                return new IpValue(r, "");
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Division
        /// </summary>
        /// <param name="args"> args[0] / args[1]
        /// 						If the support are compatibles
        /// </param>
        /// <returns>division result</returns>
        public static IpValue DivideSpectrumCurves(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Divides a spectrum by a scalar through the spectrum operator.
            if (args[0].Type == TDataType.dtTraceSpec && args[1].Type == TDataType.dtNumber)
            {
                return new IpValue(args[0].WaveformFFTValue / args[1].DoubleValue);
            }
            else if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtTraceSpec)
            {
                // The number is the dividend here, keeping the formula's operand order.
                return new IpValue(args[0].DoubleValue / args[1].WaveformFFTValue);
            }
            else if (args[0].Type == TDataType.dtTraceSpec && args[1].Type == TDataType.dtTraceSpec)
            {
                var wfInfo1 = args[0].WaveformFFTValue;
                var wfInfo2 = args[1].WaveformFFTValue;
                // Divides one spectrum by another through the spectrum operator.
                var r = wfInfo1 / wfInfo2;
                return new IpValue(r);
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Modulo
        /// NOTE:
        /// The C# remainder operator is used, so the sign of the result follows the dividend.
        /// </summary>
        /// <param name="args"> args[0] % args[1]
        /// 						If the support are compatibles
        /// </param>
        /// <returns>remainder result</returns>
        public static IpValue Modulo(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Double
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtNumber)
            {
                // Double remainder: 5.5 % 2 gives 1.5, -7 % 3 gives -1, and any x % 0 gives NaN
                // rather than throwing.
                return new IpValue(args[0].DoubleValue % args[1].DoubleValue, "");
            }
            // Waveform
            else if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtNumber)
            {
                // A waveform remainder by a scalar goes through the Waveform % operator.
                return new IpValue(args[0].WaveformValue % args[1].DoubleValue, "");
            }
            else if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtTrace)
            {
                // The number is the dividend and each waveform value is the divisor, as the
                // operator defines.
                return new IpValue(args[0].DoubleValue % args[1].WaveformValue, "");
            }
            else if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtTrace)
            {
                var value1 = args[0].WaveformValue;
                var value2 = args[1].WaveformValue;
                // The remainder of two waveforms is taken by the Waveform operator.
                var r = value1 % value2;
                return new IpValue(r, "");
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Turns a complex result with an imaginary part of exactly zero back into a plain number,
        /// so that (3, 0) becomes 3. Any other value, even one with a tiny imaginary part such as
        /// 1e-17, stays complex.
        /// </summary>
        public static IpValue GetComplexValue(Complex complex)
        {
            //to return a double
            if (complex.Imaginary == 0)
            {
                // complex.Real is a double and becomes an IpValue through implicit conversion.
                return complex.Real;
            }
            //to return a complex number
            else
            {
                return new IpValue(complex);
            }
        }

        /// <summary>
        /// Power node.
        /// It calculates the value of args[0] by values of args[1].
        /// Example:	args[0]^args[1]
        ///				args may be Values or functions. 
        ///				Functions will return Values.
        /// </summary>
        /// <param name="args"> args[0] - a Value or function parameter.
        ///   					args[1] - a Value or function parameter.
        /// </param>
        public static IpValue Power(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            //both args are doubles
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtNumber)
            {
                //the arg[0] can be negative and the exponent a fraction that can't be calculated as double
                if (args[0].DoubleValue < 0 && MathHelper.HasFraction(args[1].DoubleValue))
                {
                    //cast the double to complex
                    var complexValue = new Complex(args[0].DoubleValue, 0);
                    // The base is made complex so that a root of a negative number can return a
                    // complex value instead of failing as a real power. If that result has no
                    // imaginary part, GetComplexValue turns it back into a number.
                    return GetComplexValue(Mathematic.Formulas.Power(complexValue, args[1].DoubleValue));
                }
                else
                {
                    // Non-negative bases, and negative bases whose exponent HasFraction reports as
                    // having no fraction, stay on the real double path.
                    return new IpValue(Mathematic.Formulas.Power(args[0].DoubleValue, args[1].DoubleValue), "");
                }
            }

            //number as a complex and as a double
            if (args[0].Type == TDataType.dtComplexPair && args[1].Type == TDataType.dtNumber)
            {
                // A complex base with a real exponent. The result collapses to a number only when
                // its imaginary part is exactly zero.
                return GetComplexValue(Mathematic.Formulas.Power(args[0].ComplexNumber, args[1].DoubleValue));
            }

            //number as a double and as a complex
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtComplexPair)
            {
                // A real base with a complex exponent, collapsed in the same way.
                return GetComplexValue(Mathematic.Formulas.Power(args[0].DoubleValue, args[1].ComplexNumber));
            }

            //composed is complex and exponent complex
            if (args[0].Type == TDataType.dtComplexPair && args[1].Type == TDataType.dtComplexPair)
            {
                // Both operands are complex. GetComplexValue still returns a plain number if the
                // imaginary part is zero.
                return GetComplexValue(Mathematic.Formulas.Power(args[0].ComplexNumber, args[1].ComplexNumber));
            }

            //rise waveform by a double
            if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtNumber)
            {
                // A waveform raised to a fixed exponent gives a waveform.
                var exponent = args[1].DoubleValue;
                return new IpValue(Mathematic.Formulas.Power(args[0].WaveformValue, exponent), "");
            }

            //raise a number by a waveform
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtTrace)
            {
                var number = args[0].DoubleValue;
                // Raising a number to a waveform gives a waveform, with the number as the base in
                // each case.
                return new IpValue(Mathematic.Formulas.Power(number, args[1].WaveformValue), "");
            }

            //raise waveform by waveform
            if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtTrace)
            {
                var baseWf = args[0].WaveformValue;
                var exponent = args[1].WaveformValue;
                // A waveform raised to a waveform gives a waveform, with the base and exponent
                // roles kept in formula order.
                return new IpValue(Mathematic.Formulas.Power(baseWf, exponent), "");
            }

            // Other pairs, such as a complex value with a waveform, or any array, are rejected.
            throw new InvalidOperationException();
        }


        /// <summary>
        /// Abs 
        /// It converts the value of args[0] in absolute Value.
        /// </summary>
        /// <param name="args"> args[0] - an Value to convert.
        ///					                                   					
        /// </param>
        public static IpValue Abs(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Numbers and waveforms are tested before IsComplex, so those types never reach the
            // complex branch.
            if (args[0].Type == TDataType.dtNumber)
            {
                return new IpValue(Solrilor.Mathematic.Formulas.Abs(args[0].DoubleValue));
            }
            else if (args[0].Type == TDataType.dtTrace)
            {
                return new IpValue(Mathematic.Formulas.Abs(args[0].WaveformValue));
            }
            else if (args[0].IsComplex)
            {
                // Complex values pass their real and imaginary parts separately to the
                // two-argument Abs.
                return new IpValue(Solrilor.Mathematic.Formulas.Abs(args[0].Real, args[0].Imaginary));
            }
            else if (args[0].Type == TDataType.dtArray && args[0].IsDoubleArray)
            {
                // The array branches test double, then complex, then multidimensional arrays, each
                // with its own Abs overload.
                return new IpValue(Mathematic.Formulas.Abs(args[0].DoubleArray));
            }
            else if (args[0].Type == TDataType.dtArray && args[0].IsComplexArray)
            {
                return new IpValue(Mathematic.Formulas.Abs(args[0].ComplexArray));
            }
            else if (args[0].Type == TDataType.dtArray && args[0].IsMultidimensionalArray)
            {
                return new IpValue(Mathematic.Formulas.Abs(args[0].Array));
            }
            // Strings, chars and other array kinds are rejected.
            throw new InvalidOperationException();

        }


        /// <summary>
        /// Limit
        /// It limits the value of args[0] to the range given by args[1] and args[2].
        /// </summary>
        /// <param name="args"> args[0] - data
        ///  args[1] - refl
        ///  args[2] - refr
        /// </param>
        public static IpValue Limit(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Both bounds are read before the type of args[0] is checked, so three arguments must
            // be present even when args[0] has an unsupported type.
            var refl = args[1].DoubleValue;
            var refr = args[2].DoubleValue;

            if (args[0].Type == TDataType.dtNumber)
            {
                // The number and both bounds go to Formulas.Limit, which decides how refl and refr
                // apply.
                return new IpValue(Mathematic.Formulas.Limit(args[0].DoubleValue, refl, refr));
            }
            else if (args[0].Type == TDataType.dtTrace)
            {
                // A waveform is limited with the same two bounds through its own Limit overload.
                return new IpValue(Mathematic.Formulas.Limit(args[0].WaveformValue, refl, refr));
            }

            // Only numbers and waveforms can be limited.
            throw new InvalidOperationException();
        }


        /// <summary>
        /// Sqrt
        /// </summary>
        /// <param name="args">args[0] - Value</param>
        /// <returns>sqrt root value</returns>
        public static IpValue Sqrt(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            //if parameter is double
            if (args[0].Type == TDataType.dtNumber)
            {
                // The number is made complex so that a negative input such as -4 gives a complex
                // root instead of NaN. A result with no imaginary part comes back as a plain
                // number.
                var value = new Complex(args[0].DoubleValue, 0);
                return GetComplexValue(Mathematic.Formulas.Sqrt(value));
            }

            //if parameter is imaginary
            if (args[0].Type == TDataType.dtComplexPair)
            {
                // Complex input uses the complex Sqrt and is collapsed the same way.
                return GetComplexValue(Mathematic.Formulas.Sqrt(args[0].ComplexNumber));
            }

            //if parameter is waveform
            if (args[0].Type == TDataType.dtTrace)
            {
                // A waveform keeps its waveform type.
                return new IpValue(Mathematic.Formulas.Sqrt(args[0].WaveformValue));
            }

            // The array branches use the Is* flags and do not check Type == dtArray, unlike Abs
            // and Neg.
            if(args[0].IsDoubleArray)
            {
                return new IpValue(Mathematic.Formulas.Sqrt(args[0].DoubleArray));
            }
            else if (args[0].IsComplexArray)
            {
                return new IpValue(Mathematic.Formulas.Sqrt(args[0].ComplexArray));
            }
            else if (args[0].IsMultidimensionalArray)
            {
                return new IpValue(Mathematic.Formulas.Sqrt(args[0].Array));
            }
            else if (args[0].IsMultidimensionalComplexArray)
            {
                // Multidimensional complex arrays use the same Array property and the same Sqrt
                // overload as real multidimensional arrays.
                return new IpValue(Mathematic.Formulas.Sqrt(args[0].Array));
            }

            // Strings, chars and other kinds have no square root here.
            throw new InvalidOperationException();

        }

        /// <summary>
        /// Integrate
        /// </summary>
        /// <param name="args">args[0] - waveform</param>
        /// <returns>integrated values</returns>
        public static IpValue Integrate(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].Type == TDataType.dtTrace)
            {
                // Integration is only defined for waveforms. The method itself is in
                // Formulas.Integrate.
                return new IpValue(Mathematic.Formulas.Integrate(args[0].WaveformValue));
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Diferentiate
        /// </summary>
        /// <param name="args">args[0] - waveform</param>
        /// <returns>differentiated values</returns>
        public static IpValue Differentiate(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].Type == TDataType.dtTrace)
            {
                // Differentiation is likewise only for waveforms and is delegated to
                // Formulas.Differentiate.
                return new IpValue(Mathematic.Formulas.Differentiate(args[0].WaveformValue));
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// getFiles
        /// </summary>
        /// <param name="args">
        ///     args[0] - path of directory
        ///     args[1] - file filter
        /// </param>
        /// <returns>multidimensional array of file names</returns>
        public static IpValue GetFiles(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string[] files = null;
            string path = args[0].StringValue;
            //add current working directory
            path = ctx.ExtendFilePath(path, false);
            
            // The filter is applied only when exactly two arguments are given. With one argument,
            // every file is listed.
            if (args.Length == 2)
            {
                var filter = args[1].StringValue;

                if (files == null)
                {
                    // The search pattern uses Directory.GetFiles wildcards such as "*.csv". A
                    // directory that does not exist throws DirectoryNotFoundException.
                    files = Directory.GetFiles(Path.GetFullPath(path), filter);
                }
            }
            else
            {
                if (files == null)
                {
                    files = Directory.GetFiles(Path.GetFullPath(path));
                }
            }
            
            List<string> l = new List<string>(files);
            // The names are reordered with NaturalSortComparer, not the order the file system
            // returns.
            l.Sort(new NaturalSortComparer<string>());

            // The sorted full paths are returned as a one-dimensional string VirtualArray.
            return new IpValue(new VirtualArray<string>(l.ToArray()));
        }


        /// <summary>
        /// getFileInfo
        /// example value "creationTime: 3/16/2016 5:10:37 PM
        ///                creationTimeUtc: 3/17/2016 3:10:37 AM
        ///                isReadOnly: False
        ///                isHidden: False
        ///                isDirectory: False
        ///                isOffline: False
        ///                isCompressed: False
        ///                isEncrypted: False
        ///                isNormal: False
        ///                lastAccessTime: 3/16/2016 5:10:38 PM
        ///                lastAccessTimeUtc: 3/17/2016 3:10:38 AM
        ///                lastWriteTime: 3/16/2016 5:10:37 PM
        ///                lastWriteTimeUtc: 3/17/2016 3:10:37 AM
        ///                sizeInBytes: 98998048
        ///                extension: .ebd
        ///                name: 2016-2-18_160436.ebd
        ///                directoryName: C:\Data\Calibration 1
        ///                fullName: C:\Data\Calibration 1\2016-2-18_160436.ebd"
        /// </summary>
        /// <param name="args">
        ///     args[0] - path of file
        /// </param>
        /// <returns>dictionary of file properties</returns>
        public static IpValue GetFileInfo(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var path = args[0].StringValue;
            // Relative paths are resolved through the context before FileInfo is built.
            path = ctx.ExtendFilePath(path, false);
            
            // Building a FileInfo does not require the file to exist. For a missing file, the
            // Length read below throws FileNotFoundException.
            var fileInfo = new FileInfo(path);

            //create a dictionary with all fileInfo properties
            Dictionary<object, IpValue> dictinary = new Dictionary<object, IpValue>();
            // Each DateTime, bool, double and string value becomes an IpValue through implicit
            // conversion. Dictionary.Add throws on a repeated key, so every entry needs its own
            // name.
            dictinary.Add("creationTime", fileInfo.CreationTime);
            dictinary.Add("creationTimeUtc", fileInfo.CreationTimeUtc);
            dictinary.Add("isReadOnly", fileInfo.IsReadOnly);
            // Each attribute flag is tested by masking its bit, so isHidden is true whenever the
            // Hidden bit is set, whatever other bits are set.
            dictinary.Add("isHidden", (fileInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden);
            dictinary.Add("isDirectory", (fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory);
            dictinary.Add("isOffline", (fileInfo.Attributes & FileAttributes.Offline) == FileAttributes.Offline);
            dictinary.Add("isCompressed", (fileInfo.Attributes & FileAttributes.Compressed) == FileAttributes.Compressed);
            dictinary.Add("isEncrypted", (fileInfo.Attributes & FileAttributes.Encrypted) == FileAttributes.Encrypted);
            // Windows reports Normal only for a file with no other attributes, so a file with, for
            // example, the Archive bit set gives isNormal false.
            dictinary.Add("isNormal", (fileInfo.Attributes & FileAttributes.Normal) == FileAttributes.Normal);
            dictinary.Add("lastAccessTime", fileInfo.LastAccessTime);
            dictinary.Add("lastAccessTimeUtc", fileInfo.LastAccessTimeUtc);
            dictinary.Add("lastWriteTime", fileInfo.LastWriteTime);
            dictinary.Add("lastWriteTimeUtc", fileInfo.LastWriteTimeUtc);
            // Length is a long and is stored as a double to match the other formula numbers. Sizes
            // above 2^53 bytes would lose precision.
            dictinary.Add("sizeInBytes", (double)fileInfo.Length);
            dictinary.Add("extension", fileInfo.Extension);
            dictinary.Add("name", fileInfo.Name);
            dictinary.Add("directoryName", fileInfo.DirectoryName);
            // At return, the whole dictionary is turned into a single IpValue by implicit
            // conversion.
            dictinary.Add("fullName", fileInfo.FullName);

            //return an IpValue which is a dictionary
            return dictinary;
        }

        /// <summary>
        /// GetNewestFile function
        /// </summary>
        /// <param name="args">
        /// args[0] - path of direcoty
        /// args[1] - File extension
        /// </param>
        public static IpValue GetNewestFile(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var path = args[0].StringValue;

            // The directory path is resolved through the context before it is listed.
            path = ctx.ExtendFilePath(path, false);
            // Listing this directory later throws DirectoryNotFoundException if it does not exist.
            var di = new DirectoryInfo(path);

            string[] filter = null;
            // The optional second argument can hold several patterns separated by '|':
            // "*.csv|*.txt" becomes two patterns, each searched on its own.
            if (args.Length >= 2)
            {
                var temp = args[1].StringValue;
                if (temp.Contains('|'))
                {
                    filter = temp.Split('|');
                }
                else
                {
                    filter = new string[] { temp };
                }
            }
			
			var filteredFiles = new List<FileInfo>();
            if (filter != null)
            {
                for (int i = 0; i < filter.Length; i++)
				{
					string item = filter[i];
                    // Matches from all patterns are gathered into one list. A file matched by two
                    // patterns appears twice, which does not change the result because only the
                    // newest one is picked.
                    var t = di.GetFiles(item).OrderByDescending(f => f.LastWriteTime);
					filteredFiles.AddRange(t);
				}
            }
            else
            {
                // With no pattern, every file in the directory is a candidate. Subdirectories are
                // not searched.
                filteredFiles.AddRange(di.GetFiles());
            }

            // Picks the file with the latest LastWriteTime. OrderByDescending is stable, so among
            // equal times the first file gathered wins.
            var f1 = filteredFiles.OrderByDescending(f => f.LastWriteTime).FirstOrDefault();

            // An empty result gives the empty string instead of null. The full path string becomes
            // an IpValue through implicit conversion.
            return f1 != null ? f1.FullName : "";
        }

        /// <summary>
        /// The second argument sets the digit count, which defaults to 3. The path is resolved
        /// through the context, and both are handed to FileHelper.IncrementFileName.
        /// </summary>
        public static IpValue IncrementFileName(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
			var path = args[0].StringValue;
			int digitCount = 3;
			if (args.Length >=2)
			{
				// Only a second argument overrides the default of 3. Any further arguments are
				// ignored.
				digitCount = args[1].IntValue;
			}
            path = ctx.ExtendFilePath(path, false);

            // The context's IncrementedFiles collection is passed along with the path and digit
            // count, so the helper receives state that lasts across calls made with the same
            // context.
            var incrementedFile = Solrilor.Utils.FileHelper.IncrementFileName(path,ctx.IncrementedFiles, digitCount);

            return incrementedFile;
        }
    }
}
