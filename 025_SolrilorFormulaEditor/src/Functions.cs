/*
 * Implements the arithmetic operator functions the formula editor calls for arrays, complex
 * numbers, waveforms and spectrum curves. Every function shares one signature (context, assignment
 * variable name, argument array) and picks its branch by testing the kinds of args[0] and args[1]
 * in order. The first matching pair wins, so complex-array pairs are settled before plain double
 * arrays. Work is handed to Signal, ArrayHelper, VirtualArray or the operators of IpValue,
 * Waveform and WaveformFFT, or is done inline for complex pairs. A combination no branch covers
 * ends in InvalidOperationException, and no shown function reads ctx or AssingmentVar.
 */
using Solrilor.FormulaInterface;
using Solrilor.SignalProcessing;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.Utils;
using System;
using System.Numerics;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Holds all the functions implemented for the
    /// FormulaEditor.
    /// </summary>
    public static partial class Functions
    {
        #region private members

        /// <summary>
        /// Representation for 0<=>Booleans.False
        /// </summary>
        internal const double BooleanFalse = 0d;

        /// <summary>
        /// Representation for 1<=>Booleans.True
        /// </summary>
        internal const double BooleanTrue = 1d;

        /// <summary>
        /// Code type for Bessel
        /// </summary>
        private const double codeBessel = 1.0;

        /// <summary>
        /// Code type for Butterworth
        /// </summary>
        private const double codeButter = 2.0;

        /// <summary>
        /// Code type for Chebyshev
        /// </summary>
        private const double codeCheby = 3.0;

        #endregion private members

        #region computational functions

        /// <summary>
        /// Computes the sum of two arrays
        /// </summary>
        /// <returns>sum vector</returns>
        public static IpValue AddArray(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            //special case if both arguments are complex vectors.
            //Complex vectors only computible if written dimension equals.
            if (args[0].IsComplexArray && args[1].IsComplexArray)
            {
                // Two complex arrays must match in Length. A 4-element array and a 5-element array
                // raise an EvalError with the editor's length message and never reach the IpValue
                // + operator.
                if (args[0].Length != args[1].Length)
                {
                    throw new EvalError(Solrilor.FormulaEditor.FormulaEditor.ComplexArrayNotSameLength);
                }
                // With equal lengths the sum is left to IpValue's own + operator, which the
                // remaining complex branches also use.
                return args[0] + args[1];
            }

            // A real number with a complex array, in either order, goes through the same operator.
            // No length check applies here because only one side is an array.
            if (args[0].IsNumber && args[1].IsComplexArray)
            {
                return args[0] + args[1];
            }

            if (args[0].IsComplexArray && args[1].IsNumber)
            {
                return args[0] + args[1];
            }

            // A complex scalar with a complex array also uses the IpValue operator. These mixed
            // branches are tested ahead of the double-array branches, so they take precedence when
            // an operand's flags would match both.
            if (args[0].IsComplexArray && args[1].IsComplex)
            {
                return args[0] + args[1];
            }

            if (args[0].IsComplex && args[1].IsComplexArray)
            {
                return args[0] + args[1];
            }
            //end special case complex vectors

            if (args[0].IsDoubleArray && args[1].IsDoubleArray)
            {
                // Two real arrays go to Signal.Add. This branch checks no lengths itself, so any
                // length rule is Signal's.
                return new IpValue(Signal.Add(args[0].DoubleArray, args[1].DoubleArray));
            }
            if (args[0].IsDoubleArray && args[1].IsNumber)
            {
                // The array-first and number-first cases call separate Signal.Add overloads, so
                // operands reach Signal in the order they were written.
                return new IpValue(Signal.Add(args[0].DoubleArray, args[1].DoubleValue));
            }
            if (args[0].IsNumber && args[1].IsDoubleArray)
            {
                return new IpValue(Signal.Add(args[0].DoubleValue, args[1].DoubleArray));
            }

            // A real array with a complex scalar goes to IpValue's + operator rather than Signal,
            // because the Signal calls in this method take only doubles.
            if (args[0].IsDoubleArray && args[1].IsComplex)
            {
                return args[0] + args[1];
            }

            if (args[0].IsComplex && args[1].IsDoubleArray)
            {
                return args[0] + args[1];
            }

            // For string arrays + means concatenation: ConcatenateStringArrays joins the two
            // arrays, with its flag set to true.
            if (args[0].IsStringArray && args[1].IsStringArray)
            {
                return new IpValue(ConcatenateStringArrays(args[0].StringArray, args[1].StringArray, true));
            }
            if (args[0].IsStringArray && args[1].IsNumber)
            {
                // The number is turned into text with double.ToString(), which formats with the
                // current culture, so 1.5 can appear as "1,5" on some systems.
                return new IpValue(ConcatenateArrayAndValue(args[0].StringArray, args[1].DoubleValue.ToString(), true));
            }
            if (args[0].IsNumber && args[1].IsStringArray)
            {
                // The string array is passed first in both number cases. The last argument is true
                // when the array was the left operand and false when the number was, and it is the
                // only record of the original order.
                return new IpValue(ConcatenateArrayAndValue(args[1].StringArray, args[0].DoubleValue.ToString(), false));
            }

            if (args[0].IsMultidimensionalArray && args[1].IsMultidimensionalArray)
            {
                // Two multidimensional arrays are added by ArrayHelper.Addition, and the
                // System.Array it returns is wrapped back into an IpValue.
                Array tmp = ArrayHelper.Addition(args[0].Array, args[1].Array);
                return new IpValue(tmp);
            }
            if (args[0].IsMultidimensionalArray && args[1].IsNumber)
            {
                Array tmp = ArrayHelper.Addition(args[0].Array, args[1].DoubleValue);
                return new IpValue(tmp);
            }
            if (args[0].IsNumber && args[1].IsMultidimensionalArray)
            {
                // With the number on the left, the operands are swapped so the array-first
                // Addition overload can be reused. This is correct only because addition is
                // commutative: 2 + A equals A + 2.
                Array tmp = ArrayHelper.Addition(args[1].Array, args[0].DoubleValue);
                return new IpValue(tmp);
            }

            if (args[0].IsMultidimensionalArray && args[1].IsComplex)
            {
                // A complex scalar is added through the Complex overload, using the
                // System.Numerics.Complex value of that operand.
                Array tmp = ArrayHelper.Addition(args[0].Array, args[1].ComplexNumber);
                return new IpValue(tmp);
            }
            if (args[0].IsComplex && args[1].IsMultidimensionalArray)
            {
                // The same swap as for a real number is used here, again relying on z + A
                // equalling A + z.
                Array tmp = ArrayHelper.Addition(args[1].Array, args[0].ComplexNumber);
                return new IpValue(tmp);
            }

            // Reached when no pair matches, such as a string array paired with a multidimensional
            // array.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Computes the difference vector of two arrays
        /// </summary>
        /// <returns>difference vector</returns>
        public static IpValue SubtractArray(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            //special case if both arguments are complex vectors.
            //complex vectors only computible if written dimension equals.
            if (args[0].IsComplexArray && args[1].IsComplexArray)
            {
                // Unequal complex arrays raise EvalError before any subtraction is attempted,
                // following the same length rule as in addition.
                if (args[0].Length != args[1].Length)
                {
                    throw new EvalError(Solrilor.FormulaEditor.FormulaEditor.ComplexArrayNotSameLength);
                }
                return args[0] - args[1];
            }

            // Operands are kept as args[0] - args[1] in every complex branch, since subtraction is
            // not commutative.
            if (args[0].IsNumber && args[1].IsComplexArray)
            {
                return args[0] - args[1];
            }

            if (args[0].IsComplexArray && args[1].IsNumber)
            {
                return args[0] - args[1];
            }

            if (args[0].IsComplexArray && args[1].IsComplex)
            {
                return args[0] - args[1];
            }

            if (args[0].IsComplex && args[1].IsComplexArray)
            {
                return args[0] - args[1];
            }
            //end special case complex vectors

            if (args[0].IsDoubleArray && args[1].IsDoubleArray)
            {
                // Signal.Subtract has separate array-array, array-double and double-array
                // overloads, so 10 - A and A - 10 reach different overloads and keep their signs.
                return new IpValue(Signal.Subtract(args[0].DoubleArray, args[1].DoubleArray));
            }
            if (args[0].IsDoubleArray && args[1].IsNumber)
            {
                return new IpValue(Signal.Subtract(args[0].DoubleArray, args[1].DoubleValue));
            }
            if (args[0].IsNumber && args[1].IsDoubleArray)
            {
                return new IpValue(Signal.Subtract(args[0].DoubleValue, args[1].DoubleArray));
            }

            if (args[0].IsDoubleArray && args[1].IsComplex)
            {
                // Subtraction with a complex scalar and a real array is delegated to IpValue's -
                // operator, in written order.
                return args[0] - args[1];
            }

            if (args[0].IsComplex && args[1].IsDoubleArray)
            {
                return args[0] - args[1];
            }

            // Unlike AddArray, this method has no string-array branches, so subtracting string
            // arrays falls through to the final exception.
            if (args[0].IsMultidimensionalArray && args[1].IsMultidimensionalArray)
            {
                Array tmp = ArrayHelper.Subtraction(args[0].Array, args[1].Array);
                return new IpValue(tmp);
            }
            if (args[0].IsMultidimensionalArray && args[1].IsNumber)
            {
                Array tmp = ArrayHelper.Subtraction(args[0].Array, args[1].DoubleValue);
                return new IpValue(tmp);
            }
            if (args[0].IsNumber && args[1].IsMultidimensionalArray)
            {
                // The number stays on the left and a dedicated Subtraction(double, Array) overload
                // is used. Swapping the operands as AddArray does would flip the sign of every
                // result.
                Array tmp = ArrayHelper.Subtraction(args[0].DoubleValue, args[1].Array);
                return new IpValue(tmp);
            }

            if (args[0].IsMultidimensionalArray && args[1].IsComplex)
            {
                Array tmp = ArrayHelper.Subtraction(args[0].Array, args[1].ComplexNumber);
                return new IpValue(tmp);
            }
            if (args[0].IsComplex && args[1].IsMultidimensionalArray)
            {
                // A complex minus an array likewise uses its own overload, so the complex value
                // remains the minuend.
                Array tmp = ArrayHelper.Subtraction(args[0].ComplexNumber, args[1].Array);
                return new IpValue(tmp);
            }


            // Any kind pair not handled above ends here.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Computing the multiplication of two arrays
        /// </summary>
        /// <returns>the result of the multiplication</returns>
        public static IpValue MultiplyArray(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            //special case if both arguments are complex vectors.
            //complex vectors only computible if written dimension equals.
            if (args[0].IsComplexArray && args[1].IsComplexArray)
            {
                // Element counts of two complex arrays are compared before the IpValue * operator
                // runs. A mismatch raises EvalError.
                if (args[0].Length != args[1].Length)
                {
                    throw new EvalError(Solrilor.FormulaEditor.FormulaEditor.ComplexArrayNotSameLength);
                }
                return args[0] * args[1];
            }

            if (args[0].IsNumber && args[1].IsComplexArray)
            {
                return args[0] * args[1];
            }

            if (args[0].IsComplexArray && args[1].IsNumber)
            {
                return args[0] * args[1];
            }

            if (args[0].IsComplexArray && args[1].IsComplex)
            {
                return args[0] * args[1];
            }

            if (args[0].IsComplex && args[1].IsComplexArray)
            {
                return args[0] * args[1];
            }
            //end special case complex vectors

            if (args[0].IsDoubleArray && args[1].IsDoubleArray)
            {
                // Real arrays go to Signal.Multiply. As in AddArray, the array-number and
                // number-array cases use distinct overloads.
                return new IpValue(Signal.Multiply(args[0].DoubleArray, args[1].DoubleArray));
            }
            if (args[0].IsDoubleArray && args[1].IsNumber)
            {
                return new IpValue(Signal.Multiply(args[0].DoubleArray, args[1].DoubleValue));
            }
            if (args[0].IsNumber && args[1].IsDoubleArray)
            {
                return new IpValue(Signal.Multiply(args[0].DoubleValue, args[1].DoubleArray));
            }

            if (args[0].IsDoubleArray && args[1].IsComplex)
            {
                return args[0] * args[1];
            }

            if (args[0].IsComplex && args[1].IsDoubleArray)
            {
                return args[0] * args[1];
            }

            if (args[0].IsMultidimensionalArray && args[1].IsMultidimensionalArray)
            {
                Array tmp = ArrayHelper.Multiplication(args[0].Array, args[1].Array);
                return new IpValue(tmp);
            }
            if (args[0].IsMultidimensionalArray && args[1].IsNumber)
            {
                Array tmp = ArrayHelper.Multiplication(args[0].Array, args[1].DoubleValue);
                return new IpValue(tmp);
            }
            if (args[0].IsNumber && args[1].IsMultidimensionalArray)
            {
                // The number-first multidimensional case swaps operands into the array-first
                // overload, relying on 3 · A being equal to A · 3.
                Array tmp = ArrayHelper.Multiplication(args[1].Array, args[0].DoubleValue);
                return new IpValue(tmp);
            }

            if (args[0].IsMultidimensionalArray && args[1].IsComplex)
            {
                Array tmp = ArrayHelper.Multiplication(args[0].Array, args[1].ComplexNumber);
                return new IpValue(tmp);
            }
            if (args[0].IsComplex && args[1].IsMultidimensionalArray)
            {
                // The complex-first case swaps in the same way, which holds because complex
                // multiplication is commutative.
                Array tmp = ArrayHelper.Multiplication(args[1].Array, args[0].ComplexNumber);
                return new IpValue(tmp);
            }

            // Pairs outside the listed kinds, for example string arrays, end in this exception.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Computing the division of two arrays
        /// </summary>
        /// <returns>the result of the division</returns>
        public static IpValue DivideArray(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            //special case if both arguments are complex vectors.
            //complex vectors only computible if written dimension equals.
            if (args[0].IsComplexArray && args[1].IsComplexArray)
            {
                // Two complex arrays of different Length raise EvalError before the IpValue /
                // operator is reached.
                if (args[0].Length != args[1].Length)
                {
                    throw new EvalError(Solrilor.FormulaEditor.FormulaEditor.ComplexArrayNotSameLength);
                }
                return args[0] / args[1];
            }

            if (args[0].IsNumber && args[1].IsComplexArray)
            {
                return args[0] / args[1];
            }

            if (args[0].IsComplexArray && args[1].IsNumber)
            {
                return args[0] / args[1];
            }

            if (args[0].IsComplexArray && args[1].IsComplex)
            {
                return args[0] / args[1];
            }

            if (args[0].IsComplex && args[1].IsComplexArray)
            {
                return args[0] / args[1];
            }
            //end special case complex vectors

            if (args[0].IsDoubleArray && args[1].IsDoubleArray)
            {
                // This method does no zero check on the divisor; what a zero divisor yields is
                // decided inside Signal.Divide.
                return new IpValue(Signal.Divide(args[0].DoubleArray, args[1].DoubleArray));
            }
            if (args[0].IsDoubleArray && args[1].IsNumber)
            {
                return new IpValue(Signal.Divide(args[0].DoubleArray, args[1].DoubleValue));
            }
            if (args[0].IsNumber && args[1].IsDoubleArray)
            {
                // A number divided by an array, such as 1 / A, needs its own overload because
                // division is not commutative.
                return new IpValue(Signal.Divide(args[0].DoubleValue, args[1].DoubleArray));
            }

            if (args[0].IsDoubleArray && args[1].IsComplex)
            {
                return args[0] / args[1];
            }

            if (args[0].IsComplex && args[1].IsDoubleArray)
            {
                return args[0] / args[1];
            }

            if (args[0].IsMultidimensionalArray && args[1].IsMultidimensionalArray)
            {
                Array tmp = ArrayHelper.Division(args[0].Array, args[1].Array);
                return new IpValue(tmp);
            }
            if (args[0].IsMultidimensionalArray && args[1].IsNumber)
            {
                Array tmp = ArrayHelper.Division(args[0].Array, args[1].DoubleValue);
                return new IpValue(tmp);
            }
            if (args[0].IsNumber && args[1].IsMultidimensionalArray)
            {
                // Division(double, Array) keeps the number as the dividend. Swapping the operands
                // here would compute A / 2 instead of 2 / A.
                Array tmp = ArrayHelper.Division(args[0].DoubleValue, args[1].Array);
                return new IpValue(tmp);
            }

            if (args[0].IsMultidimensionalArray && args[1].IsComplex)
            {
                Array tmp = ArrayHelper.Division(args[0].Array, args[1].ComplexNumber);
                return new IpValue(tmp);
            }
            if (args[0].IsComplex && args[1].IsMultidimensionalArray)
            {
                // The complex scalar is kept as the dividend through its own overload, for the
                // same reason.
                Array tmp = ArrayHelper.Division(args[0].ComplexNumber, args[1].Array);
                return new IpValue(tmp);
            }

            // Kinds not listed above, such as string arrays, are not divisible here and throw.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Computing the modulo of two arrays
        /// </summary>
        /// <returns>the result of the modulo operation</returns>
        public static IpValue ModuloArray(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Modulo has no complex form. The complex-array combinations tested here raise
            // NotSupportedException with the editor's message before any computation.
            if (args[0].IsComplexArray && args[1].IsComplexArray)
            {
                throw new NotSupportedException(Solrilor.FormulaEditor.FormulaEditor.ModuloNotSupportedComplex);
            }

            if (args[0].IsNumber && args[1].IsComplexArray)
            {
                throw new NotSupportedException(Solrilor.FormulaEditor.FormulaEditor.ModuloNotSupportedComplex);
            }

            if (args[0].IsComplexArray && args[1].IsNumber)
            {
                throw new NotSupportedException(Solrilor.FormulaEditor.FormulaEditor.ModuloNotSupportedComplex);
            }

            if (args[0].IsDoubleArray && args[1].IsDoubleArray)
            {
                // Real arrays and numbers go to Signal.Modulo in written order, through three
                // overloads as in the other arithmetic functions.
                return new IpValue(Signal.Modulo(args[0].DoubleArray, args[1].DoubleArray));
            }
            if (args[0].IsDoubleArray && args[1].IsNumber)
            {
                return new IpValue(Signal.Modulo(args[0].DoubleArray, args[1].DoubleValue));
            }
            if (args[0].IsNumber && args[1].IsDoubleArray)
            {
                return new IpValue(Signal.Modulo(args[0].DoubleValue, args[1].DoubleArray));
            }

            if (args[0].IsMultidimensionalArray && args[1].IsMultidimensionalArray)
            {
                Array tmp = ArrayHelper.Modulo(args[0].Array, args[1].Array);
                return new IpValue(tmp);
            }
            if (args[0].IsMultidimensionalArray && args[1].IsNumber)
            {
                Array tmp = ArrayHelper.Modulo(args[0].Array, args[1].DoubleValue);
                return new IpValue(tmp);
            }
            if (args[0].IsNumber && args[1].IsMultidimensionalArray)
            {
                // Modulo(double, Array) keeps the number as the dividend, so 7 mod A is not turned
                // into A mod 7.
                Array tmp = ArrayHelper.Modulo(args[0].DoubleValue, args[1].Array);
                return new IpValue(tmp);
            }

            // Pairs that have no modulo branch above, such as string arrays, end here.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Computing the power of two arrays
        /// </summary>
        /// <returns>the result of the power operation</returns>
        public static IpValue PowerArray(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Any operand that is a complex array sends the pair to IpValue's ^ operator, whatever
            // the other operand's kind. On IpValue, ^ is a type-specific operator, not C#'s
            // integer exclusive-or.
            if (args[0].IsComplexArray || args[1].IsComplexArray)
            {
                return args[0] ^ args[1];
            }

            if (args[0].IsNumber && args[1].IsComplexArray)
            {
                return args[0] ^ args[1];
            }

            if (args[0].IsComplexArray && args[1].IsNumber)
            {
                return args[0] ^ args[1];
            }

            if (args[0].IsComplexArray && args[1].IsComplex)
            {
                return args[0] ^ args[1];
            }

            if (args[0].IsComplex && args[1].IsComplexArray)
            {
                return args[0] ^ args[1];
            }

            if (args[0].IsDoubleArray && args[1].IsDoubleArray)
            {
                // This is the only shown function that checks real-array lengths itself. Arrays of
                // 3 and 4 elements raise ArgumentException before Signal.Power runs.
                if (args[0].DoubleArray.Length != args[1].DoubleArray.Length)
                {
                    throw new ArgumentException("Arrays have not the same length");
                }

                return new IpValue(Signal.Power(args[0].DoubleArray, args[1].DoubleArray));
            }
            if (args[0].IsDoubleArray && args[1].IsNumber)
            {
                // Base and exponent keep their written positions. Power(array, double) and
                // Power(double, array) are distinct calls because a^b generally differs from b^a.
                return new IpValue(Signal.Power(args[0].DoubleArray, args[1].DoubleValue));
            }
            if (args[0].IsNumber && args[1].IsDoubleArray)
            {
                return new IpValue(Signal.Power(args[0].DoubleValue, args[1].DoubleArray));
            }

            if (args[0].IsDoubleArray && args[1].IsComplex)
            {
                // A real array with a complex scalar is raised through IpValue's ^ operator, in
                // either order.
                return args[0] ^ args[1];
            }

            if (args[0].IsComplex && args[1].IsDoubleArray)
            {
                return args[0] ^ args[1];
            }

            if (args[0].IsMultidimensionalArray && args[1].IsMultidimensionalArray)
            {
                // Multidimensional powers go to ArrayHelper.Power, and the returned System.Array
                // is wrapped in a new IpValue.
                Array tmp = ArrayHelper.Power(args[0].Array, args[1].Array);
                return new IpValue(tmp);
            }
            if (args[0].IsMultidimensionalArray && args[1].IsNumber)
            {
                Array tmp = ArrayHelper.Power(args[0].Array, args[1].DoubleValue);
                return new IpValue(tmp);
            }
            if (args[0].IsNumber && args[1].IsMultidimensionalArray)
            {
                // Power(double, Array) keeps the number as the base, so 2 ^ A is not computed as A
                // ^ 2.
                Array tmp = ArrayHelper.Power(args[0].DoubleValue, args[1].Array);
                return new IpValue(tmp);
            }

            if (args[0].IsMultidimensionalArray && args[1].IsComplex)
            {
                Array tmp = ArrayHelper.Power(args[0].Array, args[1].ComplexNumber);
                return new IpValue(tmp);
            }
            if (args[0].IsComplex && args[1].IsMultidimensionalArray)
            {
                // A complex base with an array exponent uses the Complex-first overload, again
                // without swapping operands.
                Array tmp = ArrayHelper.Power(args[0].ComplexNumber, args[1].Array);
                return new IpValue(tmp);
            }

            // Any kind pair not handled above ends here.
            throw new InvalidOperationException();
        }


        /// <summary>
        /// Adding a complex number -> addition of two complex numbers
        /// or addition with a real/reciprocal number
        /// </summary>
        /// <returns>result of the addition</returns>
        public static IpValue AddComplexNumber(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // This method tests the exact Type enum rather than the Is* flags. A number plus a
            // complex pair adds only to the real part: 2 + (1 + 3i) = 3 + 3i.
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtComplexPair)
            {
                return new IpValue(args[0].DoubleValue + args[1].Real, args[1].Imaginary);
            }
            if (args[0].Type == TDataType.dtComplexPair && args[1].Type == TDataType.dtNumber)
            {
                // When the complex pair comes first, its imaginary part is carried over unchanged.
                return new IpValue(args[0].Real + args[1].DoubleValue, args[0].Imaginary);
            }
            if (args[0].Type == TDataType.dtComplexPair && args[1].Type == TDataType.dtComplexPair)
            {
                // Two complex pairs add part by part: (1 + 2i) + (3 - 1i) = 4 + 1i.
                return new IpValue(args[0].Real + args[1].Real, args[0].Imaginary + args[1].Imaginary);
            }

            // Other Type combinations, including two plain numbers, are not handled here and
            // throw.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Subtracting a complex number -> difference of two complex numbers
        /// or difference with a real/reciprocal number
        /// </summary>
        /// <returns>result of the difference</returns>
        public static IpValue SubtractComplexNumber(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtComplexPair)
            {
                // Number minus complex negates the divisor's imaginary part: 5 - (2 + 3i) gives
                // real 5 - 2 = 3 and imaginary -3.
                return new IpValue(args[0].DoubleValue - args[1].Real, -args[1].Imaginary);
            }
            if (args[0].Type == TDataType.dtComplexPair && args[1].Type == TDataType.dtNumber)
            {
                // Complex minus number changes only the real part; the imaginary part passes
                // through.
                return new IpValue(args[0].Real - args[1].DoubleValue, args[0].Imaginary);
            }
            if (args[0].Type == TDataType.dtComplexPair && args[1].Type == TDataType.dtComplexPair)
            {
                // Two complex pairs subtract part by part, with the first argument as the minuend.
                return new IpValue(args[0].Real - args[1].Real, args[0].Imaginary - args[1].Imaginary);
            }

            // Any other Type combination ends here.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Negates an Ivalue array
        /// </summary>
        /// <returns>the negated arrays</returns>
        public static IpValue NegateArray(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Real arrays are negated through VirtualArray<double>.Unary with a negating lambda,
            // and its result is returned as the function's IpValue.
            if (args[0].IsDoubleArray)
            {
                return VirtualArray<double>.Unary(args[0].DoubleArray, (value => (-value)));
            }
            if (args[0].IsComplexArray)
            {
                // System.Numerics.Complex negation flips both parts, so an element 1 - 2i becomes
                // -1 + 2i.
                return VirtualArray<Complex>.Unary(args[0].ComplexArray, (value => (-value)));
            }
            if (args[0].IsMultidimensionalArray)
            {
                // Multidimensional arrays are negated by ArrayHelper.Negate and wrapped in a new
                // IpValue.
                return new IpValue(ArrayHelper.Negate(args[0].Array));
            }

            // Only args[0] is read. Any kind not listed above, such as a single plain number,
            // throws.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Negates a complex number
        /// </summary>
        /// <returns>the negated complex number</returns>
        public static IpValue NegateComplexNumber(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // No Type check is made: Real and Imaginary are read and both negated, so 3 - 4i
            // becomes -3 + 4i. Callers must route only complex pairs here.
            return new IpValue(-args[0].Real, -args[0].Imaginary);
        }

        /// <summary>
        /// Multiplying a complex number -> multiplication of two complex numbers
        /// or multiplying with a real/reciprocal number
        /// </summary>
        /// <returns>the result of the multiplication</returns>
        public static IpValue MultiplyComplexNumber(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // A real factor scales both parts: 2 · (1 + 3i) = 2 + 6i. The same applies when the
            // number is on the right.
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtComplexPair)
            {
                return new IpValue(args[0].DoubleValue * args[1].Real, args[0].DoubleValue * args[1].Imaginary);
            }
            if (args[0].Type == TDataType.dtComplexPair && args[1].Type == TDataType.dtNumber)
            {
                return new IpValue(args[0].Real * args[1].DoubleValue, args[0].Imaginary * args[1].DoubleValue);
            }
            if (args[0].Type == TDataType.dtComplexPair && args[1].Type == TDataType.dtComplexPair)
            {
                // (a + bi)(c + di) = (ac - bd) + (ad + bc)i, and the (-1.0) factor supplies the
                // minus that comes from i² = -1. For (1 + 2i)(3 + 4i), real = 3 - 8 = -5 and
                // imaginary = 4 + 6 = 10.
                double real = args[0].Real * args[1].Real + (-1.0) * args[0].Imaginary * args[1].Imaginary;
                double imag = args[0].Real * args[1].Imaginary + args[0].Imaginary * args[1].Real;
                return new IpValue(real, imag);
            }

            // Other Type combinations, including two plain numbers, are rejected here.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Dividing a complex number -> division of two complex numbers
        /// or division with a real/reciprocal number
        /// </summary>
        /// <returns>the result of the division</returns>
        public static IpValue DivisionComplexNumber(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtComplexPair)
            {
                // Number over complex multiplies the number by the divisor's conjugate, then
                // divides by the divisor's squared magnitude. For 2 / (1 + 1i), tmpConjugate = 2 -
                // 2i, absSquare = 2, and the result is 1 - 1i.
                IpValue tmpConjugate = new IpValue(args[0].DoubleValue * args[1].Real, (args[0].DoubleValue) * (args[1].Imaginary) * (-1.0));
                // absSquare is the squared magnitude of the divisor. A divisor of 0 + 0i makes it
                // 0, and double division then yields infinity or NaN rather than an exception.
                double absSquare = ((args[1].Real) * (args[1].Real) + (args[1].Imaginary) * (args[1].Imaginary));
                return new IpValue((tmpConjugate.Real) / absSquare, (tmpConjugate.Imaginary) / absSquare);
            }
            if (args[0].Type == TDataType.dtComplexPair && args[1].Type == TDataType.dtNumber)
            {
                // Complex over number divides both parts by the number. A zero number likewise
                // produces infinities or NaN, since nothing checks it.
                return new IpValue((args[0].Real) / (args[1].DoubleValue), (args[0].Imaginary) / (args[1].DoubleValue));
            }
            if (args[0].Type == TDataType.dtComplexPair && args[1].Type == TDataType.dtComplexPair)
            {
                // The numerator is multiplied by the conjugate: (a + bi)(c - di) = (ac + bd) + (bc
                // - ad)i. For (1 + 2i) / (3 + 4i), real = 3 + 8 = 11 and imaginary = -4 + 6 = 2.
                IpValue tmpConjugate = new IpValue(((args[0].Real) * (args[1].Real) + (args[0].Imaginary) * (args[1].Imaginary)), ((args[0].Real) * (-1.0) * (args[1].Imaginary) + (args[0].Imaginary) * (args[1].Real)));
                double absSquare = ((args[1].Real) * (args[1].Real) + (args[1].Imaginary) * (args[1].Imaginary));
                // Dividing by absSquare = 9 + 16 = 25 turns the example into 0.44 + 0.08i.
                return new IpValue((tmpConjugate.Real) / absSquare, (tmpConjugate.Imaginary) / absSquare);
            }

            // Any other Type combination ends here.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Add function (+) calculates the sum of two numbers or the sum of two signals
        /// </summary>
        /// <param name="ctx">Evaluation context</param>
        /// <param name="AssingmentVar">Unknown parameter</param>
        /// <param name="args">Array containing two numbers or two signals</param>
        /// <returns>Returns the sum of the two numbers or the sum of two signals</returns>
        public static IpValue Add(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // This method compares the Type enum. Two plain numbers are summed into a new IpValue.
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtNumber)
            {

                return new IpValue((args[0].DoubleValue + args[1].DoubleValue), "");
            }
            if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtNumber)
            {
                // A dtTrace operand holds a Waveform. Adding a number uses Waveform's + operator
                // with the waveform on the left.
                Waveform tmpWaveform = args[0].WaveformValue + args[1].DoubleValue;
                return new IpValue(tmpWaveform, "");
            }
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtTrace)
            {
                // The number-first case uses the double + Waveform operator directly, so the
                // operand order stays as written.
                return new IpValue((args[0].DoubleValue + args[1].WaveformValue), "");
            }
            if (args[0].Type == TDataType.dtTrace && args[1].Type == TDataType.dtTrace)
            {
                // Two traces are combined by Waveform + Waveform. Any alignment of timing or
                // length between them is left to that operator.
                Waveform a = (args[0].WaveformValue);
                Waveform b = (args[1].WaveformValue);
                return new IpValue(a + b, "");
            }

            // Combinations outside numbers and traces, such as a spectrum curve, are rejected
            // here.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Add function (+) calculates the sum of a number and a spectrum curve or of two spectrum curves
        /// </summary>
        /// <param name="ctx">Evaluation context</param>
        /// <param name="AssingmentVar">Unknown parameter</param>
        /// <param name="args">Array containing one spectrum curve and one number or two spectrum curves</param>
        /// <returns>Returns the sum of one spectrum curve and a number or two spectrum curves</returns>
        public static IpValue AddSpectrumCurves(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // A dtTraceSpec operand carries a WaveformFFT. A number is added through WaveformFFT's
            // operators, in either order.
            if (args[0].Type == TDataType.dtTraceSpec && args[1].Type == TDataType.dtNumber)
            {
                return new IpValue((args[0].WaveformFFTValue + args[1].DoubleValue));
            }
            if (args[0].Type == TDataType.dtNumber && args[1].Type == TDataType.dtTraceSpec)
            {
                return new IpValue((args[0].DoubleValue + args[1].WaveformFFTValue));
            }
            // Two spectrum curves are summed by WaveformFFT + WaveformFFT. Unlike in Add, the
            // result is wrapped without a second constructor argument.
            if (args[0].Type == TDataType.dtTraceSpec && args[1].Type == TDataType.dtTraceSpec)
            {
                WaveformFFT a = (args[0].WaveformFFTValue);
                WaveformFFT b = (args[1].WaveformFFTValue);
                return new IpValue(a + b);
            }

            // Plain number pairs and time-domain traces are not handled here and throw.
            throw new InvalidOperationException();
        }
        #endregion // computational functions

        private static DateTime _StartingTime;

    }
}
