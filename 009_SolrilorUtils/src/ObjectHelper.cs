/*
 * Copies object graphs and converts them to and from XML text, XML files and byte arrays, and
 * keeps a side table that links objects to named values. Every XML path, serializing and
 * deserializing alike, gets its XmlSerializer from GetXmlSerializer. That method caches one
 * serializer per root type and extra-type list under a lock, so repeated calls with the same types
 * reuse it. The string and file overloads lead into the four-argument SerializeObject and into
 * DeserializeObject or TryDeserializeObject, which differ mainly in how they treat null, empty and
 * invalid input. The link table is a static dictionary shared by all callers until entries are
 * removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Solrilor.Utils.Collections;

namespace Solrilor.Utils
{
	public static class ObjectHelper
	{

		/// <summary>
		/// Clones through an in-memory BinaryFormatter round trip, so every object reachable from
		/// obj must be serializable by it; serialization exceptions reach the caller.
		/// </summary>
		public static T DeepCopy<T>(T obj)
		{
			using (MemoryStream memStream = new MemoryStream())
			{
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				binaryFormatter.Serialize(memStream, obj);
				// Rewinds the stream so Deserialize reads from the first written byte rather than
				// from the end.
				memStream.Position = 0;

				return (T)binaryFormatter.Deserialize(memStream);
			}
		}

		/// <summary>
		/// Copies by an XML round trip with no encoding, so only what XmlSerializer writes, such as
		/// public read-write members, survives in the copy.
		/// </summary>
		public static T DeepCopyXml<T>(T obj)
		{
			return DeserializeObject<T>(SerializeObject(obj));
		}

		/// <summary>
		/// The same extraTypes go to both directions, so derived types written into the XML can be
		/// read back.
		/// </summary>
		public static T DeepCopyXml<T>(T obj, Type[] extraTypes)
		{
			return DeserializeObject<T>(SerializeObject(obj, Encoding.UTF8, extraTypes), extraTypes);
		}

		public static void SerializeObject<T>(String filepath, T toSerialize)
		{
			SerializeObject(filepath, toSerialize, Encoding.UTF8);
		}

		public static void SerializeObject<T>(String filepath, T toSerialize, Encoding encoding)
		{
			// The file is written with the same encoding that the XML declaration names; UTF-8
			// without a byte order mark.
			String xmlAsString = SerializeObject(toSerialize, encoding);
			File.WriteAllText(filepath, xmlAsString, encoding == null || encoding is UTF8Encoding ? new UTF8Encoding(false) : encoding);
		}

		public static String SerializeObjectUTF8<T>(this T toSerialize)
		{
			return SerializeObject<T>(toSerialize, Encoding.UTF8);
		}

		/// <summary>
		/// File.WriteAllText without an encoding argument writes UTF-8 without a byte order mark,
		/// which matches the UTF-8 text produced by SerializeObjectUTF8.
		/// </summary>
		public static void SerializeObjectUTF8ToFile<T>(String filepath, T toSerialize)
		{
			String xmlAsSting = SerializeObjectUTF8(toSerialize);
			File.WriteAllText(filepath, xmlAsSting);
		}

		/// <summary>
		/// A null encoding selects the StringWriter branch of the four-argument overload.
		/// </summary>
		public static String SerializeObject<T>(this T toSerialize)
		{
			return SerializeObject(toSerialize, null);
		}

		public static String SerializeObject<T>(this T toSerialize, Encoding encoding)
		{
			return SerializeObject<T>(toSerialize, encoding, new Type[0]);
		}

		public static String SerializeObject<T>(T toSerialize, Encoding encoding, Type[] extraTypes)
		{
			return SerializeObject<T>(toSerialize, encoding, extraTypes, null);
		}

		/// <summary>
		/// The encoding decides between writing bytes to a MemoryStream and writing characters to a
		/// StringWriter; extraTypes and overrides go both to the serializer and to XmlWriterExt.
		/// </summary>
		public static String SerializeObject<T>(T toSerialize, Encoding encoding, Type[] extraTypes, XmlAttributeOverrides overrides)
		{
			// A null object yields an empty string rather than an exception; DeserializeObject
			// turns an empty string back into a fresh instance, not null.
			if (toSerialize == null)
			{
				return "";
			}

			if (encoding != null)
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				// Entitize writes line breaks inside values as character references, so a reader
				// that normalises line breaks still gets them back unchanged.
				settings.NewLineHandling = NewLineHandling.Entitize;
				settings.Indent = true;

				XmlSerializer xmlSerializer = GetXmlSerializer<T>(extraTypes, overrides);

				MemoryStream ms = new MemoryStream();
				XmlWriterExt xfmw = new XmlWriterExt(new StreamWriter(ms, encoding), settings, extraTypes, overrides);
				xmlSerializer.Serialize(xfmw, toSerialize);
				xfmw.Dispose();

				// Rewinds the buffer and decodes it with the same encoding the writer used;
				// reading without the rewind would start at the end and return an empty string.
				ms.Seek(0, SeekOrigin.Begin);
				StreamReader sr = new StreamReader(ms, encoding);

				return sr.ReadToEnd();
			}

			XmlWriterSettings settings_ = new XmlWriterSettings();
			settings_.NewLineHandling = NewLineHandling.Entitize;
			settings_.Indent = true;

			XmlSerializer xmlSerializer_ = GetXmlSerializer<T>(extraTypes, overrides);

			StringWriter ms_ = new StringWriter();
			XmlWriterExt xfmw_ = new XmlWriterExt(ms_, settings_, extraTypes, overrides);
			xmlSerializer_.Serialize(xfmw_, toSerialize);
			// The XML writer is closed before the text is taken so that all buffered output is
			// flushed; a StringWriter keeps its text after Dispose, so ToString still returns it.
			xfmw_.Close();
			ms_.Dispose();
			return ms_.ToString();
		}


		public static T DeserializeObjectFromFile<T>(String filepath)
		{
			return DeserializeObjectFromFile<T>(filepath, new Type[0]);
		}

		/// <summary>
		/// Returns default(T) when the path is null, when the file does not exist, or when opening
		/// or deserializing throws.
		/// </summary>
		public static T DeserializeObjectFromFile<T>(String filepath, Type[] extraTypes)
		{
			if (filepath == null || !File.Exists(filepath))
			{
				return default(T);
			}

			try
			{
				using (Stream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read))
				{
					XmlSerializer xmlSerializer = GetXmlSerializer<T>(extraTypes, null);
					using (XmlReaderExt reader = new XmlReaderExt(fs, extraTypes, null))
					{
						Object retObject = xmlSerializer.Deserialize(reader);
						return (T)retObject;
					}
				}
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		public static T TryDeserializeObject<T>(String xmlLayout)
		{
			return TryDeserializeObject<T>(xmlLayout, new Type[0]);
		}

		/// <summary>
		/// Any failure, including a null string that makes StringReader throw or malformed XML, is
		/// caught and gives default(T).
		/// </summary>
		public static T TryDeserializeObject<T>(String xmlLayout, Type[] extraTypes)
		{
			try
			{
				TextReader txtReader = new StringReader(xmlLayout);
				XmlSerializer xmlSerializer = GetXmlSerializer<T>(extraTypes, null);
				XmlReaderExt reader = new XmlReaderExt(txtReader, extraTypes, null);

				Object retObject = xmlSerializer.Deserialize(reader);
				reader.Dispose();
				txtReader.Dispose();
				return (T)retObject;
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		public static T DeserializeObject<T>(this String xmlLayout)
		{
			return DeserializeObject<T>(xmlLayout, new Type[0]);
		}

		/// <summary>
		/// Unlike TryDeserializeObject, parse errors propagate to the caller.
		/// </summary>
		public static T DeserializeObject<T>(String xmlLayout, Type[] extraTypes)
		{
			// Null or empty text produces a new instance through the public parameterless
			// constructor, so T needs one or Activator throws.
			if (String.IsNullOrEmpty(xmlLayout))
			{
				return (T)Activator.CreateInstance(typeof(T));
			}

			TextReader txtReader = new StringReader(xmlLayout);
			XmlReaderExt reader = new XmlReaderExt(txtReader, extraTypes, null);

			Object retObject = GetXmlSerializer<T>(extraTypes, null).Deserialize(reader);
			reader.Dispose();
			txtReader.Dispose();
			return (T)retObject;
		}

		/// <summary>
		/// _lockObj guards _cachedSerializer; every read and write of the cache happens inside
		/// GetXmlSerializer's lock.
		/// </summary>
		static object _lockObj = new object();
		static Hashtable _cachedSerializer = new Hashtable();
    
		internal static XmlSerializer GetXmlSerializer<T>(Type[] extraTypes, XmlAttributeOverrides overrides)
		{
			lock (_lockObj)
			{
				// The key holds only T and extraTypes, so serializers built with overrides are
				// not taken from or put into the cache.
				if (overrides != null)
				{
					return new XmlSerializer(typeof (T), overrides, extraTypes, null, null);
				}
				// Example: T named A.Foo with extraTypes {B.Bar} gives the key "A.Foo;B.Bar;". The
				// same types in another order give a different key and so a second cached
				// serializer.
				String key = GenerateKey(typeof (T), extraTypes);
				XmlSerializer cachedXmlSerializer;
				if (_cachedSerializer.ContainsKey(key))
				{
					cachedXmlSerializer = (XmlSerializer)_cachedSerializer[key];
				}
				else
				{
					cachedXmlSerializer = new XmlSerializer(typeof (T), overrides, extraTypes, null, null);
					_cachedSerializer.Add(key, cachedXmlSerializer);
				}
				return cachedXmlSerializer;
			}
		}

		/// <summary>
		/// Joins full names, each followed by ';', starting with the root type; additionalTypes
		/// must be an array, possibly empty, because the loop enumerates it.
		/// </summary>
		internal static string GenerateKey(Type type, Type[] additionalTypes)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(type.FullName);
			sb.Append(";");

			foreach (Type t in additionalTypes)
			{
				sb.Append(t.FullName);
				sb.Append(";");
			}
			return sb.ToString();
		}

		public static T DeserializeObject<T>(XmlReader reader)
		{
			return DeserializeObject<T>(reader, new Type[0]);
		}

		/// <summary>
		/// Disposes the reader after use, so the caller's reader belongs to this method once passed
		/// in.
		/// </summary>
		public static T DeserializeObject<T>(XmlReader reader, Type[] extraTypes)
		{
			Object retObject = GetXmlSerializer<T>(extraTypes, null).Deserialize(reader);
			reader.Dispose();
			return (T) retObject;
		}

		/// <summary>
		/// Copies from the stream's current position to its end in 16 KiB chunks; the input is
		/// neither rewound nor closed.
		/// </summary>
		public static byte[] ToByteArray(Stream input)
		{
			const int bufferSize = 16384;
			byte[] buffer = new byte[bufferSize];
			using (MemoryStream ms = new MemoryStream())
			{
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
				}
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Maps each source object, compared by its Equals and GetHashCode, to a list of key/object
		/// pairs; entries stay referenced until RemoveLinkedObject drops them.
		/// </summary>
		static Dictionary<object, List<ValuePair<string, object>>> _links = new Dictionary<object, List<ValuePair<string, object>>>(); 
		public static void LinkObject(Object source, string linkKey, Object linkObject)
		{
			if (_links.ContainsKey(source))
			{
				List<ValuePair<string,object>> list = _links[source];
				// An existing key is left untouched, so the first object linked under a key wins
				// and later calls with that key are ignored.
				if (list.Find(item => item.Value1.Equals(linkKey)) == null)
				{
					list.Add(new ValuePair<string, object>(linkKey, linkObject));
				}
			}
			else
			{
				List<ValuePair<string, object>> list = new List<ValuePair<string, object>>();
				ValuePair<string, object> pair = new ValuePair<string, object>(linkKey, linkObject);
				list.Add(pair);
				_links.Add(source, list);
			}
		}

		/// <summary>
		/// Returns null both when the source has no links and when the key is not among them.
		/// </summary>
		public static Object GetLinkedObject(Object source, string linkKey)
		{
			if (!_links.ContainsKey(source))
				return null;
			ValuePair<string, object> pair = _links[source].Find(item => item.Value1.Equals(linkKey));
			if (pair == null)
				return null;
			return pair.Value2;
		}

		/// <summary>
		/// Drops every link of the source at once; a single key can't be removed on its own.
		/// </summary>
		public static void RemoveLinkedObject(Object source)
		{
			if (!_links.ContainsKey(source))
				return;
			_links.Remove(source);
		}

		
		/// <summary>
		/// Erstellt aus den &uuml;bergebenen IDictionary ein neues Object
		/// somit kann aus einem String/String Dictionary ueber JSON ein komplexes Object erstellt werden
		/// </summary>
		/// <returns>Objekt Typ T</returns>
		public static T CreateFromDictionary<T>(IDictionary<string, string> dict)
		{
			// Round-trips through JSON: the dictionary becomes a JSON object with string values,
			// which JavaScriptSerializer then maps onto the members of T by name.
			JavaScriptSerializer jss = new JavaScriptSerializer();
			return jss.Deserialize<T>(jss.Serialize(dict));
		}


		/// <summary>
		/// Returns default(T) when the key is missing or when any parse or conversion fails.
		/// </summary>
		public static T TryToGetValue<T>(IDictionary<string, string> dictionary, string parameterKey)
		{
			if (dictionary.ContainsKey(parameterKey))
			{
				try
				{
					object value = dictionary[parameterKey];

					// The throwaway instance only decides which parse to use; T needs a public
					// parameterless constructor, otherwise the exception is caught and default(T)
					// comes back.
					T t1 = Activator.CreateInstance<T>();
					Type type = t1.GetType();
					// double, enum and bool values are parsed here before Convert.ChangeType;
					// Double.Parse uses the current culture, and Enum.Parse matches names
					// case-sensitively.
					if (t1 is double)
					{
						value = Double.Parse((string)value);
					}
					else if ((t1 is Enum))
					{
						value = (T)Enum.Parse(type, (string)value);
					}
					else if ((t1 is bool))
					{
						value = Boolean.Parse((string)value);
					}

					// Example: with T as int and the value "42", none of the branches apply and
					// Convert.ChangeType turns the string into 42.
					return (T)Convert.ChangeType(value, type);
				}
				catch(Exception)
				{
					return default(T);
				}
				
			}
			else
			{
				return default(T);
			}
		}

		/// <summary>
		/// Returns the XML indented, or an empty string if it can't be parsed; only XmlException is
		/// caught.
		/// </summary>
		public static string PrintXMLPretty(string xml)
		{
			string result = "";

			MemoryStream mStream = new MemoryStream();
			XmlTextWriter writer = new XmlTextWriter(mStream, Encoding.Unicode);
			XmlDocument document = new XmlDocument();
			// A null resolver keeps LoadXml from fetching external resources such as DTDs.
			document.XmlResolver = null;

			try
			{
				// Load the XmlDocument with the XML.
				document.LoadXml(xml);
				writer.Formatting = Formatting.Indented;
                document.WriteContentTo(writer);
                writer.Flush();
                mStream.Flush();

                // Have to rewind the MemoryStream in order to read
                // its contents.
                mStream.Position = 0;

                // Read MemoryStream contents into a StreamReader.
                StreamReader sReader = new StreamReader(mStream);

                // Extract the text from the StreamReader.
                string formattedXml = sReader.ReadToEnd();

                result = formattedXml;
			}
			catch (XmlException)
			{
			}

			mStream.Close();
			writer.Close();

			return result;
		}


		/// <summary>
		/// Any Property with the same name will be replaced in the inherited class
		/// </summary>
		/// <typeparam name="T">Base Class</typeparam>
		/// <typeparam name="K">Inherited Class of base class</typeparam>
		/// <param name="baseClassToCopyFrom">Values from this class will be copied</param>
		/// <param name="inheritedClassToCopyTo">Values from this class will be replaced if it such a value in base object</param>
		/// <returns>True if objects were successfully mapped</returns>
		public static bool MapProperties<T, K>(T baseClassToCopyFrom, K inheritedClassToCopyTo)
			where K : T
		{
			// Copies the value of each public property of the source's runtime type to a property
			// of the same name on the target. Returns false on the first exception and leaves the
			// properties copied so far in place.
			try
			{
				baseClassToCopyFrom.GetType().GetProperties().ToList().ForEach(property =>
					{
                        // The writability test is made on the source property; the target's
                        // property is then looked up by name and set.
                        if (inheritedClassToCopyTo.GetType().GetProperty(property.Name) != null && property.CanWrite)
                        {
                            object value =
                                baseClassToCopyFrom.GetType().GetProperty(property.Name).GetValue(
                                    baseClassToCopyFrom, null);

                            inheritedClassToCopyTo.GetType().GetProperty(property.Name).SetValue(
                                inheritedClassToCopyTo, value, null);
                        }
                    });
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
	}
}
