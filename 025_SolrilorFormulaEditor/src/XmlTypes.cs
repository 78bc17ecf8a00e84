/*
 * Defines XML-serializable wrappers for named result values and for value types that XmlSerializer
 * cannot write directly. XmlResult carries a name, a value and a unit, and its Value attributes
 * select an element name from the value's runtime type. Dictionaries and lists of XmlResult allow
 * results to nest. Complex, DateTime and TimeSpan convert implicitly to and from wrappers of their
 * real and imaginary parts or their ticks. A multidimensional array is flattened into its
 * dimensions, a flat value list and an element type name, and is rebuilt from them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using System.Numerics;

namespace Solrilor.FormulaEditor
{
    [XmlType(TypeName = "Result")]
    public class XmlResult
    {
        public XmlResult()
        {

        }

        public XmlResult(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public XmlResult(string name, object value, string unit)
            : this(name, value)
        {
            Unit = unit;
        }

        public string Name { get; set; } = "";
        
        /// <summary>
        /// XmlSerializer chooses the element from the runtime type of Value. For example, a double
        /// is written as Double and a string[] as StringArray. A value whose type is not listed
        /// here cannot be serialized, so callers convert to one of the wrapper types first.
        /// </summary>
        [XmlElement("Double", typeof(double))]
        [XmlElement("String", typeof(String))]
        [XmlElement("Complex", typeof(XmlComplex))]
        [XmlElement("DateTime", typeof(XmlDateTime))]
        [XmlElement("TimeSpan", typeof(XmlTimeSpan))]
        [XmlElement("DoubleArray", typeof(double[]))]
        [XmlElement("StringArray", typeof(String[]))]
        [XmlElement("ComplexArray", typeof(XmlComplex[]))]
        [XmlElement("MArray", typeof(XmlMultidimensionalArray))]
        [XmlElement("Dictionary", typeof(SerializableDictionary<XmlResult, XmlResult>))]
        [XmlElement("List", typeof(List<XmlResult>))]
        public object Value { get; set; }
        public string Unit { get; set; }
    }
    
    [XmlType(TypeName = "Complex")]
    public class XmlComplex
    {
        public XmlComplex()
        {

        }
        public XmlComplex(double real, double imaginary)
        {
            Real = real;
            Imaginary = imaginary;
        }

        public double Real { get; set; }
        public double Imaginary { get; set; }

        public static implicit operator XmlComplex(System.Numerics.Complex complex)
        {
            return new XmlComplex(complex.Real, complex.Imaginary);
        }

        public static implicit operator System.Numerics.Complex(XmlComplex xmlComplex)
        {
            return new System.Numerics.Complex(xmlComplex.Real, xmlComplex.Imaginary);
        }

    }

    [XmlType(TypeName = "DateTime")]
    public class XmlDateTime
    {
        public XmlDateTime()
        {

        }
        public XmlDateTime(long ticks)
        {
            Ticks = ticks;
        }

        /// <summary>
        /// Only ticks are stored, so converting back through new DateTime(ticks) yields a
        /// DateTimeKind of Unspecified whatever the original kind was.
        /// </summary>
        public long Ticks { get; set; }

        public static implicit operator XmlDateTime(System.DateTime dateTime)
        {
            return new XmlDateTime(dateTime.Ticks);
        }

        public static implicit operator System.DateTime(XmlDateTime xmlDateTime)
        {
            return new System.DateTime(xmlDateTime.Ticks);
        }

    }

    [XmlType(TypeName = "TimeSpan")]
    public class XmlTimeSpan
    {
        public XmlTimeSpan()
        {

        }
        public XmlTimeSpan(long ticks)
        {
            Ticks = ticks;
        }

        public long Ticks { get; set; }

        public static implicit operator XmlTimeSpan(System.TimeSpan timeSpan)
        {
            return new XmlTimeSpan(timeSpan.Ticks);
        }

        public static implicit operator System.TimeSpan(XmlTimeSpan xmlTimeSpan)
        {
            return new System.TimeSpan(xmlTimeSpan.Ticks);
        }
    }

   
    [XmlType(TypeName = "MultidimensionalArray")]
    public class XmlMultidimensionalArray
    {
        public XmlMultidimensionalArray()
        {

        }

        public XmlMultidimensionalArray(Int32[] dimensions, List<object> values, Type valueType)
        {
            Dimensions = dimensions;
            Values = values;
            ValueTypeFullName= valueType.FullName;
        }

        public Int32[] Dimensions { get; set; }

        public List<object> Values { get; set; } = new List<object>();

        public string ValueTypeFullName { get; set; }

        /// <summary>
        /// The dimensions come from GetLength for each rank, so a 2-by-3 array gives [2, 3]. The
        /// values are collected in the order ArrayHelper.IterateArray visits the elements, and that
        /// order must match the one used when rebuilding.
        /// </summary>
        public static implicit operator XmlMultidimensionalArray(Array array)
        {
            Int32[] dimensions = new Int32[array.Rank];
            Boolean CopyArray = false;
            for (Int32 i = 0; i < array.Rank; i++)
            {
                dimensions[i] = array.GetLength(i);
            }
            CopyArray = false;
            List<object> values = new List<object>();
            ArrayHelper.IterateArray<object>(array, delegate (object value, int[] indices)
                                                    {
                                                        values.Add(value);
                                                        return value;
                                                    }, ref CopyArray);

            Type valueType = array.GetType().GetElementType();

            if (valueType == null)
            {
                valueType = array.GetType();
            }

            return new XmlMultidimensionalArray(dimensions, values, valueType);
        }

        /// <summary>
        /// Type.GetType resolves the stored full name without an assembly name, which finds types
        /// in the calling assembly and in mscorlib. The values are written back in the same
        /// iteration order used when flattening, with index advancing once per element. Values must
        /// therefore hold at least as many entries as the product of the dimensions: six for [2,
        /// 3].
        /// </summary>
        public static implicit operator Array(XmlMultidimensionalArray xmlArray)
        {
            Array array = Array.CreateInstance(Type.GetType(xmlArray.ValueTypeFullName), xmlArray.Dimensions);
            Boolean CopyArray = false;
            int index = 0;
            ArrayHelper.IterateArray<object>(array, delegate (object value, int[] indices)
                                                    {
                                                        array.SetValue(xmlArray.Values[index], indices);
                                                        index++;
                                                        return value;
                                                    }, ref CopyArray);
            
            return array;
        }
    }
}
