/*
 * Turns trace data items into strings for text output. Primitive values and exceptions become
 * their ToString text, strings pass through as they are, and any other object is SOAP-serialized
 * into XML text, falling back to ToString when SerializationException is thrown. The result keeps
 * the input's length and order.
 */
using System;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.Runtime.Serialization;

namespace Solrilor.Utils.Tracer
{
    public class SoapTraceDataFormatter: ITraceDataFormatter
    {
        private SoapFormatter formatter;

        public SoapTraceDataFormatter()
        {
            formatter = new SoapFormatter();
        }


        public object[] Convert(object[] data)
        {
            object[] result = new object[data.Length];
            int index = 0;
            foreach (object obj in data)
            {
                if (obj.GetType().IsPrimitive)
                    result[index] = obj.ToString();
                else if (obj is string)
                    result[index] = obj;
                else if (obj is Exception)
                    result[index] = obj.ToString();
                else
                {
                    try
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            formatter.Serialize(ms, obj);
                            // The stream is rewound so the reader starts at the serialized text
                            // rather than at its end.
                            ms.Position = 0;
                            using (StreamReader sr = new StreamReader(ms))
                                result[index] = sr.ReadToEnd();
                        }
                    }
                    catch (SerializationException)
                    {
                        result[index] = obj.ToString();
                    }
                }
                index++;
            }

            return result;
        }
    }
}
