/*
 * Converts calculation values (IpValue) to a serializable XmlResult tree and back again.
 * GetResults maps each value through EvaluateResult, which tests the value's type flags in a fixed
 * order and recurses into list elements, dictionary keys and dictionary values. FromResults
 * reverses this through EvaluateIpValue, which dispatches on the runtime type of XmlResult.Value
 * and then restores Name and Unit. Any type that neither method recognises raises
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using Solrilor.Utils.Collections;

using System.Xml.Serialization;
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using System.Numerics;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// The XmlSerializer root element is named FormulaResults rather than after the class.
    /// </summary>
    [XmlRoot(ElementName = "FormulaResults")]
    public class XmlFormulaResults
    {
        /// <summary>
        /// Initialised so that results can be added without a null check; GetResults with no
        /// arguments returns an empty list.
        /// </summary>
        public List<XmlResult> Results { get; set; } = new List<XmlResult>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public XmlFormulaResults() { }

        /// <summary>
        /// Get the list of results ie., list of variables
        /// </summary>
        /// <returns>XML object with List of results</returns>
        public static XmlFormulaResults GetResults(params IpValue[] values)
        {
            XmlFormulaResults resultList = new XmlFormulaResults();
            foreach(var val in values)
            {

                //Result to results list
                XmlResult result = EvaluateResult(val);
                resultList.Results.Add(result);
            }

            return resultList;
        }

        /// <summary>
        /// Converts IpValue to XMLResult via recursive structure
        /// </summary>
        /// <param name="ipVal"></param>
        /// <returns></returns>
        private static XmlResult EvaluateResult(IpValue ipVal)
        {
            //Variable NOT array
            if (ipVal.IsString)
            {
                // Flags are checked scalars first, then arrays, lists and dictionaries, and the
                // first matching flag wins; every branch carries Name and Unit.
                return new XmlResult(ipVal.Name, ipVal.StringValue, ipVal.Unit);
            }
            else if(ipVal.IsNumber)
            {
                return new XmlResult(ipVal.Name, ipVal.DoubleValue, ipVal.Unit);
            }
            else if(ipVal.IsComplex)
            {
                return new XmlResult(ipVal.Name, new XmlComplex(ipVal.ComplexNumber.Real, ipVal.ComplexNumber.Imaginary), ipVal.Unit);
            }
            else if (ipVal.IsDate)
            {
                // Only the tick count is passed on for dates and time spans.
                return new XmlResult(ipVal.Name, new XmlDateTime(ipVal.DateValue.Ticks), ipVal.Unit);
            }
            else if (ipVal.IsTimeSpan)
            {
                return new XmlResult(ipVal.Name, new XmlTimeSpan(ipVal.TimeSpanValue.Ticks), ipVal.Unit);
            }
            //Variable IS array

            //String array
            else if (ipVal.IsStringArray)
            {
                string[] strings = ipVal.StringArray.ToArray();
                return new XmlResult(ipVal.Name, strings, ipVal.Unit);
            }
            //Double array
            else if (ipVal.IsDoubleArray)
            {
                double[] doubles = ipVal.DoubleArray.ToArray();
                return new XmlResult(ipVal.Name, doubles, ipVal.Unit);
            }
            //Complex array
            else if (ipVal.IsComplexArray)
            {
                // Each element from LowerBound through UpperBound goes through the explicit
                // XmlComplex conversion and is stored at the same index.
                XmlComplex[] cmplxs = new XmlComplex[ipVal.ComplexArray.Length];
                for(long i = ipVal.ComplexArray.LowerBound; i <= ipVal.ComplexArray.UpperBound; i++)
                {
                    cmplxs[i] = (XmlComplex)ipVal.ComplexArray[i];
                }
                return new XmlResult(ipVal.Name, cmplxs, ipVal.Unit);
            }
            else if (ipVal.IsMultidimensionalArray)
            {
                // Relies on an explicit conversion from the value's Array to
                // XmlMultidimensionalArray.
                return new XmlResult(ipVal.Name, (XmlMultidimensionalArray)ipVal.Array, ipVal.Unit);
            }
            //List IS array
            else if (ipVal.IsList)
            {
                List<object> ipValues = ipVal.ListValue;
                List<XmlResult> xmlResults = new List<XmlResult>();
                foreach(var val in ipValues)
                {
                    XmlResult res;
                    if (val is IpValue)
                    {
                        res = EvaluateResult((IpValue)val);
                    }
                    else
                    {
                        // A raw list element is wrapped in an IpValue so that the same flag
                        // dispatch applies. For example, a list holding 1.0 and "a" becomes a
                        // double XmlResult followed by a string XmlResult.
                        res = EvaluateResult(new IpValue(val));
                    }
                    xmlResults.Add(res);
                }

                return new XmlResult(ipVal.Name, xmlResults, ipVal.Unit);
            }
            //Dictionary IS array
            else if(ipVal.IsDictionary)
            {
                Dictionary<object, IpValue> dictionary = ipVal.Dictionary;
                // Keys are converted to XmlResults too, so any key type EvaluateResult accepts can
                // be written; both key and value recurse.
                SerializableDictionary<XmlResult, XmlResult> xmlDict = new SerializableDictionary<XmlResult, XmlResult>();
                foreach (object key in dictionary.Keys)
                {
                    XmlResult resKey;
                    if (key is IpValue)
                    {
                        resKey = EvaluateResult((IpValue)key);
                    }
                    else
                    {
                        resKey = EvaluateResult(new IpValue(key));
                    }

                    IpValue val = dictionary[key];
                    XmlResult resVal = EvaluateResult(val);

                    xmlDict.Add(resKey, resVal);
                }

                return new XmlResult(ipVal.Name, xmlDict, ipVal.Unit);
            }
            else
            {
                // Reached only when none of the flags above is set.
                throw new NotSupportedException("Can not process this result type");
            }
        }

        /// <summary>
        /// Converts XMLResult to IpValues recursively
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        public static List<IpValue> FromResults(XmlFormulaResults results)
        {
            // Output order matches the order of Results.
            List<IpValue> vals = new List<IpValue>();
            foreach (XmlResult res in results.Results)
            {
                //Result to ipValue
                IpValue val = EvaluateIpValue(res);
                vals.Add(val);
            }

            return vals;
        }

        /// <summary>
        /// Creates an IpValue depending on the type of the input parameter.
        /// If the input parameter is an array, an array of IpValues will be created.
        /// </summary>
        /// <param name="result">XMLResult to convert to IpValue</param>
        /// <returns>Appropriate IpValue for input parameter</returns>
        private static IpValue EvaluateIpValue(XmlResult result)
        {
            IpValue val;

            //Variable NOT array
            if (result.Value is double)
            {
                val = new IpValue((double)result.Value);
            }
            else if (result.Value is string)
            {
                val = new IpValue((string)result.Value);
            }
            else if(result.Value is XmlComplex)
            {
                val = new IpValue((Complex)(XmlComplex)result.Value);
            }
            else if(result.Value is XmlDateTime)
            {
                val = new IpValue((DateTime)(XmlDateTime)result.Value);
            }
            else if (result.Value is XmlTimeSpan)
            {
                val = new IpValue((TimeSpan)(XmlTimeSpan)result.Value);
            }

            //Variable IS array
            //Double array
            else if (result.Value is double[])
            {
                val = new IpValue((double[])result.Value);
            }
            //String array
            else if (result.Value is string[])
            {
                val = new IpValue((string[])result.Value);
            }
            //Complex array
            else if(result.Value is XmlComplex[])
            {
                XmlComplex[] complexArray = (XmlComplex[])result.Value;
                Complex[] cmplxs = new Complex[complexArray.Length];
                for (int i = 0; i < complexArray.Length; i++)
                {
                    // Each element goes through the explicit conversion from XmlComplex back to
                    // Complex.
                    cmplxs[i] = ((Complex)complexArray[i]);
                }
                val = new IpValue(cmplxs);
            }
            //MultiDimensional array
            else if(result.Value is XmlMultidimensionalArray)
            {
                XmlMultidimensionalArray mdArr = (XmlMultidimensionalArray)result.Value;
                val = new IpValue((Array)mdArr);
            }
            //List array
            else if (result.Value is List<XmlResult>)
            {
                List<XmlResult> xmlResults = (List<XmlResult>)result.Value;
                List<object> objects = new List<object>();
                for(int i=0; i < xmlResults.Count; i++)
                {
                    IpValue ipVals = EvaluateIpValue(xmlResults[i]);
                    // Nested lists and dictionaries stay wrapped as IpValue, and other elements
                    // are unwrapped to their raw Value, matching the two element forms
                    // EvaluateResult accepts. For example, [2.0, [..]] gives a double and an
                    // IpValue list.
                    if (ipVals.Type == TDataType.dtList || ipVals.Type == TDataType.dtDictionary)
                    {
                        objects.Add(ipVals);
                    }
                    else
                    {
                        objects.Add(ipVals.Value);
                    }
                }
                val = new IpValue(objects);
            }
            //Dictionary array
            else if(result.Value is SerializableDictionary<XmlResult, XmlResult>)
            {
                SerializableDictionary<XmlResult, XmlResult> xmlDict = (SerializableDictionary<XmlResult, XmlResult>)result.Value;
                Dictionary<object, IpValue> dictionary = new Dictionary<object, IpValue>();
                var keysList = xmlDict.Keys;
                foreach (var key in keysList)
                {
                    XmlResult resVal = xmlDict[key];

                    IpValue ipKey = EvaluateIpValue(key);
                    IpValue ipVal = EvaluateIpValue(resVal);

                    // Keys are stored as raw values; two XML keys that convert to equal raw values
                    // make Dictionary.Add throw ArgumentException.
                    dictionary.Add(ipKey.Value, ipVal);
                }
                val = new IpValue(dictionary);
            }
            else
            {
                throw new NotSupportedException("Can not convert this XmlResult type to an appropriate IpValue");
            }

            // Name and Unit are set on the returned wrapper; list elements that were unwrapped to
            // their raw Value above do not keep theirs.
            val.Name = result.Name;
            val.Unit = result.Unit;
            return val;
        }
    }
}
