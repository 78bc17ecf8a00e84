/*
 * Wraps one value of varying type for XmlSerializer, and the element name written for Value
 * records the runtime type so reading it back restores that type.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    public class VhmValue
    {
        public VhmValue()
        {
        }
    
        public VhmValue(object value)
        {
            this.Value = value;
        }
    
        /// <summary>
        /// Each attribute maps an allowed runtime type to an element name, so an int[] is written
        /// as an IntArray element and reads back as int[], while other types cannot be serialized.
        /// </summary>
        [XmlElement(typeof(double[]), ElementName = "DoubleArray")]
        [XmlElement(typeof(int[]), ElementName = "IntArray")]
        [XmlElement(typeof(long[]), ElementName = "LongArray")]
        [XmlElement(typeof(string[]), ElementName = "StringArray")]
        [XmlElement(typeof(List<double>), ElementName = "DoubleList")]
        [XmlElement(typeof(List<int>), ElementName = "IntList")]
        [XmlElement(typeof(List<long>), ElementName = "LongList")]
        [XmlElement(typeof(List<string>), ElementName = "StringList")]
        [XmlElement(typeof(string), ElementName = "String")]
        [XmlElement(typeof(double), ElementName = "Double")]
        [XmlElement(typeof(int), ElementName = "Int")]
        [XmlElement(typeof(long), ElementName = "Long")]
        [XmlElement(typeof(bool), ElementName = "Bool")]
        public object Value { get; set; }
    }
}
