/*
 * Slices arrays and lists, copies a structure's marshalled bytes into a byte array, walks arrays
 * of any rank while rendering them as nested brace text, and applies elementwise arithmetic and
 * math functions to arrays of string, double or System.Numerics.Complex. Every arithmetic method
 * follows one path. EvaluateResultType allocates a result array with the operand array's shape and
 * a chosen element type. IterateArray then visits each index of an operand array, and the callback
 * writes the computed value into the result at the same indices. No state is kept between calls;
 * each call allocates its own buffers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Solrilor.Utils
{
    using Numerics = global::System.Numerics;

    /// <summary>
    /// Holds no fields, so every method works only on its arguments. The arithmetic methods return
    /// a newly allocated array rather than changing their inputs.
    /// </summary>
    public static class ArrayHelper
    {
        #region Slicing

        /// <summary>
        ///   Slices an array starting at a given position and taking a given
        ///   number of elements.
        /// </summary>
        public static T[] Slice<T>(this IList<T> source, long start, long length)
        {
            // Copies the list into a fresh array first so the array overload below can apply its
            // clamping; the returned slice is therefore a separate array from the list.
            return Slice(source.ToArray(), start, length);
        }

        /// <summary>Slices an array starting at a given position and taking a given number of elements.</summary>
        public static T[] Slice<T>(T[] source, long start, long length)
        {
            if (source == null) return null;
            // Negative starts are clamped to 0 without shortening length: start -2 with length 3
            // takes elements 0, 1 and 2.
            if (start < 0) start = 0;
            // When the requested range runs past the end, length is cut to what remains. Example:
            // 5 elements, start 3, length 10 gives 3 + 10 - 1 = 12 >= 5, so length becomes 2 and
            // elements 3 and 4 are returned. With start exactly 5 the length becomes 0 and an
            // empty array comes back.
            if (start + length - 1 >= source.Length)
            {
                length = source.Length - start;
            }
            // Reached when start lies beyond the end (start 7 on 5 elements gives length 5 - 7 =
            // -2) or when a negative length was passed in; both return null.
            if (length < 0) return null;
            T[] destination = new T[length];
            // The checks above already satisfy every condition of the strict overload, so its bool
            // result is not needed here.
            Slice(source, start, length, destination);
            return destination;
        }

        /// <summary>
        /// Slices an array starting at a given position and taking a given number of elements.
        /// </summary>
        public static bool Slice<T>(T[] source, long start, long length, T[] destination)
        {
            // Unlike the overload above, this one never adjusts its arguments. Any null or
            // negative argument, a range past the end, or a destination whose length differs from
            // length returns false and leaves destination untouched.
            if (source == null) return false;
            if (destination == null) return false;
            if (destination.Length != length) return false;
            if (start < 0) return false;
            if (length < 0) return false;
            // The last index read is start + length - 1, so it must stay below source.Length.
            // Example: 5 elements, start 2, length 3 reads indices 2, 3 and 4 and passes; length 0
            // at start 5 gives 4 < 5, also passes, and copies nothing.
            if (start + length - 1 >= source.Length) return false;
            // Copies element by element into destination beginning at its index 0, so
            // destination[k] receives source[start + k].
            for (long i = start; i < start + length; i++)
                destination[i - start] = source[i];
            return true;
        }

        /// <summary>
        ///   Slices an array starting at a given position and taking a given
        ///   number of elements.
        /// </summary>
        public static List<T> SliceList<T>(IList<T> source, int start, int length)
        {
            // Returns null instead of clamping for a null source, a negative start or length, or a
            // range past the end. The result alone does not tell these cases apart.
            if (source == null) return null;
            if (start < 0) return null;
            if (length < 0) return null;
            // Same end check as the strict array overload: 5 items, start 3, length 3 gives 3 + 3
            // - 1 = 5 >= 5 and returns null, while start 3, length 2 returns items 3 and 4.
            if (start + length - 1 >= source.Count)
            {
                return null;
            }
            // The result is a new list, so later changes to source do not affect it, though
            // reference-type items are the same objects in both.
            var list = new List<T>();
            for (int i = start; i < start + length; i++)
                list.Add(source[i]);
            return list;
        }

        /// <summary>
        /// Returns a new array holding every n-th element of the source array, starting with the first
        /// </summary>
        public static T[] SkipEach<T>(T[] source, int skip)
        {
            // A zero or negative step returns the same array instance, not a copy, so writes to
            // the result also change source.
            if (skip <= 0) return source;
            // Output length is the ceiling of Length / skip, computed in long so Length + skip - 1
            // cannot overflow int. Example: 10 elements, skip 3 gives (10 + 2) / 3 = 4 slots,
            // filled from indices 0, 3, 6 and 9. An empty source gives an empty result.
            var arr = new T[(int)(((long)source.Length + skip - 1) / skip)];
            for(int i = 0; i < arr.Length; i++)
            {
                // i * skip stays inside source because i is below the ceiling count; in the
                // example the last read is 3 * 3 = 9, the final index of 10 elements.
                arr[i] = source[i * skip];
            }
            return arr;
        }

        /// <summary>
        /// Marshal.SizeOf gives the unmanaged size of the structure's type, which can differ from
        /// its managed size, and the output array has exactly that many bytes.
        /// </summary>
        public static byte[] StructToByteArray(System.Object structure)
        {
            try
            {
                //create byte array
                byte[] byData = new byte[System.Runtime.InteropServices.Marshal.SizeOf(structure)];

                // Pinning stops the garbage collector from moving the byte array while
                // StructureToPtr writes through its raw address.
                System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(byData, System.Runtime.InteropServices.GCHandleType.Pinned);
                // Passing false tells StructureToPtr not to release old contents at the
                // destination first; the buffer was just allocated and holds only zeros.
                System.Runtime.InteropServices.Marshal.StructureToPtr(structure, handle.AddrOfPinnedObject(), false);
                // The pin is released before returning so the array can be moved and collected
                // like any other again.
                handle.Free();
                return byData;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        #endregion

        #region Iterate Array
        /// <summary>
        /// Object-typed extension entry point: the callback receives each element boxed, together
        /// with its indices, and whatever it returns is what gets printed.
        /// </summary>
        public static string IterateArray(this Array array, Func<object, int[], object> iterator)
        {
            return IterateArray<object>(array, iterator);
        }

        /// <summary>
        /// Runs to completion with no way to stop early, because the cancel flag is a local that
        /// the callback cannot reach.
        /// </summary>
        public static string IterateArray<T>(Array array, Func<T, int[], T> iterator)
        {
            bool cancel = false;
            return IterateArray(array, iterator, ref cancel);
        }

        /// <summary>
        /// indices is allocated once with one slot per dimension and is shared by the whole
        /// recursion. The callback sees this same array on every call, so it must copy it if it
        /// keeps the indices after returning.
        /// </summary>
        public static string IterateArray<T>(this Array array, Func<T, int[], T> iterator, ref bool cancel)
        {            
            int[] indices = new int[array.Rank];
            // The walk starts at dimension 0; each recursion level fills one more slot of indices,
            // from the outermost dimension inward.
            return IterateArray<T>(array, iterator, 0, indices, ref cancel).ToString();            
        }

        /// <summary>
        /// Recursive core: each level fixes indices[dimension] and either descends or, at the last
        /// dimension, visits the elements. The callback's return value only feeds the text; nothing
        /// is written back into array. Example: a one-dimensional {1, 2, 3} with a pass-through
        /// callback renders as " {  1, 2, 3  } ".
        /// </summary>
        private static StringBuilder IterateArray<T>(Array array, Func<T, int[], T> iterator, int dimension, int[] indices, ref bool cancel)
        {
            // A zero-length dimension skips its loop and renders only the braces, and no element
            // below it is visited.
            int length = array.GetLength(dimension);            
            StringBuilder strBuilder = new StringBuilder();
            
            // Elements are read only at the last dimension, so each full index tuple is visited
            // once, in row-major order with the last index varying fastest.
            if(dimension == array.Rank - 1)
            {
                strBuilder.Append(" { ");
                for (int i = 0; i < length; i++)
                {
                    indices[dimension] = i;
                    // GetValue returns the element boxed; the cast to T below throws
                    // InvalidCastException when T does not match, for example T = double on an int
                    // array.
                    object newVal = array.GetValue(indices);

                    if (iterator != null)
                        newVal = iterator((T)newVal, indices);                    

                    // Every element except the last gets a trailing comma.
                    if(i < length - 1)
                        strBuilder.AppendFormat(" {0},", newVal);
                    else
                        strBuilder.AppendFormat(" {0} ", newVal);

                    // cancel is re-read after each element, so a callback that sets the variable
                    // the caller passed by ref stops the walk after the current element; the
                    // closing brace is still appended.
                    if (cancel) break;                    
                }
                strBuilder.Append(" } ");
            }
            else
            {
                strBuilder.Append(" { ");
                for(int i = 0; i < length; i++)
                {
                    indices[dimension] = i;
                    // Each sub-dimension builds its own StringBuilder, which is appended here;
                    // indices still holds the entries set by outer levels.
                    StringBuilder sb = IterateArray<T>(array, iterator, dimension + 1, indices, ref cancel);
                    strBuilder.Append(sb);
                    if(i < length - 1)                    
                        strBuilder.Append(",");
                    // Checked after the sub-dimension returns, so a cancel set deep inside also
                    // ends every outer loop on the way back up.
                    if (cancel) break;
                }
                strBuilder.Append(" } ");
            }
            
            return strBuilder;
        }
        #endregion

        #region Arithmetic
        /// <summary>
        /// Single-operand result allocation with the same shape and element type as array, limited
        /// to string, double and Complex. Any other element type (int, float, object) throws
        /// NotImplementedException before any element is visited.
        /// </summary>
        private static Array EvaluateResultType(Array array, out Type resultType)
        {
            int[] dimensions = GetArrayDimensions(array);

            Type arrType = array.GetType().GetElementType();
            if (arrType == null) arrType = array.GetType();

            Array resultArr;
            if (arrType == typeof(string))                            resultArr = Array.CreateInstance(typeof(string), dimensions);
            else if (arrType == typeof(double))                       resultArr = Array.CreateInstance(typeof(double), dimensions);
            else if (arrType == typeof(Numerics.Complex))             resultArr = Array.CreateInstance(typeof(Numerics.Complex), dimensions);
            else throw new NotImplementedException("Can not evaluate this array type");

            // resultType is read back from the created array so callers compare against exactly
            // the element type that SetValue will require.
            resultType = resultArr.GetType().GetElementType();
            if (resultType == null) resultType = resultArr.GetType();

            return resultArr;
        }

        /// <summary>
        /// Picks the result element type for a binary operation from both operand types. String on
        /// either side wins, double with double stays double, and any double/Complex mix becomes
        /// Complex. Dimensions come only from array; a second array's shape is not compared here.
        /// </summary>
        private static Array EvaluateResultType(Array array, object parameter, out Type resultType)
        {
            int[] dimensions = GetArrayDimensions(array);
            
            Type arrType = array.GetType().GetElementType();
            if (arrType == null) arrType = array.GetType();

            // An array parameter contributes its element type, while a scalar has none and falls
            // back to its own type. A boxed scalar must be exactly double or Complex (or string):
            // passing the int 2 instead of 2.0 falls through to the exception.
            Type valueType = parameter.GetType().GetElementType();
            if (valueType == null) valueType = parameter.GetType();

            Array resultArr;
            // Example: a double[,] with a string scalar gives a string[,] of the same shape; a
            // double[] with a Complex scalar gives a Complex[].
            if (arrType == typeof(string) || valueType == typeof(string))   resultArr = Array.CreateInstance(typeof(string), dimensions);
            else if (arrType == typeof(double) && valueType == typeof(double))      resultArr = Array.CreateInstance(typeof(double), dimensions);
            else if (arrType == typeof(Numerics.Complex) && valueType == typeof(Numerics.Complex)) resultArr = Array.CreateInstance(typeof(Numerics.Complex), dimensions);
            else if (arrType == typeof(double) && valueType == typeof(Numerics.Complex)) resultArr = Array.CreateInstance(typeof(Numerics.Complex), dimensions);
            else if (arrType == typeof(Numerics.Complex) && valueType == typeof(double)) resultArr = Array.CreateInstance(typeof(Numerics.Complex), dimensions);
            else throw new NotImplementedException("Can not evaluate this array type");

            resultType = resultArr.GetType().GetElementType();
            if (resultType == null) resultType = resultArr.GetType();

            return resultArr;
        }

        /// <summary>
        /// Widens operands for the Complex branches: a Complex is unboxed as it is, and a double d
        /// becomes (d, 0), so 2.0 becomes 2 + 0i; any other type throws. This is what lets a double
        /// operand meet a Complex one.
        /// </summary>
        private static global::System.Numerics.Complex GetComplexNr(object value)
        {
            if (value is global::System.Numerics.Complex)
                return (global::System.Numerics.Complex)value;
            if (value is double)
                return new global::System.Numerics.Complex((double)value, 0.0);
            throw new NotImplementedException("Can not convert into complex number");
        }

        /// <summary>
        /// Elementwise array0 + array1, driven by array0's indices. array1 must have the same rank
        /// and at least array0's length in every dimension, since GetValue with those indices
        /// throws otherwise; elements of array1 beyond array0's extent are never read.
        /// </summary>
        public static Array Addition(Array array0, Array array1)
        {            
            Type resultType;
            Array result = EvaluateResultType(array0, array1, out resultType);

            // IterateArray serves only as an index walker here: the callback writes into result
            // and returns val unchanged, and the text it builds is discarded.
            IterateArray(array0, (val, indices) =>
            {
                object newValue;
                // resultType decides the operation; in the double case both operands are known to
                // hold doubles, so the unboxing casts succeed. Strings concatenate through
                // string.Format with the current culture, so "a" and 1.5 give "a1.5" under a
                // culture that uses a period as the decimal separator.
                if (resultType == typeof(double))
                    newValue = (double)val + (double)array1.GetValue(indices);
                else if (resultType == typeof(string))
                    newValue = string.Format("{0}{1}", val, array1.GetValue(indices));
                else if (resultType == typeof(Numerics.Complex))
                {
                    // In the Complex case either side may still be a double, so both go through
                    // GetComplexNr.
                    var complex0 = GetComplexNr(val);
                    var complex1 = GetComplexNr(array1.GetValue(indices));
                    newValue = complex0 + complex1;
                }
                else throw new NotImplementedException("This array addition is not supported");
                // Writing at the same indices keeps result shaped and ordered like array0.
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// otherVal is used as one value for every element. With a double array it must be a boxed
        /// double or Complex, or a string; with a string array any object works, since it is only
        /// formatted.
        /// </summary>
        public static Array Addition(Array array, object otherVal)
        {
            Type resultType;
            Array result = EvaluateResultType(array, otherVal, out resultType);
            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)val + (double)otherVal;
                else if (resultType == typeof(string))
                    newValue = string.Format("{0}{1}", val, otherVal);
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(val);
                    var complex1 = GetComplexNr(otherVal);
                    newValue = complex0 + complex1;
                }
                else throw new NotImplementedException("This array addition is not supported");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Same as the overload above but with the scalar on the left, which changes string
        /// results: "x" with {"a", "b"} gives {"xa", "xb"}.
        /// </summary>
        public static Array Addition(object otherVal, Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, otherVal, out resultType);
            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)otherVal + (double)val;
                else if (resultType == typeof(string))
                    newValue = string.Format("{0}{1}", otherVal, val);
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(otherVal);
                    var complex1 = GetComplexNr(val);
                    newValue = complex0 + complex1;
                }
                else throw new NotImplementedException("This array addition is not supported");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Elementwise array0 - array1 with the same shape requirement as Addition(Array, Array).
        /// </summary>
        public static Array Subtraction(Array array0, Array array1)
        {
            Type resultType;
            Array result = EvaluateResultType(array0, array1, out resultType);
            // Rejecting strings before iteration means only double and Complex results reach the
            // callback.
            if (resultType == typeof(string)) throw new NotImplementedException("Can not subtract a string");

            IterateArray(array0, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)val - (double)array1.GetValue(indices);                
                else if (resultType == typeof(string))                    
                    newValue = null;                
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(val);
                    var complex1 = GetComplexNr(array1.GetValue(indices));
                    newValue = complex0 - complex1;
                }
                else throw new NotImplementedException("This array subtraction is not supported");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Computes element - otherVal; for a double array and a Complex scalar, {3.0} minus (1, 1)
        /// yields a Complex[] holding (2, -1).
        /// </summary>
        public static Array Subtraction(Array array, object otherVal)
        {
            Type resultType;
            Array result = EvaluateResultType(array, otherVal, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Can not subtract a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)val - (double)otherVal;
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(val);
                    var complex1 = GetComplexNr(otherVal);
                    newValue = complex0 - complex1;
                }
                else throw new NotImplementedException("This array subtraction is not supported");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Operands are reversed here: otherVal - element, so 10.0 with {1.0, 4.0} gives {9.0,
        /// 6.0}.
        /// </summary>
        public static Array Subtraction(object otherVal, Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, otherVal, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Can not subtract a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)otherVal - (double)val;
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(otherVal);
                    var complex1 = GetComplexNr(val);
                    newValue = complex0 - complex1;
                }
                else throw new NotImplementedException("This array subtraction is not supported");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }


        /// <summary>
        /// Elementwise product; string results are rejected up front, and Complex operands use full
        /// complex multiplication, e.g. (0, 1) * (0, 1) = (-1, 0).
        /// </summary>
        public static Array Multiplication(Array array0, Array array1)
        {
            Type resultType;
            Array result = EvaluateResultType(array0, array1, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Can not multiply a string");

            IterateArray(array0, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)val * (double)array1.GetValue(indices);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(val);
                    var complex1 = GetComplexNr(array1.GetValue(indices));
                    newValue = complex0 * complex1;
                }
                else throw new NotImplementedException("This array multiplication is not supported");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Scales every element by otherVal, e.g. {1.5, -2.0} times 2.0 gives {3.0, -4.0}.
        /// </summary>
        public static Array Multiplication(Array array, object otherVal)
        {
            Type resultType;
            Array result = EvaluateResultType(array, otherVal, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Can not multiply a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)val * (double)otherVal;
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(val);
                    var complex1 = GetComplexNr(otherVal);
                    newValue = complex0 * complex1;
                }
                else throw new NotImplementedException("This array multiplication is not supported");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// otherVal * element; multiplication commutes, so results match the overload above.
        /// </summary>
        public static Array Multiplication(object otherVal, Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, otherVal, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Can not multiply a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)otherVal * (double)val;
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(otherVal);
                    var complex1 = GetComplexNr(val);
                    newValue = complex0 * complex1;
                }
                else throw new NotImplementedException("This array multiplication is not supported");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Double division follows IEEE rules and does not throw: 1.0 / 0.0 stores Infinity and 0.0
        /// / 0.0 stores NaN.
        /// </summary>
        public static Array Division(Array array0, Array array1)
        {
            Type resultType;
            Array result = EvaluateResultType(array0, array1, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Can not divide a string");

            IterateArray(array0, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)val / (double)array1.GetValue(indices);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(val);
                    var complex1 = GetComplexNr(array1.GetValue(indices));
                    newValue = complex0 / complex1;
                }                
                else throw new NotImplementedException("This array division is not supported");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Divides each element by otherVal, e.g. {3.0, 6.0} divided by 3.0 gives {1.0, 2.0}.
        /// </summary>
        public static Array Division(Array array, object otherVal)
        {
            Type resultType;
            Array result = EvaluateResultType(array, otherVal, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Can not divide a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)val / (double)otherVal;
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(val);
                    var complex1 = GetComplexNr(otherVal);
                    newValue = complex0 / complex1;
                }
                else throw new NotImplementedException("This array division is not supported");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Operands are reversed: otherVal / element, so 12.0 with {3.0, 4.0} gives {4.0, 3.0}.
        /// </summary>
        public static Array Division(object otherVal, Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, otherVal, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Can not divide a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)otherVal / (double)val;
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(otherVal);
                    var complex1 = GetComplexNr(val);
                    newValue = complex0 / complex1;
                }
                else throw new NotImplementedException("This array division is not supported");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Double powers use Math.Pow, which returns NaN for a negative base with a non-integer
        /// exponent such as Pow(-8, 1 / 3.0); Complex operands use Complex.Pow and give the
        /// principal complex value instead.
        /// </summary>
        public static Array Power(Array array0, Array array1)
        {
            Type resultType;
            Array result = EvaluateResultType(array0, array1, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Pow can not be applied to a string");

            IterateArray(array0, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Pow((double)val, (double)array1.GetValue(indices));
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(val);
                    var complex1 = GetComplexNr(array1.GetValue(indices));
                    newValue = Numerics.Complex.Pow(complex0, complex1);
                }
                else throw new NotImplementedException("Pow is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Raises each element to otherVal, e.g. {2.0, 3.0} to the power 2.0 gives {4.0, 9.0}.
        /// </summary>
        public static Array Power(Array array, object otherVal)
        {
            Type resultType;
            Array result = EvaluateResultType(array, otherVal, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Pow can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Pow((double)val, (double)otherVal);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(val);
                    var complex1 = GetComplexNr(otherVal);
                    newValue = Numerics.Complex.Pow(complex0, complex1);
                }
                else throw new NotImplementedException("Pow is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// otherVal is the base and each element the exponent, so 2.0 with {3.0, 0.5} gives {8.0,
        /// about 1.414}.
        /// </summary>
        public static Array Power(object otherVal, Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, otherVal, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Pow can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Pow((double)otherVal, (double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                {
                    var complex0 = GetComplexNr(otherVal);
                    var complex1 = GetComplexNr(val);
                    newValue = Numerics.Complex.Pow(complex0, complex1);
                }
                else throw new NotImplementedException("Pow is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }
        
        /// <summary>
        /// Only double/double pairs get through, since string and Complex results are both rejected
        /// before iteration. The % remainder keeps the sign of the dividend, e.g. -7 % 3 = -1, and
        /// x % 0 gives NaN.
        /// </summary>
        public static Array Modulo(Array array0, Array array1)
        {            
            Type resultType;
            Array result = EvaluateResultType(array0, array1, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Modulo can not be applied to a string");
            if (resultType == typeof(Numerics.Complex)) throw new NotImplementedException("Modulo can not be applied to a complex number");

            IterateArray(array0, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)val % (double)array1.GetValue(indices);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = null;
                else throw new NotImplementedException("Modulo is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// number is boxed to double for the type check, so a double array stays double while a
        /// Complex array becomes Complex and is rejected.
        /// </summary>
        public static Array Modulo(Array array, double number)
        {
            Type resultType;
            Array result = EvaluateResultType(array, number, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Modulo can not be applied to a string");
            if (resultType == typeof(Numerics.Complex)) throw new NotImplementedException("Modulo can not be applied to a complex number");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (double)val % number;
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = null;
                else throw new NotImplementedException("Modulo is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Computes number % element, e.g. 10 with {3.0, 4.0} gives {1.0, 2.0}.
        /// </summary>
        public static Array Modulo(double number, Array array)
        {            
            Type resultType;
            Array result = EvaluateResultType(array, number, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Modulo can not be applied to a string");
            if (resultType == typeof(Numerics.Complex)) throw new NotImplementedException("Modulo can not be applied to a complex number");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = number % (double)val;
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = null;
                else throw new NotImplementedException("Modulo is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Unary operations use the single-operand EvaluateResultType, so the result element type
        /// equals the input's and the unboxing casts in the callback match.
        /// </summary>
        public static Array Negate(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Negate can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
				if (resultType == typeof(double))
					newValue = -(double)val;
				else if (resultType == typeof(string))
					newValue = null;
				else if (resultType == typeof(Numerics.Complex))
					newValue = -(Numerics.Complex)val;
                else throw new NotImplementedException("Negate is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Math.Sqrt of a negative double gives NaN, while on a Complex array Complex.Sqrt of -4
        /// gives (0, 2), so only Complex arrays yield roots of negative values.
        /// </summary>
        public static Array Sqrt(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Sqrt can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Sqrt((double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = Numerics.Complex.Sqrt((Numerics.Complex)val);
                else throw new NotImplementedException("Sqrt is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// For Complex elements the magnitude is a double, stored as a Complex with zero imaginary
        /// part because the result array was created with Complex elements.
        /// </summary>
        public static Array Abs(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Abs can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Abs((double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = (Numerics.Complex)Numerics.Complex.Abs((Numerics.Complex)val);
                else throw new NotImplementedException("Abs is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Extension method that truncates toward zero through an int cast: 2.7 becomes 2 and -2.7
        /// becomes -2. The boxed int goes into the double result array, which SetValue accepts as a
        /// widening conversion, so the result still holds doubles such as 2.0.
        /// </summary>
        public static Array Integer(this Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Integer can not be applied to a string");
            if (resultType == typeof(Numerics.Complex)) throw new NotImplementedException("Integer can not be applied to a complex number");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = (int)(double)val;
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = null;
                else throw new NotImplementedException("Integer is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Math.Exp overflows to Infinity for large inputs; Complex.Exp multiplies e to the real
        /// part by the cosine and sine of the imaginary part.
        /// </summary>
        public static Array Exponential(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Exponential can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Exp((double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = Numerics.Complex.Exp((Numerics.Complex)val); 
                else throw new NotImplementedException("Exponential is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Natural log: Math.Log gives -Infinity at 0 and NaN for negative doubles, while
        /// Complex.Log of -1 gives (0, π).
        /// </summary>
        public static Array Ln(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Ln can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Log((double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = Numerics.Complex.Log((Numerics.Complex)val);
                else throw new NotImplementedException("Ln is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Same edge cases as Ln in base 10: 0 gives -Infinity and negatives give NaN for double
        /// arrays, while Complex arrays return complex values.
        /// </summary>
        public static Array Log10(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Log10 can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Log10((double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = Numerics.Complex.Log10((Numerics.Complex)val);
                else throw new NotImplementedException("Log10 is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Angles are in radians for both element types.
        /// </summary>
        public static Array Cos(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Cos can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Cos((double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = Numerics.Complex.Cos((Numerics.Complex)val);
                else throw new NotImplementedException("Cos is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        public static Array Sin(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Sin can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Sin((double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = Numerics.Complex.Sin((Numerics.Complex)val);
                else throw new NotImplementedException("Sin is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Math.Tan near π/2 returns a very large finite value rather than Infinity, because π/2
        /// has no exact double representation.
        /// </summary>
        public static Array Tan(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("Tan can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Tan((double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = Numerics.Complex.Tan((Numerics.Complex)val);
                else throw new NotImplementedException("Tan is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Math.Asin returns NaN outside [-1, 1]; the Complex overload returns a complex value
        /// there, for example for an input of 2.
        /// </summary>
        public static Array ASin(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("ASin can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Asin((double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = Numerics.Complex.Asin((Numerics.Complex)val);
                else throw new NotImplementedException("ASin is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Math.Acos likewise returns NaN outside [-1, 1], while Complex elements produce complex
        /// results.
        /// </summary>
        public static Array ACos(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("ACos can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Acos((double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = Numerics.Complex.Acos((Numerics.Complex)val);
                else throw new NotImplementedException("ACos is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }

        /// <summary>
        /// Math.Atan accepts every real, including infinities, and returns values in [-π/2, π/2].
        /// </summary>
        public static Array ATan(Array array)
        {
            Type resultType;
            Array result = EvaluateResultType(array, out resultType);
            if (resultType == typeof(string)) throw new NotImplementedException("ATan can not be applied to a string");

            IterateArray(array, (val, indices) =>
            {
                object newValue;
                if (resultType == typeof(double))
                    newValue = Math.Atan((double)val);
                else if (resultType == typeof(string))
                    newValue = null;
                else if (resultType == typeof(Numerics.Complex))
                    newValue = Numerics.Complex.Atan((Numerics.Complex)val);
                else throw new NotImplementedException("ATan is not supported for this type of array");
                result.SetValue(newValue, indices);
                return val;
            });
            return result;
        }
        #endregion

        #region Aux functions
        /// <summary>
        /// Returns each dimension's length in rank order, e.g. new double[2, 3] gives {2, 3}; the
        /// arithmetic methods pass this to Array.CreateInstance so results take the operand's
        /// shape.
        /// </summary>
        public static int[] GetArrayDimensions(Array array)
        {
            int[] dimensions = new int[array.Rank];
            for (int i = 0; i < dimensions.Length; i++)
            {
                dimensions[i] = array.GetLength(i);
            }
            return dimensions;
        }

        /// <summary>
        /// Shallow copy with the same element type and shape. Array.Copy walks a multidimensional
        /// array as one row-major sequence of array.Length elements, so value-type elements are
        /// duplicated while reference-type elements are shared with the original.
        /// </summary>
        public static Array CopyArray(Array array)
        {
            Type arrType = array.GetType().GetElementType();
            if (arrType == null) arrType = array.GetType();
            int[] dims = GetArrayDimensions(array);
            Array arrCopy = Array.CreateInstance(arrType, dims);
            Array.Copy(array, 0, arrCopy, 0, array.Length);
            return arrCopy;
        }
        #endregion
    }
}
