/*
 * Serves as a self-typed base that lets a derived type T write itself to XML and read itself back
 * through XmlSerializer, with a version string kept beside the data.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Solrilor.Utils
{
    public class SimpleXmlSerializableDataStructure<T> where T : SimpleXmlSerializableDataStructure<T>
    {
        string version;
        protected SimpleXmlSerializableDataStructure()
        {
            // CurrentVersion is virtual, so a derived override already applies here, before the
            // derived constructor body runs.
            version = CurrentVersion;
        }

        /// <summary>
        /// On writing, the getter always emits CurrentVersion; on reading, the setter stores the
        /// file's value, which then shows through Version.
        /// </summary>
        [XmlAttribute("Version")]
        public string XmlVersion
        {
            get
            {
                return CurrentVersion;
            }
            set
            {
                version = value;
            }
        }

        [XmlIgnore]
        public string Version
        {
            get
            {
                return version;
            }
            set
            {
                version = value;
            }
        }

        protected virtual string CurrentVersion
        {

            get
            {
                return "1.0";
            }
        }

        public static T FromStream(TextReader textReader)
        {
            // XmlSerializer builds T through its public parameterless constructor, so the result
            // is the derived type.
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            return (T)serializer.Deserialize(textReader);
        }

        public void WriteToStream(TextWriter textWriter)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.Indent = true;
            XmlSerializer serializer = new XmlSerializer(typeof(T));

            serializer.Serialize(textWriter, this);
        }

        public static T FromFile(string filePath)
        {
            // The reader is disposed whether parsing completes or throws.
            using (var streamReader = new StreamReader(filePath))
            {
                return FromStream(streamReader);
            }
        }

        public void WriteToFile(string filePath)
        {
            using (var streamWriter = new StreamWriter(filePath))
            {
                WriteToStream(streamWriter);
            }
        }
    }
}
